/*
 * Sets Unity's global Application.targetFrameRate to targetFps when this object wakes.
 */
using UnityEngine;

public class FPSManager : MonoBehaviour
{
    public int targetFps = 60;

    void Awake()
    {
        Application.targetFrameRate = targetFps;
    }

}
