/*
 * Drives the boss character. SetType hides it when the type is None and otherwise starts its idle
 * loop. The other methods play one-shot Spine animations on track 0, which the Complete handler
 * follows with an idle animation. Attack marks up to attackNumberOfItems eligible balls on the
 * board with a chain or cloud. A coroutine then flashes those overlays and unlocks catapult input
 * when done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class Boss : MonoBehaviour
{
	public static Boss Instance;

	public BossType type;

	public BossAttackType attackType;

	public BossDamageType damageType;

	public int attackNumberOfItems;

	public GameObject attackAnim;

	public SkeletonAnimation bossAnim;

	/// <summary>
	/// Kept so Lost can unsubscribe the idle-loop handler that ShowBoss added.
	/// </summary>
	private Spine.AnimationState.TrackEntryDelegate animLoop;

	private void Start()
	{
		Instance = this;
	}

	public void SetType(BossType toSet)
	{
		type = toSet;
		if (type == BossType.None)
		{
			gameObject.SetActive(false);
		}
		else
		{
			ShowBoss();
		}
	}

	public void ShowBoss()
	{
		bossAnim.gameObject.SetActive(true);
		// Each time a track entry completes, one of two idle animations is picked with even odds
		// and played without looping, so each completion starts the next idle.
		animLoop = delegate
		{
			if (UnityEngine.Random.Range(0, 2) == 0)
			{
				bossAnim.state.SetAnimation(0, Strings.idle, false);
			}
			else
			{
				bossAnim.state.SetAnimation(0, "idle_normal", false);
			}
		};
		bossAnim.state.Complete += animLoop;
	}

	private void OnEnable()
	{
	}

	public void Lost()
	{
		if (type == BossType.None)
		{
			return;
		}
		bossAnim.state.Complete -= animLoop;
		// Replaces the idle loop: after each completion an idle animation plays and the lost
		// animation is queued behind it with a 3-second delay, so the two alternate from then on.
		bossAnim.state.Complete += delegate
		{
			if (UnityEngine.Random.Range(0, 2) == 0)
			{
				bossAnim.state.SetAnimation(0, Strings.idle, false);
			}
			else
			{
				bossAnim.state.SetAnimation(0, "idle_normal", false);
			}
			bossAnim.state.AddAnimation(0, "prohra", false, 3f);
		};
		bossAnim.state.SetAnimation(0, "prohra", false);
	}

	/// <summary>
	/// After this one-shot animation ends, the Complete handler chooses what plays next.
	/// </summary>
	public void Won()
	{
		if (type != BossType.None)
		{
			bossAnim.state.SetAnimation(0, "vyhra", false);
		}
	}

	public void GotHit()
	{
		if (type != BossType.None)
		{
			bossAnim.state.SetAnimation(0, "au", false);
		}
	}

	public void AttackAnimation()
	{
		if (type != BossType.None)
		{
			bossAnim.state.SetAnimation(0, "magic", false);
		}
	}

	public void Attack()
	{
		if (GamePlay.Instance.GameStatus != GameStatus.Playing)
		{
			return;
		}
		if (PlayerPrefs.GetInt("Tutorial_cloudBoss") == 0)
		{
			PlayerPrefs.SetInt("Tutorial_cloudBoss", 1);
			GameObject tutorial = (GameObject)Instantiate(Resources.Load("Tutorials/Tutorial_cloudBoss"), gameObject.transform.position, Quaternion.identity);
			tutorial.transform.SetParent(Creator.Instance.Tutorials.transform, false);
		}
		Character.Instance.Sad();
		List<Ball> list = new List<Ball>();
		Ball[] balls = Creator.Instance.Balls.GetComponentsInChildren<Ball>();
		int ballCount = balls.Length;
		int attackedCount = 0;
		int tries = 0;
		int maxTries = 500;
		// With no more balls than the attack count, every eligible ball is taken in order;
		// otherwise balls are drawn at random. Eligible means not above meshMaxPosY + 0.5, a
		// colour ball, and carrying no chain, cloud or freeze.
		if (ballCount <= attackNumberOfItems)
		{
			foreach (Ball ball in balls)
			{
				if (!(ball.transform.position.y > Mover.Instance.meshMaxPosY + 0.5f) && ball.isColorBall && !ball.hasChain && !ball.hasCloud && !ball.hasFreeze)
				{
					attackedCount++;
					list.Add(ball);
					// Attack types other than Chain and Cloud add the ball to the list without
					// changing it.
					switch (attackType)
					{
					case BossAttackType.Chain:
						ball.AddChain();
						break;
					case BossAttackType.Cloud:
						ball.AddCloud();
						break;
					}
				}
			}
		}
		else
		{
			// Random draws stop after attackNumberOfItems hits or 500 tries, so a board with few
			// eligible balls can end with fewer. For example, with 30 balls and 5 to attack, this
			// loops until 5 pass the checks or 500 draws are made. This branch also requires a
			// mesh.
			while (attackedCount < attackNumberOfItems && tries < maxTries)
			{
				tries++;
				Ball ball = balls[UnityEngine.Random.Range(0, ballCount)];
				if (!(ball.transform.position.y > Mover.Instance.meshMaxPosY + 0.5f) && ball.isColorBall && !ball.hasChain && !ball.hasCloud && !(ball.mesh == null) && !ball.hasFreeze)
				{
					attackedCount++;
					list.Add(ball);
					switch (attackType)
					{
					case BossAttackType.Chain:
						ball.AddChain();
						break;
					case BossAttackType.Cloud:
						ball.AddCloud();
						break;
					}
				}
			}
		}
		StartCoroutine(AttackAnimation(list));
	}

	/// <summary>
	/// Shakes the camera for 0.5 s, then hides, shows, hides and shows each new overlay at 0.2,
	/// 0.4, 0.6 and 0.9 s, leaving it visible. Catapult input is unlocked only after that.
	/// </summary>
	private IEnumerator AttackAnimation(List<Ball> attackedBalls)
	{
		Camera.main.DOShakePosition(0.5f, 0.25f, 25, 90f, true);
		attackAnim.SetActive(true);
		yield return new WaitForSeconds(0.2f);
		foreach (Ball attackedBall in attackedBalls)
		{
			switch (attackType)
			{
			case BossAttackType.Chain:
				if (attackedBall.Chain != null)
				{
					attackedBall.Chain.SetActive(false);
				}
				break;
			case BossAttackType.Cloud:
				if (attackedBall.Cloud != null)
				{
					attackedBall.Cloud.SetActive(false);
				}
				break;
			}
		}
		yield return new WaitForSeconds(0.2f);
		foreach (Ball attackedBall in attackedBalls)
		{
			switch (attackType)
			{
			case BossAttackType.Chain:
				if (attackedBall.Chain != null)
				{
					attackedBall.Chain.SetActive(true);
				}
				break;
			case BossAttackType.Cloud:
				if (attackedBall.Cloud != null)
				{
					attackedBall.Cloud.SetActive(true);
				}
				break;
			}
		}
		yield return new WaitForSeconds(0.2f);
		foreach (Ball attackedBall in attackedBalls)
		{
			switch (attackType)
			{
			case BossAttackType.Chain:
				if (attackedBall.Chain != null)
				{
					attackedBall.Chain.SetActive(false);
				}
				break;
			case BossAttackType.Cloud:
				if (attackedBall.Cloud != null)
				{
					attackedBall.Cloud.SetActive(false);
				}
				break;
			}
		}
		yield return new WaitForSeconds(0.3f);
		foreach (Ball attackedBall in attackedBalls)
		{
			switch (attackType)
			{
			case BossAttackType.Chain:
				if (attackedBall.Chain != null)
				{
					attackedBall.Chain.SetActive(true);
				}
				break;
			case BossAttackType.Cloud:
				if (attackedBall.Cloud != null)
				{
					attackedBall.Cloud.SetActive(true);
				}
				break;
			}
		}
		attackAnim.SetActive(false);
		Catapult.Instance.UnlockInput();
	}
}
