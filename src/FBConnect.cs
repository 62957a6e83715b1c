/*
 * Wraps the Facebook SDK in a singleton that is created on first use and kept across scene loads;
 * it starts the SDK, logs the player in, and reads their profile, picture and invitable friends
 * through Graph API requests. Login and GetFriends store one caller callback in callbackFct, and
 * the reply handlers call it and then clear it, so a second request made before the first is
 * answered replaces the earlier callback. The profile reply fills uid and InitScript.user, then
 * passes the current access token to FirebaseManager. The update methods forward database writes
 * only while the player is logged in, connected to the database and holding a uid.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
/// <summary>
/// One invitable friend read from the friends reply; AllFriendsCallback fills name, id and
/// pictureURL and leaves shouldInvite at false.
/// </summary>
public class FBFriend
{
    public string name;
    public string id;
    public string pictureURL;
    public bool shouldInvite;
}

public class FBConnect : MonoBehaviour {

    #region Fields
    private static FBConnect instance;
    //Fb
    protected FBConnectDelegate callbackFct;
    /// <summary>
    /// Facebook user id from the /me reply; it stays empty until APICallback finds an id, and the
    /// update methods do nothing while it is empty.
    /// </summary>
    public string uid = string.Empty;
    /// <summary>
    /// Replaced with a new list on every friends reply, so code holding the old reference keeps the
    /// previous contents.
    /// </summary>
    public List<FBFriend> friends =new List<FBFriend>();
    #endregion
    #region Events
    public delegate void FBConnectDelegate(bool success);
    /// <summary>
    /// Starts with an empty handler so it can be raised without a null check when nobody has
    /// subscribed.
    /// </summary>
    public static event VoidEventHandler OnFriendsChanged = () => { };
    #endregion
    #region Properties
    public static FBConnect Instance
    {
        get
        {
            // The first access creates a GameObject carrying this component; Start then marks it
            // DontDestroyOnLoad.
            return instance ?? (instance = new GameObject("FBConnect").AddComponent<FBConnect>());
        }
    }
    public static bool isLoggedIn
    {
        get
        {

            return FB.IsLoggedIn;
        }
    }
    public static bool isConnectedToDatabase = false;
    #endregion
    #region Functions
    #region Facebook
    private void Start()
    {
        DontDestroyOnLoad(this.gameObject);
        if (FB.IsLoggedIn)
        {
            AuthorizeDatabase();
        }
    }
    /// <summary>
    /// Init runs only while the SDK is not yet initialized; later calls just send the
    /// app-activation event again.
    /// </summary>
    public void Initialize()
    {
        if (!FB.IsInitialized)
        {
            FB.Init(OnInitComplete, OnHideUnity);
        }
        else
        {
            FB.ActivateApp();
        }

    }
    /// <summary>
    /// Once the SDK is up and a session already exists, the same three Graph requests are sent as
    /// after a fresh login.
    /// </summary>
    void OnInitComplete()
    {
        if (FB.IsInitialized)
        {
            InitScript.UpdateState();
            FB.ActivateApp();
            // Signin if user already logged in.
            if (FB.IsLoggedIn)
            {
                FB.API(requestMe, HttpMethod.GET, APICallback);
                FB.API(requestProfilePic, HttpMethod.GET, ProfilePhotoCallback);
                FB.API(requestInvitableFriends, HttpMethod.GET, AllFriendsCallback);

            }

        }
    }
    void OnHideUnity(bool isGameShown)
    {

    }
    /// <summary>
    /// On resume (pauseStatus false) activation is sent again and database authorization is
    /// retried; AuthorizeDatabase returns quietly if Firebase or the token is missing.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            AuthorizeDatabase();
        }
    }

    /// <summary>
    /// Uses the current token if it already holds user_friends; otherwise, logged in or not, it
    /// asks for that permission and fetches friends in FriendsAuthCallback. Either way, myCallback
    /// hears the outcome from AllFriendsCallback.
    /// </summary>
    public void GetFriends(FBConnectDelegate myCallback)
    {
        callbackFct = myCallback;
        if (FB.IsLoggedIn)
        {

            if (AccessToken.CurrentAccessToken.Permissions.Contains("user_friends"))
            {
                FB.API(requestInvitableFriends, HttpMethod.GET, AllFriendsCallback);
            }
            else
            {
                List<string> permissions = new List<string>();
                permissions.Add("user_friends");
                FB.LogInWithReadPermissions(permissions, FriendsAuthCallback);
            }
        }
        else
        {
            List<string> permissions = new List<string>();
            permissions.Add("user_friends");
            FB.LogInWithReadPermissions(permissions, FriendsAuthCallback);
        }
    }

    /// <summary>
    /// The login result is not checked; the friends request is sent anyway, and its own reply
    /// decides success.
    /// </summary>
    void FriendsAuthCallback(ILoginResult result)
    {
        FB.API(requestInvitableFriends, HttpMethod.GET, AllFriendsCallback);
    }

    /// <summary> NEw FB login method </summary>
    public void Login(FBConnectDelegate myCallback)
    {
        callbackFct = myCallback;

        if (FB.IsInitialized)
        {
            List<string> permissions = new List<string>();
            permissions.Add("public_profile");
            permissions.Add("email");
            permissions.Add("user_friends");
            FB.LogInWithReadPermissions(permissions, HandleResult);
        }
        else
        {
            // No login can start before the SDK is ready, so the caller hears of a failure.
            if (callbackFct != null)
                callbackFct(false);
            callbackFct = null;
        }
    }
    /// <summary>
    /// success is true only with no error, no cancellation and a non-empty raw reply; the empty
    /// branches leave it false. A null result returns before the callback runs and leaves
    /// callbackFct set. Otherwise the caller learns the outcome first, and then the profile,
    /// picture and friends requests are sent whether or not the login succeeded.
    /// </summary>
    protected void HandleResult(IResult result)
    {
        bool success = false;
        if (result == null)
        {
            return;
        }

        if (!string.IsNullOrEmpty(result.Error))
        {
        }
        else if (result.Cancelled)
        {
        }
        else if (!string.IsNullOrEmpty(result.RawResult))
        {
            success = true;
        }
        else
        {
        }
        if(callbackFct!=null)
            callbackFct(success);
        callbackFct = null;
        FB.API(requestMe, HttpMethod.GET, APICallback);
        FB.API(requestProfilePic, HttpMethod.GET, ProfilePhotoCallback);
        FB.API(requestInvitableFriends, HttpMethod.GET, AllFriendsCallback);
    }
    /// <summary>
    /// Each of id, email and name is optional and copied only when present; database authorization
    /// follows, since it needs the token that login has just produced.
    /// </summary>
    void APICallback(IResult result)
    {
        if (result == null)
        {
            return;
        }
        //We log first time login we load user values
        if (result.ResultDictionary == null)
        {
            return;
        }
        if (result.ResultDictionary.ContainsKey("id"))
        {
            uid = (string)result.ResultDictionary["id"];
        }
        if (result.ResultDictionary.ContainsKey("email"))
        {
            InitScript.user.email = (string)result.ResultDictionary["email"];

        }
        if (result.ResultDictionary.ContainsKey("name"))
        {
            InitScript.user.username = (string)result.ResultDictionary["name"];
        }
        AuthorizeDatabase();
    }
    /// <summary>
    /// Saves the picture as a Base64 JPEG string under the FBProfilePicture key; an error or a
    /// missing texture leaves the stored value unchanged.
    /// </summary>
    void ProfilePhotoCallback(IGraphResult result)
    {
        if (string.IsNullOrEmpty(result.Error) && result.Texture != null)
        {
            string picture = System.Convert.ToBase64String(result.Texture.EncodeToJPG());
            PlayerPrefs.SetString("FBProfilePicture", picture);
            PlayerPrefsSave.Save();
        }
    }
    void AllFriendsCallback(IResult result)
    {
        // The list is replaced before any check, so a failed reply leaves friends empty rather
        // than stale, and OnFriendsChanged is not raised.
        friends = new List<FBFriend>();
        if (result == null)
        {
            //Fb Request issue
            if (callbackFct != null)
                callbackFct(false);
            callbackFct = null;
            return;
        }
        IDictionary<string, object> response = result.ResultDictionary;

        if (response == null)
        {
            //Fb Request issue
            if (callbackFct != null)
                callbackFct(false);
            callbackFct = null;
            return;
        }
        if (!response.ContainsKey("data"))
        {
            //Fb Request issue
            if (callbackFct != null)
                callbackFct(false);
            callbackFct = null;
            return;
        }
        // Each entry needs picture.data.url, an id, and a first_name or name, or it is skipped.
        // For example, an entry with a name and a picture url but no first_name is kept under its
        // full name.
        List<object> data = (List<object>)response["data"];

        Dictionary<string, object> friend = new Dictionary<string, object>();

        foreach (object item in data)
        {
            friend = (Dictionary<string, object>)item;
            IDictionary<string, object> picture;
            if (friend.ContainsKey("picture"))
            {
                picture = (Dictionary<string, object>)friend["picture"];
            }
            else
            {
                continue;
            }
            IDictionary<string, object> pictureData;
            if (picture.ContainsKey("data"))
            {
                pictureData = (Dictionary<string, object>)picture["data"];
            }
            else
            {
                continue;
            }
            FBFriend f = new FBFriend();
            if (friend.ContainsKey("first_name"))
            {
                // first_name is preferred over name when both are present.
                f.name = friend["first_name"].ToString();
            }
            else if (friend.ContainsKey("name"))
            {
                f.name = friend["name"].ToString();
            }
            else
            {
                continue;
            }
            if (pictureData.ContainsKey("url"))
            {
                f.pictureURL = pictureData["url"].ToString();
            }
            else
            {
                continue;
            }
            if (friend.ContainsKey("id"))
            {
                f.id = friend["id"].ToString();
            }
            else
            {
                continue;
            }
            friends.Add(f);
        }
        // Raised only after the data list parses; an empty list still counts as success.
        OnFriendsChanged();
        if (callbackFct != null)
            callbackFct(true);
        callbackFct = null;
    }
    /// <summary>
    /// Needs both a loaded Firebase and a current token; if either is missing it does nothing, so
    /// the several callers above can invoke it freely.
    /// </summary>
    public void AuthorizeDatabase()
    {
        //We login and authorize the database only when the FIREBASE was loaded
        if (!FirebaseManager.IsAvailable())
        {
            return;
        }
        AccessToken token = AccessToken.CurrentAccessToken;

        if (token == null)
        {
            return;
        }
        FirebaseManager.Instance.AuthorizeDatabase(token);
    }
    #endregion


    #region UpdateDatabase

    /// <summary>
    /// Graph paths for the profile with name and email, the profile picture, and up to 100
    /// invitable friends carrying the fields AllFriendsCallback parses.
    /// </summary>
    const string requestMe = "/me?fields=name,email";
    const string requestProfilePic = "/me/picture";
    const string requestInvitableFriends = "/me/invitable_friends?fields=id,first_name,name,picture&limit=100";

    /// <summary>
    /// Each update method drops the write without reporting it unless the player is logged in, the
    /// database is flagged as connected and uid is set; dropped writes are not queued.
    /// </summary>
    public void UpdateChild(string path, string jsonValue)
    {
        if (!isLoggedIn) return;
        if (!isConnectedToDatabase) return;
        if (uid == string.Empty)
        {
            return;
        }
        FirebaseManager.UpdateChild(path, jsonValue);
    }
    public void UpdateChild(string path, object value)
    {
        if (!isLoggedIn) return;
        if (!isConnectedToDatabase) return;
        if (uid == string.Empty)
        {
            return;
        }
        FirebaseManager.UpdateChild(path, value);
    }

    public void UpdateLevel(int level, string jsonValue, string timestamp)
    {
        if (!isLoggedIn) return;
        if (!isConnectedToDatabase) return;
        if (uid == string.Empty)
        {
            return;
        }
        FirebaseManager.UpdateLevel(level, jsonValue, timestamp);
    }
    public void UpdateAchievement(string path, int value, string timestamp)
    {
        if (!isLoggedIn) return;
        if (!isConnectedToDatabase) return;
        if (uid == string.Empty)
        {
            return;
        }
        FirebaseManager.UpdateAchievement(path, value, timestamp);
    }



    #endregion
    #endregion
}
