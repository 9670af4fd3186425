// Stand-in for the animation helper Locomotion: hands the walker's speed and direction to its animator.
using UnityEngine;

public class Locomotion
{
    Animator animator;

    public Locomotion(Animator animator)
    {
        this.animator = animator;
    }

    public void Do(float speed, float direction)
    {
        animator.SetFloat("Speed", speed);
        animator.SetFloat("Direction", direction);
    }
}
