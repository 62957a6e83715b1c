/*
 * Handles the booster buttons during play. It shows each button or its lock from the stored
 * booster count, and keeps the count labels current through the user's OnBoostersChange event. It
 * also turns presses into booster balls handed to the catapult. Fire, rainbow and magic presses
 * toggle: a second press removes a loaded booster of that kind, an empty stock opens the shop
 * instead, and a shared half-second input lock throttles presses. Alice, rabbit and cat boosters
 * skip those checks, add a tinted particle effect and show a one-time tutorial.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BoostersPicker : MonoBehaviour
{
	public static BoostersPicker Instance;

	public GameObject boosterFire_prefab;

	public GameObject boosterRainbow_prefab;

	public GameObject boosterMagic_prefab;

	public GameObject boosterAlice_prefab;

	public GameObject boosterRabbit_prefab;

	public GameObject boosterCat_prefab;

	public GameObject explosion_prefab;

	public TextMeshProUGUI fireBoosterLabel;

	public TextMeshProUGUI magicBoosterLabel;

	public TextMeshProUGUI rainbowBoosterLabel;

	public GameObject rainbowBoosterButton;

	public GameObject rainbowBoosterLock;

	public GameObject fireBoosterButton;

	public GameObject fireBoosterLock;

	public GameObject magicBoosterButton;

	public GameObject magicBoosterLock;

	/// <summary>
	/// Set by LockInput and cleared after its delay; the fire, rainbow and magic handlers ignore
	/// presses while it is true.
	/// </summary>
	public bool inputLocked;

	public void UnlockInput()
	{
		inputLocked = false;
	}

	/// <summary>
	/// Each call restarts the timer by cancelling the pending delayed call named by
	/// Strings.UnlockInput before scheduling a new one. For example, a 0.5 s lock taken 0.3 s into
	/// an earlier one ends 0.5 s after the newer call, not when the older timer would have ended.
	/// </summary>
	public void LockInput(float time)
	{
		inputLocked = true;
		CancelInvoke(Strings.UnlockInput);
		Invoke(Strings.UnlockInput, time);
	}

	private void Start()
	{
		Instance = this;
		// A count of -1 marks a locked booster, so its button is hidden and its lock shown; any
		// other value, including 0, shows the button.
		rainbowBoosterButton.SetActive(InitScript.user.rainbowBooster.count != -1);
		rainbowBoosterLock.SetActive(InitScript.user.rainbowBooster.count == -1);
		fireBoosterButton.SetActive(InitScript.user.fireBooster.count != -1);
		fireBoosterLock.SetActive(InitScript.user.fireBooster.count == -1);
		magicBoosterButton.SetActive(InitScript.user.magicBooster.count != -1);
		magicBoosterLock.SetActive(InitScript.user.magicBooster.count == -1);
		// Fills the labels now instead of waiting for a change event.
		BoostersCountChanged();
	}

	/// <summary>
	/// Subscribes here and unsubscribes in OnDisable, so a disabled picker does not update its
	/// labels; InitScript.user must already exist when this object is enabled.
	/// </summary>
	public void OnEnable()
	{
		InitScript.user.OnBoostersChange += BoostersCountChanged;
	}

	public void OnDisable()
	{
		InitScript.user.OnBoostersChange -= BoostersCountChanged;
	}

	public void BoostersCountChanged()
	{
		EditText(fireBoosterLabel, InitScript.user.fireBooster.count);
		EditText(magicBoosterLabel, InitScript.user.magicBooster.count);
		EditText(rainbowBoosterLabel, InitScript.user.rainbowBooster.count);
	}

	public void AddFireBooster()
	{
		if (GamePlay.Instance.GameStatus != GameStatus.Playing || inputLocked)
		{
			return;
		}
		// The lock is taken before the branch checks, so even a press that ends up doing nothing
		// blocks presses for the next 0.5 s.
		LockInput(0.5f);
		// A fire booster already in any of the three catapult slots turns this press into a toggle
		// that removes it.
		if (Catapult.Instance.Ball is Booster_Fire || Catapult.Instance.BallSecond is Booster_Fire || Catapult.Instance.BallBooster is Booster_Fire)
		{
			RemoveFireBooster();
			return;
		}
		// The empty-stock check runs before the other-booster check, so with 0 fire boosters the
		// shop opens even while a different booster is loaded.
		if (InitScript.user.fireBooster.count == 0)
		{
			SoundBase.PlayOneShot(SoundBase.Instance.whoosh);
			((Popup_BoostShop)Popups_Base.Instance.MenuBoostShop).SetBoost(BoosterType.FireBooster);
			Popups_Base.Instance.MenuBoostShop.Show(false);
			return;
		}
		// Only one booster at a time: any Booster in a slot blocks adding another.
		if (Catapult.Instance.Ball is Booster || Catapult.Instance.BallSecond is Booster || Catapult.Instance.BallBooster is Booster)
		{
			return;
		}
		// A count of -1 fails this test, so a press on a locked booster does nothing, and so does
		// a press with no current Ball. The count is not decreased here.
		if (InitScript.user.fireBooster.count > 0 && Catapult.Instance.Ball != null)
		{
			GameObject booster = Instantiate(boosterFire_prefab, Vector3.zero, Quaternion.identity);
			Catapult.Instance.PushBoosterToCatapult(booster.GetComponent<Ball>());
			SoundBase.PlayOneShot(SoundBase.Instance.boosterFireClick, 0.25f);
		}
	}

	/// <summary>
	/// Same order of checks as AddFireBooster, for the rainbow booster.
	/// </summary>
	public void AddRainbowBooster()
	{
		if (GamePlay.Instance.GameStatus != GameStatus.Playing || inputLocked)
		{
			return;
		}
		LockInput(0.5f);
		if (Catapult.Instance.Ball is Booster_Rainbow || Catapult.Instance.BallSecond is Booster_Rainbow || Catapult.Instance.BallBooster is Booster_Rainbow)
		{
			RemoveRainbowBooster();
			return;
		}
		if (InitScript.user.rainbowBooster.count == 0)
		{
			SoundBase.PlayOneShot(SoundBase.Instance.whoosh);
			((Popup_BoostShop)Popups_Base.Instance.MenuBoostShop).SetBoost(BoosterType.RainbowBooster);
			Popups_Base.Instance.MenuBoostShop.Show(false);
			return;
		}
		if (Catapult.Instance.Ball is Booster || Catapult.Instance.BallSecond is Booster || Catapult.Instance.BallBooster is Booster)
		{
			return;
		}
		if (InitScript.user.rainbowBooster.count > 0 && Catapult.Instance.Ball != null)
		{
			GameObject booster = Instantiate(boosterRainbow_prefab, Vector3.zero, Quaternion.identity);
			Catapult.Instance.PushBoosterToCatapult(booster.GetComponent<Ball>());
			SoundBase.PlayOneShot(SoundBase.Instance.boosterClick);
		}
	}

	/// <summary>
	/// Same order of checks as AddFireBooster, written as one else-if chain. It toggles off first,
	/// then opens the shop at 0. Otherwise it loads only if no slot holds a booster, the count is
	/// positive and a current Ball exists.
	/// </summary>
	public void AddMagicBooster()
	{
		if (GamePlay.Instance.GameStatus != GameStatus.Playing || inputLocked)
		{
			return;
		}
		LockInput(0.5f);
		if (Catapult.Instance.Ball is Booster_Magic || Catapult.Instance.BallSecond is Booster_Magic || Catapult.Instance.BallBooster is Booster_Magic)
		{
			RemoveMagicBooster();
		}
		else if (InitScript.user.magicBooster.count == 0)
		{
			SoundBase.PlayOneShot(SoundBase.Instance.whoosh);
			((Popup_BoostShop)Popups_Base.Instance.MenuBoostShop).SetBoost(BoosterType.MagicBooster);
			Popups_Base.Instance.MenuBoostShop.Show(false);
		}
		else if (!(Catapult.Instance.Ball is Booster) && !(Catapult.Instance.BallSecond is Booster) && !(Catapult.Instance.BallBooster is Booster) && InitScript.user.magicBooster.count > 0 && Catapult.Instance.Ball != null)
		{
			GameObject booster = Instantiate(boosterMagic_prefab, Vector3.zero, Quaternion.identity);
			Catapult.Instance.PushBoosterToCatapult(booster.GetComponent<Ball>());
			SoundBase.PlayOneShot(SoundBase.Instance.boosterClick);
		}
	}

	/// <summary>
	/// Unlike the fire, rainbow and magic handlers, this ignores inputLocked and any count and also
	/// runs outside Playing. A WaitForTarget or WaitForFirework status is switched back to Playing
	/// first.
	/// </summary>
	public void AddAliceBooster()
	{
		if (GamePlay.Instance.GameStatus == GameStatus.WaitForTarget || GamePlay.Instance.GameStatus == GameStatus.WaitForFirework)
		{
			GamePlay.Instance.GameStatus = GameStatus.Playing;
		}
		Indicator.Instance.lockIndicator = true;
		GameObject booster = Instantiate(boosterAlice_prefab, Vector3.zero, Quaternion.identity);
		Catapult.Instance.PushBoosterToCatapult(booster.GetComponent<Ball>());
		// SetParent with worldPositionStays false puts the effect at the booster's local origin,
		// so it moves with the booster; its start colour is then tinted.
		GameObject explosion = Instantiate(explosion_prefab, Vector3.zero, Quaternion.identity);
		explosion.transform.SetParent(booster.transform, false);
		ParticleSystem.MainModule main = explosion.GetComponent<ParticleSystem>().main;
		main.startColor = GameColors.colorRed;
		// GetInt returns 0 for a missing key, so the tutorial is created only the first time,
		// after which the flag is stored as 1.
		if (PlayerPrefs.GetInt("Tutorial_aliceBooster") == 0)
		{
			PlayerPrefs.SetInt("Tutorial_aliceBooster", 1);
			GameObject tutorial = (GameObject)Instantiate(Resources.Load("Tutorials/Tutorial_aliceBooster"), gameObject.transform.position, Quaternion.identity);
			tutorial.transform.SetParent(Creator.Instance.Tutorials.transform, false);
		}
	}

	/// <summary>
	/// Same as AddAliceBooster, with a blue tint and its own tutorial flag.
	/// </summary>
	public void AddRabbitBooster()
	{
		if (GamePlay.Instance.GameStatus == GameStatus.WaitForTarget || GamePlay.Instance.GameStatus == GameStatus.WaitForFirework)
		{
			GamePlay.Instance.GameStatus = GameStatus.Playing;
		}
		Indicator.Instance.lockIndicator = true;
		GameObject booster = Instantiate(boosterRabbit_prefab, Vector3.zero, Quaternion.identity);
		Catapult.Instance.PushBoosterToCatapult(booster.GetComponent<Ball>());
		GameObject explosion = Instantiate(explosion_prefab, Vector3.zero, Quaternion.identity);
		explosion.transform.SetParent(booster.transform, false);
		ParticleSystem.MainModule main = explosion.GetComponent<ParticleSystem>().main;
		main.startColor = GameColors.colorBlue;
		if (PlayerPrefs.GetInt("Tutorial_rabbitBooster") == 0)
		{
			PlayerPrefs.SetInt("Tutorial_rabbitBooster", 1);
			GameObject tutorial = (GameObject)Instantiate(Resources.Load("Tutorials/Tutorial_rabbitBooster"), gameObject.transform.position, Quaternion.identity);
			tutorial.transform.SetParent(Creator.Instance.Tutorials.transform, false);
		}
	}

	/// <summary>
	/// Same as AddAliceBooster with a violet tint, except that it leaves Indicator.lockIndicator
	/// unchanged.
	/// </summary>
	public void AddCatBooster()
	{
		if (GamePlay.Instance.GameStatus == GameStatus.WaitForTarget || GamePlay.Instance.GameStatus == GameStatus.WaitForFirework)
		{
			GamePlay.Instance.GameStatus = GameStatus.Playing;
		}
		GameObject booster = Instantiate(boosterCat_prefab, Vector3.zero, Quaternion.identity);
		Catapult.Instance.PushBoosterToCatapult(booster.GetComponent<Ball>());
		GameObject explosion = Instantiate(explosion_prefab, Vector3.zero, Quaternion.identity);
		explosion.transform.SetParent(booster.transform, false);
		ParticleSystem.MainModule main = explosion.GetComponent<ParticleSystem>().main;
		main.startColor = GameColors.colorViolet;
		if (PlayerPrefs.GetInt("Tutorial_catBooster") == 0)
		{
			PlayerPrefs.SetInt("Tutorial_catBooster", 1);
			GameObject tutorial = (GameObject)Instantiate(Resources.Load("Tutorials/Tutorial_catBooster"), gameObject.transform.position, Quaternion.identity);
			tutorial.transform.SetParent(Creator.Instance.Tutorials.transform, false);
		}
	}

	/// <summary>
	/// Only the first fire booster found is removed, checking Ball, then BallSecond, then
	/// BallBooster. CreateBallForBox runs afterwards even when no slot matched.
	/// </summary>
	public void RemoveFireBooster()
	{
		if (Catapult.Instance.Ball is Booster_Fire)
		{
			Catapult.Instance.Ball.Explode();
			Catapult.Instance.Ball = null;
		}
		else if (Catapult.Instance.BallSecond is Booster_Fire)
		{
			Catapult.Instance.BallSecond.Explode();
			Catapult.Instance.BallSecond = null;
		}
		else if (Catapult.Instance.BallBooster is Booster_Fire)
		{
			Catapult.Instance.BallBooster.Explode();
			Catapult.Instance.BallBooster = null;
		}
		Catapult.Instance.CreateBallForBox();
	}

	/// <summary>
	/// Same slot order and follow-up as RemoveFireBooster.
	/// </summary>
	public void RemoveRainbowBooster()
	{
		if (Catapult.Instance.Ball is Booster_Rainbow)
		{
			Catapult.Instance.Ball.Explode();
			Catapult.Instance.Ball = null;
		}
		else if (Catapult.Instance.BallSecond is Booster_Rainbow)
		{
			Catapult.Instance.BallSecond.Explode();
			Catapult.Instance.BallSecond = null;
		}
		else if (Catapult.Instance.BallBooster is Booster_Rainbow)
		{
			Catapult.Instance.BallBooster.Explode();
			Catapult.Instance.BallBooster = null;
		}
		Catapult.Instance.CreateBallForBox();
	}

	/// <summary>
	/// Same slot order and follow-up as RemoveFireBooster.
	/// </summary>
	public void RemoveMagicBooster()
	{
		if (Catapult.Instance.Ball is Booster_Magic)
		{
			Catapult.Instance.Ball.Explode();
			Catapult.Instance.Ball = null;
		}
		else if (Catapult.Instance.BallSecond is Booster_Magic)
		{
			Catapult.Instance.BallSecond.Explode();
			Catapult.Instance.BallSecond = null;
		}
		else if (Catapult.Instance.BallBooster is Booster_Magic)
		{
			Catapult.Instance.BallBooster.Explode();
			Catapult.Instance.BallBooster = null;
		}
		Catapult.Instance.CreateBallForBox();
	}

	/// <summary>
	/// Counts above 9 get the smaller font, and 0 shows + instead of a number. For example, 12
	/// shows 12 at size 28, 0 shows + at 34 and a locked -1 shows -1 at 34.
	/// </summary>
	public void EditText(TextMeshProUGUI label, int count)
	{
		if (count > 9)
		{
			label.fontSize = 28f;
		}
		else
		{
			label.fontSize = 34f;
		}
		if (count == 0)
		{
			label.text = "+";
		}
		else
		{
			label.text = string.Empty + count;
		}
	}
}
