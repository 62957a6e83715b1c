/*
 * Repeats a "bump" Spine animation every 10 to 25 random seconds until Unchain stops that timer,
 * plays the "rozpad" animation with a sound, and destroys the object two seconds later.
 */
using DG.Tweening;
using UnityEngine;

public class Chain : MonoBehaviour
{

	private void Start()
	{
		Invoke(Strings.Bump, Random.Range(10f, 25f));
	}

	private void Bump()
	{
		GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = string.Empty;
		GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = "bump";
		Invoke(Strings.Bump, Random.Range(10f, 25f));
	}

	public void Unchain()
	{
		SoundBase.PlayOneShot(SoundBase.Instance.chain,0.7f);
		CancelInvoke(Strings.Bump);
		GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = "rozpad";
		Destroy(gameObject, 2f);
	}
}
