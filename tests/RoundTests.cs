/*
 * Plays whole rounds from the first tap and checks the net: its dive depth, drag, which fish it
 * hooks, the pause after the dive and the pay on the end screen. Private state and the private
 * duration method are reached by reflection, so their names must stay as written. Fish are moved
 * by hand into or out of the net's way for exact catches.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class RoundTests : SceneTest
{
    static PlayController Net => Object.FindObjectOfType<PlayController>();
    static float CameraY => Camera.main.transform.position.y;
    static string State => typeof(PlayController).GetField("_playState", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Net).ToString();

    /// <summary>Sends every fish far to the right, so that none swims into the net by chance.</summary>
    static void ClearTheSea()
    {
        foreach (var fish in All<Fish>()) fish.transform.position = new Vector3(1000, fish.transform.position.y, 0);
    }

    /// <summary>Holds a fish where the net's collider top is dy above the fish's bottom and dx beside its centre.</summary>
    bool Offer(Fish fish, float dx, float dy)
    {
        // Up to three frames are tried, each reading the net's bounds again since the net may have
        // moved.
        for (int i = 0; i < 3 && !fish.Hooked(); i++)
        {
            Bounds net = Net.GetComponent<Collider2D>().bounds;
            float halfHeight = fish.GetComponent<Collider2D>().bounds.extents.y;
            // Example: net top 2, dy 0.5 and half height 0.3 give y 1.8, so the fish's bottom lies
            // at 1.5, 0.5 under the net top.
            fish.transform.position = new Vector3(net.center.x + dx, net.max.y - dy + halfHeight, 0);
            Run("wait 0.01");
        }
        return fish.Hooked();
    }

    [Fact]
    public void ARoundPaysTheCaughtFishOnTheEndScreen()
    {
        string round = Run("tap 270 480", "wait 4.3");
        // After 4.3 s the camera has followed the net down to about -50.
        Assert.Equal(-50f, CameraY, 1);
        round += Run("wait 36", "show");
        Assert.Contains("Sailor plays release", round);
        Assert.Contains("Sailor plays draw_in", round);
        var counts = Regex.Matches(round, @"fishIndicator: (\d+) / 3").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
        // The counts printed must run 0, 1, 2 and so on, one step per catch.
        Assert.Equal(Enumerable.Range(0, counts.Length), counts);
        // The optional space after the dollar sign lets the payout text match with or without it.
        int sum = Regex.Matches(round, @"CatchText\(Clone\): \+\$ ?(\d+)").Sum(m => int.Parse(m.Groups[1].Value));
        Assert.True(counts.Length > 1);
        Assert.Contains("screen EarnScreen", round);
        Assert.Contains($"text earned: +${sum}", round);
        Assert.Equal(0f, CameraY);
    }

    [Fact]
    public void FishBeyondTheThrownOnesArePaidOnceWithThem()
    {
        // With only one fish thrown, a single FishEarn pop-up is expected, still paying for all
        // three.
        Net.maxThrownFish = 1;
        string round = Run("tap 270 480", "wait 40");
        int sum = Regex.Matches(round, @"CatchText\(Clone\): \+\$ ?(\d+)").Sum(m => int.Parse(m.Groups[1].Value));
        Assert.Contains("fishIndicator: 3 / 3", round);
        Assert.Single(Regex.Matches(round, @"FishEarn\(Clone\)"));
        Assert.Contains($"earned: +${sum}", round);
        Assert.All(All<Fish>(), f => Assert.False(f.Hooked()));
    }

    [Fact]
    public void AnEmptyNetGoesBackToTheMainScreen()
    {
        ClearTheSea();
        string round = Run("tap 270 480", "wait 40", "show");
        Assert.Contains("fishIndicator: 0 / 3", round);
        Assert.DoesNotContain("CatchText", round);
        Assert.Contains("screen MainScreen", round);
    }

    [Fact]
    public void HoldingTheTouchThroughTheReleaseKeepsTheNetFromDivingUntilLetGo()
    {
        Run("press 270 480", "wait 4");
        Assert.Equal(0f, CameraY);
        Run("release", "wait 4");
        Assert.Equal(-50f, CameraY, 1);
    }

    [Fact]
    public void DraggingMovesTheNetByTwiceTheFingerWithinTheView()
    {
        ClearTheSea();
        Run("tap 270 480", "wait 4.7");
        float x = Net.transform.position.x;
        Run("press 270 480", "move 300 480");
        // The finger moves 30 of 540 pixels, and the net is expected to move twice that share of
        // 10 × 0.5625 = 5.625, that is 0.625.
        Assert.Equal(x + 2 * 30f / 540 * 10 * 0.5625f, Net.transform.position.x, 3);
        Run("move 540 480", "release");
        // 2.8125 is half of 5.625, so dragging to the screen edge stops the net there.
        Assert.Equal(2.8125f, Net.transform.position.x, 3);
    }

    [Fact]
    public void AFishIsCaughtInTheToleranceWindowUpToTheStrengthAndSettlesAtTheHook()
    {
        ClearTheSea();
        Run("tap 270 480", "wait 4.7");
        var small = All<Fish>().Where(f => f.Model == Fish.FishModel.Small).ToArray();
        // Offsets up of 0.1 and 1.1 and a side offset of 0.6 miss, while 0.3 to 0.9 with side
        // offsets up to 0.25 hook; the fourth small fish is refused once the three allowed by
        // strength are held.
        Assert.False(Offer(small[0], 0, 0.1f));
        Assert.False(Offer(small[0], 0, 1.1f));
        Assert.False(Offer(small[0], 0.6f, 0.5f));
        Assert.True(Offer(small[0], 0, 0.5f));
        Run("wait 1.5");
        Assert.True(Mathf.Abs((small[0].transform.position - Net.hookedPosition.position).x) < 0.01f);
        Assert.True(Mathf.Abs((small[0].transform.position - Net.hookedPosition.position).y) < 0.01f);
        Assert.True(Offer(small[1], 0.25f, 0.3f));
        Assert.True(Offer(small[2], 0, 0.9f));
        Assert.False(Offer(small[3], 0, 0.5f));
        Assert.Contains("fishIndicator: 3 / 3", output.ToString() + Run("show"));
    }

    [Fact]
    public void ANetFilledInThePauseAfterTheDiveRisesWithoutFishingAgain()
    {
        ClearTheSea();
        Run("tap 270 480", "wait 4.1");
        // At 4.1 s the net is in the pause after the dive, and it is filled there.
        Assert.Equal("Static", State);
        Assert.All(All<Fish>().Where(f => f.Model == Fish.FishModel.Small).Take(3), f => Assert.True(Offer(f, 0, 0.5f)));
        var states = new List<string>();
        Watch(6, () => states.Add(State));
        Assert.DoesNotContain("Fishing", states);
        Assert.Equal("Idle", states.Last());
    }

    [Fact]
    public void DiveAndRiseTakeLongerTheDeeperTheLine()
    {
        MethodInfo duration = typeof(PlayController).GetMethod("DiveRiseDuration", BindingFlags.Instance | BindingFlags.NonPublic);
        float At(bool dive, float depth) => (float)duration.Invoke(Net, new object[] { dive, depth });
        // Dive time grows by 0.06 s per metre past 50 (2 at 50, 3.5 at 75, 5 at 100); the rise
        // from 100 takes 4.
        Assert.Equal(2f, At(true, 50), 3);
        Assert.Equal(5f, At(true, 100), 3);
        Assert.Equal(3.5f, At(true, 75), 3);
        Assert.Equal(4f, At(false, 100), 3);
    }
}
