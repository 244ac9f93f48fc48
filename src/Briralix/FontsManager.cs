/*
 * Keeps a static reference to the instance Zenject initializes and resolves font ids through the
 * injected game config; Instance stays null until Initialize runs.
 */
using Briralix.Ixvatec;
using UnityEngine;
using Zenject;

namespace Briralix
{
    public class FontsManager : IInitializable
    {
        private static FontsManager _instance;

        [Inject]
        private readonly GameConfig _gameConfig;

        public static FontsManager Instance
        {
            get => _instance;
            protected set => _instance = value;
        }

        public void Initialize()
        {
            Instance = this;
        }

        public Font GetFont(GameEnums.Fonts fontId)
        {
            // For an id missing from the config, TryGetValue leaves font null, and null is
            // returned.
            _gameConfig.Fonts.TryGetValue(fontId, out var font);
            return font;
        }
    }
}
