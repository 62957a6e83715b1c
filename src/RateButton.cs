/*
 * Opens the rate popup, doing nothing when none is assigned.
 */
using UnityEngine;

public class RateButton : MonoBehaviour
{
  public void Rate()
  {
    if (Popups_Base.Instance.Rate != null)
    {
      Popups_Base.Instance.Rate.Show(false);
    }
  }
}
