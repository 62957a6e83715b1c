/*
 * On every broadcast of the static Shooting event, each subscribed ball advances a counter that
 * steps through warning animations. On every shootingFrequency-th broadcast it plays a spit
 * animation and, 0.1 s later, fires up to shootingCount new balls into random free grid slots.
 * FindMeshPointToShoot supplies the slots, and ShootBallToMesh creates, registers and tweens each
 * ball. The subscription made in Start is dropped on destruction and on detaching from the grid,
 * so falling or removed balls stop shooting.
 */
using EZ_Pooling;
using DG.Tweening;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class Ball_Shooting : Ball
{
    public Spine.Unity.SkeletonAnimation spineAnim;
    public GameObject tailPrefab;
    int internalCounter;
    public int shootingCount = 3;
    public int shootingFrequency = 3;
    /// <summary>
    /// Shared by all instances; the empty starting delegate lets Shoot raise it even with no
    /// subscribers.
    /// </summary>
    static public event VoidEventHandler Shooting = delegate { };
    List<MeshPoint> meshPoints = new List<MeshPoint>();
    HashSet<MeshPoint> meshPointsAvoid = new HashSet<MeshPoint>();
    static public void Shoot()
    {
        Shooting();
    }

    void Start()
    {
        Ball_Shooting.Shooting += ShootToRandomPosition;
    }

    public void ShootToRandomPosition()
    {
        if (hasFreeze || transform.position.y >= Mover.Instance.meshMaxPosY - 0.5f)
            return;

        internalCounter++;

        // With shootingFrequency 3, broadcasts 1 and 2 play pulz1 and pulz2, and broadcast 3
        // shoots and resets the counter.
        if (internalCounter == 1)
        {
            spineAnim.state.SetAnimation(0, "pulz1", true);
        }
        if (internalCounter == 2)
        {
            spineAnim.state.SetAnimation(0, "pulz2", true);
        }

        if (internalCounter != shootingFrequency)
            return;

        // Past the check above, the counter equals the frequency, so this resets it for the next
        // cycle.
        if (internalCounter >= shootingFrequency)
            internalCounter = 0;

        spineAnim.state.SetAnimation(0, "plivnuti", false);

        // Invoke calls the method by name, so renaming ShootToRandomPositionDelayed silently stops
        // shooting.
        Invoke("ShootToRandomPositionDelayed", 0.1f);
    }

    public void ShootToRandomPositionDelayed()
    {
        // Checked again because the ball may have left the grid, or the game may have ended,
        // during the 0.1 s delay.
        if (mesh != null && GamePlay.Instance.GameStatus == GameStatus.Playing)
        {
            FindMeshPointToShoot();

            if (meshPoints.Count == 0)
                return;

            SoundBase.PlayOneShot(SoundBase.Instance.ballShooting);

            // Each picked slot is removed, so no slot gets two balls; with 2 free slots and
            // shootingCount 3, only 2 balls fly.
            for (int i = 0; i < shootingCount; i++)
            {
                if (meshPoints.Count == 0)
                    break;

                int indexElem = UnityEngine.Random.Range(0, meshPoints.Count);

                if (indexElem < meshPoints.Count)
                {
                    ShootBallToMesh(meshPoints[indexElem]);

                    meshPoints.RemoveAt(indexElem);
                }
            }
        }
    }

    /// <summary>
    /// The first pass marks empty neighbours of this ball and of target balls as forbidden; the
    /// second gathers, once each, the remaining empty neighbours of other grid balls lower than
    /// meshMaxPosY - 0.5.
    /// </summary>
    void FindMeshPointToShoot()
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
    }

    public void ShootBallToMesh(MeshPoint mesh)
    {
        GameObject newBall = Creator.Instance.CreateBall(transform.position, ColorBallScript.GetRandomColor(), false, mesh.row);

        Ball newBallScript = newBall.GetComponent<Ball>();

        newBall.transform.parent = Creator.Instance.Balls.transform;
        newBall.layer = LayerMask.NameToLayer(Strings.Ball);

        // The slot is filled before the flight starts, so the next pick and grid checks already
        // see it as taken.
        mesh.AddObject(newBallScript);

        GameObject tail = EZ_PoolManager.Spawn(tailPrefab.transform, Vector3.zero, Quaternion.identity).gameObject;
        tail.transform.SetParent(newBall.transform, false);

        // Without its Rigidbody2D the ball is no longer moved by physics during the tweens below.
        Destroy(newBallScript.particles);
        Destroy(newBallScript.rigibody);

        newBallScript.potCollide = true;

        newBallScript.spriteRenderer.sortingOrder = 101;

        newBall.transform.localScale = Vector3.zero;
        newBall.transform.DOScale(1f, 1f).SetEase(Ease.OutBack);

        newBall.transform.DOLocalMove(mesh.transform.localPosition, 1f).SetEase(Ease.InOutQuint).OnComplete(() =>
        {
            newBallScript.spriteRenderer.sortingOrder = 100;
            Destroy(tail);
        });
    }

    /// <summary>
    /// Without this, the static event would keep calling into the destroyed ball.
    /// </summary>
    void OnDestroy()
    {
        Ball_Shooting.Shooting -= ShootToRandomPosition;
    }

    /// <summary>
    /// Removing a handler that is not subscribed does nothing, so reaching several of these
    /// unsubscribes is harmless.
    /// </summary>
    public override void RemoveFromMeshPoint()
    {
        Ball_Shooting.Shooting -= ShootToRandomPosition;

        base.RemoveFromMeshPoint();
    }

    public override void RemoveFromMeshPointOnStartFalling()
    {
        Ball_Shooting.Shooting -= ShootToRandomPosition;

        base.RemoveFromMeshPointOnStartFalling();
    }
}
