/*
 * Shows the Facebook friends list in a scroll view drawn with twelve reused cells. Awake creates
 * the cells off-screen. Each frame, Update turns the scrollbar into a top friend index and, when
 * it changes, rotates the pool and places every cell on its friend's row. UpdateFriends runs on
 * enable and on every friends-changed event: it sizes the content, scrolls back, resets the
 * indices and marks every friend for invitation. CheckedAll flips all the flags, and Send invites
 * the friends still marked.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;

public class Popup_InviteFriends : Popup {

    public InviteFriendsCell cell_prefab;
    public LinkedList<InviteFriendsCell> cells;
    public Scrollbar scrollBar;
    public RectTransform content;

    public int index;
    public bool isChecked = true;

    private int indexPrevious = -1;

    public void OnEnable() {
        UpdateFriends();
        // The list is rebuilt immediately and then on every change. OnDisable removes the handler
        // so a closed popup stops reacting.
        FBConnect.OnFriendsChanged += UpdateFriends;
    }

    public void OnDisable() {
        FBConnect.OnFriendsChanged -= UpdateFriends;
    }

    void Awake() {

        base.Awake();

        cells = new LinkedList<InviteFriendsCell>();

        for (int i = 0; i < 12; i++) {

            GameObject cellObject = Instantiate(cell_prefab.gameObject, Vector3.zero, Quaternion.identity);
            // A y of 5000 puts the cell far outside the visible area; the same position hides
            // cells below.
            Vector3 hiddenPosition = new Vector3(189.25f, 5000f, 0f);

            cellObject.transform.SetParent(content.transform, false);
            cellObject.transform.localPosition = hiddenPosition;
            cellObject.transform.localScale = Vector3.one;

            InviteFriendsCell cell = cellObject.GetComponent<InviteFriendsCell>();
            cells.AddLast(cell);
        }
    }

    void Update() {

        int friendsCount = FBConnect.Instance.friends.Count;
        // A scrollbar value of 1 gives index 0 and 0 gives the friend count; with 40 friends and
        // value 0.75 the index is round(0.25 × 40) = 10.
        index = Mathf.RoundToInt((1f - scrollBar.value) * friendsCount);

        if (index == indexPrevious) {
            return;
        }

        // The pool rotates one step per change however far the index jumped. Positions still come
        // from friendIndex, so every cell is placed correctly.
        if (index > indexPrevious) {
            InviteFriendsCell first = cells.First();
            cells.RemoveFirst();
            cells.AddLast(first);
        } else {
            InviteFriendsCell last = cells.Last();
            cells.RemoveLast();
            cells.AddFirst(last);
        }

        indexPrevious = index;

        for (int i = 0; i < cells.Count; i++) {

            InviteFriendsCell cell = cells.ElementAt(i);
            // Cell i covers friend index − 5 + i, so the twelve cells span from five rows above
            // the index to six below; index 10 covers friends 5–16.
            int friendIndex = index - 5 + i;

            if (friendIndex >= 0 && friendIndex < friendsCount) {

                FBFriend friend = FBConnect.Instance.friends[friendIndex];

                // A cell already showing this friend is left alone, so its picture download is not
                // restarted.
                if (friend != null && (cell.friend == null || !cell.friend.Equals(friend))) {
                    // Rows are 100 units tall, matching the content height set in UpdateFriends;
                    // friend 3 is centred at −350.
                    cell.transform.localPosition = new Vector3(189.25f, -100f * friendIndex - 50f, 0f);
                    cell.SetFriend(friend);
                } else if (friend == null) {
                    cell.transform.localPosition = new Vector3(189.25f, 5000f, 0f);
                }
            } else {
                // Rows past either end of the list are hidden and let go of their old friend.
                cell.transform.localPosition = new Vector3(189.25f, 5000f, 0f);
                cell.friend = null;
            }
        }
    }

    public void UpdateFriends() {

        content.sizeDelta = new Vector2(0f, FBConnect.Instance.friends.Count * 100f);
        scrollBar.value = 1f;

        index = 0;
        // An index of −1 differs from any real index, so the next Update lays out every cell
        // again.
        indexPrevious = -1;
        isChecked = true;

        for (int i = 0; i < FBConnect.Instance.friends.Count; i++) {
            FBConnect.Instance.friends[i].shouldInvite = true;
        }
    }

    public void CheckedAll() {

        // isChecked true means every friend is currently marked, so the press clears all of them.
        // Visible cells are updated directly because a cell only reads the flag when it gets a new
        // friend.
        if (isChecked) {

            for (int i = 0; i < FBConnect.Instance.friends.Count; i++) {
                FBConnect.Instance.friends[i].shouldInvite = false;
            }

            foreach (InviteFriendsCell cell in cells) {
                cell.UncheckedInvite();
            }

        } else {

            for (int i = 0; i < FBConnect.Instance.friends.Count; i++) {
                FBConnect.Instance.friends[i].shouldInvite = true;
            }

            foreach (InviteFriendsCell cell in cells) {
                cell.CheckedInvite();
            }
        }

        isChecked = !isChecked;
    }

    public void Send() {

        List<string> ids = new List<string>();

        // Only friends still marked are sent; with none marked the id list is empty.
        foreach (FBFriend friend in FBConnect.Instance.friends) {
            if (friend.shouldInvite) {
                ids.Add(friend.id);
            }
        }

        FB.AppRequest("Come play this game!", ids.AsEnumerable(), null, null, null, string.Empty, string.Empty,
            (IAppRequestResult result) => {
                // Only a request that was neither cancelled nor failed counts as invited and closes
                // the popup.
                if (!result.Cancelled && string.IsNullOrEmpty(result.Error)) {
                    InitScript.user.SetInvitedFriends();
                    Hide();
                }
            });
    }
}
