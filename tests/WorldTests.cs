/*
 * Checks the scene's visuals as time passes: the day and night look, the sea colour and objects at
 * depth, cloud drift, the boat's rocking net and the fish swimming. Taps at 270 480 followed by
 * waits drive the game forward. Watch samples state again and again over the given seconds, so the
 * tests can assert extremes and rules that must hold at every sample.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WorldTests : SceneTest
{
    static GameObject Named(string name) => Engine.Objects.First(g => g.name == name);

    /// <summary>
    /// Unity's three-argument Color sets alpha to 1, so earn texts are compared by hue while their
    /// alpha varies.
    /// </summary>
    static Color Opaque(Color c) => new Color(c.r, c.g, c.b);

    [Fact]
    public void DayShowsCloudsAndBlackTextsNightShowsFlickeringStarsAndWhiteTexts()
    {
        Run("wait 1");
        var clouds = All<Clouds>().Single().GetComponentsInChildren<SpriteRenderer>();
        var stars = All<Star>().Select(s => s.GetComponent<SpriteRenderer>()).ToArray();
        var wallet = All<Text>().First(t => t.name == "wallet");
        Assert.All(clouds, c => Assert.Equal(1f, c.color.a));
        Assert.All(stars, s => Assert.Equal(0f, s.color.a));
        Assert.Equal(Color.black, wallet.color);
        Run("tap 270 480", "wait 40");
        // Earn texts made during the day must be black, whatever their alpha.
        Assert.All(All<AFishEarn>(), e => Assert.Equal(Color.black, Opaque(e.earnText.color)));

        // A 100-second night keeps the scene dark through the night checks and the 40-second wait
        // below.
        All<DayNight>().Single().nightDuration = 100;
        Run("click collect", "wait 25");
        Assert.All(clouds, c => Assert.Equal(0f, c.color.a));
        Assert.Equal(Color.white, wallet.color);
        float brightest = 0;
        // Tracks the highest star alpha over five seconds. Reaching 1, while every star ends
        // between 0.5 and 1, shows that the stars flicker without going dark.
        Watch(5, () => brightest = Mathf.Max(brightest, stars.Max(s => s.color.a)));
        Assert.All(stars, s => Assert.InRange(s.color.a, 0.5f, 1f));
        Assert.Equal(1f, brightest);
        // Removes the day's earn texts so the checks below only see texts made at night.
        foreach (var earn in All<AFishEarn>()) Object.Destroy(earn.gameObject);
        Run("tap 270 480", "wait 40");
        Assert.NotEmpty(All<AFishEarn>());
        Assert.All(All<AFishEarn>(), e => Assert.Equal(Color.white, Opaque(e.earnText.color)));
    }

    [Fact]
    public void TheSeaDarkensWithDepthAndHoldsMountainLabelsAndBubbles()
    {
        Run("wait 5");
        var background = All<SeaBackground>().Single();
        var sea = background.GetComponent<SpriteRenderer>();
        Assert.Equal(background.bgColors[0], sea.color);
        Assert.DoesNotContain(Engine.Objects, g => g.name == "Bubbles(Clone)");
        var mountain = Named("Mountain(Clone)");
        Assert.Equal(-100f, mountain.transform.position.y);
        Assert.Equal("deep mountain", mountain.GetComponent<SpriteRenderer>().sprite.name);
        var labels = Engine.Objects.Where(g => g.name == "DepthLabel(Clone)").Select(g => g.GetComponent<TextMeshPro>()).ToArray();
        // Labels mark every 25 m down to the mountain at -100, and each sits 20 below its named
        // depth, so "-25m --" is at y -45.
        Assert.Equal(new[] { "-25m --", "-50m --", "-75m --", "-100m --" }, labels.Select(l => l.text));
        Assert.Equal(new[] { -45f, -70f, -95f, -120f }, labels.Select(l => l.transform.position.y));

        Run("tap 270 480", "wait 4.3");
        Assert.Equal(-50f, Camera.main.transform.position.y);
        // The expected sea colour is traced by hand. 99.5 split into four gives sections of
        // 24.875, and with down = 44.5 the colour is (44.5 - 24.875) / 24.875 ≈ 0.789 of the way
        // from bgColors[1] to bgColors[2]. Blue and green are compared to three decimals.
        float section = 99.5f / 4, down = 45 - 0.5f;
        Color expected = Color.Lerp(background.bgColors[1], background.bgColors[2], (down - section) / section);
        Assert.Equal(expected.b, sea.color.b, 3);
        Assert.Equal(expected.g, sea.color.g, 3);
        Run("wait 6");
        var bubbles = Engine.Objects.Where(g => g.name == "Bubbles(Clone)").ToArray();
        Assert.NotEmpty(bubbles);
        // Bubbles appear only after the descent, and every one lies below y -10.
        Assert.All(bubbles, b => Assert.True(b.transform.position.y < -10));
    }

    [Fact]
    public void CloudsDriftRightAndWrapBackToTheLeft()
    {
        var zone = All<Clouds>().Single();
        var clouds = zone.GetComponentsInChildren<SpriteRenderer>().Select(s => s.transform).ToArray();
        var last = clouds.Select(c => c.position.x).ToArray();
        int wraps = 0;
        Watch(20, () =>
        {
            for (int i = 0; i < clouds.Length; i++)
            {
                float x = clouds[i].position.x;
                // No cloud may pass zoneXExtend by more than 0.02. Any leftward move counts as a
                // wrap and must land between -zoneXExtend and -5.
                Assert.True(x <= zone.zoneXExtend + 0.02f);
                if (x < last[i])
                {
                    wraps++;
                    Assert.InRange(x, -zone.zoneXExtend, -5f);
                }
                last[i] = x;
            }
        });
        Assert.True(wraps > 0);
    }

    [Fact]
    public void TheBoatRocksWithItsNetOnItsRingAndSwapsTheNetSprite()
    {
        var boat = All<Boat>().Single();
        var net = Named("BoatNet").GetComponent<SpriteRenderer>();
        float lowest = 0, highest = 0;
        Watch(45, () =>
        {
            float z = boat.body.transform.localEulerAngles.z;
            // Euler z runs from 0 to 360, so 345 is mapped to -15 to track the tilt on both sides.
            z = z > 180 ? z - 360 : z;
            lowest = Mathf.Min(lowest, z);
            highest = Mathf.Max(highest, z);
            // The ring point on the boat and the one on the net must coincide at every sample.
            Assert.Equal(boat.ringFromBoat.position, boat.ringFromNet.position);
        });
        // The rocking must come within one degree of 15 each way, with 0.1 to spare for sampling.
        Assert.InRange(lowest, -15.1f, -14f);
        Assert.InRange(highest, 14f, 15.1f);
        Assert.Equal("net on boat", net.sprite.name);
        // Soon after the tap the net shows the rope sprite, and 40 seconds later it is back on the
        // boat.
        Run("tap 270 480", "wait 1.2");
        Assert.Equal("net rope", net.sprite.name);
        Run("wait 40");
        Assert.Equal("net on boat", net.sprite.name);
    }

    [Fact]
    public void FishSwimTheirBandsTurnAtTheEdgesAndRareOnesWearAHalo()
    {
        var fish = All<Fish>();
        Assert.All(fish, f => Assert.Equal(f.Rare, f.haloSp.enabled));
        var last = fish.ToDictionary(f => f, f => f.transform.position.x);
        Watch(5, () =>
        {
            foreach (var f in fish)
            {
                // The top of a fish's band is -20 less 20 for each step of its model value, so a
                // model with value 1 must stay between -80 and -39.5.
                float x = f.transform.position.x, upper = -20 - 20 * (int)f.Model;
                Assert.InRange(f.transform.position.y, upper - 40, upper + 0.5f);
                Assert.InRange(x, -2.9f, 2.9f);
                // flipX must be set exactly when the fish moved left since the previous sample.
                Assert.Equal(x < last[f], f.GetComponent<SpriteRenderer>().flipX);
                last[f] = x;
            }
        });
        var before = fish.ToDictionary(f => f, f => f.GetComponent<SpriteRenderer>().flipX);
        Run("wait 4");
        // After four more seconds at least one fish must have turned at an edge of the ±2.9 range.
        Assert.Contains(fish, f => f.GetComponent<SpriteRenderer>().flipX != before[f]);
    }
}
