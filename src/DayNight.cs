using Events;
using UnityEngine;

/// <summary>
/// Alternates day and night on a timer, day first. By day the clouds show and the stars hide; at night the clouds
/// hide and the stars show. Each change is dispatched as a DaylightEvent or NightEvent.
/// </summary>
public class DayNight : MonoBehaviour
{
    public float dayDuration = 60f;
    public float nightDuration = 30f;
    public Clouds clouds;
    public Star[] stars;

    private Timer timer;
    private bool daylight;

    void Start()
    {
        timer = TimerManager.NewTimer(dayDuration, false);
        timer.Elapsed += Toggle;
        Toggle();
    }

    void Toggle()
    {
        daylight = !daylight;
        clouds.Alpha = daylight ? 1 : 0;
        foreach (Star star in stars)
        {
            if (daylight && star.IsShowing) star.Hide();
            else if (!daylight && !star.IsShowing) star.Show();
        }
        if (daylight) GameEvents.DispatchEvent(new DaylightEvent(DaylightEvent.TYPE));
        else GameEvents.DispatchEvent(new NightEvent(NightEvent.TYPE));
        timer.Interval = daylight ? dayDuration : nightDuration;
        timer.Restart();
    }
}
