/*
 * Fills a box around this object with count randomly chosen cloud sprites and drifts each one
 * rightwards at its own speed. Any cloud that passes the right edge is sent back to a random spot
 * on the left. Start builds the clouds and Update moves them. The Alpha setter fades every
 * existing cloud at once, and resetCloud and initCloud apply the stored alpha to clouds placed
 * afterwards.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Clouds : MonoBehaviour
{
    float alpha;

    public float Alpha
    {
        get
        {
            return alpha;
        }
        set
        {
            // DOFade with a zero duration applies the alpha at once.
            for (int i = 0; i < clouds.Count; i++)
            {
                clouds[i].sp.DOFade(value, 0f);
            }
            alpha = value;
        }
    }
    public List<Sprite> cloudSprites;
    public int count;
    public GameObject cloudPrefab;

    [HideInInspector]
    public float zoneXExtend;
    public float zoneYExtend = 1.5f;
    List<Cloud> clouds = new List<Cloud>();
    public float speed = 1f;
    public int cloudOrderInLayer = 7;

    void Awake()
    {
        // The half-width of the zone is 1.5 times the camera's orthographic size, so with size 5
        // the clouds range from 7.5 units left to 7.5 units right of this object.
        zoneXExtend = Camera.main.orthographicSize * 1.5f;
    }
    void Start()
    {

        for (int i = 0; i < count; i++)
        {
            GameObject go = GameObject.Instantiate(cloudPrefab);
            SpriteRenderer sp = go.GetComponent<SpriteRenderer>();
            sp.sortingOrder = cloudOrderInLayer;
            sp.sprite = cloudSprites[Random.RandomRange(0, cloudSprites.Count)];

            Cloud cloud = new Cloud { t = go.transform, sp = sp };
            initCloud(cloud);
            go.transform.parent = transform;

            clouds.Add(cloud);
        }
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < count; i++)
        {
            Cloud c = clouds[i];
            c.t.position = new Vector2(c.t.position.x + c.speed * Time.deltaTime, c.t.position.y);
            if (c.t.position.x > transform.position.x + zoneXExtend)
            {
                resetCloud(c);
            }
        }
    }

    void resetCloud(Cloud c)
    {
        // The respawn x lies between zoneXExtend and orthographicSize to the left of this object,
        // so with size 5 a cloud reappears 5 to 7.5 units to the left.
        float x = transform.position.x + Random.RandomRange(-zoneXExtend, -Camera.main.orthographicSize);
        float y = transform.position.y + Random.RandomRange(-zoneYExtend, zoneYExtend);
        c.sp.DOFade(alpha, 0f);
        c.t.position = new Vector2(x, y);
        // With speed 1, each cloud gets between 0.5 and 1 units per second.
        c.speed = Random.RandomRange(speed / 2, speed);
    }

    void initCloud(Cloud c)
    {
        // The first placement spans the whole zone width, not just its left part.
        float x = transform.position.x + Random.RandomRange(-zoneXExtend, zoneXExtend);
        float y = transform.position.y + Random.RandomRange(-zoneYExtend, zoneYExtend);
        c.sp.DOFade(alpha, 0f);
        c.t.position = new Vector2(x, y);
        c.speed = Random.RandomRange(speed / 2, speed);
    }

    public class Cloud
    {
        public SpriteRenderer sp;
        public Transform t;
        public float speed;
    }
}
