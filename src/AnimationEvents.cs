using Events;
using UnityEngine;

/// <summary>
/// The methods that the sailor's and the net's animation clips call; each dispatches one game event.
/// </summary>
public class AnimationEvents : MonoBehaviour
{
    public void SailorReleaseHandContraction()
    {
        GameEvents.DispatchEvent(new SailorReleaseHandContractionEvent(SailorReleaseHandContractionEvent.TYPE));
    }

    public void ReleaseNetComplete()
    {
        GameEvents.DispatchEvent(new ReleaseNetCompletEvent(ReleaseNetCompletEvent.TYPE));
    }

    public void Dive()
    {
        GameEvents.DispatchEvent(new DiveEvent(DiveEvent.TYPE));
    }

    public void DrawInNetComplete()
    {
        GameEvents.DispatchEvent(new DrawInNetCompleteEvent(DrawInNetCompleteEvent.TYPE));
    }

    public void ThrowFishes()
    {
        GameEvents.DispatchEvent(new ThrowFishesEvent(ThrowFishesEvent.TYPE));
    }
}
