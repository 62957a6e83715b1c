/*
 * Popup shown at a time-locked level. It displays a shared countdown and lets the player pay gems
 * to unlock the level at once. On open it starts InitScript.timerLockedLevel when no countdown is
 * running and updates the on-screen countdown each frame. It hides itself when the timer completes
 * or after a paid unlock.
 */
using System;

using UnityEngine;

using TMPro;

public class Popup_UnlockMoreLevels : Popup
{
    public TextMeshProUGUI hours;
    public TextMeshProUGUI minutes;
    public TextMeshProUGUI seconds;
    public int Level;

    void OnEnable()
    {
        // A timer that is already running is kept, so reopening the popup neither restarts the
        // countdown nor schedules a second notification.
        if (InitScript.timerLockedLevel.isActive == false)
        {
            InitScript.timerLockedLevel.value = Level;
            InitScript.timerLockedLevel.ScheduleTimer();

            Notifications.ScheduleNotification(GameNotificationType.UnlockedLevels);
        }

        // Paired with the unsubscribe in OnDisable, so each open adds exactly one handler.
        InitScript.timerLockedLevel.OnComplete += Hide;
    }

    void OnDisable()
    {
        InitScript.timerLockedLevel.OnComplete -= Hide;
    }

    void Update()
    {
        if (this.gameObject.activeSelf)
        {
            TimeSpan t = InitScript.timerLockedLevel.GetTimeLeft();
            hours.text = "" + String.Format("{0}", t.Hours);
            // Leading zeros appear only after a higher nonzero unit. 1:05:07 shows as 1, 05, 07;
            // 0:05:07 shows as 0, 5, 07; and 0:00:07 shows as 0, 0, 7.
            if (t.Hours == 0)
                minutes.text = "" + String.Format("{0:0}", t.Minutes);
            else
                minutes.text = "" + String.Format("{0:00}", t.Minutes);
            if (t.Hours == 0 && t.Minutes == 0)
                seconds.text = "" + String.Format("{0:0}", t.Seconds);
            else
                seconds.text = "" + String.Format("{0:00}", t.Seconds);
        }
    }

    public void PlayOn()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.ok3);
        // Unlocking costs 11 gems. With fewer, the gem shop opens instead and nothing is spent.
        if (InitScript.user.gems.count >= 11)
        {
            // Spends the gems, unlocks the level for the user and on the map, cancels the unlock
            // reminder and drops the timer, then closes.
            InitScript.user.SpendGems(11);
            InitScript.user.LevelTimeUnlock(Level);
            LevelsMap.TimeLockEnded(Level, true);
            Notifications.CancelNotification(GameNotificationType.UnlockedLevels);
            InitScript.timerLockedLevel.Invalidate();

            Hide();

            InitScene.Instance.CheckAreaUnlocked();
        }
        else
            BuyGems();
    }

    public void BuyGems()
    {
        Popups_Base.Instance.MenuGemsShop.Show(false);
    }
}
