/*
 * Switches Unity scenes by looking up each GameEnums.Scenes value's scene name in
 * GameConfig.Scenes, and remembers the scene being left so that BackToPreviousScene can return to
 * it. Every LoadViewer overload ends in the six-argument one. That overload stores the picture key
 * and the source in RuntimeGameConfig statics, then loads the Main scene, optionally after an
 * interstitial and a splash transition from a source image. The constructor publishes the object
 * as the static Instance, so the most recently constructed loader wins.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

namespace Briralix.Ixvatec
{
    /// <summary>Loads the game's scenes by their GameConfig names; opens the viewer on a picture.</summary>
    public class SceneLoader
    {
        private static SceneLoader _instance;
        /// <summary>
        /// Static, so it outlives scene loads; it starts at Menu, so going back before any
        /// LoadScene opens the menu.
        /// </summary>
        private static GameEnums.Scenes _previousScene = GameEnums.Scenes.Menu;

        [Inject] private readonly GameConfig _gameConfig;
        /// <summary>
        /// Optional binding: without an AdsManager, LoadViewer loads the scene at once.
        /// </summary>
        [InjectOptional] private readonly AdsManager _adsManager;

        public static SceneLoader Instance => _instance;

        public SceneLoader()
        {
            _instance = this;
        }

        public bool IsViewer => SceneManager.GetActiveScene().name == _gameConfig.Scenes[GameEnums.Scenes.Main];

        public void LoadScene(GameEnums.Scenes scene)
        {
            // Finds the key whose scene name is the active scene's; loading the scene that is
            // already active leaves _previousScene unchanged, so Back never targets the current
            // scene. Example: active Menu, loading Main gives previous Menu.
            foreach (var item in _gameConfig.Scenes)
            {
                if (item.Value == SceneManager.GetActiveScene().name && item.Key != scene)
                {
                    _previousScene = item.Key;
                }
            }

            if (UISplashScreen.Instance != null)
            {
                UISplashScreen.Instance.Show();
            }

            SceneManager.LoadScene(_gameConfig.Scenes[scene]);
        }

        public void BackToPreviousScene()
        {
            LoadScene(_previousScene);
        }

        public void LoadViewer(string imageKey, bool ads, TransitionSource source)
        {
            LoadViewer(imageKey, ads, source.ToString());
        }

        public void LoadViewer(string imageKey, bool ads, string source)
        {
            LoadViewer(imageKey, ads, null, Vector2.zero, Vector2.zero, source);
        }

        public void LoadViewer(string imageKey, bool ads, RawImage image, Vector2 sizeDelta, Vector2 position, string source)
        {
            // Static fields, so these values outlive the scene load that follows.
            RuntimeGameConfig.ImageItemKey = imageKey;
            RuntimeGameConfig.ViewerSource = source;
            Action load = () =>
            {
                if (image != null && UISplashScreen.Instance != null)
                {
                    // With both a source image and a splash screen, the splash starts from that
                    // image's size and position and loads Main in its completion callback.
                    UISplashScreen.Instance.Show(image, sizeDelta, position, () => LoadScene(GameEnums.Scenes.Main));
                }
                else
                {
                    LoadScene(GameEnums.Scenes.Main);
                }
            };

            if (_adsManager != null)
            {
                // The ads flag and the placement go to the ad manager, with load passed as the
                // continuation to run.
                _adsManager.CheckAndPlayInterstitial(ads, AdsManager.InterstitialPlacement.StartColoring, AdsManager.InterstitialType.Interstitial, load);
            }
            else
            {
                load();
            }
        }
    }
}
