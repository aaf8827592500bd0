/*
 * Runs one fishing round for the net object this sits on, moving it through the PlayState values
 * held in _playState. A press on startButtonZone starts the release animations. A DiveEvent then
 * reads the rope length and capacity, tweens the camera down and drops the net, and after a short
 * pause the camera climbs while drags steer the net sideways. Trigger contacts hook fish until the
 * net is full or the camera passes risingDepth, and either case calls Rise, which tweens the
 * camera back to zero and resets the net. A ThrowFishesEvent then flings the hooked fish with
 * physics, stores their total price in LevelCostIncomeManager and returns to Idle on the end
 * screen, while LateUpdate, coroutines and tween callbacks all read and write _playState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using Util;
using Events;

public class PlayController : MonoBehaviour
{
    #region Net Hook pos
    /// <summary>
    /// upperFollowSpeed is a per-second lerp rate for the rope's top point following the net in x;
    /// LateUpdate multiplies it by Time.deltaTime, so 2 at 60 fps closes about 3% of the gap each
    /// frame.
    /// </summary>
    [Header("渔网线参数")]
    public float upperFollowSpeed=2;
    /// <summary>
    /// How far the net drops while the rope extends at the start of a dive; also the margin used to
    /// decide when the net attaches to the camera.
    /// </summary>
    public float ropeLength=5;
    #endregion

    #region Catching fish
    [Header("捕捉到鱼后的动画")]
    public float catchAnimDuration = 1;
    public Ease catchAnimEase = Ease.InCubic;
    #endregion

    #region Animation Parameters
    [Header("鱼入网参数")]
    [Tooltip("小鱼入网速度")] public float moveToNetSpeed = 5;
    /// <summary>
    /// Number of physics steps waited between each stage of the medium and large fish net swap.
    /// </summary>
    [Tooltip("大鱼入网步骤的间隔，按帧度量")] public int largeFishInNetFrameInterval = 6;
    /// <summary>
    /// catchFish accepts a fish vertically when dy, the distance between the fish's bottom and the
    /// net collider's top, is below this value or lies inside the inNetYRelativeTolerance band.
    /// </summary>
    [Tooltip("入网可以容忍的最小y方向交叉")]public float inNetYToleranceMin = -1;
    /// <summary>
    /// Fractions of the net sprite height bounding the accepted dy; with a sprite 2 units tall the
    /// defaults accept dy between 0.4 and 1.6.
    /// </summary>
    [Tooltip("入网可以容忍的最小y方向交叉百分比")] public Vector2 inNetYRelativeTolerance = new Vector2(0.2f,0.8f);
    /// <summary>
    /// A fish passes horizontally when its centre is within this fraction of the net sprite width
    /// from the collider centre, for example 0.5 units for a net 2.5 units wide.
    /// </summary>
    [Tooltip("大鱼入网可以容忍的最小x方向交叉百分比")] public float inNetXRelativeTolerance = 0.2f;
    /// <summary>
    /// Other horizontal test: overlapped width divided by the fish's own width must exceed this, so
    /// a 2 unit wide fish needs more than 1.6 units of overlap.
    /// </summary>
    [Tooltip("小鱼入网需要和渔网的最小的重合度")] public float xOverlapMin = 0.8f;
    
    [Header("渔网下潜/回收参数")]
    public float diveDelayThanNetRelease = 1;
    /// <summary>
    /// Seconds taken to drop the net by ropeLength at the start of a dive.
    /// </summary>
    [Tooltip("伸展渔网时间")]public float extendRopeDuration = 2;
    /// <summary>
    /// Duration at the shallowest (x) and deepest (y) depth; DiveRiseDuration maps depth linearly
    /// onto this range, and riseDuration serves the return the same way.
    /// </summary>
    public Vector2 diveDuration=new Vector2(2,5);
    public Vector2 riseDuration=new Vector2(2,4);
    /// <summary>
    /// Seconds the net waits in the Static state after arriving before the camera starts climbing.
    /// </summary>
    public float staticAfterDiving=0.5f;
    /// <summary>
    /// Camera y above which climbing while fishing ends and Rise is called.
    /// </summary>
    [Tooltip("停止捕鱼的最小深度")]public float risingDepth = -20;
    /// <summary>
    /// Units per second the camera climbs during Fishing; the net rides along once it has been
    /// parented to the camera.
    /// </summary>
    [Tooltip("捕鱼时网的回收速度")]public float fishingVerticalSpeed = 2;
    #endregion
    
    #region Throw fish
    /// <summary>
    /// The launch velocity is throwDir times throwVMagnitude, so the defaults start a fish at (-7,
    /// 49) units per second.
    /// </summary>
    [Header("鱼的抛掷参数")]
    [Tooltip("抛掷力量")]public float throwVMagnitude=7;
    [Tooltip("抛掷时的重力效果")]public float throwGravityScale=16;
    [Tooltip("累加收益单次动画时间")]public float throwInterval = 0.5f;
    /// <summary>
    /// Bounds on the total throw time: throwInterval times the fish count is clamped into this
    /// range, so 20 fish at 0.5 give 10, cut down to 6.
    /// </summary>
    [Tooltip("单条鱼的收益动画时间")] public Vector2 throwFishDuration = new Vector2(1,6);
    /// <summary>
    /// Lifetime of each per-fish earnings popup; whatever is left after the throw interval is spent
    /// shrinking, falling and fading.
    /// </summary>
    public float aEarnAnimDuration = 0.8f;
    [Tooltip("抛掷方向")] public Vector2 throwDir=new Vector2(-1,7);
    public float xDistance=2.5f;
    public float t = 0.5f;
    #endregion
    /// <summary>
    /// Seconds between the sailor's release trigger and the net's release trigger.
    /// </summary>
    public float netReleaseDelay = 0.5f;
    public Ease ropeExtendEase = Ease.Linear;
    /// <summary>
    /// Multiplier from finger movement to net movement in world x; at 2, a 0.5 unit drag moves the
    /// net 1 unit.
    /// </summary>
    public float touchControlCoeff=2;
    public Color rareFishColor;
    /// <summary>
    /// Most fish thrown one by one; the prices of any beyond this are folded into the thrown ones.
    /// </summary>
    public int maxThrownFish=70;
    public TextMeshPro depthText;
    public Boat boat;
    /// <summary>
    /// Its y is the rope's top end and the height above which a rising net switches to DrawIn.
    /// </summary>
    public Transform netIdlePosition;
    /// <summary>
    /// Its x is where the net starts each dive and where it returns during Rise.
    /// </summary>
    public Transform netVerticalX;
    /// <summary>
    /// Point hooked fish gather at; changeNet keeps it 0.2 units above the bottom of the active net
    /// sprite.
    /// </summary>
    public Transform hookedPosition;

    /// <summary>
    /// Shows hooked count over capacity; visible only while the net is below baseDepth.
    /// </summary>
    public Text fishIndicator;

    /// <summary>
    /// Fish are launched from this point and end their throw once they fall back below its y.
    /// </summary>
    public Transform fishNetWaterSurface;
    public ParticleSystem rareFishCele;
    public ParticleSystem celeFishingEarn;
    public GameObject catchAnimPrefab;
    /// <summary>
    /// changeNet hides the current net before showing the next, and catch tests measure whichever
    /// net is current.
    /// </summary>
    [Tooltip("默认渔网")] public GameObject smallNet;
    [Tooltip("默认渔网")] public GameObject smallToMidiumNet;
    [Tooltip("默认渔网")] public GameObject mediumToLargeNet;
    [Tooltip("大鱼即将入网时的渔网")] public GameObject mediumNet;
    [Tooltip("大鱼在网内时的渔网")] public GameObject largeNet;
    
    [Tooltip("下潜动画节奏")]public AnimationCurve diveCurve;
    [Tooltip("停止捕鱼后的收网动画节奏")] public Ease riseEase;

    [Tooltip("累加的收益")] public TextMeshPro accuFishEarn;
    public AnimationCurve fishThrowTrace;
    public GameObject aFishEarnAnimPrefab;

    private Camera mainCamera;
    /// <summary>
    /// Target camera y for the dive, set in Dive from the rope length and baseDepth.
    /// </summary>
    private int depth;
    /// <summary>
    /// Capacity for this round; reaching it calls Rise.
    /// </summary>
    private int strength;
    private Collider2D coll;
    /// <summary>
    /// Fish in catch order; the throw uses this order when folding extra fish into the first
    /// maxThrownFish.
    /// </summary>
    private List<Fish> hookedFishes;
    /// <summary>
    /// The net's y when Awake ran, restored at the end of each Rise.
    /// </summary>
    private float initPostionY;
    private PlayState _playState;
    private LineRenderer lineRenderer;
    /// <summary>
    /// Index 0 is the rope's top end, index 1 the net end.
    /// </summary>
    private Vector3[] linePoints;
    /// <summary>
    /// Finger world x from the last frame; set to NaN on release, which the drag code skips.
    /// </summary>
    private float lastTouchX;
    
    public Animator netAnim;
    public Animator sailorAnim;

    /// <summary>
    /// Set when HandContraction pauses the animators during a held touch; LateUpdate re-enables
    /// them on release and clears it.
    /// </summary>
    private bool needContinuingReleaseNet;
    /// <summary>
    /// Picks black earnings text in daylight and white at night.
    /// </summary>
    private bool daylight;
    
    [NonSerialized()]public GameObject currentNet;
    /// <summary>
    /// Each stored action is invoked whenever the editor draws gizmos.
    /// </summary>
    private List<Action> gizmosQ = new List<Action>();
    /// <summary>
    /// The small net must already be currentNet so changeNet(smallNet) returns early and the net
    /// stays hidden until Dive; hookedPosition is therefore first placed when a different net is
    /// selected. Needs a Collider2D on this object and a LineRenderer on it or a child, and every
    /// listener added here is removed in OnDestroy.
    /// </summary>
    private void Awake()
    {
        currentNet = smallNet;
        currentNet.SetActive(false);
        changeNet(smallNet);
        initPostionY = transform.position.y;
        mainCamera = Camera.main;
        coll = GetComponent<Collider2D>();
        hookedFishes=new List<Fish>();
        linePoints = new []{transform.position,transform.position};
        lineRenderer = GetComponentInChildren<LineRenderer>();
        lineRenderer.enabled=false;
        GameEvents.AddListener(DaylightEvent.TYPE, enterDaylight);
        GameEvents.AddListener(NightEvent.TYPE, enterNight);
        GameEvents.AddListener(SailorReleaseHandContractionEvent.TYPE, HandContraction);
        GameEvents.AddListener(DiveEvent.TYPE, Dive);
        GameEvents.AddListener(ThrowFishesEvent.TYPE, ThrowFishes);
    }

    private void OnDestroy()
    {
        GameEvents.RemoveListener(DaylightEvent.TYPE, enterDaylight);
        GameEvents.RemoveListener(NightEvent.TYPE, enterNight);
        GameEvents.RemoveListener(SailorReleaseHandContractionEvent.TYPE, HandContraction);
        GameEvents.RemoveListener(DiveEvent.TYPE, Dive);
        GameEvents.RemoveListener(ThrowFishesEvent.TYPE, ThrowFishes);
    }

    /// <summary>
    /// If the touch is still held when this event arrives, both animators are paused until the
    /// touch is released.
    /// </summary>
    private void HandContraction(Events.Event e)
    {
        if (Input.GetMouseButton(0))
        {
            sailorAnim.enabled = false;
            netAnim.enabled = false;
            needContinuingReleaseNet = true;
        }   
    }

    private void enterDaylight(Events.Event e)
    {
        daylight = true;
    }

    private void enterNight(Events.Event e)
    {
        daylight = false;
    }

    /// <summary>
    /// Collapses both rope points onto the net so the rope starts with zero length.
    /// </summary>
    private void resetRope()
    {
        linePoints = new[]{transform.position,transform.position};
    }
    
    
    /// <summary>
    /// Called once per rise, from Rise's tween update when the net passes netIdlePosition.
    /// </summary>
    public void drawInFishhNet()
    {
        Debug.Log("draw in fishing");
        sailorAnim.SetTrigger("draw_in");
        netAnim.SetTrigger("draw_in");
    }

    IEnumerator delayReleaseNet()
    {
        yield return new WaitForSeconds(netReleaseDelay );
        netAnim.SetTrigger("release");
    }
    
    private void OnTriggerEnter2D(Collider2D other)
    {
        catchFish(other);
    }

    /// <summary>
    /// Hooks a fish only when it is tagged Fish, not already hooked, the net has room, and it
    /// passes both a vertical and a horizontal alignment test scaled by the net sprite's size.
    /// </summary>
    void catchFish(Collider2D other)
    {
        if (other.CompareTag("Fish") && hookedFishes.Count < strength)
        {
            var fish = other.GetComponent<Fish>();
            if (fish.Hooked()) return ;
            float dy = Mathf.Abs(other.bounds.min.y - coll.bounds.max.y);
            // Width of the horizontal intersection of the two bounds, zero when they do not meet.
            float overlapped = Mathf.Max(0,Mathf.Min(coll.bounds.max.x,other.bounds.max.x) - Mathf.Max(coll.bounds.min.x,other.bounds.min.x));
            float xPercent = overlapped / (other.bounds.extents.x*2);
            float dx =Mathf.Abs(coll.bounds.center.x - other.bounds.center.x);
            SpriteRenderer netSprite = currentNet.GetComponent<SpriteRenderer>();
            float netHeight = netSprite.bounds.extents.y * 2;
            float netWidth = netSprite.bounds.extents.x * 2;
            // Example with a net sprite 2 units tall and 2.5 wide: dy of 1.0 lies in the band 0.4
            // to 1.6, and a fish whose centre is 0.4 from the collider centre then passes since
            // 0.4 < 0.5.
            if ((dy > inNetYRelativeTolerance.x*netHeight && dy < inNetYRelativeTolerance.y*netHeight ) || dy < inNetYToleranceMin)
                if (dx < inNetXRelativeTolerance*netWidth || xPercent > xOverlapMin)
                {
                    if (hookedFishes.Count >= strength) return;
                    hookedFishes.Add(fish);
                    fish.Hook();
                    // Parenting makes the fish follow the net's drags and the camera's movement.
                    other.transform.SetParent(transform);
                    fishIndicator.text = $"{hookedFishes.Count} / {strength}";
                    fishInNet(fish);
                    MobileHapticManager.Instance.Vibrate(MobileHapticManager.E_FeedBackType.ImpactLight);
                    animCatchEarn(fish);
                    // Filling the net ends fishing at once; Rise disables the collider so no
                    // further contacts arrive.
                    if (hookedFishes.Count == strength)
                    {
                        Rise();
                    }
                }
        }
    }

    /// <summary>
    /// Enter and stay both call catchFish, so a fish that fails alignment on entry is tried again
    /// on later physics steps while it still overlaps.
    /// </summary>
    private void OnTriggerStay2D(Collider2D other)
    {
        catchFish(other);
    }

    /// <summary>
    /// With integer arguments Random.Range returns -1 or 0, so the popup lands at one of four
    /// offsets near the net.
    /// </summary>
    void animCatchEarn(Fish fish)
    {
        var obj=Instantiate(catchAnimPrefab,
                new Vector3(transform.position.x-0.5f+ UnityEngine.Random.Range(-1,1),
                    transform.position.y - 2 +  UnityEngine.Random.Range(-1,1), 0),
                Quaternion.identity);
        TextMeshPro text = obj.GetComponent<TextMeshPro>();
        if (fish.Rare)
        {
            text.color=rareFishColor;
            text.text = "+$" + fish.Price +  "\nRare" ;
        }
        else
        {
            text.text = "+$ " + fish.Price;
        }
        // The scale steps total catchAnimDuration, while the fade starts at 0.3 seconds and runs
        // the full duration, so the sequence lasts catchAnimDuration plus 0.3 and the ease spans
        // all of it.
        var s = DOTween.Sequence();
        s.Append(obj.transform.DOScale(Vector3.one*1.2f, catchAnimDuration*0.3f));
        s.Append(obj.transform.DOScale(Vector3.zero, catchAnimDuration*0.7f));
        s.Insert(0.3f,text.DOFade(0, catchAnimDuration));
        s.SetEase(catchAnimEase);
        if (fish.Rare)
        {
            rareFishCele.Play();
        }
    }

    /// <summary>
    /// Also repositions hookedPosition for the new sprite, so a sprite 3 units tall puts it at
    /// local y -2.8, then snaps hooked fish there while Fishing.
    /// </summary>
    void changeNet(GameObject net)
    {
        if (currentNet ==net) return ;
        currentNet.SetActive(false);
        net.SetActive(true);
        currentNet = net;
        var netSprite = currentNet.GetComponent<SpriteRenderer>();
        hookedPosition.localPosition = new Vector2(0,-netSprite.bounds.extents.y*2 + 0.2f);
        updateHookedFishesPosition(hookedPosition);
    }

    /// <summary>
    /// Only moves fish in the Fishing state; during Static or Diving fish keep their own positions.
    /// </summary>
    void updateHookedFishesPosition(Transform t)
    {
        if (_playState==PlayState.Fishing)
            for (int i = 0; i < hookedFishes.Count; i++)
            {  
                hookedFishes[i].transform.position = t.position;
            }
    }
    
    /// <summary>
    /// Reads hookedPosition afresh each step, so a fish keeps tracking the hook while the net is
    /// dragged; the loop ends only once both coordinates match within Mathf.Approximately.
    /// </summary>
    IEnumerator moveToNet(Fish fish)
    {
        while (
               !Mathf.Approximately(fish.transform.position.y, hookedPosition.position.y)
               || !Mathf.Approximately(fish.transform.position.x, hookedPosition.position.x)   
               )
        {
            // This eases the fish toward the hook by a fraction of the remaining gap each physics
            // step. The factor is Time.fixedDeltaTime * moveToNetSpeed. With the default of 5 and
            // a 0.02 step it is 0.1, so the fish settles at the hook.
            fish.transform.position += Time.fixedDeltaTime * moveToNetSpeed * (hookedPosition.position - fish.transform.position);
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Small fish always glide in. A medium fish glides only if the large net is already shown;
    /// otherwise it runs the two-step swap to the medium net, which replays through
    /// smallToMidiumNet if a medium fish was caught before. A large fish always swaps to the large
    /// net.
    /// </summary>
    void fishInNet(Fish fish)
    {
        switch (fish.Model)
        {
            case Fish.FishModel.Small:
                StartCoroutine(moveToNet(fish));
                break;
            case Fish.FishModel.Medium:
                if (currentNet == largeNet)
                {
                    StartCoroutine(moveToNet(fish));
                }
                else
                {
                    StartCoroutine(AnimInNetCouroutine(smallToMidiumNet,mediumNet,fish));
                }
                break;
            case Fish.FishModel.Large:
                StartCoroutine(AnimInNetCouroutine(mediumToLargeNet,largeNet,fish));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Lines the fish up under the hook in x, then after a wait switches to its above sprite and
    /// snaps to the hook as the middle net shows, then after a second wait switches to its inside
    /// sprite and shows the end net. That last changeNet moves hookedPosition again and, while
    /// Fishing, carries all hooked fish to the new spot.
    /// </summary>
    IEnumerator AnimInNetCouroutine(GameObject middle, GameObject end, Fish fish)
    {
        fish.transform.position = new Vector2(hookedPosition.position.x,fish.transform.position.y);
        for(var i=0;i<largeFishInNetFrameInterval;i++) yield return new WaitForFixedUpdate();
        if(fish.AboveSprite!=null) fish.GetComponent<SpriteRenderer>().sprite = fish.AboveSprite;
        fish.transform.position = new Vector2(hookedPosition.position.x, hookedPosition.position.y);
        changeNet(middle);
        for(var i=0;i<largeFishInNetFrameInterval;i++) yield return new WaitForFixedUpdate();
        if(fish.InSprite!=null) fish.GetComponent<SpriteRenderer>().sprite = fish.InSprite;
        fish.transform.position = hookedPosition.position;
        changeNet(end);
    }
    
    /// <summary>
    /// With B = -baseDepth + DEFAULT_LENGTH and M = -maxDepth the result is x + (y - x) * (depth -
    /// B) / (M - B). For B = 20, M = 100 and diveDuration (2,5), a depth of 60 gives 2 + 3 * 40 /
    /// 80 = 3.5 seconds. Depths outside B to M are not clamped.
    /// </summary>
    private float DiveRiseDuration(bool dive, float depth)
    {
        Vector2 d1;
        if (dive) d1 = diveDuration;
        else d1 = riseDuration;
        float d = (d1.y - d1.x) / (-GameController.Instance.maxDepth - (-GameController.Instance.baseDepth + LevelCostIncomeManager.DEFAULT_LENGTH)) *
                  (depth - (-GameController.Instance.baseDepth + LevelCostIncomeManager.DEFAULT_LENGTH)) + d1.x;
        return d;
    }

    /// <summary>
    /// Camera target comes from the current rope length offset by baseDepth and capacity from the
    /// current strength level, and the previous round's list is cleared. The net starts at the idle
    /// point and drops by ropeLength while the camera tween runs.
    /// </summary>
    void Dive(Events.Event e)
    {
        depth = -LevelCostIncomeManager.Instance.Length() + GameController.Instance.baseDepth;
        strength = LevelCostIncomeManager.Instance.Strength();
        fishIndicator.text = "0 / " + strength;
        hookedFishes.Clear();
        float diveDuration = DiveRiseDuration(true, Mathf.Abs(depth));
        lineRenderer.enabled = true;
        currentNet.SetActive(true);
        transform.position = new Vector2(netVerticalX.position.x,netIdlePosition.transform.position.y);
        resetRope();
        var ropeExtend = transform.DOMoveY(transform.position.y - ropeLength, extendRopeDuration).SetEase(ropeExtendEase);
        // Once the net raised by ropeLength is above the camera's top edge, the net is parented to
        // the camera and its own drop is cut short, so from then on it moves with the camera.
        mainCamera.transform.DOMoveY(depth, diveDuration).OnUpdate(()=>
        {
            if (transform.parent==null)
            {
                if (transform.position.y + ropeLength > mainCamera.transform.position.y+ Utility.GetCameraBounds().extents.y)
                {
                    transform.SetParent(mainCamera.transform);
                    ropeExtend?.Kill();
                }
            }
        }).OnComplete(()=>{
                    // The collider stays disabled during the dive, so fish are only caught after
                    // arriving. Fishing then starts after staticAfterDiving seconds, unless the
                    // net has filled and risen by then.
                    coll.enabled = true;
                    StartCoroutine(delayToFishing());
        }).SetEase(diveCurve);
        ScreensManager.Instance.ChangeScreen(Screens.GAME);
        // Disabled in the same frame the tweens start, so nothing is caught on the way down.
        coll.enabled = false;
    }

    /// <summary>
    /// The Static check keeps a Rise that happened during the pause from being overwritten with
    /// Fishing.
    /// </summary>
    IEnumerator delayToFishing()
    {
        _playState = PlayState.Static;
        yield return new WaitForSeconds(staticAfterDiving);
        if (_playState == PlayState.Static) _playState = PlayState.Fishing;
    }
    
    /// <summary>
    /// Handles touch input first, then per-state camera movement, the depth readout, the fish
    /// counter and the rope drawing.
    /// </summary>
    private void LateUpdate()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // A round starts only from Idle on the main screen with the press inside
            // startButtonZone; Dive itself runs later from DiveEvent.
            if (_playState==PlayState.Idle && ScreensManager.Instance.IsMainScreen()
                && RectTransformUtility.RectangleContainsScreenPoint(startButtonZone, Input.mousePosition))
            {
                _playState = PlayState.Diving;
                sailorAnim.SetTrigger("release");
                StartCoroutine(delayReleaseNet());
            }
            lastTouchX = mainCamera.ScreenToWorldPoint(Input.mousePosition).x;
        }
        else if (Input.GetMouseButton(0))
        {
            // The finger's world x change times touchControlCoeff is added to the net's x, then
            // clamped to the camera's horizontal bounds.
            if (_playState==PlayState.Fishing || _playState==PlayState.Diving|| _playState==PlayState.Static)
            {
                if (!float.IsNaN(lastTouchX))
                {
                    var nowPos = mainCamera.ScreenToWorldPoint(Input.mousePosition).x;
                    var x = Mathf.Min(Utility.GetCameraBounds().max.x,
                        Mathf.Max(Utility.GetCameraBounds().min.x,
                            transform.position.x + touchControlCoeff*(nowPos - lastTouchX)));
                    transform.position = new Vector3(x,transform.position.y,transform.position.z);
                }
            }
            lastTouchX = mainCamera.ScreenToWorldPoint(Input.mousePosition).x;
        }
        else if(Input.GetMouseButtonUp(0))
        {
            lastTouchX = Single.NaN;
            if (needContinuingReleaseNet)
            {
                netAnim.enabled = true;
                sailorAnim.enabled = true;
                needContinuingReleaseNet = false;
            }

        }
        
        
        // Checked every frame, so the camera keeps climbing until it passes risingDepth.
        if (_playState == PlayState.Fishing)
        {
            mainCamera.transform.position =
                new Vector3(mainCamera.transform.position.x, mainCamera.transform.position.y + fishingVerticalSpeed * Time.deltaTime,
                    mainCamera.transform.position.z);
            if (mainCamera.transform.position.y > risingDepth)
            {
                Rise();
            }
        }
        
        // Shown only while Diving with the net below baseDepth; the int cast truncates toward
        // zero.
        if (_playState==PlayState.Diving)
        {
            if (transform.position.y
                < GameController.Instance.baseDepth)
            {
                depthText.enabled = true;
                depthText.text = (int)(hookedPosition.transform.position.y - GameController.Instance.baseDepth) + "m";
            }
            else depthText.enabled = false;
        }
        else
        {
            depthText.enabled = false;
        }

        if (transform.position.y
            < GameController.Instance.baseDepth)
        {
            fishIndicator.gameObject.SetActive(true);
        }
        else
        {
            fishIndicator.gameObject.SetActive(false);
        }

        
        if (lineRenderer.enabled)
        {
            if (_playState==PlayState.Fishing || _playState==PlayState.Diving|| _playState==PlayState.Static)
            {
                // The top end eases toward the net in x and its y is capped at the camera's top
                // edge so it stays on screen.
                linePoints[0].x = Mathf.Lerp(linePoints[0].x, transform.position.x,
                    upperFollowSpeed * Time.deltaTime);
                linePoints[0].y = Mathf.Min(netIdlePosition.position.y,Utility.GetCameraBounds().max.y);
                linePoints[1].x = transform.position.x;
                linePoints[1].y = transform.position.y;
                lineRenderer.positionCount = linePoints.Length;
                lineRenderer.SetPositions(linePoints);    
            }
            else if (_playState==PlayState.Rising)
            {
                // During Rising both ends share the net's x, drawing a vertical rope; in Idle and
                // DrawIn the points are not updated.
                linePoints[0].x = transform.position.x;
                linePoints[0].y = Mathf.Min(netIdlePosition.position.y,Utility.GetCameraBounds().max.y);
                linePoints[1].x = transform.position.x;
                linePoints[1].y = transform.position.y;
                lineRenderer.positionCount = linePoints.Length;
                lineRenderer.SetPositions(linePoints);    
            }
        }
        
        
        

    }

    /// <summary>
    /// Duration comes from the camera's current depth through DiveRiseDuration, and the net
    /// recentres in x over the same time. The state switches to DrawIn once, and on completion the
    /// net is detached, hidden, reset to the small net at its initial height; the state is left as
    /// is until ThrowFishes sets Idle.
    /// </summary>
    public void Rise()
    {
        if (_playState==PlayState.Rising) return ;
        _playState = PlayState.Rising;
        coll.enabled = false;
        var s = DOTween.Sequence();
        float d = DiveRiseDuration(false, -mainCamera.transform.position.y);
        s.Append(mainCamera.transform.DOMoveY(0,d).OnUpdate(() =>
            {
                if (transform.position.y > netIdlePosition.transform.position.y&&_playState!=PlayState.DrawIn)
                {
                    _playState = PlayState.DrawIn;
                    drawInFishhNet();
                }
            }).OnComplete(() =>
                {
                    transform.SetParent(null);
                    lineRenderer.enabled = false;
                    currentNet.SetActive(false);
                    changeNet(smallNet);
                    transform.position = new Vector2(netVerticalX.position.x,initPostionY);
                }).SetEase(riseEase)
        ); 
        s.Insert(0,transform.DOMoveX(netVerticalX.position.x, d));
    }

    /// <summary>
    /// Stops every coroutine on this behaviour first, including fish still gliding or swapping
    /// nets, so they do not fight the throw. With nothing hooked it goes straight to Idle and the
    /// end screen.
    /// </summary>
    private void ThrowFishes(Events.Event e)
    {
        StopAllCoroutines();
        if (hookedFishes.Count > 0)
        {
            StartCoroutine(ThrowFishes());
        }
        else
        {
            MobileHapticManager.Instance.Vibrate(MobileHapticManager.E_FeedBackType.ImpactMedium);
            _playState=PlayState.Idle;
            ScreensManager.Instance.ChangeScreen(Screens.END);
        }
    }
    
    IEnumerator  ThrowFishes()
    {
        // The time is spread evenly: 20 fish give min(6, max(10, 1)) = 6 seconds, so animInterval
        // is 0.3 seconds between throws.
        float correctedDuration =
            Mathf.Min(throwFishDuration.y, Mathf.Max(throwInterval * hookedFishes.Count, throwFishDuration.x));
        // At most maxThrownFish fish are thrown. With more, the earnings of fish at indices
        // i + j*maxThrownFish are added in with fish i. Rounding up gives, for example,
        // multiple = 3 for 150 fish.
        int thrown = Mathf.Min(hookedFishes.Count, maxThrownFish);
        int multiple = (hookedFishes.Count + maxThrownFish - 1) / maxThrownFish;
        float animInterval = correctedDuration / thrown;
        MobileHapticManager.Instance.Vibrate(MobileHapticManager.E_FeedBackType.ImpactMedium);
        accuFishEarn.gameObject.SetActive(true);
        int earn = 0;
        for (int i = 0; i < thrown; i++)
        {
            var fish = hookedFishes[i];
            StartCoroutine(throwF(fish,i));
            AnimText(fish,animInterval);
            if (fish.Rare)
            {
                celeFishingEarn.Play(); 
            }

            int incM = fish.Price;
            if (multiple > 1)
            {
                for (int j = 1; j < multiple; j++)
                {
                    // Fish past the thrown count are detached and reset without being thrown; only
                    // their price is counted.
                    var idx = j * maxThrownFish + i;
                    if (idx < hookedFishes.Count)
                    {
                        Fish mFish = hookedFishes[idx];
                        incM += mFish.Price;
                        mFish.transform.SetParent(null);
                        mFish.resetFish();
                    }
                }
            }
            earn += incM;
            accuFishEarn.text = "+$ " + earn;
            accuFishEarn.color = daylight ? Color.black : Color.white;
            if (i == thrown - 1)
            {
                MobileHapticManager.Instance.Vibrate(MobileHapticManager.E_FeedBackType.ImpactMedium);
            }
            yield return new WaitForSeconds(animInterval);
        }
        // The total is stored after every throw has started; the state returns to Idle one second
        // later.
        LevelCostIncomeManager.Instance.totalGain = earn;
        yield return new WaitForSeconds(1);
        _playState=PlayState.Idle;
        accuFishEarn.text = String.Empty;
        accuFishEarn.gameObject.SetActive(false);
        ScreensManager.Instance.ChangeScreen(Screens.END);
        
    }

    /// <summary>
    /// The popup starts at a fixed world point; over interval it fades in, grows to 1.3 and rises 1
    /// unit, then over aEarnAnimDuration minus interval it shrinks, drops 2.5 units and fades out.
    /// With interval 0.3 and the default 0.8 the second phase takes 0.5 seconds.
    /// </summary>
    private void AnimText(Fish fish, float interval)
    {
        var obj = GameObject.Instantiate(aFishEarnAnimPrefab, new Vector3(0, 3.5f, 0),
            Quaternion.identity);
        AFishEarn textAnim = obj.GetComponent<AFishEarn>();
        textAnim.Init(fish.DefaultSprite,  "+$ " + fish.Price,daylight);
        var s = DOTween.Sequence();
        // A zero-length fade makes the popup start invisible.
        s.Append(textAnim.DOFade(0,0));
        s.Append(obj.transform.DOScale(Vector3.one*1.3f, interval));
        s.Insert(0,textAnim.DOFade(1,interval));
        s.Insert(0,obj.transform.DOMoveY(obj.transform.position.y + 1, interval));
        s.Append(obj.transform.DOScale(Vector3.one*0.8f, aEarnAnimDuration-interval));
        s.Insert(interval,obj.transform.DOMoveY(obj.transform.position.y - 2.5f,  aEarnAnimDuration-interval));
        s.Insert(interval,textAnim.DOFade(0, aEarnAnimDuration-interval));
        
        // Pulses the running total once per fish over the same interval.
        Sequence s2 = DOTween.Sequence();
        s2.Append(accuFishEarn.gameObject.transform.DOScale(Vector3.one*1.3f,interval*0.5f));
        s2.Append(accuFishEarn.gameObject.transform.DOScale(Vector3.one,interval*0.5f));
    }

    private void OnDrawGizmos()
    {
        for (int i = 0; i < gizmosQ.Count; i++)
        {
            gizmosQ[i]();
        }
    }

    /// <summary>
    /// Launched from the water surface with a shrink to half size, an endless spin and a new
    /// Rigidbody2D, drawing at sorting order 15 while going up and 9 once falling. When it drops
    /// below the surface the tweens and body are removed and the fish is reset.
    /// </summary>
    IEnumerator throwF(Fish fish, int index)
    {
        fish.transform.SetParent(null);
        fish.transform.position = fishNetWaterSurface.position;
        Tweener scaler = fish.transform.DOScale(Vector2.one * 0.5f, 1);
        Tweener rotater=fish.transform.DORotate(new Vector3(0, 0, 1) * 360, 2, RotateMode.FastBeyond360).SetLoops(-1);
        Rigidbody2D rigidbody2D = fish.gameObject.AddComponent<Rigidbody2D>();
        rigidbody2D.velocity = throwDir*throwVMagnitude;
        rigidbody2D.gravityScale = throwGravityScale;
        SpriteRenderer sp = fish.GetComponent<SpriteRenderer>();
        sp.sortingOrder = 15;
        yield return new WaitForEndOfFrame();
        while(rigidbody2D.position.y>=fishNetWaterSurface.position.y)
        {
            if (rigidbody2D.velocity.y < 0)
            {
                sp.sortingOrder = 9;
            }
            yield return new WaitForFixedUpdate();
        }
        
        scaler.Kill();
        rotater.Kill();
        Destroy(rigidbody2D);
        fish.resetFish();
    }
    
    /// <summary>
    /// Round order: Idle, Diving after the start press, Static when the dive tween completes,
    /// Fishing after the pause, Rising, DrawIn once the net passes the idle height, and Idle after
    /// the throw. Rise can also follow Static if the net fills during the pause.
    /// </summary>
    enum PlayState
    {
        Idle,
        Diving,Fishing,Rising,DrawIn,Static
    }
    
    
    /// <summary>
    /// Screen-space rectangle a press must fall inside to start a round.
    /// </summary>
    public RectTransform startButtonZone;
}
