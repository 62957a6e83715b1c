/*
 * Replays a legacy Animation clip on a random 4 to 5.5 second timer. RemoveCloud stops that loop,
 * switches the Spine animation and destroys the object after two seconds. The overload taking a
 * ball type first starts a colour tween on each child mesh's material, then runs the same removal.
 */
using UnityEngine;
using DG.Tweening;

public class Cloud : MonoBehaviour
{

	private void Start()
    {
		Invoke(Strings.StartAnimating, Random.Range(4f, 5.5f));
	}

	private void StartAnimating()
    {
		GetComponent<Animation>().Play(Strings.cloudAnimation);
		Invoke(Strings.StartAnimating, Random.Range(4f, 5.5f));
	}

	public void RemoveCloud()
    {
		SoundBase.PlayOneShot(SoundBase.Instance.cloud, 0.07f);
		GetComponent<Animation>().Stop();
		CancelInvoke(Strings.StartAnimating);
		GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = Strings.verze2;
		Destroy(gameObject, 2f);
	}

	public void RemoveCloud(BallType toChangeColor)
	{
		foreach (var meshRenderer in GetComponentsInChildren<MeshRenderer>())
		{
			switch (toChangeColor)
			{
				case BallType.blue: meshRenderer.material.DOBlendableColor(GameColors.colorBlue, 0.5f);
					break;
				case BallType.green: meshRenderer.material.DOBlendableColor(GameColors.colorGreen, 1.5f);
					break;
				case BallType.red: meshRenderer.material.DOBlendableColor(GameColors.colorRed, 1f);
					break;
				case BallType.violet: meshRenderer.material.DOBlendableColor(GameColors.colorViolet, 1f);
					break;
				case BallType.yellow: meshRenderer.material.DOBlendableColor(GameColors.colorYellow, 0.5f);
					break;
				// Any other ball type leaves the colours as they are but still removes the cloud.
				default:
					break;
			}
		}

		RemoveCloud();
	}
}
