/*
 * Gives three extra moves: the ball leaves the mesh, and after a delay based on its point it plays
 * a sound and a +3 animation.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using EZ_Pooling;

public class Ball_Plus_3 : Ball
{
    private void Awake()
    {
        circleCollider = GetComponent<CircleCollider2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        rigibody = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animation>();
    }

    public void AddCountLimit()
    {
        // The effect waits DistanceBetween(meshPersist) seconds. The base removal runs at once.
        Invoke("AddCountLimitDelay", MeshPoint.DistanceBetween(meshPersist));
        base.RemoveFromMeshPoint();
    }

    public void AddCountLimitDelay()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.plus3, .5f);
        Plus_3_Animation.Instance.AnimateFromPosition(transform.position, 3);
    }

    public override void DoAction()
    {
        // Only the DoAction path raises LimitAmount here.
        GamePlay.Instance.LimitAmount++;
        AddCountLimit();
    }

    public override void RemoveFromMeshPoint()
    {
        AddCountLimit();
    }
}
