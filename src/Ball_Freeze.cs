/*
 * Freezes the balls next to a freeze ball and keeps a static list of frozen balls that
 * DecreaseFreezeTime counts down. Hit does the freezing and is reached from DoAction or from the
 * overridden RemoveFromMeshPoint. Between hits, the ball replays its idle clip at random 4 to 5.5
 * second intervals.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class Ball_Freeze : Ball
{
    /// <summary>
    /// Shared by every freeze ball. The Start of any freeze ball clears it.
    /// </summary>
    public static List<MeshObject> balls = new List<MeshObject>();
    public static bool freezeDontDestroy = false;

    void Start()
    {
        // StartAnimating schedules itself again, giving a repeating random interval until Hit
        // cancels it.
        Invoke(Strings.StartAnimating, UnityEngine.Random.Range(4f, 5.5f));
        balls.Clear();
    }

    private void Awake()
    {
        circleCollider = GetComponent<CircleCollider2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        rigibody = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animation>();
    }

    void StartAnimating()
    {
        GetComponent<Animation>().Play("ballFreeze_idle");
        Invoke(Strings.StartAnimating, UnityEngine.Random.Range(4f, 5.5f));
    }

    public static void DecreaseFreezeTime()
    {
        if (balls.Count == 0)
            return;

        List<MeshObject> toRemove = new List<MeshObject>();

        // Each listed ball loses one unit. A ball at 1 reaches -1 after two calls and is then
        // unfrozen.
        foreach (var ball in balls)
        {
            ball.freezeTime--;

            if (ball.freezeTime < 0)
                toRemove.Add(ball);
        }

        // Unfreezing happens in a second loop, so the list being walked is not changed during the
        // walk.
        foreach (var ball in toRemove)
        {
            if (ball != null)
                ball.RemoveFreeze(false);
        }
    }

    public void Hit()
    {
        freezeDontDestroy = true;

        SoundBase.PlayOneShot(SoundBase.Instance.ballFreeze);

        // The neighbours are read before the base removal. Only this one ring is frozen.
        var nearbys = mesh.nearbyMeshes;

        GetComponent<Animation>().Stop();
        CancelInvoke(Strings.StartAnimating);

        base.RemoveFromMeshPoint();

        foreach (var near in nearbys)
        {
            if (near.meshObject != null)
            {
                MeshObject ball = near.meshObject;

                if (LevelData.mode == ModeGame.Rounded && ball.isTarget) //do not destroy target in rounded
                    continue;

                if (ball.mesh == null)
                    continue;
                
                if (ball is Block)
                    continue;

                if (ball is Card)
                    continue;
                
                if (ball is Ball_Freeze)
                    continue;
                
                if (ball is Ball_Rose)
                    continue;
                
                if (ball is Ball_Spike)
                    continue;

                if (ball is Booster)
                    continue;
                
                if (ball.hasChain)
                    continue;
                
                if (ball.hasCloud)
                    continue;

                // An already frozen ball is reset to the maximum freeze time rather than frozen
                // twice.
                if (ball.hasFreeze)
                {
                    ball.freezeTime = MeshObject.maxFreezeTime;
                    continue;
                }

                if (ball.transform.position.y > Mover.Instance.meshMaxPosY + .5f)
                    continue;

                // Balls more than half a unit above meshMaxPosY are skipped above. The rest are
                // frozen and tracked for countdown.
                ball.AddFreeze();
                balls.Add(ball);
            }
        }
    }

    public override void ExplodeAnimation()
    {
        GetComponent<SkeletonAnimation>().AnimationName = Strings.animation;
    }

    public override void DoAction()
    {
        Hit();
    }

    public override void RemoveFromMeshPoint()
    {
        Hit();
    }
}
