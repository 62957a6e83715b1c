using System;
using System.Diagnostics;
using System.IO;

// Starts the program as a player would, with its own PlayerPrefs and files in a folder, and feeds it typed commands.
static class Play
{
    public static string NewFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    // a new folder whose PlayerPrefs.json holds these saved keys (the members of a JSON object)
    public static string Saved(string prefs)
    {
        string dir = NewFolder();
        File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), "{" + prefs + "}");
        return dir;
    }

    public static string Run(params string[] commands) { return RunIn(NewFolder(), commands); }

    // runs the program in dir (a second run in the same folder is a returning player); returns what it printed
    public static string RunIn(string dir, params string[] commands) { return RunWith(dir, null, null, commands); }

    // the same with one setting (an environment variable) given
    public static string RunWith(string dir, string setting, string value, params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Game.dll"))
        {
            WorkingDirectory = dir,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        foreach (var key in new[] { "GAME_PREFS", "GAME_DB", "GAME_NETWORK", "GAME_LANGUAGE", "GAME_FB_ACCOUNT", "GAME_REMOTE_CONFIG" })
            start.Environment.Remove(key);
        if (setting != null) start.Environment[setting] = value;
        using var p = Process.Start(start);
        var error = p.StandardError.ReadToEndAsync();
        p.StandardInput.Write(string.Join("\n", commands) + "\n");
        p.StandardInput.Close();
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        File.WriteAllText(Path.Combine(dir, "stderr.txt"), error.Result);
        return output;
    }
}
