/*
 * Plays rounds by host commands and checks the money they move: the gain on the end screen,
 * collected plainly or doubled after the reward ad, upgrades paid from the wallet, and offline
 * earnings after a pause or a restart. Time away is made by writing an earlier "Date" preference
 * before the resume or reload. Results are read from the "show" output and from the wallet of
 * LevelCostIncomeManager.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class EarningsTests : SceneTest
{
    static LevelCostIncomeManager Levels => LevelCostIncomeManager.Instance;

    /// <summary>Plays a round and returns the gain shown on the end screen.</summary>
    long Round()
    {
        string round = Run("tap 270 480", "wait 40", "show");
        Assert.Contains("screen EarnScreen", round);
        // If no gain is shown the group is empty and long.Parse throws, failing the round.
        return long.Parse(Regex.Match(round, @"text earned: \+\$(\d+)").Groups[1].Value);
    }

    /// <summary>
    /// The extra five seconds keep the gap above the whole minutes even though ToString drops the
    /// fractions of a second.
    /// </summary>
    static void AwayFor(int minutes) =>
        PlayerPrefs.SetString("Date", DateTime.Now.AddMinutes(-minutes).AddSeconds(-5).ToString());

    [Fact]
    public void CollectCountsTheWalletUpByTheGain()
    {
        long gain = Round();
        string shown = Run("click collect", "wait 1", "show");
        Assert.Contains("ad: interstitial shown", shown);
        Assert.Contains("screen MainScreen", shown);
        Assert.Contains($"text wallet: ${gain} ", shown);
        Assert.Equal(gain, Levels.wallet);
    }

    [Fact]
    public void TheRewardAdPaysTwiceTheGain()
    {
        long gain = Round();
        string shown = Run("click double", "wait 1", "show");
        Assert.Contains("ad: reward shown", shown);
        Assert.Contains($"text wallet: ${2 * gain} ", shown);
        Assert.Equal(2 * gain, Levels.wallet);
    }

    [Fact]
    public void UpgradesPayThePriceAndAreUsableOnlyWhenAffordable()
    {
        Run("type length 4");
        Levels.wallet = 1700;
        Run("type strength 0");
        // After 100 for strength and 100 for offline earnings, 1500 remains, below the 1600 (100
        // doubled four times) that length level 4 costs, so length stays unusable.
        string shown = Run("click strength", "click offline", "show");
        Assert.Contains("text strengthValue: 4 fishes.", shown);
        Assert.Contains("text strengthCost: $200", shown);
        Assert.Contains("text offlineValue: $2/min", shown);
        Assert.Contains("text wallet: $1500", shown);
        Assert.Contains("button length: not usable", shown);
        shown = Run("click length", "show");
        Assert.Contains("length is not usable", shown);
        Levels.wallet = 1600;
        // Paying the 1600 leaves $0 and reaches the length cap of 80m, so no button can be used
        // afterwards.
        shown = Run("type strength 1", "click length", "show");
        Assert.Contains("text lengthValue: 80m", shown);
        Assert.Contains("text lengthCost: Max", shown);
        Assert.Contains("text wallet: $0", shown);
        Assert.True(shown.Split('\n').Where(l => l.StartsWith("button")).All(l => l.EndsWith("not usable")));
    }

    [Fact]
    public void PauseAndResumeAMinuteLaterPayOfflineEarnings()
    {
        // Offline level 1 pays $2 a minute, so three minutes away come to the $6 expected.
        Run("type offline 1", "pause");
        AwayFor(3);
        string shown = Run("resume", "show");
        Assert.Contains("screen EarnScreen", shown);
        Assert.Contains("text offlineEarn: While you were away", shown);
        Assert.DoesNotContain("text fishingEnd", shown);
        Assert.Contains("text earned: +$6", shown);
        Run("click collect", "wait 1");
        Assert.Equal(6, Levels.wallet);
    }

    [Fact]
    public void ARestartAfterQuittingPaysOfflineEarningsAndKeepsTheLevels()
    {
        Run("type length 2", "key escape");
        // At offline level 0 a minute pays $1, giving $2 for two minutes, while the saved length
        // level 2 still shows 50m.
        AwayFor(2);
        host.Load("main");
        string shown = Run("show");
        Assert.Contains("text earned: +$2", shown);
        Assert.Contains("text lengthValue: 50m", Run("click collect", "show"));
    }

    [Fact]
    public void ThePauseAroundAShownAdPaysNothingButTheNextPauseDoes()
    {
        Round();
        // The date is ten minutes back while the ad shows, so a paid pause there would bring the
        // end screen; the main screen is expected instead.
        AwayFor(10);
        string shown = Run("click double", "show");
        Assert.Contains("screen MainScreen", shown);
        Run("pause");
        AwayFor(1);
        shown = Run("resume", "show");
        Assert.Contains("text earned: +$1", shown);
    }
}
