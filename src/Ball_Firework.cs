/*
 * Launches three fireworks from a firework ball toward random spots on screen. StartFirework picks
 * three targets away from the ball and removes the ball from the mesh through the base method. It
 * then spawns three firework objects at the ball's position and starts one MoveFireworkTo
 * coroutine per firework. Each coroutine builds a curved three-point path with GetRandomCurve and
 * animates it with iTween. The static fireworks counter is shared by every firework ball and grows
 * by three per launch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Ball_Firework : Ball
{
    public GameObject firework;
    public static int fireworks = 0;
    public bool fireworkStarted;

    void Start()
    {
    }

    private void Awake()
    {
        circleCollider = GetComponent<CircleCollider2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        rigibody = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animation>();
    }

    public void StartFirework()
    {
        Camera cam = Camera.main;

        // A game waiting for its target switches to waiting for fireworks. Other states are left
        // as they are.
        if (GamePlay.Instance.GameStatus == GameStatus.WaitForTarget)
            GamePlay.Instance.GameStatus = GameStatus.WaitForFirework;

        fireworkStarted = true;

        Vector3 v1 = Vector3.zero, v2 = Vector3.zero, v3 = Vector3.zero;

        // The position is read before the base removal below.
        Vector3 thisPos = mesh.gameObject.transform.position;

        // Each target is drawn with x in [-5, 5] and y from 0 to two units below the camera's
        // orthographic size. A draw is retried while it is closer than 3 units to the ball
        // (squared distance under 9).
        do
        {
            v1.x = Random.Range(-5f, 5f);
            v1.y = Random.Range(0, cam.orthographicSize - 2);
        } while ((v1 - thisPos).sqrMagnitude < 9);
        do
        {
            v2.x = Random.Range(-5f, 5f);
            v2.y = Random.Range(0, cam.orthographicSize - 2);
        } while ((v2 - thisPos).sqrMagnitude < 9);

        do
        {
            v3.x = Random.Range(-5f, 5f);
            v3.y = Random.Range(0, cam.orthographicSize - 2);
        } while ((v3 - thisPos).sqrMagnitude < 9);

        //Destroy ball
        base.RemoveFromMeshPoint();

        //Init three fireworks
        GameObject fire1 = Instantiate(firework, Vector3.zero, Quaternion.identity);
        GameObject fire2 = Instantiate(firework, Vector3.zero, Quaternion.identity);
        GameObject fire3 = Instantiate(firework, Vector3.zero, Quaternion.identity);

        fire1.transform.parent = Creator.Instance.Meshes.transform;
        fire2.transform.parent = Creator.Instance.Meshes.transform;
        fire3.transform.parent = Creator.Instance.Meshes.transform;

        // Fireworks start at the ball's position flattened to z = 0. Each one also keeps its
        // target as dropPosition.
        Vector3 v = gameObject.transform.position;
        v.z = 0;

        fire1.transform.position = v;
        fire2.transform.position = v;
        fire3.transform.position = v;

        fire1.GetComponent<Firework>().dropPosition = v1;
        fire2.GetComponent<Firework>().dropPosition = v2;
        fire3.GetComponent<Firework>().dropPosition = v3;

        //INIT ITWEEN
        iTween.Init(fire1);
        iTween.Init(fire2);
        iTween.Init(fire3);

        //MOVE TO RANDOM POINT
        fireworks += 3;
        StartCoroutine(MoveFireworkTo(fire1, v1));
        StartCoroutine(MoveFireworkTo(fire2, v2));
        StartCoroutine(MoveFireworkTo(fire3, v3));
    }

    Vector3 GetRandomCurve(Vector3 pos1, Vector3 pos2, float lerp, bool reverse)
    {
        Vector3 v = pos1 - pos2;//DIRECTION
        // Rotating the direction by 90 degrees about z gives a perpendicular, and the point is
        // pushed sideways along it. For pos1 (0,0), pos2 (0,-10) and lerp 0.33, the base point is
        // (0,3.3) and the push is 0.2 to 2 units along x.
        Vector3 dir = Quaternion.AngleAxis(90, Vector3.forward) * v.normalized;
        float length = Random.Range(0.2f, v.magnitude / 5);

        float x = Mathf.Lerp(pos1.x, pos2.x, lerp) + dir.x * (reverse ? -length : length);
        float y = Mathf.Lerp(pos1.y, pos2.y, lerp) + dir.y * (reverse ? -length : length);

        return new Vector3(x, y, 0);
    }

    private IEnumerator MoveFireworkTo(GameObject fw, Vector3 v)
    {
        // Waiting one fixed update lets the freshly spawned firework settle before its local
        // position is read.
        yield return new WaitForFixedUpdate();

        // The two midpoints are bent to opposite sides, giving an S-shaped path.
        bool randomBool = (Random.Range(0, 2) == 0);

        // The target is converted into the parent's space, because the move uses local
        // coordinates.
        Vector3 targetPos = fw.transform.parent.InverseTransformPoint(v);

        Vector3 midPos1 = GetRandomCurve(fw.transform.localPosition, targetPos, 0.33f, randomBool);
        Vector3 midPos2 = GetRandomCurve(fw.transform.localPosition, targetPos, 0.66f, !randomBool);

        Vector3[] tempPath = { midPos1, midPos2, targetPos };

        float length = PathCalculator.Length(tempPath);

        // The firework moves at about 4 units per second. For example, a path length of 8 gives 2
        // s.
        float time = (length) / 4;
        // With time 2, the child grows to 3.5 from 0.25 s to 1.25 s, then shrinks to 2 from 1.25 s
        // to 2 s.
        iTween.ScaleTo(fw.transform.GetChild(0).gameObject, iTween.Hash("scale", new Vector3(3.5f, 3.5f, 3.5f), Strings.time, (time / 2), Strings.delay, .25f, Strings.easetype, iTween.EaseType.linear));
        iTween.ScaleTo(fw.transform.GetChild(0).gameObject, iTween.Hash("scale", new Vector3(2, 2, 2), Strings.time, (time / 2) - .25f, Strings.delay, (time / 2) + .25f, Strings.easetype, iTween.EaseType.linear));

        iTween.FadeFrom(fw, iTween.Hash("alpha", 0f, Strings.time, .35f, Strings.easetype, iTween.EaseType.linear));

        // The move eases in and calls Complete when the path ends.
        iTween.MoveTo(fw, iTween.Hash(Strings.path, tempPath, Strings.time, (time), Strings.easetype, iTween.EaseType.easeInQuad, "oncomplete", "Complete", Strings.islocal, true));
    }

    public override void DoAction()
    {
        StartFirework();
    }

    public override void RemoveFromMeshPoint()
    {
        StartFirework();
    }
}
