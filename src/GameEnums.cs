// The game's enumerations, used as GameEnums.X.Y. Members are the names the game's code uses; where the code relies on
// numbers (defaults, comparisons, casts, numeric keys in remote configs) the values are given explicitly.
public static class GameEnums
{
    /// <summary>Scenes loaded by name through GameConfig.Scenes.</summary>
    public enum Scenes
    {
        /// <summary>
        /// An unset Scenes field holds 0, which is Initialization. Scenes are loaded by the
        /// member's name, so a member must keep its scene's exact name.
        /// </summary>
        Initialization = 0,
        Menu = 1,
        Main = 2
    }

    /// <summary>Layer names looked up in GameConfig.Layers.</summary>
    public enum Layers
    {
        Image = 0,
        Borders = 1
    }

    /// <summary>One-shot sounds looked up in GameConfig.Sounds.</summary>
    public enum Sounds
    {
        Click = 0,
        ClickOff = 1,
        BUTTON = 2,
        Buttons = 3,
        SELECT = 4,
        buttonClick = 5,
        ui_click = 6,
        on_item_select = 7,
        pop_open = 8,
        brushHit = 9,
        hitMissed = 10,
        newLayer = 11,
        Win = 12
    }

    /// <summary>Fonts looked up in GameConfig.Fonts; Default (0) is what an unset serialized font id holds.</summary>
    public enum Fonts
    {
        Default = 0
    }

    /// <summary>Keys of GameConfig.Timeouts (no timeout is read by name yet).</summary>
    public enum Timeouts
    {
    }

    /// <summary>Keys of GameConfig.GameConfigs: folders, file names and server methods.</summary>
    public enum GameConfigs
    {
        BasePath = 0,
        BundlePath = 1,
        DataPath = 2,
        SavesPath = 3,
        ScreenshotsPath = 4,
        UserScreenshotsPath = 5,
        TopBannersPath = 6,
        AUDIO_RECORDING = 7,
        data = 8,
        progress = 9,
        tutorial_png = 10,
        db_servers = 11,
        db_versions = 12,
        db_categories = 13,
        db_images = 14,
        db_localization = 15,
        db_paid_items = 16,
        db_musics = 17,
        db_our_games = 18,
        db_events = 19,
        db_pushes = 20,
        db_news = 21,
        db_top_banners = 22
    }

    /// <summary>Keys of the remote configuration (GameConfig.RemoteConfigs) and of the rewarded-ad day limits.</summary>
    public enum RemoteConfigs
    {
        /// <summary>
        /// A new key takes the next free number (66 now). Existing numbers must stay as they are,
        /// because remote values may be keyed by number.
        /// </summary>
        check_device_power = 0,
        disable_ads = 1,
        show_inters = 2,
        inter_show_session_delay = 3,
        inter_show_timeout = 4,
        inter_game_start_phone = 5,
        inter_game_start_tablet = 6,
        inter_game_left_phone = 7,
        inter_game_left_tablet = 8,
        play_inter_when_unpause = 9,
        timers_play_inter_when_unpause = 10,
        ads_white_screen_duration = 11,
        no_reward_screen = 12,
        image_unlock_reward_limit_per_day = 13,
        booster_unlock_reward_limit_per_day = 14,
        WatchVideoColoring = 15,
        WatchVideoGallery = 16,
        video_icon_for_premium_image = 17,
        hat_banner_first = 18,
        cancel_booster_window_limit = 19,
        tutor_next_image_banner = 20,
        use_queue_paid_items = 21,
        disable_three_button_banners = 22,
        magic_all_in = 23,
        /// <summary>
        /// In "1-3,2-1" the first number of each pair is a SymbolItems value, so MagicWand (1) gets
        /// 3 and AllIn (2) gets 1.
        /// </summary>
        booster_counts = 24,
        reward_boosters = 25,
        reward_booster_min = 26,
        reward_booster_max = 27,
        reward_booster_count_min = 28,
        reward_booster_count_max = 29,
        reward_time = 30,
        reward_time_notification = 31,
        notificaton_time_daily_image = 32,
        CompleteImageForUnlockMusic = 33,
        symbol_enabled_color = 34,
        borders_full_color = 35,
        borders_lite_color = 36,
        opacity_symbol_light = 37,
        opacity_symbol_dark = 38,
        opacity_symbol_active = 39,
        white_symbol_opacity = 40,
        super_symbols_part = 41,
        super_symbols_count_threshold = 42,
        hint_highlight_pulse = 43,
        hint_highlight_delay = 44,
        auto_select_next_symbol = 45,
        camera_ortho_zoom_speed_button = 46,
        camera_ortho_zoom_speed_mouse = 47,
        camera_translate_speed_button = 48,
        camera_translate_speed_mouse = 49,
        delay_time_save_image_progress = 50,
        enable_image_progress = 51,
        can_remove_works = 52,
        disable_finish_animation = 53,
        disable_video_record = 54,
        show_rate_us = 55,
        show_native_review = 56,
        hashtag_url = 57,
        privacy_and_terms_policy_url = 58,
        VIBRO_LITE = 59,
        VIBRO_HEAVY = 60,
        // a paid item the banners show in place of the named one (GameConfig.ModifyPaidItem)
        premium_subscription_3d = 61,
        /// <summary>
        /// These five share names with PaymentKeys but not numbers: premium_subscription_3d is 61
        /// here and 1 there. A cast between the two enums gives a value with no member, so match
        /// them by name.
        /// </summary>
        premium_subscription_7_notrial = 62,
        premium_subscription_week = 63,
        premium_subscription_week_notrial = 64,
        premium_subscription_month_1 = 65
    }

    /// <summary>
    /// Device (and preview) quality, ordered: NONE (not measured yet) &lt; LOW &lt; MEDIUM &lt; HIGHT.
    /// FileManager walks the qualities down from a maximum while the value is at least 2, so LOW is 2.
    /// </summary>
    public enum DevicePower : byte
    {
        /// <summary>
        /// An unset DevicePower field holds NONE (0), which reads as not measured.
        /// </summary>
        NONE = 0,
        /// <summary>
        /// Walking down from HIGHT gives 4, 3, 2 and stops there, since 1 has no member.
        /// Comparisons use these numbers, so a new level must keep this order.
        /// </summary>
        LOW = 2,
        MEDIUM = 3,
        HIGHT = 4
    }

    /// <summary>Priority of a download in the storage queue: the larger, the sooner.</summary>
    public enum FileDownloadPriority
    {
        /// <summary>
        /// Larger runs sooner: Asset (4), Preview (3), Image (2), Audio (1), then Cache (0). Cache
        /// is also what an unset field holds.
        /// </summary>
        Cache = 0,
        Audio = 1,
        Image = 2,
        Preview = 3,
        Asset = 4
    }

    /// <summary>Which list of pictures the player is browsing (or the tutorial). Categories is the default.</summary>
    public enum ImageListMode
    {
        Categories = 0,
        Collections = 1,
        Popular = 2,
        News = 3,
        OurGames = 4,
        WorkHistory = 5,
        Tutorial = 6
    }

    /// <summary>How the viewer opens a picture. Coloring is the default.</summary>
    public enum ImageColoringMode
    {
        Coloring = 0,
        Continue = 1,
        Restart = 2,
        GenerateScreen = 3
    }

    /// <summary>
    /// Items of the symbols panel. Symbol (0) is a picture's own numbered symbol; the numbers of the boosters are
    /// the keys of the remote configs booster_counts and reward_boosters ("1-3,2-1": item-count pairs).
    /// </summary>
    public enum SymbolItems
    {
        Symbol = 0,
        /// <summary>
        /// Booster numbers appear inside remote config strings, so renumbering changes which
        /// booster each stored pair names.
        /// </summary>
        MagicWand = 1,
        AllIn = 2,
        Hint = 3
    }

    /// <summary>Steps of the tutorial, listed in GameConfig.TutorialActions.</summary>
    public enum TutorialAction
    {
        Initialize = 0,
        ZoomIn = 1,
        ZoomOut = 2,
        AutoZoomout = 3,
        SymbolAction = 4,
        MagicWardSelect = 5,
        MagicWardAction = 6,
        AllInSelect = 7,
        AllInAction = 8,
        UseHint = 9
    }

    /// <summary>What the win (sharing) menu is opened for.</summary>
    public enum SharingMenuStatus
    {
        ShareImage = 0,
        AlreadyStarted = 1,
        FinishColoring = 2,
        CompleteImage = 3,
        PremiumImage = 4
    }

    /// <summary>Store product ids; none (0) is no product.</summary>
    public enum PaymentKeys
    {
        /// <summary>
        /// An unset product field holds none (0), which means no product.
        /// </summary>
        none = 0,
        /// <summary>
        /// Only the first five names also exist in RemoteConfigs (61 to 65). month_2, month_4 and
        /// the trial products have no key there.
        /// </summary>
        premium_subscription_3d = 1,
        premium_subscription_7_notrial = 2,
        premium_subscription_week = 3,
        premium_subscription_week_notrial = 4,
        premium_subscription_month_1 = 5,
        premium_subscription_month_2 = 6,
        premium_subscription_month_4 = 7,
        premium_subscription_month_trial_2 = 8,
        premium_subscription_month_trial_4 = 9,
        premium_subscription_month_trial_8 = 10
    }

    /// <summary>Where a paid banner was opened from (reported to analytics).</summary>
    public enum BannerPlacements
    {
        test = 0,
        after_gdpr = 1,
        premium_image = 2,
        next_image = 3,
        restart_image = 4,
        watermark = 5,
        ChangeAppSpecial = 6
    }

    /// <summary>Interstitial placements; the remote configs may rename each.</summary>
    public enum Placements
    {
        /// <summary>
        /// The matching RemoteConfigs keys (inter_game_start_phone to inter_game_left_tablet) are 5
        /// to 8 in the same order, and their names are in a different case.
        /// </summary>
        InterGameStart_phone = 0,
        InterGameStart_tablet = 1,
        InterGameLeft_phone = 2,
        InterGameLeft_tablet = 3
    }

    /// <summary>Why a rewarded video is shown.</summary>
    public enum RewardType
    {
        CoinBounty = 0,
        NextDayPicture = 1,
        FakeInter = 2,
        BoosterBounty = 3,
        DoubleBoosterBounty = 4,
        DoubleDaily = 5
    }

    /// <summary>Counters that the server's automatic events (db_events) watch.</summary>
    public enum AutoEventsType
    {
        AppRunMinutes = 0,
        Ad = 1,
        AdInter = 2,
        AdReward = 3,
        AdRewardSuccess = 4
    }

    /// <summary>What a top banner does when tapped.</summary>
    public enum TopBannerType
    {
        OPEN_BANNER = 0,
        OPEN_LINK = 1,
        OPEN_IMAGE = 2,
        UNLOCK_IMAGE = 3,
        DAILY = 4
    }

    /// <summary>Kinds of local notifications.</summary>
    public enum NotificationType
    {
        DailyReward = 0
    }

    /// <summary>State of the connection to the game's database server.</summary>
    public enum DatabaseStatus
    {
        /// <summary>
        /// An unset status holds Connectivity (0), so a fresh value does not read as Connected.
        /// </summary>
        Connectivity = 0,
        Connected = 1
    }

    /// <summary>Keys of values kept in PlayerPrefs (through UserPrefsManager, by name).</summary>
    public enum UserPrefsKeys
    {
        /// <summary>
        /// Values are saved under the member's name, so renaming a member loses what was stored
        /// under the old name.
        /// </summary>
        persistent_data_path = 0,
        game_config_initialized = 1,
        UserAcceptTermsOfUse = 2,
        FirstOpenCustom = 3,
        SubscrOpenedD0 = 4,
        is_banner_after_gdpr = 5,
        daily_image_key = 6,
        rate_us_opened = 7,
        rate_us_worked_images = 8,
        ChooseAutoSavingImages = 9
    }
}
