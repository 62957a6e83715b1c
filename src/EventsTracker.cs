/*
 * Sends gameplay, shop and settings events to two analytics back ends at once: Unity Analytics
 * through Analytics.CustomEvent with a dictionary of spaced keys, and Firebase Analytics through
 * FirebaseAnalytics.LogEvent with underscore names. Each public Track method builds the same event
 * for both back ends. The Firebase half runs only when FirebaseManager.IsAvailable() returns true,
 * and any exception it throws is caught and dropped. Level-based methods read per-level counters
 * from InitScript.user.levels and return without sending anything when the level has no entry
 * there. TrackLevelCompleted and TrackLevelFailed increase those counters before reading them, so
 * each call counts as one more win or loss.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Analytics;

using Firebase.Analytics;

public class EventsTracker : MonoBehaviour
{
    /// <summary>
    /// Keys come in pairs. The spaced form is a Unity Analytics dictionary key, and the underscored
    /// form (its field name ends in an underscore) is a Firebase parameter name, because Firebase
    /// names allow only letters, digits and underscores. Keys without a pair, such as Level, Score,
    /// Type and Count, are shared by both back ends.
    /// </summary>
    static string s_Level = "Level";
    static string s_Location = "Location";
    static string s_Type = "Type";
    static string s_LevelType = "Level Type";
    static string s_LevelType_ = "Level_Type";
    static string s_LevelPlayedCount = "Level Played Count";
    static string s_LevelPlayedCount_ = "Level_Played_Count";
    static string s_Count = "Count";
    static string s_LevelFailedCount = "Level Failed Count";
    static string s_LevelFailedCount_ = "Level_Failed_Count";
    static string s_Score = "Score";
    static string s_Stars = "Stars";
    static string s_LevelWinCount = "Level Win Count";
    static string s_LevelWinCount_ = "Level_Win_Count";

    /// <summary>
    /// Backing field for Instance; it stays null until Instance is first read.
    /// </summary>
    private static EventsTracker instance;

    public static EventsTracker Instance
    {
        get
        {
            // Lazily creates the tracker: the first read builds a new GameObject named
            // EventsTracker holding this component, and later reads return that same component.
            return instance ?? (instance = new GameObject("EventsTracker").AddComponent<EventsTracker>());
        }
    }

    // Use this for initialization
    void Start()
    {
        // Keeps the lazily created object alive across scene loads, so Instance keeps pointing at
        // a live component.
        DontDestroyOnLoad(this.gameObject);
    }

    public void Initialize()
    {

    }

    /// <summary>
    /// Records a won attempt. The win counter is increased before it is read, so winCount includes
    /// this win: a first-ever win moves it from 0 to 1 and also fires TrackLevelCompletedFirstTime
    /// at the end. The played count is sent to Unity Analytics only.
    /// </summary>
    public void TrackLevelCompleted(int level, int score, int stars, int bubblesNeeded, int modification, bool boosters)
    {
        if (!InitScript.user.levels.ContainsKey(level))
            return;
        // Must stay before the reads below. If the counter were read first, a first win would read
        // 0, and the first-time event would fire on the second win instead.
        InitScript.user.IncreaseLevelWinCount(level);
        int winCount = InitScript.user.levels[level].winCount;
        int playedCount = InitScript.user.levels[level].totalPlayedCount;

        string eventName = "Level Completed";
        Dictionary<string, object> eventValues = new Dictionary<string, object>();
        eventValues.Add(s_Level, level);
        eventValues.Add(s_LevelType, modification);
        eventValues.Add(s_LevelWinCount, winCount);
        eventValues.Add(s_LevelPlayedCount, playedCount);
        eventValues.Add(s_Score, score);
        eventValues.Add(s_Stars, stars);
        eventValues.Add("Bubbles Needed", bubblesNeeded);
        // The bool goes into the dictionary as is, but Firebase gets its string form, "True" or
        // "False".
        eventValues.Add("Boosters Used", boosters);
        Analytics.CustomEvent(eventName, eventValues);

        if (FirebaseManager.IsAvailable())
        {
            // The empty catch drops any Firebase error. The Unity event already sent still stands
            // and the caller carries on. Every method below uses the same pattern.
            try
            {
                FirebaseAnalytics.LogEvent("Level_Completed",
                    new Parameter(s_Level, level),
                    new Parameter(s_LevelType_, modification),
                    new Parameter(s_LevelWinCount_, winCount),
                    new Parameter(s_Score, score),
                    new Parameter(s_Stars, stars),
                    new Parameter("Bubbles_Needed", bubblesNeeded),
                    new Parameter("Boosters_Used", boosters.ToString())
                );
            }
            catch
            {
            }
        }

        // Only the win that brought the counter to exactly 1 qualifies; later wins skip the
        // first-time event.
        if (winCount == 1)
            TrackLevelCompletedFirstTime(level);
    }

    /// <summary>
    /// Records a lost attempt. Like TrackLevelCompleted, it increases the fail counter first, so
    /// failedCount includes this loss (a first loss reports 1).
    /// </summary>
    public void TrackLevelFailed(int level, int modification)
    {
        if (!InitScript.user.levels.ContainsKey(level))
            return;
        InitScript.user.IncreaseLevelFailedCount(level);
        int failedCount = InitScript.user.levels[level].failedCount;
        int playedCount = InitScript.user.levels[level].totalPlayedCount;

        string eventName = "Level Failed";
        Dictionary<string, object> eventValues = new Dictionary<string, object>();
        eventValues.Add(s_Level, level);
        eventValues.Add(s_LevelType, modification);
        eventValues.Add(s_LevelFailedCount, failedCount);
        eventValues.Add(s_LevelPlayedCount, playedCount);
        Analytics.CustomEvent(eventName, eventValues);

        if (FirebaseManager.IsAvailable())
        {
            try
            {
                FirebaseAnalytics.LogEvent("Level_Failed",
                    new Parameter(s_Level, level),
                    new Parameter(s_LevelType_, modification),
                    new Parameter(s_LevelFailedCount_, failedCount),
                    new Parameter(s_LevelPlayedCount_, playedCount)
                );
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Reports how many attempts the first win took, counting the failures so far plus the winning
    /// try: a level failed 3 times and then won gives tryCount 4. It reads the counters but never
    /// changes them. TrackLevelCompleted calls it after the win counter is updated.
    /// </summary>
    public void TrackLevelCompletedFirstTime(int level)
    {
        if (!InitScript.user.levels.ContainsKey(level))
            return;
        int tryCount = InitScript.user.levels[level].failedCount + 1;

        string eventName = "Level Completed First Time";
        Dictionary<string, object> eventValues = new Dictionary<string, object>();
        eventValues.Add(s_Level, level);
        eventValues.Add("Level Try Count", tryCount);
        Analytics.CustomEvent(eventName, eventValues);

        if (FirebaseManager.IsAvailable())
        {
            try
            {
                // Firebase receives tryCount under a parameter named Level_Completed_First_Time,
                // while Unity Analytics gets it as Level Try Count.
                FirebaseAnalytics.LogEvent("Level_Completed_First_Time",
                    new Parameter(s_Level, level),
                    new Parameter("Level_Completed_First_Time", tryCount)
                );
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Level-free variant that sends only where the coin shop was opened from. The overload below
    /// adds level data under the same event name.
    /// </summary>
    public void TrackShopCoins(string location)
    {
        string eventName = "Shop Coins";
        Dictionary<string, object> eventValues = new Dictionary<string, object>();
        eventValues.Add(s_Location, location);
        Analytics.CustomEvent(eventName, eventValues);

        if (FirebaseManager.IsAvailable())
        {
            try
            {
                FirebaseAnalytics.LogEvent("Shop_Coins",
                    new Parameter(s_Location, location)
                );
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Sends the same Shop Coins event with the level and its played count. An unknown level sends
    /// nothing at all.
    /// </summary>
    public void TrackShopCoins(int level, string location)
    {
        if (!InitScript.user.levels.ContainsKey(level))
            return;
        // Reports the stored total plus one, so a stored 2 goes out as 3. Unlike the win and fail
        // events, nothing is incremented here. The other shop methods with a level check follow
        // the same rule.
        int playedCount = InitScript.user.levels[level].totalPlayedCount + 1;

        string eventName = "Shop Coins";
        Dictionary<string, object> eventValues = new Dictionary<string, object>();
        eventValues.Add(s_Level, level);
        eventValues.Add(s_LevelPlayedCount, playedCount);
        eventValues.Add(s_Location, location);
        Analytics.CustomEvent(eventName, eventValues);

        if (FirebaseManager.IsAvailable())
        {
            try
            {
                FirebaseAnalytics.LogEvent("Shop_Coins",
                    new Parameter(s_Level, level),
                    new Parameter(s_LevelPlayedCount_, playedCount),
                    new Parameter(s_Location, location)
                );
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Level-free variant of the lives refill event; the overload below adds level data under the
    /// same name.
    /// </summary>
    public void TrackShopRefillLives(string location)
    {
        string eventName = "Shop Refill Lives";
        Dictionary<string, object> eventValues = new Dictionary<string, object>();
        eventValues.Add(s_Location, location);
        Analytics.CustomEvent(eventName, eventValues);

        if (FirebaseManager.IsAvailable())
        {
            try
            {
                FirebaseAnalytics.LogEvent("Shop_Refill_Lives",
                    new Parameter(s_Location, location)
                );
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Works like the level overload of TrackShopCoins, but under the Shop Refill Lives event.
    /// </summary>
    public void TrackShopRefillLives(int level, string location)
    {
        if (!InitScript.user.levels.ContainsKey(level))
            return;
        int playedCount = InitScript.user.levels[level].totalPlayedCount + 1;

        string eventName = "Shop Refill Lives";
        Dictionary<string, object> eventValues = new Dictionary<string, object>();
        eventValues.Add(s_Level, level);
        eventValues.Add(s_LevelPlayedCount, playedCount);
        eventValues.Add(s_Location, location);
        Analytics.CustomEvent(eventName, eventValues);

        if (FirebaseManager.IsAvailable())
        {
            try
            {
                FirebaseAnalytics.LogEvent("Shop_Refill_Lives",
                    new Parameter(s_Level, level),
                    new Parameter(s_LevelPlayedCount_, playedCount),
                    new Parameter(s_Location, location)
                );
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Sends a booster purchase with the amount bought, after mapping the enum value to a display
    /// name.
    /// </summary>
    public void TrackShopBooster(int level, BoosterType boostType, int count)
    {
        if (!InitScript.user.levels.ContainsKey(level))
            return;
        int playedCount = InitScript.user.levels[level].totalPlayedCount + 1;
        string type = string.Empty;
        // Only the three listed booster types get a name. Any other BoosterType leaves type empty,
        // and the event still goes out.
        switch (boostType)
        {
            case BoosterType.FireBooster:
                type = "Fire Booster";
                break;
            case BoosterType.MagicBooster:
                type = "Color Crush Booster";
                break;
            case BoosterType.RainbowBooster:
                type = "Rainbow Booster";
                break;
        }

        string eventName = "Shop Booster";
        Dictionary<string, object> eventValues = new Dictionary<string, object>();
        eventValues.Add(s_Level, level);
        eventValues.Add(s_LevelPlayedCount, playedCount);
        eventValues.Add(s_Type, type);
        eventValues.Add(s_Count, count);
        Analytics.CustomEvent(eventName, eventValues);

        if (FirebaseManager.IsAvailable())
        {
            try
            {
                FirebaseAnalytics.LogEvent("Shop_Booster",
                    new Parameter(s_Level, level),
                    new Parameter(s_LevelPlayedCount_, playedCount),
                    new Parameter(s_Type, type),
                    new Parameter(s_Count, count)
                );
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Unlike the other level-based shop methods, this one makes no InitScript.user.levels check
    /// and sends no played count, so it reports for any level number.
    /// </summary>
    public void TrackShopElixir(int level, BoosterType boostType)
    {
        string type = string.Empty;
        // Only the three elixir types are mapped; any other value sends an empty Type.
        switch (boostType)
        {
            case BoosterType.Elixir1:
                type = "Sniper Potion";
                break;
            case BoosterType.Elixir2:
                type = "Psychic Potion";
                break;
            case BoosterType.Elixir3:
                type = "Love Potion";
                break;
        }

        string eventName = "Shop Elixir";
        Dictionary<string, object> eventValues = new Dictionary<string, object>();
        eventValues.Add(s_Level, level);
        eventValues.Add(s_Type, type);
        Analytics.CustomEvent(eventName, eventValues);

        if (FirebaseManager.IsAvailable())
        {
            try
            {
                FirebaseAnalytics.LogEvent("Shop_Elixir",
                    new Parameter(s_Level, level),
                    new Parameter(s_Type, type)
                );
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Counts an opening of the recommended booster offer, with the level type and the played count
    /// plus one.
    /// </summary>
    public void TrackShopRecommendedBooster(int level, int modification)
    {
        if (!InitScript.user.levels.ContainsKey(level))
            return;
        int playedCount = InitScript.user.levels[level].totalPlayedCount + 1;

        string eventName = "Shop Recommended Booster";
        Dictionary<string, object> eventValues = new Dictionary<string, object>();
        eventValues.Add(s_Level, level);
        eventValues.Add(s_LevelType, modification);
        eventValues.Add(s_LevelPlayedCount, playedCount);
        Analytics.CustomEvent(eventName, eventValues);

        if (FirebaseManager.IsAvailable())
        {
            try
            {
                FirebaseAnalytics.LogEvent("Shop_Recommended_Booster",
                    new Parameter(s_Level, level),
                    new Parameter(s_LevelType_, modification),
                    new Parameter(s_LevelPlayedCount_, playedCount)
                );
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// type is passed through unchanged, unlike TrackShopBooster, which maps an enum to text.
    /// </summary>
    public void TrackShopNeedMoreBubbles(int level, string type, int modification)
    {
        if (!InitScript.user.levels.ContainsKey(level))
            return;
        int playedCount = InitScript.user.levels[level].totalPlayedCount + 1;

        string eventName = "Shop Need More Bubbles";
        Dictionary<string, object> eventValues = new Dictionary<string, object>();
        eventValues.Add(s_Level, level);
        eventValues.Add(s_LevelType, modification);
        eventValues.Add(s_LevelPlayedCount, playedCount);
        eventValues.Add(s_Type, type);
        Analytics.CustomEvent(eventName, eventValues);

        if (FirebaseManager.IsAvailable())
        {
            try
            {
                FirebaseAnalytics.LogEvent("Shop_Need_More_Bubbles",
                    new Parameter(s_Level, level),
                    new Parameter(s_LevelType_, modification),
                    new Parameter(s_LevelPlayedCount_, playedCount),
                    new Parameter(s_Type, type)
                );
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Parameterless event: the event name alone is the data, sent to both back ends. The music on
    /// and off methods below work the same way.
    /// </summary>
    public void TrackTurnOffSound()
    {
        Analytics.CustomEvent("Sound Off");
        if (FirebaseManager.IsAvailable())
        {
            try
            {
                FirebaseAnalytics.LogEvent("Sound_Off");
            }
            catch
            {
            }
        }
    }

    public void TrackTurnOffMusic()
    {
        Analytics.CustomEvent("Music Off");
        if (FirebaseManager.IsAvailable())
        {
            try
            {
                FirebaseAnalytics.LogEvent("Music_Off");
            }
            catch
            {
            }
        }
    }

    public void TrackTurnOnMusic()
    {
        Analytics.CustomEvent("Music On");
        if (FirebaseManager.IsAvailable())
        {
            try
            {
                FirebaseAnalytics.LogEvent("Music_On");
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Level data here is not checked against InitScript.user.levels, so usage is reported even for
    /// levels without an entry.
    /// </summary>
    public void TrackBoosterUsage(string type, int level, int modification)
    {
        string eventName = "Booster Used";
        Dictionary<string, object> eventValues = new Dictionary<string, object>();
        eventValues.Add(s_Level, level);
        eventValues.Add(s_LevelType, modification);
        eventValues.Add(s_Type, type);
        Analytics.CustomEvent(eventName, eventValues);

        if (FirebaseManager.IsAvailable())
        {
            try
            {
                FirebaseAnalytics.LogEvent("Booster_Used",
                    new Parameter(s_Level, level),
                    new Parameter(s_LevelType_, modification),
                    new Parameter(s_Type, type)
                );
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Sends only the notification type, with no level lookup.
    /// </summary>
    public void TrackNotificationClicked(string type)
    {
        string eventName = "Notification Clicked";
        Dictionary<string, object> eventValues = new Dictionary<string, object>();
        eventValues.Add(s_Type, type);
        Analytics.CustomEvent(eventName, eventValues);

        if (FirebaseManager.IsAvailable())
        {
            try
            {
                FirebaseAnalytics.LogEvent("Notification_Clicked",
                    new Parameter(s_Type, type)
                );
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Parameterless event, like the sound and music ones.
    /// </summary>
    public void TrackRate()
    {
        Analytics.CustomEvent("App Rated");
        if (FirebaseManager.IsAvailable())
        {
            try
            {
                FirebaseAnalytics.LogEvent("App_Rated");
            }
            catch
            {
            }
        }
    }

    public void TrackConnectToFB()
    {
        Analytics.CustomEvent("Connected To FB");
        if (FirebaseManager.IsAvailable())
        {
            try
            {
                FirebaseAnalytics.LogEvent("Connected_To_FB");
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Sends the achievement type with the level it was earned on; no level check is made.
    /// </summary>
    public void TrackAchievement(string type, int level)
    {
        string eventName = "Achievement Completed";
        Dictionary<string, object> eventValues = new Dictionary<string, object>();
        eventValues.Add(s_Level, level);
        eventValues.Add(s_Type, type);
        Analytics.CustomEvent(eventName, eventValues);

        if (FirebaseManager.IsAvailable())
        {
            try
            {
                FirebaseAnalytics.LogEvent("Achievement_Completed",
                    new Parameter(s_Level, level),
                    new Parameter(s_Type, type)
                );
            }
            catch
            {
            }
        }
    }
}
