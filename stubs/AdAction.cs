// Stand-in for the ad service. A reward ad is always loaded; showing an ad takes the focus and pauses the app, then gives
// the focus back and resumes it, as a shown ad does. A watched reward ad pays through ScreensManager.
using UnityEngine;

public class AdAction : MonoSingleton<AdAction>
{
    public bool IsRewardLoaded()
    {
        return true;
    }

    public bool CanInterstitialShown()
    {
        return true;
    }

    public void ShowRewardAd()
    {
        Show("reward");
        ScreensManager.Instance.CollectDoubleMoney();
    }

    public void ShowInterstitialAd()
    {
        Show("interstitial");
    }

    public void closeFloatingVideo()
    {
        Debug.Log("ad: floating video closed");
    }

    private void Show(string kind)
    {
        Debug.Log("ad: " + kind + " shown");
        Application.SetFocus(false);
        Application.SetPause(true);
        Application.SetFocus(true);
        Application.SetPause(false);
    }
}
