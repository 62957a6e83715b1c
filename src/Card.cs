/*
 * Grid object that wobbles on a self-rescheduling timer and breaks its glass when removed. Start
 * and each Move schedule the next Move 0.5 to 1.5 seconds later. Removal cancels that loop and
 * destroys the card after 1 second.
 */
using UnityEngine;

public class Card : MeshObject
{
    public GameObject glass;
    public GameObject target;
    void Start()
    {
        float rand = Random.Range(0.5f, 1.5f);
        Invoke(Strings.Move, rand + 0.001f);
    }

    public void Move()
    {
        // Applies random small punches to target only: up to 0.02 in x and y, and 2 degrees in z
        // rotation.
        iTween.PunchPosition(target, iTween.Hash(Strings.y, Random.Range(-0.02f, 0.02f),Strings.x, Random.Range(-0.02f, 0.02f), Strings.time, Random.Range(0.5f, 1f), Strings.delay, Random.Range(0.2f, 0.5f), Strings.easetype, iTween.EaseType.easeInOutSine));
        iTween.PunchRotation(target, iTween.Hash(Strings.z, Random.Range(-2f, 2f), Strings.time, Random.Range(0.5f, 1f), Strings.delay, Random.Range(0.2f, 0.5f), Strings.easetype, iTween.EaseType.easeInOutSine));

        float rand = Random.Range(0.5f, 1.5f);
        Invoke(Strings.Move, rand + 0.001f);
    }

    public override void RemoveFromMeshPoint()
    {
        // Invoke finds Move by the name in Strings.Move, so cancelling with the same string ends
        // the loop.
        CancelInvoke(Strings.Move);
        iTween.Stop(target);
        glass.GetComponent<Animation>().Play(Strings.card_explode);

        base.RemoveFromMeshPoint();
        Destroy(gameObject, 1f);
    }

    public override void RemoveFromMeshPointOnStartFalling()
    {
        RemoveFromMeshPoint();
    }
}
