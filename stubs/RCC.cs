// Stand-in for the Realistic Car Controller asset: the members that the scripts call, with no car
// physics. A host sets the drift points where the asset's physics would.
using UnityEngine;

public class RCC_Camera : MonoBehaviour
{
    public GameObject playerCar;
    public void SetPlayerCar(GameObject player) => playerCar = player;
}

public class RCC_CustomizerExample : MonoBehaviour
{
    public GameObject car;
    public void CarChange(GameObject newCar) => car = newCar;
}

public class RCC_CarControllerV3 : MonoBehaviour
{
    public float maxspeed, brakeTorque, engineTorque, maxEngineRPM;
    public int driftPoints, longestDriftPoint;
    public bool engineRunning = true;
    public void KillEngine() => engineRunning = false;
    public void StartEngine() => engineRunning = true;
}

public class RCC_Settings
{
    static RCC_Settings instance;
    public static RCC_Settings Instance => instance ??= new RCC_Settings();

    public enum BehaviorType { Racing, Drift }
    public BehaviorType behaviorType;
    public bool useAccelerometerForSteering, useSteeringWheelForSteering;
}
