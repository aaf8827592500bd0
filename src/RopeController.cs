/*
 * Draws a two-point rope from near the water down to the net with a child LineRenderer,
 * recomputing both ends each LateUpdate while enableLine is set. The top end eases sideways toward
 * the net and is held at the water surface or the camera's top edge, whichever is lower. The
 * bottom end tracks the net exactly.
 */
using UnityEngine;
using Util;

/// <summary>
/// 绘制渔网绳子
/// </summary>
public class RopeController : MonoBehaviour
{
    public Transform netPosition;

    public float TopLerpValue;
	
    private LineRenderer lineRenderer;
    private Vector3[] linePoints;
    public Transform waterSurface;

    public float upperFollowSpeed = 2f;
    
    public bool enableLine = false;

    protected void Awake()
    {
        GetComponents();
    }

    private void OnDestroy()
    {
    }

    private void GetComponents()
    {
        lineRenderer = GetComponentInChildren<LineRenderer>();
        // The renderer stays hidden until LateUpdate sees enableLine.
        lineRenderer.enabled = false;
    }

    // Use this for initialization
    protected void Start()
    {
        linePoints = new Vector3[2];
        linePoints[0] = netPosition.position;
        linePoints[1] = netPosition.position;
    }

    // Update is called once per frame
    protected void Update()
    {
    }
    
    protected void LateUpdate()
    {
        lineRenderer.enabled = enableLine;
        if (!enableLine)
        {
            return;
        }

        Vector2 point1 = linePoints[0];
        // Each frame this closes upperFollowSpeed * deltaTime of the gap: at 2 and 60 fps that is
        // about 3%, so the top trails a moving net.
        point1.x = Mathf.Lerp(point1.x, netPosition.position.x, upperFollowSpeed * Time.deltaTime);
        point1.y = Mathf.Min(waterSurface.position.y, Utility.GetCameraBounds().max.y);
        linePoints[0] = point1;

        Vector2 point2 = linePoints[1];
        point2.x = netPosition.position.x;
        point2.y = netPosition.position.y;
        linePoints[1] = point2;
        
        lineRenderer.positionCount = linePoints.Length;
        lineRenderer.SetPositions(linePoints);
    }
}
