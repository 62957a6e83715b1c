/*
 * Sets the device language when the app starts and fills TextMeshPro labels with translated text
 * for their keys. `Initialize` chooses a fallback-font index for Arabic, Japanese and Korean.
 * `ChangeFontIfNeeded` then moves each label onto that fallback font and a matching material.
 */
using UnityEngine;
using SmartLocalization;
using TMPro;

public class LocalizationManager : MonoBehaviour
{
    public TextMeshProUGUI label;
    public string key;

    /// <summary>
    /// -1 means no special font. Otherwise the value indexes the label font's `fallbackFontAssets`.
    /// For example, "ja" gives 1.
    /// </summary>
    public static int currentFontID = -1;
    public static int currentFontHash = -1;

    void Start()
    {
        label.text = LanguageManager.Instance.GetTextValue(key);
        ChangeFontIfNeeded(ref label);
    }

    public static void Initialize()
    {
        LanguageManager.SetDontDestroyOnLoad();
        
        SmartCultureInfo currentCulture = LanguageManager.Instance.GetDeviceCultureIfSupported();
        // Changes happen only when the device culture is supported. Languages other than the three
        // listed leave `currentFontID` unchanged.
        if (currentCulture != null)
        {
            //Here you can add specials languages if you want
            if (currentCulture.languageCode == "ar")
            {
                currentFontID = 0;
            }
            else if (currentCulture.languageCode == "ja")
            {
                currentFontID = 1;
            }
            else if (currentCulture.languageCode == "ko")
            {
                currentFontID = 2;
            }

            LanguageManager.Instance.ChangeLanguage(currentCulture);
        }
    }
    
    public static bool IsSetToEnglish()
    {
        SmartCultureInfo currentCulture = LanguageManager.Instance.CurrentlyLoadedCulture;
        // Returns true only when a culture is loaded and its code is exactly "en".
        if (currentCulture != null && currentCulture.languageCode == "en")
        {
            return true;
        }

        return false;
    }

    public static string GetValueForKey(string keyValue)
    {
        return LanguageManager.Instance.GetTextValue(keyValue);
    }

    public static void ChangeFontIfNeeded(ref TextMeshProUGUI textlabel)
    {
        // The swap is skipped when no special font is set or the label already uses the last font
        // applied. `currentFontHash` records that font after each swap, so labels already on it
        // are left alone.
        if (currentFontID != -1 && textlabel.font.hashCode != currentFontHash)
        {
            TMP_FontAsset newFont = textlabel.font.fallbackFontAssets[currentFontID];
            Material newMaterial = TMP_MaterialManager.GetFallbackMaterial(textlabel.fontMaterial, newFont.material);
            currentFontHash = newFont.hashCode;
            textlabel.font = newFont;
            textlabel.fontMaterial = newMaterial;
        }
    }
}
