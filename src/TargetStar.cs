/*
 * Loops the Spine animation from a random start so stars play out of step.
 */
using UnityEngine;
using Spine.Unity;

public class TargetStar : MonoBehaviour
{
    void Start()
    {
        var skeleton = GetComponent<SkeletonAnimation>();
        skeleton.state.SetAnimation(0, Strings.animation, true).TrackTime = Random.Range(0f, 1f);
    }
}
