/*
 * Holds the game's data models in memory, loads them from disk or bundled defaults, and writes
 * them back as binary save files. Initialization starts one loading coroutine per save file. Each
 * loader tries the current persistent folder, then the folder recorded by an earlier save, with a
 * ".old" backup for each, and finally falls back to a bundled JSON file. Model setters validate
 * and normalize incoming data, then persist it. All writes go through one per-path lock, so that
 * saves of the same file from several threads run one after another. The class also decides image
 * availability (premium, bonus, daily, unlocked) and which paid-item variant to show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Briralix.Ixvatec.Management.GameConfig;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using Zenject;

namespace Briralix.Ixvatec
{
    /// <summary>
    /// Created and injected by Zenject; Initialize publishes the instance through the static
    /// Instance property, and LateDispose flushes user and progress data.
    /// </summary>
    public class RuntimeGameConfig : IInitializable, ILateDisposable
    {
        #region Static vars & methods

        /// <summary>
        /// Paths currently being written by WriteFile or WriteText; a writer for a path already in
        /// this set waits until it is removed.
        /// </summary>
        private static readonly HashSet<string> _savingItems = new HashSet<string>();
        /// <summary>
        /// Serves both as the lock guarding _savingItems and as the monitor that waiting writers
        /// block on and finished writers pulse.
        /// </summary>
        private static readonly object _objectForSavingList = new object();

        private static RuntimeGameConfig _instance;

        /// <summary>
        /// Cache from a requested payment key to the variant that was last chosen and validated for
        /// it; it is filled by GetModifiedPaidItem and emptied by UpdateModifiedPaidItems.
        /// </summary>
        [NonSerialized]
        private static readonly Dictionary<GameEnums.PaymentKeys, GameEnums.PaymentKeys> _modifiedPaidItems =
            new Dictionary<GameEnums.PaymentKeys, GameEnums.PaymentKeys>();

        /// <summary>
        /// Per-key rotation queues, built lazily on the first queued lookup; each use moves the
        /// head to the tail, so the candidates are handed out round-robin.
        /// </summary>
        [NonSerialized] private static Dictionary<GameEnums.PaymentKeys, Queue<GameEnums.PaymentKeys>> _modifyPaidItems;

        public static RuntimeGameConfig Instance
        {
            get => _instance;
            protected set => _instance = value;
        }

        public static bool IsInitialized { get; set; }
        public static GameEnums.ImageListMode ViewMode { get; set; }
        public static string CategoryItemKey { get; set; }
        public static DateTime DailyDate { get; set; }
        public static string ImageItemKey { get; set; }

        public static string ViewerSource { get; set; }

        public static string MusicItemKey { get; set; }

        public static GameEnums.ImageColoringMode ImageColoringMode { get; set; }
        public static string Server { get; set; }
        public static int NewUnlockedMusics { get; set; }
        public static DateTime TimeLastUpdateDataBase { get; set; }

        /// <summary>
        /// The getter never returns null. The setter drops null or invalid models and removes
        /// entries with no Asset. It sorts the rest newest UpdateDate first and clears the daily
        /// cache. It then merges premium and bonus flags against the previous list, and only after
        /// that replaces it and saves it asynchronously.
        /// </summary>
        public ImagesModel Images
        {
            get => _images ?? (_images = new ImagesModel());
            set
            {
                if (value == null || !value.CheckValid()) return;
                value.Images = value.Images.Where(i => !string.IsNullOrEmpty(i.Value.Asset))
                                    .OrderByDescending(i => i.Value.UpdateDate)
                                    .ToDictionary(k => k.Key, v => v.Value);
                // The daily list is derived from Images, so it is cleared here and rebuilt on its
                // next read.
                _dailyImages = null;
                // Both helpers read the previous list through _images and Images, so they must run
                // before the assignment below replaces it.
                OnProcessPremiumImages(value);
                FixConflictBonusImages(value);
                _images = value;
                SaveObject(ImagesModel.FileName, value, true);
            }
        }

        /// <summary>
        /// Rebuilt at most once per calendar day, or after Images or a load clears _dailyImages.
        /// The entries are the same model objects held in Images, so the Premium changes made here
        /// are also visible through Images.
        /// </summary>
        public Dictionary<string, ImageModel> DailyImages
        {
            get
            {
                if (_dailyImages == null || _dailyImagesListDate != DateTime.Today)
                {
                    _dailyImagesListDate = DateTime.Today;
                    _dailyImages = Images.Images.Where(i => i.Value.Daily)
                        .ToDictionary(i => i.Key, v => v.Value);
                    if (_dailyImages.Count > 0)
                    {
                        foreach (var image in _dailyImages)
                        {
                            // Daily images start out free; at most one of them, tomorrow's, gets
                            // Premium set again below.
                            image.Value.Premium = false;
                        }

                        // Images dated up to tomorrow are kept. When today is the last day of a
                        // month, tomorrow's Day is 1, so the cutoff falls back to today and next
                        // month's first image stays hidden.
                        var firstDayToShowDate = DateTime.Today.AddDays(1);
                        if (firstDayToShowDate.Day == 1)
                        {
                            firstDayToShowDate = firstDayToShowDate.AddDays(-1);
                        }

                        // Sorting by UpdateDate first makes Distinct keep the earliest-updated of
                        // any entries the DailyComparer treats as equal. The final sort puts the
                        // latest DailyDate first, so First() below is the newest visible image.
                        _dailyImages = _dailyImages.Where(i => i.Value.DailyDate <= firstDayToShowDate)
                            .OrderBy(i => i.Value.UpdateDate)
                            .Distinct(new ImageModel.DailyComparer())
                            .OrderByDescending(i => i.Value.DailyDate)
                            .ToDictionary(i => i.Key, v => v.Value);
                        if (_dailyImages.Count > 0)
                        {
                            var firstDateImage = _dailyImages.First().Value.DailyDate;
                            // A preview of tomorrow's image is locked as premium, unless its key
                            // matches the stored daily_image_key preference or the player has
                            // already started it.
                            if (AdvancedMethods.IsTomorrow(firstDateImage))
                            {
                                var videoImageKey = UserPrefsManager.GetString(GameEnums.UserPrefsKeys.daily_image_key);
                                if (videoImageKey != _dailyImages.First().Value.Key)
                                {
                                    if (!IsImageWorkedOn(_dailyImages.First().Value.Key))
                                    {
                                        _dailyImages.First().Value.Premium = true;
                                    }
                                }
                            }
                        }
                    }
                }

                return _dailyImages;
            }
        }

        /// <summary>
        /// Categories are stored sorted by descending Priority; the setter rebuilds the dictionary
        /// in that order before saving.
        /// </summary>
        public CategoriesModel Categories
        {
            get => _categories ?? (_categories = new CategoriesModel());
            set
            {
                if (value == null || !value.CheckValid()) return;
                _categories = value;
                _categories.Categories = value.Categories.OrderByDescending(i => i.Value.Priority)
                    .ToDictionary(i => i.Key, i => i.Value);
                SaveObject("Categories.save", value, true);
            }
        }

        public LocalizationModel Localization
        {
            get => _localization ?? (_localization = new LocalizationModel());
            set
            {
                if (value == null || !value.CheckValid()) return;
                _localization = value;
                SaveObject("Localization.save", value, true);
            }
        }

        /// <summary>
        /// Filled only during loading, from the bundled JSON copy (ignoreSaved is true), so it
        /// holds the shipped texts even when Localization has been replaced.
        /// </summary>
        public LocalizationModel DefaultLocalization => _defaultLocalization;

        public PaidItemsModel PaidItems
        {
            get => _paidItems ?? (_paidItems = new PaidItemsModel());
            set
            {
                if (value == null || !value.CheckValid()) return;
                _paidItems = value;
                SaveObject("PaidItems.save", value, true);
            }
        }

        public MusicsModel Musics
        {
            get => _musics ?? (_musics = new MusicsModel());
            set
            {
                if (value == null || !value.CheckValid()) return;
                _musics = value;
                SaveObject("Musics.save", value, true);
            }
        }

        public VersionsModel Versions
        {
            get => _versions ?? (_versions = new VersionsModel());
            set
            {
                if (value == null || !value.CheckValid()) return;
                _versions = value;
                SaveObject("Versions.save", value, true);
            }
        }

        public OurGamesModel OurGames
        {
            get => _ourGames ?? (_ourGames = new OurGamesModel());
            set
            {
                if (value == null || !value.CheckValid()) return;
                _ourGames = value;
                SaveObject("OurGames.save", value, true);
            }
        }

        public ServersModel Servers
        {
            get => _servers ?? (_servers = new ServersModel());
            set
            {
                if (value == null || !value.CheckValid()) return;
                _servers = value;
                SaveObject("Servers.save", value, true);
            }
        }

        public EventsModel Events
        {
            get => _events ?? (_events = new EventsModel());
            set
            {
                if (value == null || !value.CheckValid()) return;
                _events = value;
                SaveObject("Events.save", value, true);
            }
        }

        public LocalPushesModel LocalPushes
        {
            get => _localPushes ?? (_localPushes = new LocalPushesModel());
            set
            {
                if (value == null || !value.CheckValid()) return;
                _localPushes = value;
                SaveObject("LocalPushes.save", value, true);
            }
        }

        /// <summary>
        /// Items are re-sorted by ascending Priority before the model is stored and saved.
        /// </summary>
        public NewsModel News
        {
            get => _news ?? (_news = new NewsModel());
            set
            {
                if (value == null || !value.CheckValid()) return;
                value.Items = value.Items.OrderBy(i => i.Value.Priority).ToDictionary(i => i.Key, i => i.Value);
                _news = value;
                SaveObject("News.save", value, true);
            }
        }

        /// <summary>
        /// Banners are re-sorted by ascending Priority before the model is stored and saved.
        /// </summary>
        public TopBannersModel TopBanners
        {
            get => _topBanners ?? (_topBanners = new TopBannersModel());
            set
            {
                if (value == null || !value.CheckValid()) return;
                value.Banners = value.Banners.OrderBy(i => i.Value.Priority).ToDictionary(i => i.Key, i => i.Value);
                _topBanners = value;
                SaveObject("TopBanners.save", value, true);
            }
        }

        /// <summary>
        /// Link and banner types depend only on the banner's own IsAvailable. Image types also
        /// require the linked image to exist, and then: OPEN_IMAGE must not be in progress,
        /// UNLOCK_IMAGE must still be locked, and DAILY must not be completed. Any other type
        /// returns false.
        /// </summary>
        public bool CheckTopBannerAvailable(TopBannersModel.TopBannerModel bannerItem)
        {
            switch (bannerItem.Type)
            {
                case GameEnums.TopBannerType.OPEN_BANNER:
                case GameEnums.TopBannerType.OPEN_LINK:
                    return bannerItem.IsAvailable;
                case GameEnums.TopBannerType.OPEN_IMAGE:
                    if (!IsImageContains(bannerItem.LinkTo) || IsImageInprogress(bannerItem.LinkTo))
                    {
                        return false;
                    }

                    break;
                case GameEnums.TopBannerType.UNLOCK_IMAGE:
                    if (!IsImageContains(bannerItem.LinkTo) || IsUnlockedImage(bannerItem.LinkTo))
                    {
                        return false;
                    }

                    break;
                case GameEnums.TopBannerType.DAILY:
                    // For a daily banner, LinkTo is rewritten to today's daily image key, when one
                    // exists, before it is checked.
                    var todayImage = DailyImages.FirstOrDefault(i => i.Value.DailyDate == DateTime.Today);
                    if (todayImage.Value != null) bannerItem.LinkTo = todayImage.Key;
                    if (!IsImageContains(bannerItem.LinkTo) || IsImageCompleted(bannerItem.LinkTo))
                    {
                        return false;
                    }

                    break;
                default:
                    return false;
            }

            return bannerItem.IsAvailable;
        }

        /// <summary>
        /// When Configs.save was loaded, that copy is returned. Otherwise Versions.Config is
        /// returned on each call without being cached. Only when that is also null is a default
        /// ConfigModel created and kept.
        /// </summary>
        public VersionsModel.ConfigModel Configs
        {
            get
            {
                if (_configs == null)
                {
                    if (Versions.Config == null)
                    {
                        return _configs = new VersionsModel.ConfigModel();
                    }

                    return Versions.Config;
                }

                return _configs;
            }
        }

        public RemoteConfigModel RemoteConfig
        {
            get => _remoteConfig ?? (_remoteConfig = new RemoteConfigModel());
        }

        public SettingsModel Settings
        {
            get => _settings ?? (_settings = new SettingsModel());
        }

        public UserDataModel UserData
        {
            get => _userData ?? (_userData = new UserDataModel());
        }

        /// <summary>
        /// Moves entries from the string-keyed UserData.Subscriptions into the enum-keyed
        /// Purchases. This runs only when Purchases has fewer entries than Subscriptions. Keys that
        /// do not parse as PaymentKeys, or that are already present, are skipped. Subscriptions is
        /// then cleared in memory, and the change reaches disk on the next SaveUserData.
        /// </summary>
        public Dictionary<GameEnums.PaymentKeys, UserDataModel.SubscriptionModel> Subscriptions
        {
            get
            {
                if (UserData.Purchases == null)
                {
                    UserData.Purchases = new Dictionary<GameEnums.PaymentKeys, UserDataModel.SubscriptionModel>();
                }

                if (UserData.Subscriptions != null && UserData.Purchases.Count < UserData.Subscriptions.Count)
                {
                    foreach (var subscription in UserData.Subscriptions)
                    {
                        if (Enum.TryParse(subscription.Key, out GameEnums.PaymentKeys key) &&
                            !UserData.Purchases.ContainsKey(key))
                        {
                            UserData.Purchases.Add(key, subscription.Value);
                        }
                    }

                    UserData.Subscriptions = null;
                }

                return UserData.Purchases;
            }
        }

        /// <summary>
        /// This property and the four after it create the UserData collection on first access, so
        /// callers never get null. The new empty collection is only saved with the next
        /// SaveUserData.
        /// </summary>
        public Dictionary<string, DateTime> CompletedImages =>
            UserData.CompletedImages ?? (UserData.CompletedImages = new Dictionary<string, DateTime>());

        public Dictionary<string, DateTime> UnlockedMusics =>
            UserData.UnlockedMusics ?? (UserData.UnlockedMusics = new Dictionary<string, DateTime>());

        public UserDataModel.RewardedLimitModel RewardedLimit =>
            UserData.RewardedLimit ?? (UserData.RewardedLimit = new UserDataModel.RewardedLimitModel());

        public Dictionary<string, Tuple<string, DateTime>> UnlockedImages =>
            UserData.UnlockedImages ??
            (UserData.UnlockedImages = new Dictionary<string, Tuple<string, DateTime>>());

        public Dictionary<string, DateTime> DeletedImages =>
            UserData.DeletedImages ?? (UserData.DeletedImages = new Dictionary<string, DateTime>());

        /// <summary>
        /// The backing model of the per-image progress index; CheckProgressImagesSaves can replace
        /// its ProgressImagesGlobal during loading.
        /// </summary>
        private ProgressImagesModel ProgressImages => _progressImages ?? (_progressImages = new ProgressImagesModel());

        public ProgressImagesGlobalModel ProgressImagesGlobal =>
            ProgressImages.ProgressImagesGlobal ??
            (ProgressImages.ProgressImagesGlobal = new ProgressImagesGlobalModel());


        /// <summary>
        /// False for null or empty keys and before any image list exists, so it is safe to call
        /// during startup.
        /// </summary>
        public bool IsImageContains(string key)
        {
            return !string.IsNullOrEmpty(key) && Images.Images != null && Images.Images.ContainsKey(key);
        }

        /// <summary>
        /// An image counts as worked on once it has an entry in the global progress index,
        /// completed or not.
        /// </summary>
        public bool IsImageWorkedOn(string key)
        {
            return ProgressImagesGlobal.Images != null && ProgressImagesGlobal.Images.ContainsKey(key);
        }

        public bool IsImageInprogress(string key)
        {
            // The indexer is reached only after IsImageWorkedOn confirms the key, so it cannot
            // throw for a missing key.
            return IsImageWorkedOn(key) && !ProgressImagesGlobal.Images[key].Completed;
        }

        public bool IsImageCompleted(string key)
        {
            return IsImageWorkedOn(key) && ProgressImagesGlobal.Images[key].Completed;
        }

        public bool IsPremium(ImageModel image)
        {
            return image is {Premium: true};
        }

        public static string LastUnlockImage { get; set; }

        public bool IsImageBonus(string imageId)
        {
            // Hidden images are bonus images, which stay locked until they are unlocked manually
            // or started.
            return IsImageContains(imageId) && Images.GetImage(imageId).Hidden;
        }

        public bool IsManualUnlocked(string imageId)
        {
            return IsImageContains(imageId) && UnlockedImages.ContainsKey(imageId);
        }

        /// <summary>
        /// Adds an entry only while IsUnlockedImage is false, records the source and UTC time, and
        /// saves user data asynchronously. Pass sync=true when applying unlocks from elsewhere, so
        /// that LastUnlockImage and the analytics event are skipped. Returns whether an unlock was
        /// recorded.
        /// </summary>
        public bool UnlockImage(string imageId, string source, bool sync = false)
        {
            if (!IsUnlockedImage(imageId))
            {
                UnlockedImages.Add(imageId, new Tuple<string, DateTime>(source, DateTime.UtcNow));
                DebugManager.LogFormat("UnlockedImages: {0}", imageId);
                SaveUserData(true);
                if (!sync)
                {
                    LastUnlockImage = imageId;
                    AnalyticsManager.LogImageBonusGet(imageId, source);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// An existing image is unlocked when it is not a bonus image, has progress, or was
        /// unlocked manually. For example, a hidden image with no progress and no UnlockedImages
        /// entry is locked.
        /// </summary>
        public bool IsUnlockedImage(string imageId)
        {
            return IsImageContains(imageId) &&
                   (IsImageWorkedOn(imageId) || !IsImageBonus(imageId) || IsManualUnlocked(imageId));
        }

        #endregion

        #region Inspector

        [Inject] private readonly GameConfig _gameConfig;
        [Inject] private readonly FileManager _fileManager;
        [Inject] private readonly GlobalCoroutineManager _coroutineManager;
        [Inject] private readonly MonoBehaviourManager _monoBehaviourManager;


        #endregion

        #region Private Fields

        /// <summary>
        /// True only on the first launch, before the game_config_initialized preference is set;
        /// LateDispose resets it. While it is set, new image lists do not inherit premium flags
        /// from the previous list.
        /// </summary>
        private bool IsNewUser;

        private UserDataModel _userData;
        private MagicItemsModel _magicItems;
        private ProgressImagesModel _progressImages;
        private ImagesModel _images;
        private Dictionary<string, ImageModel> _dailyImages;
        private DateTime _dailyImagesListDate;
        private CategoriesModel _categories;
        private LocalizationModel _localization;
        private LocalizationModel _defaultLocalization;
        private PaidItemsModel _paidItems;
        private MusicsModel _musics;
        private VersionsModel _versions;
        private OurGamesModel _ourGames;
        private ServersModel _servers;
        private EventsModel _events;
        private LocalPushesModel _localPushes;
        private NewsModel _news;
        private TopBannersModel _topBanners;
        private VersionsModel.ConfigModel _configs;
        private RemoteConfigModel _remoteConfig;
        private SettingsModel _settings;

        /// <summary>
        /// Unlike the public model setters, this one does no CheckValid. It assigns any value, but
        /// saves only when the inner dictionary is present.
        /// </summary>
        private MagicItemsModel MagicItems
        {
            get => _magicItems ?? (_magicItems = new MagicItemsModel());
            set
            {
                _magicItems = value;
                if (value != null && value.MagicItems != null)
                {
                    SaveObject("MagicItems.save", value, true);
                }
            }
        }

        /// <summary>
        /// Booster counts per symbol, created empty on first access; changes persist only through
        /// SaveMagicItems.
        /// </summary>
        public Dictionary<GameEnums.SymbolItems, uint> Boosters =>
            MagicItems.MagicItems ?? (MagicItems.MagicItems = new Dictionary<GameEnums.SymbolItems, uint>());

        public MagicItemsModel.MagicItemsUnlimModel MagicItemsUnlim =>
            MagicItems.MagicItemsUnlim ?? (MagicItems.MagicItemsUnlim = new MagicItemsModel.MagicItemsUnlimModel());

        #endregion

        #region Main Methods

        /// <summary>
        /// Entry point called by Zenject. Registers the instance, detects a first launch, and hooks
        /// LateDispose to scene unloads so data is flushed then. The non-manual Initialize(false)
        /// does nothing until the config has been loaded.
        /// </summary>
        public void Initialize()
        {
            Instance = this;

            if (!UserPrefsManager.GetBoolean(GameEnums.UserPrefsKeys.game_config_initialized))
            {
                IsNewUser = true;
                UserPrefsManager.SetBoolean(GameEnums.UserPrefsKeys.game_config_initialized, true, true);
            }

            _monoBehaviourManager.OnSceneUnloadedSignal += LateDispose;
            Initialize(false);
        }

        /// <summary>
        /// Passing manual=true loads every save file, then sets IsInitialized, applies the
        /// GreenMode frame setting and runs the callback. Passing false only reapplies the frame
        /// mode and runs the callback when loading has already finished; otherwise the callback is
        /// dropped.
        /// </summary>
        public void Initialize(bool manual, Action callback = null)
        {
            if (manual)
            {
                LoadGameConfig(() =>
                {
                    IsInitialized = true;
                    _gameConfig.SetFrameMode(Settings.GreenMode);
                    if (callback != null) callback();
                });
            }
            else
            {
                if (IsInitialized)
                {
                    _gameConfig.SetFrameMode(Settings.GreenMode);
                    if (callback != null) callback();
                }
            }
        }


        /// <summary>
        /// Also records the current persistentDataPath in preferences. GetLocalPath later reads
        /// that value to find saves left in an earlier folder, and loading compares against it to
        /// report lost user data.
        /// </summary>
        public void SaveUserData(bool async = false)
        {
            if (UserData.CheckValid())
            {
                SaveObject("UserData.save", UserData, async);
                UserPrefsManager.SetString(GameEnums.UserPrefsKeys.persistent_data_path, Application.persistentDataPath,
                    true);
            }
        }

        public void SaveProgressImages(bool async = false)
        {
            // This is gated on UserData validity rather than on the progress model itself, so
            // progress is not written while user data is invalid.
            if (UserData.CheckValid())
            {
                SaveObject("ProgressImages.save", ProgressImages, async);
            }
        }

        public void SaveMagicItems(bool async = false)
        {
            if (MagicItems.MagicItems != null)
            {
                SaveObject("MagicItems.save", MagicItems, async);
            }
        }

        public void SavePaidItems(bool async = false)
        {
            if (PaidItems.CheckValid())
            {
                SaveObject("PaidItems.save", PaidItems, async);
            }
        }

        public void SaveSettings(bool async = false)
        {
            if (Settings.CheckValid())
            {
                SaveObject("Settings.save", Settings, async);
            }
        }


        /// <summary>
        /// Writes whatever Configs returns, including a Versions.Config or a default model, so
        /// Configs.save can be created even if it never existed.
        /// </summary>
        public void SaveConfigs(bool async = false)
        {
            SaveObject("Configs.save", Configs, async);
        }

        public void SaveRemoteConfigs(bool async = false)
        {
            if (RemoteConfig.Configs != null)
            {
                SaveObject("RemoteConfig.save", RemoteConfig, async);
            }
        }

        private void SaveObject(string fileName, object obj, bool async = false)
        {
            SaveObject(GameEnums.GameConfigs.data, fileName, obj, async);
        }

        /// <summary>
        /// Silently skips null objects and unresolvable paths. In async mode the write runs on a
        /// thread-pool task, and the caller gets no completion or error signal.
        /// </summary>
        private void SaveObject(GameEnums.GameConfigs path, string fileName, object obj, bool async = false)
        {
            if (obj == null) return;
            string localPath = GetLocalPath(path, fileName);
            if (string.IsNullOrEmpty(localPath)) return;
            if (async)
            {
                SaveObjectAsync(localPath, obj);
            }
            else
            {
                SaveObjectSync(localPath, obj);
            }
        }

        private static void SaveObjectSync(string path, object obj)
        {
            if (!string.IsNullOrEmpty(path))
            {
                WriteFile(path, obj);
            }
        }

        private static void SaveObjectAsync(string path, object obj)
        {
            if (!string.IsNullOrEmpty(path))
            {
                // The task is not awaited; failures are only logged inside WriteFile.
                Task.Factory.StartNew(() => { WriteFile(path, obj); });
            }
        }

        /// <summary>
        /// Write protocol: wait until no other writer holds this path, then serialize to
        /// "path.new". If that file has more than 1 byte, it is promoted. With an existing primary,
        /// File.Replace turns the old primary into "path.old"; without one, it is a plain move. If
        /// anything fails, "path.new" is removed and the primary is left untouched.
        /// </summary>
        private static void WriteFile(string path, object obj)
        {
            lock (_objectForSavingList)
            {
                // Wait releases the lock while blocked and reacquires it before the loop
                // re-checks, so after PulseAll only one waiter claims the path.
                while (_savingItems.Contains(path))
                {
                    System.Threading.Monitor.Wait(_objectForSavingList);
                }

                _savingItems.Add(path);
            }

            try
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf =
                    new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                using (Stream s = new FileStream(path + ".new", FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    bf.Serialize(s, obj);
                    s.Close();
                }

                // A file of 0 or 1 bytes is treated as a failed write and is not promoted; the
                // loaders apply the same threshold when reading.
                if (File.Exists(path + ".new") && new FileInfo(path + ".new").Length > 1L)
                {
                    if (File.Exists(path))
                    {
                        try
                        {
                            // The previous backup is deleted before Replace creates the new one; a
                            // failure here is only logged and the replace is still attempted.
                            if (File.Exists(path + ".old"))
                            {
                                File.Delete(path + ".old");
                            }
                        }
                        catch (Exception e1)
                        {
                            DebugManager.LogException(e1);
                        }

                        File.Replace(path + ".new", path, path + ".old");
                        try
                        {
                            // After the swap, the GameConstants.AntiduplicateSignature bytes are
                            // appended to the end of the backup copy. Errors here are logged and
                            // do not undo the save.
                            using (Stream s = new FileStream(path + ".old", FileMode.Append, FileAccess.Write,
                                FileShare.None))
                            {
                                s.Write(GameConstants.AntiduplicateSignature, 0,
                                    GameConstants.AntiduplicateSignature.Length);
                                s.Close();
                            }
                        }
                        catch (Exception e2)
                        {
                            DebugManager.LogException(e2);
                        }
                    }
                    else
                    {
                        File.Move(path + ".new", path);
                    }
                }
            }
            catch (Exception e)
            {
                DebugManager.LogException(e);
                try
                {
                    if (File.Exists(path + ".new"))
                    {
                        File.Delete(path + ".new");
                    }
                }
                catch (Exception e2)
                {
                    DebugManager.LogException(e2);
                }
            }
            finally
            {
                // Runs on success and on failure, so the path is always released and every waiting
                // writer wakes to re-check the set.
                lock (_objectForSavingList)
                {
                    _savingItems.Remove(path);
                    System.Threading.Monitor.PulseAll(_objectForSavingList);
                }
            }
        }

        public void SaveText(GameEnums.GameConfigs path, string fileName, string text, bool async = false)
        {
            string localPath = GetLocalPath(path, fileName);
            if (string.IsNullOrEmpty(localPath)) return;
            if (async)
            {
                SaveTextAsync(localPath, text);
            }
            else
            {
                SaveTextSync(localPath, text);
            }
        }

        private static void SaveTextSync(string path, string text)
        {
            if (!string.IsNullOrEmpty(path))
            {
                WriteText(path, text);
            }
        }

        private static void SaveTextAsync(string path, string text)
        {
            if (!string.IsNullOrEmpty(path))
            {
                Task.Factory.StartNew(() => { WriteText(path, text); });
            }
        }

        /// <summary>
        /// Follows the same per-path locking and ".new" then promote steps as WriteFile, but writes
        /// UTF-8 text, leaves any existing ".old" in place before Replace, and appends no
        /// signature.
        /// </summary>
        private static void WriteText(string path, string text)
        {
            lock (_objectForSavingList)
            {
                while (_savingItems.Contains(path))
                {
                    System.Threading.Monitor.Wait(_objectForSavingList);
                }

                _savingItems.Add(path);
            }

            try
            {
                File.WriteAllText(path + ".new", text, System.Text.Encoding.UTF8);

                if (File.Exists(path + ".new") && new FileInfo(path + ".new").Length > 1L)
                {
                    if (File.Exists(path) && File.Exists(path + ".new"))
                    {
                        File.Replace(path + ".new", path, path + ".old");
                    }
                    else if (File.Exists(path + ".new"))
                    {
                        File.Move(path + ".new", path);
                    }
                }
            }
            catch (Exception e)
            {
                DebugManager.LogException(e);
                try
                {
                    if (File.Exists(path + ".new"))
                    {
                        File.Delete(path + ".new");
                    }
                }
                catch (Exception e1)
                {
                    DebugManager.LogException(e1);
                }
            }
            finally
            {
                lock (_objectForSavingList)
                {
                    _savingItems.Remove(path);
                    System.Threading.Monitor.PulseAll(_objectForSavingList);
                }
            }
        }


        public void LoadGameConfig(Action callback = null)
        {
            _coroutineManager.StartCoroutine(LoadGameConfigCoroutine(callback));
        }

        /// <summary>
        /// Starts all loaders at once rather than one after another. The counter is raised before
        /// each start and lowered in each callback, so WaitUntil resumes only after every file has
        /// reported, whether it produced a model or null. Version checks, asset cleanup and the
        /// callback then run, in that order.
        /// </summary>
        private IEnumerator LoadGameConfigCoroutine(Action callback = null)
        {
            int coroutinesCount = 0;

            coroutinesCount++;
            _coroutineManager.StartCoroutine(LoadAsync<LocalizationModel>("Localization.save", result =>
            {
                _localization = result;
                coroutinesCount--;
            }));

            coroutinesCount++;
            // Same file, but ignoreSaved skips the disk copies, so this reads only the bundled
            // JSON as the default localization.
            _coroutineManager.StartCoroutine(LoadAsync<LocalizationModel>("Localization.save", result =>
            {
                _defaultLocalization = result;
                coroutinesCount--;
            }, true));

            coroutinesCount++;
            _coroutineManager.StartCoroutine(LoadAsync<UserDataModel>("UserData.save", result =>
            {
                _userData = result;
                // A missing user save while an earlier persistent path is recorded means data
                // existed before and was not found, so it is reported to analytics.
                if (result == null && !string.IsNullOrEmpty(
                        UserPrefsManager.GetString(GameEnums.UserPrefsKeys.persistent_data_path, "")))
                {
                    AnalyticsManager.LogLostStreamingAssets(Application.persistentDataPath,
                        UserPrefsManager.GetString(GameEnums.UserPrefsKeys.persistent_data_path, ""),
                        "UserData.save");
                }

                coroutinesCount--;
            }));

            coroutinesCount++;
            _coroutineManager.StartCoroutine(LoadAsync<VersionsModel>("Versions.save", result =>
            {
                _versions = result;
                coroutinesCount--;
            }));

            coroutinesCount++;
            _coroutineManager.StartCoroutine(LoadAsync<ProgressImagesModel>("ProgressImages.save", result =>
            {
                _progressImages = result;
                // Rebuilds the progress index from per-image files when it is missing or has fewer
                // entries than there are files.
                CheckProgressImagesSaves();
                coroutinesCount--;
            }));

            coroutinesCount++;
            _coroutineManager.StartCoroutine(LoadAsync<MagicItemsModel>("MagicItems.save", result =>
            {
                _magicItems = result;
                coroutinesCount--;
            }));

            coroutinesCount++;
            _coroutineManager.StartCoroutine(LoadAsync<ImagesModel>(ImagesModel.FileName, result =>
            {
                // Loaded images are re-sorted newest first, matching the order the Images setter
                // keeps.
                if (result != null)
                {
                    result.Images = result.Images
                        .OrderByDescending(i => i.Value.UpdateDate)
                        .ToDictionary(i => i.Key, i => i.Value);
                }

                _images = result;
                _dailyImages = null;
                coroutinesCount--;
            }));

            coroutinesCount++;
            _coroutineManager.StartCoroutine(LoadAsync<CategoriesModel>("Categories.save", result =>
            {
                _categories = result;
                coroutinesCount--;
            }));

            coroutinesCount++;
            _coroutineManager.StartCoroutine(LoadAsync<PaidItemsModel>("PaidItems.save", result =>
            {
                _paidItems = result;
                coroutinesCount--;
            }));

            coroutinesCount++;
            _coroutineManager.StartCoroutine(LoadAsync<MusicsModel>("Musics.save", result =>
            {
                _musics = result;
                coroutinesCount--;
            }));

            coroutinesCount++;
            _coroutineManager.StartCoroutine(LoadAsync<SettingsModel>("Settings.save", result =>
            {
                _settings = result;
                coroutinesCount--;
            }));

            coroutinesCount++;
            _coroutineManager.StartCoroutine(LoadAsync<ServersModel>("Servers.save", result =>
            {
                _servers = result;
                coroutinesCount--;
            }));

            coroutinesCount++;
            _coroutineManager.StartCoroutine(LoadAsync<OurGamesModel>("OurGames.save", result =>
            {
                _ourGames = result;
                coroutinesCount--;
            }));

            coroutinesCount++;
            _coroutineManager.StartCoroutine(LoadAsync<EventsModel>("Events.save", result =>
            {
                _events = result;
                coroutinesCount--;
            }));

            coroutinesCount++;
            _coroutineManager.StartCoroutine(LoadAsync<LocalPushesModel>("LocalPushes.save", result =>
            {
                _localPushes = result;
                coroutinesCount--;
            }));

            coroutinesCount++;
            _coroutineManager.StartCoroutine(LoadAsync<NewsModel>("News.save", result =>
            {
                _news = result;
                coroutinesCount--;
            }));

            coroutinesCount++;
            _coroutineManager.StartCoroutine(LoadAsync<RemoteConfigModel>("RemoteConfig.save", result =>
            {
                _remoteConfig = result;
                coroutinesCount--;
            }));

            coroutinesCount++;
            _coroutineManager.StartCoroutine(LoadAsync<VersionsModel.ConfigModel>("Configs.save", result =>
            {
                _configs = result;
                coroutinesCount--;
            }));


            coroutinesCount++;
            _coroutineManager.StartCoroutine(LoadAsync<TopBannersModel>("TopBanners.save", result =>
            {
                _topBanners = result;
                coroutinesCount--;
            }));

            yield return new WaitUntil(() => coroutinesCount <= 0);

            CheckVersions();
            DeleteCompletedAssets();

            AdvancedMethods.SafeInvoke(callback);
        }

        /// <summary>
        /// Each listed model is given the loaded Versions; this runs only after every loader has
        /// finished, so Versions is final here.
        /// </summary>
        private void CheckVersions()
        {
            Localization.CheckVersion(Versions);
            Musics.CheckVersion(Versions);
            OurGames.CheckVersion(Versions);
            PaidItems.CheckVersion(Versions);
            Servers.CheckVersion(Versions);
            Events.CheckVersion(Versions);
        }

        /// <summary>
        /// Deserializes on a worker task while the coroutine polls for completion, so the main
        /// thread is not blocked. The callback always runs exactly once. It gets null when the file
        /// is absent, has 1 byte or fewer, fails to deserialize, or is a DataModel whose CheckValid
        /// fails.
        /// </summary>
        private static IEnumerator LoadFileAsync<T>(string localPath, Action<T> callback)
            where T : class
        {
            T ret = default;
            if (StorageManager.IsFileExists(localPath))
            {
                var loaderTask = Task.Factory.StartNew(() =>
                {
                    try
                    {
                        if (new FileInfo(localPath).Length > 1L)
                        {
                            using (Stream s = new FileStream(localPath, FileMode.Open, FileAccess.Read,
                                FileShare.ReadWrite))
                            {
                                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf =
                                    new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                                ret = (T) bf.Deserialize(s);
                                s.Close();
                                if (ret != null && typeof(T).IsSubclassOf(typeof(DataModel)) &&
                                    !(ret as DataModel).CheckValid())
                                {
                                    ret = default;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Exceptions are caught inside the task, so a corrupt file ends in a null
                        // result rather than a faulted task.
                        DebugManager.LogExceptionFormat(e, "{0}\r\n{1}", localPath, e.Message);
                    }
                });
                yield return new WaitUntil(() => loaderTask.IsCompleted || loaderTask.IsFaulted);
            }

            callback(ret);
        }

        private IEnumerator LoadAsync<T>(string fileName, Action<T> callback, bool ignoreSaved = false)
            where T : class
        {
            yield return
                LoadAsync<T>(GameEnums.GameConfigs.data, fileName, callback, ignoreSaved);
        }

        /// <summary>
        /// Tries up to four disk copies, then the bundled copy. The order is the current persistent
        /// file and its ".old", then the same two in the folder recorded in preferences, then
        /// "&lt;streamingAssets&gt;/&lt;folder&gt;/&lt;fileName&gt;.json". The first non-null
        /// result wins. ignoreSaved skips straight to the bundled JSON. The callback runs once,
        /// possibly with null.
        /// </summary>
        private IEnumerator LoadAsync<T>(GameEnums.GameConfigs path, string fileName, Action<T> callback,
            bool ignoreSaved = false)
            where T : class
        {
            T ret = default;
            string localPath = GetLocalPath(path, fileName);
            if (!ignoreSaved)
            {
                int index = 0;
                while (index < 2)
                {
                    if (index == 1)
                    {
                        // On the second pass the path is rebuilt from the stored persistent path,
                        // which also discards the ".old" suffix added in the first pass; an empty
                        // stored path skips the pass.
                        localPath = GetLocalPath(path, fileName, false, true);
                    }

                    if (!string.IsNullOrEmpty(localPath))
                    {
                        yield return LoadFileAsync<T>(localPath, result => { ret = result; });

                        if (ret != null)
                        {
                            callback(ret);
                            yield break;
                        }

                        localPath += ".old";
                        yield return LoadFileAsync<T>(localPath, result => { ret = result; });
                        if (ret != null)
                        {
                            // The exception is thrown and caught at once only so the fallback to a
                            // backup gets logged with a stack trace; the backup is still returned.
                            try
                            {
                                throw new Exception("Lost primary save file: " + fileName);
                            }
                            catch (Exception e1)
                            {
                                DebugManager.LogException(e1);
                            }

                            callback(ret);
                            yield break;
                        }
                    }

                    ++index;
                }
            }

            localPath = GetLocalPath(path, fileName, true);
            localPath += ".json";

            // UnityWebRequest is used because streaming assets may not be readable with plain file
            // IO on every platform.
            using (UnityWebRequest www = UnityWebRequest.Get(localPath))
            {
                yield return www.SendWebRequest();
                try
                {
                    if (string.IsNullOrEmpty(www.error))
                    {
                        string jsonString = www.downloadHandler.text;
                        // The error handler marks every JSON error as handled, so malformed
                        // members are skipped instead of aborting; only whole-request failures
                        // leave ret null.
                        JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
                        {
                            Error = delegate(object se, Newtonsoft.Json.Serialization.ErrorEventArgs ev) { ev.ErrorContext.Handled = true; },
                        };
                        ret = JsonConvert.DeserializeObject<T>(jsonString, jsonSerializerSettings);
                    }
                }
                catch (Exception e)
                {
                    DebugManager.LogException(e);
                }
            }

            callback(ret);
        }

        /// <summary>
        /// Accepts an image id with or without the ".save" suffix and loads it from the progress
        /// folder with the same fallback chain as other saves.
        /// </summary>
        public void LoadProgressImage(string fileName, Action<ProgressImagesLocalModel.SavedImageModel> callback)
        {
            if (!fileName.EndsWith(".save"))
            {
                fileName += ".save";
            }

            _coroutineManager.StartCoroutine(LoadAsync(GameEnums.GameConfigs.progress, fileName, callback));
        }

        public void SaveProgressImage(string fileName, ProgressImagesLocalModel.SavedImageModel image)
        {
            if (!fileName.EndsWith(".save"))
            {
                fileName += ".save";
            }

            // Written synchronously, unlike most model saves, so the file exists when this call
            // returns.
            SaveObject(GameEnums.GameConfigs.progress, fileName, image);
        }

        /// <summary>
        /// Resolves the folder for a GameConfigs entry through GameConfig, then builds the full
        /// path with the static overload below.
        /// </summary>
        private string GetLocalPath(GameEnums.GameConfigs path, string fileName, bool streamingPath = false,
            bool checkOldFolder = false)
        {
            var folderPath = _gameConfig.GetGameConfigValue(path);
            return GetLocalPath(folderPath, fileName, streamingPath, checkOldFolder);
        }

        /// <summary>
        /// Chooses the base folder: streamingAssetsPath when streamingPath is set, the current
        /// persistentDataPath by default, or, for checkOldFolder alone, the persistent path saved
        /// in preferences. Only the current persistent folder is created on demand. An empty base
        /// yields string.Empty, which callers treat as "skip".
        /// </summary>
        private static string GetLocalPath(
            string path,
            string fileName,
            bool streamingPath = false,
            bool checkOldFolder = false)
        {
            string filePath = UserPrefsManager.GetString(GameEnums.UserPrefsKeys.persistent_data_path, "");
            if ((streamingPath || !checkOldFolder))
            {
                filePath = streamingPath ? Application.streamingAssetsPath : Application.persistentDataPath;
            }

            if (!string.IsNullOrEmpty(filePath))
            {
                filePath = Path.Combine(filePath, path);
                if (!streamingPath && !checkOldFolder)
                {
                    FileManager.CreateDirectory(filePath);
                }

                return Path.Combine(filePath, fileName);
            }

            return string.Empty;
        }

        /// <summary>
        /// When the global index has fewer entries than the "*.save" files on disk, it is replaced
        /// by an empty index and refilled from the files. For example, with 5 files and 3 indexed
        /// images, all 5 files are reloaded. Each file loads in its own coroutine, so the index
        /// fills in after this method returns.
        /// </summary>
        public void CheckProgressImagesSaves()
        {
            try
            {
                if (Directory.Exists(GetLocalPath(GameEnums.GameConfigs.progress, string.Empty)))
                {
                    var files = new DirectoryInfo(GetLocalPath(GameEnums.GameConfigs.progress, string.Empty))
                        .GetFiles("*.save");
                    if (files.Length > 0)
                    {
                        if (ProgressImages.ProgressImagesGlobal == null ||
                            ProgressImages.ProgressImagesGlobal.Images == null ||
                            ProgressImages.ProgressImagesGlobal.Images.Count < files.Length)
                        {
                            ProgressImages.ProgressImagesGlobal = new ProgressImagesGlobalModel
                            {
                                Images = new Dictionary<string, ProgressImagesGlobalModel.SavedImageModel>(files.Length),
                            };
                            foreach (var file in files)
                            {
                                // A file named "abc.save" yields id "abc", and LoadProgressImage
                                // adds ".save" back.
                                var imageId = Path.GetFileNameWithoutExtension(file.FullName);
                                LoadProgressImage(imageId, image =>
                                {
                                    if (image != null)
                                    {
                                        var globalImage = new ProgressImagesGlobalModel.SavedImageModel(image);
                                        if (!ProgressImages.ProgressImagesGlobal.Images.ContainsKey(imageId))
                                        {
                                            ProgressImages.ProgressImagesGlobal.Images.Add(imageId, globalImage);
                                        }
                                    }
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DebugManager.LogException(e);
            }
        }


        /// <summary>
        /// An image that is hidden in the incoming list but was visible before and already has
        /// progress stays visible, so a started picture does not turn back into a locked bonus.
        /// </summary>
        private void FixConflictBonusImages(ImagesModel images)
        {
            if (Images != null && Images.Images != null && Images.Images.Count > 0)
            {
                foreach (var image in images.Images
                             .Where(i =>
                                 i.Value.Hidden && Images.Images.ContainsKey(i.Key) &&
                                 !Images.GetImage(i.Key).Hidden &&
                                 IsImageWorkedOn(i.Key)))
                {
                    image.Value.Hidden = false;
                }
            }
        }

        /// <summary>
        /// Daily and hidden images are left as received. For returning users, images already known
        /// keep their previous Premium flag. New images, or all images for a new user, lose Premium
        /// when the config disables premium images.
        /// </summary>
        private void OnProcessPremiumImages(ImagesModel images)
        {
            var isNewUser = IsNewUser;
            foreach (var imageKey in images.Images.Keys)
            {
                if (images.Images[imageKey].Daily || images.Images[imageKey].Hidden) continue;
                if (!isNewUser)
                {
                    var oldModel = _images.GetImage(imageKey);
                    if (oldModel != null)
                    {
                        images.Images[imageKey].Premium = oldModel.Premium;
                        continue;
                    }
                }

                if (!Configs.GetEnablePremiumImages)
                {
                    images.Images[imageKey].Premium = false;
                }
            }
        }

        /// <summary>
        /// Emptying the cache makes the next GetModifiedPaidItem call choose and validate a variant
        /// again.
        /// </summary>
        public static void UpdateModifiedPaidItems()
        {
            _modifiedPaidItems.Clear();
        }

        public GameEnums.PaymentKeys GetModifiedPaidItemKey(GameEnums.PaymentKeys inKey)
        {
            var outKey = inKey;
            if (_modifiedPaidItems.ContainsKey(outKey))
            {
                var modifiedKey = _modifiedPaidItems[outKey];
                var item = PaidItems.GetItem(modifiedKey);
                if (item != null)
                {
                    outKey = modifiedKey;
                }
            }

            return outKey;
        }

        /// <summary>
        /// Returns the item and sets outKey to inKey when the item exists in PaidItems and, once
        /// IAP is initialized, the store also reports product metadata. Before IAP initializes, a
        /// missing metadata entry is accepted. In every other case it returns null and leaves
        /// outKey unchanged.
        /// </summary>
        private PaidItemModel CheckModifiedPaidItem(GameEnums.PaymentKeys inKey, ref GameEnums.PaymentKeys outKey)
        {
            var item = PaidItems.GetItem(inKey);
            ProductMetadata productMetadata = IAPManager.Instance.GetProductInfo(inKey);
            if (item == null || productMetadata == null && IAPManager.Instance.Initialized)
            {
                item = null;
            }
            else
            {
                outKey = inKey;
            }

            return item;
        }

        /// <summary>
        /// Resolves the variant shown for a payment key. A cached choice is reused while it remains
        /// valid. Otherwise a candidate comes from the rotation queue, when the
        /// use_queue_paid_items remote flag is on, or from GameConfig. If no candidate passes, the
        /// requested key itself is used. A successful result is cached for later calls.
        /// </summary>
        public PaidItemModel GetModifiedPaidItem(GameEnums.PaymentKeys inKey)
        {
            PaidItemModel item = null;
            var outKey = inKey;
            if (_modifiedPaidItems.ContainsKey(outKey))
            {
                var modifiedKey = _modifiedPaidItems[outKey];
                item = CheckModifiedPaidItem(modifiedKey, ref outKey);
            }

            if (item == null)
            {
                if (_gameConfig.GetRemoteConfigBooleanValue(GameEnums.RemoteConfigs.use_queue_paid_items))
                {
                    // The queues start with their own base key. For example, for
                    // premium_subscription_3d the first uncached lookup tries
                    // premium_subscription_3d, the next tries premium_subscription_week, and so
                    // on, wrapping back to the start after premium_subscription_month_trial_8.
                    if (_modifyPaidItems == null)
                    {
                        _modifyPaidItems = new Dictionary<GameEnums.PaymentKeys, Queue<GameEnums.PaymentKeys>>();
                        _modifyPaidItems.Add(GameEnums.PaymentKeys.premium_subscription_7_notrial, new Queue<GameEnums.PaymentKeys>());
                        _modifyPaidItems[GameEnums.PaymentKeys.premium_subscription_7_notrial].Enqueue(GameEnums.PaymentKeys.premium_subscription_7_notrial);
                        _modifyPaidItems[GameEnums.PaymentKeys.premium_subscription_7_notrial].Enqueue(GameEnums.PaymentKeys.premium_subscription_week_notrial);
                        _modifyPaidItems[GameEnums.PaymentKeys.premium_subscription_7_notrial].Enqueue(GameEnums.PaymentKeys.premium_subscription_month_1);
                        _modifyPaidItems[GameEnums.PaymentKeys.premium_subscription_7_notrial].Enqueue(GameEnums.PaymentKeys.premium_subscription_month_2);
                        _modifyPaidItems[GameEnums.PaymentKeys.premium_subscription_7_notrial].Enqueue(GameEnums.PaymentKeys.premium_subscription_month_4);
                        _modifyPaidItems.Add(GameEnums.PaymentKeys.premium_subscription_3d, new Queue<GameEnums.PaymentKeys>());
                        _modifyPaidItems[GameEnums.PaymentKeys.premium_subscription_3d].Enqueue(GameEnums.PaymentKeys.premium_subscription_3d);
                        _modifyPaidItems[GameEnums.PaymentKeys.premium_subscription_3d].Enqueue(GameEnums.PaymentKeys.premium_subscription_week);
                        _modifyPaidItems[GameEnums.PaymentKeys.premium_subscription_3d].Enqueue(GameEnums.PaymentKeys.premium_subscription_month_trial_2);
                        _modifyPaidItems[GameEnums.PaymentKeys.premium_subscription_3d].Enqueue(GameEnums.PaymentKeys.premium_subscription_month_trial_4);
                        _modifyPaidItems[GameEnums.PaymentKeys.premium_subscription_3d].Enqueue(GameEnums.PaymentKeys.premium_subscription_month_trial_8);
                    }

                    // Only the two base keys have queues; other keys skip straight to the fallback
                    // on the requested key.
                    if (_modifyPaidItems.ContainsKey(outKey))
                    {
                        if (_modifyPaidItems[outKey].Count > 0)
                        {
                            var modifiedKey = _modifyPaidItems[outKey].Dequeue();
                            _modifyPaidItems[outKey].Enqueue(modifiedKey);
                            item = CheckModifiedPaidItem(modifiedKey, ref outKey);
                        }
                    }
                }
                else
                {
                    var modifiedKey = _gameConfig.ModifyPaidItem(outKey);
                    item = CheckModifiedPaidItem(modifiedKey, ref outKey);
                }

                if (item == null)
                {
                    item = CheckModifiedPaidItem(inKey, ref outKey);
                }

                if (item != null)
                {
                    _modifiedPaidItems[inKey] = outKey;
                    DebugManager.LogFormat("ModifiedPaidItem: {0} -> {1}", inKey, outKey);
                }
            }


            return item;
        }

        /// <summary>
        /// Removes an image's downloaded asset, screenshots, progress files and index entry. It
        /// then stamps GreatModifyTimeStamp with the ticks of time, records or overwrites the
        /// deletion time, and saves user and progress data asynchronously. Returns false, changing
        /// nothing, for unknown images.
        /// </summary>
        public bool DeleteProgressImage(string imageId, DateTime time)
        {
            if (IsImageContains(imageId))
            {
                var image = _images.GetImage(imageId);
                if (image != null)
                {
                    _fileManager.DeleteAsset(image);
                    _fileManager.DeleteScreenshots(image);
                    DeleteProgressImage(imageId);
                    UserData.GreatModifyTimeStamp = time.Ticks;
                    if (ProgressImagesGlobal.Images.ContainsKey(imageId))
                    {
                        ProgressImagesGlobal.Images.Remove(imageId);
                    }

                    if (DeletedImages.ContainsKey(imageId))
                    {
                        DeletedImages[imageId] = time;
                    }
                    else
                    {
                        DeletedImages.Add(imageId, time);
                    }

                    SaveUserData(true);
                    SaveProgressImages(true);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Deletes the per-image progress save and its ".old" backup; a failure is logged and the
        /// remaining work in the public overload continues.
        /// </summary>
        private void DeleteProgressImage(string imageId)
        {
            if (!imageId.EndsWith(".save"))
            {
                imageId += ".save";
            }

            string localPath = GetLocalPath(GameEnums.GameConfigs.progress, imageId);

            try
            {
                if (File.Exists(localPath))
                {
                    File.Delete(localPath);
                }

                localPath += ".old";
                if (File.Exists(localPath))
                {
                    File.Delete(localPath);
                }
            }
            catch (Exception e)
            {
                DebugManager.LogException(e);
            }
        }

        /// <summary>
        /// Runs once after loading and removes the stored asset of every image whose progress entry
        /// is marked completed.
        /// </summary>
        private void DeleteCompletedAssets()
        {
            foreach (var imageItem in Images.Images)
            {
                if (ProgressImagesGlobal.Images.ContainsKey(imageItem.Key) &&
                    ProgressImagesGlobal.Images[imageItem.Key].Completed)
                {
                    _fileManager.DeleteAsset(imageItem.Value);
                }
            }
        }

        /// <summary>
        /// Called on scene unload and by Zenject disposal. It clears the first-launch flag and
        /// flushes progress and user data, writing synchronously when the application is quitting
        /// so the files are complete before exit.
        /// </summary>
        public void LateDispose()
        {
            IsNewUser = false;
            SaveProgressImages(!MonoBehaviourManager.IsApplicationQuit);
            SaveUserData(!MonoBehaviourManager.IsApplicationQuit);
        }

        #endregion
    }
}
