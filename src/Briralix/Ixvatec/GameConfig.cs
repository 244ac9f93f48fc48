using System.Collections.Generic;
using UnityEngine;
using System;
using Briralix.Localization;
using Briralix.Ixvatec.Localization;
using System.IO;
using System.Text.RegularExpressions;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Briralix.Ixvatec
{
    [CreateAssetMenu(fileName = "GameConfig", menuName = "Briralix/GameConfig", order = 1)]
    public class GameConfig : ScriptableObject
    {
        [Header("Camera")]
        public Vector4 CameraTranslateMinMaxValue = new Vector4(-2f, -2f, 2f, 2f);

        public Vector2 CameraMinMaxOrthoZoom = new Vector2(0.1f, 3f);
        public float CameraStartOrthoZoom = 25f;
        public AnimationCurve CameraOrthoZoomStepCurve;
        public float CameraOrthoZoomSpeedButton = 1f;

        public float DoubleTapDelay = 1f;

        public AudioType AudioType;
        public List<string> StreamingFiles;

        public int FrameRate = 60;
        public int GreenFrameRate = 30;

        public Vector2 UISymbolEnabledSize = new Vector2(1.2f, 1.2f);
        public Vector2 UISymbolDisabledSize = new Vector2(1.0f, 1.0f);

        [Header("Materials")]
        public Material HiddingEffectMaterial;
        public Material BackgroundMaterial;
        public Material ImageMaterial;
        public Material NumbersMaterial;

        [Header("Dictionaries")]
        public GameDictionaries.ScenesDictionary Scenes;
        public GameDictionaries.LayersDictionary Layers;
        public GameDictionaries.SoundsDictionary Sounds;
        public GameDictionaries.TimeoutsDictionary Timeouts;
        public GameDictionaries.FontsDictionary Fonts;
        public List<LocalizationItem> LocalizationLocales;
        public GameDictionaries.LanguageDictionary Languages;
        public List<UILocalizationPlatformText.LinkModel> PlatformLinks;

        [Header("Firebase data")]
        public string CategoriesBundlePath;
        public string CollectionsBundlePath;
        public string OurGamesBundlePath;
        public string ImagesBundlePath;
        public string NewsBundlePath;

        [Header("GameConfig")]
        public GameDictionaries.GameConfigDictionary GameConfigs;

        [SerializeField]
        public GameEnums.GameConfigs[] DirectoriesToCreate;

        [Header("RemoteConfig")]
        public string DefaultServer;
        public GameDictionaries.RemoteConfigDictionary RemoteConfigs;

        [Header("Images")]
        public TextureFormat MusicImageFormat;
        public TextureFormat AppsImageFormat;
        public TextureFormat NewsImageFormat;
        [SerializeField, Header("Screenshots")]
        private TextureFormat ScreenshotsImageFormat;
        [SerializeField]
        private TextureFormat ScreenshotsDefaultImageFormat;
        public Texture2D Watermark;

        public List<GameEnums.TutorialAction> TutorialActions;

        [Header("Settings")]
        public Vector2 AssetImagePosition = new Vector2(0, 20);
        public float AddvanceHiddingSpeed = 0.1f;
        public string FilePrefix = "file://";

        public int DownloadQueueCount = 5;

        public Vector2Int MusicImageSize = new Vector2Int(128, 128);
        public Vector2Int AppsImageSize = new Vector2Int(512, 512);
        public Vector2Int NewsImageSize = new Vector2Int(512, 512);
        public int ScreenshotMiniSize = 1024;

        [Header("Localization")]
        public string DefaultLocalizationKey = "en";

        public string ServerDefaultApi = "/db/";
        public string ServerTestApi = "/db_test/";

        public Vector2 WatermarkSpace = Vector2.zero;

        public static void SetScreenSize(Vector2 screenSize)
        {
            SetScreenSize(new Vector2Int((int)screenSize.x, (int)screenSize.x));
        }

        public static void SetScreenSize(Vector2Int screenSize)
        {
            _screenSize = screenSize;
        }

        static Vector2Int _screenSize = new Vector2Int(Screen.width, Screen.width);

        public Vector2Int UserScreenshotsResolution
        {
            get
            {
                return _screenSize;
            }
        }

        public string GetLocalizationKey()
        {
            if (Languages.ContainsKey(Application.systemLanguage))
                return Languages[Application.systemLanguage];
            else
                return DefaultLocalizationKey;
        }

        [NonSerialized] static GameEnums.DevicePower _devicePower = GameEnums.DevicePower.NONE;

        public GameEnums.DevicePower GetDevicePower
        {
            get
            {
                if (GetRemoteConfigBooleanValue(GameEnums.RemoteConfigs.check_device_power))
                {
                    if (_devicePower == GameEnums.DevicePower.NONE)
                    {
                        int memorySize = SystemInfo.systemMemorySize;

                        if (memorySize >= 3500) _devicePower = GameEnums.DevicePower.HIGHT;
                        else if (memorySize >= 2500) _devicePower = GameEnums.DevicePower.MEDIUM;
                        else _devicePower = GameEnums.DevicePower.LOW;
                    }

                    return _devicePower;
                }
                else
                {
                    return GameEnums.DevicePower.LOW;
                }
            }
        }

        public void CreateDirectories(GameEnums.GameConfigs[] createdFolders)
        {
            string persistentPath = Application.persistentDataPath;

            foreach (GameEnums.GameConfigs key in createdFolders)
            {
                FileManager.CreateDirectory(Path.Combine(persistentPath, GetGameConfigValue(key)));
            }
        }

        public void SetFrameMode(bool green = false)
        {
            if (green)
                SetFrameRate(GreenFrameRate);
            else
                SetFrameRate(FrameRate);
        }

        public static void SetFrameRate(int rate)
        {
            DebugManager.LogFormat("SetFrameRate: {0}", rate);
#if UNITY_EDITOR
            QualitySettings.vSyncCount = 0;
#endif
            Application.targetFrameRate = rate;
        }

        public static int GetSdk()
        {
            using (var version = new AndroidJavaClass("android.os.Build$VERSION"))
            {
                return version.GetStatic<int>("SDK_INT");
            }
        }

        public string ServerApi
        {
            get
            {
                if (DebugModeManager.isDebugBuild)
                {
                    return ServerTestApi;
                }
                return ServerDefaultApi;
            }
        }

        public TextureFormat GetScreenshotsImageFormat(bool user)
        {
            return user ? ScreenshotsImageFormat : ScreenshotsDefaultImageFormat;
        }

        [Header("Zendesk")]
        public string ZendeskDomainAndroid;
        public string ZendeskDomainIos;

        public string ZendeskApplicationId;
        public string ZendeskClientId;

        [Header("SDK")]
        public string AppodealAndroidAppKey;
        public string AppodealIosAppKey;
        public string OneSignalKey;
        public string GooglePublicKey;

        [Header("StoreIds")]
        public string AppleUrlId;
        public string AndroidUrlId;

        public string ZendeskDomain
        {
            get
            {
#if UNITY_IOS
                return ZendeskDomainIos;
#else
                return ZendeskDomainAndroid;
#endif
            }
        }

        public Vector2Int ScreenshotsResolution = new Vector2Int(1024, 1024);
        public Vector2Int MiniScreenshotsResolution = new Vector2Int(256, 256);
        public Vector2Int MediumScreenshotsResolution = new Vector2Int(512, 512);

        public Vector2Int GetScreenshotsResolution(GameEnums.DevicePower power, bool user)
        {
            switch (power)
            {
                case GameEnums.DevicePower.LOW:
                    return MiniScreenshotsResolution;
                case GameEnums.DevicePower.MEDIUM:
                    return MediumScreenshotsResolution;
                default:
                    return user ? UserScreenshotsResolution : ScreenshotsResolution;
            }
        }

        [NonSerialized]
        string _imagesBundlePath;

        public string GetImagesBundlePath()
        {
            if (_imagesBundlePath == null)
            {
                _imagesBundlePath = Path.Combine(ImagesBundlePath, PlatformMethods.PlatformFolder);
            }

            return _imagesBundlePath;
        }

        public string GetTopBannersPath
        {
            get { return GetGameConfigValue(GameEnums.GameConfigs.TopBannersPath); }
        }

        public string GetTopBannersBundlePath
        {
            get { return Path.Combine(GetBundlePath(), GetTopBannersPath, PlatformMethods.PlatformFolder); }
        }

        public int GetLayer(GameEnums.Layers layer)
        {
            return LayerMask.NameToLayer(Layers[layer]);
        }

        public string GetPlacement(GameEnums.Placements placement)
        {
            string value = string.Empty;

            switch (placement)
            {
                case GameEnums.Placements.InterGameStart_phone:
                    RemoteConfigs.TryGetValue(GameEnums.RemoteConfigs.inter_game_start_phone, out value);
                    break;
                case GameEnums.Placements.InterGameStart_tablet:
                    RemoteConfigs.TryGetValue(GameEnums.RemoteConfigs.inter_game_start_tablet, out value);
                    break;
                case GameEnums.Placements.InterGameLeft_phone:
                    RemoteConfigs.TryGetValue(GameEnums.RemoteConfigs.inter_game_left_phone, out value);
                    break;
                case GameEnums.Placements.InterGameLeft_tablet:
                    RemoteConfigs.TryGetValue(GameEnums.RemoteConfigs.inter_game_left_tablet, out value);
                    break;
            }

            if (string.IsNullOrEmpty(value))
                value = placement.ToString();

            return value;
        }

        public GameEnums.PaymentKeys ModifyPaidItem(GameEnums.PaymentKeys itemKey)
        {
            return ModifyPaidItem(itemKey.ToString());
        }

        public GameEnums.PaymentKeys ModifyPaidItem(string itemKey)
        {
            var result = GameEnums.PaymentKeys.none;

            if(Enum.TryParse(itemKey, out GameEnums.RemoteConfigs key))
            {
                var newItemKeyStr = GetRemoteConfigValue<string>(key);
                if(!string.IsNullOrEmpty(newItemKeyStr))
                    Enum.TryParse(newItemKeyStr, out result);
            }

            return result;
        }

        public string GetGameConfigValue(GameEnums.GameConfigs key, string defaultValue = "")
        {
            return GetGameConfigValue<string>(key, defaultValue);
        }

        public T GetGameConfigValue<T>(GameEnums.GameConfigs key, T defaultValue = default(T))
        {
            T result;

            string value;
            GameConfigs.TryGetValue(key, out value);

            if (string.IsNullOrEmpty(value) || !AdvancedMethods.TryConvert(value, out result))
                result = defaultValue;

            return result;
        }

        public string GetScreenshotPath(bool userPath)
        {
            return Path.Combine(GetGameConfigValue(GameEnums.GameConfigs.BasePath), userPath ? GetGameConfigValue(GameEnums.GameConfigs.UserScreenshotsPath) : GetGameConfigValue(GameEnums.GameConfigs.ScreenshotsPath));
        }

        public string GetBundlePath()
        {
            return GetGameConfigValue(GameEnums.GameConfigs.BundlePath);
        }

        public string GetDataPath()
        {
            return Path.Combine(Application.persistentDataPath, GetGameConfigValue(GameEnums.GameConfigs.DataPath));
        }

        public string GetSavesPath()
        {
            return Path.Combine(Application.persistentDataPath, GetGameConfigValue(GameEnums.GameConfigs.SavesPath));
        }

        public string GetRemoteConfigValue(GameEnums.RemoteConfigs key, string defaultValue = "")
        {
            return GetRemoteConfigValue<string>(key, defaultValue);
        }

        public bool GetRemoteConfigBooleanValue(GameEnums.RemoteConfigs key, bool defaultValue = false)
        {
            return GetRemoteConfigValue(key, defaultValue? "1" : "0") == "1";
        }

        public T GetRemoteConfigValue<T>(GameEnums.RemoteConfigs key, T defaultValue = default(T))
        {
            T result = defaultValue;
            try
            {
                string value;
                RemoteConfigs.TryGetValue(key, out value);

                if (string.IsNullOrEmpty(value) || !AdvancedMethods.TryConvert(value, out result))
                    result = defaultValue;
            }
            catch(Exception e)
            {
                DebugManager.LogException(e);
            }

            return result;
        }

        public void SetRemoteConfigValue(string key, string value)
        {
            if(Enum.TryParse(key, out GameEnums.RemoteConfigs configKey))
            {
                this.SetRemoteConfigValue(configKey, value);
            }
        }

        public void SetRemoteConfigValue(GameEnums.RemoteConfigs key, string value)
        {
            if (RemoteConfigs.ContainsKey(key))
                RemoteConfigs[key] = value;
            else
                RemoteConfigs.Add(key, value);
        }

        public int CompleteImagesForUnlockMusic
        {
            get { return GetRemoteConfigValue<int>(GameEnums.RemoteConfigs.CompleteImageForUnlockMusic); }
        }

        public bool ShowSpecialBanner
        {
            get
            {
                return GetRemoteConfigBooleanValue(GameEnums.RemoteConfigs.no_reward_screen);
            }
        }

        [Header("Tutorial")]
        public float[] TutorialZooming = new float[] { 0.5f, 0.5f };
        public float TutorialMagicAllInActivateCoef = 0.5f;

        [NonSerialized]
        float _magicAllInActivateFactor = -1f;

        public float MagicAllInActivateFactor
        {
            get
            {
                if (TutorialManager.Activate)
                {
                    return TutorialMagicAllInActivateCoef;
                }
                else
                {
                    if (DebugModeManager.isDebugBuild)
                    {
                        return 0f;
                    }

                    if (_magicAllInActivateFactor < 0f)
                    {
                        _magicAllInActivateFactor = GetRemoteConfigValue<float>(GameEnums.RemoteConfigs.magic_all_in);
                    }

                    return _magicAllInActivateFactor;
                }
            }
        }

        public int GetImageBeforeShowHatWindow
        {
            get { return GetRemoteConfigValue<int>(GameEnums.RemoteConfigs.hat_banner_first); }
        }

        public int GetShowCanceledUnlimitedBoostersBannerPerDay
        {
            get { return GetRemoteConfigValue<int>(GameEnums.RemoteConfigs.cancel_booster_window_limit); }
        }

        public int GetAdsWhiteScreenTime
        {
            get { return GetRemoteConfigValue<int>(GameEnums.RemoteConfigs.ads_white_screen_duration); }
        }

        public bool ShowBannerAfterTutor
        {
            get { return GetRemoteConfigBooleanValue(GameEnums.RemoteConfigs.tutor_next_image_banner); }
        }

        [NonSerialized]
        Color _numberHintColor = Color.clear;
        public Color NumberHintColor
        {
            get { return GetColor(ref _numberHintColor, GameEnums.RemoteConfigs.symbol_enabled_color); }
        }

        [NonSerialized]
        Color _borderColorFull = Color.clear;
        public Color BorderColorFull
        {
            get { return GetColor(ref _borderColorFull, GameEnums.RemoteConfigs.borders_full_color); }
        }

        [NonSerialized]
        Color _borderColorLite = Color.clear;
        public Color BorderColorLite
        {
            get { return GetColor(ref _borderColorLite, GameEnums.RemoteConfigs.borders_lite_color); }
        }

        Color GetColor(ref Color color, GameEnums.RemoteConfigs key)
        {
            if (color == Color.clear)
            {
                ColorUtility.TryParseHtmlString(GetRemoteConfigValue(key), out color);
            }

            return color;
        }

        public Dictionary<GameEnums.SymbolItems, uint> GetBoostersRewardedCount
        {
            get
            {
                var result = new Dictionary<GameEnums.SymbolItems, uint>();
                var boosters = GetRemoteConfigValue(GameEnums.RemoteConfigs.booster_counts);

                var regex = new Regex(@"(\d+)(\-)(\d+)");
                var matches = regex.Matches(boosters);
                foreach (Match match in matches)
                {
                    try
                    {
                        var key = (GameEnums.SymbolItems)Enum.Parse(typeof(GameEnums.SymbolItems), match.Groups[1].Value);
                        if (!result.ContainsKey(key))
                        {
                            result.Add(key, uint.Parse(match.Groups[3].Value));
                        }
                    }
                    catch (Exception e)
                    {
                        DebugManager.LogException(e);
                    }
                }

                return result;
            }
        }

        public float GetCameraOrthoZoomSpeed
        {
            get { return GetRemoteConfigValue<float>(GameEnums.RemoteConfigs.camera_ortho_zoom_speed_button); }
        }

        public float GetCameraOrthoZoomSpeedMouse
        {
            get { return GetRemoteConfigValue<float>(GameEnums.RemoteConfigs.camera_ortho_zoom_speed_mouse); }
        }

        public float GetCameraTranslateSpeed
        {
            get { return GetRemoteConfigValue<float>(GameEnums.RemoteConfigs.camera_translate_speed_button); }
        }

        public float GetCameraTranslateSpeedMouse
        {
            get { return GetRemoteConfigValue<float>(GameEnums.RemoteConfigs.camera_translate_speed_mouse); }
        }

        [NonSerialized]
        float _numbersOpacityLight = -1f;

        public float NumbersOpacityLight
        {
            get
            {
                if (_numbersOpacityLight < 0f)
                {
                    _numbersOpacityLight = GetRemoteConfigValue<float>(GameEnums.RemoteConfigs.opacity_symbol_light);
                }

                return _numbersOpacityLight;
            }
        }

        [NonSerialized]
        float _numbersOpacityDark = -1f;

        public float NumbersOpacityDark
        {
            get
            {
                if (_numbersOpacityDark < 0f)
                {
                    _numbersOpacityDark = GetRemoteConfigValue<float>(GameEnums.RemoteConfigs.opacity_symbol_dark);
                }

                return _numbersOpacityDark;
            }
        }

        [NonSerialized]
        float _numbersOpacityActive = -1f;

        public float NumbersOpacityActive
        {
            get
            {
                if (_numbersOpacityActive < 0f)
                {
                    _numbersOpacityActive = GetRemoteConfigValue<float>(GameEnums.RemoteConfigs.opacity_symbol_active);
                }

                return _numbersOpacityActive;
            }
        }

        [NonSerialized]
        float _numbersOpacityWhite = -1f;

        public float NumbersOpacityWhite
        {
            get
            {
                if (_numbersOpacityWhite < 0f)
                {
                    float.TryParse(GetRemoteConfigValue(GameEnums.RemoteConfigs.white_symbol_opacity), out _numbersOpacityWhite);
                }

                return _numbersOpacityWhite;
            }
        }

        public const string TIME_REG = @"(\d{1,2})\:(\d{1,2})";

        public int GetDailyRewardTime()
        {
            int result = 0;
            
            var time = GetRemoteConfigValue(GameEnums.RemoteConfigs.reward_time);
            var regex = new Regex(TIME_REG);
            if(regex.IsMatch(time))
            {
                int hours = int.Parse(regex.Match(time).Groups[1].Value);
                result = int.Parse(regex.Match(time).Groups[2].Value) + hours*60;                
            }

            return result;
        }

        public int GetDailyRewardTimeNotification()
        {
            int result = 0;

            var time = GetRemoteConfigValue(GameEnums.RemoteConfigs.reward_time_notification);
            var regex = new Regex(TIME_REG);
            if (regex.IsMatch(time))
            {
                int hours = int.Parse(regex.Match(time).Groups[1].Value);
                result = int.Parse(regex.Match(time).Groups[2].Value) + hours* 60;
            }

            return result;
        }

        public int GetDailyImageTimeNotification()
        {
            int result = 0;

            var time = GetRemoteConfigValue(GameEnums.RemoteConfigs.notificaton_time_daily_image);
            var regex = new Regex(TIME_REG);
            if (regex.IsMatch(time))
            {
                int hours = int.Parse(regex.Match(time).Groups[1].Value);
                result = int.Parse(regex.Match(time).Groups[2].Value) + hours * 60;
            }

            return result;
        }

        public Dictionary<GameEnums.SymbolItems, int> GetDailyRewardBoosters
        {
            get
            {
                var result = new Dictionary<GameEnums.SymbolItems, int>();
                var boosters = GetRemoteConfigValue(GameEnums.RemoteConfigs.reward_boosters);

                var regex = new Regex(@"(\d+)(\-)(\d+)");
                var matches = regex.Matches(boosters);
                foreach (Match match in matches)
                {
                    try
                    {
                        var key = (GameEnums.SymbolItems)Enum.Parse(typeof(GameEnums.SymbolItems), match.Groups[1].Value);
                        if (!result.ContainsKey(key))
                        {
                            result.Add(key, int.Parse(match.Groups[3].Value));
                        }
                    }
                    catch (Exception e)
                    {
                        DebugManager.LogException(e);
                    }
                }

                return result;
            }
        }

        public int GetDailyRewardMinBoosters
        {
            get { return GetRemoteConfigValue<int>(GameEnums.RemoteConfigs.reward_booster_min); }
        }

        public int GetDailyRewardMaxBoosters
        {
            get { return GetRemoteConfigValue<int>(GameEnums.RemoteConfigs.reward_booster_max); }
        }

        public int GetDailyRewardMinBoostersCount
        {
            get { return GetRemoteConfigValue<int>(GameEnums.RemoteConfigs.reward_booster_count_min); }
        }

        public int GetDailyRewardMaxBoostersCount
        {
            get { return GetRemoteConfigValue<int>(GameEnums.RemoteConfigs.reward_booster_count_max); }
        }

        public int GetHighlightPulseCount
        {
            get { return GetRemoteConfigValue<int>(GameEnums.RemoteConfigs.hint_highlight_pulse); }
        }

        public float GetHighlightDelay
        {
            get { return GetRemoteConfigValue<float>(GameEnums.RemoteConfigs.hint_highlight_delay); }
        }
    }
}
