using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Map scene: one button per level file, laid out bottom to top along a winding path inside the
/// content, with its stars, lock and time lock.
/// </summary>
public class LevelsMap : MonoBehaviour
{
    public static LevelsMap Instance;

    public static int maxLevels = CountLevels();
    public static int lastUnlockedNumber;
    public static int[] newAreaLevels = { 13, 28, 46, 65, 83, 103, 121, 140, 162, 192 };
    public static int[] timeLockedLevels = newAreaLevels;
    public static int[] hardLevels = { 12, 27, 45, 64, 82, 102, 120, 139, 161, 191 };
    public static bool showTimeLock;
    public static LevelsAction action;

    public TimeLockLevel levelPrefab;
    public RectTransform content;
    public float levelSpacing = 180f;
    public float pathWidth = 200f;

    private List<TimeLockLevel> levels = new List<TimeLockLevel>();

    /// <summary>
    /// Levels/1, Levels/2, ... up to the first number with no file.
    /// </summary>
    private static int CountLevels()
    {
        int count = 0;
        while (Resources.Load("Levels/" + (count + 1)) != null)
        {
            count++;
        }
        return count;
    }

    /// <summary>
    /// Runs before any Start, because InitScene reads lastUnlockedNumber when the map starts.
    /// </summary>
    void Awake()
    {
        Instance = this;
        content.sizeDelta = new Vector2(0, maxLevels * levelSpacing);

        for (int i = 1; i <= maxLevels; i++)
        {
            int number = i;
            TimeLockLevel level = Instantiate(levelPrefab, Vector3.zero, Quaternion.identity);
            level.Number = number;
            level.transform.SetParent(content, false);
            level.GetComponent<RectTransform>().anchoredPosition = new Vector2(Mathf.Sin(number * 0.8f) * pathWidth, GetLevelY(number));
            level.GetComponentInChildren<TextMeshProUGUI>().text = number.ToString();
            level.button.onClick.AddListener(() => TouchLevel(number));
            levels.Add(level);
        }
        UpdateLevels();
    }

    /// <summary>
    /// Acts on what the last level left for the map: a new time lock shows its countdown, a won
    /// level opens the next one.
    /// </summary>
    void Start()
    {
        if (action == LevelsAction.Nothing && LevelData.level > 0 && LevelData.level <= maxLevels)
        {
            ScrollTo(LevelData.level);
        }
        else
        {
            ScrollTo(lastUnlockedNumber);
        }

        if (showTimeLock && InitScript.user.IsLevelTimeLocked(lastUnlockedNumber))
        {
            InitScript.Instance.TouchedTimeLockedLevel(lastUnlockedNumber);
        }
        else if (action == LevelsAction.NextLevelOpen)
        {
            InitScript.Instance.TouchedLevel(lastUnlockedNumber);
        }

        showTimeLock = false;
        action = LevelsAction.Nothing;
    }

    public static void TimeLockEnded(int level, bool b = false)
    {
        if (Instance != null && level >= 1 && level <= maxLevels)
        {
            Instance.levels[level - 1].UpdateState();
        }
    }

    /// <summary>
    /// Scrolls to the level loaded last, the one a tap has just chosen.
    /// </summary>
    public void SetAnchoredPosition()
    {
        ScrollTo(LevelData.level);
    }

    public void UpdateFromDatabase()
    {
        UpdateLevels();
        ScrollTo(lastUnlockedNumber);
    }

    void UpdateLevels()
    {
        lastUnlockedNumber = Mathf.Clamp(InitScript.user.GetMaxLevel(), 1, maxLevels);

        foreach (TimeLockLevel level in levels)
        {
            bool locked = InitScript.user.IsLevelLocked(level.Number);
            int stars = locked ? 0 : InitScript.user.levels[level.Number].stars;

            level.button.interactable = !locked;
            level.transform.Find("Lock").gameObject.SetActive(locked);
            level.transform.Find("Star1").gameObject.SetActive(stars > 0);
            level.transform.Find("Star2").gameObject.SetActive(stars > 1);
            level.transform.Find("Star3").gameObject.SetActive(stars > 2);
            level.UpdateState();
        }
    }

    /// <summary>
    /// A locked level's button takes no tap; a time-locked one answers through its TimeLockLevel.
    /// </summary>
    void TouchLevel(int number)
    {
        if (!InitScript.user.IsLevelLocked(number) && !InitScript.user.IsLevelTimeLocked(number))
        {
            InitScript.Instance.TouchedLevel(number);
        }
    }

    float GetLevelY(int number)
    {
        return (number - 0.5f) * levelSpacing;
    }

    /// <summary>
    /// The content is anchored at the bottom of its viewport; the level is brought to the middle,
    /// without showing past either end of the map.
    /// </summary>
    void ScrollTo(int number)
    {
        float view = ((RectTransform)content.parent).rect.height;
        float bottom = view - maxLevels * levelSpacing;
        float y = Mathf.Clamp(view / 2 - GetLevelY(number), bottom < 0 ? bottom : 0, 0);
        content.anchoredPosition = new Vector2(0, y);
    }
}
