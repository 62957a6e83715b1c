/*
 * Explodes a connected group of rose balls when it reaches five or more. The group is found by a
 * breadth-first walk over neighbouring objects that passes only through other roses.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class Ball_Rose : Ball
{
    public ParticleSystem destroyParticles;

    /// <summary>
    /// Method starts checking from ball that is place in center.
    /// </summary>

    public void CheckForExploding()
    {
        b.Clear();
        b.Add(this);
        checkedList = true;

        SetActionDelay(0);

        queue1.Clear();
        queue2.Clear();
        queue1.Enqueue(this);
        // Distances start at 1, so a rose next to this one waits meshPersist.actionDelay plus one
        // actionDelayOffset, while this rose waits 0.
        queue2.Enqueue(1);

        while (queue1.Any())
        {
            var m = queue1.Dequeue();
            int d = queue2.Dequeue();

            if (m.mesh == null)
                continue;

            foreach (var r in m.mesh.nearbyMeshes)
            {
                MeshObject mo = r.meshObject;

                if (mo == null)
                    continue;

                // checkedList marks roses already taken, so no rose is queued twice.
                if (mo.checkedList)
                    continue;

                if (mo is Ball_Rose)
                {
                    b.Add(mo);
                    mo.SetActionDelay(meshPersist.actionDelay + MeshPoint.actionDelayOffset * d);
                    mo.checkedList = true;
                    queue1.Enqueue(mo);
                    queue2.Enqueue(d + 1);
                }
            }
        }

        // The marks are cleared afterwards so the next check starts fresh.
        foreach (var rose in b)
        {
            if (rose != null)
                rose.checkedList = false;
        }

        //EXPLODE BALLS IN LIST
        if (b.Count >= 5)
        {
            foreach (var rose in b)
            {
                if (rose.mesh == null)
                    continue;

                rose.ExplodeDelayed(true);
            }
        }
    }

    public override void ExplodeAnimation()
    {
        SoundBase.PlayOneShotTimeLock(SoundBase.Instance.bubblePlop, .05f);
        destroyParticles.Play();

        var position = transform.position;
        // The rose is moved to z -10 before it pops. After 0.25 s it swells to 1.2 and then
        // shrinks to zero.
        position.z = -10;
        transform.position = position;

        DOTween.Sequence().SetDelay(.25f).Append(transform.DOScale(1.2f, .1f)).Append(transform.DOScale(0, .25f));
    }
}
