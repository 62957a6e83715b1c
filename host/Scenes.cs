// The scenes "menu", "map" and "game" and the prefabs the scripts load, built in code as the editor would have saved them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using UnityStandardAssets.ImageEffects;

namespace Host
{
    /// <summary>
    /// Builds scenes and prefabs by adding components and filling script fields by reflection;
    /// roots, the prefab cache and the current script list are shared by all builds.
    /// </summary>
    static class Scenes
    {
        // the scene's root objects, in load order
        public static List<GameObject> roots = new List<GameObject>();

        // what every placeholder object carries, as a blank picture would
        static readonly Type[] kit = { typeof(SpriteRenderer), typeof(MeshRenderer), typeof(Animation), typeof(ParticleSystem), typeof(SkeletonAnimation) };

        // components that go with a script (by type name) or with a field's object (by field name)
        static readonly Dictionary<string, Type[]> with = new Dictionary<string, Type[]>
        {
            { "Popup", new[] { typeof(Animator) } },
            { "TargetIcon", new[] { typeof(Image) } },
            { "ProgressBarScript", new[] { typeof(Slider) } },
            { "BallChanger", new[] { typeof(EventTrigger) } },
            { "MeshObject", new[] { typeof(CircleCollider2D) } },
            { "SideBorder", new[] { typeof(BoxCollider2D) } },
            { "Pot", new[] { typeof(BoxCollider2D) } },
            { "boxCatapult", new[] { typeof(Rigidbody2D), typeof(SpringJoint2D) } },
            { "boosterBorder", new[] { typeof(BoxCollider2D) } },
            { "Shadow", new[] { typeof(Image) } },
            { "claimImage", new[] { typeof(Image), typeof(CanvasGroup) } },
            { "elixir1", new[] { typeof(Button) } },
            { "elixir2", new[] { typeof(Button) } },
            { "elixir3", new[] { typeof(Button) } },
        };

        // the prefabs and what they carry besides the kit; a path makes it loadable by Resources.Load
        static readonly Dictionary<string, Type[]> prefabs = new Dictionary<string, Type[]>
        {
            { "box_prefab", new[] { typeof(MeshPoint) } },
            { "ball_prefab", new[] { typeof(Ball), typeof(ColorBallScript) } },
            { "ball_bomb_prefab", new[] { typeof(Ball_Bomb) } },
            { "ball_chameleon_prefab", new[] { typeof(Ball_Chameleon) } },
            { "ball_freeze_prefab", new[] { typeof(Ball_Freeze) } },
            { "ball_electric_prefab", new[] { typeof(Ball_Electric) } },
            { "ball_plus_3_prefab", new[] { typeof(Ball_Plus_3) } },
            { "ball_firework_prefab", new[] { typeof(Ball_Firework) } },
            { "ball_center_prefab", new[] { typeof(Ball) } },
            { "ball_teleport_prefab", new[] { typeof(Ball_Teleport) } },
            { "ball_spike_prefab", new[] { typeof(Ball_Spike) } },
            { "ball_rose_prefab", new[] { typeof(Ball_Rose) } },
            { "ball_shooting_prefab", new[] { typeof(Ball_Shooting) } },
            { "block_prefab", new[] { typeof(Block) } },
            { "card_prefab", new[] { typeof(Card) } },
            { "card_big_prefab", new[] { typeof(Card_Big) } },
            { "card_bigUpside_prefab", new[] { typeof(Card_Big) } },
            { "cloud_prefab", new[] { typeof(Cloud) } },
            { "chain_prefab", new[] { typeof(Chain) } },
            { "highlight_prefab", new[] { typeof(Booster_Magic_Highlight) } },
            { "boosterFire_prefab", new[] { typeof(Booster_Fire) } },
            { "boosterRainbow_prefab", new[] { typeof(Booster_Rainbow) } },
            { "boosterMagic_prefab", new[] { typeof(Booster_Magic) } },
            { "boosterAlice_prefab", new[] { typeof(Booster_Bomb) } },
            { "boosterRabbit_prefab", new[] { typeof(Booster_Rabbit) } },
            { "boosterCat_prefab", new[] { typeof(Booster_ColorChange) } },
            { "Ball_Firework.firework", new[] { typeof(Firework) } },
            { "popupScoreSmall", new[] { typeof(PopupSnapToMeshPoint) } },
            { "popupScore", new Type[0] },
            { "popupScoreBug", new Type[0] },
            { "popupHugeHit", new Type[0] },
            { "plus_3_ballAnimation", new Type[0] },
            { "Prefabs/SoundBase", new[] { typeof(SoundBase), typeof(AudioSource) } },
            { "Prefabs/TargetStar", new[] { typeof(TargetStar) } },
            { "Tutorials/Tutorial_1", new[] { typeof(Popup_Tutorial) } },
            { "Tutorials/Tutorial_aliceBooster", new[] { typeof(Popup_Tutorial) } },
            { "Tutorials/Tutorial_rabbitBooster", new[] { typeof(Popup_Tutorial) } },
            { "Tutorials/Tutorial_catBooster", new[] { typeof(Popup_Tutorial) } },
            { "Tutorials/Tutorial_cloudBoss", new[] { typeof(Popup_Tutorial) } },
        };

        // array lengths the scripts index (others get 5)
        static readonly Dictionary<string, int> lengths = new Dictionary<string, int>
        {
            { "card_sprites", (int)CardType.card_big_BR - 46 }, { "prefabs", 6 }, { "bugs1", 3 }, { "bugs2", 3 }, { "bugs3", 3 },
            { "starsObject", 3 }, { "buttons", 30 }, { "prices_txt", 6 }, { "icons", 6 }, { "cells", 0 }, { "roundBorders", 3 },
        };

        // object names the scripts look for
        static readonly Dictionary<string, string> names = new Dictionary<string, string>
        {
            { "Boxes", "-Box" }, { "boosterBorder", "BoosterBorder" }, { "ClaimReward", "RewardsClaim" },
        };

        // fields the scripts fill while playing
        static readonly HashSet<string> runtime = new HashSet<string>
        {
            "previousPopup", "AfterSuccessPopup", "BallSecond", "BallBooster", "lastMeshObject", "mesh", "meshPersist", "meshObject",
            "Cloud", "Chain", "Freeze", "snap", "rigibody", "hits", "savedArray",
        };

        /// <summary>
        /// Prefabs by key, so each is built once and every field naming the same key gets the same
        /// object.
        /// </summary>
        static Dictionary<string, GameObject> built = new Dictionary<string, GameObject>();
        /// <summary>
        /// Game scripts of the scene being built; while a prefab is built it temporarily holds that
        /// prefab's scripts instead.
        /// </summary>
        static List<Component> scripts = new List<Component>();

        /// <summary>
        /// A game script is any MonoBehaviour with no namespace or in "Stores".
        /// </summary>
        static bool IsScript(Type t) { return typeof(MonoBehaviour).IsAssignableFrom(t) && (t.Namespace == null || t.Namespace == "Stores"); }

        /// <summary>
        /// Matches subclasses too, so asking for Ball finds a Ball_Bomb.
        /// </summary>
        static Component Has(GameObject go, Type t) { return go.GetComponents<Component>().FirstOrDefault(t.IsInstanceOfType); }

        /// <summary>
        /// Adding a type already present returns the existing component, which keeps repeated calls
        /// and the recursive companion adds from duplicating.
        /// </summary>
        static Component Add(GameObject go, Type t)
        {
            var c = Has(go, t);
            if (c != null) return c;
            c = go.AddComponent(t);
            for (var b = t; b != null; b = b.BaseType)
                if (with.TryGetValue(b.Name, out var more)) foreach (var m in more) Add(go, m);
            if (IsScript(t))
            {
                scripts.Add(c);
                // The first class in the script's hierarchy whose name is a defined layer sets the
                // object's layer, and only while it is still on the default layer 0.
                for (var b = t; b != typeof(MonoBehaviour) && go.layer == 0; b = b.BaseType)
                    if (LayerMask.NameToLayer(b.Name) > 0) go.layer = LayerMask.NameToLayer(b.Name);
            }
            if (c is CircleCollider2D cc)
            {
                // a ball is 0.6 across; the shot ball alone collides, the others are met as triggers
                cc.radius = 0.3f;
                cc.isTrigger = true;
            }
            // no spring or support holds a body here
            if (c is Rigidbody2D rb) rb.gravityScale = 0;
            // a popup's show clip ends with OnFinished and its hide clip with DisableDelay
            if (c is Animator an) an.events = new Dictionary<string, (float, string)[]> { { "", new[] { (0.5f, "OnFinished") } }, { "Hide", new[] { (0.3f, "DisableDelay") } } };
            // a skeleton starts on its idle animation
            if (c is SkeletonAnimation sk) sk.animationName = Strings.idle;
            return c;
        }

        // an object under parent (a scene root when null, inactive until the scene is built)
        static GameObject Obj(string name, GameObject parent, params Type[] types)
        {
            // Some objects are renamed to what the scripts search for, so a field named "Boxes"
            // yields an object named "-Box".
            var go = new GameObject(names.TryGetValue(name, out var n) ? n : name);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            else
            {
                // Roots stay inactive so no script wakes before all fields are wired; Build
                // activates them at the end.
                go.SetActive(false);
                roots.Add(go);
            }
            go.AddComponent<RectTransform>();
            // Companions can also come from the field name that caused the object, such as
            // "claimImage".
            if (with.TryGetValue(name, out var more)) types = types.Concat(more).ToArray();
            foreach (var t in kit.Concat(types)) Add(go, t);
            // A popup made as a child starts inactive, like a closed popup.
            if (parent != null && types.Any(t => typeof(Popup).IsAssignableFrom(t))) go.SetActive(false);
            return go;
        }

        static GameObject Root(string name, Vector3 position, params Type[] types)
        {
            var go = Obj(name, null, types);
            go.transform.position = position;
            return go;
        }

        /// <summary>
        /// Returns the first script of that type in the current list, or null when there is none.
        /// </summary>
        static T Get<T>() where T : Component { return (T)scripts.FirstOrDefault(c => c is T); }

        // fills the serialized fields that are still empty from their declared types
        static void Wire(GameObject go, bool asset, int depth = 0)
        {
            // Each class from the script's own type up to MonoBehaviour is scanned with
            // DeclaredOnly, so every field is visited once; only public or SerializeField fields
            // that are null and not filled during play are set.
            foreach (var c in go.GetComponents<MonoBehaviour>().Where(c => IsScript(c.GetType())))
                for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.GetValue(c) == null && !runtime.Contains(f.Name))
                            f.SetValue(c, Make(f, f.FieldType, f.Name, go, asset, depth));
        }

        static object Make(FieldInfo f, Type t, string name, GameObject go, bool asset, int depth)
        {
            // Arrays of engine objects get the length from lengths (5 otherwise) with elements
            // named after the field, "icons_1" to "icons_6"; arrays of other element types stay
            // null.
            if (t.IsArray)
            {
                var e = t.GetElementType();
                if (!typeof(Object).IsAssignableFrom(e)) return null;
                var a = Array.CreateInstance(e, lengths.TryGetValue(name, out var n) ? n : 5);
                for (int i = 0; i < a.Length; i++) a.SetValue(Make(f, e, name + "_" + (i + 1), go, asset, depth), i);
                return a;
            }
            // Non-engine types and abstract types are left null.
            if (!typeof(Object).IsAssignableFrom(t) || t.IsAbstract) return null;
            // Asset types that are neither components nor objects are created directly and carry
            // only a name.
            if (!typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject))
            {
                // an asset is named after its field, as its file would be
                var o = (Object)Activator.CreateInstance(t, true);
                o._name = name;
                return o;
            }
            // A prefab is used when "Class.field" is a key, when the field name is a key, or when
            // the field name contains "prefab" other than "cell_prefab".
            var key = prefabs.ContainsKey(f.DeclaringType.Name + "." + f.Name) ? f.DeclaringType.Name + "." + f.Name
                : prefabs.ContainsKey(name) || f.Name.ToLower().Contains("prefab") && f.Name != "cell_prefab" ? name : null;
            if (key != null)
            {
                var p = Prefab(key, t);
                return t == typeof(GameObject) ? p : Has(p, t);
            }
            if (IsScript(t))
            {
                var own = Has(go, t);
                // Inside a prefab a script field only takes a script on the same object, and stays
                // null otherwise.
                if (own != null || asset) return own;
                // A type with a public static Instance field shares the one script already built
                // rather than getting a second copy.
                if (t.GetField("Instance", BindingFlags.Static | BindingFlags.Public) != null && scripts.Any(t.IsInstanceOfType))
                    return scripts.First(t.IsInstanceOfType);
                var sub = names.TryGetValue(name, out var n) ? n : name;
                // A field may pick a subclass named after it: a Popup field named "MenuX" takes
                // "Popup_MenuX", or else "Popup_X", and keeps the declared type when neither
                // exists.
                t = t.Assembly.GetTypes().FirstOrDefault(s => t.IsAssignableFrom(s) && (s.Name == t.Name + "_" + sub || s.Name == t.Name + "_" + sub.Replace("Menu", ""))) ?? t;
            }
            else if (typeof(Collider2D).IsAssignableFrom(t) && Has(go, t) != null) return Has(go, t);
            // Nesting stops below depth 4, leaving deeper fields null so chains of wired children
            // end.
            if (depth > 4) return null;
            // GameObject and Transform fields get a bare child; other fields get a child carrying
            // that component, which is then wired in turn.
            var child = Obj(name, go, t == typeof(GameObject) || typeof(Transform).IsAssignableFrom(t) ? new Type[0] : new[] { t });
            Wire(child, asset, depth + 1);
            return t == typeof(GameObject) ? child : Has(child, t);
        }

        /// <summary>
        /// Builds or returns the cached prefab; the object is named after the last part of the key,
        /// so "Tutorials/Tutorial_1" gives "Tutorial_1" and "Ball_Firework.firework" gives
        /// "firework".
        /// </summary>
        static GameObject Prefab(string key, Type t = null)
        {
            if (built.TryGetValue(key, out var p)) return p;
            var scene = scripts;
            // A fresh script list keeps the prefab's scripts out of the scene's lookups, and
            // restoring it at the end keeps the scene's own.
            scripts = new List<Component>();
            built[key] = p = Engine.NewPrefab(key.Split('/', '.').Last());
            p.AddComponent<RectTransform>();
            // a grid cell shows nothing
            if (key != "box_prefab")
            {
                foreach (var k in kit) Add(p, k);
                // Two children, "0" and "1", the second with a text label.
                Obj("0", p);
                Obj("1", p, typeof(TextMeshProUGUI));
            }
            foreach (var s in prefabs.TryGetValue(key, out var types) ? types : new Type[0]) Add(p, s);
            // A field that asks for a component the prefab lacks gets it added.
            if (t != null && t != typeof(GameObject)) Add(p, t);
            Wire(p, true);
            // Only keys with a path are registered, so only those load by name.
            if (key.Contains("/")) Engine.RegisterPrefab(key, p);
            scripts = scene;
            return p;
        }

        // the prefabs loaded by path
        public static void Prefabs()
        {
            // Path prefabs are built up front so they exist before any scene asks for them.
            foreach (var key in prefabs.Keys.Where(k => k.Contains("/"))) Prefab(key);
            // a booster goes straight into the shooter, so it carries the shot ball's body, its collider off until launch
            foreach (var key in prefabs.Keys.Where(k => k.StartsWith("booster")))
            {
                var booster = Prefab(key);
                // Every booster prefab is set to come as a new ball.
                booster.GetComponent<Booster>().newBall = true;
                // a character's booster is never bought
                booster.GetComponent<Booster>().spendBooster = !new[] { "Alice", "Rabbit", "Cat" }.Any(key.Contains);
                Add(booster, typeof(Rigidbody2D));
                booster.GetComponent<CircleCollider2D>().isTrigger = false;
                booster.GetComponent<CircleCollider2D>().enabled = false;
            }
            Prefab("ball_center_prefab").tag = "centerball";
            Prefab("ball_teleport_prefab").tag = "teleport";
            // every card is one of its level's targets
            foreach (var key in new[] { "card_prefab", "card_big_prefab", "card_bigUpside_prefab" }) Prefab(key).GetComponent<Card>().isTarget = true;
            // a game track lasts two minutes
            foreach (var clip in Prefab("Prefabs/SoundBase").GetComponent<SoundBase>().bgGame) clip.length = 120;
            // The first tutorial gets number 1 and starts the game; the others get 21 to 24 in
            // this order.
            var tutorials = new[] { "1", "aliceBooster", "rabbitBooster", "catBooster", "cloudBoss" };
            for (int i = 0; i < tutorials.Length; i++)
            {
                var tutorial = Prefab("Tutorials/Tutorial_" + tutorials[i]).GetComponent<Popup_Tutorial>();
                tutorial.Number = i == 0 ? 1 : 20 + i;
                tutorial.shouldStartGame = i == 0;
            }
        }

        public static void Build(string scene)
        {
            // Destroyed roots of the previous scene are dropped; first marks where this scene's
            // roots begin, so only they are wired and activated.
            roots.RemoveAll(r => r == null);
            var first = roots.Count;
            // The script list restarts, so lookups and shared singletons only see this scene's
            // scripts.
            scripts.Clear();
            var cam = Root("Main Camera", new Vector3(0, 2.25f, -10), typeof(Camera), typeof(Blur));
            // the view is 7.37 units wide, the width of 11 balls, and its top edge is where the grid rests
            cam.GetComponent<Camera>().orthographicSize = 6.55f;
            Root("InitScene", Vector3.zero, typeof(InitScene));
            Root("Preloading", Vector3.zero, typeof(Preloading));
            Root("Popups", Vector3.zero, typeof(Popups_Base));
            Root("Settings", Vector3.zero, typeof(Popup_Settings));
            if (scene == "menu")
            {
                // The play button's label is localised with the key "GUI.Play".
                Root("PlayButton", Vector3.zero, typeof(PlayButton), typeof(LocalizationManager)).GetComponent<LocalizationManager>().key = "GUI.Play";
                Root("FBLoginButton", Vector3.zero, typeof(FBLoginButton));
                Root("RateButton", Vector3.zero, typeof(RateButton));
            }
            else if (scene == "map")
            {
                Root("LevelsMap", Vector3.zero, typeof(LevelsMap));
                Root("AchievementMapButton", Vector3.zero, typeof(AchievementMapButton));
                Root("DailyRewardMapButton", Vector3.zero, typeof(DailyRewardMapButton));
                Root("FBLoginButton", Vector3.zero, typeof(FBLoginButton));
            }
            else
            {
                // Creator.Start reads what these set in their own Start, so they come first
                Root("GamePlay", Vector3.zero, typeof(GamePlay));
                Root("Catapult", new Vector3(0, -2.6f, 0), typeof(Catapult));
                Root("Character", new Vector3(-2.5f, -3.2f, 0), typeof(Character));
                Root("Boss", new Vector3(2.5f, -3.2f, 0), typeof(Boss));
                Root("Indicator", new Vector3(0, -1, 0), typeof(Indicator));
                Root("IndicatorBoss", new Vector3(0, -1, 0), typeof(IndicatorBoss));
                Root("ProgressBar", new Vector3(0, 8.2f, 0), typeof(ProgressBarScript));
                Root("Mover", new Vector3(0, 1.5f, 0), typeof(Mover));
                Root("Plus_3_Animation", new Vector3(1, -3.5f, 0), typeof(Plus_3_Animation));
                Root("BoostersPicker", new Vector3(0, -3.8f, 0), typeof(BoostersPicker));
                Root("BallChanger", Vector3.zero, typeof(BallChanger));
                Root("DrawLine", Vector3.zero, typeof(DrawLine));
                // the grid's world and local heights agree (Mover scrolls by local y); a rounded level, set by local position, is centred across
                Root("Creator", new Vector3(-1.1f, 0, 0), typeof(Creator));
            }
            // Roots are wired only after all exist, so a field can share a singleton script from a
            // later root.
            foreach (var r in roots.Skip(first).ToList()) Wire(r, false);
            if (scene == "map")
            {
                // Level buttons carry Lock and Star children, which the map state reads by name.
                var level = Prefab("levelPrefab");
                foreach (var n in new[] { "Lock", "Star1", "Star2", "Star3" }) Obj(n, level);
            }
            if (scene == "game") Game();
            foreach (var p in scripts.OfType<Popup>())
            {
                // The popup is identified by its object name, which Make gave from the field that
                // created it.
                var n = p.gameObject.name;
                // these time themselves with Invoke
                p.stopTime = n != "MenuPreTutorial" && n != "MenuOutOfBalls" && n != "MenuYouWon";
                p.saveGameStatus = n == "MenuLeave" || n == "Settings";
            }
            // the level-complete stars appear one by one
            foreach (var c in scripts.OfType<Popup_MenuComplete>())
                foreach (var star in new[] { c.star1, c.star2, c.star3 }) star.SetActive(false);
            // a potion's count sits on a badge of its own, which a free potion hides
            foreach (var m in scripts.OfType<Popup_MenuPlay>())
                foreach (var (e, l) in new[] { (m.elixir1, m.elixir1Label), (m.elixir2, m.elixir2Label), (m.elixir3, m.elixir3Label) })
                    l.transform.SetParent(Obj("Badge", e).transform, false);
            // the info panel is closed until Info opens it
            foreach (var st in scripts.OfType<Popup_Settings>())
            {
                Obj("Title", st.Popup_Info, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>().text = "Info";
                st.Popup_Info.SetActive(false);
            }
            foreach (var d in scripts.OfType<Popup_DailyRewards>())
                for (int i = 0; i < d.buttons.Length; i++) d.buttons[i].gameObject._name = "Day" + (d.buttons[i].day = i + 1);
            // the project's script execution order starts Popups_Base first
            foreach (var r in roots.Skip(first).OrderBy(r => !r.GetComponent<Popups_Base>()).ToList()) r.SetActive(!r.GetComponent<Popup>());
        }

        // what the game scene's scripts find by name, position or order
        static void Game()
        {
            // Balls and boxes are put under Meshes so they move and turn together with it.
            var creator = Get<Creator>();
            creator.Balls.transform.SetParent(creator.Meshes.transform, false);
            creator.Boxes.transform.SetParent(creator.Meshes.transform, false);
            // The top border sits just above the grid's origin and spans 8 units, wider than the
            // view.
            var top = Obj("TopBorder", creator.Meshes, typeof(BoxCollider2D));
            top.transform.localPosition = new Vector3(0, 0.2f, 0);
            top.GetComponent<BoxCollider2D>().size = new Vector2(8, 0.5f);
            // a ball that misses a rounded grid bounces back down to the pots
            top.GetComponent<BoxCollider2D>().sharedMaterial = new PhysicsMaterial2D { bounciness = 1, friction = 0 };
            // side walls: their inner faces are the edges of the view
            var borders = Obj("Borders", null);
            foreach (var x in new[] { -4.685f, 4.685f })
            {
                var wall = Obj("SideBorder", borders, typeof(SideBorder));
                wall.transform.position = new Vector3(x, 2.25f, 0);
                wall.GetComponent<BoxCollider2D>().size = new Vector2(2, 20);
                wall.GetComponent<BoxCollider2D>().sharedMaterial = new PhysicsMaterial2D { bounciness = 1, friction = 0 };
            }
            var mover = Get<Mover>();
            mover.boosterBorder.SetParent(borders.transform, false);
            // at the top, where the mover puts it in the modes that scroll
            mover.boosterBorder.localPosition = new Vector3(0, 8.2f, 0);
            mover.boosterBorder.GetComponent<BoxCollider2D>().size = new Vector2(8, 0.3f);
            // The booster border only detects, it does not bounce.
            mover.boosterBorder.GetComponent<BoxCollider2D>().isTrigger = true;
            // pots across the bottom of the view catch what falls
            foreach (var pots in new[] { creator.Mushrooms, creator.Cups })
                for (int i = -1; i <= 1; i++)
                {
                    // Three pots per set at x -2.46, 0 and 2.46, each 2.46 wide, together covering
                    // -3.69 to 3.69, and each worth 100.
                    var pot = Obj("Pot", pots, typeof(Pot));
                    Wire(pot, false);
                    pot.transform.position = new Vector3(i * 2.46f, -4f, 0);
                    pot.GetComponent<BoxCollider2D>().size = new Vector2(2.46f, 0.4f);
                    pot.GetComponent<Pot>().score = 100;
                }
            // borders of a rounded level: below its lowest row (20, down to y -3.14) and beyond the side walls
            var sides = new[] { new Vector3(0, -4, 0), new Vector3(-4.685f, 2.25f, 0), new Vector3(4.685f, 2.25f, 0) };
            for (int i = 0; i < 3; i++)
            {
                // Index 0 is the bottom border, 1 and 2 the left and right sides; being kinematic,
                // they keep their place.
                creator.roundBorders[i].transform.position = sides[i];
                var box = (BoxCollider2D)Add(creator.roundBorders[i], typeof(BoxCollider2D));
                box.size = i == 0 ? new Vector2(8, 0.5f) : new Vector2(2, 20);
                box.isTrigger = true;
                ((Rigidbody2D)Add(creator.roundBorders[i], typeof(Rigidbody2D))).bodyType = RigidbodyType2D.Kinematic;
            }
            var catapult = Get<Catapult>();
            // The next ball waits to the left of the shooter and the booster ball to its right.
            catapult.boxSecond.transform.localPosition = new Vector3(-1.3f, -0.6f, 0);
            catapult.boxBooster.transform.localPosition = new Vector3(1.3f, -0.6f, 0);
            var bar = Get<ProgressBarScript>();
            // The progress bar starts full, with a fill 6 units wide and Star1 to Star3 children.
            bar.GetComponent<Slider>().value = 1;
            Obj("Fill", Obj("Fill Area", bar.gameObject)).GetComponent<RectTransform>().sizeDelta = new Vector2(6, 0.5f);
            foreach (var n in new[] { "Star1", "Star2", "Star3" }) Obj(n, bar.gameObject);
            var play = Get<GamePlay>();
            var logos = new[] { play.elixir1Logo, play.elixir2Logo, play.elixir3Logo };
            for (int i = 0; i < 3; i++)
            {
                // Each potion logo gets a BoosterLogo typed Elixir1, Elixir2 and Elixir3 in order,
                // and starts hidden.
                Add(logos[i], typeof(BoosterLogo));
                Wire(logos[i], false);
                logos[i].GetComponent<BoosterLogo>().boosterType = BoosterType.Elixir1 + i;
                logos[i].SetActive(false);
            }
            // bugs wait beyond the side walls and fly just above the pots, below the shots, where falling balls hit them
            var bugs = Obj("Bugs", null);
            bugs.transform.position = new Vector3(0, -3.4f, 0);
            bugs.GetComponent<RectTransform>().sizeDelta = new Vector2(9, 0.4f);
            var sets = new[] { play.bugs1, play.bugs2, play.bugs3 };
            for (int k = 0; k < 3; k++)
                foreach (var bug in sets[k])
                {
                    // The set index gives the bug type; set 1 waits on the right at x 6 and sets 0
                    // and 2 on the left at x -6.
                    bug.type = (BugType)k;
                    bug.bugMover.transform.SetParent(bugs.transform, false);
                    bug.bugMover.transform.localPosition = new Vector3(k == 1 ? 6 : -6, 0, 0);
                    bug.transform.SetParent(bug.bugMover.transform, false);
                    // Each bug gets a collider of radius 0.4 on the "Bug" layer.
                    bug.gameObject.AddComponent<CircleCollider2D>().radius = 0.4f;
                    bug.gameObject.layer = LayerMask.NameToLayer("Bug");
                }
            // The completion popup gets a share button, wired like a scene object.
            Wire(Obj("FBShareButton", Get<Popups_Base>().MenuComplete.gameObject, typeof(FBShareButton)), false);
        }
    }
}
