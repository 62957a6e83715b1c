/*
 * Implements a booster that recolours every ball of one colour into another colour. While aiming,
 * HighlightBall counts the playfield's balls by colour, picks the most numerous other colour as
 * the target and puts markers over each ball of the aimed-at colour. When the shot lands,
 * PullToMesh attaches the booster to the grid, recolours that group, spawns a tinted burst and
 * schedules its own explosion. The highlighted, toHighlightColor, allBalls and highlightedPrefabs
 * fields carry that choice from aiming to landing. If nothing was highlighted, the colour comes
 * from the first ball struck.
 */
using DG.Tweening;
using UnityEngine;

public class Booster_Magic : Booster
{
    public GameObject highlight_prefab;
    public GameObject explosion_prefab;

    /// <summary>
    /// The ball whose colour group gets recoloured. Null means no choice yet, which makes the next
    /// HighlightBall rebuild allBalls.
    /// </summary>
    ColorBallScript highlighted;
    /// <summary>
    /// Target colour. It keeps its previous value when no other colour has any counted balls, so it
    /// stays blue if it was never set.
    /// </summary>
    BallType toHighlightColor = BallType.blue;
    System.Collections.Generic.List<Booster_Magic_Highlight> highlightedPrefabs = new System.Collections.Generic.List<Booster_Magic_Highlight>();

    /// <summary>
    /// Counted balls per colour, filled by GetAllBalls. It stays empty until that method first
    /// runs.
    /// </summary>
    System.Collections.Generic.Dictionary<BallType, System.Collections.Generic.List<ColorBallScript>> allBalls = new System.Collections.Generic.Dictionary<BallType, System.Collections.Generic.List<ColorBallScript>>();
    
    /// <summary>
    /// Forwards to the enter handler so a lasting overlap is checked on each physics step. The
    /// newBall guard there makes the repeats do nothing once the booster has landed.
    /// </summary>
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

        // At the booster border, the booster is held there instead of exploding when the field is
        // on top, the mode is Lifes or Cards and play is ongoing. Every other case explodes.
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

            // When nothing was highlighted while aiming, the struck ball's colour becomes the
            // group. The target is the other colour with the most counted balls; on equal counts
            // the first colour met wins, because the test is strictly greater.
            if (highlighted == null)
            {
                highlighted = other.gameObject.GetComponent<ColorBallScript>();
                if (highlighted != null)
                {
                    int maxCount = 0;
                    foreach (var item in allBalls)
                    {
                        if (item.Value.Count > maxCount && item.Key != highlighted.mainColor)
                        {
                            maxCount = item.Value.Count;
                            toHighlightColor = item.Key;
                        }
                    }
                }

            }

            StopBall(mesh);
        }
    }

    public override void PullToMesh(MeshPoint meshToFind)
    {
        if (meshToFind != null)
        {
            if (highlighted == null)
            {
                // Only the first neighbour holding an object is used. highlighted is set even when
                // that object has no ColorBallScript, and the loop stops either way.
                foreach (var item in meshToFind.nearbyMeshes)
                {
                    if (item.meshObject != null)
                    {
                        ColorBallScript ball = item.meshObject.GetComponent<ColorBallScript>();
                        highlighted = ball;

                        if (ball == null)
                        {
                            break;
                        }
                        else
                        {
                            int maxCount = 0;
                            foreach (var balls in allBalls)
                            {
                                if (balls.Value.Count > maxCount && balls.Key != ball.mainColor)
                                {
                                    maxCount = balls.Value.Count;
                                    toHighlightColor = balls.Key;
                                }
                            }
                            break;
                        }

                    }
                }
            }

            SoundBase.PlayOneShot(SoundBase.Instance.boosterImpact);

            transform.parent = Creator.Instance.Balls.transform;
            MeshPoint.currentHit = meshToFind;
            meshToFind.AddObject(this);
            newBall = false;
            SetActionDelay(0f);
            MeshPoint meshBefore = mesh;//local ball
            // Velocity is read for the bounce, in the grid's local space, before the rigidbody is
            // destroyed.
            if (rigibody != null)
            {
                Bounce(Creator.Instance.Meshes.transform.InverseTransformDirection(rigibody.velocity));//bounce
            }
            Destroy(rigibody);

            // Recolouring, self-explosion and the neighbour check run only when mesh, read after
            // AddObject, is set. EndOfMove below runs in every case.
            if (meshBefore != null)
            {
                SetHighlightedBallsToNewColor();
                ExplodeDelayed(true);
                CheckNearestBalls(meshBefore);// remove local balls
            }
        }
        GamePlay.Instance.EndOfMove();
    }

    /// <summary>
    /// Only balls at or below meshMaxPosY + 0.5 are counted. For example, with meshMaxPosY 4 a ball
    /// at y 4.6 is skipped and one at 4.5 is kept. Each counted ball goes to the list for its
    /// mainColor.
    /// </summary>
    void GetAllBalls()
    {
        allBalls = new System.Collections.Generic.Dictionary<BallType, System.Collections.Generic.List<ColorBallScript>>();
        ColorBallScript[] arr = Creator.Instance.Balls.GetComponentsInChildren<ColorBallScript>();
        allBalls.Add(BallType.blue, new System.Collections.Generic.List<ColorBallScript>());
        allBalls.Add(BallType.red, new System.Collections.Generic.List<ColorBallScript>());
        allBalls.Add(BallType.green, new System.Collections.Generic.List<ColorBallScript>());
        allBalls.Add(BallType.violet, new System.Collections.Generic.List<ColorBallScript>());
        allBalls.Add(BallType.yellow, new System.Collections.Generic.List<ColorBallScript>());
        foreach (var item in arr)
        {
            if (item.transform.position.y > Mover.Instance.meshMaxPosY + 0.5f)
            {
                continue;
            }
            allBalls[item.mainColor].Add(item);
        }
    }

    /// <summary>
    /// Takes the ball under aim, or null to clear the choice. Aiming again at the same colour on a
    /// cloud-free ball returns early and keeps the markers; any other change hides the old markers
    /// first. A clouded ball or null leaves highlighted null.
    /// </summary>
    public void HighlightBall(ColorBallScript ball)
    {
        bool mesh_has_cloud = false;

        if (ball != null && ball.GetComponent<Ball>() != null)
        {
            mesh_has_cloud = ball.GetComponent<Ball>().hasCloud;
        }

        // The counts are taken only when nothing is highlighted, so switching between colours
        // while aiming reuses the first snapshot.
        if (highlighted == null)
        {
            GetAllBalls();
        }
        else
        {
            if (ball != null && highlighted.mainColor == ball.mainColor && !mesh_has_cloud)
            {
                return;
            }
            
            foreach (var item in highlightedPrefabs)
            {
                item.Hide();
            }

            highlightedPrefabs.Clear();
        }

        if (mesh_has_cloud || ball == null)
        {
            highlighted = null;
            return;
        }



        highlighted = ball;

        int maxCount = 0;
        foreach (var item in allBalls)
        {
            if (item.Value.Count > maxCount && item.Key != highlighted.mainColor)
            {
                maxCount = item.Value.Count;
                toHighlightColor = item.Key;
            }
        }



        // Adds one marker per counted ball of the aimed colour. Each marker is parented to its
        // ball so it follows it, shows the target colour, and hides its glow on clouded balls.
        foreach (var item in allBalls[highlighted.mainColor])
        {
            GameObject highlight = Instantiate(highlight_prefab, item.transform.position, Quaternion.identity);
            highlight.transform.parent = item.transform;
            highlight.transform.localScale = Vector3.one;

            bool item_has_cloud = item.GetComponent<Ball>().hasCloud;
            Booster_Magic_Highlight marker = highlight.GetComponent<Booster_Magic_Highlight>();

            marker.SetColor(toHighlightColor, item_has_cloud);

            highlightedPrefabs.Add(marker);
        }

    }

    /// <summary>
    /// Recolours only the counted balls, so balls above the count line stay unchanged. It then
    /// removes the markers and spawns a burst at the booster's origin, tinted with the target
    /// colour, or white for any other BallType.
    /// </summary>
    void SetHighlightedBallsToNewColor()
    {
        if (highlighted != null)
        {
            foreach (var item in allBalls[highlighted.mainColor])
            {
                item.ReplaceRandomColor(toHighlightColor);
            }
            foreach (var item in highlightedPrefabs)
            {
                item.Hide();
            }

            highlightedPrefabs.Clear();

            GameObject explosion = GameObject.Instantiate(explosion_prefab, Vector3.zero, Quaternion.identity);
            explosion.transform.SetParent(transform, false);

            var explodeMain = explosion.GetComponent<ParticleSystem>().main;
            switch(toHighlightColor)
            {
                case BallType.blue:
                    explodeMain.startColor = GameColors.colorBlue;
                    break;
                case BallType.green:
                    explodeMain.startColor = GameColors.colorGreen;
                    break;
                case BallType.red:
                    explodeMain.startColor = GameColors.colorRed;
                    break;
                case BallType.violet:
                    explodeMain.startColor = GameColors.colorViolet;
                    break;
                case BallType.yellow:
                    explodeMain.startColor = GameColors.colorYellow;
                    break;
                default:
                    explodeMain.startColor = Color.white;
                    break;
            }
        }
    }

    /// <summary>
    /// Removes the markers only; highlighted and the counts are kept.
    /// </summary>
    public void DestroyByTeleport()
    {
        foreach (var item in highlightedPrefabs)
        {
            item.Hide();
        }

        highlightedPrefabs.Clear();
    }

    public override void StartFall()
    {
    }

    /// <summary>
    /// Removing the collider and rigidbody stops further triggers and physics. The object is
    /// destroyed 2 seconds later, which leaves time for the explode animation.
    /// </summary>
    public override void Explode()
    {
        GetComponent<Animation>().Play(Strings.explode);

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
