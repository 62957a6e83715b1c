/*
 * Gives each point a random rotation within ±90 degrees about Z and, at even odds, a scale cap of
 * 0.85 or 0.5 at start.
 */
using UnityEngine;

public class LinePoint : MonoBehaviour {

    public float magnitude;

    public SpriteRenderer spriteRenderer;

    public float maxScale = 0.85f;

    public LinePoint () {
        
    }

    void Start () {
        RandomScale();
    }

    public void RandomScale () {
        bool bigger = Random.Range(0, 2) == 0;
        maxScale = bigger ? 0.85f : 0.5f;
        transform.Rotate(0f, 0f, Random.Range(-90f, 90f));
    }

}
