/*
 * A teleport ball pulls an incoming ball into itself and, after half a second, moves it to a
 * random free grid slot near other balls, spending one of destroyCount charges each time. A
 * Booster, a board with no free slot, or running out of charges makes the teleport detach from the
 * grid and explode. A Spine idle loop, unhooked in ExplodeAnimation, picks between two idles and
 * plays faster as charges are spent.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class Ball_Teleport : Ball
{
    public GameObject teleportOut_prefab;
    public ParticleSystem teleportInParticles;
    List<MeshPoint> meshPoints = new List<MeshPoint>();
    HashSet<MeshPoint> meshPointsAvoid = new HashSet<MeshPoint>();
    public int destroyCount = 3;
    public Spine.Unity.SkeletonAnimation spineAnim;
    /// <summary>
    /// Stored so ExplodeAnimation can unsubscribe this same delegate.
    /// </summary>
    Spine.AnimationState.TrackEntryDelegate animLoop;

    new void Awake()
    {
        circleCollider = GetComponent<CircleCollider2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        rigibody = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animation>();
    }

    void Start()
    {
        animLoop = delegate (Spine.TrackEntry entry)
        {
            // Range's upper bound is exclusive: with 3 charges it returns 0 and idle always plays,
            // with 2 charges idle2 has a 1 in 2 chance, and with 1 charge a 3 in 4 chance.
            int idleIndex = Random.Range(0, (3 - destroyCount) * 2);

            if (idleIndex == 0)
            {
                spineAnim.state.SetAnimation(0, Strings.idle, false);
            }
            else
            {
                spineAnim.state.SetAnimation(0, Strings.idle2, false);
            }
        };

        // Picks a new idle after each completed animation, until ExplodeAnimation removes the
        // handler.
        spineAnim.state.Complete += animLoop;

        // Needs an animation already set on track 0 when Start runs.
        spineAnim.state.GetCurrent(0).TrackTime = Random.Range(0f, 1f);
    }

    public void Teleport(Ball ball)
    {
        StartCoroutine(TeleportInternal(ball));
    }

    IEnumerator TeleportInternal(Ball ball)
    {
        GamePlay.Instance.ComboCount = 0;
        destroyCount--;
        // Charges 2 then 1 give speeds 2 and 3.
        spineAnim.timeScale = 1f + (3 - destroyCount) * 1f;
        ball.ChangeSpriteOrder();

        ball.newBall = false;

        ball.rigibody.velocity = Vector2.zero;
        // The incoming ball stops, stops colliding, and slides into the teleport over 0.25 s.
        ball.circleCollider.enabled = false;
        ball.anim.Play(Strings.explode);
        ball.transform.DOMove(transform.position, 0.25F);
        foreach (var ps in ball.GetComponentsInChildren<ParticleSystem>())
        {
            ps.Stop(true);
        }

        teleportInParticles.Play();

        spineAnim.state.SetAnimation(0, "in", false);
        SoundBase.PlayOneShot(SoundBase.Instance.ballTeleportIn, 0.75f);

        yield return new WaitForSeconds(0.5f);

        // A Booster is never relocated; it uses up all charges at once.
        if (!(ball is Booster))
        {
            MeshPoint meshPoint = FindMeshPointToTeleport();

            // With no free slot, the incoming ball is destroyed after 0.25 s and the teleport
            // explodes.
            if (meshPoint == null)
            {
                spineAnim.timeScale = 2f;
                Destroy(ball.gameObject, 0.25f);
                RemoveFromMeshPoint();
                Explode();
                yield break;
            }

            ball.TeleportToMesh(meshPoint);

            SoundBase.PlayOneShot(SoundBase.Instance.ballTeleportOut, 0.75f);

            GameObject teleportOut = Instantiate(teleportOut_prefab, ball.transform.position, Quaternion.identity);
            teleportOut.transform.parent = ball.transform;
            teleportOut.transform.localScale = Vector3.one;

            // With the default 3 charges, the teleport explodes after its third relocation.
            if (destroyCount <= 0)
            {
                RemoveFromMeshPoint();
                Explode();
            }
        }
        else
        {
            destroyCount = 0;
            spineAnim.timeScale = 2f;
            RemoveFromMeshPoint();
            Explode();
            Destroy(ball.gameObject, 0.25f);

            if (Indicator.Instance.lockIndicator)
            {
                Indicator.Instance.lockIndicator = false;
                Indicator.Instance.HideIndicator();
            }
        }
    }

    /// <summary>
    /// Runs the same two-pass search as Ball_Shooting, but returns one random slot, or null when
    /// none qualifies.
    /// </summary>
    MeshPoint FindMeshPointToTeleport()
    {
        meshPoints.Clear();
        meshPointsAvoid.Clear();

        MeshObject[] meshes = Creator.Instance.Balls.GetComponentsInChildren<MeshObject>();

        foreach (MeshObject ball in meshes)
        {
            if ((ball != this && ball.isTarget == false) ||
                ball.transform.position.y > Mover.Instance.meshMaxPosY + 0.5f ||
                ball.mesh == null)
            {
                continue;
            }

            foreach (MeshPoint mesh in ball.mesh.nearbyMeshes)
            {
                if (mesh.meshObject == null)
                    meshPointsAvoid.Add(mesh);
            }
        }

        foreach (MeshObject ball in meshes)
        {
            if (ball.transform.position.y > Mover.Instance.meshMaxPosY - 0.5f || ball.mesh == null || ball == this)
            {
                continue;
            }

            foreach (MeshPoint mesh in ball.mesh.nearbyMeshes)
            {
                if (mesh.meshObject == null && !meshPointsAvoid.Contains(mesh) && !meshPoints.Contains(mesh))
                    meshPoints.Add(mesh);
            }
        }

        if (meshPoints.Count == 0)
            return null;

        int elem = Random.Range(0, meshPoints.Count);
        return meshPoints[elem];
    }

    /// <summary>
    /// When the ball starts to fall, it detaches through the base RemoveFromMeshPoint instead of
    /// the base falling variant.
    /// </summary>
    public override void RemoveFromMeshPointOnStartFalling()
    {
        base.RemoveFromMeshPoint();
    }

    public override void ExplodeAnimation()
    {
        spineAnim.timeScale = 2f;
        // Unhooking the loop first keeps the closed animation from being replaced by an idle when
        // it completes.
        spineAnim.state.Complete -= animLoop;
        spineAnim.state.SetAnimation(0, "closed", false);
        SoundBase.PlayOneShot(SoundBase.Instance.ballTeleportOut, 0.75f);
    }
}
