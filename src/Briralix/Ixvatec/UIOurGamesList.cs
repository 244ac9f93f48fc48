/*
 * Keeps only game entries that have a non-empty Android link and passes them to the base
 * image-loading list, but only when more than one remains; otherwise it reports false to the
 * callback. OpenStoreLink opens a link only when the connection check succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;
using Zenject;

namespace Briralix.Ixvatec
{
	public class UIOurGamesList : UIImageLoadingList<UIOurGameItem, OurGamesModel.OurGameModel>
	{
		[Inject]
		private readonly NativePopupManager _nativePopupManager;

		private static UIOurGamesList _instance;

		public override void Initialize(string listType, Dictionary<string, OurGamesModel.OurGameModel> items, [NotNull] Action<bool> callback)
		{
			_instance = this;
			items = items.Where(i => i.Value.Links != null && !string.IsNullOrEmpty(i.Value.Links.Android)).ToDictionary(i => i.Key, i => i.Value);

			// With zero or exactly one qualifying entry the base list is never built.
			if (items.Count > 1)
			{
				base.Initialize(listType, items, callback);
			}
			else
			{
				callback(false);
			}
		}

		public static void OpenStoreLink(string link)
		{
			if (InternetManager.CheckInternetConnection())
			{
				InternetManager.OpenURL(link);
			}
		}

		private void OnLoadingStoreInfo(string result)
		{
			if (_instance != null)
			{
				_instance._nativePopupManager.HidePreloader();
			}
		}
	}
}
