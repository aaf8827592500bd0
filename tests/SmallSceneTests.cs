/*
 * Loads small example scenes and follows their motion frame by frame: fish thrown one after
 * another along a curve, a body thrown up that falls, a move sequence played forward and back, and
 * a rope between the surface and a net.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SmallSceneTests : SceneTest
{
    [Fact]
    public void ThrowFishesThrowsEachFishInTurnAlongTheCurveWhileSpinning()
    {
        host.Load("throw-fishes");
        var fish = All<Fish>();
        var curve = All<ThrowFishes>().Single().fishThrowTrace;
        var launches = new List<float>();
        int landings = 0;
        var flying = fish.ToDictionary(f => f, f => false);
        var angle = fish.ToDictionary(f => f, f => 0f);
        Run("tap 100 100");
        // Two more taps come 0.7 s and 2.1 s after the first.
        var taps = new Queue<float>(new[] { Time.time + 0.7f, Time.time + 2.1f });
        Watch(3, () =>
        {
            if (taps.Count > 0 && Time.time > taps.Peek())
            {
                taps.Dequeue();
                Run("tap 100 100");
            }
            foreach (var f in fish)
            {
                Vector3 p = f.transform.position;
                // A fish counts as in flight while it is hooked and above y 2.
                bool now = p.y > 2 && f.Hooked();
                if (now && !flying[f]) launches.Add(Time.time);
                if (!now && flying[f]) landings++;
                flying[f] = now;
                if (now && p.x < -0.2f)
                {
                    // The height must follow the curve at -x/5, raised by 4, within 0.15; at x
                    // -2.5 that is curve(0.5) + 4.
                    Assert.InRange(p.y - 4 - curve.Evaluate(-p.x / 5), -0.15f, 0.15f);
                    Assert.NotEqual(angle[f], f.transform.eulerAngles.z);
                    Assert.True(f.transform.localScale.x < 1);
                }
                angle[f] = f.transform.eulerAngles.z;
            }
        });
        Assert.Equal(fish.Length, launches.Count);
        // Launches must come about 0.3 s apart.
        for (int i = 1; i < launches.Count; i++) Assert.Equal(0.3f, launches[i] - launches[i - 1], 1);
        Assert.Equal(fish.Length, landings);
        Assert.All(fish, f => Assert.False(f.Hooked()));
        Assert.All(fish, f => Assert.InRange(f.transform.position.y, -3.6f, -0.4f));
    }

    [Fact]
    public void ThrowObjectRisesFallsAndLosesItsSprite()
    {
        host.Load("throw-object");
        var body = All<Rigidbody2D>().Single();
        var sprite = body.GetComponent<SpriteRenderer>();
        Run("wait 0.5");
        // After half a second the body rests at -3 before the tap.
        Assert.Equal(-3f, body.position.y);
        Run("tap 100 100");
        Assert.Equal(-5f, body.velocity.x, 3);
        Assert.True(body.velocity.y > 14);
        // The implicit bool of the sprite is true while one is set.
        Assert.True(sprite.sprite);
        float top = -3;
        Watch(2, () => top = Mathf.Max(top, body.position.y));
        // The highest point must lie between 7 and 9, the body below it at the end, and its sprite
        // gone.
        Assert.InRange(top, 7f, 9f);
        Assert.True(body.position.y < top);
        Assert.Null(sprite.sprite);
    }

    [Fact]
    public void SequencesMovesTurnsShrinksAndPlaysBackFourTimes()
    {
        host.Load("sequences");
        var target = All<SpriteRenderer>().Single().transform;
        var peaks = new List<float>();
        float lastX = 0;
        bool rising = true;
        Watch(9, () =>
        {
            float x = target.position.x;
            // A fall after a rise records the last x as a peak.
            if (rising && x < lastX) peaks.Add(lastX);
            rising = x >= lastX;
            lastX = x;
            // At x 4 the target is expected at y 2, turned to 135 degrees about y, and squashed to
            // 0.2.
            if (Mathf.Abs(x - 4) < 0.05f)
            {
                Assert.Equal(2f, target.position.y, 1);
                Assert.Equal(135f, target.eulerAngles.y, 0);
                Assert.Equal(0.2f, target.localScale.y, 1);
            }
        });
        // Two peaks at 4 within 9 s, then rest at the origin with full scale.
        Assert.Equal(2, peaks.Count);
        Assert.All(peaks, p => Assert.Equal(4f, p, 1));
        Assert.Equal(Vector3.zero, target.position);
        Assert.Equal(1f, target.localScale.y);
    }

    [Fact]
    public void TheRopeRunsFromTheSurfaceToTheSwingingNetWithItsTopEasingAfter()
    {
        host.Load("rope");
        var line = All<LineRenderer>().Single();
        var net = All<SpriteRenderer>().Single().transform;
        float lag = 0;
        Watch(3, () =>
        {
            Assert.True(line.enabled);
            // The lower end sits on the net every frame, the top on y 0 with an x that trails by
            // 0.5 to 4.
            Assert.Equal(net.position, line.GetPosition(1));
            Assert.Equal(0f, line.GetPosition(0).y);
            lag = Mathf.Max(lag, Mathf.Abs(line.GetPosition(0).x - net.position.x));
        });
        Assert.InRange(lag, 0.5f, 4f);
        // Moving the camera to -7 must bring the top to -2 instead of 0.
        Camera.main.transform.position = new Vector3(0, -7, 0);
        Run("wait 0.1");
        Assert.Equal(-2f, line.GetPosition(0).y);
    }
}
