/*
 * Offsets each spike's idle animation by a random 0–2 seconds, so spikes don't move in step.
 */
using UnityEngine;

public class Ball_Spike : Ball
{
    void Start()
    {
        GetComponent<Animation>()["ballSpike_idle"].time = Random.Range(0f, 2f);
    }
}
