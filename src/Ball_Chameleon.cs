/*
 * Recolors the area around a chameleon ball to the color of the ball waiting in the catapult. A
 * breadth-first walk over mesh points, up to radius steps from the chameleon's point, collects the
 * objects there. AffectedArray then explodes the non-color objects among them and schedules a
 * color change on each color ball. DoAction and the overridden RemoveFromMeshPoint both start this
 * walk, which calls the base removal directly so the override is not re-entered. ReplaceSelf
 * builds a ball of the chosen color at the chameleon's own point, with a tinted burst.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EZ_Pooling;
using UnityEngine;
using DG.Tweening;

public class Ball_Chameleon : Ball
{
    public GameObject explosionPrefab;

    /// <summary>
    /// Walk reach in mesh steps. With 2, the neighbours and their neighbours are reached.
    /// </summary>
    int radius = 2;

    /// <summary>
    /// Color picked during the last recolor. ReplaceSelf also reads it, so it must be set first.
    /// </summary>
    BallType toChange = BallType.random;

    HashSet<MeshPoint> p = new HashSet<MeshPoint>();
    Queue<MeshPoint> queue1p = new Queue<MeshPoint>();

    private void Awake()
    {
        circleCollider = GetComponent<CircleCollider2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        rigibody = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animation>();
    }

    public void ChangeColorOfNearbyBalls()
    {
        // The point is read before the base removal, so the walk starts from where the chameleon
        // sat, whatever that removal does to mesh.
        MeshPoint startPoint = mesh;
        base.RemoveFromMeshPoint();

        if (startPoint == null)
        {
            return;
        }

        Ball CBall = Catapult.Instance.Ball;
        Ball SBall = Catapult.Instance.BallSecond;
        Ball BBall = Catapult.Instance.BallBooster;

        // The first catapult slot holding a color ball decides the color, checked in the order
        // current, second, booster. With none of them, a random color is used.
        if (CBall != null && CBall.colorBall != null)
        {
            toChange = CBall.colorBall.mainColor;
        }
        else if (SBall != null && SBall.colorBall != null)
        {
            toChange = SBall.colorBall.mainColor;
        }
        else if (BBall != null && BBall.colorBall != null)
        {
            toChange = BBall.colorBall.mainColor;
        }
        else
            toChange = ColorBallScript.GetRandomColor();

        SoundBase.PlayOneShot(SoundBase.Instance.ballChameleon);

        //DO ALGORITHM THAT FINDES NEARBY MESH POINTS

        b.Clear();
        p.Clear();

        p.Add(startPoint);//put start element in working container

        queue1p.Clear();
        queue2.Clear();
        queue1p.Enqueue(startPoint); //place first element in quee for check
        queue2.Enqueue(0); //place first element in row of quee for check

        while (queue1p.Any()) //If something is inside - check for elements
        {
            MeshPoint m = queue1p.Dequeue();
            int d = queue2.Dequeue();

            // The queue is ordered by distance, so the first point past radius ends the walk.
            if (d > radius)
                break;

            // Neighbours are queued before any filter, so the walk spreads through empty points
            // and skipped objects.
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

            // Unlike the bomb, no per-ring delay is set here. Every recolor below uses the
            // chameleon's single action delay.
            b.Add(mo);
        }

        AffectedArray(b);
    }

    public void AffectedArray(List<MeshObject> b)
    {
        for (int i = 0; i < b.Count; i++)
        {
            var ball = b[i];

            if (ball == null)
                continue;

            if (ball.mesh == null)
                continue;

            // Blocks, cards, spikes, roses and shooting balls are left unchanged.
            if (ball is Block)
                continue;

            if (ball is Card)
                continue;

            if (ball is Ball_Spike)
                continue;

            if (ball is Ball_Rose)
                continue;

            if (ball is Ball_Shooting)
                continue;

            // Objects that are not color balls cannot change color, so they are exploded instead.
            if (!ball.isColorBall)
            {
                ball.ExplodeDelayed(true);
                continue;
            }

            ColorBallScript colorBall = ball.GetComponent<ColorBallScript>();
            colorBall.colorToChange = toChange;
            // The color is stored first, because the delayed call runs after
            // meshPersist.actionDelay and reads colorToChange then.
            colorBall.Invoke("ReplaceRandomColorDelayed", meshPersist.actionDelay);

            // A cloud is removed at the same moment the recolor is scheduled.
            if (ball.hasCloud)
                ball.RemoveCloudChangeColor();
        }
    }

    public void ReplaceSelf()
    {
        // The chameleon's two child visuals are hidden so only the new ball shows.
        transform.GetChild(0).gameObject.SetActive(false);
        transform.GetChild(1).gameObject.SetActive(false);

        var ball = Creator.Instance.CreateBall(meshPersist.transform.position, toChange, false, meshPersist.row);
        var replacement = ball.GetComponent<Ball>();

        ball.GetComponent<Animation>().Play(Strings.ball_appier);
        ball.transform.parent = Creator.Instance.Balls.transform;
        ball.layer = LayerMask.NameToLayer(Strings.Ball);
        // The new ball is registered at the chameleon's point. Its rigidbody and particles are
        // destroyed so it sits in the mesh as a static ball, drawn above others at sorting order
        // 100.
        meshPersist.AddObject(replacement);
        Destroy(replacement.rigibody);
        Destroy(replacement.particles);
        replacement.potCollide = true;
        replacement.spriteRenderer.sortingOrder = 100;

        Color burstColor;

        // The burst uses the new ball's color. Any type not listed, such as random, gives white.
        switch (toChange)
        {
            case BallType.blue:
                burstColor = GameColors.colorBlue;
                break;
            case BallType.green:
                burstColor = GameColors.colorGreen;
                break;
            case BallType.red:
                burstColor = GameColors.colorRed;
                break;
            case BallType.violet:
                burstColor = GameColors.colorViolet;
                break;
            case BallType.yellow:
                burstColor = GameColors.colorYellow;
                break;
            default:
                burstColor = Color.white;
                break;
        }

        // The burst comes from the pool and is parented to the new ball at unit scale.
        var burst = EZ_PoolManager.Spawn(Creator.Instance.colorChangePrefab.transform, ball.transform.position, Quaternion.identity).gameObject;
        var burstMain = burst.GetComponent<ParticleSystem>().main;
        burstMain.startColor = burstColor;

        burst.transform.parent = ball.transform;
        burst.transform.localScale = Vector3.one;
    }

    public override void ExplodeAnimation()
    {
        // Both child visuals shrink and fade to nothing over a quarter second. InBack easing pulls
        // them slightly outward first.
        transform.GetChild(0).transform.DOScale(Vector3.zero, .25f).SetEase(Ease.InBack);
        transform.GetChild(1).transform.DOScale(Vector3.zero, .25f).SetEase(Ease.InBack);

        transform.GetChild(0).GetComponent<SpriteRenderer>().DOFade(0, .25f).SetEase(Ease.InBack);
        transform.GetChild(1).GetComponent<SpriteRenderer>().DOFade(0, .25f).SetEase(Ease.InBack);
    }

    public override void DoAction()
    {
        ChangeColorOfNearbyBalls();
    }

    public override void RemoveFromMeshPoint()
    {
        ChangeColorOfNearbyBalls();
    }

    public override void Explode()
    {
        GameObject obj = Instantiate(explosionPrefab, gameObject.transform.position, Quaternion.identity);
        // The explosion effect is a child of the chameleon, so it follows the chameleon's
        // transform.
        obj.transform.parent = gameObject.transform;

        base.Explode();
    }
}
