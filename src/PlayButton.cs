/*
 * Starts play. While level 2 is still locked, it clears the three elixir flags and loads level 1
 * straight into the game scene; otherwise it opens the map scene.
 */
using UnityEngine;

public class PlayButton : MonoBehaviour
{
    public void Play()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.ok2);

        if (InitScript.user.IsLevelLocked(2))
        {
            GamePlay.showElixir1 = false;
            GamePlay.showElixir2 = false;
            GamePlay.showElixir3 = false;

            LevelsMap.lastUnlockedNumber = 1;
            LevelData.LoadLevel(1);
            Preloading.Instance.LoadScene("game");
        }
        else
        {
            Preloading.Instance.LoadScene("map");
        }
    }
}
