/*
 * Lights the map's daily-reward alert when a reward day is open and reschedules its reminder
 * notification, recomputing on Start, on InitScript.NeedsUpdateState while enabled, and on
 * resuming from pause.
 */
using System;
using System.Linq;
using UnityEngine;
using SmartLocalization;

public class DailyRewardMapButton : MonoBehaviour
{
  public GameObject alert;

  public int rewardsLevelMinimum = 24;

  void Start()
  {
    UpdateState();
  }

  void UpdateState()
  {
    var serverTime = NetworkTime.GetUtcTime();

    var lastRewardedSeries = StringToDateTime.ToDateTime(InitScript.user.dailyRewards.timestamp);
    int maxReward = InitScript.user.dailyRewards.list.Max();

    int diffDays = (int)(DateTime.UtcNow.Date - lastRewardedSeries.Date).TotalDays;

    // Alerts only if the device's local date matches the server's, the last reward predates the
    // server day, the series plus elapsed days stays within 30, and the level is above the
    // minimum.
    if (serverTime.ToLocalTime().Date == (DateTime.Now).Date
      && lastRewardedSeries.Date < serverTime.Date
      && maxReward + diffDays <= 30
      && LevelsMap.lastUnlockedNumber > rewardsLevelMinimum)
    {
      Notifications.CancelNotification(GameNotificationType.DailyReward);

      // A reminder is rescheduled only below 30: maxReward 28 with 2 elapsed days gives 30, so the
      // alert shows but none is scheduled.
      if (maxReward + diffDays < 30)
      {
        Notifications.ScheduleNotification(GameNotificationType.DailyReward);
      }

      alert.SetActive(true);
    }
    else
    {
      alert.SetActive(false);
    }
  }

  void OnEnable()
  {
    InitScript.NeedsUpdateState += UpdateState;
  }

  void OnDisable()
  {
    InitScript.NeedsUpdateState -= UpdateState;
  }

  void OnApplicationPause(bool pauseStatus)
  {
    if (!pauseStatus)
    {
      UpdateState();
    }
  }

  public void ShowDailyRewardPopup()
  {
    if (Application.internetReachability == NetworkReachability.NotReachable)
    {
      (Popups_Base.Instance.Error as Popup_Error).Show(ErrorType.NoInternet);
    }
    else if (LevelsMap.lastUnlockedNumber > rewardsLevelMinimum)
    {
      Popups_Base.Instance.DailyRewards.Show(false);
    }
    else
    {
      Popups_Base.Instance.DailyRewardsLocked.Show(false);
    }
  }
}
