/*
 * Sets up the tutorial overlay on the viewer screen. Initialize binds the canvas to the UI camera
 * and hides the menu unless the app is in tutorial view mode. It shows the back button and
 * activates the single configured tutorial item. NextAction forwards each tutorial step to that
 * item and hides the back button once the item reports the end.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Briralix.Ixvatec
{
    public class UITutorialMenu : MonoBehaviour, IInitializable
    {
        #region Constants
        public const string PrefabName = "UITutorialMenu";
        #endregion



        #region Fields
        [SerializeField] private Button _backButton;
        [SerializeField] private UITutorialItem _tutorialItem;
        #endregion



        #region Initializations
        [Inject] private readonly UIViewerMenu _viewerMenu;
        [Inject] private readonly UICamera _uiCamera;
        [Inject] private readonly GameConfig _gameConfig;
        #endregion




        private UITutorialItem _activeTutorialItem;

        public void Initialize()
        {
            GetComponent<Canvas>().worldCamera = _uiCamera.Camera;
            if (RuntimeGameConfig.ViewMode != GameEnums.ImageListMode.Tutorial)
            {
                gameObject.SetActive(false);
            }
            else
            {
                _backButton.gameObject.SetActive(true);
            }
            // Canvas bounds are adjusted only when the optional SetCanvasBounds component is
            // present.
            if (GetComponent<SetCanvasBounds>() != null)
            {
                GetComponent<SetCanvasBounds>().Initialize();
            }
            // The tutorial item is activated even when the menu object was just deactivated. It
            // stays hidden until the menu becomes active.
            _activeTutorialItem = _tutorialItem;
            _activeTutorialItem.gameObject.SetActive(true);
        }

        private void Awake()
        {
            // Pressing back saves through the viewer menu.
            _backButton.onClick.AddListener(_viewerMenu.SaveBeforeBack);
        }

        public void NextAction(int step)
        {
            var isEnd = _activeTutorialItem.NextAction(step);
            if (isEnd)
            {
                _backButton.gameObject.SetActive(false);
            }
        }
    }
}
