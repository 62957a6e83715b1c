/*
 * Shows one friend row in the invite list and keeps its two checkmark images matching the friend's
 * shouldInvite flag. SetFriend stores the friend, shows its name, restarts the picture download
 * and syncs the checkmarks. The check, uncheck and toggle methods write the flag on the shared
 * friend object itself, so the list popup's send step reads the same value.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

public class InviteFriendsCell : MonoBehaviour {

    public Image checkedInvitation;
    public Image checkedInvitationInside;
    public Image picture;
    public Sprite picturePlaceholder;
    public TextMeshProUGUI txt_name;

    public FBFriend friend;

    public void SetFriend(FBFriend toSet) {

        friend = toSet;
        txt_name.text = friend.name;

        DownloadProfilePicture();

        checkedInvitation.enabled = friend.shouldInvite;
        checkedInvitationInside.enabled = friend.shouldInvite;
    }

    public void UncheckedInvite() {

        if (friend != null) {
            friend.shouldInvite = false;
            checkedInvitation.enabled = friend.shouldInvite;
            checkedInvitationInside.enabled = friend.shouldInvite;
        }
    }

    public void CheckedInvite() {

        if (friend != null) {
            friend.shouldInvite = true;
            checkedInvitation.enabled = friend.shouldInvite;
            checkedInvitationInside.enabled = friend.shouldInvite;
        }
    }

    public void ToogleInvite() {

        friend.shouldInvite = !friend.shouldInvite;
        checkedInvitation.enabled = friend.shouldInvite;
        checkedInvitationInside.enabled = friend.shouldInvite;
    }

    public void DownloadProfilePicture() {

        picture.sprite = picturePlaceholder;

        // Stopping the running coroutines cancels a download still pending for the friend this
        // reused row showed before, so a late reply cannot put the wrong picture on it.
        StopAllCoroutines();
        StartCoroutine(getFriendPicture());
    }

    IEnumerator getFriendPicture() {

        WWW www = new WWW(friend.pictureURL);
        yield return www;

        // A failed download keeps the placeholder.
        if (string.IsNullOrEmpty(www.error)) {
            Texture2D newPhoto = www.texture;
            // The rect covers the whole downloaded texture and the pivot is its centre.
            picture.sprite = Sprite.Create(newPhoto, new Rect(0f, 0f, newPhoto.width, newPhoto.height), new Vector2(0.5f, 0.5f));
        }
    }
}
