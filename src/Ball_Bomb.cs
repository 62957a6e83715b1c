/*
 * Turns a bomb ball into an area blast: a breadth-first walk over mesh points from the bomb's own
 * point gathers the objects within depth steps, gives each ring a later action delay, and passes
 * them to DestroyBallsInArray. The walk is started by DoAction or by the overridden
 * RemoveFromMeshPoint. It calls the base removal directly so the override does not start it again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Ball_Bomb : Ball
{
    public GameObject explosionPrefab;
    /// <summary>
    /// Blast radius in mesh steps. SetDepth derives it from the ball type, where bomb_1 gives 1.
    /// </summary>
    public int depth = 1;

    HashSet<MeshPoint> p = new HashSet<MeshPoint>();
    Queue<MeshPoint> queue1p = new Queue<MeshPoint>();

    void Start()
    {
        // Starting the idle clip at a random point between 0 and 2 seconds keeps bombs from
        // animating in unison.
        GetComponent<Animation>()[Strings.ball_bomb_idle].time = UnityEngine.Random.Range(0f, 2f);
        layerMaskBCB = 1 << LayerMask.NameToLayer(Strings.Ball) | 1 << LayerMask.NameToLayer(Strings.Card) | 1 << LayerMask.NameToLayer(Strings.Block);
    }

    private void Awake()
    {
        rigibody = GetComponent<Rigidbody2D>();
    }

    public void SetDepth(BallType bt)
    {
        // bomb_1 maps to 1 and the type after it maps to 2. The sprite array counts from zero,
        // hence depth - 1.
        depth = (int)bt - (int)BallType.bomb_1 + 1;
        spriteRenderer.sprite = Creator.Instance.bomb_sprites[depth - 1];
    }

    /// <summary>
    /// Destroy all mesh objects around mesh.
    /// </summary>
    public void DestroyAround()
    {
        if (mesh == null)
            return;

        b.Clear();
        p.Clear();

        b.Add(this);
        p.Add(mesh);

        queue1p.Clear();
        queue2.Clear();

        queue1p.Enqueue(mesh);
        queue2.Enqueue(0);

        while (queue1p.Any())
        {
            MeshPoint m = queue1p.Dequeue();
            int d = queue2.Dequeue();

            // Points leave the queue in order of distance, so the first point beyond depth ends
            // the whole walk. With depth 1, the bomb's point (0) and its neighbours (1) are
            // handled, and the first distance-2 point stops the walk.
            if (d > depth)
                break;

            // Neighbours are queued before the filters below, so the blast passes through empty
            // points and skipped objects.
            foreach (var r in m.nearbyMeshes)
            {
                if (p.Contains(r))
                    continue;

                p.Add(r);
                queue1p.Enqueue(r);
                queue2.Enqueue(d + 1);
            }

            MeshObject mo = m.meshObject;

            if (mo == null)
                continue;

            if (mo == this)
                continue;

            if (mo.mesh == null)
                continue;

            if (LevelData.mode == ModeGame.Rounded && mo.isTarget) //do not destroy target in rounded
                continue;

            if (mo.transform.position.y > Mover.Instance.meshMaxPosY + .5f)
                continue;

            // Farther rings wait longer. Distance 1 waits meshPersist.actionDelay plus one
            // actionDelayOffset, and distance 2 waits two offsets.
            mo.SetActionDelay(meshPersist.actionDelay + MeshPoint.actionDelayOffset * d);

            // Color balls are inserted at the front of b, so DestroyBallsInArray handles them
            // first.
            if (mo.isColorBall)
            {
                b.Insert(0, mo);
            }
            else
                b.Add(mo);
        }

        base.RemoveFromMeshPoint();

        if (b.Count >= 0)
        {
            var destroyedCount = DestroyBallsInArray(b);

            // The hit popup needs seven or more color balls destroyed.
            if (destroyedCount > 6)
                GamePlay.Instance.StartCoroutine(GamePlay.Instance.PopupHugeHit(transform.position, meshPersist));
        }
    }


    /// <summary>
    /// Destroy array of balls.
    /// </summary>
    /// <returns>Number of destroyed color balls</returns>
    /// <param name="b">Objects to destroy.</param>
    public int DestroyBallsInArray(List<MeshObject> b)
    {
        int destroyedBalls = 0;

        foreach (var ball in b)
        {
            if (ball.mesh == null)
                continue;

            // A chained object only loses its chain and is otherwise untouched.
            if (ball.hasChain)
            {
                ball.RemoveChain();
                continue;
            }

            if (ball is Block)
            {
                (ball as Block).Invoke(Strings.DoubleHit, ball.meshPersist.actionDelay);
                continue;
            }

            if (ball is Card)
                continue;

            ball.ExplodeDelayed(true);

            if (ball.isColorBall)
            {
                destroyedBalls++;
                ball.showScore = true;
                // Level 3 gives 10 + 3 * 5 = 25.
                ball.score = 10 + Indicator.Instance.level * 5;
            }
        }

        return destroyedBalls;
    }

    public override void DoAction()
    {
        DestroyAround();
    }

    public override void RemoveFromMeshPoint()
    {
        DestroyAround();
    }

    public override void Explode()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.ballBomb, .6f);

        GameObject obj = Instantiate(explosionPrefab, gameObject.transform.position, Quaternion.identity);
        obj.transform.parent = Creator.Instance.Balls.transform;

        base.Explode();
    }
}
