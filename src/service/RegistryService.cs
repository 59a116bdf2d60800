using System;
using System.Globalization;
using Microsoft.Win32;
using DoNotSpy10.model;

namespace DoNotSpy10.service
{
	/// <summary>
	/// Writes a tweak's settings into the registry.
	/// </summary>
	class RegistryService
	{
		/// <summary>
		/// True writes every setting's ValueDataDisabled (reverts the tweak), false its
		/// ValueDataEnabled.
		/// </summary>
		public void SetRegistryTweak(ref RegistryTweak registryTweak, bool disable)
		{
			try
			{
				foreach (var registrySetting in registryTweak.RegistrySettings)
				{
					Registry.SetValue(registrySetting.RegistryKey, registrySetting.RegistryValue,
						GetRegistryData(disable ? registrySetting.ValueDataDisabled : registrySetting.ValueDataEnabled, registrySetting.ValueType),
						(RegistryValueKind)Enum.Parse(typeof(RegistryValueKind), registrySetting.ValueType.ToString()));
				}
			}
			catch (Exception ex)
			{
				LogService.LogError(ex);
				throw;
			}
		}

		/// <summary>
		/// The data as the registry holds it for the given type: numbers for DWord and QWord, text
		/// otherwise.
		/// </summary>
		public static object GetRegistryData(object data, RegistryValueType valueType)
		{
			switch (valueType)
			{
				case RegistryValueType.DWord:
					return Convert.ToInt32(data, CultureInfo.InvariantCulture);
				case RegistryValueType.QWord:
					return Convert.ToInt64(data, CultureInfo.InvariantCulture);
				default:
					return Convert.ToString(data, CultureInfo.InvariantCulture);
			}
		}
	}
}
