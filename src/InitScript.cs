/*
 * Loads the saved player state from PlayerPrefs into the shared static `user` when the component
 * wakes, writing starter values first if the "Lauched" key is unset. It then starts localization
 * and the other services, resumes the three static timers and subscribes to their events. Each
 * frame it advances the active timers and handles the Android back key for each scene. Other code
 * calls `NewLevelUnlocked`, `TouchedLevel` and `TouchedTimeLockedLevel` through `Instance`.
 * `NewLevelUnlocked` stores the level number in `timerLockedLevel.value`, which
 * `OnTimerLockedLevelComplete` reads back when the timer ends.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using System.Linq;

public class InitScript : MonoBehaviour
{
    private static InitScript _Instance;
    public static InitScript Instance
    {
        // On first access while the field is null, the getter creates a GameObject named
        // "InitScript" and adds this component to it.
        get { return _Instance ?? (_Instance = new GameObject("InitScript").AddComponent<InitScript>()); }
    }

    /// <summary>
    /// Starts with an empty handler, so `UpdateState` can raise it without a null check even when
    /// nobody has subscribed.
    /// </summary>
    public static event VoidEventHandler NeedsUpdateState = () => { };
    
    public static bool sound = false;
    public static bool music = false;
    public static int LifesMax = 5;

    public static Timer timerRefillLife = new Timer("timerRefillLife", 0, 30, 0);
    public static Timer timerLockedLevel = new Timer("timerLockedLevel", 2, 0, 0);
    public static Timer timerVideoAds = new Timer("timerVideoAds", 0, 10, 0);

    public static User user = new User();

    public static Notifications notifications = new Notifications();

    public void Awake()
    {
        // `GetInt` returns 0 for a missing key, so this branch runs only when "Lauched" has never
        // been set. It seeds the starting values and saves them right away. Later launches skip it
        // and schedule the ComeBack notification instead.
        if (PlayerPrefs.GetInt("Lauched") == 0)
        {
            PlayerPrefs.SetInt("Lauched", 1);
            PlayerPrefs.SetInt("Lifes", 5);
            PlayerPrefs.SetInt("Gems", 50);

            PlayerPrefs.SetInt("Elixir1", -1);
            PlayerPrefs.SetInt("Elixir2", -1);
            PlayerPrefs.SetInt("Elixir3", -1);

            PlayerPrefs.SetInt("FireBooster", -1);
            PlayerPrefs.SetInt("MagicBooster", -1);
            PlayerPrefs.SetInt("RainbowBooster", -1);

            PlayerPrefs.SetInt("Music", 0);
            PlayerPrefs.SetInt("Sound", 1);

            PlayerPrefs.SetInt("Tutorial_aliceBooster", 0);
            PlayerPrefs.SetInt("Tutorial_rabbitBooster", 0);
            PlayerPrefs.SetInt("Tutorial_catBooster", 0);
            PlayerPrefs.SetInt("Tutorial_cloudBoss", 0);

            PlayerPrefs.Save();
        }
        else
        {
            Notifications.ScheduleNotification(GameNotificationType.ComeBack);
        }

        //Load data...
        for (int i = 1; i <= LevelsMap.maxLevels; i++)
        {
            // Level keys use a three-digit number, so level 7 reads "Level.007.StarsCount",
            // "Level.007.WinCount" and "Level.007.FailedCount", but its score key is "Score7".
            int stars = PlayerPrefs.GetInt(string.Format("Level.{0:000}.StarsCount", i), 0);
            int score = PlayerPrefs.GetInt("Score" + i, 0);
            int win = PlayerPrefs.GetInt(string.Format("Level.{0:000}.WinCount", i), 0);
            int failed = PlayerPrefs.GetInt(string.Format("Level.{0:000}.FailedCount", i), 0);

            // Only levels with a saved score are loaded, except level 1, which is always loaded.
            // The loop stops at the first level without a score. By then level i-1 has already
            // been added, so the lookup cannot miss. If that previous level has stars, level i is
            // registered with a zero score and zero stars.
            if (PlayerPrefs.HasKey("Score" + i) || i == 1)
            {
                LevelStats stats = new LevelStats();
                stats.score = score;
                stats.stars = stars;
                stats.winCount = win;
                stats.failedCount = failed;
                user.levels.Add(i, stats);
            }
            else
            {
                if (user.levels[i - 1].stars != 0)
                {
                    user.UpdateLevel(i, 0, 0);
                }

                break;
            }
        }
        
        user.gems.count = PlayerPrefs.GetInt("Gems");
        user.lives.count = PlayerPrefs.GetInt("Lifes");
        user.invitedFriends = PlayerPrefs.GetInt("invitedFriends", 0);

        if (PlayerPrefs.HasKey("DailyReward"))
        {
            TimestampInt dailyReward = new TimestampInt();
            dailyReward.count = PlayerPrefs.GetInt("DailyReward");
            dailyReward.timestamp = PlayerPrefs.GetString("DailyReward_TimeStamp");

            user.SetToNewDailyReward(dailyReward);
        }

        string dailyRewardList = PlayerPrefs.GetString("DailyRewardList");

        // With no saved list, the reward list starts as [0] and its timestamp is set one day
        // before now, written as a UTC file-time string.
        if (string.IsNullOrEmpty(dailyRewardList))
        {
            user.dailyRewards = new TimestampList();
            user.dailyRewards.timestamp = DateTime.Now.Subtract(new TimeSpan(1, 0, 0, 0)).ToFileTimeUtc().ToString();
            user.dailyRewards.list = new List<int>();
            user.dailyRewards.list.Add(0);
        }
        else
        {
            user.dailyRewards = JsonUtility.FromJson<TimestampList>(dailyRewardList);
        }

        user.fireBooster.count = PlayerPrefs.GetInt("FireBooster");
        user.magicBooster.count = PlayerPrefs.GetInt("MagicBooster");
        user.rainbowBooster.count = PlayerPrefs.GetInt("RainbowBooster");
        user.elixir1.count = PlayerPrefs.GetInt("Elixir1");
        user.elixir2.count = PlayerPrefs.GetInt("Elixir2");
        user.elixir3.count = PlayerPrefs.GetInt("Elixir3");

        // Timestamps missing from PlayerPrefs default to the string "1".
        user.gems.timestamp = PlayerPrefs.GetString("Gems_TimeStamp", "1");
        user.lives.timestamp = PlayerPrefs.GetString("Lifes_TimeStamp", "1");
        user.levels_timestamp = PlayerPrefs.GetString("Levels_TimeStamp", "1");
        user.fireBooster.timestamp = PlayerPrefs.GetString("FireBooster_TimeStamp", "1");
        user.magicBooster.timestamp = PlayerPrefs.GetString("MagicBooster_TimeStamp", "1");
        user.rainbowBooster.timestamp = PlayerPrefs.GetString("RainbowBooster_TimeStamp", "1");
        user.elixir1.timestamp = PlayerPrefs.GetString("Elixir1_TimeStamp", "1");
        user.elixir2.timestamp = PlayerPrefs.GetString("Elixir2_TimeStamp", "1");
        user.elixir3.timestamp = PlayerPrefs.GetString("Elixir3_TimeStamp", "1");
        
        user.rated = PlayerPrefs.GetInt("Rated", 0);
        user.ratedOnce = PlayerPrefs.GetInt("RatedOnce", -1);

        LocalizationManager.Initialize();

        FBConnect.Instance.Initialize();
        EventsTracker.Instance.Initialize();
        Achievements.Instance.Initialize();

        // Each timer must restore its state here, before `isActive` is read below.
        timerLockedLevel.CheckIfActivated();
        timerRefillLife.CheckIfActivated();
        timerVideoAds.CheckIfActivated();

        if (timerRefillLife.isActive)
        {
            // Lives come from the refill timer's repeat count. For example, repeat = 2 gives 5 -
            // (2 + 1) = 2 lives. The result is clamped to the range 0 to LifesMax.
            user.SetLifes(Mathf.Clamp(LifesMax - (timerRefillLife.repeat + 1), 0, LifesMax));
        }

        timerLockedLevel.OnComplete += OnTimerLockedLevelComplete;
        timerRefillLife.OnComplete += OnTimerRefillLifeComplete;
        timerRefillLife.OnRepeat += OnTimerRefillLifeRepeat;

        string strSdkId = "YOUR_UNITY_ADS_GAME_ID";

        // Ads are initialized only where they are supported and not yet initialized, so running
        // Awake again does not start them twice.
        if (Advertisement.isSupported && !Advertisement.isInitialized)
        {
            Advertisement.Initialize(strSdkId);
        }
    }
    

    void Start()
    {
        // The object is kept across scene loads, so the timers keep running during scene changes.
        DontDestroyOnLoad(gameObject);
        Application.targetFrameRate = 60;
        Input.multiTouchEnabled = false;
        FirebaseManager.CheckAvailability();
        FirebaseManager.FetchRemoteConfig();
    }

    void Update()
    {
        // Only active timers are advanced, and that drives their OnRepeat and OnComplete handlers.
        if (timerRefillLife.isActive) timerRefillLife.Update();
        if (timerLockedLevel.isActive) timerLockedLevel.Update();
        if (timerVideoAds.isActive) timerVideoAds.Update();

        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            // In the game scene, the back key opens the leave menu in non-retry mode. This happens
            // only while play is running, no popup has focus and the leave menu is not already
            // open.
            if ((SceneManager.GetActiveScene() == SceneManager.GetSceneByName("game")) && Popup.isFocused == false && Popups_Base.Instance.MenuLeave.gameObject.activeSelf == false && GamePlay.Instance.GameStatus == GameStatus.Playing)
            {
                (Popups_Base.Instance.MenuLeave as Popup_MenuLeave).SetIsRetry(false);
                Popups_Base.Instance.MenuLeave.Show();
            }

            if ((SceneManager.GetActiveScene() == SceneManager.GetSceneByName("map")) && Popup.isFocused == false)
            {
                Preloading.Instance.LoadScene("menu");
            }

            if ((SceneManager.GetActiveScene() == SceneManager.GetSceneByName("menu")) && Popup.isFocused == false)
            {
                Application.Quit();
            }
        }
    }

    public void OnTimerLockedLevelComplete()
    {
        // `timerLockedLevel.value` holds the level number stored by `NewLevelUnlocked`. The scene
        // re-checks area unlocks only when an `InitScene` instance exists.
        user.LevelTimeUnlock(timerLockedLevel.value);
        LevelsMap.TimeLockEnded(timerLockedLevel.value);

        if (InitScene.Instance != null)
            InitScene.Instance.CheckAreaUnlocked();
    }

    public void OnTimerRefillLifeComplete()
    {
        // Completing the timer restores lives in full. Each repeat adds one life. Both handlers do
        // nothing when lives are already at LifesMax.
        if (user.lives.count < LifesMax)
        {
            user.RestoreLifes();
        }
    }
    
    public void OnTimerRefillLifeRepeat()
    {
        if (user.lives.count < LifesMax)
        {
            user.AddLife();
        }
    }

    public void NewLevelUnlocked(int level)
    {
        user.UpdateLevel(level, 0, 0);

        // For a time-locked level, the old notification is cancelled and the timer invalidated
        // first. The level number is then stored before the timer is scheduled, so the completion
        // handler unlocks the right level.
        if (LevelsMap.timeLockedLevels.Contains(level))
        {
            Notifications.CancelNotification(GameNotificationType.UnlockedLevels);

            timerLockedLevel.Invalidate();
            LevelsMap.showTimeLock = true;
            timerLockedLevel.value = level;
            timerLockedLevel.ScheduleTimer();

            Notifications.ScheduleNotification(GameNotificationType.UnlockedLevels);
        }

        if (LevelsMap.newAreaLevels.Contains(level))
        {
            // The area is the level's position in `newAreaLevels` plus one. For example, the level
            // at index 2 reports area 3.
            int area = Array.IndexOf(LevelsMap.newAreaLevels, level) + 1;
            Achievements.Instance.SetValueAchievement(AchievementType.Unlock7Episodes, area);
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Going to the background schedules the ComeBack notification. Returning to the foreground
        // fetches remote config again.
        if (pauseStatus)
        {
            Notifications.ScheduleNotification(GameNotificationType.ComeBack);
        }
        else
        {
            FirebaseManager.FetchRemoteConfig();
        }
    }

    public static void UpdateState()
    {
        NeedsUpdateState();
    }

    public void TouchedTimeLockedLevel(int number)
    {
        (Popups_Base.Instance.MenuUnlockMoreLevels as Popup_UnlockMoreLevels).Level = number;

        // The popup's level is set even when the popup is not shown because another popup has
        // focus.
        if (!Popup.isFocused)
        {
            Popups_Base.Instance.MenuUnlockMoreLevels.Show();
        }
    }

    public void TouchedLevel(int number)
    {
        Popup popup = Popups_Base.Instance.MenuPlay;
        // The play popup opens only when it is closed, the number is at most maxLevels and no
        // popup has focus. Level data is loaded before the popup is shown. The map is repositioned
        // unless the level is the last unlocked one.
        if (!popup.gameObject.activeSelf && number <= LevelsMap.maxLevels && !Popup.isFocused)
        {
            LevelData.LoadLevel(number);

            if (LevelsMap.Instance != null && number != LevelsMap.lastUnlockedNumber)
            {
                LevelsMap.Instance.SetAnchoredPosition();
            }

            popup.Show();
        }
    }
}
