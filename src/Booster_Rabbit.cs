/*
 * Explodes the rabbit booster: it plays the explode animation, spawns a pooled Spine explosion
 * under NewBalls and releases a locked indicator. It then removes physics and destroys the booster
 * after 2 seconds.
 */
using DG.Tweening;
using EZ_Pooling;
using Spine;
using Spine.Unity;
using UnityEngine;

public class Booster_Rabbit : Booster_Fire
{
    public override void Explode()
    {
        GetComponent<Animation>().Play(Strings.explode);

        GameObject expl = EZ_PoolManager.Spawn(Creator.Instance.explosion_prefab.transform, gameObject.transform.position, Quaternion.identity).gameObject;

        expl.transform.parent = Creator.Instance.NewBalls.transform;
        SkeletonAnimation anim = expl.GetComponent<SkeletonAnimation>();
        // Clearing the name first makes the next assignment a change, so a reused pooled explosion
        // starts its animation again.
        anim.AnimationName = string.Empty;
        anim.AnimationName = Strings.animation;

        if (Indicator.Instance.lockIndicator)
        {
            Indicator.Instance.lockIndicator = false;
            Indicator.Instance.HideIndicator();
        }

        transform.DOKill();
        
        iTween.Stop(gameObject);
        Destroy(circleCollider);
        Destroy(rigibody);
        Destroy(transform.GetChild(0).gameObject);
        Destroy(gameObject, 2f);
    }
}
