/*
 * Sets the look of one daily-reward day button each time it is enabled, using the user's list of
 * claimed days and the timestamp stored with it. A day is rewarded if it is in the list. It is
 * locked if it lies beyond the next claimable day, claimable if it is exactly that day, and missed
 * otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardButton : MonoBehaviour
{
    public int day;

    public Sprite buttonMissed, buttonOn, buttonOff;

    public Button button;
    public Image buttonImage;
    public GameObject rewarded, missed;
    public CanvasGroup alpha;

    public TMPro.TextMeshProUGUI label;

    private void OnEnable()
    {
        if (InitScript.user.dailyRewards.list.Contains(day))
        {
            SetRewarded();
        }
        else
        {
            System.DateTime stateDate = StringToDateTime.ToDateTime(InitScript.user.dailyRewards.timestamp);

            int maxDay = System.Linq.Enumerable.Max(InitScript.user.dailyRewards.list);
            // Counts whole calendar days since the stored timestamp, since the time of day is
            // dropped. Example: claimed days {1, 2} with yesterday's timestamp give maxDay 2 and
            // totalDays 1, so day 3 is claimable and day 4 is locked.
            int totalDays = (int)(System.DateTime.UtcNow.Date - stateDate.Date).TotalDays;

            if (maxDay + totalDays < day)
            {
                SetLocked();
            }
            else
            {
                // When the highest claimed day is 0, day 1 stays claimable however many days have
                // passed, instead of counting as missed.
                if ((maxDay + totalDays == day) || ((maxDay == 0) && (day == 1)))
                {
                    SetWaitingToReward();
                }
                else
                {
                    SetMissed();
                }
            }
        }
    }

    public void SetRewarded()
    {
        missed.SetActive(false);
        rewarded.SetActive(true);
        buttonImage.sprite = buttonOn;
        button.interactable = false;
        alpha.alpha = 1;
    }

    public void SetWaitingToReward()
    {
        missed.SetActive(false);
        rewarded.SetActive(false);
        buttonImage.sprite = buttonOn;
        button.interactable = true;
        alpha.alpha = 1f;
    }

    public void SetMissed()
    {
        rewarded.SetActive(false);
        missed.SetActive(true);
        buttonImage.sprite = buttonMissed;
        button.interactable = false;
        alpha.alpha = 0.3f;
    }

    public void SetLocked()
    {
        missed.SetActive(false);
        rewarded.SetActive(false);
        buttonImage.sprite = buttonOff;
        button.interactable = false;
        alpha.alpha = 0.3f;
    }

}
