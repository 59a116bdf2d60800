/*
 * Turns lines of semicolon-separated tweak text into RegistryTweak objects.
 * LoadArrayToRegistryTweaks splits each line and hands the fields to LoadRegistryTweakFromString,
 * which reads every column through GetStringFromTweakTextLine or its int and int-array wrappers.
 * Those helpers pick one of two column layouts by field count: a single-setting line with at most
 * GlobalSettings.ColumnsOfSingleSettingTweak fields, or a longer line whose first field is the
 * number of settings, followed by six fields per setting. The build rule inside the id field is
 * decoded by GetOSBuildNumbersFromBuildString into two exclusive bounds, where -1 means no bound.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using DoNotSpy10.global;
using DoNotSpy10.model;

namespace DoNotSpy10.service
{
	class RegistryTweakSerializer
	{
		/// <summary>
		/// Returns one entry per input string, in input order; a line that fails to parse comes
		/// back as null rather than stopping the loop, because LoadRegistryTweakFromString catches
		/// its own exceptions.
		/// </summary>
		public List<RegistryTweak> LoadArrayToRegistryTweaks(string[] dataArray, int os)
		{
			try
			{
				List<RegistryTweak> registryTweaks = new List<RegistryTweak>();

				foreach (var str in dataArray)
				{
					// Split keeps empty fields, so an empty column still takes its index and every
					// offset used later stays aligned.
					string[] splittedTweak = str.Split(";".ToCharArray());
					registryTweaks.Add(LoadRegistryTweakFromString(splittedTweak));
				}

				return registryTweaks;
			}
			catch (Exception ex)
			{
				LogService.LogError(ex);
				throw;
			}
		}

		/// <summary>
		/// Single-setting layout: 0 id-build, 1 category, 2 key path, 3 key name, 4 disabled value,
		/// 5 enabled value, 7 type, 8 hive, 12 recommendation, 13 to 19 flags and targets.
		/// Multi-setting layout: 0 setting count, 1 id-build, 2 category, setting i at 3+6i to
		/// 8+6i, and every later column shifted by 6 per extra setting.
		/// </summary>
		private RegistryTweak LoadRegistryTweakFromString(string[] splitTweak)
		{
			try
			{
				int id = -1;
				// The id-build field has the form "17->100": the text before the first '-' is the
				// id, the text after it is the build rule; a non-numeric id becomes 0, because
				// TryParse overwrites the -1.
				if (splitTweak.Length > GlobalSettings.ColumnsOfSingleSettingTweak)
				{
					Int32.TryParse(splitTweak[1].Split("-".ToCharArray())[0], out id);
				}
				else
				{
					Int32.TryParse(splitTweak[0].Split("-".ToCharArray())[0], out id);
				}
				string tweakBuild;

				if(splitTweak.Length > GlobalSettings.ColumnsOfSingleSettingTweak)
				{
					// A field with no '-' has no element 1, so the exception turns the whole line
					// into null.
					tweakBuild = splitTweak[1].Split("-".ToCharArray())[1];
				}
				else
				{
					tweakBuild = splitTweak[0].Split("-".ToCharArray())[1];
				}

				Int32 supportedBuildAfter = -1;
				Int32 supportedBuildBefore = -1;

				GetOSBuildNumbersFromBuildString(tweakBuild, ref supportedBuildAfter, ref supportedBuildBefore);

				bool showsGpoWarning = false;
				bool requiresAdminRights = false;

				List<RegistrySetting> registrySettings = new List<RegistrySetting>();
				bool requiresReboot = false;
				// A multi-setting line must start with an invariant-culture integer, or Parse
				// throws and the line yields null; a single-setting line always builds exactly one
				// setting.
				int settingAmount = splitTweak.Length > GlobalSettings.ColumnsOfSingleSettingTweak ? Int32.Parse(splitTweak[0], CultureInfo.InvariantCulture) : 1;
				for (int i = 0; i < settingAmount; i++)
				{
					// Each call passes the single-layout index and the multi-layout index; for i =
					// 1 the key path comes from field 9 and the hive from field 14.
					string keyPath = GetStringFromTweakTextLine(splitTweak, 2, 3 + 6*i);
					string keyName = GetStringFromTweakTextLine(splitTweak, 3, 4 + 6 * i);
					// Both values stay as the raw field text; nothing here converts them by
					// registry type.
					object valueDisabled = GetStringFromTweakTextLine(splitTweak, 4, 5 + 6 * i);
					object valueEnabled = GetStringFromTweakTextLine(splitTweak, 5, 6 + 6 * i);
					RegistryValueType type = RegistryValueType.None;
					int typeInt = -1;
					// A non-numeric field parses as 0, so it maps to whichever member has value 0
					// if one is defined; only an undefined number keeps the default. The same
					// holds for every enum read below.
					Int32.TryParse(GetStringFromTweakTextLine(splitTweak, 7, 7 + 6 * i), out typeInt);
					if (Enum.IsDefined(typeof(RegistryValueType), typeInt))
					{
						type = (RegistryValueType)typeInt;
					}
					int overridingRegistryHiveInt = -1;
					Int32.TryParse(GetStringFromTweakTextLine(splitTweak, 8, 8 + 6 * i), out overridingRegistryHiveInt);
					OverridingRegistryHive overridingRegistryHive = OverridingRegistryHive.Coexisting;
					if (Enum.IsDefined(typeof(OverridingRegistryHive), overridingRegistryHiveInt))
					{
						overridingRegistryHive = (OverridingRegistryHive)overridingRegistryHiveInt;
					}

					registrySettings.Add(new RegistrySetting(keyPath, keyName, valueEnabled, valueDisabled, type, overridingRegistryHive));
				}


				// Trailing columns start at 13 plus 6 per extra setting: with 2 settings the
				// recommendation is field 19, GPO 20, admin 21, reboot 22; in the single layout
				// they are 12 to 15.
				int recomInt = GetIntFromTweakTextLine(splitTweak, 12, 13 + (settingAmount - 1) * 6);
				Recommendation recommendation = Recommendation.None;
				if (Enum.IsDefined(typeof(Recommendation), recomInt))
				{
					recommendation = (Recommendation)recomInt;
				}
				
				
				// Category sits at fixed index 2 in the multi layout and does not shift with the
				// setting count.
				int catInt = GetIntFromTweakTextLine(splitTweak, 1, 2);
				Category category = Category.None;
				if (Enum.IsDefined(typeof(Category), catInt))
				{
					category = (Category)catInt;
				}
				
				// Each flag becomes true only for the exact value 1; empty text, 0 or any other
				// number leaves it false.
				if (GetIntFromTweakTextLine(splitTweak, 13, 14 + (settingAmount - 1) * 6) == 1)
					showsGpoWarning = true;				
				if (GetIntFromTweakTextLine(splitTweak, 14, 15 + (settingAmount - 1) * 6) == 1)
					requiresAdminRights = true;
				if (GetIntFromTweakTextLine(splitTweak, 15, 16 + (settingAmount - 1) * 6) == 1)
					requiresReboot = true;

				int tweakPlatformInt = GetIntFromTweakTextLine(splitTweak, 16, 17 + (settingAmount - 1) * 6);
				RegistryPlatform tweakPlatform = RegistryPlatform.Any;
				if (Enum.IsDefined(typeof(RegistryPlatform), tweakPlatformInt))
				{
					tweakPlatform = (RegistryPlatform)tweakPlatformInt;
				}

				// A list such as "1,3" yields two systems; each undefined number falls back to Any
				// on its own.
				int[] supportedSystemsArray = GetIntArrayFromTweakTextLine(splitTweak, 17, 18 + (settingAmount - 1)*6);
				SupportedSystem[] supportedSystems = new SupportedSystem[supportedSystemsArray.Length];
				for (int i = 0; i < supportedSystemsArray.Length; i++)
				{
					SupportedSystem supportedSystem = SupportedSystem.Any;
					if (Enum.IsDefined(typeof(SupportedSystem), supportedSystemsArray[i]))
					{
						supportedSystem = (SupportedSystem)supportedSystemsArray[i];
					}
					supportedSystems[i] = supportedSystem;
				}

				int supportedProductInt = GetIntFromTweakTextLine(splitTweak, 18, 19 + (settingAmount - 1) * 6);
				SupportedProduct supportedProduct = SupportedProduct.Any;
				if (Enum.IsDefined(typeof(SupportedProduct), supportedProductInt))
				{
					supportedProduct = (SupportedProduct)supportedProductInt;
				}

				int supportedUserLicenseInt = GetIntFromTweakTextLine(splitTweak, 19, 20 + (settingAmount - 1) * 6);
				SupportedUserLicense supportedUserLicense = SupportedUserLicense.Any;
				if (Enum.IsDefined(typeof(SupportedUserLicense), supportedUserLicenseInt))
				{
					supportedUserLicense = (SupportedUserLicense)supportedUserLicenseInt;
				}


				return new RegistryTweak(id, category, supportedSystems, requiresReboot, showsGpoWarning, recommendation, registrySettings, requiresAdminRights, supportedBuildAfter, supportedBuildBefore, tweakPlatform, supportedProduct, supportedUserLicense);
			}
			catch (Exception ex)
			{
				// Any failure on this line, such as a short field array or a bad count, is logged
				// and reported as null instead of propagating.
				LogService.LogError(ex);
				return null;
			}
		}

		/// <summary>
		/// "1,3" gives [1,3] and "2" gives [2]; empty or non-numeric text gives [0], and a
		/// non-numeric part inside a list becomes 0 at its position.
		/// </summary>
		private int[] GetIntArrayFromTweakTextLine(string[] splitTweak, int indexSingleSetting, int indexMultiSetting)
		{
			try
			{
				string field = GetStringFromTweakTextLine(splitTweak, indexSingleSetting, indexMultiSetting);
				int[] numbers = new int[1];
				if (field.Contains(","))
				{
					string[] parts = field.Split(",".ToCharArray());
					numbers = new int[parts.Length];
					for (int i = 0; i < parts.Length; i++)
					{
						Int32.TryParse(parts[i], out numbers[i]);
					}
				}
				else
				{
					Int32.TryParse(field, out numbers[0]);
				}
				return numbers;
			}
			catch (Exception ex)
			{
				LogService.LogError(ex);
				throw;
			}
		}

		private string GetStringFromTweakTextLine(string[] splitTweak, int indexSingleSetting, int indexMultiSetting)
		{
			try
			{
				// The field count chooses the layout on every call; an index past the end throws,
				// which LoadRegistryTweakFromString turns into null.
				return splitTweak.Length > GlobalSettings.ColumnsOfSingleSettingTweak ? splitTweak[indexMultiSetting] : splitTweak[indexSingleSetting];
			}
			catch (Exception ex)
			{
				LogService.LogError(ex);
				throw;
			}
		}

		private int GetIntFromTweakTextLine(string[] splitTweak, int indexSingleSetting, int indexMultiSetting)
		{
			try
			{
				// TryParse replaces the -1 with 0 on failure, so callers see 0 for empty or
				// non-numeric text.
				int value = -1;
				Int32.TryParse(
					GetStringFromTweakTextLine(splitTweak, indexSingleSetting,
						indexMultiSetting), out value);

				return value;
			}
			catch (Exception ex)
			{
				LogService.LogError(ex);
				throw;
			}
		}

		/// <summary>
		/// The bounds are exclusive and -1 means no bound, matching the comparisons in
		/// RegistryTweakService.CheckIfSupportedOnThisMachineByOsBuild.
		/// </summary>
		private void GetOSBuildNumbersFromBuildString(string tweakBuild, ref int supportedBuildAfter, ref int supportedBuildBefore)
		{
			try
			{
				int x;
				// "<>" must be tested before the single '<' and '>' checks, because both of those
				// also match a range string.
				if (tweakBuild.Contains("<>"))
				{
					//Unequal Sign -> Tweak is supported from build x to build y, split string and set values on class
					string[] buildArray = tweakBuild.Split("<>".ToCharArray());
					// Splitting on the char array cuts at each '<' and each '>', so "100<>200"
					// gives ["100", "", "200"]; any other part count leaves both bounds as the
					// caller passed them.
					if (buildArray.Length == 3)
					{
						Int32.TryParse(buildArray[0], out x);
						Int32 y;
						Int32.TryParse(buildArray[2], out y);
						supportedBuildAfter = x;
						supportedBuildBefore = y;
					}
				}
				else if (tweakBuild.Contains("<"))
				{
					//Smaller Sign -> Support has an End
					Int32.TryParse(tweakBuild.Replace("<", ""), out x);
					supportedBuildAfter = (-1);
					supportedBuildBefore = x;
				}
				else if (tweakBuild.Contains("="))
				{
					//Equal Sign -> Supported on this single build only
					Int32.TryParse(tweakBuild.Replace("=", ""), out x);
					// "=150" becomes after 149 and before 151, so only build 150 passes the strict
					// comparisons.
					supportedBuildAfter = x - 1;
					supportedBuildBefore = x + 1;
				}
				else if (tweakBuild.Contains(">"))
				{
					//Greater sign -> Support has no end
					Int32.TryParse(tweakBuild.Replace(">", ""), out x);
					// ">150" keeps 150 as the lower bound, so builds from 151 on pass.
					supportedBuildAfter = x;
					supportedBuildBefore = -1;
				}
				else
				{
					//No Sign -> Old Style TweakList, use single versionbuild
					Int32.TryParse(tweakBuild, out x);
					// A bare "150" gives after 149 with no upper bound, so build 150 and every
					// later build pass.
					supportedBuildAfter = x - 1;
					supportedBuildBefore = -1;
				}
			}
			catch (Exception ex)
			{
				LogService.LogError(ex);
				throw;
			}
		}
	}
}
