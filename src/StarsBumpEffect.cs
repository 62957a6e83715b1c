/*
 * Holds the animator off for a random 0.5 to 1.5 seconds after Start, so several copies begin
 * animating out of step.
 */
using UnityEngine;

public class StarsBumpEffect : MonoBehaviour
{
    Animator animator;

    void Start()
    {
        animator = GetComponent<Animator>();

        if (animator != null)
        {
            animator.enabled = false;
            Invoker.InvokeDelayed(StartAnimating, Random.Range(0.5f,1.5f));
        }
    }

    void StartAnimating()
    {
        if (animator != null)
        {
            animator.enabled = true;
        }
    }
}
