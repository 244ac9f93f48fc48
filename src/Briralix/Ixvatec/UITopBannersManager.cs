/*
 * Manages a small cache of top-banner objects that a BannersPanel asks for by name, loading each
 * through FileManager and counting how many requests still hold it. Initialize subscribes to
 * signals, reads the TopBanners config and builds the list of banners the current user may see,
 * which the next/previous methods wrap around. A request is served from the active list, then from
 * the inactive cache, and otherwise joins a per-name queue of callbacks so that one file load
 * answers every waiting caller. CanBeUnloaded releases a reference, and at zero the banner moves
 * to the inactive cache, which is trimmed to _inactiveMaxAmount by destroying the oldest entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Briralix.Ixvatec {
	public class UITopBannersManager : MonoBehaviour, IInitializable, IDisposable {
		[Serializable]
		protected class Banner {
			public readonly string Name;
			public readonly IBannerBase Prefab;
			/// <summary>
			/// Number of callers currently holding this banner; at zero the banner leaves the
			/// active list for the inactive cache.
			/// </summary>
			public int Links;

			public Banner(string name, IBannerBase prefab) {
				Name = name;
				Prefab = prefab;
			}
		}

		public float ChangeAnimationDuration => _config.SwitchBannerAnimationDuration;

		[SerializeField] private BannersPanel _bannersPanel;
		[SerializeField] private int _inactiveMaxAmount = 1;
		[Inject] private readonly FileManager _fileManager;
		[Inject] private readonly RuntimeGameConfig _runtimeGameConfig;
		[Inject] private readonly IAPManager _iapManager;
		[Inject] private readonly CoroutineManager _coroutineManager;
		[SerializeField] protected GameObject _premiumBanner;
		[SerializeField] protected UITweenLinkerSimple[] _tweeners;

		[Inject] private readonly SignalBus _signalBus;
		[NonSerialized] private TopBannersModel _config;
		private readonly List<Banner> _activeBanners = new List<Banner>();
		private readonly List<Banner> _inactiveBanners = new List<Banner>();
		/// <summary>
		/// Callbacks waiting for a banner whose file is still loading, keyed by banner name, so
		/// repeated requests start only one load.
		/// </summary>
		private readonly Dictionary<string, List<Action<IBannerBase>>> _loadingBanners = new Dictionary<string, List<Action<IBannerBase>>>();

		private readonly List<TopBannersModel.TopBannerModel> _availableBanners = new List<TopBannersModel.TopBannerModel>();
		/// <summary>
		/// Cleared once any banner has been available, after which an empty list hides only the
		/// panel and shows the premium banner instead of deactivating this object.
		/// </summary>
		private bool _canDisabled = true;
		private Coroutine _waitForDisable;

		public int BannersAmount => _availableBanners.Count;

		public void Initialize() {
			_signalBus.Subscribe<OnBuySubscriptionSignal>(CheckAvailableBanners);
			_signalBus.Subscribe<OnSharingZoominSignal>(OnSharingZoomin);
			_signalBus.Subscribe<OnSharingZoomoutFinishedSignal>(OnSharingZoomoutFinished);

			LoadConfig();
			CheckAvailableBanners();
		}

		/// <summary>
		/// Waits two frames before initializing the tweeners.
		/// </summary>
		private IEnumerator Start() {
			yield return null;
			yield return null;

			foreach (var tw in _tweeners) {
				tw.Initialize();
			}
		}

		public void Dispose() {
			UnloadAll();
		}

		private void OnSharingZoomin() {
		}

		private void OnSharingZoomoutFinished() {
		}

		private void LoadConfig() {
			_config = _runtimeGameConfig.TopBanners;
		}

		/// <summary>
		/// Runs on start and on each subscription purchase, since buying one can hide banners not
		/// meant for subscribers.
		/// </summary>
		private void CheckAvailableBanners() {
			_availableBanners.Clear();
			_availableBanners.AddRange(GetAvailableBanners());

			gameObject.SetActive(true);

			if (_availableBanners.Count == 0) {
				if (_canDisabled) {
					gameObject.SetActive(false);
				}
				else {
					_bannersPanel.gameObject.SetActive(false);
					_premiumBanner.gameObject.SetActive(true);
				}
			}
			else {
				_canDisabled = false;
				_bannersPanel.Initialize(this, _coroutineManager);
			}
		}

		private IEnumerator WaitForDisableCoroutine() {
			while (!_canDisabled) {
				yield return null;
			}

			gameObject.SetActive(false);

			_waitForDisable = null;
		}

		private IEnumerable<TopBannersModel.TopBannerModel> GetAvailableBanners() {
			List<TopBannersModel.TopBannerModel> res = new List<TopBannersModel.TopBannerModel>();
			foreach (var banner in _config.Banners) {
				// Entries with an empty key or a null model are skipped.
				if (!string.IsNullOrEmpty(banner.Key) && banner.Value != null && IsBannerValid(banner.Value)) {
					res.Add(banner.Value);
				}
			}

			return res;
		}

		private bool IsBannerValid(TopBannersModel.TopBannerModel banner) {
			// A subscriber sees only banners flagged for subscribers; the runtime config then
			// decides the rest.
			if (!banner.ShowToUserWithSubscription && _iapManager.HasSubscription()) {
				return false;
			}

			return _runtimeGameConfig.CheckTopBannerAvailable(banner);
		}

		private void LoadBanner(string bannerId, Action<IBannerBase> callback) {
			// Active banners are matched by their prefab's Name, not by the Banner record's own
			// Name.
			var banner = _activeBanners.FirstOrDefault(b => b.Prefab != null && b.Prefab.Name == bannerId);
			if (banner != null) {
				banner.Links++;
				callback(banner.Prefab);
				return;
			}

			banner = _inactiveBanners.FirstOrDefault(b => b.Prefab != null && b.Prefab.Name == bannerId);
			if (banner != null) {
				// Reusing a cached banner takes it out of the inactive list so trimming cannot
				// destroy it while in use.
				_inactiveBanners.Remove(banner);
				_activeBanners.Add(banner);
				banner.Links++;
				callback(banner.Prefab);
				return;
			}

			if (_loadingBanners.ContainsKey(bannerId)) {
				_loadingBanners[bannerId].Add(callback);
			}
			else {
				_loadingBanners.Add(bannerId, new List<Action<IBannerBase>>());
				_loadingBanners[bannerId].Add(callback);
				var bannerItem = _config.GetItem(bannerId);
				if (bannerItem != null) {
					_fileManager.LoadTopBannersAsset(bannerItem.File, uiItem => { OnBannerLoaded(bannerItem, uiItem); });
				}
			}
		}

		public void LoadFirstBanner(Action<IBannerBase> callback) {
			// Assumes at least one banner is available, as an empty list throws here.
			LoadBanner(_availableBanners[0].Name, callback);
		}

		public void LoadBannerNextBanner(string currentBannerName, Action<IBannerBase> callback) {
			var index = 0;
			if (!string.IsNullOrEmpty(currentBannerName)) {
				index = _availableBanners.FindIndex(bc => bc.Name == currentBannerName);
			}

			// Wraps to the start: with 3 banners and the current at index 2, (2 + 1) % 3 = 0; an
			// unknown name gives -1 and so the first banner.
			LoadBanner(_availableBanners[(index + 1) % _availableBanners.Count].Name, callback);
		}

		public void LoadBannerPrevBanner(string currentBannerName, Action<IBannerBase> callback) {
			var index = 0;
			if (!string.IsNullOrEmpty(currentBannerName)) {
				index = _availableBanners.FindIndex(bc => bc.Name == currentBannerName);
			}

			// Adding Count keeps the index non-negative: with 3 banners and the current at index
			// 0, (0 + 3 - 1) % 3 = 2.
			LoadBanner(_availableBanners[(index + _availableBanners.Count - 1) % _availableBanners.Count].Name, callback);
		}

		private void OnBannerLoaded(TopBannersModel.TopBannerModel config, IBannerBase banner) {
			string bannerName = config.Name;
			if (banner != null) {
				var listItem = new Banner(bannerName, banner);
				listItem.Prefab.Initialize(config);
				// Each waiting callback adds one link, so three queued requests leave Links at 3.
				foreach (var callback in _loadingBanners[bannerName]) {
					listItem.Links++;
					callback.SafeInvoke(listItem.Prefab);
				}

				_activeBanners.Add(listItem);
			}

			// The queue is removed even when loading returned null, so those callbacks are never
			// called and a later request starts a new load.
			_loadingBanners.Remove(bannerName);
		}

		public void CanBeUnloaded(string bannerId) {
			var banner = _activeBanners.FirstOrDefault(b => b.Name == bannerId);
			if (banner == null) {
				return;
			}

			// Each call undoes one link and hides the object even if other links remain.
			banner.Links--;
			if (banner.Prefab != null) {
				banner.Prefab.gameObject.SetActive(false);
			}

			if (banner.Links == 0) {
				_activeBanners.Remove(banner);
				// Inserted at the front, so the end of the list holds the banner released longest
				// ago.
				_inactiveBanners.Insert(0, banner);
				CheckInactiveBanners();
			}
		}

		public void UnloadAll() {
			UnloadList(_inactiveBanners);
			UnloadList(_activeBanners);
		}

		protected static void UnloadList(List<Banner> banners) {
			for (var i = 0; i < banners.Count; i++) {
				var banner = banners[i];
				if (banner.Prefab != null) {
					if (banner.Prefab.gameObject != null) {
						Destroy(banner.Prefab.gameObject);
					}
				}
			}

			banners.Clear();
		}

		private void CheckInactiveBanners() {
			// With the default limit of 1 and two cached banners, the last one is destroyed and
			// only the newest release stays.
			while (_inactiveBanners.Count > _inactiveMaxAmount) {
				var item = _inactiveBanners[_inactiveBanners.Count - 1];
				_inactiveBanners.Remove(item);
				if (item.Prefab != null) {
					if (item.Prefab.gameObject != null) {
						Destroy(item.Prefab.gameObject);
					}
				}
			}
		}
	}
}
