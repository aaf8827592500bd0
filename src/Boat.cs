/*
 * Rocks the boat body about its z axis every frame and swaps the net sprite when two global events
 * arrive. Awake subscribes to the net-released and net-drawn-in events on GameEvents, and
 * OnDestroy removes the same handlers. Update also keeps the net's ring on the boat's ring.
 */
using Events;
using UnityEngine;

public class Boat : MonoBehaviour
{
    //船体摇摆
    [Header("船体摇摆")]
    public float rotateZone = 15f;
    public float rotateSpeed = 1f;
    int direction = 1;
    SpriteRenderer netSp;
    public Transform ringFromBoat;
    public Transform ringFromNet;
    public Sprite DefaultNetSprite;
    public Sprite UnderWaterNetSprite;

    public GameObject mainScreenNet;
    public GameObject body;

    void Awake()
    {
        GameEvents.AddListener(ReleaseNetCompletEvent.TYPE, onReleaseNetComplete);
        GameEvents.AddListener(DrawInNetCompleteEvent.TYPE, onDrawInComplete);
        netSp = mainScreenNet.GetComponent<SpriteRenderer>();
        netSp.sprite = DefaultNetSprite;
    }

    void onReleaseNetComplete(Events.Event e)
    {
        netSp.sprite = UnderWaterNetSprite;
    }

    void onDrawInComplete(Events.Event e)
    {
        netSp.sprite = DefaultNetSprite;
    }

    void OnDestroy()
    {
        GameEvents.RemoveListener(ReleaseNetCompletEvent.TYPE, onReleaseNetComplete);
        GameEvents.RemoveListener(DrawInNetCompleteEvent.TYPE, onDrawInComplete);
    }

    // Update is called once per frame
    void Update()
    {
        // localEulerAngles.z is read in the range 0 to 360. With rotateZone 15, a tilt of 16 turns
        // the swing negative, and 344 (a 16-degree tilt the other way) turns it positive. Angles
        // inside the zone keep the current direction.
        if (body.transform.localEulerAngles.z > rotateZone)
        {
            if (body.transform.localEulerAngles.z < 180)
            {
                direction = -1;
            }
        }
        if (body.transform.localEulerAngles.z > 180)
        {
            if (body.transform.localEulerAngles.z < 360 - rotateZone)
            {
                direction = 1;
            }
        }
        body.transform.Rotate(Vector3.forward, rotateSpeed * Time.deltaTime * direction);

        ringFromNet.transform.position = ringFromBoat.transform.position;

    }
}
