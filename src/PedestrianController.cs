/*
 * Animates a walker from traffic AI output. Start hooks OnAIUpdate and UpdateSpeed into
 * TSTrafficAI, and Update passes the stored speed and direction to Locomotion.
 */
using UnityEngine;

public class PedestrianController : MonoBehaviour
{
    protected Animator animator;
    private float speed=0;
    public float direction=0;
    private Locomotion locomotion;
    private Rigidbody body;

    void Start()
    {
        body = GetComponent<Rigidbody>();
        animator = GetComponent<Animator>();
        locomotion = new Locomotion(animator);

        TSTrafficAI tsTrafficAi = GetComponent<TSTrafficAI>();
        tsTrafficAi.OnUpdateAI = new TSTrafficAI.OnUpdateAIDelegate(OnAIUpdate);
        tsTrafficAi.UpdateCarSpeed = new TSTrafficAI.GetCarSpeedDelegate(UpdateSpeed);
    }

    void UpdateSpeed(out float carSpeed)
    {
        // The body's speed, the velocity's magnitude, is passed to the AI as the speed.
        carSpeed = body.velocity.magnitude;
    }

    void OnAIUpdate(float steering, float brake, float throttle, bool isUpSideDown)
    {
        // Brake cancels throttle: throttle 0.8 with brake 0.3 gives 0.5.
        speed = Mathf.Clamp01(throttle - brake);
        direction = steering;
    }

    void Update()
    {
        if (animator)
        {


            // Locks all three rotation axes again if anything cleared them, so physics cannot tip
            // the body.
            if(body.constraints != (RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ))
            {
                body.constraints = (RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ);
            }

            // A steering of -1 becomes -45.
            locomotion.Do(speed, 45 * direction);
        }
    }
}
