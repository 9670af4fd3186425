using UnityEngine;

public class WaypointChacker : MonoBehaviour
{
    // Its children are the lap's waypoints in driving order.
    public Transform waypoints;
    public float reachDistance = 5;
    public int lap;
    int next = 1;

    void Update()
    {
        // GetComponentsInChildren puts waypoints itself at index 0, so the lap starts at index 1.
        Transform[] points = waypoints.GetComponentsInChildren<Transform>();
        if (Vector3.Distance(transform.position, points[next].position) <= reachDistance)
        {
            next++;
            if (next >= points.Length)
            {
                next = 1;
                lap++;
            }
        }
    }
}
