/*
 * While time is almost stopped, advances the particles by real elapsed time so they keep playing.
 */
using UnityEngine;

public class UnscaledTimeParticle : MonoBehaviour
{
	ParticleSystem particles;

	void Awake()
	{
		particles = GetComponent<ParticleSystem>();
	}

	void Update()
	{
		if (Time.timeScale < 0.01f)
		{
			particles.Simulate(Time.unscaledDeltaTime, true, false);
		}
	}
}
