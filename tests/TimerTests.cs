/*
 * Checks the Timer options with four timers created together: a plain one, one stopped at once,
 * one with AutoReset and one with AutoDestroy, all advanced by the scene's wait command.
 */
using System.Collections.Generic;
using Xunit;

public class TimerTests : SceneTest
{
    [Fact]
    public void TimersElapseRestartStopResetAndDestroyThemselves()
    {
        var progress = new List<float>();
        int once = 0, stopped = 0, resetting = 0, destroyed = 0;
        Timer timer = TimerManager.NewTimer(0.5f, true);
        timer.Elapsed += () => once++;
        timer.Updating += progress.Add;
        Timer stop = TimerManager.NewTimer(0.3f, true);
        stop.Elapsed += () => stopped++;
        stop.Stop();
        Timer reset = TimerManager.NewTimer(0.5f, true);
        reset.AutoReset = true;
        reset.Elapsed += () => resetting++;
        Timer destroy = TimerManager.NewTimer(0.5f, true);
        destroy.AutoDestroy = true;
        destroy.Elapsed += () => destroyed++;

        Run("wait 0.1");
        // After 0.1 s of a 0.5 s timer, the last Updating progress is about 0.1 / 0.5 = 0.2.
        Assert.InRange(progress[progress.Count - 1], 0.15f, 0.25f);
        Run("wait 1.55");
        Assert.Equal(1, once);
        Assert.Equal(1f, progress[progress.Count - 1]);
        Assert.Equal(0, stopped);
        // Over 1.65 s in total the AutoReset timer elapses at 0.5, 1.0 and 1.5 s, which is three
        // times, while the others elapse at most once.
        Assert.Equal(3, resetting);
        Assert.Equal(1, destroyed);
        Assert.False(timer.Enabled);

        timer.Restart();
        // Restart runs the plain timer again, but the timer that destroyed itself must not elapse
        // again.
        destroy.Restart();
        Run("wait 0.6");
        Assert.Equal(2, once);
        Assert.Equal(1, destroyed);
    }
}
