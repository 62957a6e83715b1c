/*
 * Implements a booster that, on landing, clears its neighbourhood and every same-colour group
 * touching it. PullToMesh attaches it to the grid and calls CheckNearestBalls. It then explodes
 * plain neighbouring balls for 10 points each, strips a chain or cloud from special neighbours or
 * explodes them, and schedules its own explosion. CheckNearestColor flood-fills from each eligible
 * neighbour through balls of that neighbour's colour and destroys groups of two or more. The
 * queue, list and cloud list are reused fields and are cleared before each search.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class Booster_Rainbow : Booster
{
    public GameObject explosion_prefab;

    List<MeshObject> ballsWithCloudsBoosters = new List<MeshObject>();
    Queue<MeshObject> queue = new Queue<MeshObject>();
    List<MeshObject> list = new List<MeshObject>();
    public override void OnTriggerStay2D(Collider2D other)
    {
        OnTriggerEnter2D(other);
    }

    public override void OnTriggerEnter2D(Collider2D other)
    {
        if (!newBall)
        {
            return;
        }

        // At the border, the booster is held in Lifes or Cards mode during play with the field on
        // top; otherwise it explodes.
        if (other.gameObject.name == Strings.BoosterBorder)
        {
            if (Mover.Instance.IsOnTop())
            {
                if ((LevelData.mode == ModeGame.Lifes || LevelData.mode == ModeGame.Cards) && (GamePlay.Instance.GameStatus == GameStatus.Playing || GamePlay.Instance.GameStatus == GameStatus.WaitForTarget))
                {
                    StopBoosterOnTopBorder();
                }
                else
                {
                    Explode();
                }
            }
            else
            {
                Explode();
            }
            return;
        }

        if (ShouldStopBall(other.gameObject.transform.position))
        {
            MeshObject mesh = other.gameObject.GetComponent<MeshObject>();
            StopBall(mesh);
        }
    }

    public override void PullToMesh(MeshPoint meshToFind)
    {
        if (meshToFind != null)
        {
            SoundBase.PlayOneShot(SoundBase.Instance.boosterImpact);

            transform.parent = Creator.Instance.Balls.transform;
            MeshPoint.currentHit = meshToFind;
            meshToFind.AddObject(this);
            newBall = false;
            SetActionDelay(0f);
            MeshPoint meshBefore = mesh;//local ball
            if (rigibody != null)
            {
                Bounce(Creator.Instance.Meshes.transform.InverseTransformDirection(rigibody.velocity));//bounce
            }
            Destroy(rigibody);

            if (meshBefore != null)
            {
                CheckNearestBalls(meshBefore, true);// remove local balls

                List<MeshObject> cloudedObj = new List<MeshObject>();
                List<MeshObject> specialObj = new List<MeshObject>();

                // Sorts the neighbours. Chained, frozen, spike, shooting and rose objects go to
                // specialObj, and the continue after each match adds an object only once. A Ball
                // with a colour and a grid point goes to cloudedObj; anything else is skipped.
                foreach (var item in meshBefore.nearbyMeshes)
                {
                    if (item.meshObject == null)
                    {
                        continue;
                    }
                    if (item.meshObject.hasChain)
                    {
                        specialObj.Add(item.meshObject);
                        continue;
                    }
                    if (item.meshObject.hasFreeze)
                    {
                        specialObj.Add(item.meshObject);
                        continue;
                    }
                    if (item.meshObject is Ball_Spike)
                    {

                        specialObj.Add(item.meshObject);
                        continue;
                    }
                    if (item.meshObject is Ball_Shooting)
                    {
                        specialObj.Add(item.meshObject);
                        continue;
                    }
                    if (item.meshObject is Ball_Rose)
                    {
                        specialObj.Add(item.meshObject);
                        continue;
                    }

                    if ((item.meshObject as Ball) == null)
                        continue;

                    if ((item.meshObject as Ball).colorBall == null)
                        continue;

                    if (item.meshObject.mesh == null)
                        continue;

                    cloudedObj.Add(item.meshObject);
                }

                foreach (var item in cloudedObj)
                {
                    item.showScore = true;
                    item.score = 10;
                    item.ExplodeDelayed(true);
                }

                // Chain is checked before cloud, so an object with both loses only its chain on
                // this hit. Objects with neither explode.
                foreach (var item in specialObj)
                {
                    if (item.hasChain)
                    {
                        item.RemoveChain();
                        continue;
                    }

                    if (item.hasCloud)
                    {
                        item.RemoveCloudChangeColor();
                        continue;
                    }

                    item.ExplodeDelayed(true);
                }

                ExplodeDelayed(true);
            }
        }
        GamePlay.Instance.EndOfMove();
    }

    /// <summary>
    /// The passed comboCountInclude is overwritten, so it has no effect. Each neighbour that is a
    /// Ball, free of chain and freeze and on a grid point, starts its own breadth-first search.
    /// </summary>
    public override void CheckNearestColor(bool comboCountInclude)
    {
        if (mesh == null)
            return;

        comboCountInclude = false;

        int balls_count = 0;
        ballsWithCloudsBoosters.Clear();

        foreach (var item in mesh.nearbyMeshes)
        {
            if (item.meshObject == null)
                continue;

            if (item.meshObject.hasChain)
                continue;

            if (item.meshObject.hasFreeze)
                continue;

            if (!(item.meshObject is Ball))
                continue;

            if (item.meshObject.mesh == null)
                continue;

            Ball currentBall = (Ball)item.meshObject;
            list.Clear();
            queue.Clear();
            queue.Enqueue(currentBall);

            list.Add(currentBall);
            // The start ball is flagged before the search so it is never enqueued again.
            currentBall.checkedList = true;
            currentBall.SetActionDelay(MeshPoint.actionDelayOffset);

            while (queue.Any())
            {
                MeshObject obj = queue.Dequeue();
                foreach (var sameColorObject in obj.mesh.nearbyMeshes)
                {
                    Ball sameColorBall = sameColorObject.meshObject as Ball;

                    // The booster itself is never added. A chained or frozen ball of the same
                    // colour is skipped, so the search does not spread through it.
                    if (sameColorBall != null && sameColorBall != this && sameColorBall.colorBall != null)
                    {
                        if (currentBall.colorBall != null && sameColorBall.colorBall.mainColor == currentBall.colorBall.mainColor && !sameColorBall.checkedList)
                        {
                            if (sameColorBall.hasChain || sameColorBall.hasFreeze)
                                continue;

                            if (sameColorBall.hasCloud)
                                ballsWithCloudsBoosters.Add(sameColorBall);

                            // Each newly reached ball gets the stored delay of the ball it came
                            // from plus actionDelayOffset, so destruction ripples outward one
                            // offset per step.
                            sameColorBall.SetActionDelay(obj.meshPersist.actionDelay + MeshPoint.actionDelayOffset);
                            sameColorBall.checkedList = true;
                            list.Add(sameColorBall);
                            queue.Enqueue(sameColorBall);
                        }
                    }
                }//add nearby balls into queue
            }//search neraby balls

            // Flags are reset after each search so the next neighbour's search can walk the same
            // balls again.
            foreach (var ball in list)
            {
                if (ball != null)
                {
                    ball.checkedList = false;
                }
            }//clear

            // A group of two or more is destroyed. More than six also shows the huge-hit popup, so
            // 7 balls show it and 6 do not.
            if (list.Count >= 2)
            {
                DestroyBallsWithSameColor(list, true);

                if (list.Count > 6)
                {
                    GamePlay.Instance.StartCoroutine(GamePlay.Instance.PopupHugeHit(transform.position));
                }
            }

        }//checking nearby balls

        if (mesh.transform.position.y <= Mover.Instance.meshMaxPosY + 0.5f && balls_count > 0)
        {
            GamePlay.Instance.ComboCount++;
        }

        // Clouded balls met in the searches lose their cloud, change colour and show a score of
        // 10.
        foreach (MeshObject ball in ballsWithCloudsBoosters)
        {
            ball.RemoveCloudChangeColor();
            ball.showScore = true;
            ball.score = 10;
        }

        GameObject explosion = GameObject.Instantiate(explosion_prefab, Vector3.zero, Quaternion.identity);
        explosion.transform.SetParent(transform, false);
    }

    /// <summary>
    /// The booster is destroyed after 2 seconds, which leaves time for the explode animation; the
    /// pooled Spine explosion's name is cleared, then set, so a reused instance replays.
    /// </summary>
    public override void Explode()
    {
        GetComponent<Animation>().Play(Strings.explode);
        var explosion = EZ_Pooling.EZ_PoolManager.Spawn(Creator.Instance.explosion_prefab.transform, gameObject.transform.position, Quaternion.identity).gameObject;
        explosion.transform.parent = Creator.Instance.NewBalls.transform;

        Spine.Unity.SkeletonAnimation anim = explosion.GetComponent<Spine.Unity.SkeletonAnimation>();
        anim.AnimationName = string.Empty;
        anim.AnimationName = Strings.animation;

        transform.DOKill();
        iTween.Stop(gameObject);
        Destroy(circleCollider);
        Destroy(rigibody);

        if (transform.childCount > 0)
        {
            Destroy(transform.GetChild(0).gameObject);
        }
        Destroy(gameObject, 2f);
    }
}
