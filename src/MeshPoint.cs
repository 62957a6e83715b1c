/*
 * One cell of the hex grid. It holds one MeshObject, lists its neighbour cells and keeps the delay
 * before its piece acts. AddObject and RemoveObject maintain the two-way link between cell and
 * piece, and each restarts GamePlay's end-game check half a second later. A removal queues the
 * cell in the shared toCheck list and starts the end-of-frame check unless one is already waiting.
 * That check walks outward from each queued cell's neighbours and makes unsupported groups fall.
 * DistanceBetween turns grid distance from currentHit into the delays MeshObject uses.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MeshPoint : MonoBehaviour
{
    /// <summary>
    /// The cell DistanceBetween measures from. While it is null, every delay equals
    /// actionDelayOffset.
    /// </summary>
    public static MeshPoint currentHit;
    /// <summary>
    /// Shared by all cells. checkingWait is true while the check waits for the frame to end,
    /// toCheck collects cells freed meanwhile, and checkedList gathers pieces found held so their
    /// marks can be reset.
    /// </summary>
    public static bool checkingWait = false;
    public static List<MeshPoint> toCheck = new List<MeshPoint>(50);
    public static List<MeshObject> checkedList = new List<MeshObject>(100);
    public static float actionDelayOffset = 0.125f;

    public List<MeshPoint> nearbyMeshes = new List<MeshPoint>();
    /// <summary>
    /// Per-cell scratch for the walk: b is the group being gathered and queue holds the walk's
    /// frontier.
    /// </summary>
    private List<MeshObject> b = new List<MeshObject>(25);
    private Queue<MeshObject> queue = new Queue<MeshObject>(20);

    public int column;
    public int row;
    public MeshObject meshObject;
    public bool isChecked;
    public float actionDelay;

    public void AddObject(MeshObject obj)
    {
        if (obj == null)
        {
            return;
        }

        GamePlay.Instance.CancelInvoke(Strings.CheckEndGame);
        GamePlay.Instance.Invoke(Strings.CheckEndGame, 0.5f);

        if (obj.lastBall)
        {
            obj.lastBall = false;
            GamePlay.Instance.GameStatus = GameStatus.WaitForTarget;
        }

        obj.mesh = this;
        obj.meshPersist = this;
        this.meshObject = obj;

        // Only z is copied, so the piece keeps its x and y but takes the cell's depth.
        Vector3 localPos = obj.transform.localPosition;
        localPos.z = this.transform.localPosition.z;
        obj.transform.localPosition = localPos;

        Mover.Instance.AddMeshObject(obj);
        
        // Only colors ordered before BallType.random are registered with ColorBallScript.
        if (obj.isColorBall && (obj as Ball).colorBall.mainColor < BallType.random)
        {
            ColorBallScript.addColorFromGame((obj as Ball).colorBall.mainColor);
        }

        // In Points mode, a non-booster piece placed in row 0 becomes a target and lowers both
        // target counters by one.
        if (this.row == 0 && LevelData.mode == ModeGame.Points && !(obj is Booster))
        {
            obj.isTarget = true;

            GamePlay.Instance.TargetCounter--;
            GamePlay.Instance.preTargetCounter--;
        }
    }

    public void RemoveObject()
    {
        if (this.meshObject == null)
        {
            return;
        }

        GamePlay.Instance.CancelInvoke(Strings.CheckEndGame);
        GamePlay.Instance.Invoke(Strings.CheckEndGame, 0.5f);

        // A Card_Big goes through this even when its mesh was already cleared.
        if (this.meshObject.mesh != null || this.meshObject is Card_Big)
        {
            this.meshObject.mesh = null;
            Mover.Instance.RemoveMeshObject();
            if (!this.isChecked)
            {
                // Newer cells go first, so cells are checked in reverse order of removal.
                toCheck.Insert(0, this);
                this.isChecked = true;

                if (!checkingWait)
                {
                    StartCoroutine(CheckIfObjectsShouldStartFalling());
                }
            }
        }

        if (meshObject.isColorBall && (meshObject as Ball).colorBall != null)
        {
            ColorBallScript.removeColorFromGame((meshObject as Ball).colorBall.mainColor);
            (meshObject as Ball).colorBall.enabled = false;
        }

        meshObject = null;
    }

    /// <summary>
    /// For each neighbouring piece, a breadth-first walk gathers its connected group in b. The
    /// group is held if the walk reaches a piece already found held, a row-0 piece in Points or
    /// Cards mode, or a target in Rounded mode. Held groups are marked with checkedFallList and
    /// added to checkedList. If the walk runs out without finding support, every piece in b falls,
    /// timed from this cell's actionDelay.
    /// </summary>
    public void CheckIfNearestObjectsShouldFall()
    {
        foreach (MeshPoint nearbyMesh in this.nearbyMeshes)
        {
            MeshObject obj = nearbyMesh.meshObject;
            if (obj == null)
            {
                continue;
            }
            // A big card whose mesh was cleared from another of its cells is already on its way
            // out, as in the walk below.
            if (obj.mesh == null)
            {
                continue;
            }
            if (obj.checkedFallList)
            {
                continue;
            }
            
            BClear();
            obj.checkedBFallList = true;
            b.Add(obj);

            if (obj.checkedFallList)
            {
                BClear();
                continue;
            }

            queue.Clear();
            queue.Enqueue(obj);

            // once lets the loop take the first piece even though the condition is tested before
            // it runs.
            bool once = true;
            while (once || queue.Any())
            {
                once = false;
                bool fromLoop = false;
                MeshObject mM = queue.Dequeue();
                if (mM.checkedFallList)
                {
                    foreach (MeshObject checkedM in b)
                    {
                        checkedM.checkedFallList = true;
                        checkedList.Add(checkedM);
                    }

                    BClear();
                    break;
                }
                if (LevelData.mode == ModeGame.Points ||
                    LevelData.mode == ModeGame.Cards)
                {
                    if (mM.mesh.row == 0)
                    {
                        foreach (MeshObject checkedM in b)
                        {
                            checkedM.checkedFallList = true;
                            checkedList.Add(checkedM);
                        }
                        mM.checkedFallList = false;
                        BClear();
                        break;
                    }
                }
                if (LevelData.mode == ModeGame.Rounded &&
                    mM != null &&
                    mM.isTarget)
                {
                    foreach (MeshObject checkedM in b)
                    {
                        checkedM.checkedFallList = true;
                        checkedList.Add(checkedM);
                    }
                    mM.checkedFallList = false;
                    BClear();
                    break;
                }

                List<MeshPoint> list = mM.mesh.nearbyMeshes;
                if (mM is Card_Big)
                {
                    list = mM.GetComponent<Card_Big>().NearbyMeshes;
                }

                foreach (MeshPoint currentNearestMesh in list)
                {
                    MeshObject nearestObj = currentNearestMesh.meshObject;
                    if (nearestObj == null)
                    {
                        continue;
                    }
                    if (nearestObj.mesh == null)
                    {
                        continue;
                    }
                    if (nearestObj.checkedBFallList)
                    {
                        continue;
                    }
                    // Touching a held piece ends the walk, and b is emptied so none of this group
                    // falls.
                    if (nearestObj.checkedFallList)
                    {
                        BClear();
                        fromLoop = true;
                        break;
                    }

                    nearestObj.checkedBFallList = true;
                    b.Add(nearestObj);

                    queue.Enqueue(nearestObj);
                }
                if (fromLoop)
                {
                    break;
                }
            }

            // Only pieces still in a cell and not held fall, each after this cell's delay.
            foreach (MeshObject checkObj in b)
            {
                if (checkObj.mesh == null)
                {
                    continue;
                }
                if (checkObj.checkedFallList)
                {
                    continue;
                }
                checkObj.SetActionDelay(actionDelay);
                checkObj.StartFallDelayed();
            }
        }
    }

    /// <summary>
    /// Resets the walk marks on the gathered pieces before emptying b, so the next walk starts
    /// clean.
    /// </summary>
    void BClear()
    {
        foreach (MeshObject mb in b)
        {
            if (mb != null)
            {
                mb.checkedBFallList = false;
            }
        }
        b.Clear();
    }

    /// <summary>
    /// Waiting for the end of the frame lets all removals in that frame share one pass. isChecked
    /// is reset and toCheck emptied before the pass. Cells freed by falls during the pass are
    /// queued again and start a fresh coroutine, because checkingWait is already false.
    /// </summary>
    public static System.Collections.IEnumerator CheckIfObjectsShouldStartFalling()
    {
        checkingWait = true;
        yield return new WaitForEndOfFrame();
        checkingWait = false;

        MeshPoint[] checking = new MeshPoint[toCheck.Count];
        toCheck.CopyTo(checking);

        foreach (MeshPoint mp in toCheck)
        {
            if (mp != null)
            {
                mp.isChecked = false;
            }
        }

        toCheck.Clear();
        
        foreach (MeshPoint point in checking)
        {
            point.CheckIfNearestObjectsShouldFall();
        }
        foreach (MeshObject o in checkedList)
        {
            if (o != null)
            {
                o.checkedFallList = false;
            }
        }
        checkedList.Clear();
    }

    /// <summary>
    /// Grid steps from currentHit to mp2 on an offset-row hex grid, times actionDelayOffset. Row
    /// steps count fully, and column steps are reduced by how far the diagonal moves can reach,
    /// which depends on direction and on whether currentHit's row is odd. Example: from column 2
    /// row 0 to column 4 row 2, x and y are both 2 and the else branch applies, so a = 2 - 1 = 1
    /// and the result is (1 + 2) * 0.125 = 0.375 s.
    /// </summary>
    public static float DistanceBetween(MeshPoint mp2)
    {
        if (currentHit == null || mp2 == null)
        {
            return actionDelayOffset;
        }

        if (currentHit == mp2)
        {
            return actionDelayOffset;
        }

        int x = mp2.column - currentHit.column;
        int y = mp2.row - currentHit.row;

        int a = Mathf.Abs(x);
        int b = Mathf.Abs(y);

        if (x < 0 ^ (currentHit.row & 1) == 1)
        {
            a = Mathf.Max(0, a - (b + 1) / 2);
        }
        else
        {
            a = Mathf.Max(0, a - b / 2);
        }

        return (a + b) * actionDelayOffset;
    }
}
