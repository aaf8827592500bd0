// Stand-in for the phone's haptics service: a vibration is only written to the log.
using UnityEngine;

public class MobileHapticManager : MonoSingleton<MobileHapticManager>
{
    public enum E_FeedBackType
    {
        ImpactLight,
        ImpactMedium
    }

    public void Vibrate(E_FeedBackType type)
    {
        Debug.Log("vibrate " + type);
    }
}
