using UnityEngine;

public class TSAntiRollBar : MonoBehaviour
{
	public TSSimpleCar_Wheel wheel1;
	public TSSimpleCar_Wheel wheel2;
	public float coefficient = 6000; //The Spring contant of the anti roll

	void FixedUpdate()
	{
		// Example: compression 0.3 - 0.1 = 0.2, times 6000 = 1200. The second wheel gets -1200.
		float amount = (wheel1.compression - wheel2.compression) * coefficient;
		wheel1.AntiRollBarForce = amount;
		wheel2.AntiRollBarForce = -amount;
	}
}
