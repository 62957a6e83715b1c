/*
 * Card covering several grid points; its removal also empties every point in Meshes.
 */
using UnityEngine;
using System.Collections.Generic;

public class Card_Big : Card
{
    public List<MeshPoint> NearbyMeshes = new List<MeshPoint>();
    public List<MeshPoint> Meshes = new List<MeshPoint>();

    public override void RemoveFromMeshPoint()
    {
        CancelInvoke(Strings.Move);
        iTween.Stop(target);
        glass.GetComponent<Animation>().Play(Strings.card_explode);

        // base is Card's removal, which already cancels the wobble, plays the glass animation and
        // schedules destruction, so those steps run twice here.
        base.RemoveFromMeshPoint();
        foreach (var item in Meshes)
        {
            if (item != null)
            {
                item.RemoveObject();
            }
        }
        Destroy(gameObject, 1f);
    }
    public override void RemoveFromMeshPointOnStartFalling()
    {
        RemoveFromMeshPoint();
    }
}
