/*
 * Picks the startup behaviour for the map, game and menu scenes by the active scene's name: it
 * records which scene is current, shows the preloading screen, and starts that scene's background
 * music. On the map scene it also runs a chain of popup checks, where the first check that returns
 * true stops the rest. OnDisable stores the outgoing scene in previousScene, which the next
 * scene's Start and several checks compare against. When the app resumes on the map,
 * CheckAfterBecomeActive alternates between the invite-friends and daily-rewards popups. Awake
 * publishes the instance through the static Instance field.
 */
using Firebase.RemoteConfig;
using SmartLocalization;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class InitScene : MonoBehaviour {

    /// <summary>
    /// Set in Start and read by OnApplicationPause, so resume checks run only while the map is
    /// current.
    /// </summary>
    public static SceneType currentScene;
    /// <summary>
    /// Written by OnDisable as the old scene unloads, then read by the next scene's Start and by
    /// CheckRateOnce to tell where the player came from.
    /// </summary>
    public static SceneType previousScene;

    void Awake()
    {
        Instance = this;
        InitScript.Instance.enabled = true;
    }

    /// <summary>
    /// Per-instance, so it restarts at zero on each scene load; its parity picks the popup in
    /// CheckAfterBecomeActive.
    /// </summary>
    int inviteFriendsCounter = 0;

    // Use this for initialization
    void Start()
    {
        Time.timeScale = 1f;
        switch (SceneManager.GetActiveScene().name)
        {
            //map scene
            case "map":

                currentScene = SceneType.Map;
                Preloading.Instance.ShowPreloading();

                //game lunch first time notifications
                bool result = false;
                // Each check runs only while the earlier ones returned false, so one map load
                // triggers at most one of these, and achievements are checked only when none
                // fired.
                if (!result && CheckUpdate()) result = true;
                if (!result && CheckRateOnce()) result = true;
                if (!result && CheckRate()) result = true;
                if (!result && CheckAreaUnlocked()) result = true;
                if (!result)
                {
                    CheckAchievements();
                }

                // Arriving from the menu runs the same checks as resuming the app.
                if (previousScene == SceneType.Menu) CheckAfterBecomeActive();

                //start map background music
                SoundBase.PlayBackgroundMusic(SoundBase.Instance.bgMap);
                break;                

            //game scene
            case "game":

                currentScene = SceneType.Game;
                Preloading.Instance.ShowPreloading();

                //start game background music
                SoundBase.PlayBackgroundMusic(SoundBase.Instance.bgGame);
                break;
                
            //menu scene
            case "menu":

                currentScene = SceneType.Menu;
                // The menu shows preloading only when entered from the map.
                if (previousScene == SceneType.Map) {
                    Preloading.Instance.ShowPreloading();
                }

                //start menu background music
                SoundBase.PlayBackgroundMusic(SoundBase.Instance.bgMenu);                
                break;
        }
    }

    void OnDisable()
    {
        // The scene name is still readable here, before the next scene's Start reads
        // previousScene.
        switch (SceneManager.GetActiveScene().name)
        {
            case "map":
                previousScene = SceneType.Map;
                break;
            case "game":
                previousScene = SceneType.Game;
                break;
            case "menu":
                previousScene = SceneType.Menu;
                break;
        }
    }

    private bool CheckUpdate()
    {
        string currentServerVersion = String.Empty;
        if (FirebaseManager.IsAvailable())
        {
            if (!FirebaseRemoteConfig.Keys.Contains("version_android"))
            {
                return false;
            }
            currentServerVersion = FirebaseRemoteConfig.GetValue("version_android").StringValue;
        }
        else
        {
            return false;
        }
        // Only the first two dot-separated parts are compared; server "2.5" against client "2.3"
        // shows the popup, while client "3.0" against "2.9" does not. Fewer than two parts on
        // either side means no popup.
        string[] server = currentServerVersion.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
        string[] client = Application.version.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
        if (server.Count() >= 2 && client.Count() >= 2)
        {
            if (int.Parse(client[0]) < int.Parse(server[0]) || int.Parse(client[0]) == int.Parse(server[0]) && int.Parse(client[1]) < int.Parse(server[1]))
            {
                if (Popups_Base.Instance.UpdateApp != null)
                {
                    Popups_Base.Instance.UpdateApp.Show();
                    return true;
                }
            }
        }
        return false;
    }

    private bool CheckRate()
    {
        int checkRated = InitScript.user.rated;
        if (checkRated != 1 && (LevelData.level == 15 || LevelData.level == 30 || LevelData.level == 45) && previousScene == SceneType.Game)
        {
            return false;
        }

        return false;
    }

    private bool CheckRateOnce()
    {
        bool rateEnabled = false;
        if (FirebaseManager.IsAvailable())
        {
            if (!FirebaseRemoteConfig.Keys.Contains("rate_android"))
            {
                return false;
            }
            rateEnabled = FirebaseRemoteConfig.GetValue("rate_android").BooleanValue;
            if (!FirebaseRemoteConfig.Keys.Contains("rate_coins"))
            {
                return false;
            }
            // TryParse writes straight into the popup's static coins field, leaving 0 if the value
            // does not parse.
            int.TryParse(FirebaseRemoteConfig.GetValue("rate_coins").StringValue, out Popup_RateOnce.coins);
        }
        else
        {
            return false;
        }
        if (rateEnabled)
        {
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            string rateOnceDateStr = PlayerPrefs.GetString("RatedOnceDate", string.Empty);
            // The stored date limits the offer to one per calendar day, and only while ratedOnce
            // is below 1, past level 15, just after a game, and with fewer than 30 gems.
            if (today.Equals(rateOnceDateStr) == false && InitScript.user.ratedOnce < 1 && LevelsMap.lastUnlockedNumber > 15 && previousScene == SceneType.Game && InitScript.user.gems.count < 30)
            {
                // The date is saved before showing, so the check returns true and blocks the other
                // popups even when no RateOnce popup exists.
                PlayerPrefs.SetString("RatedOnceDate", today);
                PlayerPrefsSave.Save();
                if (Popups_Base.Instance.RateOnce != null)
                {
                    Popups_Base.Instance.RateOnce.Show();
                }
                return true; //for just rate once until new day - disable other pop-ups
            }
        }
        return false;
    }

    public bool CheckAreaUnlocked()
    {
        // The key uses three digits, so level 7 becomes "Level.007.AreaUnLocked"; setting it to 1
        // makes the popup appear once per area level.
        if (LevelsMap.newAreaLevels.Contains(LevelsMap.lastUnlockedNumber) == false || InitScript.user.IsLevelTimeLocked(LevelsMap.lastUnlockedNumber))
        {
            return false;
        }
        else if (PlayerPrefs.GetInt(string.Format("Level.{0:000}.AreaUnLocked", LevelsMap.lastUnlockedNumber)) != 1)
        {
            PlayerPrefs.SetInt(string.Format("Level.{0:000}.AreaUnLocked", LevelsMap.lastUnlockedNumber), 1);
            PlayerPrefsSave.Save();
            if (Popups_Base.Instance.AreaUnlocked != null)
            {
                Popups_Base.Instance.AreaUnlocked.Show();
            }
            return true;
        }
        return false;        
    }

    public bool CheckDailyRewards()
    {
        DateTime utcTimeNow = NetworkTime.GetUtcTime();
        DateTime dailyRewardsTime = StringToDateTime.ToDateTime(InitScript.user.dailyRewards.timestamp);
        int minLvl = 24;        
        int maxValueOfReward = InitScript.user.dailyRewards.list.Max();
        // deltaDays counts from the device's UTC date, not the network time. With a maximum reward
        // of 28, a last claim 2 days ago gives 30 and passes, while 3 days gives 31 and blocks.
        int deltaDays = (Int32)(DateTime.UtcNow.Date - dailyRewardsTime.Date).TotalDays;

        // Also requires the network time's local date to match the device date, a claim before
        // today's UTC date, a reachable network and a level above 24.
        if (utcTimeNow.ToLocalTime().Date == DateTime.Now.Date && dailyRewardsTime.Date < utcTimeNow.Date && (maxValueOfReward + deltaDays) <= 30 && Application.internetReachability != NetworkReachability.NotReachable && LevelsMap.lastUnlockedNumber > minLvl)
        {
            Popups_Base.Instance.DailyRewards.Show();
            return true;
        }
        return false;
    }

    public bool CheckAchievements()
    {
        // With no achievements waiting to be claimed, no popup is shown and the caller may
        // continue.
        if (Achievements.Instance.GetWaitingToClaimCount() == 0)
        {
            return false;
        }
        else
        {
            Popups_Base.Instance.Achievements.Show();
            return true;
        }
    }

    public static InitScene Instance = null;
    void OnApplicationPause(bool pauseStatus)
    {
        // Runs only on resume (pauseStatus false) while the map is current.
        if (!pauseStatus && currentScene == SceneType.Map)
        {
            CheckAfterBecomeActive();
        }
    }
    #region CheckAfterBecomeActive - OnApplicationPause

    public void CheckAfterBecomeActive()
    {
        // When logged in with friends, even counts show the invite; odd counts try daily rewards
        // and fall back to the invite. For example, call 1 tries rewards and call 2 shows the
        // invite. Without login, only daily rewards are tried.
        inviteFriendsCounter++;
        if (FBConnect.isLoggedIn && FBConnect.Instance.friends.Count > 0)
        {
            if (inviteFriendsCounter % 2 == 0)
            {
                Popups_Base.Instance.InviteFriends.Show();
            }
            else if (!CheckDailyRewards())
            {
                Popups_Base.Instance.InviteFriends.Show();
            }
        }
        else
        {
            CheckDailyRewards();
        }
    }

    #endregion
}
