// The player: starts on the scene "menu", takes typed commands from standard input and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Drives one session: each command changes the scene through its scripts, then the host
    /// advances frames and prints the state lines that differ from the snapshot taken before the
    /// command.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// One frame at 60 per second; "wait" converts seconds to frames at the same rate, so "wait
        /// 0.5" runs 30 frames.
        /// </summary>
        const float frame = 1 / 60f;
        /// <summary>
        /// Index of the next Engine.Records entry to print; Print advances it so each record is
        /// printed exactly once across the whole session.
        /// </summary>
        static int records;
        /// <summary>
        /// Last pointer position, kept between commands so a drag or release can report how far the
        /// finger moved since the previous pointer command.
        /// </summary>
        static Vector2 pointer;

        /// <summary>
        /// The loop ends when a script quits the application, when standard input runs out
        /// (ReadLine gives null), or when Command returns false on "quit".
        /// </summary>
        static void Main()
        {
            Start();
            string line;
            while (!Application.quitCalled && (line = Console.ReadLine()) != null && Command(line)) { }
        }

        // host: loads the scene "menu" and prints it
        public static void Start()
        {
            // Prefabs are built only on the first Start, while no scene builder is set yet; later
            // calls reuse the cached prefabs and keep the builder.
            if (SceneManager.sceneBuilder == null) Scenes.Prefabs();
            SceneManager.sceneBuilder = Scenes.Build;
            SceneManager.LoadScene("menu");
            // Two frames let the loaded scene's objects run their start-up before the first print;
            // Step adds a frame when the last one loaded another scene.
            Step(2);
            // With no earlier snapshot, every state line is printed.
            Print(State(), null);
        }

        // host: runs one typed command and prints what changed; false on quit
        public static bool Command(string line)
        {
            // Null separators split on any whitespace and empty entries are dropped, so "press
            // Play" yields the two words "press" and "Play".
            var w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with "#" produce no output and keep the session
            // going.
            if (w.Length == 0 || w[0].StartsWith("#")) return true;
            if (w[0] == "quit") return false;
            // Echoes the command with its spacing normalised.
            Console.WriteLine("$ " + string.Join(" ", w));
            var before = State();
            try
            {
                Run(w);
            }
            catch (Exception e)
            {
                // Handlers are called through reflection, which wraps their exceptions, so the
                // inner exception carries the script's own message; the full trace goes to
                // standard error and the state is still printed.
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
                Console.Error.WriteLine(e.InnerException ?? e);
            }
            // "state" prints every line; any other command prints only what changed.
            Print(State(), w[0] == "state" ? null : before);
            return true;
        }

        /// <summary>
        /// Runs the given number of frames, stopping early if the application quits; a scene loaded
        /// in the last frame extends the loop by one, and again if that frame loads another.
        /// </summary>
        static void Step(int frames)
        {
            for (int i = 0; i < frames && !Application.quitCalled; i++)
            {
                // The last root is compared by reference, so a rebuilt scene with the same names
                // still counts as a change.
                var last = Scenes.roots.LastOrDefault();
                Engine.Step(frame);
                // a scene loads at the end of a frame and starts in the next one, before any input
                if (i == frames - 1 && !ReferenceEquals(last, Scenes.roots.LastOrDefault())) frames++;
            }
        }

        static void Run(string[] w)
        {
            // A command missing its arguments throws an index error here, which Command reports as
            // "error:" without ending the session.
            switch (w[0])
            {
                case "press":
                    // Each input command is followed by a single frame so its effects are
                    // processed before the state is read.
                    Press(w[1], w.Length > 2 ? w[2] : null);
                    Step(1);
                    break;
                case "touch":
                case "drag":
                case "release":
                    // Coordinates use the invariant culture, so "1.5" always parses with a point
                    // as decimal separator.
                    Pointer(w[0], new Vector2(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture)));
                    Step(1);
                    break;
                case "key":
                    // The key name is matched without case, so "escape" and "Escape" both give
                    // KeyCode.Escape.
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
                    Step(1);
                    break;
                case "pause":
                case "resume":
                    Engine.ApplicationPause(w[0] == "pause");
                    Step(1);
                    break;
                case "wait":
                    // Seconds are rounded to whole frames: "1.5" gives 90, "0.01" gives 0.6
                    // rounded to 1, and "0" runs no frame at all.
                    Step((int)Math.Round(float.Parse(w[1], CultureInfo.InvariantCulture) * 60));
                    break;
                case "state":
                    break;
                default:
                    // Unknown commands print the usage line; the state comparison still follows.
                    Console.WriteLine("commands: press [Object.]<Handler> [arg], touch|drag|release <x> <y>, key Escape, pause, resume, wait <seconds>, state, quit");
                    break;
            }
        }

        // the scene's objects, inactive ones too
        static List<GameObject> Objects() { return Scenes.roots.Where(r => r != null).SelectMany(r => r.Tree()).ToList(); }

        /// <summary>
        /// Only the game's own scripts (no namespace, or "Stores") count, taken from every object
        /// including inactive ones, so engine and library components are never pressed or printed.
        /// </summary>
        static List<MonoBehaviour> Scripts()
        {
            return Objects().SelectMany(g => g.GetComponents<MonoBehaviour>()).Where(c => c.GetType().Namespace == null || c.GetType().Namespace == "Stores").ToList();
        }

        // the handler a button would call: on the open popup first, then on the topmost other popup, then on the other
        // active objects; "Object.Handler" names the object (or its label), which may be inactive (a popup that the button opens)
        static void Press(string name, string arg)
        {
            // The name after the last dot is the handler; with no dot LastIndexOf gives -1, so the
            // whole word is the handler and no object is named; a leading dot also leaves no
            // object named.
            var scripts = Scripts();
            var dot = name.LastIndexOf('.');
            var target = dot > 0 ? name.Substring(0, dot) : null;
            name = name.Substring(dot + 1);
            // Rank 0 is the open popup, 1 other popups, 2 everything else; among popups later
            // scripts come first, among the rest earlier scripts come first.
            Func<MonoBehaviour, int> rank = c => c == Popup.currentPopup ? 0 : c is Popup ? 1 : 2;
            foreach (var c in scripts.Where(c => target == null ? c.isActiveAndEnabled : c.name == target || c.GetComponentInChildren<TextMeshProUGUI>()?.text == target)
                .OrderBy(rank).ThenBy(c => rank(c) == 1 ? -scripts.IndexOf(c) : scripts.IndexOf(c)))
            {
                // With no argument every parameter must be optional; with one, the method needs at
                // least one parameter and all after the first must be optional; public overloads
                // are tried before non-public ones.
                var m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(x => x.Name == name && x.GetParameters().Skip(arg == null ? 0 : 1).All(p => p.IsOptional) && (arg == null || x.GetParameters().Length > 0))
                    .OrderBy(x => x.IsPublic ? 0 : 1).FirstOrDefault();
                if (m == null) continue;
                var ps = m.GetParameters();
                // The typed argument fills the first parameter and the others keep their declared
                // defaults.
                var args = ps.Select((p, i) => i == 0 && arg != null ? Arg(arg, p.ParameterType) : p.DefaultValue).ToArray();
                // a button that is not interactable takes no tap
                if (args.Length > 0 && args[0] is Component b && b.GetComponentInChildren<UnityEngine.UI.Button>()?.interactable == false)
                {
                    Console.WriteLine("not interactable: " + arg);
                    return;
                }
                Console.WriteLine("-> " + c.name + " " + c.GetType().Name + "." + name + "(" + arg + ")");
                // Only the first matching script runs, even when several share the handler.
                m.Invoke(c, args);
                return;
            }
            Console.WriteLine("no handler " + name + " in the scene");
        }

        /// <summary>
        /// Converts the typed argument to a handler's parameter type: strings pass through, enums
        /// parse without case, and other types use the invariant culture, so "3" becomes an int 3.
        /// </summary>
        static object Arg(string s, Type t)
        {
            if (t == typeof(string)) return s;
            if (t.IsEnum) return Enum.Parse(t, s, true);
            if (typeof(Object).IsAssignableFrom(t))
            {
                // Looks up the first object of that name, inactive ones included; the result is
                // null when no object or no component of the type matches.
                var g = Objects().FirstOrDefault(o => o.name == s);
                return t == typeof(GameObject) ? g : g?.GetComponents<Component>().FirstOrDefault(t.IsInstanceOfType);
            }
            return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }

        // an aiming surface takes the press, the drag and the release
        static void Pointer(string kind, Vector2 at)
        {
            // A touch starts with zero delta; later moves report the offset from the previous
            // position, so "touch 0 0" then "drag 1 2" gives delta (1, 2).
            var e = new PointerEventData { position = at, delta = kind == "touch" ? Vector2.zero : at - pointer };
            pointer = at;
            // Only scripts that implement down, drag and up together count as aiming surfaces.
            foreach (var h in Scripts().Where(c => c.isActiveAndEnabled && c is IPointerDownHandler && c is IDragHandler && c is IPointerUpHandler))
            {
                if (kind == "touch") ((IPointerDownHandler)h).OnPointerDown(e);
                else if (kind == "drag") ((IDragHandler)h).OnDrag(e);
                else ((IPointerUpHandler)h).OnPointerUp(e);
            }
            // a button's drag listeners (the ball changer's) hear the finger move too
            if (kind == "drag")
                foreach (var t in Objects().SelectMany(g => g.GetComponents<EventTrigger>()).Where(t => t.isActiveAndEnabled)) t.OnDrag(e);
        }

        /// <summary>
        /// Gives a short cell code: "." for empty, the main colour number for a coloured ball, the
        /// block type number, otherwise the class name with its prefix dropped (Ball_Bomb gives
        /// "Bomb"), followed by any cloud, chain or freeze marks.
        /// </summary>
        static string Code(MeshObject m)
        {
            if (m == null) return ".";
            var code = m is Ball b && b.colorBall != null ? ((int)b.colorBall.mainColor).ToString()
                : m is Block k ? ((int)k.type).ToString() : m.GetType().Name.Replace("Ball_", "").Replace("Booster_", "");
            return code + (m.hasCloud ? "+cloud" : "") + (m.hasChain ? "+chain" : "") + (m.hasFreeze ? "+freeze" : "");
        }

        /// <summary>
        /// Builds the state as ordered key and value pairs; the scene name is always first, which
        /// Print relies on to tell whether the scene changed.
        /// </summary>
        static List<(string k, string v)> State()
        {
            var s = new List<(string, string)>();
            var scripts = Scripts();
            var scene = SceneManager.GetActiveScene().name;
            s.Add(("scene", scene));
            foreach (var p in scripts.OfType<Popup>().Where(p => p.gameObject.activeInHierarchy))
            {
                // the stars a popup shows, when it has any
                var stars = new[] { "star1", "star2", "star3" }.Select(n => p.transform.Find(n)).Where(t => t != null).ToList();
                // Lists a popup's non-empty texts joined by " | ", marks the open one, and adds
                // how many of its stars are active.
                s.Add(("popup " + p.name, (p == Popup.currentPopup ? "(open) " : "") + string.Join(" | ",
                    p.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).Where(t => !string.IsNullOrEmpty(t))
                    .Concat(stars.Count > 0 ? new[] { stars.Count(t => t.gameObject.activeSelf) + " stars" } : new string[0]))));
            }
            if (LevelData.level > 0) s.Add(("level", LevelData.level + " mode " + LevelData.mode));
            var play = GamePlay.Instance;
            if (scene == "game" && play != null)
            {
                s.Add(("status", play.GameStatus.ToString()));
                s.Add(("score", play.Score + " stars " + play.Stars));
                s.Add(("moves", play.LimitAmount.ToString()));
                s.Add(("targets", play.TargetCounter + "/" + play.TotalTargets));
                if (Indicator.Instance != null) s.Add(("combo", play.ComboCount + " meter " + Indicator.Instance.level));
                var dots = Engine.LiveObjects.Count(g => g.activeInHierarchy && g.GetComponent<LinePoint>() != null);
                // Reports the aim line's waypoint count less four as wall bounces.
                if (dots > 0) s.Add(("aim", dots + " dots, " + (DrawLine.Instance.waypoints.Length - 4) + " wall bounces"));
                // a rounded grid turns; another scrolls, its upper rows leaving the view
                var cam = Camera.main;
                // The first row shown is the lowest row number among squares below the view's top
                // edge, the camera's y plus its orthographic half-height.
                if (Creator.Instance != null && Creator.Instance.squares.Count > 0)
                    s.Add(("grid", LevelData.mode == ModeGame.Rounded ? "turned " + Mathf.RoundToInt(Creator.Instance.Meshes.transform.eulerAngles.z) : "from row "
                        + Creator.Instance.squares.Where(q => q.transform.position.y < cam.transform.position.y + cam.orthographicSize).Min(q => q.row)));
                if (Creator.Instance != null)
                    foreach (var row in Creator.Instance.squares.Where(q => q != null).GroupBy(q => q.row).OrderBy(r => r.Key))
                        if (row.Any(q => q.meshObject != null))
                            s.Add(("row " + row.Key.ToString("00"), (row.Key % 2 == 1 ? " " : "") + string.Join(" ", row.OrderBy(q => q.transform.localPosition.x).Select(q => Code(q.meshObject)))));
                var c = Catapult.Instance;
                if (c != null) s.Add(("shooter", Code(c.Ball) + " next " + Code(c.BallSecond) + (Catapult.booster ? " third " + Code(c.BallBooster) : "")));
                if (Character.Instance != null) s.Add(("character", Character.Instance.type.ToString()));
                var boss = Boss.Instance;
                // A boss line appears only for a real boss type and shows its attack, meter fill
                // and current animation on track 0.
                if (boss != null && boss.type != BossType.None)
                    s.Add(("boss", boss.attackType + " meter " + IndicatorBoss.Instance.level + "/" + IndicatorBoss.Instance.maxLevel + ", " + boss.bossAnim.state.GetCurrent(0)?.name));
                // A negative bug value prints as "-".
                s.Add(("bugs", string.Join(" ", new[] { play.bug1, play.bug2, play.bug3 }.Select(b => b < 0 ? "-" : b.ToString()))));
            }
            var levels = scripts.OfType<TimeLockLevel>().Where(l => l.gameObject.activeInHierarchy).ToList();
            foreach (var l in levels.Where(l => !l.transform.Find("Lock").gameObject.activeSelf))
                s.Add(("map level " + l.Number, new[] { "Star1", "Star2", "Star3" }.Count(n => l.transform.Find(n).gameObject.activeSelf) + " stars" + (l.IsTimeLocked ? " time-locked" : "")));
            var locked = levels.Where(l => l.transform.Find("Lock").gameObject.activeSelf).Select(l => l.Number).ToList();
            // Locked levels are summarised as lowest to highest number, even if unlocked levels
            // lie between them.
            if (locked.Count > 0) s.Add(("map locked", locked.Min() + "-" + locked.Max()));
            var u = InitScript.user;
            s.Add(("gems", u.gems.count.ToString()));
            var refill = InitScript.timerRefillLife;
            // The refill countdown appears only while the refill timer is active.
            s.Add(("lives", u.lives.count + (refill.isActive ? " refill in " + refill.GetTimeLeft().ToString(@"mm\:ss") : "")));
            s.Add(("boosters", "fire " + u.fireBooster.count + " magic " + u.magicBooster.count + " rainbow " + u.rainbowBooster.count));
            s.Add(("potions", u.elixir1.count + " " + u.elixir2.count + " " + u.elixir3.count));
            if (FBConnect.isLoggedIn && FBConnect.Instance.uid != "")
                s.Add(("facebook", u.username + " " + u.email + (PlayerPrefs.HasKey("FBProfilePicture") ? " picture" : "") + " friends " + string.Join(" ", FBConnect.Instance.friends.Select(f => f.name))));
            var sound = SoundBase._Instance;
            if (sound != null)
                s.Add(("sound", (sound.audioSource.volume > 0 ? "on" : "off") + ", music " + (sound.musicSource.isPlaying ? sound.musicSource.clip.name + (sound.musicSource.volume > 0 ? "" : " muted") : "stopped")));
            foreach (var b in scripts.OfType<AchievementMapButton>().Where(b => b.isActiveAndEnabled && b.alert.activeSelf))
                s.Add(("achievements to claim", b.counter.text));
            foreach (var l in scripts.OfType<LocalizationManager>().Where(l => l.isActiveAndEnabled))
                s.Add(("label " + l.name, l.label.text));
            foreach (var n in UTNotifications.Manager.Instance.scheduled)
                s.Add(("notification " + (GameNotificationType)n.id, n.time.ToString("u") + " " + n.text));
            foreach (var d in scripts.OfType<DailyRewardMapButton>().Where(b => b.isActiveAndEnabled))
                s.Add(("daily reward badge", d.alert.activeSelf ? "on" : "off"));
            foreach (var d in scripts.OfType<Popup_DailyRewards>().Where(p => p.gameObject.activeInHierarchy))
                s.Add(("daily rewards", string.Join(", ", d.buttons.Where(b => b.rewarded.activeSelf || b.missed.activeSelf || b.button.interactable)
                    .Select(b => b.day + (b.rewarded.activeSelf ? " claimed" : b.missed.activeSelf ? " missed" : " open")))));
            return s;
        }

        // the lines that changed, or all of them; then what the stand-ins recorded
        static void Print(List<(string k, string v)> now, List<(string k, string v)> before)
        {
            // Pairs are compared by value, so a key whose value changed prints its new line.
            foreach (var line in now)
                if (before == null || !before.Contains(line)) Console.WriteLine(line.k + ": " + line.v);
            // a new scene replaces the old one's lines
            if (before != null && before[0] == now[0])
                foreach (var line in before)
                    if (!now.Any(n => n.k == line.k)) Console.WriteLine(line.k + ": -");
            while (records < Engine.Records.Count) Console.WriteLine("> " + Engine.Records[records++]);
        }
    }
}
