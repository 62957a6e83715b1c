/*
 * Update prompt whose buttons open the app's store page or close the application; the quit button
 * is always shown.
 */
using UnityEngine;

public class Popup_UpdateApp : Popup
{
    public GameObject quitButton;

    void Start()
    {
        quitButton.SetActive(true);
    }

    public void UpdateApp()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.ok3);
        Application.OpenURL("market://details?id=com.example.bubbleshooter");
    }

    public void Quit()
    {
        Application.Quit();
    }
}
