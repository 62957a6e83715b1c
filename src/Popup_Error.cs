/*
 * Shows an error message and picture chosen by error type. Show stores the type and then opens the
 * popup, passing false to the base Show only for NoInternet. OnEnable reads the stored type, so
 * the type must be set before the popup becomes active, which Show does.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using SmartLocalization;

public class Popup_Error : Popup {

    public TextMeshProUGUI description;
    public Image image;

    public Sprite otherError;
    public Sprite fullLivesError;
    public Sprite noInternetError;

    public ErrorType errorType;

    public void Show(ErrorType error) {

        errorType = error;

        base.Show(error != ErrorType.NoInternet);
    }

    public void OnEnable() {
        // A type with no case here keeps the text and sprite from the previous error.
        switch(errorType) {
            case ErrorType.NoInternet:
                description.text = LanguageManager.Instance.GetTextValue("Connect.NoInternet");
                image.sprite = noInternetError;
                break;

            case ErrorType.VideoAdsFailed:
                description.text = LanguageManager.Instance.GetTextValue("Ads.NoVideo");
                image.sprite = otherError;
                break;

            case ErrorType.FullLives:
                description.text = LanguageManager.Instance.GetTextValue("GUI.FullLives.Description");
                image.sprite = fullLivesError;
                break;

            case ErrorType.Other:
                description.text = LanguageManager.Instance.GetTextValue("Connect.Error");
                image.sprite = otherError;
                break;
        }

        LocalizationManager.ChangeFontIfNeeded(ref description);
    }
}
