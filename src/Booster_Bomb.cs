/*
 * A bomb booster that, once it settles in the grid, clears a radius of cells around itself. When
 * it hits the booster border it either parks in the nearest empty top-row cell, in Rounded or
 * Cards mode while on top and in play, or it explodes. Hitting a grid object stops it. PullToMesh
 * attaches the bomb to its cell and runs DestroyAround. DestroyAround does a breadth-first walk
 * out to depth rings and gives each object it finds a delay that grows by ring.
 * DestroyBallsInArray then removes chains, double-hits blocks, skips cards and explodes the rest.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using Random = UnityEngine.Random;
using EZ_Pooling;

public class Booster_Bomb : Booster
{
    public GameObject explosionPrefab;

    /// <summary>
    /// The number of neighbour rings reached. Cells at ring depth are still handled, and the walk
    /// stops at the first cell of ring depth + 1.
    /// </summary>
    public int depth = 2;
    /// <summary>
    /// Cells already queued, so a cell reached by several neighbours is visited only once.
    /// </summary>
    readonly HashSet<MeshPoint> p = new HashSet<MeshPoint>();
    /// <summary>
    /// Cells waiting to be visited. Each entry lines up with the ring number placed in queue2 in
    /// the same order.
    /// </summary>
    readonly Queue<MeshPoint> queue1p = new Queue<MeshPoint>();

    #region Collisions

    /// <summary>
    /// An object still overlapping the trigger is handled the same way as a new contact.
    /// </summary>
    public override void OnTriggerStay2D(Collider2D other)
    {
        OnTriggerEnter2D(other);
    }

    public override void OnTriggerEnter2D(Collider2D other)
    {
        // After PullToMesh clears newBall, any further contact is ignored.
        if (!newBall) return;

        if (other.gameObject.name == Strings.BoosterBorder)
        {
            // if it's at the top then bounce
            if (Mover.Instance.IsOnTop())
            {
                // Parking on the top row happens only in Rounded or Cards mode while the game is
                // Playing or WaitForTarget. Every other case explodes the booster against the
                // border.
                if (LevelData.mode == ModeGame.Rounded || LevelData.mode == ModeGame.Cards)
                {
                    // stop at the closes non-ball 
                    if (GamePlay.Instance.GameStatus == GameStatus.Playing || GamePlay.Instance.GameStatus == GameStatus.WaitForTarget)
                    {
                        StopBoosterOnTopBorder ();
                    }
                    else 
                        Explode();
                }
                else
                    Explode();
            }
            else
                Explode();
            return;
        }
        if (ShouldStopBall(other.gameObject.transform.position))
            this.StopBall (other.gameObject.GetComponent<MeshObject>());
    }

    #endregion

    #region Main methods

    /// <summary>
    /// A null cell skips all placement. The move is still ended, and StopBoosterOnTopBorder then
    /// explodes the booster.
    /// </summary>
    public override void PullToMesh(MeshPoint meshToFind)
    {
        if (meshToFind != null)
        {
            SoundBase.PlayOneShot(SoundBase.Instance.boosterImpact);

            transform.parent = Creator.Instance.Balls.transform;
            //add the ball to MeshPoint (point to MeshPoint)
            MeshPoint.currentHit = meshToFind;
            meshToFind.AddObject(this);
            newBall = false;
            //change actionDelay to 0 - start explode 
            SetActionDelay(0, false);
            if (rigibody != null)
            {
                Bounce(Creator.Instance.Meshes.transform.InverseTransformDirection(rigibody.velocity));
            }
            Destroy(rigibody);
            if (mesh != null)
            {
                DestroyAround();
            }
        }

        GamePlay.Instance.EndOfMove();
    }

    public void DestroyAround()
    {
        if (mesh == null)
        {
            Explode();
            return;
        }
        // The collections are shared fields, so they are emptied before each walk to drop the
        // results of the previous one.
        b.Clear ();
        p.Clear ();
        p.Add (mesh);
        queue1p.Clear();
        queue2.Clear();
        queue1p.Enqueue (mesh);
        queue2.Enqueue (0);
        while (queue1p.Any()) {
            MeshPoint mp = queue1p.Dequeue ();
            int c = queue2.Dequeue ();
            // The queue holds ring numbers in rising order, so the first entry above depth ends
            // the whole walk. With depth 2, rings 0, 1 and 2 are handled.
            if (c > depth) {
                break;
            }
            foreach (MeshPoint nn in mp.nearbyMeshes) {
                if (p.Contains (nn)) {
                    continue;
                }
                p.Add (nn);
                queue1p.Enqueue (nn);
                queue2.Enqueue (c + 1);
            }
            MeshObject mo = mp.meshObject;
            if (mo == null) continue;
            if (mo == this)
                continue; // Ignore this booster
            if (mo.mesh == null)
                continue;
            if (LevelData.mode == ModeGame.Rounded && mo.isTarget)
                continue; //ignore target ball from the queue
            if (mo.transform.position.y > Mover.Instance.meshMaxPosY + 0.5f) {
                continue;
            }

            // The delay grows by one actionDelayOffset per ring. An object in ring 2 waits the
            // bomb's actionDelay plus 2 × offset, so the blast spreads outward.
            mo.SetActionDelay (meshPersist.actionDelay + MeshPoint.actionDelayOffset * c, false);
            b.Add (mo);
        }
        GameObject boom = Instantiate (explosionPrefab, gameObject.transform.position, Quaternion.identity);
        boom.transform.parent = Creator.Instance.Balls.transform;
        ExplodeDelayed(false);
        if (b.Count >= 0) {
            int destroyed = DestroyBallsInArray (b);
            // A popup is shown when more than 6 colour balls are destroyed, so 7 or more.
            if (destroyed > 6) {
                GamePlay.Instance.StartCoroutine (GamePlay.Instance.PopupHugeHit (transform.position, null));
            }
        }
    }

    /// <summary>
    /// Returns how many colour balls were set to explode. Chained objects only lose their chain,
    /// and cards are left alone.
    /// </summary>
    public int DestroyBallsInArray(List<MeshObject> b)
    {
        int count = 0;
        foreach (MeshObject mo in b)
        {
            if (mo.mesh == null)
                continue;
            if (mo.hasChain)
            {
                mo.RemoveChain();
                continue;
            }
            // Blocks get a DoubleHit after a delay of DistanceBetween(meshPersist) seconds instead
            // of exploding at once.
            if (mo is Block)
            {
                (mo as Block).Invoke(Strings.DoubleHit, MeshPoint.DistanceBetween(mo.meshPersist));
                continue;
            }
            if (mo is Card)
                continue;
            mo.ExplodeDelayed(true);
            if (mo.isColorBall)
            {
                count++;
                mo.showScore = true;
                mo.score = 10;
            }
        }
        return count;
    }
    
    public override void Explode()
    {
        // Once the bomb's child has been destroyed, childCount drops to zero and later calls
        // return early.
        if (transform.childCount == 0) return;
        if (Indicator.Instance.lockIndicator)
        {
            Indicator.Instance.lockIndicator = false;
            Indicator.Instance.HideIndicator();
        }
        GetComponent<Animation>().Play(Strings.explode); // which transition to play        
        GameObject explosion = EZ_PoolManager.Spawn(Creator.Instance.explosion_prefab.transform, gameObject.transform.position, Quaternion.identity).gameObject;
        explosion.transform.parent = Creator.Instance.NewBalls.transform;
        SkeletonAnimation ballAnimation = explosion.GetComponent<SkeletonAnimation>();
        ballAnimation.AnimationName = string.Empty;
        ballAnimation.AnimationName = Strings.animation;
        transform.DOKill();
        iTween.Stop (gameObject);
        Destroy (circleCollider);
        Destroy (rigibody);
        Destroy (transform.GetChild(0).gameObject);
        Destroy (gameObject, 1f);
    }
    #endregion
}
