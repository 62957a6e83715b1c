/*
 * Drives sign-in, database mirroring, invites, sharing, ads and remote config, refill
 * notifications and the daily reward through scripted runs. The network is turned off with
 * GAME_NETWORK none, and the signed-in account and the database are shaped through JSON files in
 * the run's folder. The command arrays at the top are chained with Then into one script.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

public class OnlineTests
{
    static readonly string[] connect = { "press OpenConnectToFBPopup", "wait 1", "press ConnectToFB", "wait 2" };
    static readonly string[] playLevel1 = { "press LoadScene map", "press TouchLevel 1", "press Play", "wait 1" };
    // a signed-in player entering the map is offered the invite first, which holds the map until closed
    static readonly string[] playLevel1SignedIn = { "press LoadScene map", "press CloseMenu", "wait 1", "press TouchLevel 1", "press Play", "wait 1" };

    /// <summary>
    /// Then returns a new array, so the shared command arrays are never changed.
    /// </summary>
    static string[] Then(string[] first, params string[] more) { return first.Concat(more).ToArray(); }

    [Fact]
    public void ConnectShowsTheProfileUploadsANewUserAndMirrorsLaterSaves()
    {
        // The state command sits between connecting and playing, so the profile and gems are
        // printed before level 1 spends a life.
        string output = Play.Run(Then(Then(connect, "state"), playLevel1SignedIn));

        Assert.Contains("facebook: Local Player player@example.com picture friends Anna Ben Clara", output);
        Assert.Contains("gems: 60", output);
        Assert.Contains("> Analytics Connected To FB {}", output);
        // A new user is first written whole under users/100001, and later saves go to single paths
        // such as its lives.
        Assert.Matches("> Database users/100001 = .*\"gems\":\\{\"count\":60", output);
        Assert.Contains("> Database users/100001/lives = {\"count\":4", output);
    }

    [Fact]
    public void ConnectWithoutNetworkOrCancelledShowsTheError()
    {
        string offline = Play.RunWith(Play.NewFolder(), "GAME_NETWORK", "none", "press OpenConnectToFBPopup");
        string dir = Play.NewFolder();
        // A cancel flag in the account file makes the connect attempt fail.
        File.WriteAllText(Path.Combine(dir, "facebook-account.json"), "{\"id\":\"42\",\"name\":\"Ada\",\"cancel\":true}");
        string cancelled = Play.RunIn(dir, connect);

        Assert.Contains("popup Error: (open) No internet connection.", offline);
        // The opening press's own name is removed first, so only a later connect step would match.
        Assert.DoesNotContain("ConnectToFB", offline.Replace("OpenConnectToFBPopup", ""));
        Assert.Contains("popup Error: (open) Something went wrong. Please try again.", cancelled);
        Assert.DoesNotContain("facebook:", cancelled);
        Assert.DoesNotContain("> Database", cancelled);
    }

    [Fact]
    public void InviteFriendsFromTheAccountFileSendsTheRequest()
    {
        string dir = Play.NewFolder();
        File.WriteAllText(Path.Combine(dir, "facebook-account.json"),
            "{\"id\":\"42\",\"name\":\"Ada Byron\",\"email\":\"ada@example.com\",\"friends\":[{\"id\":\"43\",\"name\":\"Grace Hopper\"},{\"id\":\"44\",\"name\":\"Alan Turing\"}]}");
        string output = Play.RunIn(dir, Then(connect, "press LoadScene map", "press Send", "wait 1"));

        Assert.Contains("popup InviteFriends: (open) Grace | Alan", output);
        // The request goes to both friend ids from the account file, in file order.
        Assert.Contains("> FB.AppRequest \"Come play this game!\" to 43,44", output);
        Assert.Contains("popup InviteFriends: -", output);
    }

    [Fact]
    public void ShareFirstSignsInThenSharesTheLevel()
    {
        // one shot at each stripe of level 1's first three balls wins it
        string output = Play.Run(Then(playLevel1, "wait 5", "press Play", "wait 1", "touch 540 1500", "release 560 1600", "wait 8", "touch 540 1500", "release 687 1600", "wait 8",
            "touch 540 1500", "release 349 1600", "wait 25", "press Share", "wait 1", "state", "press Share"));

        int signedIn = output.IndexOf("facebook: Local Player");
        // The share line must come after the profile line, so the first Share press signs in
        // before sharing.
        Assert.True(signedIn > 0 && output.IndexOf("> FB.FeedShare") > signedIn);
        Assert.Matches(@"> FB.FeedShare http://www.puzzle-studio.example/test_php.php\?level=1&stars=3&points=\d+", output);
        Assert.Matches(@"popup MenuComplete: \(open\) Level 1 \| \d+ \| Shared! \| 3 stars", output);
    }

    [Fact]
    public void LaterLoginOnAnotherDeviceTakesTheSavedUserAndOfflineNothingIsMirrored()
    {
        string first = Play.NewFolder(), second = Play.NewFolder();
        Play.RunIn(first, Then(connect, playLevel1SignedIn));
        // the database holds level 1 alone, under its key, with a score won elsewhere
        var played = JsonNode.Parse(File.ReadAllText(Path.Combine(first, "database.json")));
        // A level 1 result of 700 points and 2 stars is planted in the first device's database and
        // copied to the second folder.
        played["users"]["100001"]["levels"]["1"] = new JsonObject { ["score"] = 700, ["stars"] = 2, ["winCount"] = 1, ["failedCount"] = 0 };
        File.WriteAllText(Path.Combine(second, "database.json"), played.ToJsonString());
        string merged = Play.RunIn(second, connect);
        // The first folder's earlier play already spent a life, so playing again offline leaves 3
        // and writes nothing to the database.
        string offline = Play.RunWith(first, "GAME_NETWORK", "none", playLevel1);
        // the same user signs in again with achievements newer on this device than in the database
        string dir = Play.NewFolder(), db = Path.Combine(dir, "database.json"), prefs = Path.Combine(dir, "PlayerPrefs.json");
        Play.RunIn(dir, connect);
        // The database copy is 13 days old and the device copy 4 days, so the device's 9 wins and
        // is uploaded along with its claimed flag and timestamp.
        string older = DateTime.UtcNow.AddDays(-13).ToFileTimeUtc().ToString(), newer = DateTime.UtcNow.AddDays(-4).ToFileTimeUtc().ToString();
        var tree = JsonNode.Parse(File.ReadAllText(db));
        tree["users"]["100001"]["achievements"] = new JsonObject { ["Get10Stars"] = 8 };
        tree["users"]["100001"]["achievements_timestamp"] = older;
        File.WriteAllText(db, tree.ToJsonString());
        var saved = JsonNode.Parse(File.ReadAllText(prefs));
        saved["Achievement.Get10Stars"] = 9;
        saved["Achievements_TimeStamp"] = newer;
        File.WriteAllText(prefs, saved.ToJsonString());
        string uploaded = Play.RunIn(dir, connect);

        Assert.Contains("lives: 4 refill in", merged);
        Assert.Contains("gems: 60", merged);
        // An existing user is not written whole again; its saved level is merged into the local
        // prefs instead.
        Assert.DoesNotContain("> Database users/100001 =", merged);
        string secondPrefs = File.ReadAllText(Path.Combine(second, "PlayerPrefs.json"));
        Assert.Contains("\"Score1\":700", secondPrefs);
        Assert.Contains("\"Level.001.StarsCount\":2", secondPrefs);
        Assert.Contains("lives: 3", offline);
        Assert.DoesNotContain("> Database", offline);
        Assert.Contains("> Database users/100001/achievements/Get10Stars = 9", uploaded);
        Assert.Contains("> Database users/100001/achievements/Get10Stars_Claimed = 0", uploaded);
        Assert.Contains("> Database users/100001/achievements_timestamp = \"" + newer + "\"", uploaded);
        Assert.Contains("\"Get10Stars\":9", File.ReadAllText(db));
    }

    [Fact]
    public void StartInitialisesAdsAndFetchesRemoteConfig()
    {
        string dir = Play.NewFolder(), offlineDir = Play.NewFolder();
        // Both folders hold the same config, so the offline run's failure comes from the network
        // setting alone.
        foreach (var d in new[] { dir, offlineDir }) File.WriteAllText(Path.Combine(d, "remote-config.json"), "{\"rate_coins\":30}");
        string output = Play.RunIn(dir, "press LoadScene map", "wait 1");
        string offline = Play.RunWith(offlineDir, "GAME_NETWORK", "none", "press LoadScene map", "wait 1");

        Assert.Contains("> Advertisement.Initialize", output);
        Assert.Contains("> RemoteConfig fetch Success {rate_coins=30}", output);
        Assert.Contains("> RemoteConfig fetch Failure", offline);
    }

    [Fact]
    public void RefillingLivesCancelsTheRefillNotificationAndLeavingSchedulesTheComeBack()
    {
        // Pause and resume follow the refill, so the come-back notification and the new config
        // fetch are looked for in the output after each.
        string output = Play.Run(Then(playLevel1, "press LoadScene map", "press MenuBuyLifes.Show", "wait 1", "press Refill", "pause", "resume"));

        Assert.Matches("notification RefilledLives: .* Your lives are full again!", output);
        Assert.Contains("notification RefilledLives: -", output);
        Assert.Contains("> Analytics Shop Refill Lives {Location=Buy from Map}", output);
        Assert.Contains("> FirebaseAnalytics Shop_Refill_Lives {Location=Buy from Map}", output);
        // The come-back date is three days from now, compared by its yyyy-MM-dd text.
        Assert.Contains("> Notification scheduled 2 at " + DateTime.UtcNow.AddDays(3).ToString("yyyy-MM-dd"), output.Split("$ pause")[1]);
        Assert.Contains("> RemoteConfig fetch Success", output.Split("$ resume")[1]);
    }

    [Fact]
    public void DailyRewardGoesByTheDeviceClockWithoutTimeServerAndNeedsTheNetwork()
    {
        string[] claim = { "press LoadScene map", "press DailyRewards.ClaimDay Day1" };
        string output = Play.Run(claim);
        // The same claim in a fresh folder with the network off must show the error and no claim
        // popup.
        string offline = Play.RunWith(Play.NewFolder(), "GAME_NETWORK", "none", claim);

        Assert.Contains("popup DailyRewardsClaim: (open) Day 1", output);
        Assert.Contains("popup Error: (open) No internet connection.", offline);
        Assert.DoesNotContain("DailyRewardsClaim", offline);
    }
}
