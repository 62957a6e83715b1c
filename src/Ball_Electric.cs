/*
 * Clears a whole horizontal row: a 2D linecast through an electric ball collects every mesh object
 * on its line. All of them, except cards and Rounded-mode targets, explode with this ball's action
 * delay. The line is triggered by DoAction, by removal from the mesh, and by the start of falling.
 * Explode dims the screen and places a line effect at the ball's height.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Ball_Electric : Ball
{
    public GameObject lineDestroy_prefab;
    public int row;

    private void Awake()
    {
        circleCollider = GetComponent<CircleCollider2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        rigibody = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animation>();
    }

    public void DestroyLine()
    {
        List<MeshObject> b = new List<MeshObject>();

        RaycastHit2D[] lineHits;

        // Subtracting Vector3.left adds ten along x, so the segment runs from x + 10 to x - 10 at
        // the ball's height. The mask adds booster and exploded-ball layers to the base mask.
        lineHits = Physics2D.LinecastAll(transform.position - Vector3.left * 10,
                                transform.position - Vector3.right * 10,
                                layerMaskBCB | 1 << LayerMask.NameToLayer(Strings.Booster) | 1 << LayerMask.NameToLayer(Strings.ExplodedBall));

        foreach (var r in lineHits)
        {
            var go = r.collider.gameObject;
            MeshObject ball = go.GetComponent<MeshObject>();

            if (ball == null)
                continue;

            if (ball.mesh == null) //if has exploded
                continue;

            if (LevelData.mode == ModeGame.Rounded && ball.isTarget) //do not destroy target in rounded
                continue;

            // The electric ball itself is excluded. Color balls are put at the front of b.
            if (go != gameObject)
            {
                if (ball.isColorBall)
                {
                    b.Insert(0, ball);
                }
                else
                    b.Add(ball);
            }
        }

        // The delay is set before the base removal, which is called directly because the override
        // would run DestroyLine again.
        SetActionDelay(meshPersist.actionDelay);
        base.RemoveFromMeshPoint();

        if (b.Count >= 0)
        {
            DestroyBallsInArray(b);
        }
    }

    /// <summary>
    /// Destroy array of balls.
    /// </summary>
    /// <param name="b">Objects to destroy.</param>
    public void DestroyBallsInArray(List<MeshObject> b)
    {
        foreach (var ball in b)
        {
            if (ball.mesh == null)
                continue;

            if (ball is Card)
                continue;

            // Every object gets the same delay, so the whole row explodes at once rather than in
            // rings.
            ball.SetActionDelay(meshPersist.actionDelay);

            if (ball.isColorBall)
            {
                ball.showScore = true;
                ball.score = 10 + Indicator.Instance.level * 5;
            }

            ball.ExplodeDelayed(true);
        }
    }

    public override void DoAction()
    {
        DestroyLine();
    }

    public override void RemoveFromMeshPoint()
    {
        DestroyLine();
    }

    public override void RemoveFromMeshPointOnStartFalling()
    {
        DestroyLine();
    }

    public override void Explode()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.ballElectric);

        Creator.Instance.Shadow.gameObject.SetActive(true);
        var col = Color.black;
        col.a = .5f;
        // Any running shadow tweens are killed first, so a second electric ball restarts the dim.
        // The shadow reaches half-black in 0.25 s, then fades out from 0.75 s to 1 s and is
        // disabled.
        Creator.Instance.Shadow.DOKill();
        Creator.Instance.Shadow.DOColor(col, .25f);
        Creator.Instance.Shadow.DOColor(Color.clear, .25f).SetDelay(.75f).OnComplete(() => Creator.Instance.Shadow.gameObject.SetActive(false));

        GameObject obj = Instantiate(lineDestroy_prefab, Vector3.zero, Quaternion.identity);

        // In Rounded mode the line effect goes under Other instead of Meshes.
        if (LevelData.mode == ModeGame.Rounded)
            obj.transform.parent = Creator.Instance.Other.transform;
        else
            obj.transform.parent = Creator.Instance.Meshes.transform;

        // The effect is centred at x = 0, at the ball's height.
        obj.transform.position = new Vector3(0, transform.position.y, 0);

        base.Explode();
    }
}
