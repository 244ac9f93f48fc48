/*
 * Logs each settings toggle change to analytics, treating selection page 0 as enabled, before the
 * base toggler handles it.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Briralix.Ixvatec
{
	public class UISettingsToggler : UIToggler
	{
		protected override void OnSelectionPageChangedEvent(int page)
		{
			bool isEnable = page == 0;
			AnalyticsManager.LogSettingsToggleer(_itemId, isEnable);
			base.OnSelectionPageChangedEvent(page);
		}
	}
}
