/*
 * A fire booster that flies through the grid and destroys objects one contact at a time, up to
 * destroyCount. On each trigger contact it casts ahead along its velocity and picks the nearest
 * object. It drops that object if a neighbouring cell of the object is closer to the booster.
 * Otherwise it explodes the object at once, or hands the booster over to a teleport ball. Touching
 * the booster border ends it with its own explosion.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using Random = UnityEngine.Random;
using EZ_Pooling;

public class Booster_Fire : Booster
{
    /// <summary>
    /// This is how many objects are destroyed before the booster explodes. With 100, the hundredth
    /// destroyed object triggers Explode.
    /// </summary>
    public int destroyCount = 100;

    #region Collisions

    public override void OnTriggerStay2D(Collider2D other)
    {
        OnTriggerEnter2D(other);
    }

    public override void OnTriggerEnter2D(Collider2D other)
    {
        if (!newBall) return;

        // Any contact with the border ends the booster.
        if (other.gameObject.name == Strings.BoosterBorder)
        {
            Explode();
            return;
        }
        MeshObject hittedObj = null;
        float minim = Mathf.Infinity;
        // A short cast along the velocity finds what lies just ahead, and the nearest hit is the
        // one taken. The reused buffer is cleared first so hits of an earlier cast are not taken.
        System.Array.Clear(hits, 0, hits.Length);
        // The circle has a radius of 0.05 and the cast reaches 0.15 units along the velocity,
        // limited to layerMaskBCB.
        Physics2D.CircleCastNonAlloc (transform.position, 0.05f, rigibody.velocity, hits, 0.15f, layerMaskBCB);
        if (hits == null) {
            return;
        }
        foreach (var hit in hits) {
            if (hit.collider == null) {
                continue;
            }
            float distance = Vector2.Distance(transform.position, hit.collider.gameObject.transform.position);
            if (distance < minim)
            {
                minim = distance;
                hittedObj = hit.collider.gameObject.GetComponent<MeshObject>();
                if (hittedObj != null && hittedObj.mesh != null)
                {
                    // A Card_Big hit is taken right away, without the neighbour distance test.
                    if (hittedObj is Card_Big) {
                        break;
                    }
                    // If any neighbouring cell is nearer to the booster than this object, the
                    // object is dropped. Only a later hit that is nearer still can be chosen after
                    // that.
                    foreach (var mp in hittedObj.mesh.nearbyMeshes) {
                        float dist = Vector2.Distance (mp.transform.position, transform.position);
                        if (dist < distance){
                            hittedObj = null;
                            break;
                        }
                    }
                }
            }
        }
        // Hits that are not grid objects, or are not in a cell, are ignored.
        if (hittedObj == null || hittedObj.mesh == null)
        {
            return;
        }

        if (LevelData.mode == ModeGame.Rounded && hittedObj.isTarget)
            return;
        // A teleport ball takes the booster, and nothing is destroyed on this contact.
        if (hittedObj is Ball_Teleport)
        {
            (hittedObj as Ball_Teleport).Teleport(this);
            return;
        }

        // A delay of 0 makes the object go as the booster passes through it, instead of waiting
        // for the ring-based delays.
        hittedObj.SetActionDelay(0, false);
        hittedObj.ExplodeDelayed(true);
        if (hittedObj.isColorBall) {
            hittedObj.showScore = true;
            hittedObj.score = 10;
        }
        destroyCount--;
        if (destroyCount <= 0)
            Explode();

        
    }

    #endregion

    #region Main methods


    public override void Explode()
    {
        GetComponent<Animation>().Play(Strings.explode); // which transition to play        
        GameObject explosion = EZ_PoolManager.Spawn(Creator.Instance.explosion_prefab.transform, gameObject.transform.position, Quaternion.identity).gameObject;
        explosion.transform.parent = Creator.Instance.NewBalls.transform;
        SkeletonAnimation ballAnimation = explosion.GetComponent<SkeletonAnimation>();
        ballAnimation.AnimationName = string.Empty;
        ballAnimation.AnimationName = Strings.animation;
        transform.DOKill();
        iTween.Stop (gameObject);
        Destroy (circleCollider);
        Destroy (rigibody);
        Destroy (transform.GetChild(0).gameObject);
        Destroy (gameObject, 2f);
    }
    #endregion
}
