/*
 * Runs one level's match state as a singleton, tracking score, stars, shots left, collected
 * targets and the combo count. Its property setters push each change to labels, sounds and
 * effects. Setting GameStatus drives the flow: Start sets Starting, and a move to PreTutorial
 * shows the tutorial and schedules StartGame. Win or GameOver start the coroutines that clear the
 * board, wait for falling balls and open a result popup. The combo count moves three rows of bug
 * figures in and out and raises both indicators, and other components reach this object through
 * Instance.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EZ_Pooling;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GamePlay : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so other components can use it from their Start; Unity does not guarantee
	/// the order of Awake calls across objects.
	/// </summary>
	public static GamePlay Instance;
	public TargetIcon Target_Icon;

	public ParticleSystem Target_Particles;

	public int TotalTargets;
	public string[] catapultColorsQueue;

	public int Stars;

	/// <summary>
	/// Raised once per frame from Update. It starts as an empty delegate so it can be called with
	/// no subscribers and no null check.
	/// </summary>
	public event VoidEventHandler UpdateState = () => { };

	public GameObject popupScore;
	public GameObject popupScoreBug;
	public GameObject popupScoreSmall;
	public GameObject popupHugeHit;
	/// <summary>
	/// Records which boosters and elixirs count as used this level; ShowElixirs sets the elixir
	/// entries to true.
	/// </summary>
	public Dictionary<BoosterType, bool> boostersUsage = new Dictionary<BoosterType, bool> {
		{ BoosterType.RainbowBooster, false },
		{ BoosterType.FireBooster, false },
		{ BoosterType.MagicBooster, false },
		{ BoosterType.Elixir1, false },
		{ BoosterType.Elixir2, false },
		{ BoosterType.Elixir3, false }
	};

	/// <summary>
	/// Index of the bug currently shown from bugs1, bugs2 and bugs3, or -1 when that row shows
	/// none; ComboCountChanged advances or clears these.
	/// </summary>
	public int bug1 = -1;
	public int bug2 = -1;
	public int bug3 = -1;

	public Bug[] bugs1;
	public Bug[] bugs2;
	public Bug[] bugs3;

	/// <summary>
	/// Static, so these flags carry over between scene loads; ShowElixirs resets each one to false
	/// when it shows that elixir's logo.
	/// </summary>
	public static bool showElixir1;
	public static bool showElixir2;
	public static bool showElixir3;
	public GameObject elixir1Logo;
	public GameObject elixir2Logo;
	public GameObject elixir3Logo;

	public GameObject winAnimation;

	public int Score
	{
		get { return _Score; }
		// Every assignment, even of an unchanged value, refreshes the label, the progress bar and
		// the star count through ScoreChanged.
		set
		{
			_Score = value;
			ScoreChanged();
		}
	}
	private int _Score;

	public int LimitAmount
	{
		get { return _LimitAmount; }
		set
		{
			// When shots left rise from below 4, the catapult loads a ball 0.1 s later; for
			// example, going from 0 to 3 refills an empty catapult.
			if(_LimitAmount < 4 && _LimitAmount < value && Catapult.Instance != null)
			{
				Catapult.Instance.Invoke(Strings.CreateBallForBox, 0.1f);
			}

			// Only increases are added to LimitAmountCatapult; decreases leave it as it is.
			if(value > _LimitAmount)
			{
				Instance.LimitAmountCatapult += value - _LimitAmount;
			}

			_LimitAmount = value;
			LimitAmountChanged();
		}
	}
	private int _LimitAmount;

	public int LimitAmountCatapult;

	public int TargetCounter
	{
		get { return _TargetCounter; }
		set
		{
			// Particles play only when the count rises while GameStatus is not Starting, so
			// assignments made during Starting stay silent.
			if(_TargetCounter < value && GameStatus != GameStatus.Starting)
			{
				Target_Particles.Play();
			}

			_TargetCounter = value;
			TargetCounterChanged();
		}
	}
	private int _TargetCounter;
	public int preTargetCounter;

	public int ComboCount
	{
		get { return _ComboCount; }
		set
		{
			_ComboCount = value;
			// Each assignment starts its own ComboCountChanged coroutine, which reads ComboCount
			// at the end of the frame. Several assignments in one frame therefore all act on the
			// last value.
			StartCoroutine(ComboCountChanged());
		}
	}

	/// <summary>
	/// StartGame writes this field directly so it can reset the combo without starting
	/// ComboCountChanged.
	/// </summary>
	[SerializeField]
	private int _ComboCount;

	public TextMeshProUGUI Label_Moves;
	public TextMeshProUGUI Label_Score;
	public TextMeshProUGUI Label_Targets;

	public GameStatus GameStatus
	{
		get { return _GameStatus; }
		set
		{
			if(_GameStatus != value)
			{
				// The tutorial branch runs only on the change from Starting to PreTutorial, and
				// StartGame follows by Invoke 3.5 s later.
				if(value == GameStatus.PreTutorial && _GameStatus == GameStatus.Starting)
				{
					ShowPreTutorial();
					Invoke("StartGame", 3.5f);
				}

				_GameStatus = value;
			}

			// Win and GameOver are tested outside the change check, so assigning either one again
			// starts its coroutine again.
			if(value == GameStatus.Win)
			{
				StartCoroutine(WinAction());
			}

			if(value == GameStatus.GameOver)
			{
				StartCoroutine(LoseAction());
			}
		}
	}

	[SerializeField]
	private GameStatus _GameStatus;

	public bool testMode;

	private void Awake()
	{
		Instance = this;

		// The TestMode key is deleted and saved at once, so it applies to one scene load only. It
		// loads the level stored under OpenLevel (default 1), and no life is spent; otherwise
		// entering a level spends one life.
		if(PlayerPrefs.HasKey("TestMode"))
		{
			PlayerPrefs.DeleteKey("TestMode");
			PlayerPrefs.Save();

			testMode = true;
			LevelData.LoadLevel(PlayerPrefs.GetInt("OpenLevel", 1));
		}
		else
		{
			InitScript.user.SpendLife(1);
		}
	}

	private void Start()
	{
		// Time.timeScale is static and outlives scene changes, so it is set back to 1 here.
		Time.timeScale = 1f;

		GameStatus = GameStatus.Starting;
	}

	private void Update()
	{
		UpdateState();
	}

	private void ShowPreTutorial()
	{
		Popups_Base.Instance.MenuPreTutorial.Show(false);
		Catapult.Instance.Moves.SetActive(true);

		Pot[] cups = Creator.Instance.Cups.GetComponentsInChildren<Pot>();
		foreach(var cup in cups)
		{
			cup.ChangeCupLayerOrder();
		}
	}

	/// <summary>
	/// Runs by Invoke from the GameStatus setter. It switches to Playing, loads the catapult, locks
	/// input for 0.5 s and resets the combo and bug rows.
	/// </summary>
	public void StartGame()
	{
		GameStatus = GameStatus.Playing;

		// Levels 6, 19 and 24 each preload one booster ball (rainbow, fire, magic) into the
		// catapult, created with spendBooster set to false.
		if(LevelData.level == 6)
		{
			GameObject rainbowBall = Instantiate(BoostersPicker.Instance.boosterRainbow_prefab,
				Vector3.zero, Quaternion.identity);
			rainbowBall.GetComponent<Booster_Rainbow>().spendBooster = false;
			Catapult.Instance.PushBoosterToCatapult(rainbowBall.GetComponent<Ball>());
		}
		if(LevelData.level == 19)
		{
			GameObject fireBall = Instantiate(BoostersPicker.Instance.boosterFire_prefab,
				Vector3.zero, Quaternion.identity);
			fireBall.GetComponent<Booster_Fire>().spendBooster = false;
			Catapult.Instance.PushBoosterToCatapult(fireBall.GetComponent<Ball>());
		}
		if(LevelData.level == 24)
		{
			GameObject mgcBall = Instantiate(BoostersPicker.Instance.boosterMagic_prefab,
				Vector3.zero, Quaternion.identity);
			mgcBall.GetComponent<Booster_Magic>().spendBooster = false;
			Catapult.Instance.PushBoosterToCatapult(mgcBall.GetComponent<Ball>());
		}

		Catapult.Instance.CreateBallForBox();
		Catapult.Instance.LockInput(0.5f);

		// Rows 1 and 2 start with their first bug shown and row 3 starts hidden; this is the
		// starting state ComboCountChanged steps from.
		_ComboCount = 0;
		bug1 = 0;
		bug2 = 0;
		bug3 = -1;
		bugs1[0].MoveIn();
		bugs2[0].MoveIn();

		StartCoroutine(ShowElixirs());
	}

	private IEnumerator ShowElixirs()
	{
		// Levels 13, 30 and 15 leave Elixir1, Elixir2 and Elixir3 out of boostersUsage, though the
		// logos below still show there.
		if(showElixir1 && LevelData.level != 13)
		{
			boostersUsage[BoosterType.Elixir1] = true;
		}
		if(showElixir2 && LevelData.level != 30)
		{
			boostersUsage[BoosterType.Elixir2] = true;
		}
		if(showElixir3 && LevelData.level != 15)
		{
			boostersUsage[BoosterType.Elixir3] = true;
		}

		// Each logo that shows waits 2 s before the next, so all three flags show logos at 0, 2
		// and 4 s.
		if(showElixir1)
		{
			showElixir1 = false;
			elixir1Logo.SetActive(true);
			yield return new WaitForSeconds(2f);
		}

		if(showElixir2)
		{
			showElixir2 = false;
			elixir2Logo.SetActive(true);
			yield return new WaitForSeconds(2f);
		}

		if(showElixir3)
		{
			showElixir3 = false;
			elixir3Logo.SetActive(true);
			yield return new WaitForSeconds(2f);
		}
	}

	IEnumerator ComboCountChanged()
	{
		yield return new WaitForEndOfFrame();

		if(ComboCount > 0)
		{
			Indicator.Instance.AddLevel();
			IndicatorBoss.Instance.AddLevel();

			// A positive count advances the row with the lowest index, with ties going to row 1,
			// then row 2. That row swaps its current bug out and the next one in, up to index 2.
			// After StartGame (0, 0, -1) row 3 is lowest and shows bugs3[0]; the next two steps
			// raise row 1 and then row 2. Once the lowest row is already at 2, nothing moves.
			if(bug1 <= bug2 && bug1 <= bug3)
			{
				if(bug1 + 1 < 3)
				{
					if(bug1 >= 0)
					{
						bugs1[bug1].MoveOut();
					}
					bug1 += 1;
					bugs1[bug1].MoveIn();
				}
			}
			else if(bug2 <= bug1 && bug2 <= bug3)
			{
				if(bug2 + 1 < 3)
				{
					if(bug2 >= 0)
					{
						bugs2[bug2].MoveOut();
					}
					bug2 += 1;
					bugs2[bug2].MoveIn();
				}
			}
			else if(bug3 <= bug1 && bug3 <= bug2)
			{
				if(bug3 + 1 < 3)
				{
					if(bug3 >= 0)
					{
						bugs3[bug3].MoveOut();
					}
					bug3 += 1;
					bugs3[bug3].MoveIn();
				}
			}
		}
		else
		{
			// Zero hides only the combo meter and clears only the row with the highest index,
			// again with ties going to row 1 first. If that row is at -1, nothing changes.
			Indicator.Instance.HideIndicator();

			if(bug1 >= bug2 && bug1 >= bug3)
			{
				if(bug1 >= 0)
				{
					bugs1[bug1].MoveOut();
					bug1 = -1;
				}
			}
			else if(bug2 >= bug1 && bug2 >= bug3)
			{
				if(bug2 >= 0)
				{
					bugs2[bug2].MoveOut();
					bug2 = -1;
				}
			}
			else if(bug3 >= bug1 && bug3 >= bug2)
			{
				if(bug3 >= 0)
				{
					bugs3[bug3].MoveOut();
					bug3 = -1;
				}
			}
		}
	}

	public void EndOfMove()
	{
		// Freeze timers tick down before Ball_Shooting shoots.
		Ball_Freeze.DecreaseFreezeTime();
		Ball_Shooting.Shoot();
	}

	public void CheckEndGame()
	{
		// Acts only in WaitForTarget. With shots left, it returns to Playing, resets launching and
		// loads a ball. With none left, the game ends unless the combo meter is locked at level 6,
		// in which case the status stays WaitForTarget.
		if(GameStatus == GameStatus.WaitForTarget)
		{
			if(LimitAmount > 0)
			{
				GameStatus = GameStatus.Playing;
				Catapult.Instance.launching = 0;
				Catapult.Instance.CreateBallForBox();
			}
			else if(Indicator.Instance.lockIndicator == false)
			{
				GameStatus = GameStatus.GameOver;
			}
		}
	}

	public void CheckEndGameFromFirework()
	{
		if(GameStatus == GameStatus.WaitForFirework)
		{
			// The earlier pending check is cancelled first, so only one CheckEndGame, 0.5 s from
			// now, stays scheduled.
			GameStatus = GameStatus.WaitForTarget;

			Instance.CancelInvoke(Strings.CheckEndGame);
			Instance.Invoke(Strings.CheckEndGame, 0.5f);
		}
	}

	private IEnumerator WinAction()
	{
		winAnimation.SetActive(true);

		// Expects each bug array to hold at least three entries.
		for(int i = 0; i < 3; i++)
		{
			bugs1[i].MoveOut();
			bugs2[i].MoveOut();
			bugs3[i].MoveOut();
		}

		Character.Instance.Happy(true);
		Boss.Instance.Lost();
		Indicator.Instance.HideIndicator();
		IndicatorBoss.Instance.HideIndicator();

		// Each ball the catapult still holds is exploded and its slot cleared.
		if(Catapult.Instance.Ball != null)
		{
			Catapult.Instance.Ball.Explode();
			Catapult.Instance.Ball = null;
		}
		if(Catapult.Instance.BallSecond != null)
		{
			Catapult.Instance.BallSecond.Explode();
			Catapult.Instance.BallSecond = null;
		}
		if(Catapult.Instance.BallBooster != null)
		{
			Catapult.Instance.BallBooster.Explode();
			Catapult.Instance.BallBooster = null;
		}

		SoundBase.StopBackgroundMusic();
		SoundBase.PlayOneShot(SoundBase.Instance.levelFinished);

		MeshObject[] balls = Creator.Instance.Balls.GetComponentsInChildren<MeshObject>();
		foreach(var ball in balls)
		{
			if(ball != null && ball.mesh != null)
			{
				// Board balls start falling, except targets in Rounded mode.
				if(LevelData.mode != ModeGame.Rounded || !ball.isTarget)
				{
					ball.SetActionDelay(0, false);
					ball.RemoveFromMeshPointOnStartFalling();
				}
			}
		}

		if(LevelData.mode == ModeGame.Rounded)
		{
			yield return new WaitForSeconds(2f);
		}
		else
		{
			yield return new WaitForSeconds(3f);
		}

		// Leftover shots are pushed out by the catapult, with 2 s more allowed for them.
		if(_LimitAmount > 0)
		{
			StartCoroutine(Catapult.Instance.PushBallsAfterWin());
			yield return new WaitForSeconds(2f);
		}

		float time = 0;
		WaitForSeconds delay = new WaitForSeconds(0.1f);
		// Polls every 0.1 s until NewBalls has no MeshObject children. The wait gives up after
		// about 300 polls (roughly 30 s) even if balls remain.
		while(Creator.Instance.NewBalls.GetComponentsInChildren<MeshObject>().Count() > 0 && time < 30)
		{
			time += 0.1f;

			yield return delay;
		}

		// Test mode gets no life back, matching Awake, where it spent none.
		if(!testMode)
		{
			InitScript.user.AddLife(1, true);
		}

		// update this level state
		InitScript.user.UpdateLevel(LevelData.level, Stars, Score);

		// The next level unlocks only if it has no saved entry yet and at least one star was
		// earned.
		if(!InitScript.user.levels.ContainsKey(LevelData.level + 1) && Stars > 0)
		{
			// this will unlock next level
			InitScript.Instance.NewLevelUnlocked(LevelData.level + 1);
		}

		Popups_Base.Instance.MenuYouWon.Show(false);
	}

	/// <summary>
	/// Sets both reactions, waits 0.5 s, then waits as WinAction does for NewBalls to empty. After
	/// that it opens one of two popups, chosen by the rainbow booster count.
	/// </summary>
	private IEnumerator LoseAction()
	{
		Character.Instance.Sad();
		Boss.Instance.Won();

		yield return new WaitForSeconds(0.5f);
		
		float time = 0;
		WaitForSeconds delay = new WaitForSeconds(0.1f);
		while(Creator.Instance.NewBalls.GetComponentsInChildren<MeshObject>().Count() > 0 && time < 30)
		{
			time += 0.1f;
			yield return delay;
		}

		if(InitScript.user.rainbowBooster.count >= 0)
		{
			Popups_Base.Instance.MenuPreGameOver.Show(false);
		}
		else
		{
			Popups_Base.Instance.MenuOutOfBalls.Show(false);
		}
	}

	private void ScoreChanged()
	{
		Label_Score.text = string.Empty + Score;
		ProgressBarScript.Instance.UpdateDisplay(Score);

		// Progress bar
		if(Score >= LevelData.star1 && Stars <= 0)
		{
			Stars = 1;
		}
		if(Score >= LevelData.star2 && Stars <= 1)
		{
			Stars = 2;
		}
		if(Score >= LevelData.star3 && Stars <= 2)
		{
			Stars = 3;
		}
	}

	private void LimitAmountChanged()
	{
		// Negative counts are shown as 0.
		if(LimitAmount > 0)
		{
			Label_Moves.text = string.Empty + LimitAmount;
		}
		else
		{
			Label_Moves.text = "0";
		}

		// "red blink"
		if(LimitAmount <= 5)
		{
			Label_Moves.color = Color.red;

			if(Label_Moves.gameObject.GetComponent<Animation>().isPlaying == false)
			{
				Label_Moves.gameObject.GetComponent<Animation>().Play();
			}
		}
		else
		{
			Label_Moves.color = Color.white;
			Label_Moves.gameObject.GetComponent<Animation>().Stop();
			Label_Moves.transform.localScale = new Vector3(0.004f, 0.004f, 0);
		}

		// fifth
		if(LimitAmount == 5 && Instance.GameStatus == GameStatus.Playing)
		{
			SoundBase.PlayOneShot(SoundBase.Instance.last5Balls);
		}
	}

	public void TargetCounterChanged()
	{
		// Once Win is set, later changes skip the label and the win check.
		if(GameStatus == GameStatus.Win)
		{
			return;
		}

		// Shows the count clamped to 0..TotalTargets, so 7 with a total of 5 reads 5/5.
		Label_Targets.text = string.Empty + Mathf.Clamp(TargetCounter, 0, TotalTargets) +
							 "/" + TotalTargets;

		// With TotalTargets at 0, the level never wins here.
		if(TargetCounter >= TotalTargets &&
			TotalTargets > 0)
		{
			GameStatus = GameStatus.Win;
		}
	}

	public void IncreaseTargetCounter()
	{
		SoundBase.PlayOneShot(SoundBase.Instance.star, 0.5f);
		// Increments through the property, so the particles and the win check both run.
		Instance.TargetCounter++;
	}

	public void PopupScore(int value, Vector3 pos)
	{
		// update score
		if(value == 0)
		{
			return;
		}

		Score += value;

		// A new popup is parented under Creator's Other and destroyed after 1 s.
		GameObject textpop = Instantiate(popupScore, pos, Quaternion.identity);

		textpop.transform.GetComponentInChildren<TextMeshProUGUI>().text = string.Empty + value;

		textpop.transform.SetParent(Creator.Instance.Other.transform);
		textpop.transform.localScale = Vector3.one;
		Destroy(textpop, 1f);
	}

	public IEnumerator PopupScoreSmall(int value, MeshPoint snap)
	{
		// After 0.05 s, it adds the value even when zero and spawns a pooled popup that follows
		// the given mesh point; the popup is not destroyed here.
		yield return new WaitForSeconds(0.05f);

		// update score
		Score += value;

		GameObject textpop = EZ_PoolManager.Spawn(popupScoreSmall.transform, snap.transform.position, Quaternion.identity).gameObject;
		textpop.GetComponent<PopupSnapToMeshPoint>().snap = snap.gameObject;

		textpop.transform.GetComponentInChildren<TextMeshProUGUI>().text = value.ToString();
		textpop.transform.SetParent(Creator.Instance.Other.transform);
		textpop.transform.localScale = Vector3.one;
	}

	public IEnumerator PopupHugeHit(Vector3 pos, MeshPoint snap = null)
	{
		// The delay is the mesh point's actionDelay plus 0.05 s when a point is given, else 0.05
		// s.
		if(snap == null)
		{
			yield return new WaitForSeconds(0.05f);
		}
		else
		{
			yield return new WaitForSeconds(snap.actionDelay + 0.05f);
		}


		GameObject textpop = Instantiate(popupHugeHit, pos, Quaternion.identity);

		textpop.transform.SetParent(Creator.Instance.Other.transform);
		textpop.transform.localScale = Vector3.one;

		// ограничиваем положение попапа относительно экрана
		Camera cam = Camera.main;
		// Keeps x 1.5 units inside each side and y at least 3 units below the top, with no lower
		// limit. For size 5 and aspect 0.5, height is 10 and width 5, so x stays in [-1, 1] and y
		// at most 2.
		float height = 2f * cam.orthographicSize;
		float width = height * cam.aspect;
		if(pos.x < -width / 2f + 1.5f)
		{
			pos.x = -width / 2f + 1.5f;
		}
		if(pos.x > width / 2f - 1.5f)
		{
			pos.x = width / 2f - 1.5f;
		}
		if(pos.y > height / 2f - 3f)
		{
			pos.y = height / 2f - 3f;
		}

		textpop.transform.position = pos;

		// Each call adds one toward the huge-hit achievement.
		Achievements.Instance.IncreaseAchievement(AchievementType.Make75HugeHits, 1);
	}
}
