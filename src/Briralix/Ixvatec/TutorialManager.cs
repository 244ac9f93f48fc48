using System;
using System.Collections.Generic;
using Briralix;
using UnityEngine;
using Zenject;

namespace Briralix.Ixvatec
{
    public class ColoringReplayFinishSignal {}

    public class TutorialManager : IInitializable, IDisposable
    {
        [Inject] private readonly GameConfig _gameConfig;
        [Inject] private readonly ViewerCameraManager _pinchZoom;
        [Inject] private readonly CameraManager _cameraManager;
        [Inject] private readonly RuntimeGameConfig _runtimeGameConfig;
        [InjectOptional] private readonly UITutorialMenu _tutorialMenu;

        [Inject] private readonly UIPaidBannerManager _bannerManager;
        [Inject] private readonly IAPManager _iapManager;

        private readonly SignalBus _signalBus;
        private List<GameEnums.TutorialAction> _actions;
        private bool _activate;
        private int _steps;
        private Vector2 _tutorialZooming;

        public static bool Activate => RuntimeGameConfig.ViewMode == GameEnums.ImageListMode.Tutorial;

        public TutorialManager(SignalBus signalBus)
        {
            _signalBus = signalBus;
        }

        public void Initialize()
        {
            if (Activate)
            {
                if (DisplayInfo.Check34Screen())
                    _tutorialZooming = new Vector2(_gameConfig.TutorialZooming[2], _gameConfig.TutorialZooming[3]);
                else
                    _tutorialZooming = new Vector2(1 - _gameConfig.TutorialZooming[0] / ScreenManager.GetScreenAspect(),
                        1 - _gameConfig.TutorialZooming[1] / ScreenManager.GetScreenAspect());

                _actions = new List<GameEnums.TutorialAction>(_gameConfig.TutorialActions);
                _activate = true;
                _steps = _actions.Count;
#if UNITY_WEBGL
                _iapManager.CancelPurchasing(true);
#endif
                AnalyticsManager.LogTutorialStart(_runtimeGameConfig.UserData.TutorialComplete - 1);
            }
        }

        public void Dispose()
        {
            if (_activate && _actions.Count > 0)
            {
#if UNITY_WEBGL
                _iapManager.CancelPurchasing(false);
#endif
                AnalyticsManager.LogTutorialLeave(Time.timeSinceLevelLoad, _steps - _actions.Count);
            }
        }

        public void SkipTutorial()
        {
            _activate = false;
        }

        public bool CheckAction(GameEnums.TutorialAction action)
        {
            if (!_activate || _actions.Count == 0)
                return true;

            if (_actions[0] == action)
            {
                var finish = true;

                switch (action)
                {
                    case GameEnums.TutorialAction.ZoomIn:
                        if (_pinchZoom.ZoomCoef <= _tutorialZooming.x)
                        {
                            _pinchZoom.ZoomCoef = _tutorialZooming.x;
                            finish = false;
                        }
                        else
                        {
                            return true;
                        }

                        break;
                    case GameEnums.TutorialAction.ZoomOut:
                        if (_pinchZoom.ZoomCoef >= _tutorialZooming.y)
                        {
                            _pinchZoom.ZoomCoef = _tutorialZooming.y;
                            finish = false;
                        }
                        else
                        {
                            return true;
                        }

                        break;
                }

                _actions.RemoveAt(0);
                AnalyticsManager.LogTutorialStep(Time.timeSinceLevelLoad, _steps - _actions.Count);
                if (_actions.Count > 0 && _actions[0] == GameEnums.TutorialAction.AutoZoomout)
                {
                    _cameraManager.OnZooming(false, _tutorialZooming.y, -1, 1);
                    _cameraManager.OnTranslate(false, Vector2.zero, -1);
                    _actions.RemoveAt(0);
                    AnalyticsManager.LogTutorialStep(Time.timeSinceLevelLoad, _steps - _actions.Count);
                }

                if (_actions.Count > 0)
                {
                    if (_actions[0] != action)
                        _tutorialMenu.NextAction(_steps - _actions.Count);

                    switch (_actions[0])
                    {
                        case GameEnums.TutorialAction.MagicWardSelect:
                            _signalBus.Fire(new AddMagicItemSignal(GameEnums.SymbolItems.MagicWand, 1));
                            break;
                        case GameEnums.TutorialAction.AllInSelect:
                            _signalBus.Fire(new AddMagicItemSignal(GameEnums.SymbolItems.AllIn, 1));
                            break;
                        case GameEnums.TutorialAction.UseHint:
                            _signalBus.Fire(new AddMagicItemSignal(GameEnums.SymbolItems.Hint, 1));
                            break;
                    }
                }
                else
                {
                    _runtimeGameConfig.UserData.TutorialComplete++;
                    _tutorialMenu.NextAction(_steps - _actions.Count);
                    AnalyticsManager.LogTutorialComplete(Time.timeSinceLevelLoad);
                }

                return finish;
            }

            return false;
        }
    }
}
