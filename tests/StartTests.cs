/*
 * Checks the state of the scene at start-up and on the first screen, the debug level fields, and
 * quitting with Escape. Each test sends text commands through Run and asserts on substrings of the
 * text it returns, with lines such as "text name: value" and "button name: not usable". Commands
 * in one test act on the same scene, so a level typed in one Run call still holds in the next.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : SceneTest
{
    [Fact]
    public void StartLaysOutFishAndShowsTheMainScreen()
    {
        var fish = All<Fish>();
        // Each tuple is a model, its fish count, the top of its depth band and its base price. A
        // rare Small fish must cost (int)(30 * 1.5f) = 45, and every Small fish must sit between
        // -60 and -19.5.
        foreach (var (model, count, upper, price) in new[] { (Fish.FishModel.Small, 12, -20, 30), (Fish.FishModel.Medium, 8, -40, 40), (Fish.FishModel.Large, 5, -60, 50) })
        {
            var ofModel = fish.Where(f => f.Model == model).ToArray();
            Assert.Equal(count, ofModel.Length);
            Assert.Contains(ofModel, f => f.Rare && f.Price == (int)(price * 1.5f));
            // Only rare fish carry the raised price; every other fish of the model keeps its base
            // price.
            Assert.All(ofModel.Where(f => !f.Rare), f => Assert.Equal(price, f.Price));
            Assert.All(ofModel, f => Assert.InRange(f.transform.position.y, upper - 40, upper + 0.5f));
        }
        Assert.Equal(60, Application.targetFrameRate);
        string shown = Run("show");
        Assert.Contains("screen MainScreen", shown);
        Assert.Contains("text wallet: $0", shown);
        Assert.Contains("text lengthValue: 30m", shown);
        Assert.Contains("text strengthValue: 3 fishes.", shown);
        Assert.Contains("text offlineValue: $1/min", shown);
        // Counts the button lines marked not usable, which must come to exactly three on the fresh
        // start with a $0 wallet.
        Assert.Equal(3, shown.Split('\n').Count(l => l.StartsWith("button") && l.Contains(": not usable")));
    }

    [Fact]
    public void DebugFieldsSetTheLevelsAndAnEmptyFieldIsIgnored()
    {
        Assert.Contains("lengthValue: 50m", Run("type length 2"));
        // "type length " has no value, so the length level typed in the earlier Run must survive
        // and still show 50m.
        string shown = Run("type length ", "type strength 1", "type offline 3", "show");
        Assert.Contains("text lengthValue: 50m", shown);
        Assert.Contains("text lengthCost: $400", shown);
        Assert.Contains("text strengthValue: 4 fishes.", shown);
        Assert.Contains("text offlineValue: $8/min", shown);
        Assert.Contains("text offlineCost: $800", shown);
        // At length level 9 the value reads 80m and the cost reads Max in place of a price.
        shown = Run("type length 9", "show");
        Assert.Contains("text lengthValue: 80m", shown);
        Assert.Contains("text lengthCost: Max", shown);
    }

    [Fact]
    public void EscapeQuitsAndSavesTheQuitTime()
    {
        Run("key escape");
        Assert.True(Application.hasQuit);
        // The quit time is stored under "Date" in a form DateTime.Parse can read, and it must lie
        // within five seconds before now.
        DateTime saved = DateTime.Parse(PlayerPrefs.GetString("Date"));
        Assert.InRange((DateTime.Now - saved).TotalSeconds, 0, 5);
    }
}
