/*
 * Drives a single fish. initFish copies its sprites, price, depth band and movement settings from
 * a FishType and adds a trigger collider, then calls resetFish. resetFish places the fish at a
 * random depth and x within the camera bounds and starts its halo and squirm tweens. LateUpdate
 * swims the fish horizontally, turning it at the camera edges and offsetting y by the moveTrack
 * curve. Hook marks the fish caught, kills the halo and squirm tweens and starts a shaking
 * rotation. resetFish depends on the collider and the fields that initFish sets.
 */
using DG.Tweening;
using UnityEngine;

public class Fish : MonoBehaviour
{
    //构造参数
    public Sprite DefaultSprite { get; private set; }
    public int Price { get; set; }
    public Sprite AboveSprite { get; private set; }
    public Sprite InSprite { get; private set; }
    public FishModel Model { get; set; }
    public bool Rare { get; set; }

    private BoxCollider2D coll;
    private SpriteRenderer sp;
    private float yBase;
    private int direction = 1;
    public float xScaleAnimDuration;
    Tweener shake;

    float speed;

    int orderInLayer;
    float upperDepth;
    float lowerDepth;
    float speedVariation;
    float baseSpeed;
    int flipXCorrelateDirection;
    AnimationCurve moveTrack;



    bool hooked;
    Tweener _squirm;
    bool squirm;
    public SpriteRenderer haloSp;
    public float haloScaleDuration = 2f;
    public float haloRotateDuration = 10f;
    Tweener haloScaler;
    Tweener haloRotator;
    Vector3 defaultLocalScale = Vector3.zero;
    public float shakeDuration = 5f;

    void Awake()
    {
        // The renderer may sit on a child object. initFish and resetFish both use it, so they
        // depend on Awake having run.
        sp = GetComponentInChildren<SpriteRenderer>();
    }

    #region MonoBehaviorMethod
    /// <summary>
    /// Rare fish use the special sprites and a price scaled by rarePriceMultiplier and truncated to
    /// an int: a price of 40 with multiplier 1.5 gives 60, and 30 with 1.5 gives 45.
    /// </summary>
    public void initFish(FishType type, bool rare)
    {
        if (rare)
        {
            DefaultSprite = type.specialDefaultSprite;
            AboveSprite = type.specialAboveSprite;
            InSprite = type.specialInSprite;
            Price = (int)(type.price * type.rarePriceMultiplier);
        }
        else
        {
            DefaultSprite = type.DefaultSprite;
            AboveSprite = type.AboveSprite;
            InSprite = type.InSprite;
            Price = type.price;
        }

        Rare = rare;
        orderInLayer = type.orderInLayer;
        squirm = type.squirm;
        upperDepth = type.upperDepth;
        lowerDepth = type.lowerDepth;
        // Stored as +1 or -1 so that calFlipx can combine it with direction by multiplication.
        flipXCorrelateDirection = type.flipXCorrelateDirection ? 1 : -1;
        moveTrack = type.moveTrack;
        Model = type.Model;
        baseSpeed = type.speed;
        speedVariation = type.speedVariation;
        sp.sprite = DefaultSprite;
        coll = gameObject.AddComponent<BoxCollider2D>();
        coll.isTrigger = true;
        resetFish();
    }
    #endregion

    /// <summary>
    /// Both sizes double the collider's half extents, so they need the collider that initFish adds.
    /// </summary>
    public float height()
    {
        return coll.bounds.extents.y * 2;
    }

    public float width()
    {
        return coll.bounds.extents.x * 2;
    }
    /// <summary>
    /// Resets the halo rotation, then spins it one full turn per haloRotateDuration, looping
    /// forever. Direction +1 gives a negative (clockwise) turn and -1 a positive one, so the spin
    /// follows the swim direction.
    /// </summary>
    Tweener buildHaloRotator()
    {
        haloSp.transform.rotation = Quaternion.identity;
        return haloSp.transform
                            .DORotate(new Vector3(0, 0, direction * -360), haloRotateDuration, RotateMode.FastBeyond360)
                            .SetLoops(-1, LoopType.Restart);
    }
    public void resetFish()
    {
        haloSp.enabled = Rare;
        sp.sprite = DefaultSprite;
        haloSp.transform.position = sp.bounds.center;
        // The halo scale is computed once per fish and cached, with zero meaning unset. It is 0.85
        // times the ratio of the fish's half-width to the halo's current half-width: a fish
        // half-width of 2 and a halo half-width of 1 give 1.7, and the pulse reaches 2.55.
        if (defaultLocalScale == Vector3.zero)
        {
            defaultLocalScale = Vector2.one * sp.bounds.extents.x / haloSp.bounds.extents.x * 0.85f;
        }
        haloScaler = haloSp.transform
                            .DOScale(defaultLocalScale * 1.5f, haloScaleDuration)
                            .SetLoops(-1, LoopType.Yoyo);
        haloRotator = buildHaloRotator();
        haloSp.transform.localScale = defaultLocalScale;
        sp.sortingOrder = orderInLayer;
        stopShake();

        gameObject.SetActive(true);
        coll.enabled = true;
        hooked = false;
        sp.sortingOrder = orderInLayer;
        sp.sprite = DefaultSprite;
        Bounds b = Util.Utility.GetCameraBounds();



        // Picks a depth inside the type's band and an x inside the camera bounds.
        yBase = Random.Range(upperDepth, lowerDepth);
        Vector3 pos = transform.position;
        pos.y = yBase;
        pos.x = Random.Range(b.min.x, b.max.x);
        transform.position = pos;
        transform.localScale = Vector3.one;
        transform.rotation = Quaternion.identity;

        direction = Util.Utility.RandomSign();

        speed = randomizeSpeed();
        sp.flipX = calFlipx(direction);

        if (squirm)
        {
            _squirm = transform.DOScaleX(1.2f, xScaleAnimDuration)
                                .SetLoops(-1, LoopType.Yoyo);
        }
    }

    /// <summary>
    /// The sprite is flipped when the product is -1. For example, direction -1 with the flag true
    /// (+1) flips it, while the same direction with the flag false (-1) does not.
    /// </summary>
    bool calFlipx(int direction)
    {
        return direction * flipXCorrelateDirection == -1;
    }

    /// <summary>
    /// With GameController's speed 3 and variation 0.5, a fish moves between 2.5 and 3.5 units per
    /// second.
    /// </summary>
    float randomizeSpeed()
    {
        return baseSpeed + Random.Range(-speedVariation, speedVariation);
    }

    void LateUpdate()
    {
        Bounds range = Util.Utility.GetCameraBounds();


        // This method does not move a hooked fish, though the camera bounds are still fetched
        // first.
        if (hooked)
        {
            return;
        }

        bool out_left = transform.position.x < range.min.x;
        bool out_right = transform.position.x > range.max.x;

        // Past either camera edge, the fish is turned back inward, gets a new speed and facing,
        // and its halo spin is rebuilt for the new direction.
        if (out_right)
        {
            direction = -1;
        }
        if (out_left)
        {
            direction = 1;
        }
        if (out_right || out_left)
        {
            speed = randomizeSpeed();
            sp.flipX = calFlipx(direction);
            // The current y becomes the new baseline. If the curve has pushed it above the band,
            // it moves to the bottom; if below, to the top. For example, with a band from -20 to
            // -60, a y of -15 gives a new base of -60.
            yBase = transform.position.y;
            if (yBase > upperDepth)
            {
                yBase = lowerDepth;
            }
            if (yBase < lowerDepth)
            {
                yBase = upperDepth;
            }
            if (haloRotator != null)
            {
                haloRotator.Kill();
                haloRotator = buildHaloRotator();
            }
        }

        // The curve input is the fraction of the camera width measured from the edge the fish
        // swims away from. On a view from -5 to 5, a fish moving right at x = 0 gives 0.5. Past an
        // edge, the value can exceed 1.
        float absNextX = transform.position.x + speed * direction * Time.deltaTime;
        float boundaryX = direction > 0 ? range.min.x : range.max.x;
        float position = Mathf.Abs(absNextX - boundaryX) / (range.max.x - range.min.x);
        float relNextY = 0f;

        // Without a curve, the fish swims level at yBase.
        if (moveTrack != null)
        {
            relNextY = moveTrack.Evaluate(position);
        }

        transform.position = new Vector2(absNextX, yBase + relNextY);
    }

    /// <summary>
    /// Killing the tween does not fire its OnComplete, so the rotation stays where the shake left
    /// it until resetFish sets it back to identity.
    /// </summary>
    public void stopShake()
    {
        if (shake != null)
        {
            shake.Kill();
            shake = null;
        }
    }
    public bool Hooked()
    {
        return hooked;
    }

    /// <summary>
    /// Disabling the collider stops a hooked fish from triggering again. Small and medium fish
    /// shake up to 15 degrees and large ones up to 7. With infinite loops, the OnComplete rotation
    /// reset does not run while the shake continues.
    /// </summary>
    public void Hook()
    {
        hooked = true;
        coll.enabled = false;
        if (Model == FishModel.Small || Model == FishModel.Medium)
        {
            shake = transform
                        .DOShakeRotation(shakeDuration, Vector3.forward * 15, 10, 90, false)
                        .SetLoops(-1, LoopType.Yoyo)
                        .OnComplete(() => transform.rotation = Quaternion.identity);
        }
        else
        {
            shake = transform
                                .DOShakeRotation(shakeDuration, Vector3.forward * 7, 10, 90, false)
                                .SetLoops(-1, LoopType.Yoyo)
                                .OnComplete(() => transform.rotation = Quaternion.identity);
        }
        if (haloRotator != null)
        {
            haloRotator.Kill();
            haloRotator = null;
        }
        if (haloScaler != null)
        {
            haloScaler.Kill();
            haloScaler = null;
        }
        haloSp.enabled = false;
        if (_squirm != null)
        {
            _squirm.Kill();
            _squirm = null;
        }
        transform.localScale = Vector3.one;
    }

    public enum FishModel
    {
        Small,
        Medium,
        Large
    }

    /// <summary>
    /// Per-species settings. The fields hidden from the inspector are filled in by
    /// GameController.Awake. fishCount sets how many instances are created, and rareFishCount how
    /// many rare picks are drawn among them.
    /// </summary>
    [System.Serializable]
    public class FishType
    {
        [HideInInspector]
        public int price;
        public AnimationCurve moveTrack;
        [HideInInspector]
        public int orderInLayer;
        public FishModel Model;
        public int fishCount;
        [HideInInspector]
        public float upperDepth;
        [HideInInspector]
        public float lowerDepth;

        [HideInInspector]
        public float speedVariation;
        public Sprite DefaultSprite;

        public Sprite AboveSprite;
        public Sprite InSprite;
        public Sprite specialDefaultSprite;
        public Sprite specialAboveSprite;
        public Sprite specialInSprite;
        [HideInInspector]
        public float speed;
        public bool squirm;
        public float rarePriceMultiplier = 1.5f;
        public int rareFishCount = 1;
        public bool flipXCorrelateDirection = true;
    }
}
