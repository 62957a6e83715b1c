/*
 * Animates a flying bug with two motions: a slow wander of the bug itself, and tweens of a
 * separate mover object. The mover tweens bring the bug into a rectangle, move it around and
 * return it to its start. Falling balls that hit it add score, shown in one reused popup that
 * stacks values while it plays, and knock it along a short bounce with particles. Timing runs on
 * Invoke calls by method name that reschedule themselves.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class Bug : MonoBehaviour
{
	public BugType type;

	public GameObject[] prefabs;

	public GameObject bugMover;

	public ParticleSystem hitParticles;

	public bool isActive;

	public bool movingHit;

	public bool leftSide;

	public int score = 25;

	public int stackScore;

	public float localMoveRadius = 0.5f;

	public Rect randomRect;

	public float halfWidth;

	public float halfHeight;

	public Vector3 originPos;

	public Spine.Unity.SkeletonAnimation skeletonAnim;

	private GameObject poptxt;

	private Animation popAnim;

	/// <summary>
	/// Holds a layer index from NameToLayer, compared directly with the collider's layer rather
	/// than used as a bit mask.
	/// </summary>
	private int layerMask;

	private void Start()
	{
		layerMask = LayerMask.NameToLayer(Strings.FallingBall);
		if (bugMover != null)
		{
			randomRect = bugMover.transform.parent.GetComponent<RectTransform>().rect;
			originPos = bugMover.transform.position;
			// Half extents in world units include the parent scale; a rect 10 wide at scale 0.5
			// gives halfWidth 2.5.
			halfWidth = bugMover.transform.parent.localScale.x * randomRect.width / 2f;
			halfHeight = bugMover.transform.parent.localScale.y * randomRect.height / 2f;
			iTween.Init(bugMover);
			int prefabOffset = 0;
			// In this level range the prefab index moves 3 entries on, so prefabs needs an entry
			// at type + 3.
			if (LevelData.level >= 192 && LevelData.level <= 226)
			{
				prefabOffset = 3;
			}
			GameObject bugObject = Instantiate(prefabs[(int)(type + prefabOffset)], Vector3.zero, Quaternion.identity);
			skeletonAnim = bugObject.GetComponent<Spine.Unity.SkeletonAnimation>();
			bugObject.transform.SetParent(transform, false);
		}
		else
		{
			// Without a mover, the bug uses its own skeleton and drops its child collider.
			skeletonAnim = GetComponent<Spine.Unity.SkeletonAnimation>();
			Destroy(GetComponentInChildren<CircleCollider2D>());
		}
		movingHit = false;
		LocalMove();
		// A random delay of 0 to 0.25 s before the animation starts keeps several bugs out of
		// step.
		Invoke("StartAnim", Random.Range(0f, 0.25f));
	}

	private void StartAnim()
	{
		skeletonAnim.AnimationName = "leti";
	}

	private Vector3 GetRandomPosition(bool randomSide = true)
	{
		if (randomSide)
		{
			leftSide = Random.Range(0, 2) == 0;
		}
		// X lands at least 2 units left or right of the parent's centre; with halfWidth 5 the
		// offset is -5 to -2 or 2 to 5.
		float x = bugMover.transform.parent.position.x + (leftSide ? Random.Range(-halfWidth, -2f) : Random.Range(2f, halfWidth));
		float y = bugMover.transform.parent.position.y + Random.Range(-halfHeight, halfHeight);
		return new Vector3(x, y, 0f);
	}

	private Vector3 GetRandomCurve(Vector3 pos1, Vector3 pos2)
	{
		Vector3 position = bugMover.transform.parent.position;
		// The random bend is at most twice the distance, capped at 2. Points 0.5 apart bend by -1
		// to 1, and points 3 apart by -2 to 2. Results outside the box are pulled back inside by
		// up to 1 unit.
		float maxBend = (pos1 - pos2).magnitude / 0.5f;
		float min = Mathf.Clamp(-2f, -maxBend, 0f);
		float max = Mathf.Clamp(2f, 0f, maxBend);
		float x = Mathf.Lerp(pos1.x, pos2.x, 0.5f) + Random.Range(min, max);
		float y = Mathf.Lerp(pos1.y, pos2.y, 0.5f) + Random.Range(min, max);
		if (x > halfWidth)
		{
			x = halfWidth - Random.Range(0f, 1f);
		}
		if (x < -halfWidth)
		{
			x = -halfWidth + Random.Range(0f, 1f);
		}
		if (y > halfHeight + position.y)
		{
			y = position.y + halfHeight - Random.Range(0f, 1f);
		}
		if (y < -halfHeight + position.y)
		{
			y = position.y - halfHeight + Random.Range(0f, 1f);
		}
		return new Vector3(x, y, 0f);
	}

	public void LocalMove()
	{
		float duration = Random.Range(2f, 4f);
		if (isActive)
		{
			Vector3[] path = new Vector3[4]
			{
				transform.localPosition,
				Random.insideUnitCircle * localMoveRadius,
				Random.insideUnitCircle * localMoveRadius,
				transform.localPosition
			};
			iTween.MoveTo(gameObject, iTween.Hash(Strings.path, path, Strings.time, duration, Strings.easetype, iTween.EaseType.linear, Strings.islocal, true));
			iTween.RotateTo(gameObject, iTween.Hash(Strings.z, Random.Range(-15f, 15f), Strings.time, duration));
		}
		// Always reschedules, even while inactive, so the wander resumes on the next cycle after
		// isActive is set.
		Invoke("LocalMove", duration + 0.001f);
	}

	public void MoveIn()
	{
		if (GamePlay.Instance.GameStatus == GameStatus.Playing)
		{
			isActive = true;
			Move(3f);
			// Starts the cycle of new moves every 5 to 10 s.
			Invoke(Strings.MoveRepeat, Random.Range(5f, 10f));
		}
	}

	public void MoveOut()
	{
		if (isActive)
		{
			isActive = false;
			// Cancelling the repeat and stopping the mover's tween first keeps a pending move from
			// pulling the bug away during its return.
			CancelInvoke(Strings.MoveRepeat);
			iTween.Stop(bugMover);
			float speed = 5f;
			Vector3 randomCurve = GetRandomCurve(bugMover.transform.position, originPos);
			Vector3[] path = new Vector3[3]
			{
				bugMover.transform.position,
				randomCurve,
				originPos
			};
			iTween.MoveTo(bugMover, iTween.Hash(Strings.path, path, Strings.speed, speed));
		}
	}

	private void MoveRepeat()
	{
		Move(Random.Range(0.5f, 2f));
		Invoke(Strings.MoveRepeat, Random.Range(5f, 10f));
	}

	private void Move(float speed)
	{
		Vector3 randomPosition = GetRandomPosition();
		Vector3[] path = new Vector3[2]
		{
			bugMover.transform.position,
			randomPosition
		};
		iTween.MoveTo(bugMover, iTween.Hash(Strings.path, path, Strings.speed, speed));
	}

	private IEnumerator MoveHit()
	{
		SoundBase.PlayOneShotTimeLock(SoundBase.Instance.wallHit, 0.05f);
		float speed = Random.Range(2f, 2.5f);
		float time = Random.Range(0.5f, 1f);
		Vector3 nextPos = Random.insideUnitCircle * 2f;
		Vector3 bugMoverTransformPosition = bugMover.transform.position;
		Vector3 pos = GetRandomCurve(bugMoverTransformPosition, bugMoverTransformPosition + nextPos);
		float posX = Mathf.Lerp(bugMoverTransformPosition.x, pos.x, 0.5f);
		float posY = Mathf.Lerp(bugMoverTransformPosition.y, pos.y, 0.5f) - 0.5f;
		// The middle point sits 0.5 below the midpoint, giving a dipping path to the target.
		Vector3[] tempPath = new Vector3[3]
		{
			bugMoverTransformPosition,
			new Vector3(posX, posY, 0f),
			pos
		};
		bugMover.transform.localScale = new Vector3(0.5f, 0.5f, 0f);
		bugMover.transform.DOScale(1f, time);
		if (isActive)
		{
			iTween.MoveTo(bugMover, iTween.Hash(Strings.path, tempPath, Strings.speed, speed));
		}
		// movingHit is true only for 0.05 s, so collisions in that window still score but start no
		// second bounce.
		movingHit = true;
		ParticleSystem.EmissionModule em = hitParticles.emission;
		em.enabled = true;
		hitParticles.Play();
		yield return new WaitForSeconds(0.05f);
		movingHit = false;
		yield return new WaitForSeconds(1f);
		em.enabled = false;
	}

	private void OnCollisionEnter2D(Collision2D col)
	{
		if (col.collider.gameObject.layer == layerMask && GamePlay.Instance.GameStatus == GameStatus.Playing)
		{
			PopupScore(score, transform.position);
			if (!movingHit)
			{
				StartCoroutine(MoveHit());
			}
		}
	}

	public void PopupScore(int value, Vector3 pos)
	{
		// Each bug reuses one popup. A value added while its animation still plays is stacked, so
		// two hits of 25 show 50, and the next hit after it stops shows 25 again. Every value is
		// also added to the game score.
		if (value != 0)
		{
			if (poptxt == null)
			{
				poptxt = Instantiate(GamePlay.Instance.popupScoreBug, pos, Quaternion.identity);
				popAnim = poptxt.GetComponent<Animation>();
			}
			GamePlay.Instance.Score += value;
			if (popAnim.isPlaying)
			{
				stackScore += value;
			}
			else
			{
				stackScore = value;
			}
			poptxt.transform.GetComponentInChildren<TextMeshProUGUI>().text = string.Empty + stackScore;
			poptxt.transform.SetParent(Creator.Instance.Other.transform);
			poptxt.transform.localScale = Vector3.one;
			poptxt.transform.position = pos;
			popAnim.Stop();
			popAnim.Play();
		}
	}
}
