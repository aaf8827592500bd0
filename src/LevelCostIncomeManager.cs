/*
 * Keeps the player's upgrade levels and money in PlayerPrefs and prices upgrades on an exponential
 * curve. Awake loads the three levels and the wallet, and Initiate caps the length level using the
 * world depth. Each Buy method deducts the current cost before raising the level and saving it. On
 * pause the time is stored; on resume the elapsed minutes become totalGain and the return screen
 * opens, where CollectMoney or CollectDoubleMoney moves the gain into the wallet.
 */
using UnityEngine;

public class LevelCostIncomeManager : MonoBehaviour
{
    public static LevelCostIncomeManager Instance;
    public static string KEY_LENGTH_LEVEL = "length_level";
    public static string KEY_STRENGTH_LEVEL = "strength_level";
    public static string KEY_OFFLINE_EARN_LEVEL = "offline_earn_level";

    public static string KEY_WALLET = "wallet";

    public static int DEFAULT_LENGTH = 30;
    public static int DEFAULT_STRENGTH = 3;
    public int maxStrengthLevel = 100;

    [Header("离线收益计算")]
    [Tooltip("公式乘数")]
    public float offlineEarnBase = 2f;
    [Tooltip("指数函数底数")]
    public int offlineEarnMultiplier = 1;

    [Header("费用计算")]
    [Tooltip("公式乘数")]
    public int costMultiplier = 100;
    [Tooltip("指数函数底数")]
    public float costBase = 2f;

    int lengthLevel;
    int MaxLengthLevel { get; set; }
    int strengthLevel;
    int offlineEarnLevel;

    /// <summary>
    /// The wallet is a long saved as a string, since PlayerPrefs has no 64-bit integer setter.
    /// </summary>
    [HideInInspector]
    public long wallet;
    [HideInInspector]
    public long totalGain;

    public bool adShowing;
    bool hasFocus;

    void Awake()
    {
        if (Instance)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
        }
        // Missing keys load as level 0 and a wallet of 0. A stored wallet string that is not a
        // number makes Convert.ToInt64 throw.
        lengthLevel = PlayerPrefs.GetInt(KEY_LENGTH_LEVEL, 0);
        strengthLevel = PlayerPrefs.GetInt(KEY_STRENGTH_LEVEL, 0);
        offlineEarnLevel = PlayerPrefs.GetInt(KEY_OFFLINE_EARN_LEVEL, 0);
        wallet = System.Convert.ToInt64(PlayerPrefs.GetString(KEY_WALLET, "0"));
    }

    void OnApplicationFocus(bool hasFocus)
    {
        this.hasFocus = hasFocus;
    }

    void OnApplicationPause(bool paused)
    {
        //显示广告时紧跟一个OnApplicationPause(false)，不做其中代码处理
        if (adShowing)
        {
            // While an ad is showing, pause events are ignored. The flag clears on the first
            // resume that arrives while the app has focus.
            if (hasFocus && !paused)
            {
                adShowing = false;
            }
            return;
        }
        if (paused)
        {
            // The time is saved as text in the current culture's default format, and
            // DateTime.Parse reads it back on resume.
            System.DateTime now = System.DateTime.Now;
            PlayerPrefs.SetString("Date", now.ToString());
        }
        else
        {
            string lastTime = PlayerPrefs.GetString("Date", string.Empty);
            if (lastTime != string.Empty)
            {
                System.DateTime lastDate = System.DateTime.Parse(lastTime);
                // The cast truncates elapsed minutes before the multiply, so 90.7 minutes at 8 per
                // minute gives 720. A clock set backwards gives a negative gain, which does not
                // open the return screen.
                totalGain = (long)(System.DateTime.Now - lastDate).TotalMinutes * OfflineEarn();
                if (totalGain > 0)
                {
                    ScreensManager.Instance.ChangeScreen(Screens.RETURN);
                }
            }
        }
    }

    void OnApplicationQuit()
    {
        OnApplicationPause(true);
    }

    public void BuyLength()
    {
        // Affordability and caps are checked only in the CanBuy methods, not here.
        wallet -= LengthCost();
        lengthLevel++;
        PlayerPrefs.SetInt(KEY_LENGTH_LEVEL, lengthLevel);
        PlayerPrefs.SetString(KEY_WALLET, "" + wallet);
    }

    public void BuyStrength()
    {
        wallet -= StrengthCost();
        strengthLevel++;
        PlayerPrefs.SetInt(KEY_STRENGTH_LEVEL, strengthLevel);
        PlayerPrefs.SetString(KEY_WALLET, "" + wallet);
    }

    public void BuyOfflineEarnings()
    {
        wallet -= OfflineEarnCost();
        offlineEarnLevel++;
        PlayerPrefs.SetInt(KEY_OFFLINE_EARN_LEVEL, offlineEarnLevel);
        PlayerPrefs.SetString(KEY_WALLET, "" + wallet);
    }

    public void CollectMoney()
    {
        wallet += totalGain;
        PlayerPrefs.SetString(KEY_WALLET, "" + wallet);
        totalGain = 0;
    }

    public void CollectDoubleMoney()
    {
        wallet += totalGain * 2;
        PlayerPrefs.SetString(KEY_WALLET, "" + wallet);
        totalGain = 0;
    }

    public bool CanBuyLength()
    {
        return wallet >= LengthCost() && !Instance.MeetMaxLength();
    }

    public bool CanBuyStrength()
    {
        return wallet >= StrengthCost() && !Instance.MeetMaxStrength();
    }

    public bool CanBuyOfflineEarn()
    {
        return wallet >= OfflineEarnCost();
    }

    public bool MeetMaxLength()
    {
        // MaxLengthLevel stays 0 until Initiate runs, so before that any non-negative level counts
        // as maxed.
        return lengthLevel >= MaxLengthLevel;
    }

    public bool MeetMaxStrength()
    {
        return strengthLevel >= maxStrengthLevel;
    }

    public long LengthCost()
    {
        return Cost(lengthLevel);
    }

    public long StrengthCost()
    {
        return Cost(strengthLevel);
    }

    public long OfflineEarnCost()
    {
        return Cost(offlineEarnLevel);
    }

    public int Length()
    {
        return lengthLevel * 10 + DEFAULT_LENGTH;
    }

    public int Strength()
    {
        return strengthLevel + DEFAULT_STRENGTH;
    }

    /// <summary>
    /// This is the income per offline minute. With offlineEarnMultiplier 1 and offlineEarnBase 2,
    /// level 3 earns 8 per minute.
    /// </summary>
    public long OfflineEarn()
    {
        return (long)(offlineEarnMultiplier * Mathf.Pow(offlineEarnBase, offlineEarnLevel));
    }

    public void Initiate(int maxDepth, int baseDepth)
    {
        // Counts how many 10-unit length upgrades fit below the default length. For example,
        // maxDepth -100 and baseDepth -20 give (100 - 20 - 30) / 10 = 5, with integer division
        // rounding toward zero.
        MaxLengthLevel = (-maxDepth + baseDepth - DEFAULT_LENGTH) / 10;
    }

    public void setLengthLevel(int level)
    {
        // Clamps the level to the cap from Initiate and saves the level, but not the wallet.
        lengthLevel = System.Math.Min(level, MaxLengthLevel);
        PlayerPrefs.SetInt(KEY_LENGTH_LEVEL, lengthLevel);
    }

    public void setStrengthLevel(int level)
    {
        strengthLevel = System.Math.Min(level, maxStrengthLevel);
        PlayerPrefs.SetInt(KEY_STRENGTH_LEVEL, strengthLevel);
    }

    public void setOffflineEarnLevel(int level)
    {
        offlineEarnLevel = level;
        PlayerPrefs.SetInt(KEY_OFFLINE_EARN_LEVEL, level);
    }

    private long Cost(int level)
    {
        // The cost multiplies by costBase with each level. With costMultiplier 100 and costBase 2,
        // level 0 costs 100 and level 5 costs 3200; the float result is truncated to a long.
        return (long)(costMultiplier * Mathf.Pow(costBase, level));
    }
}
