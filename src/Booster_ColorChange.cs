/*
 * A booster that recolours the balls around the cell where it stops. When it hits the booster
 * border it parks on the top row or explodes, under the same rules as the other boosters. On
 * stopping, PullToMesh places it and calls ChangeColorOfNearbyBalls. That method takes the target
 * colour from the catapult's loaded balls, in a fixed order, or picks a random one.
 * ChangeColorCoroutine then walks out to radius rings from the cell and recolours the eligible
 * balls with a tinted particle burst. Finally the booster explodes if a Ball_Spike is next to it,
 * or otherwise replaces itself with a plain ball of that colour.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using EZ_Pooling;
using System.Linq;
using Spine.Unity;
using UnityEngine;

public class Booster_ColorChange : Booster
{
    public GameObject colorChangePrefab;
    /// <summary>
    /// This is the particle tint for the chosen colour, set in ChangeColorCoroutine and also used
    /// by ReplaceSelf.
    /// </summary>
    Color col;
    public int radius = 2;
    /// <summary>
    /// This stays BallType.random until ChangeColorOfNearbyBalls picks a colour.
    /// </summary>
    private BallType toChange = BallType.random;

    /// <summary>
    /// These are the tints for blue, green, red, violet and yellow, in that order, as chosen by the
    /// switch in ChangeColorCoroutine.
    /// </summary>
    readonly Color color1 = new Color(113 / 255f, 222 / 255f, 254 / 255f);
    readonly Color color2 = new Color(220 / 255f, 237 / 255f, 1 / 255f);
    readonly Color color3 = new Color(255 / 255f, 176 / 255f, 137 / 255f);
    readonly Color color4 = new Color(227 / 255f, 176 / 255f, 251 / 255f);
    readonly Color color5 = new Color(255 / 255f, 231 / 255f, 114 / 255f);

    /// <summary>
    /// The visited cells and the pending cells of the ring walk, reused on each call. queue2 holds
    /// the matching ring numbers.
    /// </summary>
    readonly HashSet<MeshPoint> p = new HashSet<MeshPoint>();
    readonly Queue<MeshPoint> queue1p = new Queue<MeshPoint>();

    #region Collisions

    public override void OnTriggerStay2D(Collider2D other)
    {
        OnTriggerEnter2D(other);
    }

    public override void OnTriggerEnter2D(Collider2D other)
    {
        // PullToMesh clears newBall, so the booster reacts only while it is in flight.
        if (!newBall) return;

        if (other.gameObject.name == Strings.BoosterBorder)
        {
            // if it's at the top then bounce
            if (Mover.Instance.IsOnTop())
            {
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
        {
            MeshObject hittedObj = other.gameObject.GetComponent<MeshObject>();
            StopBall(hittedObj);
        }
    }

    #endregion

    #region Main methods

    /// <summary>
    /// When no cell was found, only the move is ended, and StopBoosterOnTopBorder then explodes the
    /// booster.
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
                ChangeColorOfNearbyBalls();
            }
        }

        GamePlay.Instance.EndOfMove();
    }

    /// <summary>
    /// The colour comes from the first of these that has a colour ball: the main catapult ball,
    /// then the second one, then the booster slot. If none of them has one, a random colour is
    /// used.
    /// </summary>
    public void ChangeColorOfNearbyBalls()
    {
        Ball ball1 = Catapult.Instance.Ball;
        if(ball1 != null && ball1.colorBall != null)
            toChange = ball1.colorBall.mainColor;
        else
        {
            Ball ball2 = Catapult.Instance.BallSecond;
            if (ball2 != null && ball2.colorBall != null)
                toChange = ball2.colorBall.mainColor;
            else 
            {
                Ball ball3 = Catapult.Instance.BallBooster;
                if (ball3 != null && ball3.colorBall != null)
                    toChange = ball3.colorBall.mainColor;
                else
                    toChange = ColorBallScript.GetRandomColor();
            }
        }
        SoundBase.PlayOneShot(SoundBase.Instance.ballChameleon);
        ChangeColorCoroutine();
    }

    public void ChangeColorCoroutine()
    {
        // The Unity null check catches a booster that has already been destroyed or has left its
        // cell.
        if (this == null || this.gameObject == null || mesh == null)
        {
            return;
        }

        // Any type without a case, including random, maps to white, and the early return that
        // follows skips all recolouring. The booster then stays in its cell, without exploding or
        // being replaced.
        switch (toChange)
        {
            case BallType.blue:
                col = color1;
                break;
            case BallType.green:
                col = color2;
                break;
            case BallType.red:
                col = color3;
                break;
            case BallType.violet:
                col = color4;
                break;
            case BallType.yellow:
                col = color5;
                break;
            default: col = Color.white;
                break;
        }
        if (col == Color.white) {
            return;
        }
        b.Clear ();
        p.Clear ();
        // The booster is added so that the list starts with it, but AffectedArray skips it.
        b.Add (this);
        p.Add (mesh);
        queue1p.Clear();
        queue2.Clear();
        queue1p.Enqueue (mesh);
        queue2.Enqueue (0);
        while (queue1p.Any()) {
            MeshPoint mp = queue1p.Dequeue ();
            int c = queue2.Dequeue ();
            // With radius 2, the cells in rings 0, 1 and 2 are collected. The first cell of ring 3
            // ends the loop, because rings come out of the queue in rising order.
            if (c > radius) {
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
            // Objects more than 0.5 above meshMaxPosY are left unchanged.
            if (mo.transform.position.y > Mover.Instance.meshMaxPosY + 0.5f) {
                continue;
            }
            b.Add (mo);
        }
        AffectedArray(b);
        // A Ball_Spike in any neighbouring cell makes the booster explode instead of leaving a
        // ball in its place.
        bool shouldBeExploded = false;
        if (mesh != null)
        {
            foreach (var nearPoint in mesh.nearbyMeshes)
            {
                if (nearPoint.meshObject != null)
                {
                    if (nearPoint.meshObject is Ball_Spike)
                    {
                        shouldBeExploded = true;
                        break;
                    }
                }
            }
        }
        else
        {
            shouldBeExploded = true;
        }
        if (shouldBeExploded)
        {
            Explode();
        }
        else
        {
            ReplaceSelf();
        }
    }

    /// <summary>
    /// Blocks, cards, spikes, roses and shooting balls are skipped. Objects without a
    /// ColorBallScript are exploded instead of recoloured.
    /// </summary>
    public void AffectedArray(List<MeshObject> b)
    {
        foreach (var hitColor in b)
        {
            if (hitColor.mesh == null ||  hitColor == this) 
                continue;
            if (hitColor is Block) 
                continue;
            if (hitColor is Card) 
                continue;
            if (hitColor is Ball_Spike) 
                continue;
            if (hitColor is Ball_Rose) 
                continue;
            if (hitColor is Ball_Shooting) 
                continue;
            
            ColorBallScript toReplace = hitColor.GetComponent<ColorBallScript>();
            if (toReplace == null)
            {
                hitColor.ExplodeDelayed(true);
                continue;
            }
            // Any cloud is removed before the colour change.
            if (hitColor.hasCloud)
            {
                hitColor.RemoveCloudChangeColor();
            }
            toReplace.ReplaceRandomColor(toChange);
            // The burst is pooled, tinted with col and parented to the ball so that it follows it.
            GameObject boom = EZ_PoolManager.Spawn(colorChangePrefab.transform, toReplace.gameObject.transform.position, Quaternion.identity).gameObject;
            var main = boom.GetComponent<ParticleSystem>().main;
            main.startColor = col;
            boom.transform.parent = toReplace.gameObject.transform;
            boom.transform.localScale = Vector3.one;
        }
    }

    public void ReplaceSelf()
    {
        // The cell is kept in a local variable before the booster is removed from it, so the new
        // ball can still be placed there.
        MeshPoint mp = mesh;
        RemoveFromMeshPoint();
        Explode();
        if (mp != null)
        {
            // The new ball takes the booster's cell and row in the target colour.
            GameObject go = Creator.Instance.CreateBall(mp.transform.position, toChange, false, mp.row);
            Ball ballScript = go.GetComponent<Ball>();
            go.GetComponent<Animation>().Play(Strings.ball_appier);
            go.transform.parent = Creator.Instance.Balls.transform;
            go.layer = LayerMask.NameToLayer(Strings.Ball);
            mp.AddObject(ballScript);
            // Its rigidbody and particles are removed, so the ball sits fixed in the grid like the
            // balls already there.
            Destroy(ballScript.rigibody);
            Destroy(ballScript.particles);
            ballScript.potCollide = true;
            ballScript.spriteRenderer.sortingOrder = 100;
            GameObject boom = EZ_PoolManager.Spawn(colorChangePrefab.transform, go.transform.position, Quaternion.identity).gameObject;
            var main = boom.GetComponent<ParticleSystem>().main;
            main.startColor = col;
            boom.transform.parent = go.transform;
            boom.transform.localScale = Vector3.one;
            
        }
    }

    /// <summary>
    /// The booster keeps its place when loose objects start falling.
    /// </summary>
    public override void StartFall()
    {
        //do nothing
    }

    public override void Explode()
    {
        // Once the child has been destroyed, childCount is zero and further calls return.
        if (transform.childCount == 0) return;
        if (Indicator.Instance.lockIndicator)
        {
            Indicator.Instance.lockIndicator = false;
            Indicator.Instance.HideIndicator();
        }
        GetComponent<Animation>().Play(Strings.explode); // which transition to play        
        if (mesh != null)
        {
            mesh.RemoveObject();
        }
        transform.DOKill();
        iTween.Stop (gameObject);
        Destroy (circleCollider);
        Destroy (rigibody);
        Destroy (transform.GetChild(0).gameObject);
        // This booster is removed after 2 seconds, longer than the bomb's 1 second.
        Destroy (gameObject, 2f);
    }

    #endregion
}
