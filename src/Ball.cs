/*
 * Drives one bubble from launch to removal. LaunchFromCatapult fires it, and while newBall is set,
 * trigger and collision callbacks use a short circle cast to decide when it touches the grid.
 * StopBall or StopBallOnTopBorder then picks a free MeshPoint, and PullToMesh attaches the ball
 * there and calls CheckNearestBalls. That method lets neighbouring special balls, blocks, clouds
 * and freezes react, and it flood-fills same-coloured balls through CheckNearestColor. Matched
 * balls go through ExplodeDelayed to Explode and ExplodeAnimation, while detached or winning balls
 * go through StartFall to become free physics bodies.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using EZ_Pooling;
using Spine.Unity;
using UnityEngine;
using Random = UnityEngine.Random;


/// <summary>
/// Main script for Ball. Contains all methods for ball logic.
/// </summary>
public class Ball : MeshObject
{
    /// <summary>
    /// Tag that marks the central ball; Start keeps any ball with this tag unrotated.
    /// </summary>
    static string centerBall_tag = "centerball";
    /// <summary>
    /// Layer index given to the ball once it is attached to a grid slot in PullToMesh or
    /// TeleportToMesh.
    /// </summary>
    private int layerBall;
    /// <summary>
    /// While true, the ball is in flight and the trigger and top-border handlers may stop it.
    /// PullToMesh and the win path clear it, so a ball is never attached twice.
    /// </summary>
    public bool newBall;
    /// <summary>
    /// Cleared right after a catapult launch and during attachment, then set again after a short
    /// delay or once attachment is done.
    /// </summary>
    public bool potCollide;
    public ColorBallScript colorBall;
    public CircleCollider2D circleCollider;
    public SpriteRenderer spriteRenderer;
    public Rigidbody2D rigibody;
    public ParticleSystem particles;
    public Animation anim;
    /// <summary>
    /// Buffer of ten hits, reused by ShouldStopBall so each cast does not allocate; any hits beyond
    /// ten are dropped.
    /// </summary>
    public RaycastHit2D[] hits;
    /// <summary>
    /// Single-bit mask for the side border layer, combined with layerMaskBCB in the stop cast.
    /// </summary>
    public int layerMaskSB;
    /// <summary>
    /// Magnitude of the force vector applied in LaunchFromCatapult.
    /// </summary>
    private const float launchSpeed = 1250;
    /// <summary>
    /// Reused by CheckNearestColor to collect matched balls that carry a cloud; the list is cleared
    /// at the start of each check.
    /// </summary>
    private readonly List<MeshObject> ballsWithClouds = new List<MeshObject>(25);
    /// <summary>
    /// Work queue for the breadth-first colour search, kept as a field so each check avoids a new
    /// allocation.
    /// </summary>
    private readonly Queue<MeshObject> queue = new Queue<MeshObject>(15);

    private void Start()
    {
        // Layer indices are looked up here rather than in field initializers because NameToLayer
        // is a Unity API call.
        layerBall = LayerMask.NameToLayer(Strings.Ball);
        layerMaskSB = 1 << LayerMask.NameToLayer(Strings.SideBorder);
        layerMaskBCB = (1 << LayerMask.NameToLayer(Strings.Ball)) | (1 << LayerMask.NameToLayer(Strings.Card)) | (1 << LayerMask.NameToLayer(Strings.Block));
        hits = new RaycastHit2D[10];
        // Special ball types and the center-tagged ball get lockPos 0, so they sit upright. Every
        // other ball keeps the random tilt of -45 to 45 degrees that Awake chose, because Awake
        // runs before Start.
        lastBall = false;
        if (this is Ball_Bomb)
        {
            lockPos = 0;
        }
        if (this is Ball_Electric)
        {
            lockPos = 0;
        }
        if (this is Ball_Firework)
        {
            lockPos = 0;
        }
        if (this is Ball_Freeze)
        {
            lockPos = 0;
        }
        if (this is Ball_Plus_3)
        {
            lockPos = 0;
        }
        if (tag.Equals(centerBall_tag))
        {
            lockPos = 0;
        }
        if (this is Ball_Chameleon)
        {
            lockPos = 0;
        }
        // Applies the tilt once. In Rounded mode, CustomUpdate then holds this rotation on every
        // update.
        transform.Rotate(0, 0, lockPos);
    }

    /// <summary>
    /// Runs only in Rounded mode, through the GamePlay.UpdateState event. It resets the world
    /// rotation to the fixed tilt, so the ball does not turn with its parent when the level
    /// rotates.
    /// </summary>
    private void CustomUpdate()
    {
        Quaternion target = Quaternion.Euler(0, 0, lockPos);
        if (transform.rotation != target)
        {
            transform.rotation = target;
        }
    }

    private void OnEnable()
    {
        // Subscribe and unsubscribe test the same mode check. If LevelData.mode changed while the
        // ball was enabled, the handler would not be removed in OnDisable.
        if (LevelData.mode == ModeGame.Rounded)
        {
            GamePlay.Instance.UpdateState += CustomUpdate;
        }
    }

    private void OnDisable()
    {
        if (LevelData.mode == ModeGame.Rounded)
        {
            GamePlay.Instance.UpdateState -= CustomUpdate;
        }
        // Stops any iTween motion still running on this object, so a pooled or disabled ball is
        // not moved afterwards.
        iTween.Stop(gameObject);
    }

    /// <summary>
    /// Method which defines whether ball is colorBall or not
    /// </summary>
    private new void Awake()
    {
        // A ball counts as a colour ball only if its ColorBallScript reference is assigned.
        // CheckNearestColor and ExplodeAnimation branch on this.
        if (colorBall != null)
        {
            isColorBall = true;
        }
        rigibody = GetComponent<Rigidbody2D>();
        // Random tilt for ordinary balls; Start may reset it to 0 for special types.
        lockPos = Random.Range(-45f, 45f);
    }

    /// <summary>
    /// Method that defines launching balls with win animation
    /// </summary>
    public void LaunchBallAfterWin()
    {
        transform.parent = Creator.Instance.NewBalls.transform;
        transform.localScale = Vector3.one;
        // Clearing newBall keeps this celebratory ball from snapping into the grid when it hits a
        // trigger or the top border.
        newBall = false;
        potCollide = true;
        // StartFall adds a Rigidbody2D if one is missing, so the velocity set next has a body to
        // act on.
        StartFall();
        // Throws the ball upward with a random spread, for example (3.2, 15) sends it up and to
        // the right.
        rigibody.velocity = new Vector2(Random.Range(-6f, 6f), Random.Range(12f, 18f));
    }

    /// <summary>
    /// Method that defines launching ball from catapult
    /// </summary>
    public void LaunchFromCatapult()
    {
        transform.parent = Creator.Instance.NewBalls.transform;
        transform.localScale = Vector3.one;
        // Each shot clears the static freezeDontDestroy flag on Ball_Freeze.
        Ball_Freeze.freezeDontDestroy = false;
        circleCollider.enabled = true;
        Vector2 start = Catapult.Instance.anchor.transform.position;
        // Aims from the catapult anchor toward the third aiming waypoint. The normalized direction
        // is scaled so the push has magnitude 1250 whatever the distance.
        Vector2 dir = (DrawLine.Instance.waypoints[2] - start).normalized * launchSpeed;
        // Clears any earlier motion, so the added force alone sets the flight.
        rigibody.velocity = Vector2.zero;
        rigibody.AddForce(dir);
        // Trail particles are tinted to match the ball colour. Balls without a colour script keep
        // their particles untinted, and an unlisted colour gets white.
        if (particles != null && colorBall != null)
        {
            ParticleSystem.MainModule particleMain = particles.main;
            switch (colorBall.mainColor)
            {
                case BallType.blue:
                    particleMain.startColor = GameColors.colorBlue;
                    break;
                case BallType.green:
                    particleMain.startColor = GameColors.colorGreen;
                    break;
                case BallType.red:
                    particleMain.startColor = GameColors.colorRed;
                    break;
                case BallType.violet:
                    particleMain.startColor = GameColors.colorViolet;
                    break;
                case BallType.yellow:
                    particleMain.startColor = GameColors.colorYellow;
                    break;
                default:
                    particleMain.startColor = Color.white;
                    break;
            }
            ParticleSystem.EmissionModule emission = particles.emission;
            emission.enabled = true;
        }
        // potCollide stays off for 0.05 seconds after the shot. SetPotCollideActive then turns it
        // back on.
        potCollide = false;
        Invoke(nameof(SetPotCollideActive), 0.05f);
    }

    private void SetPotCollideActive()
    {
        potCollide = true;
        // Also shifts the ball one unit along negative local z once the short launch window has
        // passed.
        transform.localPosition += Vector3.back;
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        // Only a ball still in flight reacts to the top border, found by the object's name.
        if (coll.collider.gameObject.name == Strings.TopBorder && newBall) //we enter objective
        {
            // In Classic and Cards modes during normal play, the ball snaps to the nearest free
            // slot in the first row.
            if (LevelData.mode == ModeGame.Classic || LevelData.mode == ModeGame.Cards)
            {
                if (GamePlay.Instance.GameStatus == GameStatus.Playing ||
                    GamePlay.Instance.GameStatus == GameStatus.WaitForTarget)
                {
                    StopBallOnTopBorder();
                }
            }
            // After a win, the ball is detached instead. Its body is destroyed and the method
            // named by Strings.StartFall runs 0.1 seconds later, after the Destroy has taken
            // effect.
            if (GamePlay.Instance.GameStatus == GameStatus.PreWin ||
                GamePlay.Instance.GameStatus == GameStatus.Win)
            {
                newBall = false;
                Destroy(rigibody);
                if (particles != null)
                {
                    particles.Stop();
                    Destroy(particles, 0.5f);
                }
                Invoke(Strings.StartFall, 0.1f);
            }
        }
    }

    /// <summary>
    /// see OnTriggerEnter2D
    /// </summary>
    /// <param name="other"></param>
    public virtual void OnTriggerStay2D(Collider2D other)
    {
        // Repeats the stop test on every physics step while overlapping. A ball whose first test
        // failed can still stop once the cast finds a neighbour.
        OnTriggerEnter2D(other);
    }

    /// <summary>
    /// Method that defines whether ball should stop on trigger enter
    /// </summary>
    public virtual void OnTriggerEnter2D(Collider2D other)
    {
        if (!newBall) return;
        // The test position is the other collider's position, not this ball's, and it only decides
        // whether side-border hits count.
        if (ShouldStopBall(other.gameObject.transform.position))
        {
            // If the other object has no MeshObject, StopBall receives null and only its
            // Rounded-mode rotation step runs.
            MeshObject mesh = other.gameObject.GetComponent<MeshObject>();
            StopBall(mesh);
        }
    }

    /// <summary>
    /// Casts a circle of radius 0.05 up to 0.5 units along the current velocity and counts
    /// qualifying hits other than this ball. It returns true when at least one was counted.
    /// </summary>
    public bool ShouldStopBall(Vector3 position)
    {
        int hitCounter = 0;
        Vector3 currentPosition = transform.position;
        if (hits != null)
        {
            // Stale hits from the previous call are cleared, because the loop below reads the
            // whole array rather than only the count the cast returns.
            System.Array.Clear(hits, 0, hits.Length);
        }
        Physics2D.CircleCastNonAlloc(currentPosition, 0.05f, rigibody.velocity, hits, 0.5f, layerMaskBCB | layerMaskSB);
        if (hits == null)
        {
            return false;
        }
        foreach (RaycastHit2D hit in hits)
        {
            if (hit.collider == null)
            {
                continue;
            }
            int objectLayer = hit.collider.gameObject.layer;
            // Hitting a teleport hands the ball to that teleport through StopBall and reports
            // false, so the caller does not stop it again.
            if (hit.collider.gameObject.CompareTag(Strings.teleport))
            {
                Ball_Teleport teleport = hit.collider.gameObject.GetComponent<Ball_Teleport>();
                StopBall(teleport);
                return false;
            }
            // Any other ball, card or block in the path counts as a hit.
            if ((hit.collider.gameObject != gameObject) && ((1 << objectLayer) & layerMaskBCB) != 0)
            {
                hitCounter += 1;
            }
            // A side border counts only when the tested position lies beyond x = ±4.5, for example
            // 4.8. The hit must also be at exactly this ball's height and not overlapping at the
            // start, so fraction must be above 0.
            if ((hit.collider.gameObject != gameObject) && ((1 << objectLayer) & layerMaskSB) != 0 && Mathf.Abs(position.x) > 4.5f)
            {
                if (Mathf.Abs(hit.point.y - currentPosition.y) <= 0 && hit.fraction > 0)
                {
                    hitCounter += 1;
                }
            }
        }
        if (hitCounter == 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Method which defines whether ball was added and which ball should be nearest. Method starts this.PullToMesh
    /// </summary>
    /// <param name="otherBall">if this arg = null -> function for top of mesh Objects</param>
    public void StopBall(MeshObject otherBall = null)
    {
        // A teleport neighbour takes over completely: a magic booster is destroyed, the teleport
        // receives the ball, and the move is ended here.
        if ((otherBall != null) && otherBall is Ball_Teleport)
        {
            if (this is Booster_Magic)
            {
                (this as Booster_Magic).DestroyByTeleport();
            }
            (otherBall as Ball_Teleport).Teleport(this);
            GamePlay.Instance.EndOfMove();
            return;
        }
        if (LevelData.mode == ModeGame.Rounded)
        {
            // In Rounded mode, every stop, including one with no neighbour, asks the locked level
            // to rotate in response to this ball.
            LockLevelRounded.Instance.Rotate(this);
        }
        if (otherBall != null)
        {
            // Turning the collider into a trigger stops it from pushing grid balls physically once
            // it is being attached.
            circleCollider.isTrigger = true;
            enabled = true;
            //1 попытка. Определяем ближайший меш к другу, если он ему ЕСТЬ, то устанавливаем для шарика
            MeshPoint meshToFind = FindMesh(otherBall);
            if(meshToFind == null)
            {
                // Fallback: among the neighbour's adjacent slots, the one whose centre is nearest
                // this ball is chosen. If that slot is occupied, the search is repeated from its
                // occupant; otherwise the empty slot is used.
                MeshPoint potentialMeshes = null;
                float dist = float.MaxValue;
                // A neighbour that is not itself on the grid cannot supply slots, so the ball is
                // left unattached.
                if (otherBall.mesh == null) return;
                Vector3 currentPosition = transform.position;
                foreach (MeshPoint m in otherBall.mesh.nearbyMeshes)
                {
                    float distMesh = Vector2.Distance(m.transform.position, currentPosition);
                    if (distMesh < dist)
                    {
                        dist = distMesh;
                        potentialMeshes = m;
                    }
                }
                if (potentialMeshes.meshObject != null)
                {
                    meshToFind = FindMesh(potentialMeshes.meshObject);
                }
                else
                {
                    meshToFind = potentialMeshes;
                }
            }
            // PullToMesh does nothing when no slot was found.
            PullToMesh(meshToFind);
        }
    }

    /// <summary>
    /// Method which defines whether ball was added on the top and which ball should be nearest. Method starts this.PullToMesh
    /// </summary>
    private void StopBallOnTopBorder()
    {
        // Only empty first-row slots are considered, and the nearest to the ball wins. If the row
        // is full, meshToFind stays null and PullToMesh ignores it.
        MeshPoint meshToFind = null;
        float dist = float.MaxValue;
        Vector3 currentPosition = transform.position;
        foreach (MeshPoint m in Creator.Instance.GetFirstRow())
        {
            if (m.meshObject == null)
            {
                float distMesh = Vector2.Distance(m.transform.position, currentPosition);
                if (distMesh < dist)
                {
                    dist = distMesh;
                    meshToFind = m;
                }
            }
        }
        circleCollider.isTrigger = true;
        enabled = true;
        PullToMesh(meshToFind);
    }

    /// <summary>
    /// Mathod which defines parameters for pulled object: parent transform, layer mask, newBall option etc... and delegates needed method - CheckNearestBalls method. 
    /// Also override this method in Child classes to check other conditions.
    /// </summary>
    /// <param name="meshToFind"></param>
    public virtual void PullToMesh(MeshPoint meshToFind)
    {
        // Attaches the ball to the chosen slot and starts match resolution. Subclasses override
        // this to add their own conditions.
        if (meshToFind != null)
        {
            if (!(this is Booster))
            {
                // Every non-booster shot uses one unit of the move limit.
                GamePlay.Instance.LimitAmount--;
            }
            transform.parent = Creator.Instance.Balls.transform;
            gameObject.layer = layerBall;
            newBall = false;
            potCollide = false;
            // Records the slot that was just filled in MeshPoint's static currentHit.
            MeshPoint.currentHit = meshToFind;
            meshToFind.AddObject(this);
            // A delay of 0 makes this ball the origin of the staggered pops set by
            // CheckNearestColor.
            SetActionDelay(0); //Set mesh delay to base
            if (rigibody != null)
            {
                // The impact velocity is converted into the Meshes local space before Bounce uses
                // it, so the direction still lines up with the grid when the grid is rotated. The
                // body is then destroyed, so the ball stops moving under physics.
                Bounce(Creator.Instance.Meshes.transform.InverseTransformDirection(rigibody.velocity)); //Храним в меше локальную скорость
                Destroy(rigibody);
            }
            if (particles != null)
            {
                particles.Stop();
                Destroy(particles, 0.5f);
            }
            // mesh is this ball's slot, so neighbour reactions and colour matching run only if the
            // ball now occupies one.
            if (mesh != null)
                CheckNearestBalls(mesh, true);
            potCollide = true;
            // The higher sorting order is applied a quarter second later, by name through Invoke.
            Invoke("ChangeSpriteOrder", 0.25f);
            // Reported after matching has been started, so the end of the move follows the
            // reactions this shot triggered.
            GamePlay.Instance.EndOfMove();
        }
    }

    /// <summary>
    /// Places the ball straight into a slot without a match check or an end-of-move call, with the
    /// same move-limit charge as PullToMesh.
    /// </summary>
    public void TeleportToMesh(MeshPoint meshToFind)
    {
        if (meshToFind != null)
        {
            if (!(this is Booster))
            {
                GamePlay.Instance.LimitAmount--;
            }
            anim.Play(Strings.ball_appier);
            // Jumps to the slot centre instead of flying there, and plays the appear animation.
            transform.position = meshToFind.transform.position;
            transform.parent = Creator.Instance.Balls.transform;
            meshToFind.AddObject(this);
            circleCollider.isTrigger = true;
            circleCollider.enabled = true;
            enabled = true;
            gameObject.layer = layerBall;
            ChangeSpriteOrder();
            Destroy(rigibody);
            if (particles != null)
            {
                particles.Stop();
                Destroy(particles, 0.5f);
            }
        }
    }

    public void ChangeSpriteOrder()
    {
        if (spriteRenderer != null)
        {
            // Fixed sorting order for attached balls.
            spriteRenderer.sortingOrder = 100;
        }
    }

    /// <summary>
    /// Finds the connected group of this ball's colour and pops it when it has three or more balls.
    /// It also updates the combo count.
    /// </summary>
    public virtual void CheckNearestColor(bool comboCountInclude)
    {
        if (mesh == null)
        {
            return;
        }
        // A frozen ball neither starts nor joins a match.
        if (hasFreeze)
        {
            return;
        }
        b.Clear();
        b.Add(this);
        // checkedList marks visited balls during the search. The flags are reset for every
        // collected ball after the search, so later searches start clean.
        checkedList = true;
        ballsWithClouds.Clear();

        //basic queue alghoritm for graph graph traversal - tracks balls anyway!!!
        queue.Clear();
        queue.Enqueue(this);
        while (queue.Any())
        {
            // Breadth-first search over adjacent slots. Chained or frozen balls, and balls of
            // other colours, stop the spread.
            MeshObject m = queue.Dequeue();
            foreach (MeshPoint mp in m.mesh.nearbyMeshes)
            {
                Ball ballToPop = mp.meshObject as Ball;
                if (ballToPop != null && ballToPop.colorBall != null
                    && (ballToPop.colorBall.mainColor == this.colorBall.mainColor)
                    && !ballToPop.checkedList && !ballToPop.hasChain && !ballToPop.hasFreeze)
                {
                    if (ballToPop.hasCloud)
                    {
                        ballsWithClouds.Add(ballToPop);
                    }
                    // Each newly reached ball gets the delay of the ball it was reached from plus
                    // actionDelayOffset. With a start of 0, the first ring gets one offset and the
                    // second ring two, so pops ripple outward.
                    ballToPop.SetActionDelay(m.meshPersist.actionDelay + MeshPoint.actionDelayOffset);
                    b.Add(ballToPop);
                    ballToPop.checkedList = true;
                    queue.Enqueue(ballToPop);
                }
            }
        }
        foreach (MeshObject m in b)
        {
            if (m != null)
            {
                m.checkedList = false;
            }
        }
        // The count includes this ball, so the shot ball plus two same-coloured neighbours is
        // enough to pop all three.
        if (b.Count >= 3)
        {
            // Clouds on matched balls are removed with a colour change before the group is
            // destroyed.
            foreach (MeshObject m in ballsWithClouds)
            {
                m.RemoveCloudChangeColor();
            }
            DestroyBallsWithSameColor(b);
            // The combo grows only when the shot ball sits at most 0.5 above meshMaxPosY. Groups
            // of seven or more also show the huge-hit popup.
            if (this.transform.position.y <= Mover.Instance.meshMaxPosY + 0.5f)
            {
                GamePlay.Instance.ComboCount++;
                if (b.Count > 6) //huge hit Indication
                {
                    GamePlay.Instance.StartCoroutine(GamePlay.Instance.PopupHugeHit(this.transform.position, meshPersist));
                }
            }
        }
        else if (comboCountInclude)
        {
            // A failed match resets the combo only when the caller allows it. CheckNearestBalls
            // disallows it when a special ball is adjacent.
            GamePlay.Instance.ComboCount = 0;
        }
    }

    /// <summary>
    /// Method defines how ball should react on other ball on explode
    /// </summary>
    /// <param name="mesh">Accept Mesh, so we can get neighbor meshes and its MeshObjects. Check freeze and controls checkNearestColor activation</param>
    public void CheckNearestBalls(MeshPoint mesh, bool checkColors = true)
    {
        if (mesh == null)
        {
            return;
        }
        bool executeCheckNearestColor = true;
        List<MeshObject> nearbyMesh = new List<MeshObject>(5);
        // Collects neighbours that occupy a slot, are not chained and sit no higher than
        // meshMaxPosY + 0.5. Each one gets a delay of one offset.
        foreach (MeshPoint m in mesh.nearbyMeshes)
        {
            MeshObject mesh_obj = m.meshObject;
            if (mesh_obj == null)
            {
                continue;
            }
            if (mesh_obj.mesh == null)
            {
                continue;
            }
            if (mesh_obj.hasChain)
            {
                continue;
            }
            if (mesh_obj.transform.position.y > Mover.Instance.meshMaxPosY + 0.5f)
            {
                continue;
            }
            // A special ball next to the shot means a failed colour match will not reset the
            // combo.
            if (mesh_obj is Ball_Freeze || mesh_obj is Ball_Plus_3 || mesh_obj is Ball_Bomb || mesh_obj is Ball_Firework || mesh_obj is Ball_Chameleon || mesh_obj is Ball_Electric)
            {
                executeCheckNearestColor = false;
            }
            mesh_obj.SetActionDelay(MeshPoint.actionDelayOffset);
            nearbyMesh.Add(mesh_obj);
        }
        foreach (MeshObject m in nearbyMesh)
        {
            if (m == null)
            {
                continue;
            }
            // A rose neighbour turns a non-booster ball into a rose and skips all other reactions.
            if (this is Booster)
            {
                continue;
            }
            if (m is Ball_Rose)
            {
                ChangeBallToRose();
                return;
            }
        }
        foreach (MeshObject m in nearbyMesh)
        {
            if (m == null)
            {
                continue;
            }
            // Freeze neighbours act first, before any matching.
            if (m is Ball_Freeze)
            {
                if (m.mesh == null)
                {
                    continue;
                }
                m.DoAction();
            }
        }
        // If this ball is frozen by now, it neither matches nor triggers further neighbours.
        if (hasFreeze)
        {
            return;
        }
        if (checkColors)
        {
            CheckNearestColor(executeCheckNearestColor);
        }
        foreach (MeshObject m in nearbyMesh)
        {
            if (m == null)
            {
                continue;
            }
            // Plus-3, bomb, firework and electric neighbours each set off this ball's delayed
            // explosion and then run their own action. Frozen ones are skipped here and only
            // unfrozen below.
            if (m is Ball_Plus_3)
            {
                if (m.hasFreeze)
                {
                    continue;
                }
                if (m.mesh == null)
                {
                    continue;
                }
                if (mesh != null)
                {
                    ExplodeDelayed();
                }
                m.DoAction();
            }
        }
        foreach (MeshObject m in nearbyMesh)
        {
            if (m == null)
            {
                continue;
            }
            if (m is Ball_Bomb)
            {
                if (m.hasFreeze)
                {
                    continue;
                }
                if (m.mesh == null)
                {
                    continue;
                }
                if (mesh != null)
                {
                    ExplodeDelayed();
                }
                m.DoAction();
            }
        }
        foreach (MeshObject m in nearbyMesh)
        {
            if (m == null)
            {
                continue;
            }
            if (m is Ball_Firework)
            {
                if (m.hasFreeze)
                {
                    continue;
                }
                if (m.mesh == null)
                {
                    continue;
                }
                if (mesh != null)
                {
                    ExplodeDelayed();
                }
                m.DoAction();
            }
        }
        foreach (MeshObject m in nearbyMesh)
        {
            if (m == null)
            {
                continue;
            }
            // Chameleon neighbours act without exploding this ball.
            if (m is Ball_Chameleon)
            {
                if (m.hasFreeze)
                {
                    continue;
                }
                if (m.mesh == null)
                {
                    continue;
                }
                m.DoAction();
            }
        }
        foreach (MeshObject m in nearbyMesh)
        {
            if (m == null)
            {
                continue;
            }
            if (m is Ball_Electric)
            {
                if (m.hasFreeze)
                {
                    continue;
                }
                if (m.mesh == null)
                {
                    continue;
                }
                if (mesh != null)
                {
                    ExplodeDelayed();
                }
                m.DoAction();
            }
        }
        foreach (MeshObject m in nearbyMesh)
        {
            if (m == null)
            {
                continue;
            }
            // Frozen neighbours are unfrozen after the special actions, so a frozen bomb next to
            // the shot is released but not triggered in this call.
            if (m.hasFreeze)
            {
                if (m.mesh == null)
                {
                    continue;
                }
                m.RemoveFreeze();
            }
        }
        foreach (MeshObject m in nearbyMesh)
        {
            if (m == null)
            {
                continue;
            }
            // Unchained, unfrozen neighbours lose their cloud.
            if (m.hasCloud && !m.hasChain)
            {
                if (m.hasFreeze)
                {
                    continue;
                }
                if (m.mesh == null)
                {
                    continue;
                }
                m.RemoveCloud();
            }
        }
        foreach (MeshObject m in nearbyMesh)
        {
            if (m == null)
            {
                continue;
            }
            if (m is Block)
            {
                if (m.hasFreeze)
                {
                    continue;
                }
                if (m.mesh == null)
                {
                    continue;
                }
                // Every block neighbour is hit, but only a non-steel block also explodes this
                // ball.
                if (((m as Block).type != BlockType.steel) && (mesh != null))
                {
                    ExplodeDelayed();
                }
                (m as Block).Hit();
            }
        }
        foreach (MeshObject m in nearbyMesh)
        {
            if (m == null)
            {
                continue;
            }
            // The first spike neighbour explodes this ball, acts, and ends the method; other
            // spikes are left alone.
            if (m is Ball_Spike)
            {
                if (m.mesh == null)
                {
                    continue;
                }
                if (mesh != null)
                {
                    ExplodeDelayed();
                }
                m.DoAction();
                return;
            }
        }
    }

    public void ChangeBallToRose()
    {

        // The slot is captured before ExplodeDelayed, so the rose can still be placed there.
        MeshPoint roseTile = mesh;
        ExplodeDelayed();
        if (roseTile != null)
        {
            // The rose is created at the same slot and row, then attached like a landed ball. Its
            // rigidbody and particles are removed so it stays static.
            GameObject ball = Creator.Instance.CreateBall(roseTile.transform.position, BallType.rose, false, roseTile.row);
            Ball_Rose rose = ball.GetComponent<Ball_Rose>();
            rose.anim.Play(Strings.ball_rose_appier);
            ball.transform.parent = Creator.Instance.Balls.transform;
            ball.layer = LayerMask.NameToLayer(Strings.Ball);
            roseTile.AddObject(rose);
            Destroy(rose.rigibody);
            Destroy(rose.particles);
            rose.potCollide = true;
            // The rose checks for exploding after half a second, and the combo is reset.
            rose.Invoke("CheckForExploding", 0.5f);
            SoundBase.PlayOneShot(SoundBase.Instance.ballRose);
            GamePlay.Instance.ComboCount = 0;
        }
    }

    public void DestroyBallsWithSameColor(List<MeshObject> b, bool isBooster = false)
    {
        // Both achievements count every entry in the list, including those skipped below.
        Achievements.Instance.IncreaseAchievement(AchievementType.Pop500Bubbles, b.Count);
        Achievements.Instance.IncreaseAchievement(AchievementType.Pop2500Bubbles, b.Count);
        foreach (MeshObject m in b)
        {
            // Chained balls and objects no longer on the grid are left alone, and cards are never
            // popped by a colour match.
            if (m.mesh == null || m.hasChain)
            {
                continue;
            }
            if (m is Block)
            {
                (m as Block).Hit();
            }
            else if (m is Card)
            {
                continue;
            }
            else
            {
                m.showScore = true;
                // Score is 10 plus 5 per indicator level, unless popped by a booster; for example,
                // level 4 gives 10 + 20 = 30.
                m.score = 10 + (isBooster ? 0 : (Indicator.Instance.level * 5));
                m.ExplodeDelayed(true);
            }
        }
    }

    /// <summary>
    /// Turns a grid ball into a falling physics body. Chain, cloud and freeze overlays are removed
    /// first, so none remain on the falling ball.
    /// </summary>
    public override void StartFall()
    {
        if (hasChain)
        {
            RemoveChain();
        }
        if (hasCloud)
        {
            RemoveCloud();
        }
        if (hasFreeze)
        {
            RemoveFreeze();
        }
        enabled = false;
        transform.parent = Creator.Instance.NewBalls.transform;
        // Moves the ball 10 units along local z and onto the FallingBall layer.
        transform.localPosition += Vector3.forward * 10;
        gameObject.layer = LayerMask.NameToLayer(Strings.FallingBall);
        iTween.Stop(gameObject);
        if (rigibody == null)
        {
            gameObject.AddComponent<Rigidbody2D>();
            rigibody = GetComponent<Rigidbody2D>();
            // The int overload of Random.Range excludes its maximum, so the sideways push is -2,
            // -1, 0 or 1.
            rigibody.velocity += new Vector2(Random.Range(-2, 2), 0);
            if (GamePlay.Instance.GameStatus == GameStatus.Win)
            {
                // After a win, vertical speed is (5 - y) times a random -0.5 to -1. For example, y
                // = 1 with factor 0.75 adds -3, a downward push, while a ball above y = 5 is
                // pushed up.
                rigibody.velocity += new Vector2(0, (5f - transform.position.y) * -Random.Range(0.5f, 1f));
            }
        }
        rigibody.isKinematic = false;
        rigibody.gravityScale = 1;
        rigibody.interpolation = RigidbodyInterpolation2D.Interpolate;
        circleCollider.enabled = true;
        // A new bouncy material is created on each call, and the collider stops being a trigger so
        // the ball bounces off solid objects.
        PhysicsMaterial2D physicsMaterial = new PhysicsMaterial2D();
        physicsMaterial.bounciness = 0.7f;
        physicsMaterial.friction = 0.2f;
        circleCollider.sharedMaterial = physicsMaterial;
        circleCollider.isTrigger = false;
    }

    public override void Explode()
    {
        // The isExploded flag makes repeated calls harmless, since several neighbours may trigger
        // ExplodeDelayed on the same ball.
        if (isExploded)
        {
            return;
        }
        isExploded = true;
        // The ExplodedBall layer takes the ball out of the BCB mask that ShouldStopBall uses for
        // hits.
        gameObject.layer = LayerMask.NameToLayer(Strings.ExplodedBall);
        if (hasChain)
        {
            RemoveChain();
        }
        if (hasFreeze)
        {
            RemoveFreeze(freezeToo: true);
        }
        if (hasCloud && isColorBall)
        {
            RemoveCloudChangeColor();
        }
        ExplodeAnimation();
        if (particles != null)
        {
            particles.Stop(true);
            Destroy(particles, 0.5f);
        }
        // The object and the explosion parented to it are destroyed one second later.
        Destroy(gameObject, 1);
    }

    public virtual void ExplodeAnimation()
    {
        // The pop sound is time-locked at 0.05 seconds, so many simultaneous pops do not all sound
        // at once.
        SoundBase.PlayOneShotTimeLock(SoundBase.Instance.bubblePlop, 0.05f);
        GameObject explosion = EZ_PoolManager.Spawn(Creator.Instance.explosion_prefab.transform, gameObject.transform.position,
            Quaternion.identity).gameObject;
        SkeletonAnimation skeletonAnimation = explosion.GetComponent<SkeletonAnimation>();
        // Clearing the name first makes the next assignment count as a change, so a reused pool
        // instance plays its animation again.
        skeletonAnimation.AnimationName = string.Empty;
        skeletonAnimation.AnimationName = Strings.animation;
        Rigidbody2D bodyRb = explosion.GetComponent<Rigidbody2D>();
        if (bodyRb != null)
        {
            Destroy(bodyRb);
        }
        // The explosion is parented to the ball so it follows it, and it gets a random spin and a
        // fixed 1.8 scale.
        explosion.transform.SetParent(this.transform);
        explosion.transform.Rotate(0, 0, Random.Range(0f, 360f));
        explosion.transform.localScale = new Vector3(1.8f, 1.8f, 1f);
        explosion.transform.localPosition = Vector3.zero;
        if (isColorBall)
        {
            if (showScore)
            {
                GamePlay.Instance.StartCoroutine(GamePlay.Instance.PopupScoreSmall(score, meshPersist));
            }
            // Colour balls move to z = -10, show their score popup if showScore is set, and shrink
            // away. The explosion particles take this colour's gradient, or an empty gradient for
            // unknown colours.
            Vector3 colorPosition = gameObject.transform.position;
            colorPosition.z = -10f;
            gameObject.transform.position = colorPosition;
            DOTween.Sequence().Append(spriteRenderer.transform.DOScale(1.2f, 0.1f)).Append
                (spriteRenderer.transform.DOScale(0f, 0.25f));
            explosion.transform.GetChild(0).gameObject.SetActive(true);
            ParticleSystem.MinMaxGradient explosionColor;
            switch (colorBall.mainColor)
            {
                case BallType.blue:
                    explosionColor = GameColors.gradientBlue;
                    break;
                case BallType.green:
                    explosionColor = GameColors.gradientGreen;
                    break;
                case BallType.red:
                    explosionColor = GameColors.gradientRed;
                    break;
                case BallType.violet:
                    explosionColor = GameColors.gradientViolet;
                    break;
                case BallType.yellow:
                    explosionColor = GameColors.gradientYellow;
                    break;
                default:
                    explosionColor = new Gradient();
                    break;
            }
            ParticleSystem.MainModule explosionMain = explosion.GetComponentInChildren<ParticleSystem>().main;
            explosionMain.startColor = explosionColor;
        }
        else
        {
            // Non-colour objects play their own explode animation and hide the explosion's
            // particle child.
            anim.Play(Strings.explode);
            explosion.transform.GetChild(0).gameObject.SetActive(false);
        }
    }
}
