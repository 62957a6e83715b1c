using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds every achievement. Progress goes to PlayerPrefs with a timestamp and to the backend, as
/// "achievements/&lt;Type&gt;" (the value) and "achievements/&lt;Type&gt;_Claimed" (1 once claimed).
/// </summary>
public class Achievements : MonoBehaviour
{
    private static Achievements instance;

    public List<Achievement> all = new List<Achievement>();
    public string timestamp;
    public AchievementMapButton delegateButton;

    public static Achievements Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("Achievements").AddComponent<Achievements>();
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }

    /// <summary>
    /// Builds one achievement per type, in the order of AchievementType, with the target taken
    /// from the type's name (Score100_000Points needs 100000).
    /// </summary>
    public void Initialize()
    {
        all.Clear();
        foreach (AchievementType type in Enum.GetValues(typeof(AchievementType)))
        {
            Achievement a = new Achievement();
            a.type = type;
            string name = type.ToString();
            // Completing a given level is one step: Popup_MenuYouWon sets it to 1.
            a.target = name.StartsWith("CompleteLvl") ? 1 : int.Parse(new string(name.Where(char.IsDigit).ToArray()));
            a.value = PlayerPrefs.GetInt("Achievement." + name);
            a.isClaimed = PlayerPrefs.GetInt("Achievement." + name + ".Claimed") == 1;
            all.Add(a);
        }
        timestamp = PlayerPrefs.GetString("Achievements_TimeStamp");
    }

    public void IncreaseAchievement(AchievementType type, int count)
    {
        SetValue(all[(int)type], all[(int)type].value + count);
    }

    /// <summary>
    /// Progress only rises, so a lower value is ignored.
    /// </summary>
    public void SetValueAchievement(AchievementType type, int value)
    {
        SetValue(all[(int)type], value);
    }

    private void SetValue(Achievement a, int value)
    {
        if (a.isComplete || value <= a.value)
        {
            return;
        }
        a.value = Math.Min(value, a.target);
        Save(a);

        if (a.isComplete)
        {
            EventsTracker.Instance.TrackAchievement(a.type.ToString(), LevelData.level);
            UpdateMapButton();
        }
    }

    /// <summary>
    /// Pays the reward in gems, once.
    /// </summary>
    public void ClaimAchievement(Achievement a)
    {
        if (a.isComplete && !a.isClaimed)
        {
            a.isClaimed = true;
            Save(a);
            InitScript.user.AddGems(a.coinsReward);
        }
    }

    public void UpdateMapButton()
    {
        if (delegateButton != null)
        {
            delegateButton.UpdateState();
        }
    }

    /// <summary>
    /// Rewards waiting to be claimed first, then the rest by progress, claimed ones last.
    /// </summary>
    public List<Achievement> GetSorted()
    {
        return all.OrderBy(a => a.isClaimed ? 2 : a.isComplete ? 0 : 1).ThenByDescending(a => a.progress).ToList();
    }

    public int GetWaitingToClaimCount()
    {
        return all.Count(a => a.isComplete && !a.isClaimed);
    }

    /// <summary>
    /// Called by the sign-in merge, before FBConnect counts the database as connected, so it
    /// writes to the database directly.
    /// </summary>
    public void UpdateToDatabase()
    {
        foreach (Achievement a in all)
        {
            Upload(a, FirebaseManager.UpdateAchievement);
        }
    }

    /// <summary>
    /// Replaces the local progress with the backend's, which has the given timestamp.
    /// </summary>
    public void UpdateFromDatabase(Dictionary<string, object> data, string database_timestamp)
    {
        foreach (Achievement a in all)
        {
            a.value = Math.Min(Read(data, a.type.ToString()), a.target);
            a.isClaimed = Read(data, a.type + "_Claimed") == 1;
            SaveLocal(a);
        }
        timestamp = database_timestamp;
        PlayerPrefs.SetString("Achievements_TimeStamp", timestamp);
        PlayerPrefsSave.Save();
        UpdateMapButton();
    }

    private int Read(Dictionary<string, object> data, string key)
    {
        object value;
        return data != null && data.TryGetValue(key, out value) ? Convert.ToInt32(value) : 0;
    }

    private void Save(Achievement a)
    {
        timestamp = DateTime.Now.ToFileTimeUtc().ToString();
        SaveLocal(a);
        PlayerPrefs.SetString("Achievements_TimeStamp", timestamp);
        PlayerPrefsSave.Save();
        Upload(a, FBConnect.Instance.UpdateAchievement);
    }

    private void SaveLocal(Achievement a)
    {
        PlayerPrefs.SetInt("Achievement." + a.type, a.value);
        PlayerPrefs.SetInt("Achievement." + a.type + ".Claimed", a.isClaimed ? 1 : 0);
    }

    private void Upload(Achievement a, Action<string, int, string> update)
    {
        update(a.type.ToString(), a.value, timestamp);
        update(a.type + "_Claimed", a.isClaimed ? 1 : 0, timestamp);
    }
}
