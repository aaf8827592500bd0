/*
 * Builds the fish population at startup. Awake gives each FishType, in array order, a depth band,
 * speed, price and draw order, then instantiates fishCount fish of that type with some marked
 * rare. Finally it computes the deepest point and hands it to LevelCostIncomeManager.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameController : MonoBehaviour
{
    public static GameController Instance;
    public LevelCostIncomeManager _levelCostIncomeManager;
    [SerializeField]
    private Fish fishPrefab;
    [SerializeField]
    private Fish.FishType[] fishTypes;
    public int baseDepth = -20;
    public int sectionHeight = 40;
    public int overlapHeight = 20;
    public float speedVariation = 0.5f;
    public float speed = 3f;
    public float floatVideoDuration = 10f;
    [HideInInspector]
    public int maxDepth;

    void Awake()
    {
        Instance = this;
        System.Random r = new System.Random();
        for (int i = 0; i < fishTypes.Length; i++)
        {
            Fish.FishType currentType = fishTypes[i];

            // Bands step down by sectionHeight minus overlapHeight and overlap by overlapHeight.
            // With the defaults, index 0 spans -20 to -60 and index 1 spans -40 to -80.
            currentType.upperDepth = baseDepth - Mathf.Max(0, i) * (sectionHeight - overlapHeight);
            currentType.lowerDepth = currentType.upperDepth - sectionHeight;
            currentType.speedVariation = speedVariation;
            currentType.speed = speed;
            // Deeper types pay more and draw further back: index 2 gets price 50 and sorting order
            // -2.
            currentType.price = 30 + i * 10;
            currentType.orderInLayer = -i;

            // Rare indices are drawn with replacement, so repeated picks can yield fewer rare fish
            // than rareFishCount.
            int[] specials = new int[currentType.rareFishCount];
            for (int x = 0; x < currentType.rareFishCount; x++)
            {
                specials[x] = r.Next(0, currentType.fishCount);
            }
            for (int j = 0; j < currentType.fishCount; j++)
            {
                Fish f = GameObject.Instantiate(fishPrefab);
                bool rare = specials.Contains(j);
                f.initFish(fishTypes[i], rare);
            }
        }
        // This is the bottom of the last band: with 3 types and the defaults, -20 - 2 * 20 - 40 =
        // -100.
        maxDepth = baseDepth - (fishTypes.Length - 1) * (sectionHeight - overlapHeight) - sectionHeight;
        _levelCostIncomeManager.Initiate(maxDepth, baseDepth);
    }

    void Start()
    {
    }

    IEnumerator showRewardVideo()
    {
        yield return new WaitForSeconds(2f);
        MonoSingleton<AdAction>.Instance.closeFloatingVideo();
        StartCoroutine(closeFloatingVideo());
    }

    IEnumerator closeFloatingVideo()
    {
        yield return new WaitForSeconds(floatVideoDuration);
        MonoSingleton<AdAction>.Instance.closeFloatingVideo();
    }

}
