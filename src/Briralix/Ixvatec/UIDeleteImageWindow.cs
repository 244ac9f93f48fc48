/*
 * Confirmation window for deleting a picture's progress. ShowDeleteImageWindowSignal opens it for
 * an image id. Delete asks RuntimeGameConfig to remove the progress, and only on success fires
 * three signals so deletion listeners and progress and screenshot views refresh. Cancel only hides
 * it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Briralix.Ixvatec
{
    public class UIDeleteImageWindow : MonoBehaviour, IInitializable
    {
        [SerializeField] private Button _deleteButton;
        [SerializeField] private Button _cancelButton;

        [Inject] private readonly RuntimeGameConfig _runtimeGameConfig;
        [Inject] private readonly SignalBus _signalBus;

        private string _imageId;

        public void Initialize()
        {
            _deleteButton.onClick.AddListener(OnDeleteClick);
            _cancelButton.onClick.AddListener(() => gameObject.SetActive(false));
            _signalBus.Subscribe<ShowDeleteImageWindowSignal>(Open);
            // Hidden after subscribing, so the window still hears open requests while inactive.
            gameObject.SetActive(false);
        }

        private void Open(ShowDeleteImageWindowSignal signal)
        {
            _imageId = signal.ImageId;
            gameObject.SetActive(true);
        }

        private void OnDeleteClick()
        {
            AudioManager.PlayOneShot(GameEnums.Sounds.ui_click);
            // Hidden first, so the window closes even when deletion reports failure.
            gameObject.SetActive(false);
            if (_runtimeGameConfig.DeleteProgressImage(_imageId, DateTime.UtcNow))
            {
                _signalBus.Fire(new OnDeleteImageSignal(_imageId));
                _signalBus.Fire(new ProgressImageUpdateSignal(_imageId));
                _signalBus.Fire(new ScreenshotImageUpdateSignal(_imageId));
            }
        }
    }
}
