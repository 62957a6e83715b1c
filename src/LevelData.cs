/*
 * Holds the current level's settings in static fields and fills them from text assets under
 * Resources/Levels. LoadLevel picks a file variant by comparing the player's failure count with
 * the AFTER FAILED COUNT thresholds in the variant files. LoadDataFromLocal then reads the text,
 * and ProcessGameDataFromString parses it line by line. Keyword lines set fields, and any other
 * line is read as a row of space-separated cell numbers into map. After the map is parsed,
 * colorsLevel is topped up with random colours until it reaches the COLOR LIMIT count. The editor
 * path reads only the mode and boss type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelData
{
	public static int level = -1;
	/// <summary>
	/// Flat grid stored row by row with maxCols cells per row, so cell (row, col) sits at row * 11
	/// + col; 770 cells allow 70 rows.
	/// </summary>
	public static int[] map = new int[11*5*14];
	/// <summary>
	/// Row stride used when writing parsed rows into map.
	/// </summary>
	private static int maxCols = 11;
	public static int levelType = 0;
	public static ModeGame mode;
	public static PotType pot = PotType.pot1;
	public static RoundPosition roundPosition = RoundPosition.none;
	public static CharacterType characterType = CharacterType.none;
	public static BossType bossType = BossType.none;

	public static BossAttackType bossAttackType = BossAttackType.none;
	public static int bossAttackFrequency;
	public static int bossAttackNumberOfItems;

	public static BossDamageType bossDamageType = BossDamageType.oneItem;

	public static int limitAmount;
	public static string[] catapultColorsQueue;

	/// <summary>
	/// Colour ball types present in the map (cell values 1 to 5), plus any added to reach colors;
	/// LoadLevel clears it before each load.
	/// </summary>
	public static HashSet<BallType> colorsLevel = new HashSet<BallType>(); 

	private static bool startReadData = false;
	/// <summary>
	/// Wanted number of distinct colours, from the COLOR LIMIT line.
	/// </summary>
	public static int colors = 0;

	/// <summary>
	/// Reads Levels/&lt;n&gt;_&lt;mod&gt; and returns the number on its first AFTER FAILED COUNT
	/// line, or -1 when the file or that line is missing.
	/// </summary>
	public static int GetAfterFailedCountFromFile(int n, int mod)
    {
		var txtLoaded = (Resources.Load("Levels/" + n + "_" + mod)) as TextAsset;
		if (txtLoaded == null)
		{
			return -1;
		}

		// Splitting on newline alone leaves any carriage return at line ends; the Trim before
		// parsing removes it.
		var lines = txtLoaded.text.Split(s_n, StringSplitOptions.RemoveEmptyEntries);
		foreach (var rawLine in lines)//upper lines
		{
			if (rawLine.StartsWith(s_AFTERFAILEDCOUNT, StringComparison.OrdinalIgnoreCase))
			{
				var majorData = rawLine.Replace(s_AFTERFAILEDCOUNT, string.Empty).Trim();
				return int.Parse(majorData);
			}
		}
		return -1;
	}

	public static void LoadLevel(int lvl)
	{
		level = lvl;
		// A level never played counts as zero failures.
		var failedCount = InitScript.user.levels.ContainsKey(level) ? InitScript.user.levels[level].failedCount : 0;

		var failedCount1 = GetAfterFailedCountFromFile(level, 1);
		var failedCount2 = GetAfterFailedCountFromFile(level, 2);
		var failedCount3 = GetAfterFailedCountFromFile(level, 3);
		var failedCount4 = GetAfterFailedCountFromFile(level, 4);
		var modification = 0;
		// A stored OpenLevelModification value overrides the failure thresholds for one load. The
		// key is then deleted so the next load falls back to the thresholds.
		modification = PlayerPrefs.GetInt("OpenLevelModification", 0);
		if (PlayerPrefs.HasKey("OpenLevelModification"))
		{
			PlayerPrefs.DeleteKey("OpenLevelModification");
			PlayerPrefs.Save();
		}else if (failedCount4 > 0 && failedCount >= failedCount4)
        {
			modification = 4;
        }
		else if(failedCount3 > 0 && failedCount >= failedCount3)
        {
			modification = 3;
        }
		else if (failedCount2 > 0 && failedCount >= failedCount2)
		{
			modification = 2;
		}
		else if (failedCount1 > 0 && failedCount >= failedCount1)
		{
			modification = 1;
		}
		// levelType records which variant was chosen.
		levelType = modification;
		// Cleared here because the parser only adds to the set.
		colorsLevel.Clear();
		LoadDataFromLocal(level, modification);
	}

	/// <summary>
	/// Reads only MODE and BOSS from Levels/&lt;lvl&gt;, leaving map and the other fields
	/// unchanged; a missing file changes nothing.
	/// </summary>
	public static void LoadLevelFromEditor(int lvl)
	{
		var txtLoaded = (Resources.Load(s_levels + lvl)) as TextAsset;
		if (txtLoaded == null)
		{
			return;
		}
		ProcessGameDataFromEditorFromString( txtLoaded.text);
	}

	/// <summary>
	/// Falls back to the plain level file when the variant file is absent, so modification 0 normally
	/// loads Levels/&lt;n&gt;.
	/// </summary>
	public static void LoadDataFromLocal(int currentLevel, int modification = 1)
	{
		// Looks for Levels/<level>_<modification> first.
		var txtLoaded = (Resources.Load(s_levels + currentLevel + s_podtrznik + modification)) as TextAsset;

		if(txtLoaded == null)
        {
			txtLoaded = (Resources.Load(s_levels + currentLevel)) as TextAsset;
		}

		// If neither file exists, the previously loaded level data stays in place.
		if (txtLoaded == null)
		{
			return;
		}
		ProcessGameDataFromString(txtLoaded.text);
	}

	private static string s_levels = "Levels/";
	private static string s_MODE = "MODE ";
	private static string s_POT = "POT ";
	private static string s_CHARACTER = "CHARACTER ";
	private static string s_BOSS = "BOSS ";
	private static string s_BOSSATTACK = "BOSSATTACK ";
	private static string s_BOSSATTACKFREQUENCY = "BOSSATTACKFREQUENCY ";
	private static string s_BOSSATTACKNUMBEROFITEMS = "BOSSATTACKNUMBEROFITEMS ";
	private static string s_BOSSDAMAGE = "BOSSDAMAGE ";
	private static string s_ROUNDPOSITION = "ROUNDPOSITION ";
	private static string s_SIZE = "SIZE ";
	private static string s_LIMIT = "LIMIT ";
	private static string s_CATAPULTCOLORS = "CATAPULTCOLORS ";
	private static string s_COLORLIMIT = "COLOR LIMIT ";
	private static string s_STARS = "STARS ";
	private static string s_AFTERFAILEDCOUNT = "AFTER FAILED COUNT ";
	private static string s_podtrznik = "_";

	/// <summary>
	/// Separators: a slash between values within a line, a space between map cells, and a newline
	/// between lines.
	/// </summary>
	private static string[] s_lomitko = new string[] { "/" };
	private static string[] s_medzera = new string[] { " " };
	private static string[] s_n = new string[] { "\n" };
	/// <summary>
	/// Score thresholds from the STARS line, given as three slash-separated numbers such as "STARS
	/// 100/200/300".
	/// </summary>
	public static int star1;
	public static int star2;
	public static int star3;

	public static void ProcessGameDataFromEditorFromString(string mapText)
	{
		var lines = mapText.Split(s_n, StringSplitOptions.RemoveEmptyEntries);

		foreach (var rawLine in lines)//upper lines
		{
			if (rawLine.StartsWith(s_MODE, StringComparison.OrdinalIgnoreCase))
			{
				var majorData = rawLine.Replace(s_MODE, string.Empty).Trim();
				mode = (ModeGame)int.Parse(majorData);
			}
			else if (rawLine.StartsWith(s_BOSS, StringComparison.OrdinalIgnoreCase))
			{
				var majorData = rawLine.Replace(s_BOSS, string.Empty).Trim();
				bossType = (BossType)int.Parse(majorData);
			}
		}
	}

	public static void ProcessGameDataFromString(string mapText)
	{
		// Fields absent from the file keep their previous values; only the map is cleared, so a
		// shorter map leaves no rows of the level loaded before it.
		Array.Clear(map, 0, map.Length);
		var lines = mapText.Split(s_n, StringSplitOptions.RemoveEmptyEntries);
		int currentMapLine = 0;

		foreach (var rawLine in lines)//upper lines
		{
			if (rawLine.StartsWith(s_MODE, StringComparison.OrdinalIgnoreCase))
			{
				var majorData = rawLine.Replace(s_MODE, string.Empty).Trim();
				mode = (ModeGame)int.Parse(majorData);
			}
			else if (rawLine.StartsWith(s_POT, StringComparison.OrdinalIgnoreCase))
			{
				var majorData = rawLine.Replace(s_POT, string.Empty).Trim();
				pot = (PotType)int.Parse(majorData);
			}
			else if (rawLine.StartsWith(s_CHARACTER, StringComparison.OrdinalIgnoreCase))
			{
				var majorData = rawLine.Replace(s_CHARACTER, string.Empty).Trim();
				characterType = (CharacterType)int.Parse(majorData);
			}
			else if (rawLine.StartsWith(s_BOSS, StringComparison.OrdinalIgnoreCase))
			{
				var majorData = rawLine.Replace(s_BOSS, string.Empty).Trim();
				bossType = (BossType)int.Parse(majorData);
			}
			else if (rawLine.StartsWith(s_BOSSATTACK, StringComparison.OrdinalIgnoreCase))
			{
				var majorData = rawLine.Replace(s_BOSSATTACK, string.Empty).Trim();
				bossAttackType = (BossAttackType)int.Parse(majorData);
			}
			else if (rawLine.StartsWith(s_BOSSATTACKFREQUENCY, StringComparison.OrdinalIgnoreCase))
			{
				var majorData = rawLine.Replace(s_BOSSATTACKFREQUENCY, string.Empty).Trim();
				bossAttackFrequency = int.Parse(majorData);
			}
			else if (rawLine.StartsWith(s_BOSSATTACKNUMBEROFITEMS, StringComparison.OrdinalIgnoreCase))
			{
				var majorData = rawLine.Replace(s_BOSSATTACKNUMBEROFITEMS, string.Empty).Trim();
				bossAttackNumberOfItems = int.Parse(majorData);
			}
			else if (rawLine.StartsWith(s_BOSSDAMAGE, StringComparison.OrdinalIgnoreCase))
			{
				var majorData = rawLine.Replace(s_BOSSDAMAGE, string.Empty).Trim();
				bossDamageType = (BossDamageType)int.Parse(majorData);
			}
			else if (rawLine.StartsWith(s_ROUNDPOSITION, StringComparison.OrdinalIgnoreCase))
			{
				var majorData = rawLine.Replace(s_ROUNDPOSITION, string.Empty).Trim();
				roundPosition = (RoundPosition)int.Parse(majorData);
			}
			else if (rawLine.StartsWith(s_SIZE, StringComparison.OrdinalIgnoreCase))
			{
				// SIZE lines are skipped; the row width comes from maxCols.
				continue;
			}
			else if (rawLine.StartsWith(s_LIMIT, StringComparison.OrdinalIgnoreCase))
			{
				var majorData = rawLine.Replace(s_LIMIT, string.Empty).Trim();
				var limitAndType = majorData.Split(s_lomitko, StringSplitOptions.RemoveEmptyEntries);
				// Only the part after the first slash is kept, so "LIMIT 0/25" sets limitAmount to
				// 25.
				limitAmount = int.Parse(limitAndType[1]);
			}
			else if (rawLine.StartsWith(s_CATAPULTCOLORS))
			{
				// Unlike the other keywords, this match is case-sensitive; "CATAPULTCOLORS 1/3/2"
				// gives the queue "1", "3", "2".
				var majorData = rawLine.Replace(s_CATAPULTCOLORS, string.Empty).Trim();
				catapultColorsQueue = majorData.Split(s_lomitko, StringSplitOptions.RemoveEmptyEntries);
			}else if (rawLine.StartsWith(s_COLORLIMIT, StringComparison.OrdinalIgnoreCase))
			{
				var majorData = rawLine.Replace(s_COLORLIMIT, string.Empty).Trim();
				colors = int.Parse(majorData);
			}else if (rawLine.StartsWith(s_STARS, StringComparison.OrdinalIgnoreCase))
			{
				var majorData = rawLine.Replace(s_STARS, string.Empty).Trim();
				var starScores = majorData.Split(s_lomitko, StringSplitOptions.RemoveEmptyEntries);
				star1 = int.Parse(starScores[0]);
				star2 = int.Parse(starScores[1]);
				star3 = int.Parse(starScores[2]);
			}
			else if (rawLine.StartsWith(s_AFTERFAILEDCOUNT, StringComparison.OrdinalIgnoreCase))
			{
				// Matched so the line is not read as a map row; GetAfterFailedCountFromFile is the
				// method that uses the value.
				var majorData = rawLine.Replace(s_AFTERFAILEDCOUNT, string.Empty).Trim();
			}
			else//mapa
			{
				// Each number goes to the next cell of row currentMapLine, so "1 0 3" fills the
				// first three cells of that row.
				var drawColdLineSplit = rawLine.Split(s_medzera, StringSplitOptions.RemoveEmptyEntries);

				for (int i = 0; i < drawColdLineSplit.Length; i++)
				{
					var ballColorNumber = int.Parse(drawColdLineSplit[i].Trim());
					// Values 1 to 5, cast to BallType, are recorded as colours present; other
					// values such as 0 are stored in map but not counted.
					if(ballColorNumber > 0 && ballColorNumber < 6)
					{
						if (!colorsLevel.Contains((BallType)ballColorNumber))
						{
							colorsLevel.Add((BallType)ballColorNumber);
						}
					}
					map[currentMapLine * maxCols + i] = int.Parse(drawColdLineSplit[i].Trim());

				}
				currentMapLine++;
			}
		}
		// Tops up colorsLevel to the COLOR LIMIT count with colours absent from the map, chosen at
		// random. For example, a map using red and blue with COLOR LIMIT 4 gains two of yellow,
		// green and violet.
		if (colorsLevel.Count < colors)
		{
			var candidateColors = new List<BallType>();
			if (!colorsLevel.Contains(BallType.yellow))
			{
				candidateColors.Add(BallType.yellow);
			}
			if (!colorsLevel.Contains(BallType.red))
			{
				candidateColors.Add(BallType.red);
			}
			if (!colorsLevel.Contains(BallType.blue))
			{
				candidateColors.Add(BallType.blue);
			}
			if (!colorsLevel.Contains(BallType.green))
			{
				candidateColors.Add(BallType.green);
			}
			if (!colorsLevel.Contains(BallType.violet))
			{
				candidateColors.Add(BallType.violet);
			}
			for (int i = colorsLevel.Count; i < colors; i++)
			{
				var ballType = candidateColors[UnityEngine.Random.Range(0, candidateColors.Count)];
				// Candidates start without the map's colours and each pick is removed, so this
				// condition is false on the first check.
				while(colorsLevel.Contains(ballType))
				{
					ballType = candidateColors[UnityEngine.Random.Range(0, candidateColors.Count)];
				}
				colorsLevel.Add(ballType);
				candidateColors.Remove(ballType);
				// Stops once all five colours are in use, even if colors asks for more.
				if(candidateColors.Count == 0)
				{
					break;
				}
			}
		}
	}
}
