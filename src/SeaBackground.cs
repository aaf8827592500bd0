/*
 * Builds the deep-sea backdrop at Start and retints it as the camera descends. Start places
 * mountain sprites below a set depth, depth labels at fixed steps, and a bubble timer that re-arms
 * itself. Update splits the span from the top sprite's lower edge down to maxDepth into one
 * section per color and blends the two colors around the camera's top edge.
 */
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

public class SeaBackground : MonoBehaviour
{
    public SpriteRenderer topSp;

    [Header("背景色")]
    public Color[] bgColors = { Color.red, Color.gray, Color.green, Color.blue };

    [Header("深度标识")] public GameObject depthIndicatorPrefab;
    public int depthIndicatorInterval = 25;
    
    [Header("山")]
    public Sprite[] shallowMountains;
    public Sprite[] deepMountains;
    public float mountainInterval = 40f;
    public float minMountainDepth = -100f;
    public GameObject mountainPrefab;
    
    [Header("气泡")] 
    public GameObject bubblesPrefab;
    public Vector2 bubblesSpawnTime;
    
    private SpriteRenderer sp;
    private int currentColorSectionIndex;
    
    private float _topY;
    private float _colorSectionLength;
    
    private Timer bubblesTimer;

    private int mountainCount;
    
    // Use this for initialization
    void Start()
    {
        sp = GetComponent<SpriteRenderer>();

        _topY = topSp.bounds.min.y;
        // Each color gets an equal share of the depth span: _topY 0, maxDepth -400 and four colors
        // give 100 units each.
        _colorSectionLength = -(GameController.Instance.maxDepth - _topY) / bgColors.Length;
        Debug.Log("color section length:" + _colorSectionLength);
        
        // 初始化山
        mountainCount = (int) Mathf.Floor((minMountainDepth - GameController.Instance.maxDepth) / mountainInterval) + 1;
        Bounds cameraBounds = Util.Utility.GetCameraBounds();
        // Mountains start at minMountainDepth and step down by mountainInterval. For example, min
        // -100, maxDepth -400 and interval 40 give floor(300/40)+1 = 8 mountains, from -100 down
        // to -380.
        for (int i = 0; i < mountainCount; i++)
        {
            GameObject mountain = Instantiate(mountainPrefab, new Vector2(cameraBounds.center.x, minMountainDepth - i * mountainInterval), Quaternion.identity);
            SpriteRenderer mountainSp = mountain.GetComponent<SpriteRenderer>();
            // The lowest mountain always uses deepMountains[0]; the others cycle through
            // shallowMountains by index.
            if (i == mountainCount - 1)
            {
                // 最底层的山
                mountainSp.sprite = deepMountains[0];
            }
            else
            {
                mountainSp.sprite = shallowMountains[i % shallowMountains.Length];
            }
        }

        // This uses integer division. With maxDepth -400, baseDepth 0 and interval 25 it gives 16
        // + 2 = 18, so the loop places 17 labels from -25 m to -425 m at the camera's right edge,
        // measured from baseDepth.
        int indicatorBeginIndex = -((GameController.Instance.maxDepth - GameController.Instance.baseDepth) / depthIndicatorInterval) + 2;
        for (int i = 1; i < indicatorBeginIndex; i++)
        {
	        GameObject indicator = Instantiate(depthIndicatorPrefab);
	        int y = -i * depthIndicatorInterval;
	        indicator.GetComponent<TextMeshPro>().text = "" + y + "m --";
	        indicator.transform.position = new Vector2(Util.Utility.GetCameraBounds().max.x, GameController.Instance.baseDepth + y);
        }

        // The timer is created with autoplay on; SpawnBubbles picks a new random interval and
        // restarts it each time it expires.
        bubblesTimer = TimerManager.NewTimer(Random.Range(bubblesSpawnTime.x, bubblesSpawnTime.y), true);
        bubblesTimer.Elapsed += SpawnBubbles;
    }

    private void OnDisable()
    {
	    // Covers the case where Start never ran and no timer exists.
	    if (bubblesTimer == null)
	    {
		    return;
	    }
	    bubblesTimer.Elapsed -= SpawnBubbles;
    }

    void SpawnBubbles()
    {
	    if (!bubblesPrefab)
	    {
		    return;
	    }
	    // Bubbles appear only while this object is below baseDepth. They are placed anywhere
	    // across the camera width and within one orthographic half-height above or below this
	    // object.
	    if (transform.position.y < GameController.Instance.baseDepth)
	    {
		    Instantiate(bubblesPrefab, new Vector3(Random.Range(Util.Utility.GetCameraBounds().min.x, Util.Utility.GetCameraBounds().max.x), Random.Range(transform.position.y - Camera.main.orthographicSize, transform.position.y + Camera.main.orthographicSize), 0), Quaternion.identity);
	    }

	    bubblesTimer.Interval = Random.Range(bubblesSpawnTime.x, bubblesSpawnTime.y);
	    bubblesTimer.Restart();
    }

    // Update is called once per frame
    void Update()
    {
	    // 颜色深度转换
	    currentColorSectionIndex = ((int) Mathf.Floor(-Mathf.Min(0, Util.Utility.GetCameraBounds().max.y - _topY) / _colorSectionLength));
	    // With 100-unit sections and _topY 0, a camera top at -150 gives index floor(150/100) = 1,
	    // an offset of -50 and a lerp of 0.5, so the color sits halfway between bgColors[1] and
	    // bgColors[2]. Above _topY, both the index and the lerp are 0.
	    var vector1 = Mathf.Min(0, Util.Utility.GetCameraBounds().max.y - (_topY - (currentColorSectionIndex * _colorSectionLength)));
	    var lerpValue = -vector1 / _colorSectionLength;

	    // From the last section on, the deepest color holds with no blending.
	    if (currentColorSectionIndex >= bgColors.Length - 1)
	    {
		    sp.color = bgColors[bgColors.Length - 1];
	    }
	    else
	    {
		    sp.color = Color.Lerp(bgColors[currentColorSectionIndex], bgColors[currentColorSectionIndex + 1], lerpValue);
	    }
    }
}
