/*
 * Shows a short mode or boss description before the level starts. After 2.5 seconds it hides
 * itself and looks for a tutorial prefab for the current level. If it finds one, it cancels
 * GamePlay's pending StartGame call and places the tutorial under the tutorials container.
 */
using UnityEngine;
using DG.Tweening;
using SmartLocalization;
using TMPro;

public class Popup_MenuPreTutorial : Popup
{
    public TextMeshProUGUI description;
    public void OnEnable()
    {
        Invoke("HideDelayed", 2.5f);
        // The boss check reads Boss.Instance. If no branch matches, the description is left
        // unchanged.
        if(Boss.Instance.type != BossType.None)
        {
            description.text = LanguageManager.Instance.GetTextValue("Game.LevelBoss");
        }
        else if(LevelData.mode == ModeGame.Top)
        {
            description.text = LanguageManager.Instance.GetTextValue("Game.LevelTop");
        }
        else if(LevelData.mode == ModeGame.Rounded)
        {
            description.text = LanguageManager.Instance.GetTextValue("Game.LevelRound");
        }
        else if(LevelData.mode == ModeGame.Cards)
        {
            description.text = LanguageManager.Instance.GetTextValue("Game.LevelCards");
        }
    }

    void HideDelayed()
    {
        Hide();
        ShowTutorial();
    }

    void ShowTutorial()
    {
        // The path is built from the level number, so level 5 loads "Tutorials/Tutorial_5". When
        // no such prefab exists, nothing is spawned and the pending StartGame call is left alone.
        Object template = Resources.Load("Tutorials/Tutorial_" + LevelData.level);
        if (template != null)
        {
            GamePlay.Instance.CancelInvoke("StartGame");

            GameObject tutor = (GameObject)Instantiate(template, gameObject.transform.position, Quaternion.identity);
            // Passing false keeps the local transform values, so the tutorial is laid out relative
            // to its new parent.
            tutor.transform.SetParent(Creator.Instance.Tutorials.transform, false);
        }
    }

    public override void CloseMenu()
    {
    }
}
