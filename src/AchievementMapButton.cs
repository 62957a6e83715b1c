/*
 * Shows how many achievements wait to be claimed and lights an alert when any do; while enabled it
 * is registered as the Achievements delegate button, and Open shows the achievements popup.
 */
using UnityEngine;
using TMPro;

public class AchievementMapButton : MonoBehaviour
{
  public GameObject alert;
  public TextMeshProUGUI counter;

  void Start()
  {
    UpdateState();
  }

  public void Open()
  {
    Popups_Base.Instance.Achievements.Show(false);
  }

  private void OnEnable()
  {
    Achievements.Instance.delegateButton = this;
  }

  private void OnDisable()
  {
    Achievements.Instance.delegateButton = null;
  }

  public void UpdateState()
  {
    int count = Achievements.Instance.GetWaitingToClaimCount();
    counter.text = count.ToString();
    alert.SetActive(count > 0);
  }
}
