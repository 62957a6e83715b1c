/*
 * Holds one player's profile: gems, lives, boosters, daily rewards, level progress and rating
 * flags. It keeps three copies in step: the in-memory fields, Unity PlayerPrefs, and a remote
 * store reached through FBConnect.Instance. Most mutators change a count, stamp it with the
 * current time as a file-time string, write PlayerPrefs, call PlayerPrefsSave.Save, raise a change
 * event and push JSON to the remote store. The Set loaders take remote values with their own
 * timestamps, write them locally and pass saveToFB false so nothing is echoed back. Lives also
 * drive InitScript.timerRefillLife and a scheduled notification, and spending feeds Achievements
 * and EventsTracker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class User
{
    public string username;
    public string email;
    /// <summary>
    /// Last value passed to SetRated, mirrored under the "Rated" PlayerPrefs key and the remote
    /// "rated" child.
    /// </summary>
    public int rated;
    /// <summary>
    /// Starts at -1 and keeps that value until SetRatedOnce or a direct assignment changes it.
    /// </summary>
    public int ratedOnce = -1;
    /// <summary>
    /// Set to 1 by SetInvitedFriends; nothing in this class resets it.
    /// </summary>
    public int invitedFriends;

    //in-app items
    public TimestampInt lives;
    /// <summary>
    /// Each TimestampInt pairs a count with the file-time string of its last change. The timestamp
    /// is rewritten on every save, either with the current time or with the loaded one.
    /// </summary>
    public TimestampInt gems;
    /// <summary>
    /// Holds the collected reward entries plus their own timestamp; the Daily Reward region shows
    /// how the list is seeded.
    /// </summary>
    public TimestampList dailyRewards;
    public TimestampInt elixir1;
    public TimestampInt elixir2;
    public TimestampInt elixir3;
    public TimestampInt fireBooster;
    public TimestampInt magicBooster;
    public TimestampInt rainbowBooster;

    //levels
    public string levels_timestamp;
    /// <summary>
    /// Keyed by level number. A level counts as unlocked exactly when it has an entry here (see
    /// IsLevelLocked). SetLevels fills it from 1 upward and UpdateLevel extends it.
    /// </summary>
    public Dictionary<int, LevelStats> levels;

    /// <summary>
    /// Each event starts with an empty delegate, so the Invoke calls in the save methods work even
    /// with no subscribers.
    /// </summary>
    public event VoidEventHandler OnGemsChange = delegate (){};
    public event VoidEventHandler OnLivesChange = delegate (){};
    public event VoidEventHandler OnBoostersChange = delegate (){};

    /// <summary>
    /// Only the levels dictionary is created here; the TimestampInt and TimestampList fields keep
    /// their defaults until loaders or callers fill them.
    /// </summary>
    public User()
	{
        levels = new Dictionary<int, LevelStats>();
    }

    #region Gems
    /// <summary>
    /// Method that sets the gems count from the firebase loading function
    /// </summary>
    /// <param name="dataGems"></param>
    public void SetGems(TimestampInt dataGems)
    {
        // The loaded count is taken as is, with no clamping.
        gems.count = dataGems.count;

        // Keeps the loaded timestamp rather than a fresh one, and passes false so the value just
        // read from the remote store is not written back to it.
        SaveGems(dataGems.timestamp, false);
    }

    /// <summary>
    /// Method that adds gems count every time the shop bought 
    /// </summary>
    /// <param name="count"></param>
    public void AddGems(int count)
    {
        gems.count += count;

        // Current time as a Windows file time (100-nanosecond ticks since 1601, UTC), written as a
        // decimal string. Every fresh timestamp in this class is built the same way.
        SaveGems(DateTime.Now.ToFileTimeUtc().ToString());
    }

    /// <summary>
    /// Method that substract the gems count for after-level bought in-game
    /// </summary>
    /// <param name="count"></param>
    public void SpendGems(int count)
    {
        gems.count -= count;

        SaveGems(DateTime.Now.ToFileTimeUtc().ToString());
        // Both thresholds receive the same amount; for example, spending 50 gems adds 50 to each
        // counter.
        Achievements.Instance.IncreaseAchievement(AchievementType.Spent300Coins, count);
        Achievements.Instance.IncreaseAchievement(AchievementType.Spent750Coins, count);
    }

    /// <summary>
    /// Method that saves the timestamp and the count in the player prefs, updates the UI if needed and syncs the facebook data
    /// </summary>
    /// <param name="timestamp"></param>
    private void SaveGems(string timestamp, bool saveToFB = true)
    {
        // The timestamp is set before the PlayerPrefs writes, so the stored pair and the pushed
        // JSON carry the same value.
        gems.timestamp = timestamp;

        PlayerPrefs.SetInt("Gems", gems.count);
        PlayerPrefs.SetString("Gems_TimeStamp", gems.timestamp);
        PlayerPrefsSave.Save();

        // The event fires after local storage is written, so handlers reading gems or PlayerPrefs
        // see the new value.
        OnGemsChange.Invoke();

        if (saveToFB)
        {
            // The whole gems object, count and timestamp, is serialised with JsonUtility and sent
            // under the "gems" child.
            FBConnect.Instance.UpdateChild("gems", JsonUtility.ToJson(gems));
        }
    }
    #endregion

    #region Lives
    /// <summary>
    /// Method that sets the lives count (never below zero)
    /// </summary>
    public void SetLifes(int count)
    {
        // An equal count is a no-op, with no save and no event. A negative request is clamped, so
        // SetLifes(-2) from 3 stores 0.
        if(lives.count != count)
        {
            lives.count = count;
            if (lives.count < 0)
            {
                lives.count = 0;
            }

            // Unlike the other lives methods, this one leaves the refill timer and the
            // notification alone.
            SaveLives(DateTime.Now.ToFileTimeUtc().ToString());
        }
    }

    /// <summary>
    /// Method that sets the lives count from the firebase loading function
    /// </summary>
    /// <param name="dataLives"></param>
    public IEnumerator SetLifes(TimestampInt dataLives)
    {
        // This is a coroutine and must be started with StartCoroutine. While the game scene is
        // current it polls every quarter second, so a loaded value never replaces lives mid-level;
        // the rest runs once another scene is current.
        while(InitScene.currentScene == SceneType.Game)
        {
            //if game scene is playing, wait the level to complete
            yield return new WaitForSeconds(0.25f);
        }
        lives.count = dataLives.count;
        if (lives.count < 0)
        {
            lives.count = 0;
        }

        // Saved with the loaded timestamp and no push back.
        SaveLives(dataLives.timestamp, false);

        // The timer and notification are cleared before being rebuilt, so entries from the
        // previous count do not stack on top of the new ones.
        InitScript.timerRefillLife.Invalidate();
        Notifications.CancelNotification(GameNotificationType.RefilledLives);

        if (lives.count < InitScript.LifesMax)
        {
            // Adds one timer entry per missing life. With LifesMax 5 and 2 loaded lives,
            // AddToTimer runs 3 times, and one notification is scheduled after the loop.
            for (int i = 0; i < (InitScript.LifesMax - lives.count); i++)
			    InitScript.timerRefillLife.AddToTimer();
		
            Notifications.ScheduleNotification(GameNotificationType.RefilledLives);
        }
    }

    /// <summary>
    /// Method that restores the lives count to max
    /// </summary>
    public void RestoreLifes()
    {
        // Sets the count to exactly LifesMax, even if it was above it, then drops the pending
        // refill and its notification.
        lives.count = InitScript.LifesMax;

        Notifications.CancelNotification(GameNotificationType.RefilledLives);
        InitScript.timerRefillLife.Invalidate();
		
        SaveLives(DateTime.Now.ToFileTimeUtc().ToString());
    }

    /// <summary>
    /// Method that adds lives and updates the refill timer
    /// </summary>
    /// <param name="count"></param>
    public void AddLife(int count = 1, bool shouldSubstract = false)
    {
		// A zero or negative count does nothing at all, not even a save.
		if (count > 0)
		{
            lives.count += count;

            // Reaching or passing the cap stops refilling; the count itself is not trimmed back to
            // LifesMax.
            if (lives.count >= InitScript.LifesMax)
            {
                InitScript.timerRefillLife.Invalidate();
                Notifications.CancelNotification(GameNotificationType.RefilledLives);
            }
            else if(shouldSubstract)
            {
                // Only when shouldSubstract is true and the cap is not reached are count entries
                // removed from the refill timer and the notification rescheduled. With it false,
                // the timer is left as it was.
                InitScript.timerRefillLife.SubtractFromTimer(count);
                Notifications.CancelNotification(GameNotificationType.RefilledLives);
                Notifications.ScheduleNotification(GameNotificationType.RefilledLives);
            }

            SaveLives(DateTime.Now.ToFileTimeUtc().ToString());
        }
    }

    /// <summary>
    /// Method that substract the lives count for after-level failed in-game
    /// </summary>
    /// <param name="count"></param>
    public void SpendLife(int count)
    {
        // Nothing happens with no lives left or a non-positive count. Otherwise the result is
        // clamped at 0, so 1 life minus 3 gives 0.
        if(lives.count > 0 && count > 0)
        {
            lives.count -= count;
            if (lives.count < 0)
            {
                lives.count = 0;
            }

            if (lives.count < InitScript.LifesMax)
            {
                // One timer entry is added per call, whatever count was spent.
                InitScript.timerRefillLife.AddToTimer();
                Notifications.ScheduleNotification(GameNotificationType.RefilledLives);
            }

            SaveLives(DateTime.Now.ToFileTimeUtc().ToString());
        }
    }

    /// <summary>
    /// Method that saves the timestamp and the count in the player prefs, updates the UI if needed and syncs the facebook data
    /// </summary>
    /// <param name="timestamp"></param>
    private void SaveLives(string timestamp, bool saveToFB = true)
    {
        // Same pattern as SaveGems, using the "Lifes" keys and the remote "lives" child.
        lives.timestamp = timestamp;

        PlayerPrefs.SetInt("Lifes", lives.count);
        PlayerPrefs.SetString("Lifes_TimeStamp", lives.timestamp);
        PlayerPrefsSave.Save();

        OnLivesChange.Invoke();

        if (saveToFB)
        {
            FBConnect.Instance.UpdateChild("lives", JsonUtility.ToJson(lives));
        }
    }
    #endregion

    #region Boosters
    /// <summary>
    /// Method that sets the boosters count from the firebase loading function
    /// </summary>
    public void SetBoosters(BoosterType boostType, TimestampInt dataBoosters)
    {
        // Each case copies the loaded count into the matching field and saves it with the loaded
        // timestamp and no push. A type with no case leaves everything unchanged.
        switch (boostType)
        {
            case BoosterType.FireBooster:
                fireBooster.count = dataBoosters.count;
                // Passed by ref so the timestamp that SaveBoosters writes reaches this field. The
                // two strings are the PlayerPrefs key and the remote child name.
                SaveBoosters(ref fireBooster, "FireBooster", "fireBooster", dataBoosters.timestamp, false);
                break;

            case BoosterType.MagicBooster:
                magicBooster.count = dataBoosters.count;
                SaveBoosters(ref magicBooster, "MagicBooster", "magicBooster", dataBoosters.timestamp, false);
                break;

            case BoosterType.RainbowBooster:
                rainbowBooster.count = dataBoosters.count;
                SaveBoosters(ref rainbowBooster, "RainbowBooster", "rainbowBooster", dataBoosters.timestamp, false);
                break;

            case BoosterType.Elixir1:
                elixir1.count = dataBoosters.count;
                SaveBoosters(ref elixir1, "Elixir1", "elixir1", dataBoosters.timestamp, false);
                break;

            case BoosterType.Elixir2:
                elixir2.count = dataBoosters.count;
                SaveBoosters(ref elixir2, "Elixir2", "elixir2", dataBoosters.timestamp, false);
                break;

            case BoosterType.Elixir3:
                elixir3.count = dataBoosters.count;
                SaveBoosters(ref elixir3, "Elixir3", "elixir3", dataBoosters.timestamp, false);
                break;
        }
    }

    /// <summary>
    /// Method that adds boosters count every time the shop bought 
    /// </summary>
    /// <param name="count"></param>
    public void AddBoosters(BoosterType boostType, int count)
    {
        // Same field, key and child mapping as SetBoosters, but it adds to the count and stamps it
        // with the current time.
        switch (boostType)
        {
            case BoosterType.FireBooster:
                fireBooster.count += count;
                SaveBoosters(ref fireBooster, "FireBooster", "fireBooster", DateTime.Now.ToFileTimeUtc().ToString());
                break;

            case BoosterType.MagicBooster:
                magicBooster.count += count;
                SaveBoosters(ref magicBooster, "MagicBooster", "magicBooster", DateTime.Now.ToFileTimeUtc().ToString());
                break;

            case BoosterType.RainbowBooster:
                rainbowBooster.count += count;
                SaveBoosters(ref rainbowBooster, "RainbowBooster", "rainbowBooster", DateTime.Now.ToFileTimeUtc().ToString());
                break;

            case BoosterType.Elixir1:
                elixir1.count += count;
                SaveBoosters(ref elixir1, "Elixir1", "elixir1", DateTime.Now.ToFileTimeUtc().ToString());
                break;

            case BoosterType.Elixir2:
                elixir2.count += count;
                SaveBoosters(ref elixir2, "Elixir2", "elixir2", DateTime.Now.ToFileTimeUtc().ToString());
                break;

            case BoosterType.Elixir3:
                elixir3.count += count;
                SaveBoosters(ref elixir3, "Elixir3", "elixir3", DateTime.Now.ToFileTimeUtc().ToString());
                break;
        }
    }

    /// <summary>
    /// Method that substract the boosters count for after-level bought in-game
    /// </summary>
    public void SpendBoosters(BoosterType boostType, int count = 1)
    {
        switch (boostType)
        {
            case BoosterType.FireBooster:
                // If the stock is too small, the method returns before any save, tracking or
                // achievement; for example, 1 fire booster and count 2 leaves the count at 1.
                // Types without a case have no effect.
                if (fireBooster.count - count < 0) return;

                fireBooster.count -= count;
                SaveBoosters(ref fireBooster, "FireBooster", "fireBooster", DateTime.Now.ToFileTimeUtc().ToString());
                // Tracked under a display name, with the current LevelData level and level type.
                EventsTracker.Instance.TrackBoosterUsage("Fire Booster", LevelData.level, LevelData.levelType);
                Achievements.Instance.IncreaseAchievement(AchievementType.Use10Boosters, count);
                Achievements.Instance.IncreaseAchievement(AchievementType.Use25Boosters, count);
                break;

            case BoosterType.MagicBooster:
                if (magicBooster.count - count < 0) return;

                magicBooster.count -= count;
                SaveBoosters(ref magicBooster, "MagicBooster", "magicBooster", DateTime.Now.ToFileTimeUtc().ToString());
                EventsTracker.Instance.TrackBoosterUsage("Color Crush Booster", LevelData.level, LevelData.levelType);
                Achievements.Instance.IncreaseAchievement(AchievementType.Use10Boosters, count);
                Achievements.Instance.IncreaseAchievement(AchievementType.Use25Boosters, count);
                break;

            case BoosterType.RainbowBooster:
                if (rainbowBooster.count - count < 0) return;

                rainbowBooster.count -= count;
                SaveBoosters(ref rainbowBooster, "RainbowBooster", "rainbowBooster", DateTime.Now.ToFileTimeUtc().ToString());
                EventsTracker.Instance.TrackBoosterUsage("Rainbow Booster", LevelData.level, LevelData.levelType);
                Achievements.Instance.IncreaseAchievement(AchievementType.Use10Boosters, count);
                Achievements.Instance.IncreaseAchievement(AchievementType.Use25Boosters, count);
                break;

            case BoosterType.Elixir1:
                if (elixir1.count - count < 0) return;

                elixir1.count -= count;
                SaveBoosters(ref elixir1, "Elixir1", "elixir1", DateTime.Now.ToFileTimeUtc().ToString());
                // Potions report level type 0 instead of LevelData.levelType, and count towards
                // the potion achievements, not the booster ones.
                EventsTracker.Instance.TrackBoosterUsage("Sniper Potion", LevelData.level, 0);
                Achievements.Instance.IncreaseAchievement(AchievementType.Use10Potions, count);
                Achievements.Instance.IncreaseAchievement(AchievementType.Use25Potions, count);
                break;

            case BoosterType.Elixir2:
                if (elixir2.count - count < 0) return;

                elixir2.count -= count;
                SaveBoosters(ref elixir2, "Elixir2", "elixir2", DateTime.Now.ToFileTimeUtc().ToString());
                EventsTracker.Instance.TrackBoosterUsage("Psychic Potion", LevelData.level, 0);
                Achievements.Instance.IncreaseAchievement(AchievementType.Use10Potions, count);
                Achievements.Instance.IncreaseAchievement(AchievementType.Use25Potions, count);
                break;

            case BoosterType.Elixir3:
                if (elixir3.count - count < 0) return;

                elixir3.count -= count;
                SaveBoosters(ref elixir3, "Elixir3", "elixir3", DateTime.Now.ToFileTimeUtc().ToString());
                EventsTracker.Instance.TrackBoosterUsage("Love Potion", LevelData.level, 0);
                Achievements.Instance.IncreaseAchievement(AchievementType.Use10Potions, count);
                Achievements.Instance.IncreaseAchievement(AchievementType.Use25Potions, count);
                break;
        }
    }

    /// <summary>
    /// Method that saves the timestamp and the count in the player prefs, updates the UI if needed and syncs the facebook data
    /// </summary>
    /// <param name="timestamp"></param>
    public void SaveBoosters(ref TimestampInt value, string saveString, string path, string timestamp, bool saveToFB = true)
    {
        // Shared by all six boosters: the timestamp key is saveString plus "_TimeStamp", and a
        // single OnBoostersChange event covers every type. Unlike SaveGems and SaveLives, this
        // method is public.
        value.timestamp = timestamp;

        PlayerPrefs.SetInt(saveString, value.count);
        PlayerPrefs.SetString(saveString + "_TimeStamp", value.timestamp);
        PlayerPrefsSave.Save();

        OnBoostersChange.Invoke();

        if (saveToFB)
        {
            FBConnect.Instance.UpdateChild(path, JsonUtility.ToJson(value));
        }
    }
    #endregion

    #region Levels
    /// <summary>
    /// Method that sets the levels data from the firebase loading function
    /// </summary>
    /// <param name="levelsList"></param>
    /// <param name="database_timestamp"></param>
    public void SetLevels(Dictionary<int, LevelStats> levelsList, string database_timestamp)
    {
        //clear previous data
        foreach (int key in levels.Keys)
        {
            // Removes the keys of every level currently held, so levels absent from the new list
            // leave no stale values behind. The level keys use three-digit padding (level 7 gives
            // "Level.007.StarsCount"), while the score key is unpadded, as in "Score7".
            PlayerPrefs.DeleteKey("Score" + key);
            PlayerPrefs.DeleteKey(string.Format("Level.{0:000}.StarsCount", key));
            PlayerPrefs.DeleteKey(string.Format("Level.{0:000}.WinCount", key));
            PlayerPrefs.DeleteKey(string.Format("Level.{0:000}.FailedCount", key));

            // The time-unlock flag is only removed for levels listed in
            // LevelsMap.timeLockedLevels.
            if (LevelsMap.timeLockedLevels.Contains(key))
            {
                PlayerPrefs.DeleteKey(string.Format("Level.{0:000}.TimeUnLocked", key));
            }
        }
        // Cleared after the loop, because a Dictionary cannot be changed while its Keys are being
        // enumerated.
        levels.Clear();

		//load data based on the streak of cleared levels
        for (int i = 1; i <= LevelsMap.maxLevels; i++)
        {
            // Levels are copied only while the numbers run without a gap from 1; a list holding 1,
            // 2 and 5 loads 1 and 2 and ignores 5. If every level up to maxLevels is present, the
            // loop ends without reaching the break.
            if (levelsList.ContainsKey(i))
            {
                LevelStats oldLevelData = levelsList[i];
                // A fresh LevelStats is built from the four copied fields, so the stored entry is
                // a different object from the one in levelsList.
                LevelStats newLevelData = new LevelStats();

                //copy the old data from the firebase levels dictionary
                newLevelData.score = oldLevelData.score;
                newLevelData.stars = oldLevelData.stars;
                newLevelData.winCount = oldLevelData.winCount;
                newLevelData.failedCount = oldLevelData.failedCount;

                // The score goes under "Score" and the stars under StarsCount, as UpdateLevel
                // writes them and InitScript reads them back.
                PlayerPrefs.SetInt("Score" + i, oldLevelData.score);//compatibility with map
                PlayerPrefs.SetInt(string.Format("Level.{0:000}.StarsCount", i), oldLevelData.stars);//compatibility with unlocklevel script
                PlayerPrefs.SetInt(string.Format("Level.{0:000}.WinCount", i), oldLevelData.winCount);
                PlayerPrefs.SetInt(string.Format("Level.{0:000}.FailedCount", i), oldLevelData.failedCount);

                levels.Add(i, newLevelData);

                // A score above 0 on a time-locked level marks it as unlocked. LevelTimeUnlock
                // stores score 1, which passes this test on the next load.
                if (LevelsMap.timeLockedLevels.Contains(i) && (oldLevelData.score > 0))
                {
                    PlayerPrefs.SetInt(string.Format("Level.{0:000}.TimeUnLocked", i), 1);
                    PlayerPrefsSave.Save();
                }
            }
            else
            {
                //unlock the level after a cleared one and set it with 0 stars
                if (levels.ContainsKey(i - 1) && (levels[i - 1].stars != 0))
                {
                    // The first gap after a level with stars gets a new entry with 0 stars and 0
                    // score, which unlocks it and pushes it remotely. For example, with levels 1
                    // to 3 loaded and 2 stars on level 3, level 4 is created. If level 1 itself is
                    // missing, nothing is created and levels stays empty.
                    UpdateLevel(i, 0, 0);
                }

                break;
            }
        }

        //update timestamp with the database timestamp
        levels_timestamp = database_timestamp;
        // The database timestamp is stored last, replacing the fresh one that UpdateLevel may have
        // set while unlocking the next level.
        PlayerPrefs.SetString("Levels_TimeStamp", levels_timestamp);
        PlayerPrefsSave.Save();
    }

    /// <summary>
    /// Method that updates the level data
    /// </summary>
    /// <param name="level"></param>
    /// <param name="stars"></param>
    /// <param name="score"></param>
    public void UpdateLevel(int level, int stars, int score)
    {
        // Stars and score are kept as separate maxima: a replay with more stars but a lower score
        // raises only the stars. A level with no entry is always added, even with 0 and 0, which
        // is how levels get unlocked.
        bool updateFB = false;

        if (levels.ContainsKey(level))
        {
            if (levels[level].stars < stars)
            {
                levels[level].stars = stars;
                updateFB = true;
            }
            if (levels[level].score < score)
            {
                levels[level].score = score;
                updateFB = true;
            }
        }
        else
        {
            LevelStats newStat = new LevelStats();
            newStat.score = score;
            newStat.stars = stars;

            levels.Add(level, newStat);
            updateFB = true;
        }

        //if needed, save the data and sync it to firebase
        if (updateFB)
        {
            // Only on a change is anything written or pushed. The WinCount and FailedCount keys
            // are not touched here.
            levels_timestamp = DateTime.Now.ToFileTimeUtc().ToString();

            PlayerPrefs.SetInt(string.Format("Level.{0:000}.StarsCount", level), levels[level].stars);//compatibility with unlocklevel script
            PlayerPrefs.SetInt("Score" + level, levels[level].score);//compatibility with map
            PlayerPrefs.SetString("Levels_TimeStamp", levels_timestamp);
            PlayerPrefsSave.Save();

            // Sends this one level's JSON together with the new levels timestamp.
            FBConnect.Instance.UpdateLevel(level, JsonUtility.ToJson(levels[level]), levels_timestamp);
        }
    }

    public void LevelTimeUnlock(int level)
    {
        // Score 1 creates or keeps an entry with a positive score, which SetLevels reads as
        // time-unlocked on the next load. If the level already has a score of 1 or more,
        // UpdateLevel writes nothing, but the flag below is still set.
        UpdateLevel(level, 0, 1);

        PlayerPrefs.SetInt(string.Format("Level.{0:000}.TimeUnLocked", level), 1);
        PlayerPrefsSave.Save();
    }

    public bool IsLevelTimeLocked(int level)
    {
        if (LevelsMap.timeLockedLevels.Contains(level))
        {
            // GetInt returns 0 for a missing key, so a time-locked level stays locked until its
            // flag is exactly 1.
            return !(PlayerPrefs.GetInt(string.Format("Level.{0:000}.TimeUnLocked", level)) == 1);
        }
        // Levels not in timeLockedLevels are never time-locked.
        return false;
    }

    public bool IsLevelLocked(int level)
    {
        // Locked simply means the level has no entry in levels, whatever its stars or score.
        return !levels.ContainsKey(level);
    }

    /// <summary>
    /// Method that gets the current max level according to the levels cleared. (The next level after the last cleared level)
    /// </summary>
    /// <returns>Max level count.</returns>
    public int GetMaxLevel()
    {
        // Enumerable.Last returns the key enumerated last and throws InvalidOperationException
        // when levels is empty.
        return levels.Keys.Last();
    }

    /// <summary>
    /// Method that increments the level win count and sync it to firebase.
    /// </summary>
    /// <param name="level"></param>
    public void IncreaseLevelWinCount(int level)
    {
        // Levels without an entry are ignored, so a win on a locked level is not counted.
        if (!levels.ContainsKey(level)) return;

        // The levels timestamp is refreshed even though only the win count changes, and the same
        // value is stored locally and sent remotely.
        levels_timestamp = DateTime.Now.ToFileTimeUtc().ToString();
        levels[level].winCount++;

        PlayerPrefs.SetInt(string.Format("Level.{0:000}.WinCount", level), levels[level].winCount);
        PlayerPrefs.SetString("Levels_TimeStamp", levels_timestamp);
        PlayerPrefsSave.Save();

        FBConnect.Instance.UpdateLevel(level, JsonUtility.ToJson(levels[level]), levels_timestamp);
    }

    public void IncreaseLevelFailedCount(int level)
    {
        if (!levels.ContainsKey(level)) return;

        levels_timestamp = DateTime.Now.ToFileTimeUtc().ToString();
        levels[level].failedCount++;

        PlayerPrefs.SetInt(string.Format("Level.{0:000}.FailedCount", level), levels[level].failedCount);
        PlayerPrefs.SetString("Levels_TimeStamp", levels_timestamp);
        PlayerPrefsSave.Save();

        // Passes the absolute fail count, not an increment, so the achievement sees this level's
        // total; the tenth fail sends 10.
        Achievements.Instance.SetValueAchievement(AchievementType.FailSameLevel10Times, levels[level].failedCount);

        FBConnect.Instance.UpdateLevel(level, JsonUtility.ToJson(levels[level]), levels_timestamp);
    }
    #endregion

    #region InviteRate
    public void SetInvitedFriends()
    {
        // Only ever set to 1. The pref is written without calling PlayerPrefsSave.Save, and
        // nothing is pushed remotely.
        invitedFriends = 1;

        PlayerPrefs.SetInt("invitedFriends", invitedFriends);
    }

    public void SetRated(int rate, bool saveToFB = true)
    {
        rated = rate;
        PlayerPrefs.SetInt("Rated", rate);
        PlayerPrefsSave.Save();

        if (saveToFB)
        {
            // The raw int is sent rather than a JSON object, since rated has no timestamp.
            FBConnect.Instance.UpdateChild("rated", rated);
        }
    }

    public void SetRatedOnce(int rate, bool saveToFB = true)
    {
        ratedOnce = rate;

        PlayerPrefs.SetInt("RatedOnce", ratedOnce);
        PlayerPrefsSave.Save();

        if (saveToFB)
        {
            FBConnect.Instance.UpdateChild("ratedOnce", ratedOnce);
        }
    }
    #endregion

    #region Daily Reward
    /// <summary>
    /// Converts a count-based record into the list form: a count of 3 becomes [1, 2, 3, 0] and a
    /// count of 0 becomes [0]. The old timestamp is kept.
    /// </summary>
    public void SetToNewDailyReward(TimestampInt oldDataReward)
    {
        List<int> newCollected = new List<int>();
        for (int i = 1; i <= oldDataReward.count; i++)
        {
            newCollected.Add(i);
        }
        newCollected.Add(0);

        dailyRewards.list = newCollected;
        dailyRewards.timestamp = oldDataReward.timestamp;

        // The old count keys are removed so that format is not read again, and the list is stored
        // as JSON under "DailyRewardList". This path calls PlayerPrefs.Save directly and pushes
        // nothing.
        PlayerPrefs.DeleteKey("DailyReward_TimeStamp");
        PlayerPrefs.DeleteKey("DailyReward");

        PlayerPrefs.SetString("DailyRewardList", JsonUtility.ToJson(dailyRewards));
        PlayerPrefs.Save();
    }

    public void SetDailyReward(TimestampList dataReward)
    {
        // The list object is shared with dataReward, not copied, so later AddDailyReward calls
        // also change the list that dataReward holds. A null list becomes [0].
        dailyRewards.list = dataReward.list;
        if(dailyRewards.list == null)
        {
            dailyRewards.list = new List<int>();
            dailyRewards.list.Add(0);
        }
        SaveDailyReward(dataReward.timestamp, false);
    }

    public void AddDailyReward(int number)
    {
        // A null list is replaced with an empty one here, without the 0 entry that SetDailyReward
        // adds.
        if(dailyRewards.list == null)
        {
            dailyRewards.list = new List<int>();
        }
        dailyRewards.list.Add(number);
        SaveDailyReward(DateTime.Now.ToFileTimeUtc().ToString());
    }

    private void SaveDailyReward(string timestamp, bool saveToFB = true)
    {
        // The whole TimestampList, list and timestamp, goes into one JSON string both locally and
        // remotely. Unlike the other save methods, no change event is raised.
        dailyRewards.timestamp = timestamp;

        PlayerPrefs.SetString("DailyRewardList", JsonUtility.ToJson(dailyRewards));
        PlayerPrefsSave.Save();

        if (saveToFB)
        {
            FBConnect.Instance.UpdateChild("dailyRewards", JsonUtility.ToJson(dailyRewards));
        }
    }
    #endregion
}
