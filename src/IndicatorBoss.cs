/*
 * Drives the boss meter pinned 0.8 units in from the right screen edge. It fills in maxLevel
 * steps, and only while the boss object is active. At maxLevel it locks catapult input, schedules
 * the boss's attack animation and attack by name at 0.5 s and 0.75 s, and hides itself at 1 s.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class IndicatorBoss : MonoBehaviour
{
	public static IndicatorBoss Instance;

	public float value;
	public int level;
	public int maxLevel = 10;
	private float speed = 2;

	public bool isActive;

	public Boss boss;
	public Animation anim;
	public Image image;
	public ParticleSystem max;

	void Start()
	{
		Instance = this;
		anim = GetComponent<Animation>();
		gameObject.SetActive(false);
		image.fillAmount = 0;

		// Прижимает индикатор к правой стороне экрана
		Camera cam = Camera.main;
		float height = 2f * cam.orthographicSize;
		float width = height * cam.aspect;
		Vector3 posIndicator = transform.position;
		posIndicator.x = width / 2 - 0.8f;
		transform.position = posIndicator;
	}

	public void AddLevel()
	{
		if(boss.gameObject.activeSelf == false)
		{
			return;
		}

		level++;

		// The level wraps to 0 above maxLevel; the meter first shows at level 2.
		if(level > maxLevel)
		{
			level = 0;
		}

		var maxEmission = max.emission;

		if(isActive == false && level > 1)
		{
			ShowIndicator();
			maxEmission.enabled = true;
		}
		else if(isActive && level == 0)
		{
			HideIndicator();
		}

		// The fill is level over maxLevel, so 4 of 10 gives 0.4 and a particle rate of 10.
		value = (float) level / (float) maxLevel / 1f;
		maxEmission.rateOverTime = value * 25f;

		if(level == maxLevel)
		{
			SoundBase.PlayOneShot(SoundBase.Instance.indicator);
			Catapult.Instance.LockInput();
			boss.Invoke("AttackAnimation", 0.5f);
			boss.Invoke("Attack", 0.75f);
			Invoke("HideIndicator", 1f);
		}

		// The pulse speeds up with level down to 0.1 s, the combo meter's fastest, so a maxLevel
		// of 7 or more still pulses. The previous endless tween is killed first.
		float scale = 0.8f + 0.07f * level;
		float duration = Mathf.Clamp(1 - 0.15f * level, 0.1f, 1f);

		transform.DOKill();
		transform.DOScale(new Vector3(scale, scale, 1), duration)
			.SetEase(Ease.Linear)
			.SetLoops(-1, LoopType.Yoyo);
	}

	public void HideIndicator()
	{
		if(isActive == false)
		{
			return;
		}

		anim.Play("indicator_hide");
		value = 0;
		level = 0;
		isActive = false;
		// Kills the endless pulse tween that AddLevel started.
		transform.DOKill();

		var maxEmission = max.emission;
		maxEmission.enabled = false;
	}

	public void ShowIndicator()
	{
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
		// Eases the fill toward value, as in the combo meter.
		image.fillAmount = Mathf.Lerp(image.fillAmount, value, Time.deltaTime * speed);
	}
}
