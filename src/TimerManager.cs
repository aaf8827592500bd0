using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the timers and updates the enabled ones every frame, dropping those whose Update returns false.
/// </summary>
public class TimerManager : MonoSingleton<TimerManager>
{
    private readonly List<Timer> timers = new List<Timer>();

    public static Timer NewTimer(float interval, bool autoPlay)
    {
        Timer timer = new Timer(interval, autoPlay);
        Instance.timers.Add(timer);
        return timer;
    }

    private void Update()
    {
        foreach (Timer timer in timers.ToArray())
        {
            if (timer.Enabled && !timer.Update(Time.deltaTime))
            {
                timers.Remove(timer);
            }
        }
    }
}
