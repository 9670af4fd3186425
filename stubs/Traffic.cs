// Stand-in for the traffic system asset: no traffic AI and no wheel physics. A host calls OnUpdateAI
// and UpdateCarSpeed, and sets each wheel's compression, where they would.
using UnityEngine;

public class TSTrafficAI : MonoBehaviour
{
    public delegate void OnUpdateAIDelegate(float steering, float brake, float throttle, bool isUpSideDown);
    public delegate void GetCarSpeedDelegate(out float carSpeed);
    public OnUpdateAIDelegate OnUpdateAI;
    public GetCarSpeedDelegate UpdateCarSpeed;
}

public class TSSimpleCar_Wheel : MonoBehaviour
{
    public float compression, AntiRollBarForce;
}
