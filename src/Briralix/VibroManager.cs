/*
 * Reads the light and heavy vibration durations from remote config, each defaulting to 0. It plays
 * them through VibroWrapper only when the matching setting is enabled.
 */
using Briralix.Ixvatec;
using UnityEngine;
using Zenject;

namespace Briralix
{
    public class VibroManager : IInitializable
    {
        [Inject] private readonly RuntimeGameConfig _runtimeGameConfig;
        [Inject] private readonly GameConfig _gameConfig;

        private int liteTime;
        private int heavyTime;


	    public void Initialize()
	    {
            // Initialize must run before the play methods are used, because until then both
            // durations keep their field default of 0.
            liteTime = _gameConfig.GetRemoteConfigValue(GameEnums.RemoteConfigs.VIBRO_LITE, 0);
            heavyTime = _gameConfig.GetRemoteConfigValue(GameEnums.RemoteConfigs.VIBRO_HEAVY, 0);
        }

        public void PlayVibroLite()
        {
            // The light vibration depends on VibrationRight, and the heavy one on VibrationWrong.
            if (_runtimeGameConfig.Settings.VibrationRight)
            {
                VibroWrapper.PlayVibroLite(liteTime);
            }
        }

        public void PlayVibroHeavy()
        {
            if (_runtimeGameConfig.Settings.VibrationWrong)
            {
                VibroWrapper.PlayVibroHeavy(heavyTime);
            }
        }
    }
}
