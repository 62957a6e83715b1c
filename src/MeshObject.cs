/*
 * Base behaviour for a piece that sits in a MeshPoint cell of the grid. It holds the cloud, chain
 * and freeze overlays, the ripple bounce after a hit, and the flight of a cleared target to the
 * target icon. MeshPoint.AddObject sets both mesh and meshPersist. When the piece leaves its cell,
 * mesh is cleared but meshPersist keeps the last cell, so its actionDelay still times the removal.
 * RemoveFromMeshPoint and RemoveFromMeshPointOnStartFalling free the cell and then Invoke the
 * delayed explode or fall by name. SetActionDelay is the call that sets that delay beforehand.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Spine.Unity;

public class MeshObject : MonoBehaviour
{
    /// <summary>
    /// Number of rings Bounce reaches. The piece hit is ring 1, so with 7 the walk stops when it
    /// dequeues a piece of ring 8.
    /// </summary>
    public static int bounceRadius = 7;
    /// <summary>
    /// Value AddFreeze gives freezeTime. RemoveFreeze keeps the freeze while freezeTime is above
    /// zero unless it is forced.
    /// </summary>
    public static int maxFreezeTime = 3;

    /// <summary>
    /// Every piece Bounce has enqueued, kept so their checkedList marks can be reset once the walk
    /// ends.
    /// </summary>
    public List<MeshObject> b = new List<MeshObject>(25);
    /// <summary>
    /// queue1 and queue2 are parallel queues for the walk in Bounce: the entry at each position of
    /// queue2 is the ring number of the piece at the same position of queue1.
    /// </summary>
    public Queue<MeshObject> queue1 = new Queue<MeshObject>(20);
    public Queue<int> queue2 = new Queue<int>(20);

    public MeshPoint mesh;
    public MeshPoint meshPersist;

    public bool lastBall;
    public bool isTarget;
    public bool isColorBall;

    public bool isExploded;
    public bool meshExplodeAnimation;
    public bool showScore;
    public int score;

    public bool hasCloud;
    public bool hasChain;
    public bool hasFreeze;
    /// <summary>
    /// checkedList is Bounce's visit mark. checkedFallList and checkedBFallList are set and reset
    /// by the fall check in MeshPoint.
    /// </summary>
    public bool checkedList;
    public bool checkedFallList;
    public bool checkedBFallList;

    public GameObject Cloud;
    public GameObject Chain;
    public GameObject Freeze;
    public int freezeTime;
    public int layerMaskBCB;

    public float lockPos;
    public float bounceTime;

    public Vector3[] bouncePath;

    /// <summary>
    /// While true, SetActionDelay leaves the stored delay alone. It is set only through
    /// SetActionDelay's lockValue argument and cleared by UnlockActionDelayValue.
    /// </summary>
    private bool lockedValue;

    private void Start()
    {
        // Each layer index n adds bit 1 << n. For example, layers 8, 9 and 10 would give 256 + 512
        // + 1024 = 1792.
        this.layerMaskBCB = 1 << LayerMask.NameToLayer(Strings.Ball) | 
                            1 << LayerMask.NameToLayer(Strings.Card) |
                            1 << LayerMask.NameToLayer(Strings.Block);
    }

    public void AddCloud()
    {
        this.hasCloud = true;
        this.Cloud = Instantiate(Creator.Instance.cloud_prefab, Vector3.zero, Quaternion.identity);

        this.Cloud.transform.parent = this.transform;
        this.Cloud.transform.localPosition = new Vector3(0f, 0f, -90f);
        this.Cloud.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        // The cloud is turned by minus lockPos degrees about z, which cancels a z rotation of
        // lockPos on this piece.
        this.Cloud.transform.localRotation = Quaternion.Euler(0f, 0f, -this.lockPos);
    }
    public void RemoveCloud()
    {
        this.hasCloud = false;
        this.Cloud.GetComponent<Cloud>().RemoveCloud();
    }

    /// <summary>
    /// For a color ball, the cloud removal receives the ball's main color; hasCloud is cleared in
    /// either case.
    /// </summary>
    public void RemoveCloudChangeColor()
    {
        this.hasCloud = false;
        if (this.isColorBall)
        {
            this.Cloud.GetComponent<Cloud>().RemoveCloud((this as Ball).colorBall.mainColor);
        }
    }

    public void AddChain()
    {
        this.hasChain = true;
        this.Chain = Instantiate(Creator.Instance.chain_prefab, this.gameObject.transform.position, Quaternion.identity);
        this.Chain.transform.parent = this.transform;
        this.Chain.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        this.Chain.transform.localPosition = new Vector3(0.015f, -0.01f, -85f);
        this.Chain.transform.localScale = new Vector3(0.98f, 0.98f, 1f);
    }

    public void RemoveChain()
    {
        StartCoroutine(RemoveChainCoroutine());
    }

    /// <summary>
    /// hasChain stays true until the end of the current frame, so checks later in the same frame
    /// still treat the piece as chained.
    /// </summary>
    public System.Collections.IEnumerator RemoveChainCoroutine()
    {
        yield return new WaitForEndOfFrame();
        this.hasChain = false;
        this.Chain.GetComponent<Chain>().Unchain();
    }

    public void AddFreeze()
    {
        // Child Animation components are disabled and Spine skeletons get timeScale 0, so the
        // piece stops moving while frozen. RemoveFreeze restores both.
        foreach (Animation anim in GetComponentsInChildren<Animation>())
        {
            anim.enabled = false;
        }
        foreach (SkeletonAnimation skeleton in GetComponentsInChildren<SkeletonAnimation>())
        {
            skeleton.timeScale = 0f;
        }

        this.freezeTime = maxFreezeTime;
        this.hasFreeze = true;

        this.Freeze = Instantiate(Creator.Instance.freeze_prefab, this.gameObject.transform.position, Quaternion.identity);
        this.Freeze.transform.parent = this.transform;
        this.Freeze.transform.localPosition = Vector3.zero;
        this.Freeze.transform.localScale = new Vector3(1.06f, 1.03f, 1f);
    }

    public void RemoveFreeze(bool freezeToo = false)
    {
        // Unless freezeToo forces removal, the freeze stays when Ball_Freeze.freezeDontDestroy is
        // set and the piece is still in a cell with freezeTime above zero.
        if (!freezeToo &&
            Ball_Freeze.freezeDontDestroy &&
            this.mesh != null &&
            this.hasFreeze && 
            this.freezeTime > 0)
        {
            return;
        }

        // A destroyed Unity object compares equal to null. In that case the piece is only dropped
        // from Ball_Freeze.balls.
        if (gameObject == null)
        {
            Ball_Freeze.balls.Remove(this);
            return;
        }

        foreach (Animation anim in GetComponentsInChildren<Animation>())
        {
            anim.enabled = true;
        }
        foreach (SkeletonAnimation skeleton in GetComponentsInChildren<SkeletonAnimation>())
        {
            skeleton.timeScale = 1f;
        }

        this.hasFreeze = false;

        Ball_Freeze.balls.Remove(this);

        // The overlay plays its disappear clip and is destroyed one second later. The explosion is
        // parented keeping its zero local position, so it appears on the piece.
        this.Freeze.GetComponent<Animation>().Play("freeze_disappier");
        GameObject explosion = Instantiate(Creator.Instance.freezeExplosion_prefab, Vector3.zero, Quaternion.identity);
        explosion.transform.SetParent(this.transform, false);
        Destroy(Freeze, 1f);
    }

    /// <summary>
    /// Runs when ExplodeDelayed is called with checkAround. It breaks chains and freezes on
    /// neighbouring pieces that sit no more than half a unit above Mover.Instance.meshMaxPosY.
    /// Pieces with no cell and chameleon balls skip this.
    /// </summary>
    public void CheckNearbyAddons()
    {
        if (this.mesh == null)
        {
            return;
        }
        if (this is Ball_Chameleon)
        {
            return;
        }

        foreach (MeshPoint meshPoint in this.mesh.nearbyMeshes)
        {
            MeshObject obj = meshPoint.meshObject;
            if (obj != null)
            {
                if (obj.hasChain)
                {
                    if (obj.transform.position.y <= Mover.Instance.meshMaxPosY + 0.5f)
                    {
                        // A frozen chained piece keeps its chain while the block below breaks
                        // its freeze.
                        if (!obj.hasFreeze)
                        {
                            obj.RemoveChain();
                        }
                    }
                }

                if (obj.hasFreeze)
                {
                    if (obj.transform.position.y <= Mover.Instance.meshMaxPosY + 0.5f)
                    {
                        obj.RemoveFreeze();
                    }
                }
            }
        }
    }

    public MeshPoint FindMesh(MeshObject other = null)
    {
        return FindMesh(transform.position, other);
    }

    /// <summary>
    /// Returns the free neighbour cell nearest to position. Neighbours come from other's cell, or
    /// from the big card's own list when other is a Card_Big. The result is null when other has no
    /// cell or no neighbour is empty.
    /// </summary>
    public MeshPoint FindMesh(Vector3 position, MeshObject other = null)
    {
        MeshPoint mPoint = null;
        float distance = float.MaxValue;
        MeshPoint mp = other.mesh;
        if (mp == null)
        {
            return null;
        }

        distance = float.MaxValue;

        List<MeshPoint> list = mp.nearbyMeshes;
        if (other is Card_Big)
        {
            list = other.GetComponent<Card_Big>().NearbyMeshes;
        }

        foreach (MeshPoint mesh in list)
        {
            if (mesh.meshObject == null)
            {
                float dist = Vector2.Distance(mesh.gameObject.transform.position, position);
                if (dist < distance)
                {
                    distance = dist;
                    mPoint = mesh;
                }
            }
        }
        
        return mPoint;
    }

    /// <summary>
    /// Ripple after a hit: a breadth-first walk from this piece over occupied neighbour cells, with
    /// ring number i growing by one per step. Each piece gets a local path that swings out along
    /// velocity and settles back onto its cell three times, with smaller swings each time.
    /// </summary>
    public void Bounce(Vector2 velocity)
    {
        b.Clear();
        b.Add(this);
        checkedList = true;

        queue1.Clear();
        queue2.Clear();
        queue1.Enqueue(this);
        queue2.Enqueue(1);
        while (queue1.Any())
        {
            MeshObject o = queue1.Dequeue();
            int i = queue2.Dequeue();

            if (i > bounceRadius)
            {
                break;
            }

            Vector3 start = o.transform.localPosition;

            // The offset shrinks with the ring: a velocity of (300, 0) gives 3 units at ring 1 and
            // 1 unit at ring 3.
            Vector3 newOffset = new Vector3(velocity.x, velocity.y, 0) / i / 100f;
            
            Vector3 meshPosition = o.mesh.transform.localPosition;
            // The three swings divide that offset further: by 1, 2 and 4 at ring 1, and by 1.5, 3
            // and 6 at ring 2.
            Vector3 point1 = meshPosition + newOffset / (1f + (i - 1) * 0.5f);
            Vector3 point2 = meshPosition + newOffset / (2f + (i - 1) * 1f);
            Vector3 point3 = meshPosition + newOffset / (4f + (i - 1) * 2f);
            Vector3[] path = new Vector3[]
            {
                start,
                point1,
                meshPosition,
                point2,
                meshPosition,
                point3,
                meshPosition
            };

            // The hit piece moves at once over 0.85 s. A piece in row 0 uses only the last two,
            // smaller swings.
            if (o.gameObject == this.gameObject)
            {
                if (o.mesh.row == 0)
                {
                    path = new Vector3[]
                    {
                        point2,
                        meshPosition,
                        point3,
                        meshPosition
                    };
                }

                iTween.MoveTo(o.gameObject, iTween.Hash(Strings.path, path, Strings.time, 0.85f,
                                                        Strings.easetype, iTween.EaseType.easeOutQuad, Strings.islocal, true));
            }
            else
            {
                // Ring 2 starts at once and each further ring starts 0.02 s later, with its run
                // time shortened by the same amount. For example, ring 7 waits 0.1 s and runs for
                // 0.9 s.
                float delay = 0.02f * (i - 2);

                if (delay < 0)
                {
                    delay = 0;
                }

                // Blocks never move, and in Rounded mode target pieces stay still.
                if (!(o is Block))
                {
                    if (LevelData.mode != ModeGame.Rounded || !o.isTarget)
                    {
                        o.bouncePath = path;
                        o.bounceTime = 1f - delay;
                        // Invoke cannot pass arguments, so the path and time are stored on the
                        // piece for the delayed call to read.
                        o.Invoke(Strings.BounceSingle, delay);
                    }
                }
            }

            // Each unvisited occupied neighbour is marked as soon as it is enqueued, so a piece
            // bordered by several others is queued only once.
            for (int j = 0; j < o.mesh.nearbyMeshes.Count; j++)
            {
                MeshPoint mm = o.mesh.nearbyMeshes[j];
                if (mm == null)
                {
                    continue;
                }
                MeshObject m = mm.meshObject;
                if (m != null && !m.checkedList)
                {
                    queue1.Enqueue(m);
                    queue2.Enqueue(i + 1);
                    b.Add(m);
                    m.checkedList = true;
                }
            }
        }
        // Marks are cleared for every piece visited, including pieces still queued when the radius
        // cut the walk short.
        foreach (MeshObject k in b)
        {
            if (k != null)
            {
                k.checkedList = false;
            }
        }
    }

    public void BounceSingle()
    {
        // A piece that lost its cell during the delay does not move.
        if (mesh != null && bouncePath != null)
        {
            iTween.MoveTo(this.gameObject, iTween.Hash(Strings.path, this.bouncePath, Strings.time, bounceTime, Strings.easetype,
                                                       iTween.EaseType.linear, Strings.islocal, true));
        }
    }

    public void AddToTarget(float time)
    {
        // The star starts at this piece with a random spin and zero scale. time is passed on as
        // the start delay of the flight.
        GameObject star = (GameObject)Instantiate(Resources.Load("Prefabs/TargetStar"), this.gameObject.transform.position, Quaternion.identity);
        star.transform.parent = Creator.Instance.NewBalls.transform;
        star.transform.Rotate(0f, 0f, UnityEngine.Random.Range(0f, 360f));
        star.transform.localScale = Vector3.zero;
        AddToTarget(star, time);
    }

    /// <summary>
    /// Flies obj to the target icon. It grows to 1.5 in the first 0.2 s and then shrinks to zero
    /// over the rest of the flight while following the path. It is destroyed on arrival, and
    /// GamePlay's counter call fires 0.2 s before that.
    /// </summary>
    public void AddToTarget(GameObject obj, float timeDelay = 0f)
    {
        // Callers raise preTargetCounter before calling, so once it reaches TotalTargets the game
        // moves to PreWin and both indicators are hidden.
        if (GamePlay.Instance.preTargetCounter >= GamePlay.Instance.TotalTargets)
        {
            GamePlay.Instance.GameStatus = GameStatus.PreWin;
            Indicator.Instance.HideIndicatorForce();
            IndicatorBoss.Instance.HideIndicator();
        }

        obj.transform.parent = Creator.Instance.NewBalls.transform;

        // Rounded and Points objects draw through a MeshRenderer, other modes through a
        // SpriteRenderer. All of them are raised to order 10 on the UI Layer; Points mode plays no
        // sound.
        if (LevelData.mode == ModeGame.Rounded)
        {
            SoundBase.PlayOneShot(SoundBase.Instance.clockOut, 0.1f);
            obj.GetComponent<MeshRenderer>().sortingLayerID = SortingLayer.NameToID("UI Layer");
            obj.GetComponent<MeshRenderer>().sortingOrder = 10;
        }
        else if (LevelData.mode == ModeGame.Points)
        {
            obj.GetComponent<MeshRenderer>().sortingLayerID = SortingLayer.NameToID("UI Layer");
            obj.GetComponent<MeshRenderer>().sortingOrder = 10;
        }
        else
        {
            SoundBase.PlayOneShot(SoundBase.Instance.clockOut, 0.1f);
            obj.GetComponent<SpriteRenderer>().sortingLayerID = SortingLayer.NameToID("UI Layer");
            obj.GetComponent<SpriteRenderer>().sortingOrder = 10;
        }

        Vector3 target = GamePlay.Instance.Target_Icon.transform.position;
        Vector3 position = obj.transform.position;

        AnimationCurve curve = new AnimationCurve(new Keyframe(0, position.x), new Keyframe(0.5f, target.x));
        AnimationCurve curve1 = new AnimationCurve(new Keyframe(0, position.y), new Keyframe(0.5f, target.y));
        // The extra key makes the y curve pass one unit below the start at 0.2. So p3 lies one
        // unit below the object and partway toward the target in x.
        curve1.AddKey(0.2f, position.y - 1);

        Vector3 p3 = new Vector3(curve.Evaluate(0.2f), curve1.Evaluate(0.2f), 0);
        Vector3[] path = { p3, target };
        float length = PathCalculator.Length(path);

        float velocity = 5f;
        // At 5 units per second a 10-unit path takes 2 s. That time also sets the fade, shrink,
        // counter and destroy timings.
        float time = length / velocity;

        if (LevelData.mode != ModeGame.Rounded && LevelData.mode != ModeGame.Points)
        {
            // In modes other than Rounded and Points, the object fades out during the last 0.25 s
            // of its flight.
            iTween.FadeTo(obj, iTween.Hash("alpha", 0f, "time", 0.25f, "delay", timeDelay + time - 0.25f));
        }
        iTween.ScaleTo(obj, iTween.Hash("scale", new Vector3(1.5f, 1.5f, 1f), "time", 0.2f, "delay", timeDelay, "easetype", iTween.EaseType.easeOutSine));
        iTween.ScaleTo(obj, iTween.Hash("scale", new Vector3(0f, 0f, 0f), "time", time - 0.2f, "delay", timeDelay + 0.2f, "easetype", iTween.EaseType.easeInSine));

        if (LevelData.mode == ModeGame.Rounded)
        {
            iTween.MoveTo(obj, iTween.Hash("path", path, "time", time, "delay", timeDelay, "easetype", iTween.EaseType.easeInOutQuart));
        }
        else
        {
            iTween.MoveTo(obj, iTween.Hash("path", path, "time", time, "delay", timeDelay, "easetype", iTween.EaseType.easeOutSine));
        }
        iTween.RotateBy(obj, iTween.Hash("z", 1f, "time", 5f, "loop", iTween.LoopType.loop));
        GamePlay.Instance.Invoke("IncreaseTargetCounter", timeDelay + time - 0.2f);

        Destroy(obj, timeDelay + time);
    }

    /// <summary>
    /// Sets meshPersist.actionDelay, the wait before the delayed explode or fall. By default the
    /// value is MeshPoint.DistanceBetween, the grid steps from the hit cell times
    /// actionDelayOffset. A lockValue of true fixes the value until UnlockActionDelayValue, so
    /// later calls are ignored.
    /// </summary>
    public void SetActionDelay(float toReplace = float.NaN, bool lockValue = false)
    {
        if (!lockedValue)
        {
            this.lockedValue = lockValue;
            if (float.IsNaN(toReplace))
            {
                this.meshPersist.actionDelay = MeshPoint.DistanceBetween(this.meshPersist);
            }
            else
            {
                this.meshPersist.actionDelay = toReplace;
            }
        }
    }

    public void UnlockActionDelayValue()
    {
        this.lockedValue = false;
    }

    public void StartFallDelayed()
    {
        RemoveFromMeshPointOnStartFalling();
    }
    /// <summary>
    /// With checkAround set, neighbouring chains and freezes are broken before the cell is freed.
    /// </summary>
    public void ExplodeDelayed(bool checkAround = false)
    {
        if (checkAround)
        {
            CheckNearbyAddons();
        }
        RemoveFromMeshPoint();
    }

    public virtual void DoAction()
    {
    }
    public virtual void StartFall()
    {
    }
    public virtual void Explode()
    {
    }
    /// <summary>
    /// Frees the cell, which queues the fall check for its neighbours. In Rounded mode the anchor
    /// is sent to the target once LockLevelRounded reports the centre target condition. In other
    /// modes a target piece counts toward the total: in Cards mode through the card's own target
    /// object, and in Points mode through a star whose flight waits the distance delay.
    /// </summary>
    public virtual void RemoveFromMeshPoint()
    {
        if (this.mesh == null)
        {
            return;
        }
        this.mesh.RemoveObject();

        if (LevelData.mode == ModeGame.Rounded)
        {
            if (LockLevelRounded.Instance != null &&
                LockLevelRounded.Instance.CheckCenterBallTarget() &&
                LockLevelRounded.anchor != null)
            {
                // The anchor is cleared after use, so it is counted only once.
                GamePlay.Instance.preTargetCounter++;
                LockLevelRounded.anchor.AddToTarget(LockLevelRounded.anchor.gameObject);
                LockLevelRounded.anchor.mesh = null;
                LockLevelRounded.anchor = null;
            }
        }
        else if (this.isTarget && GamePlay.Instance.preTargetCounter < GamePlay.Instance.TotalTargets)
        {
            if (LevelData.mode == ModeGame.Cards)
            {
                GamePlay.Instance.preTargetCounter++;
                AddToTarget((this as Card).target);

                Achievements.Instance.IncreaseAchievement(AchievementType.Free50Cards, 1);
                Achievements.Instance.IncreaseAchievement(AchievementType.Free150Cards, 1);
                Achievements.Instance.IncreaseAchievement(AchievementType.Free300Cards, 1);
            }
            else if (LevelData.mode == ModeGame.Points)
            {
                GamePlay.Instance.preTargetCounter++;
                AddToTarget(MeshPoint.DistanceBetween(this.meshPersist));
            }
        }

        // The delay is read from meshPersist, because mesh was just cleared by RemoveObject.
        Invoke(Strings.Explode, this.meshPersist.actionDelay);
    }
    public virtual void RemoveFromMeshPointOnStartFalling()
    {
        if (this.mesh == null)
        {
            return;
        }
        this.mesh.RemoveObject();
        Mover.Instance.RemoveMeshObject();
        // Called by the fall check after SetActionDelay, so the fall starts after the
        // distance-based delay.
        Invoke(Strings.StartFall, this.meshPersist.actionDelay);
    }

    /// <summary>
    /// Pending Invoke calls and coroutines are stopped so no delayed call runs on a destroyed
    /// piece.
    /// </summary>
    public void OnDestroy()
    {
        CancelInvoke();
        StopAllCoroutines();
    }
}
