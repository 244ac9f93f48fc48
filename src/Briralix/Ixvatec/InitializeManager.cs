/*
 * Runs the startup chain when Zenject calls Initialize. Each step sits in the previous step's
 * callback, which fixes the order. First comes the runtime config, then analytics, directory
 * creation and reading configs from the database. Then IAP initializes, and the menu loads either
 * at once, if the accepted-terms preference is set, or when GdprInitializeSignal fires.
 */
using UnityEngine.SceneManagement;
using Zenject;

namespace Briralix.Ixvatec
{
    public class InitializeManager : IInitializable
    {
        [Inject] private readonly GameConfig _gameConfig;
        [Inject] private readonly RuntimeGameConfig _runtimeGameConfig;
        [Inject] private readonly DatabaseManager _databaseManager;
        [Inject] private readonly AnalyticsManager _analyticsManager;
        [Inject] private readonly IAPManager _iapManager;
        [Inject] private readonly SignalBus _signalBus;

        public void Initialize()
        {
            _runtimeGameConfig.Initialize(true, () =>
            {
                _analyticsManager.Initialize();
                _gameConfig.CreateDirectories(_gameConfig.DirectoriesToCreate);
                _databaseManager.ReadConfigs(() =>
                {
                    _iapManager.Initialize();

                    if (UserPrefsManager.GetBoolean(GameEnums.UserPrefsKeys.UserAcceptTermsOfUse))
                    {
                        LoadMenu();
                    }
                    else
                    {
                        _signalBus.Subscribe<GdprInitializeSignal>(LoadMenu);
                    }
                });
            });
        }

        private void LoadMenu()
        {
            // TryUnsubscribe does nothing on the direct path, and after the signal it keeps a
            // later GdprInitializeSignal from loading the menu again.
            _signalBus.TryUnsubscribe<GdprInitializeSignal>(LoadMenu);
            SceneManager.LoadSceneAsync(_gameConfig.Scenes[GameEnums.Scenes.Menu]);
        }
    }
}
