/*
 * Shares the current level, stars and score to the Facebook feed as a link, logging in first when
 * needed; after a share that was neither cancelled nor failed, the label shows the success text
 * and further taps are ignored.
 */
using UnityEngine;
using TMPro;
using Facebook.Unity;
public class FBShareButton : MonoBehaviour
{
    public TextMeshProUGUI txt_share;

    public bool shared = false;

    /// <summary>
    /// The label follows shared each time the button is enabled.
    /// </summary>
    private void OnEnable()
    {
        if (shared)
            txt_share.text = LocalizationManager.GetValueForKey("Connect.Success");
        else
            txt_share.text = LocalizationManager.GetValueForKey("Connect.Share");
    }
    public void Share()
    {
        if (shared)
            return;
        if (FB.IsLoggedIn)
        {
            ShareScore();
        }
        else
        {

            // ConnectToFBHandle has an empty body, so sharing begins on a later tap, once
            // FB.IsLoggedIn is true.
            FBConnect.Instance.Login(ConnectToFBHandle);

        }
    }

    public void ConnectToFBHandle(bool success)
    {
    }



    private void AuthCallback(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            ShareScore();
        }
        else
        {
            (Popups_Base.Instance.Error as Popup_Error).Show(ErrorType.Other);
        }
    }



    private void ShareScore()
    {
        string stars =
               GamePlay.Instance.Stars.ToString();
        string score =
               GamePlay.Instance.Score.ToString();
        string level_number =
              LevelData.level.ToString();
        // The values go into the query string; level 12 with 3 stars and 4500 points gives
        // level=12&stars=3&points=4500.
        System.Uri url = new System.Uri("http://www.puzzle-studio.example/test_php.php?level=" + level_number + "&stars=" + stars + "&points=" + score);
        FB.FeedShare(string.Empty, url, string.Empty, string.Empty, string.Empty, null, string.Empty, ShareCallback);
    }
    private void ShareCallback(IShareResult result)
    {
        // A result that is neither cancelled nor failed marks the button shared.
        if (!result.Cancelled && string.IsNullOrEmpty(result.Error))
        {
            shared = true;
            txt_share.text = LocalizationManager.GetValueForKey("Connect.Success");
        }
    }
}
