using System.Globalization;
using System.Resources;

namespace DoNotSpy10.service
{
	/// <summary>
	/// Looks texts up in the string resources (English neutral, German, French); a key without a
	/// text gives back the key.
	/// </summary>
	static class LocalizationService
	{
		private static readonly ResourceManager Resources = new ResourceManager("DoNotSpy10.Resources.Strings", typeof(LocalizationService).Assembly);

		public static string GetTranslation(string key)
		{
			return GetTranslation(key, CultureInfo.CurrentUICulture);
		}

		public static string GetTranslation(string key, CultureInfo culture)
		{
			return Resources.GetString(key, culture) ?? key;
		}
	}
}
