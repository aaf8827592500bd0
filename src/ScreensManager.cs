/*
 * Singleton that switches between the main, game and earnings screens and keeps the wallet and
 * upgrade texts in step with LevelCostIncomeManager. ChangeScreen hides the current screen's
 * object, runs setup for the new state and shows the new object. END and RETURN share the earnings
 * screen and differ only in which description is shown. The collect handlers have
 * LevelCostIncomeManager pay out, count the wallet text up from the old sum to the new one, and
 * return to main; while that count-up runs, the buy handlers are ignored. Day and night events
 * retint the wallet texts.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Events;
using UnityEngine;
using UnityEngine.UI;
using Util;

public class ScreensManager : MonoBehaviour
{
    public Button endScreenCollectDouble;
    
    public Button lengthButton;
    public Button strengthButton;
    public Button offlineButton;

    public GameObject earnScreen;
    public GameObject gameScreen;
    public GameObject mainScreen;

    public Text walletMoney;
    public Text endWalletMoney;
    public Text lengthCostText;
    public Text lengthValueText;
    public Text strengthCostText;
    public Text strengthValueText;
    public Text offlineCostText;
    public Text offlineValueText;

    public Text fishingEndDesc;
    public Text offlineEarnDesc;
    public Text earnedMoney;

    private Color disableColor = new Color(0.5f, 0.5f, 0.5f, 1);
    
    /// <summary>
    /// Set by the first instance's Awake; any later instance destroys its own GameObject.
    /// </summary>
    public static ScreensManager Instance;

    // 游戏次数
    private int gameCount;

    /// <summary>
    /// ChangeScreen uses this to pick which GameObject to hide next, so it must match the screen
    /// currently shown.
    /// </summary>
    private Screens currentScreenState;

    // 动画：钱包增长
    public float increaseMoneyDuration = 0.8f;
    /// <summary>
    /// True while increaseWallet runs; the Buy handlers return early while it is set.
    /// </summary>
    private bool animWalletIncrease;

    public bool IsMainScreen()
    {
        return currentScreenState == Screens.MAIN;
    }


    private void Awake()
    {
        if (Instance)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
        }
        // Main is taken to be the screen that is active at load.
        currentScreenState = Screens.MAIN;
        
        // These listeners are removed again in OnDestroy.
        GameEvents.AddListener(DaylightEvent.TYPE, ToDaylightColor);
        GameEvents.AddListener(NightEvent.TYPE, ToNightColor);
    }

    private void OnDestroy()
    {
        GameEvents.RemoveListener(DaylightEvent.TYPE, ToDaylightColor);
        GameEvents.RemoveListener(NightEvent.TYPE, ToNightColor);
    }

    // Use this for initialization
    private void Start()
    {
        CheckMainButtons();
        UpdateTexts();
        UpdateWallet();
    }
    
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    IEnumerator checkRewardVideo()
    {
        // Polls every half second so the double-reward button becomes usable once an ad loads. The
        // loop ends when the state leaves END or RETURN, and each PrepareEndScreen or
        // PrepareReturnScreen call starts one.
        while (currentScreenState == Screens.END || currentScreenState == Screens.RETURN)
        {
            endScreenCollectDouble.interactable = AdAction.Instance.IsRewardLoaded();
            yield return new WaitForSeconds(0.5f);
        }
    }

    GameObject screen(Screens screens)
    {
        switch (screens)
        {
            case Screens.MAIN:
                return mainScreen;
            case Screens.GAME:
                return gameScreen;
            case Screens.END:
                return earnScreen;
            case Screens.RETURN:
                return earnScreen;
        }
        // Any other state falls back to the main screen.
        return mainScreen;
    }

    public void ChangeScreen(Screens screenState)
    {
        // The old object is hidden before the state changes; because END and RETURN map to the
        // same object, it is simply shown again at the end.
        screen(currentScreenState).SetActive(false);
        currentScreenState = screenState;
        switch (screenState)
        {
            case Screens.MAIN:
                CheckMainButtons();
                UpdateTexts();
                break;
            case Screens.GAME:
                gameCount++;
                break;
            case Screens.END:
	            // With nothing earned, the earnings screen is skipped: the nested call shows main,
	            // and the early return stops this call from activating anything else.
	            if (LevelCostIncomeManager.Instance.totalGain == 0)
	            {
		            ChangeScreen(Screens.MAIN);
		            return;
	            }
	            
                PrepareEndScreen();
                break;
            case Screens.RETURN:
                PrepareReturnScreen();
                break;
        }
        screen(currentScreenState).SetActive(true);
    }

    private void ToDaylightColor(Events.Event e)
    {
	    // DOColor tweens over half a second: black by day, white by night.
	    walletMoney.DOColor(Color.black, 0.5f);
	    endWalletMoney.DOColor(Color.black, 0.5f);
    }

    private void ToNightColor(Events.Event e)
    {
	    walletMoney.DOColor(Color.white, 0.5f);
	    endWalletMoney.DOColor(Color.white, 0.5f);
    }

    public void DoubleMoneyButton()
    {
	    LevelCostIncomeManager.Instance.adShowing = true;
	    AdAction.Instance.ShowRewardAd();
    }

    public void CollectMoney()
    {
	    // The wallet is read before and after collecting so the text can count up over the
	    // difference.
	    long origin = LevelCostIncomeManager.Instance.wallet;
	    
        LevelCostIncomeManager.Instance.CollectMoney();
        
        long target = LevelCostIncomeManager.Instance.wallet;
        if (target > origin)
        {
	        // The END check runs before the ChangeScreen call below switches to main. So an
	        // interstitial follows the count-up only when collecting after fishing, not on the
	        // offline-earnings screen.
	        StartCoroutine(increaseWallet(origin, target, currentScreenState == Screens.END));
        }
        else
        {
	        UpdateWallet();
	        if (currentScreenState == Screens.END)
	        {
		        showInterstitial();
	        }
        }
        
        // This runs at once, so main appears while the count-up is still going.
        ChangeScreen(Screens.MAIN);
    }

    private void showInterstitial()
    {
	    // adShowing is flagged only when an interstitial can be shown, but ShowInterstitialAd is
	    // called either way.
	    if (AdAction.Instance.CanInterstitialShown())
	    {
		    LevelCostIncomeManager.Instance.adShowing = true;
	    }
	    AdAction.Instance.ShowInterstitialAd();
    }

    /// <summary>
    /// Counts up linearly: with start 100, end 300 and duration 0.8, it shows $200 at 0.4 s. Time
    /// is capped at the duration, so the last frame shows exactly $300.
    /// </summary>
    private IEnumerator increaseWallet(long start, long end, bool interstitial)
    {
	    animWalletIncrease = true;
	    float time = 0;
	    while (time < increaseMoneyDuration)
	    {
		    yield return new WaitForEndOfFrame();
		    time = Mathf.Min(increaseMoneyDuration, time + Time.deltaTime);
		    long current = (long) Mathf.Min(end, (long) (start + (time / increaseMoneyDuration) * (end - start)));
		    walletMoney.text = "$" + current;
		    endWalletMoney.text = "$" + current;
	    }
	    
	    if (interstitial)
	    {
		    showInterstitial();
	    }
	    animWalletIncrease = false;
    }

    public void CollectDoubleMoney()
    {
	    long origin = LevelCostIncomeManager.Instance.wallet;
	    
        LevelCostIncomeManager.Instance.CollectDoubleMoney();
        
        long target = LevelCostIncomeManager.Instance.wallet;
        if (target > origin)
        {
	        // Collecting the doubled amount never leads to an interstitial.
	        StartCoroutine(increaseWallet(origin, target, false));
        }
        else
        {
	        UpdateWallet();
        }
        ChangeScreen(Screens.MAIN);
    }

    public void BuyLength()
    {
	    // Buying is locked out while the wallet count-up runs.
	    if (animWalletIncrease)
	    {
		    return;
	    }
        LevelCostIncomeManager.Instance.BuyLength();
        // ChangeScreen(MAIN) rechecks which buttons can be used and redraws the cost and value
        // texts after the purchase.
        ChangeScreen(Screens.MAIN);
        UpdateWallet();
    }

    public void BuyStrength()
    {
	    if (animWalletIncrease)
	    {
		    return;
	    }
        LevelCostIncomeManager.Instance.BuyStrength();
        ChangeScreen(Screens.MAIN);
        UpdateWallet();
    }

    public void BuyOfflineEarnings()
    {
	    if (animWalletIncrease)
	    {
		    return;
	    }
        LevelCostIncomeManager.Instance.BuyOfflineEarnings();
        ChangeScreen(Screens.MAIN);
        UpdateWallet();
    }

    public void UpdateWallet()
    {
        walletMoney.text = "$" + LevelCostIncomeManager.Instance.wallet;
        endWalletMoney.text = "$" + LevelCostIncomeManager.Instance.wallet;
    }

    public void UpdateTexts()
	{
		lengthValueText.text = LevelCostIncomeManager.Instance.Length() + "m";
		// At the top level the cost shows "Max" instead of a price; the offline-earnings row has
		// no such check.
		if (LevelCostIncomeManager.Instance.MeetMaxLength())
		{
			lengthCostText.text = "Max";
		}
		else
		{
			lengthCostText.text = "$" + LevelCostIncomeManager.Instance.LengthCost().KiloFormat();
		}

		strengthValueText.text = LevelCostIncomeManager.Instance.Strength() + " fishes.";
		if (LevelCostIncomeManager.Instance.MeetMaxStrength())
		{
			strengthCostText.text = "Max";
		}
		else
		{
			strengthCostText.text = "$" + LevelCostIncomeManager.Instance.StrengthCost().KiloFormat();
		}

		offlineCostText.text = "$" + LevelCostIncomeManager.Instance.OfflineEarnCost().KiloFormat();
		offlineValueText.text = "$" + LevelCostIncomeManager.Instance.OfflineEarn().KiloFormat() + "/min";
	}

    public void PrepareEndScreen()
    {
        // The button state is set now and then refreshed by checkRewardVideo while the screen
        // stays up.
        endScreenCollectDouble.interactable = AdAction.Instance.IsRewardLoaded();
        earnedMoney.text = "+$" + LevelCostIncomeManager.Instance.totalGain.KiloFormat();
        // Only these two description toggles differ from PrepareReturnScreen.
        fishingEndDesc.gameObject.SetActive(true);
        offlineEarnDesc.gameObject.SetActive(false);
        StartCoroutine(checkRewardVideo());
    }

    public void PrepareReturnScreen()
    {
        endScreenCollectDouble.interactable = AdAction.Instance.IsRewardLoaded();
        earnedMoney.text = "+$" + LevelCostIncomeManager.Instance.totalGain.KiloFormat();
        offlineEarnDesc.gameObject.SetActive(true);
        fishingEndDesc.gameObject.SetActive(false);
        StartCoroutine(checkRewardVideo());
    }

    public void CheckMainButtons()
    {
        // Each button is enabled only when LevelCostIncomeManager reports that the upgrade can be
        // bought.
        lengthButton.interactable = LevelCostIncomeManager.Instance.CanBuyLength();
        strengthButton.interactable = LevelCostIncomeManager.Instance.CanBuyStrength();
        offlineButton.interactable = LevelCostIncomeManager.Instance.CanBuyOfflineEarn();
    }
}
