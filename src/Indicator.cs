/*
 * Drives the combo meter pinned to the left screen edge. AddLevel steps a level up to 6, and each
 * step sets a target fill, particle rate, strike labels and a pulsing scale tween. Update eases
 * the image fill toward that target every frame. Reaching level 6 sets lockIndicator, after which
 * AddLevel, HideIndicator and ShowIndicator return at once while it stays set.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Indicator : MonoBehaviour
{
	public static Indicator Instance;

	public float value;
	public int level;
	private float speed = 2;

	public bool isActive;
	public bool lockIndicator;

	public Animation anim;
	public Image image;
	public ParticleSystem max;

	public GameObject StrikeX3;
	public GameObject StrikeX4;
	public GameObject StrikeX5;

	private float level1Value = 0.158f;
	private float level2Value = 0.288f;
	private float level3Value = 0.415f;
	private float level4Value = 0.544f;
	private float level5Value = 0.675f;
	private float level6Value = 1f;

	/// <summary>
	/// Starts hidden with an empty fill. The meter sits 0.8 units and the strike labels 2.5 units
	/// in from the left edge of the orthographic view.
	/// </summary>
	void Start()
	{
		Instance = this;
		anim = GetComponent<Animation>();
		gameObject.SetActive(false);
		image.fillAmount = 0;

		// Прижимает индикатор к левой стороне экрана
		Camera cam = Camera.main;
		float height = 2f * cam.orthographicSize;
		float width = height * cam.aspect;
		Vector3 posHealth = transform.position;
		posHealth.x = -width / 2 + 0.8f;
		transform.position = posHealth;

		// Прижимает индикатор к левой стороне экрана
		Vector3 posStrikeX3 = StrikeX3.transform.position;
		posStrikeX3.x = -width / 2 + 2.5f;
		StrikeX3.transform.position = posStrikeX3;
		Vector3 posStrikex4 = StrikeX4.transform.position;
		posStrikex4.x = -width / 2 + 2.5f;
		StrikeX4.transform.position = posStrikex4;
		Vector3 posStrikex5 = StrikeX5.transform.position;
		posStrikex5.x = -width / 2 + 2.5f;
		StrikeX5.transform.position = posStrikex5;
	}

	public void AddLevel()
	{
		if(lockIndicator)
		{
			return;
		}

		level++;

		// The wrap to 0 is reached only if the lock set at level 6 has been cleared.
		if(level == 7)
		{
			level = 0;
		}

		if(level > 2)
		{
			SoundBase.PlayOneShot(SoundBase.Instance.comboSuccess);
		}

		// The meter appears on the step to level 3 and hides on the wrap to 0.
		if(isActive == false && level > 2)
		{
			ShowIndicator();
		}
		else if(isActive && level == 0)
		{
			HideIndicator();
		}

		var maxEmission = max.emission;
		switch(level)
		{
			case 1:
				maxEmission.rateOverTime = 1;
				value = level1Value;
				break;
			case 2:
				value = level2Value;
				break;
			case 3:
				maxEmission.enabled = true;

				value = level3Value;
				StrikeX3.SetActive(true);
				break;
			case 4:
				maxEmission.rateOverTime = 15;
				value = level4Value;
				StrikeX4.SetActive(true);
				break;
			case 5:
				maxEmission.rateOverTime = 30;
				value = level5Value;
				StrikeX5.SetActive(true);
				break;
			case 6:
				maxEmission.rateOverTime = 50;
				value = level6Value;
				lockIndicator = true;
				Character.Instance.Attack();
				break;
			default:
				maxEmission.rateOverTime = 0;
				maxEmission.enabled = false;

				break;
		}

		// The pulse grows and quickens with level: level 3 scales to 1.01 over 0.55 s, and level 6
		// to 1.22 over 0.1 s.
		float scale = 0.8f + 0.07f * level;
		float duration = 1 - 0.15f * level;

		// The previous endless yoyo tween is killed before the next one starts.
		transform.DOKill();
		transform.DOScale(new Vector3(scale, scale, 1), duration).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
	}

	public void HideIndicator()
	{
		if(lockIndicator)
		{
			return;
		}

		// The failure sound and sad reaction play only for levels 3 to 5 during Playing.
		if(level > 2 && level < 6 && GamePlay.Instance.GameStatus == GameStatus.Playing)
		{
			SoundBase.PlayOneShot(SoundBase.Instance.comboFailed);
			Character.Instance.Sad();
		}

		HideIndicatorForce();
	}

	public void HideIndicatorForce()
	{
		// Value and level are always zeroed; the hide animation, tween kill and particle stop run
		// only when the meter is shown.
		value = 0;
		level = 0;

		if(isActive == false)
		{
			return;
		}

		anim.Play("indicator_hide");
		isActive = false;
		transform.DOKill();

		var maxEmission = max.emission;
		maxEmission.enabled = false;

		Character.Instance.HideLogo();
	}

	public void ShowIndicator()
	{
		if(lockIndicator)
		{
			return;
		}
		gameObject.SetActive(true);
		anim.Play("indicator_show");
		isActive = true;
	}

	void HideSelf()
	{
		image.fillAmount = 0;
		gameObject.SetActive(false);
	}

	void HideValue()
	{
		value = 0;
		level = 0;
	}

	void Update()
	{
		// Closes deltaTime times 2 of the remaining gap each frame, so the fill approaches value
		// without overshooting while that factor stays below 1.
		image.fillAmount = Mathf.Lerp(image.fillAmount, value, Time.deltaTime * speed);
	}
}
