using System;
using Microsoft.Win32;
using DoNotSpy10.model;

namespace DoNotSpy10.service
{
	/// <summary>
	/// Reads whether a registry setting holds its enabled data.
	/// </summary>
	class RegistrySettingService
	{
		/// <summary>
		/// SettingEnabled becomes true when the value holds ValueDataEnabled, false when it differs
		/// or is absent.
		/// </summary>
		public void CheckIfRegistrySettingIsEnabled(ref RegistrySetting registrySetting)
		{
			try
			{
				var current = Registry.GetValue(registrySetting.RegistryKey, registrySetting.RegistryValue, null);
				registrySetting.SettingEnabled = current != null && current.Equals(RegistryService.GetRegistryData(registrySetting.ValueDataEnabled, registrySetting.ValueType));
			}
			catch (Exception ex)
			{
				LogService.LogError(ex);
				throw;
			}
		}
	}
}
