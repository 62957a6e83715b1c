/*
 * Connects the game to Firebase. It checks the SDK dependencies, fetches Remote Config, and signs
 * in by exchanging a Facebook access token over HTTP for an ID token. After sign-in it builds a
 * REST reference to the player's node under users. It then either seeds that node from the local
 * user or reconciles it section by section using timestamps. The static update helpers write
 * single children through that shared reference and do nothing until sign-in has set it.
 * FetchRemoteConfig only works once CheckAvailability has set the status to Available.
 */
using Facebook.MiniJSON;
using Facebook.Unity;
using Firebase;
using Firebase.Analytics;
using Firebase.RemoteConfig;
using REST;
using Stores;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;

public class FirebaseManager : MonoBehaviour
{
    /// <summary>
    /// Backing field for the lazily created singleton returned by Instance.
    /// </summary>
    private static FirebaseManager _Instance;
    /// <summary>
    /// Starts as UnavailableOther, so IsAvailable reports false until CheckAvailability finishes.
    /// It may be written from a task continuation, not the main thread.
    /// </summary>
    public static Firebase.DependencyStatus currentStatus = Firebase.DependencyStatus.UnavailableOther;

    /// <summary>
    /// Points at users/&lt;uid&gt;. It stays null until WaitForAuthorization gets an ID token, and
    /// the update helpers check for that null before writing.
    /// </summary>
    private static REST.Firebase firebaseUser;
    private static string s_users = "users";
    private static string s_levels = "levels";

    public static FirebaseManager Instance
    {
        get
        {
            // Unity's overloaded == also treats a destroyed component as null, so a destroyed
            // instance is replaced by a fresh GameObject. Start then keeps it alive across scene
            // loads.
            if (_Instance == null)
            {
                _Instance = new GameObject("FirebaseManager").AddComponent<FirebaseManager>();
            }
            return _Instance;
        }
    }

    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

	public static void CheckAvailability()
	{
		try
		{
			if (Firebase.FirebaseApp.CheckDependencies() == Firebase.DependencyStatus.Available)
			{
				currentStatus = Firebase.DependencyStatus.Available;
			}
			else
			{
				// The repair runs asynchronously and currentStatus keeps its old value until the
				// continuation re-checks. A call to IsAvailable straight after this can therefore
				// still return false.
				Firebase.FirebaseApp.FixDependenciesAsync().ContinueWith(task => {
					currentStatus = Firebase.FirebaseApp.CheckDependencies();
				});
			}
		}
		catch
		{
			// An exception from the dependency check leaves Firebase marked unavailable, so every
			// Remote Config call is skipped.
			currentStatus = DependencyStatus.UnavailableOther;
		}
	}

	public static bool IsAvailable()
    {
        return currentStatus == Firebase.DependencyStatus.Available;
    }

	public static void FetchRemoteConfig()
	{
		if (IsAvailable())
		{
			// These defaults answer Remote Config lookups until a fetch succeeds and is activated.
			Dictionary<string, object> defaults = new Dictionary<string, object>();
			defaults.Add("rate_android", false);
			defaults.Add("rate_ios", false);
			defaults.Add("rate_coins", 100);
			defaults.Add("version_android", "0.0");
			defaults.Add("version_ios", "0.0");
			FirebaseRemoteConfig.SetDefaults(defaults);
			// Three hours: cached values younger than this are reused rather than fetched again.
			TimeSpan cacheExpiration = new TimeSpan(3, 0, 0);
			FirebaseRemoteConfig.FetchAsync(cacheExpiration).ContinueWith(FetchComplete);
		}
	}

	/// <summary>
	/// Runs as a task continuation. Exceptions are swallowed, so a failure here only shows up as
	/// missing log lines and inactive values.
	/// </summary>
	private static void FetchComplete(Task fetchTask)
    {
        try
        {
            if (fetchTask.IsCanceled)
            {
                Debug.Log("Fetch canceled.");
            }
            else if (fetchTask.IsFaulted)
            {
                Debug.Log("Fetch encountered an error.");
            }
            else if (fetchTask.IsCompleted)
            {
                Debug.Log("Fetch completed successfully!");
            }

            // Activation depends on LastFetchStatus rather than on the task state above. Only
            // Success calls ActivateFetched, so failed or pending fetches keep the previous
            // values.
            switch (FirebaseRemoteConfig.Info.LastFetchStatus)
            {
                case LastFetchStatus.Success:
                    FirebaseRemoteConfig.ActivateFetched();
                    Debug.Log("Remote data loaded and ready.");
                    break;
                case LastFetchStatus.Failure:
                    switch (FirebaseRemoteConfig.Info.LastFetchFailureReason)
                    {
                        case FetchFailureReason.Error:
                            Debug.Log("Fetch failed for unknown reason");
                            break;
                        case FetchFailureReason.Throttled:
                            Debug.Log("Fetch throttled until " + FirebaseRemoteConfig.Info.ThrottledEndTime);
                            break;
                    }
                    break;
                case LastFetchStatus.Pending:
                    Debug.Log("Latest Fetch call still pending.");
                    break;
            }
        }
        catch { }
	}

	/// <summary>
	/// Must be called on the instance because the wait runs as a coroutine. A null token returns at
	/// once and leaves isConnectedToDatabase as it was.
	/// </summary>
	public void AuthorizeDatabase(AccessToken vToken)
	{
		if (vToken == null)
			return;

		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("content-type", "application/json");

		// postBody carries the Facebook token and provider id. returnSecureToken asks the service
		// to include idToken in the response, which WaitForAuthorization reads.
		string jsonRequest = @"{""postBody"":""access_token=" + vToken.TokenString + @"&providerId=facebook.com"",""requestUri"":""http://localhost"",""returnIdpCredential"":true,""returnSecureToken"":true}";
		WWW data = new WWW("https://www.googleapis.com/identitytoolkit/v3/relyingparty/verifyAssertion?key=YOUR_FIREBASE_API_KEY", System.Text.Encoding.UTF8.GetBytes(jsonRequest), headers);
		StartCoroutine(WaitForAuthorization(data));
	}

	private IEnumerator WaitForAuthorization(WWW data)
	{
		// Suspends the coroutine until the request finishes, whether it succeeds or fails.
		yield return data;

		if (data.error != null)
		{
			Debug.Log("There was an error sending request: " + data.error);
			// Only a transport error clears the flag. A response that parses but has no idToken
			// leaves the flag unchanged and sets no reference.
			FBConnect.isConnectedToDatabase = false;
		}
		else
		{
			Dictionary<string, object> dict = Json.Deserialize(data.text) as Dictionary<string, object>;
			if (dict != null && dict.ContainsKey("idToken"))
			{
				string idToken = dict["idToken"] as string;
				// Every later read and write in this class goes through this users/<uid>
				// reference.
				firebaseUser = REST.Firebase.CreateNew("game-database.example", idToken).Child(s_users).Child(FBConnect.Instance.uid);

				firebaseUser.GetValueCallback(string.Empty, (sender, snapshot) =>
				{
					// A null FirstKey means the node holds no data, so the player is new and is
					// seeded from local state; otherwise local and stored state are reconciled.
					if (snapshot.FirstKey == null)
					{
						AddUserIntoDatabase();
					}
					else
					{
						GetUserDataFromDatabase(snapshot);
					}
					FBConnect.isConnectedToDatabase = true;
					// UserID is saved only after GetUserDataFromDatabase has run, so
					// reconciliation compares against the account saved by the previous login.
					PlayerPrefs.SetString("UserID", FBConnect.Instance.uid);
					PlayerPrefsSave.Save();
				});
			}
		}
	}

	/// <summary>
	/// Seeds a new player's node from the local user after adding 10 gems. It returns without
	/// writing when the player is not logged in or the uid is empty. firebaseUser must already be
	/// set.
	/// </summary>
	public static void AddUserIntoDatabase()
	{
		if (!FBConnect.isLoggedIn || FBConnect.Instance.uid == String.Empty)
			return;

		InitScript.user.AddGems(10);

        // Stamps the levels with the current time as a UTC file time: 100-nanosecond ticks since
        // 1601, as a decimal string.
        InitScript.user.levels_timestamp = System.DateTime.Now.ToFileTimeUtc().ToString();
        string jsonUserValue = JsonUtility.ToJson(InitScript.user);
		firebaseUser.SetValue(jsonUserValue, true);
		// Each level row is written to its own child under levels, keyed by its level number.
		foreach (int key in InitScript.user.levels.Keys)
        {
            LevelStats lstat = InitScript.user.levels[key];
            firebaseUser.Child(s_levels).Child(key.ToString()).SetValue(JsonUtility.ToJson(lstat), true);
        }
	}

	/// <summary>
	/// For each section, an older stored timestamp on the same account uploads the local copy, and
	/// any other difference adopts the stored copy. Equal timestamps change nothing. For example,
	/// stored gems at 10:00 and local gems at 11:00 on the same account push the local gems; after
	/// a different account was last saved, the stored gems win.
	/// </summary>
	public static void GetUserDataFromDatabase(DataSnapshot snapshot)
	{
		if (FBConnect.Instance.uid == String.Empty)
			return;

		// The default "1" makes this false on a device that has never saved a UserID, so a first
		// login never uploads local data over stored data.
		bool currentUser = FBConnect.Instance.uid.Equals(PlayerPrefs.GetString("UserID", "1"));

		string rawJson = snapshot.RawJson;
		// The JSON is parsed twice: typed fields come from JsonUtility, and key presence and
		// nested maps or lists come from the MiniJSON dictionary.
		User databaseUser = JsonUtility.FromJson<User>(rawJson);

		Dictionary<string, object> data = Json.Deserialize(rawJson) as Dictionary<string, object>;

		if (data.ContainsKey("achievements_timestamp"))
		{
			string achievements_timestamp = data["achievements_timestamp"] as string;
			var aDate = StringToDateTime.ToDateTime(achievements_timestamp);
			var bDate = StringToDateTime.ToDateTime(Achievements.Instance.timestamp);
			// Local achievements are uploaded only when they are newer and belong to this account;
			// otherwise any difference takes the stored set together with its timestamp.
			if (aDate < bDate && currentUser)
			{
				Achievements.Instance.UpdateToDatabase();
			}
			else if (aDate != bDate)
			{
				var achievements = data["achievements"] as Dictionary<string, object>;
				Achievements.Instance.UpdateFromDatabase(achievements, achievements_timestamp);
			}
		}

		// A singular dailyReward node is turned into local dailyRewards and written back under
		// dailyRewards. The old node is then deleted, so this branch runs once per stored node.
		if (data.ContainsKey("dailyReward"))
		{
			var timeData = data["dailyReward"] as Dictionary<string, object>;
			TimestampInt newTs = new TimestampInt();
			// Going through a string accepts whatever boxed numeric type the parser produced for
			// the count.
			newTs.count = Int32.Parse(Convert.ToString(timeData["count"]));
			newTs.timestamp = Convert.ToString(timeData["timestamp"]);
			InitScript.user.SetToNewDailyReward(newTs);
            string jsonDailyValue = JsonUtility.ToJson(InitScript.user.dailyRewards);
            firebaseUser.Child("dailyRewards").SetValue(jsonDailyValue, true);
            firebaseUser.Child("dailyReward").Delete();
		}
		else
		{
            var aDate = StringToDateTime.ToDateTime(databaseUser.dailyRewards.timestamp);
            var bDate = StringToDateTime.ToDateTime(InitScript.user.dailyRewards.timestamp);
            if (aDate < bDate && currentUser)
			{
                string jsonDailyValue = JsonUtility.ToJson(InitScript.user.dailyRewards);
                firebaseUser.Child("dailyRewards").SetValue(jsonDailyValue, true);
            }
			else if (aDate != bDate)
			{
				InitScript.user.SetDailyReward(databaseUser.dailyRewards);
			}
		}

		// The rating flags have no timestamps, so any difference is settled in favour of the
		// stored value.
		if (databaseUser.rated != InitScript.user.rated)
		{
			InitScript.user.SetRated(databaseUser.rated, false);
        }

		if (databaseUser.ratedOnce != InitScript.user.ratedOnce)
		{
			InitScript.user.SetRatedOnce(databaseUser.ratedOnce, false);
        }

		// Gems, lives, both boosters and the three elixirs all follow the same timestamp rule as
		// achievements.
		if (StringToDateTime.ToDateTime(databaseUser.gems.timestamp) < StringToDateTime.ToDateTime(InitScript.user.gems.timestamp) && currentUser)
		{
            firebaseUser.Child("gems").SetValue(JsonUtility.ToJson(InitScript.user.gems), true);
		}
		else if (StringToDateTime.ToDateTime(databaseUser.gems.timestamp) != StringToDateTime.ToDateTime(InitScript.user.gems.timestamp))
		{
			InitScript.user.SetGems(databaseUser.gems);
		}

		if (StringToDateTime.ToDateTime(databaseUser.lives.timestamp) < StringToDateTime.ToDateTime(InitScript.user.lives.timestamp) && currentUser)
		{
            firebaseUser.Child("lives").SetValue(JsonUtility.ToJson(InitScript.user.lives), true);
		}
		else if (StringToDateTime.ToDateTime(databaseUser.lives.timestamp) != StringToDateTime.ToDateTime(InitScript.user.lives.timestamp))
		{
			// SetLifes returns an enumerator, so it is run as a coroutine on the InitScript
			// instance.
			InitScript.Instance.StartCoroutine(InitScript.user.SetLifes(databaseUser.lives));
        }

		if (StringToDateTime.ToDateTime(databaseUser.elixir1.timestamp) < StringToDateTime.ToDateTime(InitScript.user.elixir1.timestamp) && currentUser)
		{
			firebaseUser.Child("elixir1").SetValue(JsonUtility.ToJson(InitScript.user.elixir1), true);
		}
		else if (StringToDateTime.ToDateTime(databaseUser.elixir1.timestamp) != StringToDateTime.ToDateTime(InitScript.user.elixir1.timestamp))
		{
			InitScript.user.SetBoosters(BoosterType.Elixir1, databaseUser.elixir1);
		}

		if (StringToDateTime.ToDateTime(databaseUser.elixir2.timestamp) < StringToDateTime.ToDateTime(InitScript.user.elixir2.timestamp) && currentUser)
		{
			firebaseUser.Child("elixir2").SetValue(JsonUtility.ToJson(InitScript.user.elixir2), true);
		}
		else if (StringToDateTime.ToDateTime(databaseUser.elixir2.timestamp) != StringToDateTime.ToDateTime(InitScript.user.elixir2.timestamp))
		{
			InitScript.user.SetBoosters(BoosterType.Elixir2, databaseUser.elixir2);
		}

		if (StringToDateTime.ToDateTime(databaseUser.elixir3.timestamp) < StringToDateTime.ToDateTime(InitScript.user.elixir3.timestamp) && currentUser)
		{
			firebaseUser.Child("elixir3").SetValue(JsonUtility.ToJson(InitScript.user.elixir3), true);
		}
		else if (StringToDateTime.ToDateTime(databaseUser.elixir3.timestamp) != StringToDateTime.ToDateTime(InitScript.user.elixir3.timestamp))
		{
			InitScript.user.SetBoosters(BoosterType.Elixir3, databaseUser.elixir3);
		}

		if (StringToDateTime.ToDateTime(databaseUser.fireBooster.timestamp) < StringToDateTime.ToDateTime(InitScript.user.fireBooster.timestamp) && currentUser)
		{
			firebaseUser.Child("fireBooster").SetValue(JsonUtility.ToJson(InitScript.user.fireBooster), true);
		}
		else if (StringToDateTime.ToDateTime(databaseUser.fireBooster.timestamp) != StringToDateTime.ToDateTime(InitScript.user.fireBooster.timestamp))
		{
			InitScript.user.SetBoosters(BoosterType.FireBooster, databaseUser.fireBooster);
		}

		if (StringToDateTime.ToDateTime(databaseUser.magicBooster.timestamp) < StringToDateTime.ToDateTime(InitScript.user.magicBooster.timestamp) && currentUser)
		{
			firebaseUser.Child("magicBooster").SetValue(JsonUtility.ToJson(InitScript.user.magicBooster), true);
		}
		else if (StringToDateTime.ToDateTime(databaseUser.magicBooster.timestamp) != StringToDateTime.ToDateTime(InitScript.user.magicBooster.timestamp))
		{
			InitScript.user.SetBoosters(BoosterType.MagicBooster, databaseUser.magicBooster);
		}

		if (StringToDateTime.ToDateTime(databaseUser.rainbowBooster.timestamp) < StringToDateTime.ToDateTime(InitScript.user.rainbowBooster.timestamp) && currentUser)
		{
			firebaseUser.Child("rainbowBooster").SetValue(JsonUtility.ToJson(InitScript.user.rainbowBooster), true);
		}
		else if (StringToDateTime.ToDateTime(databaseUser.rainbowBooster.timestamp) != StringToDateTime.ToDateTime(InitScript.user.rainbowBooster.timestamp))
		{
			InitScript.user.SetBoosters(BoosterType.RainbowBooster, databaseUser.rainbowBooster);
		}

		// Level rows are read from the snapshot as a JSON array, so a row's position is its level
		// key; null gaps still advance the index so later levels keep their numbers. Sparse keys
		// come as an object instead, and are laid out the same way.
		if (data.ContainsKey(s_levels))
		{
            // Stored rows are parsed only when the timestamps differ. For example, an object
            // {"1":{…},"3":{…}} becomes [null, row, null, row], which gives databaseUser.levels
            // the keys 1 and 3.
            if (StringToDateTime.ToDateTime(databaseUser.levels_timestamp) != StringToDateTime.ToDateTime(InitScript.user.levels_timestamp))
			{
				var levels = data[s_levels] as List<object>;
				var levelsByKey = data[s_levels] as Dictionary<string, object>;
				if (levelsByKey != null)
				{
					levels = new List<object>();
					foreach (var pair in levelsByKey)
					{
						int key = Int32.Parse(pair.Key);
						while (levels.Count <= key) levels.Add(null);
						levels[key] = pair.Value;
					}
				}
				// index counts every slot, including null ones, so it always equals the level key
				// of the current row.
				int index = 0;
				foreach (var item in levels)
				{
					var levelStats = item as Dictionary<string, object>;
					if (levelStats == null)
					{
						index++;
						continue;
					}
					LevelStats lstat = new LevelStats();
					lstat.score = Int32.Parse(Convert.ToString(levelStats["score"]));
					lstat.stars = Int32.Parse(Convert.ToString(levelStats["stars"]));
					lstat.winCount = Int32.Parse(Convert.ToString(levelStats["winCount"]));
					lstat.failedCount = Int32.Parse(Convert.ToString(levelStats["failedCount"]));
					databaseUser.levels.Add(index, lstat);
					index++;
				}
			}
			// Only rows that are missing in storage, or where any stored counter is lower than the
			// local one, are uploaded.
			if (StringToDateTime.ToDateTime(databaseUser.levels_timestamp) < StringToDateTime.ToDateTime(InitScript.user.levels_timestamp) && currentUser)
			{
				foreach (int key in InitScript.user.levels.Keys)
				{
					LevelStats lstat = InitScript.user.levels[key];
					if (!databaseUser.levels.ContainsKey(key) ||
						databaseUser.levels[key].score < lstat.score ||
						databaseUser.levels[key].stars < lstat.stars ||
						databaseUser.levels[key].winCount < lstat.winCount ||
						databaseUser.levels[key].failedCount < lstat.failedCount)
					{
						firebaseUser.Child(s_levels).Child(key.ToString()).SetValue(JsonUtility.ToJson(lstat), true);
					}
				}
				// The timestamp is written after the rows so that stored levels count as current
				// on the next reconcile.
				firebaseUser.Child("levels_timestamp").SetValue(InitScript.user.levels_timestamp);
			}
			else if (StringToDateTime.ToDateTime(databaseUser.levels_timestamp) != StringToDateTime.ToDateTime(InitScript.user.levels_timestamp))
			{
				// Stored levels replace local ones. The map refresh and state update run only when
				// a LevelsMap instance exists.
				InitScript.user.SetLevels(databaseUser.levels, databaseUser.levels_timestamp);

				if (LevelsMap.Instance != null)
				{
					LevelsMap.Instance.UpdateFromDatabase();
					InitScript.UpdateState();
				}
			}
		}
	}

	/// <summary>
	/// Writes a JSON string with the same true argument used by every JSON write in this class. The
	/// object overload below writes without it.
	/// </summary>
	public static void UpdateChild(string path, string jsonValue)
    {
        if (firebaseUser == null)
            return;

        firebaseUser.Child(path).SetValue(jsonValue, true);
	}

	public static void UpdateChild(string path, object value)
	{
		if (firebaseUser == null)
			return;

		firebaseUser.Child(path).SetValue(value);
	}

	/// <summary>
	/// Writes the level row first and then levels_timestamp, so the next reconcile sees the stored
	/// levels as current.
	/// </summary>
	public static void UpdateLevel(int level, string jsonValue, string timestamp)
    {
        if (firebaseUser == null)
            return;

        firebaseUser.Child(s_levels).Child(level.ToString()).SetValue(jsonValue, true);
        firebaseUser.Child("levels_timestamp").SetValue(timestamp);
    }

	/// <summary>
	/// Sets one achievement value and then achievements_timestamp, which GetUserDataFromDatabase
	/// compares with the local timestamp.
	/// </summary>
	public static void UpdateAchievement(string path, int value, string timestamp)
	{
		if (firebaseUser == null)
			return;

		firebaseUser.Child("achievements").Child(path).SetValue(value);
		firebaseUser.Child("achievements_timestamp").SetValue(timestamp);
	}
}
