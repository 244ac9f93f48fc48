// The start: does Unity's part for the game's code (what the engine and the scenes would do) and no more.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Briralix.Ixvatec;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

namespace Example
{
    /// <summary>
    /// Runs the game without Unity's player. Boot builds the project container and registers a
    /// builder for each configured scene. The instance then turns text commands into simulated
    /// touches, button clicks and engine frames, and every input is followed by Engine.Step so the
    /// game sees it in a frame of its own.
    /// </summary>
    public class GameStart
    {
        // The installers of the ProjectContext.
        private static readonly Type[] ProjectInstallers =
        {
            typeof(ProjectInstaller),
            typeof(LocalizationInstaller)
        };

        // Each scene's installers and its own components (made by type), as the scenes hold them.
        private static readonly Dictionary<GameEnums.Scenes, SceneSetup> Scenes = new Dictionary<GameEnums.Scenes, SceneSetup>
        {
            {
                GameEnums.Scenes.Initialization, new SceneSetup(
                    new[] { typeof(InitializeInstaller) },
                    new Type[0])
            },
            {
                GameEnums.Scenes.Menu, new SceneSetup(
                    new[] { typeof(MainMenuInstaller), typeof(ImageListInstaller), typeof(SettingsInstaller), typeof(IAPInstaller), typeof(SharingInstaller) },
                    new[] { typeof(UIImageList), typeof(UIMainTabBar), typeof(UITopBannersManager), typeof(UISettingsMenu), typeof(UIOurGamesList), typeof(UIBottomBanner), typeof(CalendarController), typeof(UIWinMenu), typeof(UIRateUsDialog), typeof(UIDeleteImageWindow), typeof(UIDailyRewardMenu), typeof(UIBlackoutImage), typeof(UICamera) })
            },
            {
                GameEnums.Scenes.Main, new SceneSetup(
                    new[] { typeof(ViewerInstaller), typeof(SharingInstaller), typeof(IAPInstaller), typeof(ImageListInstaller) },
                    new[] { typeof(CameraManager), typeof(Briralix.Ixvatec.LayerImageItem), typeof(ScreenshotCamera), typeof(UISymbolsPanel), typeof(SetCanvasBounds), typeof(UIViewerMenu), typeof(UIMusicMenu), typeof(UIWinMenu), typeof(UIRateUsDialog), typeof(UIDeleteImageWindow), typeof(UITutorialMenu), typeof(UIBlackoutImage), typeof(UICamera) })
            }
        };

        /// <summary>
        /// Boot loads this from Resources and hands it to the configure callback before the project
        /// container binds it. Changes made in the callback are therefore what every injected
        /// GameConfig sees.
        /// </summary>
        public GameConfig GameConfig { get; private set; }

        public static GameStart Boot(Action<GameConfig> configure = null)
        {
            var start = new GameStart();
            start.GameConfig = Resources.Load<GameConfig>("GameConfig");
            if (configure != null) configure(start.GameConfig);
            ProjectContext.Create(container => container.BindInstance(start.GameConfig), ProjectInstallers);
            // Sorting by the GameEnums.Scenes key makes the scene with the lowest enum value load
            // first, whatever order the config holds.
            var scenes = start.GameConfig.Scenes.OrderBy(s => s.Key).ToList();
            foreach (var scene in scenes)
            {
                // Every scene in the config needs an entry in Scenes, otherwise the indexer throws
                // KeyNotFoundException and Boot fails.
                var setup = Scenes[scene.Key];
                var sceneName = scene.Value;
                SceneManager.RegisterScene(sceneName, () => BuildScene(sceneName, setup));
            }

            // An empty scene list in the config makes scenes[0] throw ArgumentOutOfRangeException.
            // Otherwise one Engine.Step follows, so the first scene gets a frame before any
            // command runs.
            SceneManager.LoadScene(scenes[0].Value);
            Engine.Step();
            return start;
        }

        /// <summary>
        /// Builds one scene in this order: an inactive root named after the scene, the Canvas,
        /// GraphicRaycaster and EventSystem that UI input needs, one child per component type, then
        /// a SceneContext given the scene's installers and the root.
        /// </summary>
        private static void BuildScene(string name, SceneSetup setup)
        {
            var root = new GameObject(name);
            // While the root is inactive, Unity calls neither Awake nor OnEnable on components
            // added beneath it.
            root.SetActive(false);
            root.AddComponent<Canvas>();
            root.AddComponent<GraphicRaycaster>();
            root.AddComponent<EventSystem>();
            foreach (var type in setup.Components)
            {
                // a view whose serialized settings the scene holds comes from its prefab resource, else from its type alone
                var prefab = Resources.Load<GameObject>(type.Name);
                var item = prefab != null ? UnityEngine.Object.Instantiate(prefab, root.transform) : new GameObject(type.Name);
                // Instantiate names copies "<name>(Clone)". Resetting the name gives the plain
                // type name that the tree command prints and FindByPath matches.
                item.name = type.Name;
                item.transform.SetParent(root.transform, false);
                // A prefab may already carry the component with its serialized settings; a fresh
                // one is added only when it does not.
                var component = item.GetComponent(type) ?? item.AddComponent(type);
                // The ZenjectBinding lists this one component so the scene container can bind it
                // for injection.
                item.AddComponent<ZenjectBinding>().Components = new[] { component };
            }

            SceneContext.Create(name, setup.Installers, new[] { root });
        }

        // Runs one command of the command file; returns false on quit.
        public bool Execute(string line)
        {
            // Splits into at most two parts, the command and the rest; e.g. "  drag 1 2 3 4"
            // becomes "drag" and "1 2 3 4".
            var parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # do nothing and return true, so comments in a
            // command file never stop the run.
            if (parts.Length == 0 || parts[0].StartsWith("#")) return true;
            Console.WriteLine("> " + line.Trim());
            switch (parts[0])
            {
                case "quit":
                    // Only "quit" returns false directly; every other command returns according to
                    // Engine.QuitRequested.
                    return false;
                case "wait":
                    // simulated time; each frame also gives background work (downloads, encoding) a little real time
                    var frames = (int)(float.Parse(parts[1], CultureInfo.InvariantCulture) / Engine.FrameTime);
                    for (var i = 0; i < frames && !Engine.QuitRequested; i++)
                    {
                        Engine.Step();
                        System.Threading.Thread.Sleep(5);
                    }

                    break;
                case "tap":
                    // Expects "X Y" separated by one space. The invariant culture makes a dot the
                    // decimal separator on any machine.
                    var xy = parts[1].Split(' ');
                    Tap(new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)));
                    break;
                case "drag":
                    var d = Numbers(parts[1]);
                    Drag(new Vector2(d[0], d[1]), new Vector2(d[2], d[3]));
                    break;
                case "pinch":
                    var p = Numbers(parts[1]);
                    // Takes four numbers: centre X and Y, then the starting and ending finger
                    // distance.
                    Pinch(new Vector2(p[0], p[1]), p[2], p[3]);
                    break;
                case "tree":
                    // FindObjectsOfType leaves out inactive objects, so only active Transforms are
                    // listed, each by its full path.
                    foreach (var item in UnityEngine.Object.FindObjectsOfType<Transform>())
                    {
                        Console.WriteLine("  " + PathOf(item));
                    }

                    break;
                case "click":
                    Click(parts[1]);
                    break;
                default:
                    Console.WriteLine("unknown command: " + parts[0]);
                    break;
            }

            // A command during which the game requested quitting also returns false, which ends
            // Program's command loop.
            return !Engine.QuitRequested;
        }

        /// <summary>
        /// Runs three frames: finger down, finger up at the same point, then no touches. The game
        /// thus sees Began and Ended in separate frames.
        /// </summary>
        public void Tap(Vector2 position)
        {
            Input.SetTouches(Touch.Create(0, position, TouchPhase.Began));
            Engine.Step();
            Input.SetTouches(Touch.Create(0, position, TouchPhase.Ended));
            Engine.Step();
            Input.ClearTouches();
            Engine.Step();
        }

        // One finger moving from one point to the other.
        public void Drag(Vector2 from, Vector2 to)
        {
            Gesture(t => new[] { Vector2.Lerp(from, to, t) });
        }

        // Two fingers about a point, their distance going from one length to the other.
        public void Pinch(Vector2 centre, float from, float to)
        {
            Gesture(t =>
            {
                // The fingers lie on a horizontal line, each half the current distance from the
                // centre. E.g. with centre (100, 100) and a distance going from 50 to 150, they
                // start at (75, 100) and (125, 100) and end at (25, 100) and (175, 100).
                var half = new Vector2(Mathf.Lerp(from, to, t) / 2, 0);
                return new[] { centre - half, centre + half };
            });
        }

        // The fingers touch down where the gesture puts them at 0, move over a few frames to where it puts them at 1, and lift.
        private static void Gesture(Func<float, Vector2[]> fingers)
        {
            const int frames = 10;
            // Runs twelve frames. At i = 0 the touch is Began at t = 0, at i = 1..10 it is Moved
            // at t = 0.1..1, and at i = 11 it is Ended, with Math.Min holding t at 1.
            for (var i = 0; i <= frames + 1; i++)
            {
                var phase = i == 0 ? TouchPhase.Began : i > frames ? TouchPhase.Ended : TouchPhase.Moved;
                // Select's index gives each finger a stable id, 0 for the first point and 1 for
                // the second, in every frame.
                Input.SetTouches(fingers(Math.Min(i, frames) / (float)frames).Select((point, finger) => Touch.Create(finger, point, phase)).ToArray());
                Engine.Step();
            }

            Input.ClearTouches();
            Engine.Step();
        }

        private static float[] Numbers(string text)
        {
            // Splits on single spaces, so two spaces in a row yield an empty entry and float.Parse
            // throws FormatException.
            return text.Split(' ').Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>
        /// Prints a message and returns false when nothing matches the path, the object has no
        /// Button, or the Button is not interactable.
        /// </summary>
        public bool Click(string path)
        {
            var target = FindByPath(path);
            var button = target != null ? target.GetComponent<Button>() : null;
            if (button == null || !button.IsInteractable())
            {
                Console.WriteLine("no button to press at " + path);
                return false;
            }

            // Listeners are called directly rather than through the EventSystem, so no raycast
            // decides whether the button is hit. One frame follows for their effects.
            button.onClick.Invoke();
            Engine.Step();
            return true;
        }

        private static string PathOf(Transform item)
        {
            // Joins names from the root down with "/"; e.g. a child "UIWinMenu" of root "Menu"
            // gives "Menu/UIWinMenu".
            return item.parent == null ? item.name : PathOf(item.parent) + "/" + item.name;
        }

        // A path of GameObject names, e.g. "UIGdprWindow/_acceptButton": the last names of an object's path from its root
        // ("(Clone)" left out).
        public static GameObject FindByPath(string path)
        {
            var names = path.Split('/');
            foreach (var candidate in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                var current = candidate;
                var i = names.Length - 1;
                // Matches from the last name upward. The candidate's name must equal the last
                // part, its parent's name the one before, and so on, so the path may start below
                // the root.
                while (i >= 0 && current != null && current.name.Replace("(Clone)", "") == names[i])
                {
                    current = current.parent;
                    i--;
                }

                // Every part matched, and the first such object in FindObjectsOfType's order wins.
                // E.g. "UIWinMenu/Button" matches a Button whose parent is UIWinMenu. "A/B" with B
                // at the root does not match, because current becomes null with a part left.
                if (i < 0) return candidate.gameObject;
            }

            // Returns null when no active object ends with this path.
            return null;
        }

        // The player leaves: Unity sends OnApplicationQuit, then the contexts are torn down (their disposables run).
        public void Quit()
        {
            Application.Quit();
            Engine.Reset();
        }

        /// <summary>
        /// Holds two type lists per scene: installer types for the SceneContext and component types
        /// to create under the scene root.
        /// </summary>
        private class SceneSetup
        {
            public readonly Type[] Installers;
            public readonly Type[] Components;

            public SceneSetup(Type[] installers, Type[] components)
            {
                Installers = installers;
                Components = components;
            }
        }
    }
}
