using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using Random = UnityEngine.Random;
using EZ_Pooling;

public class Booster : Ball
{
    public bool spendBooster = true;
    
    /// <summary>
    /// Parks the booster in the empty first-row cell nearest to it. If the row has no empty cell,
    /// null goes to PullToMesh, which then only ends the move, and the booster explodes.
    /// </summary>
    public void StopBoosterOnTopBorder() {
        MeshPoint meshToFind = null;
        float minim = Mathf.Infinity;
        foreach (MeshPoint mp in Creator.Instance.GetFirstRow ()) {
            if (mp.meshObject == null) {
                float distance = Vector2.Distance (mp.transform.position, transform.position);
                if (distance < minim) {
                    minim = distance;
                    meshToFind = mp;
                }
            }
        }
        circleCollider.isTrigger = true;
        this.enabled = true;
        PullToMesh (meshToFind);
        if (meshToFind == null) {
            newBall = false;
            Explode ();
        }
    }
}
