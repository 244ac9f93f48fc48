#if ZENJECT
using Briralix.Ixvatec;
using MopubWrapperPackage;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenject;
using UnityEngine;

namespace Briralix
{
	public class AdsManager : MonoBehaviour, IInitializable, IDisposable, ILateDisposable
	{
		public static class Appodeal
		{
			public const int NONE 				= 0;
			public const int INTERSTITIAL 		= 3;
			public const int INTERSTITIAL_START	= INTERSTITIAL + 1;
			public const int INTERSTITIAL_LEFT	= INTERSTITIAL + 2;
			public const int INTERSTITIAL_RETURN = INTERSTITIAL + 3;
			public const int BANNER 			= 4;
			public const int BANNER_BOTTOM 		= 8;
			public const int BANNER_TOP			= 16;
			public const int BANNER_VIEW		= 64;
			public const int MREC 				= 512;
			public const int REWARDED_VIDEO 	= 128;
			public const int BOOSTER_REWARD		= 256;
		}

		public enum InterstitialType : byte
		{
			Interstitial,
			Reward,
			RewardOrInterstitial
		}

		public enum InterstitialPlacement : byte
		{
			None,
			StartColoring,
			EndColoring,
			Return,
			OnApplicationUnpause,
		}
		
		public const string 		PrefabName			= "UIAdsManager";
		private static AdsManager 	_instance;
		public static AdsManager 	Instance			=> _instance;

		[SerializeField] private Canvas _canvas;

		[Inject] private readonly Ixvatec.GameConfig 			_gameConfig;
		[Inject] private readonly Ixvatec.RuntimeGameConfig 	_runtimeGameConfig;
		[Inject] private readonly IAPManager 				_iapManager;
		[Inject] private readonly SignalBus 				_signalBus;
		[Inject] private readonly GlobalCoroutineManager 	_globalCoroutineManager;
		[InjectOptional] private readonly ScreenManager 		_screenManager;

		private Action 		_rewardCallback;
		private Action 		_rewardCancelCallback;
		private Action 		_interCallback;
		private Coroutine 	_waitingRewardVideo				= null;
		private bool 		_onRewardedVideoFinished 		= false;
		private static bool _isInitialize 					= false;
		private static bool _isInitialized 					= false;
		private GameEnums.RewardType _rewardType;
		private Coroutine 	_waitingInterstitialVideo 		= null;
		
		private bool 		_hasBanner 						= true;
		private Coroutine 	_waitActionsCoroutine;	
		private bool 		_canAction;
		private bool 		_currentBannerStatus;

		private DateTime _lastLoadInterTime = DateTime.MinValue;

		private readonly object _lockObject = new object();
		
		private readonly Queue<Action> _executeQueue = new Queue<Action>();

		public DateTime LastLoadInterTime => _lastLoadInterTime;

		public bool HasBannerView
		{
			get
			{
				if (_hasBanner)
				{
					_hasBanner = !TutorialManager.Activate && !_gameConfig.GetRemoteConfigBooleanValue(GameEnums.RemoteConfigs.disable_ads) && !_iapManager.HasSubscription();
				}

				return _hasBanner;
			}
		}

		public void Initialize()
		{
			_hasBanner = HasBannerView;
			_signalBus.Subscribe<OnBuySubscriptionSignal>(OnBuySubscription);

			if (_instance == null || !_isInitialize)
			{
				if (_instance == null)
				{
					DontDestroyOnLoad(gameObject);
					_instance = this;
				}
				
				if (!_isInitialize)
				{
					MopubWrapper.Init();
					_isInitialize = true;

					if (!_isInitialized)
					{
						StartWaitCallbacks();
						
						//Banner
						MopubWrapper.Instance.FirstBannerLoaded 		+= onFirstBannerLoaded;
						MopubWrapper.Instance.FirstBannerShown 			+= onFirstBannerShown;
						MopubWrapper.Instance.BannerLoaded 				+= onBannerLoaded;
						MopubWrapper.Instance.BannerShown 				+= onBannerShown;

						//Interstitial
						MopubWrapper.Instance.InterstitialClosed 		+= onInterstitialClosed;
						MopubWrapper.Instance.InterstitialExpired 		+= onInterstitialExpired;
						MopubWrapper.Instance.InterstitialLoaded 		+= onInterstitialLoaded;
						MopubWrapper.Instance.InterstitialShown 		+= onInterstitialShown;

						//Rewrded
						MopubWrapper.Instance.RewardedVideoLoaded 		+= onRewardedVideoLoaded;	
						MopubWrapper.Instance.RewardedVideoExpired 		+= onRewardedVideoExpired;
						MopubWrapper.Instance.RewardedVideoShown 		+= onRewardedVideoShown;
						
						MopubWrapper.Instance.StartInterstitialDelay 	= _gameConfig.GetRemoteConfigValue<int>(GameEnums.RemoteConfigs.inter_show_session_delay, 180);
						MopubWrapper.Instance.InterstitialInterval 		= _gameConfig.GetRemoteConfigValue<int>(GameEnums.RemoteConfigs.inter_show_timeout, 30);
						
						_isInitialized = true;
					}

					if (_iapManager.HasSubscription())
					{
						MopubWrapper.Instance.ChangeAdsPermissions(false, false, false);
					}
					else if (TutorialManager.Activate)
					{
						_currentBannerStatus = true;
						HideBanner();
					}

					if (_currentBannerStatus)
					{
						_currentBannerStatus = false;
						ShowBanner();
					}
				}
			}
		}
		
		private void OnBuySubscription()
		{
			HideBanner();
			MopubWrapper.Instance.ChangeAdsPermissions(false, false, false);
		}

		public void Dispose()
		{
			_signalBus.TryUnsubscribe<OnBuySubscriptionSignal>(OnBuySubscription);
		}

		public void LateDispose()
		{
			_hasBanner = true;
		}

		bool CanPlayAds(int type, int placement)
		{
			switch (type)
			{
				case Appodeal.INTERSTITIAL_START:
				case Appodeal.INTERSTITIAL_LEFT:
				case Appodeal.INTERSTITIAL_RETURN:
				case Appodeal.INTERSTITIAL:
				{
					return true;
				}
				case Appodeal.REWARDED_VIDEO:
				case Appodeal.BOOSTER_REWARD:
				{
					return MopubWrapper.Instance.HasRewarded();
				}
			}

			return false;
		}

		public static bool IsAdPlaying { get; private set; }

		private bool CanInterstitial(int placement)
		{
			return CanPlayAds(Appodeal.INTERSTITIAL, placement);
		}

		private bool CanInterstitial(byte placement)
		{
			return CanInterstitial(Appodeal.INTERSTITIAL + placement);
		}

		public bool CanInterstitial(InterstitialPlacement placement)
		{
			return CanInterstitial((byte) placement);
		}

		public void CheckAndPlayInterstitial(
		 	bool ads, 
			InterstitialPlacement placement, 
			InterstitialType type, 
			Action callback)
		 {
		 	if (ads)
		 	{
		 		switch (type)
		 		{
		 			case InterstitialType.Interstitial:
		 			{
		 				if (CanInterstitial(placement))
			 			{
				 			PlayInterstitial(placement, callback);
				 			return;
			 			}
			 		}
					break;
			 		case InterstitialType.Reward:
			 		{
				 		if (CanFakeInterRewardAd(placement))
						{
							PlayFakeInterRewardAd(placement, callback, callback);
							return;
						}
					}
					break;
					case InterstitialType.RewardOrInterstitial:
					{
				 		if (CanFakeInterRewardAd(placement))
						{
							PlayFakeInterRewardAd(placement, callback, callback);
						}
						else if (CanInterstitial(placement))
						{
				 			PlayInterstitial(placement, callback);
						}
						else break;
						return;
					}
			 	}
		 		
		 	}

		 	callback.Invoke();
		 }

		public void PlayInterstitial(InterstitialPlacement placement, Action callback)
		{
			callback.Invoke();
			AndroidModel.AdShowFailed();
		}
		
		private bool PlayInterstitial(int placement, Action callback)
		{
			if (CanInterstitial(placement))
			{
				_interCallback = callback;
				WaitingInterstitialVideo();
				MopubWrapper.Instance.ShowInterstitial();
				
				return true;
			}

			return false;
		}
		
		private void StopWaitingInterstitialVideo()
		{
			if (_waitingInterstitialVideo != null)
			{
				_globalCoroutineManager.StopCoroutine(_waitingInterstitialVideo);
				_waitingInterstitialVideo = null;
			}
		}
		
		private void WaitingInterstitialVideo()
		{
			StopWaitingInterstitialVideo();
			_waitingInterstitialVideo = _globalCoroutineManager.StartCoroutine(WaitingInterstitialVideoCoroutine());
		}
		
		private IEnumerator WaitingInterstitialVideoCoroutine()
		{
			ShowCanvas();
			yield return new WaitForSeconds(_gameConfig.GetAdsWhiteScreenTime);
			OnAdsVideoHide(_interCallback);
			_interCallback = null;
			_waitingInterstitialVideo = null;
		}

		public bool CanRewardAd()
		{
			return CanRewardAd(Appodeal.REWARDED_VIDEO);
		}

		private bool CanFakeInterRewardAd(InterstitialPlacement placement)
		{
			return CanRewardAd(Appodeal.INTERSTITIAL + (byte) placement);
		}

		public bool CanBoosterRewardAd()
		{
			return CanRewardAd(Appodeal.BOOSTER_REWARD);
		}
		
		private bool CanRewardAd(int placement)
		{
			return true;
		}

		public void PlayRewardAd(Action rewardCallback, Action cancelCallback = null)
		{
			PlayRewardAd(GameEnums.RewardType.CoinBounty, rewardCallback, Appodeal.REWARDED_VIDEO, cancelCallback);
		}

		public void PlayRewardNextDayPictureAd(Action rewardCallback, Action cancelCallback = null)
		{
			PlayRewardAd(GameEnums.RewardType.NextDayPicture, rewardCallback, Appodeal.REWARDED_VIDEO, cancelCallback);
		}

		public void PlayFakeInterRewardAd(InterstitialPlacement placement, Action rewardCallback, Action cancelCallback = null)
		{
			PlayRewardAd(GameEnums.RewardType.FakeInter, rewardCallback, Appodeal.INTERSTITIAL + (byte) placement, cancelCallback);
		}

		public void PlayBoosterRewardAd(Action rewardCallback, Action cancelCallback = null)
		{
			PlayRewardAd(GameEnums.RewardType.BoosterBounty, rewardCallback, Appodeal.BOOSTER_REWARD, cancelCallback);
		}
		
		public void PlayDoubleBoosterRewardAd(Action rewardCallback, Action cancelCallback = null)
		{
			PlayRewardAd(GameEnums.RewardType.DoubleBoosterBounty, rewardCallback, Appodeal.BOOSTER_REWARD, cancelCallback);
		}

		public void PlayDoubleDailyRewardAd(Action rewardCallback, Action cancelCallback = null)
		{
			PlayRewardAd(GameEnums.RewardType.DoubleDaily, rewardCallback, Appodeal.BOOSTER_REWARD, cancelCallback);
		}

		private void PlayRewardAd(GameEnums.RewardType type, Action rewardCallback, int placement, Action cancelCallback)
		{
			_rewardType = type;
			
			DebugManager.LogFormat("PlayBoosterRewardAd: {0}", placement);

			if (_runtimeGameConfig.RewardedLimit.Timestamp != DateTime.Today)
			{
				var rewardedLimit = _runtimeGameConfig.RewardedLimit;
				rewardedLimit.Timestamp = DateTime.Today;
				switch (placement)
				{
					case Appodeal.REWARDED_VIDEO:
						rewardedLimit.SetValue(GameEnums.RemoteConfigs.image_unlock_reward_limit_per_day, 1);
						break;
						
					case Appodeal.BOOSTER_REWARD:
						rewardedLimit.SetValue(GameEnums.RemoteConfigs.booster_unlock_reward_limit_per_day, 1);;
						break;
				}
			}
			else
			{
				switch (placement)
				{
					case Appodeal.REWARDED_VIDEO:
						_runtimeGameConfig.RewardedLimit.IncValue(GameEnums.RemoteConfigs.image_unlock_reward_limit_per_day, 1);
						break;
						
					case Appodeal.BOOSTER_REWARD:
						_runtimeGameConfig.RewardedLimit.IncValue(GameEnums.RemoteConfigs.booster_unlock_reward_limit_per_day, 1);;
						break;
				}
			}

			_runtimeGameConfig.SaveUserData(true);

			if (DebugModeManager.isDisableAds)
			{
				AddCallbackAction(rewardCallback);
			}
			else
			{
				_rewardCallback 		= rewardCallback;
				_rewardCancelCallback 	= cancelCallback;
				
				_rewardCallback.Invoke();
				AndroidModel.AdShowVideoAd();
			}
		}

		private void PlayRewardedVideo(int placement, bool canInterstitial)
		{
			if (CanPlayAds(Appodeal.REWARDED_VIDEO, placement))
			{
				_screenManager.SupportAllOrientation(() =>
				       {
					       _waitingRewardVideo = _globalCoroutineManager.StartCoroutine(WaitingRewardVideoCoroutine(_gameConfig.GetAdsWhiteScreenTime, false));
					       MopubWrapper.Instance.ShowRewarded(onRewardedVideoFinished, onRewardedVideoCanceled);
				       });
				
				return;
			}

			if (canInterstitial)
			{
				PlayInterstitial(placement, _rewardCallback);
				_rewardCallback = _rewardCancelCallback = null;
			}
		}
		
		private void WaitingRewardVideo(float timeout, bool closeReward)
		{
			StopWaitingRewardVideo();
			_waitingRewardVideo = _globalCoroutineManager.StartCoroutine(WaitingRewardVideoCoroutine(timeout, closeReward));
		}
		
		private void StopWaitingRewardVideo()
		{
			if (_waitingRewardVideo != null)
			{
				_globalCoroutineManager.StopCoroutine(_waitingRewardVideo);
				_waitingRewardVideo = null;
			}
		}
		
		private IEnumerator WaitingRewardVideoCoroutine(float timeout, bool closeReward)
		{
			ShowCanvas();
			
			if (timeout > 0)
			{
				yield return new WaitForSeconds(timeout);
			}

			if (closeReward)
			{
				MopubWrapper.Instance.HideBanner();
			}
			
			OnAdsVideoHide();
			
			DebugManager.Log("Rewarded video not loaded");
			_waitingRewardVideo = null;
		}

		public void ShowBanner()
		{
			DebugManager.LogFormat("ShowBanner: HasBannerView = {0} / _currentBannerStatus = {1}", HasBannerView, _currentBannerStatus);
			if (!HasBannerView)
			{
				_signalBus.Fire(new AdsBannerViewSignal(true, false));
				return;
			}
			
			if (!_currentBannerStatus)
			{
				_currentBannerStatus = true;
				if (!DebugModeManager.isDisableAds && _isInitialized)
				{
					MopubWrapper.Instance.ShowBanner();
				}
			}
			
			_signalBus.Fire(new AdsBannerViewSignal(true, true));
		}

		public void HideBanner()
		{
			DebugManager.LogFormat("HideBanner: _currentBannerStatus = {0}", _currentBannerStatus);
			if (_currentBannerStatus)
			{
				_currentBannerStatus = false;
				if (_isInitialized)
				{
					MopubWrapper.Instance.HideBanner();
				}
			}
			
			_signalBus.Fire(new AdsBannerViewSignal(false, HasBannerView));
		}

		private void StartWaitCallbacks()
		{
			if (_waitActionsCoroutine == null)
			{
				_waitActionsCoroutine = _globalCoroutineManager.StartCoroutine(WaitActionsCoroutine());
			}
		}

		private IEnumerator WaitActionsCoroutine()
		{
			yield return null;
			MopubWrapper.Instance.GrantConsent();
			
			while (true)
			{
				yield return new WaitUntil(() => _canAction);
				DebugManager.LogFormat("Execute callbacks queue: {0}", _executeQueue.Count);
				while (_canAction)
				{
					Action action = null;
					lock (_lockObject)
					{
						if (_executeQueue.Count == 0)
						{
							_canAction = false;
							break;
						}
						
						action = _executeQueue.Dequeue();
					}
					
					action?.Invoke();
				}
			}
		}

		private void AddCallbackAction(Action action)
		{
			lock (_lockObject)
			{
				DebugManager.LogFormat("AddCallbackAction: {0}", _canAction);
				
				_executeQueue.Enqueue(action);
				_canAction = true;
			}
		}
		
		//Interstitial Callbacks
		public void onInterstitialLoaded()
		{
			DebugManager.LogFormat("onInterstitialLoaded");
			_lastLoadInterTime = DateTime.UtcNow;
			AddCallbackAction(AnalyticsManager.LogInterstitialLoaded);
		}

		public void onInterstitialFailedToLoad()
		{
			DebugManager.LogWarning("onInterstitialFailedToLoad");
			AddCallbackAction(AnalyticsManager.LogInterstitialFailedToLoad);
		}

		public void onInterstitialShown()
		{
			DebugManager.Log("onInterstitialShown");
			_lastLoadInterTime = DateTime.MinValue;
			AddCallbackAction(OnInterstitialShown);
		}

		private void OnInterstitialShown()
		{
			StopWaitingInterstitialVideo();
			
			AnalyticsManager.LogInterAdShow();
			
			IsAdPlaying = true;

			OnAdsVideoHide(_interCallback);
			_interCallback = null;
			
			AnalyticsManager.LogInterstitialShown();
		}

		public void onInterstitialClosed()
		{
			DebugManager.Log("onInterstitialClosed");
			AddCallbackAction(OnInterstitialClosed);
		}
		
		private void OnInterstitialClosed()
		{
			_globalCoroutineManager.StartCoroutine(InterstitialHideCallback());
			AnalyticsManager.LogInterstitialClosed();
		}

		public void onInterstitialClicked()
		{
			DebugManager.Log("onInterstitialClicked");
			AddCallbackAction(OnInterstitialClicked);
		}
		
		private void OnInterstitialClicked()
		{
			AnalyticsManager.LogInterAdClick();
			AnalyticsManager.LogOnInterstitialClicked();
		}

		public void onInterstitialExpired()
		{
			DebugManager.LogWarning("onInterstitialExpired");
			_lastLoadInterTime = DateTime.MinValue;
			AddCallbackAction(AnalyticsManager.LogOnInterstitialExpired);
		}

		private IEnumerator InterstitialHideCallback()
		{
			StopWaitingInterstitialVideo();
			
			IsAdPlaying = false;
			yield return new WaitForSeconds(0.5f);
			HideCanvas();
			
			_signalBus.Fire<OnInterstitialClosedSignal>();
		}

		//Reward Video Callbacks
		public void onRewardedVideoLoaded()
		{
			DebugManager.LogFormat("onRewardedVideoLoaded");
			AddCallbackAction(OnRewardedVideoLoaded);
		}

		private void OnRewardedVideoLoaded()
		{
			_signalBus.Fire<OnRewardedVideoLoadedSignal>();
			AnalyticsManager.LogRewardedVideoLoaded();
		}

		public void onRewardedVideoFailedToLoad()
		{
			DebugManager.LogWarning("onRewardedVideoFailedToLoad");
			AddCallbackAction(AnalyticsManager.LogRewardedVideoFailedToLoad);
		}

		public void onRewardedVideoShown()
		{
			DebugManager.Log("onRewardedVideoShown");
			AddCallbackAction(OnRewardedVideoShown);
		}
		
		private void OnRewardedVideoShown()
		{
			WaitingRewardVideo(_gameConfig.GetAdsWhiteScreenTime, false);
			AudioManager.Pause();
			_signalBus.Fire<OnRewardedVideoShowSignal>();

			AnalyticsManager.LogRewardedAdShow(_rewardType);
			AnalyticsManager.LogRewardedVideoShown();
		}

		public void onRewardedVideoCanceled()
		{
			DebugManager.LogFormat("onRewardedVideoCanceled");
			AddCallbackAction(OnRewardedVideoCanceled);
		}

		private void OnRewardedVideoCanceled()
		{
			_onRewardedVideoFinished = false;
			AnalyticsManager.LogRewardedVideoCanceled();
			OnRewardedVideoClosed();
		}
		
		public void onRewardedVideoExpired()
		{
			DebugManager.LogWarning("onRewardedVideoExpired");
			AddCallbackAction(AnalyticsManager.LogRewardedVideoExpired);
		}

		public void onRewardedVideoClicked()
		{
			DebugManager.LogWarning("onRewardedVideoClicked");
			AddCallbackAction(OnRewardedVideoClicked);
		}
		
		private void OnRewardedVideoClicked()
		{
			AnalyticsManager.LogRewardedClick(_rewardType);
			AnalyticsManager.LogRewardedVideoClicked();
		}
		
		public void onRewardedVideoFinished()
		{
			DebugManager.LogFormat("onRewardedVideoFinished");
			AddCallbackAction(OnRewardedVideoFinished);
		}

		private void OnRewardedVideoFinished()
		{
			_onRewardedVideoFinished = true;
			AnalyticsManager.LogRewardedVideoFinished();
			OnRewardedVideoClosed();
		}

		private void OnRewardedVideoClosed()
		{
			StopWaitingRewardVideo();
			OnAdsVideoHide(() =>
			{
				if (_onRewardedVideoFinished)
				{
					_onRewardedVideoFinished = false;
					
					AnalyticsManager.LogRewardedAdSuccess(_rewardType);
					
					_rewardCallback?.Invoke();
				}
				else
				{
					_rewardCancelCallback?.Invoke();
				}
				
				_rewardCallback = null;
				_rewardCancelCallback = null;
			});
		}

		//Banner Callbacks
		public void onBannerLoaded()
		{
			DebugManager.Log("onBannerLoaded");
			AddCallbackAction(AnalyticsManager.LogOnBannerLoaded);
		}

		public void onBannerFailedToLoad()
		{
			DebugManager.Log("onBannerFailedToLoad");
			AddCallbackAction(AnalyticsManager.LogOnBannerFailedToLoad);
		}

		public void onBannerShown()
		{
			DebugManager.Log("onBannerShown");
			AddCallbackAction(AnalyticsManager.LogOnBannerShown);
		}

		public void onBannerClicked()
		{
			DebugManager.Log("onBannerClicked");
			AddCallbackAction(AnalyticsManager.LogBannerAdClick);
			AddCallbackAction(AnalyticsManager.LogOnBannerClicked);
		}

		public void onBannerExpired()
		{
			DebugManager.LogWarning("onBannerExpired");
			AddCallbackAction(AnalyticsManager.LogOnBannerExpired);
		}
		
		//MopuboWrapper Callbacks
		private void onFirstBannerLoaded(float timeFromSdkInit)
		{
			DebugManager.LogFormat("onFirstBannedLoaded: {0}", timeFromSdkInit);
			AddCallbackAction(() => OnFirstBannerLoaded(timeFromSdkInit));
		}

		private void OnFirstBannerLoaded(float timeFromSdkInit)
		{
			AnalyticsManager.LogFirstBannerLoaded(timeFromSdkInit);
		}

		private void onFirstBannerShown(float timeFromSdkInit)
		{
			DebugManager.LogFormat("onFirstBannedShown: {0}", timeFromSdkInit);
			AddCallbackAction(() => OnFirstBannerShown(timeFromSdkInit));
		}

		private void OnFirstBannerShown(float timeFromSdkInit)
		{
			AnalyticsManager.LogFirstBannerShown(timeFromSdkInit);
		}

		//Additional Methods		
		private void OnAdsVideoHide(Action callback = null)
		{
			_screenManager.ResetAutorotate(() =>
			{
				HideCanvas();
				AudioManager.UnPause();
				callback?.Invoke();
			});
		}
		
		private void ShowCanvas()
		{
			DebugManager.Log("ShowCanvas");
			
			_signalBus.TryFire(new OnWindowSignal(true));
			if (_canvas != null && !_canvas.enabled)
			{
				_canvas.enabled = true;
			}
		}
		
		private void HideCanvas()
		{
			DebugManager.Log("HideCanvas");
			
			_signalBus.TryFire(new OnWindowSignal(false));
			if (_canvas != null && _canvas.enabled)
			{
				_canvas.enabled = false;
			}
		}
	}
}
#endif
