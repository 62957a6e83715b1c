/*
 * Shows the area image for the level number in LevelsMap.lastUnlockedNumber. It plays a fireworks
 * sound a quarter second after the popup is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class Popup_AreaUnlocked : Popup
{
    public Sprite area2, area3, area4, area5, area6, area7, area8, area9, area10, area11;
    public Image areaImage;

    public void OnEnable()
    {

        // Ten level numbers, in ascending order, pick the sprites area2 through area11. For any
        // other number, the image keeps the sprite it already had.
        if (LevelsMap.lastUnlockedNumber == 13)
        {
            areaImage.sprite = area2;
        }
        else if (LevelsMap.lastUnlockedNumber == 28)
        {
            areaImage.sprite = area3;
        }
        else if (LevelsMap.lastUnlockedNumber == 46)
        {
            areaImage.sprite = area4;
        }
        else if (LevelsMap.lastUnlockedNumber == 65)
        {
            areaImage.sprite = area5;
        }
        else if (LevelsMap.lastUnlockedNumber == 83)
        {
            areaImage.sprite = area6;
        }
        else if (LevelsMap.lastUnlockedNumber == 103)
        {
            areaImage.sprite = area7;
        }
        else if (LevelsMap.lastUnlockedNumber == 121)
        {
            areaImage.sprite = area8;
        }
        else if (LevelsMap.lastUnlockedNumber == 140)
        {
            areaImage.sprite = area9;
        }
        else if (LevelsMap.lastUnlockedNumber == 162)
        {
            areaImage.sprite = area10;
        }
        else if (LevelsMap.lastUnlockedNumber == 192)
        {
            areaImage.sprite = area11;
        }

        // PlaySound runs through Invoker 0.25 seconds later rather than at once, so the sound
        // follows the popup's appearance.
        Invoker.InvokeDelayed(PlaySound, 0.25f);
    }

    public void PlaySound()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.fireworksWin);
    }
}
