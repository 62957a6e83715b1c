/*
 * GetFriends plays a sound and asks FBConnect for the friends list. When the reply arrives the
 * popup hides and opens either the invite list or the generic error, depending on success.
 */
using UnityEngine;

public class Popup_InviteFriendsBlocked : Popup {

    public Popup_InviteFriendsBlocked() {
    }

    public void GetFriends() {

        SoundBase.PlayOneShot(SoundBase.Instance.ok3);
        
        FBConnect.Instance.GetFriends( (bool isSuccess) => {

            Hide();
            if(isSuccess) {
                Popups_Base.Instance.InviteFriends.Show(false);
            } else {
                (Popups_Base.Instance.Error as Popup_Error).Show(ErrorType.Other);
            }
        });
    }
}
