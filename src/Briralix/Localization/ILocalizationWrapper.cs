namespace Briralix.Localization
{
	/// <summary>
	/// Exposes localization lookups as static methods, each forwarding to one protected static
	/// instance whose subclass implements the matching abstract method. The shared field must hold
	/// a subclass instance before any static call, or that call throws a NullReferenceException.
	/// Lookups cover current and default keys and models, single items by key, and remote-config
	/// value replacement in text.
	/// </summary>
	public abstract class ILocalizationWrapper
	{
		/// <summary>
		/// Being protected, this can be set only from this class or a subclass, and one value
		/// serves every static method.
		/// </summary>
		protected static ILocalizationWrapper _instance;

		public static string GetLocalizationKey()
		{
			return _instance.getLocalizationKey();
		}

		protected abstract string getLocalizationKey();

		public static string GetDefaultLocalizationKey()
		{
			return _instance.getDefaultLocalizationKey();
		}

		protected abstract string getDefaultLocalizationKey();

		public static LocalizationModel GetLocalization()
		{
			return _instance.getLocalization();
		}

		protected abstract LocalizationModel getLocalization();

		public static LocalizationModel GetDefaultLocalization()
		{
			return _instance.getDefaultLocalization();
		}

		protected abstract LocalizationModel getDefaultLocalization();

		public static string ReplaceRemoteConfigValues(string text)
		{
			return _instance.replaceRemoteConfigValues(text);
		}

		protected abstract string replaceRemoteConfigValues(string text);

		public static LocalizationItem GetLocalizationItem(string key)
		{
			return _instance.getLocalizationItem(key);
		}

		protected abstract LocalizationItem getLocalizationItem(string key);
	}
}
