/*
 * Moves the object in a loop through the children of spawnPoints. It turns toward the current
 * point and advances once it is within 1 unit.
 */
using UnityEngine;

public class followWayPoint : MonoBehaviour
{
    public Transform spawnPoints;

    private GameObject[] waypoint;
    private float mesafe;
    private int sayac;
    public int hiz;
    int i;
    public Vector3 hi = Vector3.forward;

    void Start()
    {
        i = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // This array includes spawnPoints itself at index 0, so that is the first target.
        Transform[] waypoint = spawnPoints.GetComponentsInChildren<Transform>();
        mesafe = Vector3.Distance(transform.position, waypoint[sayac].position);
        transform.LookAt(waypoint[sayac].position);
        transform.Translate(hi / hiz);
        if (mesafe <= 1f)
        {
            sayac = sayac + 1;
        }
        if (sayac >= waypoint.Length)
        {
            sayac = 0;
        }
    }
}
