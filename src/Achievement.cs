/*
 * Stores one achievement's progress and claim flag, and derives its completion, a progress
 * fraction, a "value/target" label and localized text from them.
 */
using System;
using SmartLocalization;

/// <summary>
/// One achievement: its progress towards the target and whether its reward was claimed.
/// </summary>
[Serializable]
public class Achievement
{
    public AchievementType type;
    public int value;
    public int target;
    public int coinsReward = 10;
    public bool isClaimed;

    public bool isComplete
    {
        // Reaching or passing the target counts, so a value of 3 with a target of 3 is complete.
        get { return value >= target; }
    }

    public float progress
    {
        get { return (float)value / target; }
    }

    public string progressString
    {
        get { return value + "/" + target; }
    }

    public string localizedTitle
    {
        // The key comes from the enum name, as Achievement.<Type>.Title.
        get { return LanguageManager.Instance.GetTextValue("Achievement." + type + ".Title"); }
    }

    public string localizedDescription
    {
        get { return LanguageManager.Instance.GetTextValue("Achievement." + type + ".Description"); }
    }
}
