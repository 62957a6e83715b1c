/*
 * Plays the wall-hit sound when an object whose MeshObject has a mesh hits this border.
 */
using UnityEngine;

public class SideBorder : MonoBehaviour
{
  private void OnCollisionEnter2D(Collision2D coll)
  {
    var meshObject = coll.collider.gameObject.GetComponent<MeshObject>();

    if (meshObject != null)
    {
      if (meshObject.mesh != null)
      {
        SoundBase.PlayOneShotTimeLock(SoundBase.Instance.wallHit);
      }
    }
  }
}
