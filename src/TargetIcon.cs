/*
 * Each time it is enabled, sets this image to the target sprite for the current level mode and
 * resizes it to that sprite's native size.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TargetIcon : MonoBehaviour
{
  public Sprite[] targets;

  private void OnEnable()
  {
    GetTarget();
  }

  public void GetTarget()
  {
    // Both branches map Normal, Rounded and Cards to indices 0, 1 and 2; any other mode leaves the
    // sprite unchanged.
    if (SceneManager.GetActiveScene() == SceneManager.GetSceneByName("map"))
    {
      switch (LevelData.mode)
      {
        case ModeGame.Normal:
          SetIcon(0);
          break;
        case ModeGame.Rounded:
          SetIcon(1);
          break;
        case ModeGame.Cards:
          SetIcon(2);
          break;
      }
    }
    else
    {
      switch (LevelData.mode)
      {
        case ModeGame.Normal:
          SetIcon(0);
          break;
        case ModeGame.Rounded:
          SetIcon(1);
          break;
        case ModeGame.Cards:
          SetIcon(2);
          break;
      }
    }
  }

  void SetIcon(int index)
  {
    GetComponent<Image>().sprite = targets[index];
    GetComponent<Image>().SetNativeSize();
  }
}
