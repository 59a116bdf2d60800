/*
 * Holds the loaded registry tweaks, decides which of them apply to this machine, and writes the
 * user's choices back to the registry. The constructor builds its helper services and at once runs
 * PrepareAndGetRegistryTweaks, which takes RegistryTweaks from the repository, filters each tweak
 * by license and then by product or OS build, and, for supported tweaks, loads translated text and
 * reads whether all their registry settings are already set. ApplySettings later compares the
 * checked state of list or tree items with each tweak's TweakEnabled, writes the registry,
 * re-reads it to confirm, and blocks a second call with CurrentlyApplying.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DoNotSpy10.global;
using DoNotSpy10.model;
using DoNotSpy10.repository;

namespace DoNotSpy10.service
{
	internal class RegistryTweakService
	{
		#region Members and Constructor

		/// <summary>
		/// Replaced as a whole by PrepareAndGetRegistryTweaks; GetRegistryTweakById searches it
		/// linearly.
		/// </summary>
		public List<RegistryTweak> RegistryTweaks;
		private readonly RegistrySettingService _registrySettingService;
		private readonly RegistryService _registryService;
		private readonly RegistryTweakRepository _registryTweakRepository;
		private readonly XmlSettingsService _xmlSettingsService;
		private readonly RestorePointService _restorePointService;
		/// <summary>
		/// Set while ApplySettings runs; a call made while it is true does nothing.
		/// </summary>
		public bool CurrentlyApplying = false;

		public RegistryTweakService(RegistryTweakRepository registryTweakRepository, RestorePointService restorePointService)
		{
			_registryService = new RegistryService();
			_registrySettingService = new RegistrySettingService();
			// The settings service receives this instance before RegistryTweaks is assigned and
			// loaded.
			_xmlSettingsService = new XmlSettingsService(this);
			RegistryTweaks = new List<RegistryTweak>();

			_registryTweakRepository = registryTweakRepository;
			_restorePointService = restorePointService;

			// Loading errors are rethrown, so a failed load makes the constructor throw.
			PrepareAndGetRegistryTweaks();
		}

		#endregion

		/// <summary>
		/// The first tweak with a matching id wins, so later duplicates are never returned; an
		/// unknown id gives null.
		/// </summary>
		public RegistryTweak GetRegistryTweakById(int id)
		{
			try
			{
				foreach (var registryTweak in RegistryTweaks)
				{
					if (registryTweak.Id == id)
					{
						return registryTweak;
					}
				}
				return null;
			}
			catch (Exception ex)
			{
				LogService.LogError(ex);
				throw;
			}
		}

		public void PrepareAndGetRegistryTweaks()
		{

			try
			{
				// Clear empties the previous list object before the reference is replaced, so any
				// code still holding that old list sees it empty.
				RegistryTweaks.Clear();
				RegistryTweaks = _registryTweakRepository.GetRegistryTweaks();

				foreach (var registryTweak in RegistryTweaks)
				{
					// A foreach variable cannot be passed by ref, hence the local copy.
					var localTweak = registryTweak;
					if (CheckIfSupportedLicenseExists(ref localTweak))
					{
						bool supportedProductExists = false;
						bool supportedOsBuildExists = false;

						// OSBuild tweaks are judged only by their build range and all others only
						// by product, so at most one of the two flags can become true.
						if (registryTweak.SupportedProduct == SupportedProduct.OSBuild)
						{
							supportedOsBuildExists = CheckIfSupportedOnThisMachineByOsBuild(ref localTweak);
						}
						else
						{
							supportedProductExists = CheckIfSupportedProductExists(ref localTweak);
						}

						// Unsupported tweaks stay in the list but get no title, text or enabled
						// state, and their SupportedOnThisMachine is left as it was.
						if (supportedProductExists || supportedOsBuildExists)
						{
							localTweak.SupportedOnThisMachine = true;
							GetLocalizedStringsForSetting(ref localTweak);
							CheckIfEnabled(ref localTweak);
						}
					}
				}
			}
			catch (Exception ex)
			{
				LogService.LogError(ex);
				throw;
			}
		}

		public bool CheckIfSupportedProductExists(ref RegistryTweak curTweak)
		{
			try
			{
				// Only Any counts as supported; Office2013 and every other product return false.
				switch (curTweak.SupportedProduct)
				{
					case SupportedProduct.Any:
						return true;

					case SupportedProduct.Office2013:
						return false;

					default:
						return false;
				}
			}
			catch (Exception ex)
			{
				LogService.LogError(ex);
				throw;
			}
		}

		public bool CheckIfSupportedLicenseExists(ref RegistryTweak curTweak)
		{
			try
			{
				// Any passes, Pro passes only with a pro license, and every other value is
				// rejected.
				switch (curTweak.SupportedUserLicense)
				{
					case SupportedUserLicense.Any:
						return true;

					case SupportedUserLicense.Pro:
						if (Form1.Licman.LicenseIsPro)
						{
							return true;
						}
						break;
				}
				return false;
			}
			catch (Exception ex)
			{
				LogService.LogError(ex);
				throw;
			}
		}

		/// <summary>
		/// Reloads Title and Text for every tweak in the list, supported or not.
		/// </summary>
		public void GetRegistryTweaksWithDifferentLanguage()
		{
			try
			{
				foreach (var registryTweak in RegistryTweaks)
				{
					var localTweak = registryTweak;
					GetLocalizedStringsForSetting(ref localTweak);
				}
			}
			catch (Exception ex)
			{
				LogService.LogError(ex);
				throw;
			}
		}

		/// <summary>
		/// Performs the same check as CheckIfEnabled but also returns the result, and returns false
		/// instead of rethrowing on error; ApplySettings uses it to confirm a write.
		/// </summary>
		public bool TweakIsEnabledAndShouldBeChecked(ref RegistryTweak registryTweak)
		{
			try
			{
				var changedSettingIsApplied = true;
				bool?[] settingValueAsBoolArray = new bool?[registryTweak.RegistrySettings.Count];


				for (int i = 0; i < registryTweak.RegistrySettings.Count; i++)
				{
					var registrySetting = registryTweak.RegistrySettings[i];
					_registrySettingService.CheckIfRegistrySettingIsEnabled(ref registrySetting);
					settingValueAsBoolArray[i] = registrySetting.SettingEnabled;
				}

				foreach (var settingvalue in settingValueAsBoolArray)
				{
					// A null state counts as not enabled; a tweak with no settings counts as
					// enabled, since nothing fails the test.
					if (settingvalue != true)
					{
						changedSettingIsApplied = false;
						break;
					}
				}

				registryTweak.TweakEnabled = changedSettingIsApplied;

				return changedSettingIsApplied;

			}
			catch (Exception ex)
			{
				LogService.LogError(ex);
				return false;
			}
		}

		public void CheckIfEnabled(ref RegistryTweak registryTweak)
		{
			try
			{
				// Reads each setting's current registry state through RegistrySettingService, then
				// sets TweakEnabled true only when every setting reports true.
				bool?[] settingValueAsBoolArray = new bool?[registryTweak.RegistrySettings.Count];
				for (int i = 0; i < registryTweak.RegistrySettings.Count; i++)
				{
					var registrySetting = registryTweak.RegistrySettings[i];
					_registrySettingService.CheckIfRegistrySettingIsEnabled(ref registrySetting);
					settingValueAsBoolArray[i] = registrySetting.SettingEnabled;
				}

				bool allSettingsEnabled = true;
				foreach (var settingvalue in settingValueAsBoolArray)
				{
					if (settingvalue != true)
					{
						allSettingsEnabled = false;
						break;
					}
				}
				registryTweak.TweakEnabled = allSettingsEnabled;
			}
			catch (Exception ex)
			{
				LogService.LogError(ex);
				throw;
			}
		}

		public void GetLocalizedStringsForSetting(ref RegistryTweak registryTweak)
		{
			try
			{
				// Keys are built from the id, so id 17 looks up "Tweak_Title_17" and
				// "Tweak_Text_17".
				registryTweak.Title = LocalizationService.GetTranslation("Tweak_Title_" + registryTweak.Id);
				registryTweak.Text = LocalizationService.GetTranslation("Tweak_Text_" + registryTweak.Id);
			}
			catch (Exception ex)
			{
				LogService.LogError(ex);
				throw;
			}
		}

		public bool CheckIfSupportedOnThisMachineByOsBuild(ref RegistryTweak registryTweak)
		{
			try
			{
				// With the flag set, the shared build value in global.Sys.SysInfo.Info is
				// overwritten before comparing, which also changes it for every later reader.
				if(GlobalSettings.DevFakeBuildNumber)
				{
					global.Sys.SysInfo.Info.Build = GlobalSettings.DevFakeBuild;
				}

				// -1 marks an open bound, so both open means every build is accepted.
				if (registryTweak.SupportedBuildBefore == (-1) && registryTweak.SupportedBuildAfter == (-1))
					return true;

				if (registryTweak.SupportedBuildAfter == (-1))
				{
					if (global.Sys.SysInfo.Info.Build < registryTweak.SupportedBuildBefore)
					{
						return true;
					}
				}
				else if (registryTweak.SupportedBuildBefore == (-1))
				{
					if (global.Sys.SysInfo.Info.Build > registryTweak.SupportedBuildAfter)
					{
						return true;
					}
				}
				else
				{
					// Both bounds are strict: after 100 and before 200 accepts builds 101 to 199.
					if (global.Sys.SysInfo.Info.Build > registryTweak.SupportedBuildAfter && global.Sys.SysInfo.Info.Build < registryTweak.SupportedBuildBefore)
					{
						return true;
					}
				}
				return false;
			}
			catch (Exception ex)
			{
				LogService.LogError(ex);
				throw;
			}
		}

		public void ApplySettings(bool silent, ref List<ListViewItem> originalLvItems, ref List<TreeNode> originalTreeNodes, AssemblyInfo assemblyInfo)
		{
			try
			{
				// Blocks a second apply while one is running. The flag is cleared on every path
				// that returns, and when the apply throws.
				if (!CurrentlyApplying)
				{
					CurrentlyApplying = true;

					if (!silent)
					{
						// Only a non-silent apply asks about a restore point; a false answer stops
						// here, before any registry write, with the flag cleared.
						if (!_restorePointService.RestorePoint(false))
						{
							CurrentlyApplying = false;
							return;
						}
					}

					// GlobalSettings.UseListViewInsteadOfTreeView decides which of the two item
					// collections is read; the other one is ignored.
					if (GlobalSettings.UseListViewInsteadOfTreeView)
					{
						for (int i = 0; i < originalLvItems.Count; i++)
						{
							try
							{
								ListViewItem curItem = originalLvItems[i];
								// Each item's Name must be a loaded tweak's id: Parse throws on
								// other text and an unknown id gives null, and either error
								// reaches the outer handler, which clears the flag.
								RegistryTweak curTweak = GetRegistryTweakById(Int32.Parse(curItem.Name));
								if (curItem.Checked == false)
								{
									// An unchecked item whose tweak reads as enabled leads to
									// SetRegistryTweak with true; items tagged "task" are never
									// written here.
									if (curTweak.TweakEnabled == true && (curItem.Tag == null || !curItem.Tag.Equals("task")))
									{
										_registryService.SetRegistryTweak(ref curTweak, true);
										// The re-read confirms the write: if the tweak still reads
										// as enabled, the item is checked again and its id is
										// reported.
										if (TweakIsEnabledAndShouldBeChecked(ref curTweak))
										{
											curItem.Checked = true;
											MessageBox.Show("error saving: " + curTweak.Id.ToString());
										}
									}
								}
								else if (curItem.Checked == true && curTweak.TweakEnabled == false)
								{
									if (curItem.Tag == null || !curItem.Tag.Equals("task"))
									{
										_registryService.SetRegistryTweak(ref curTweak, false);
										// The mirror case: if the tweak still reads as not enabled
										// after the write, the item is unchecked again and its id
										// is reported.
										if (!TweakIsEnabledAndShouldBeChecked(ref curTweak))
										{
											curItem.Checked = false;
											MessageBox.Show("error saving: " + curTweak.Id.ToString());
										}
									}
								}
							}
							catch (Exception ex)
							{
								LogService.LogError(ex);
								throw;
							}
						}
					}
					else
					{
						for (int i = 0; i < originalTreeNodes.Count; i++)
						{
							try
							{
								TreeNode curNode = originalTreeNodes[i];
								RegistryTweak curTweak = GetRegistryTweakById(Int32.Parse(curNode.Name));
								// Same decisions as the list branch, with the two checks joined in
								// one condition.
								if (curNode.Checked == false && curTweak.TweakEnabled == true)
								{
									if (curNode.Tag == null || !curNode.Tag.Equals("task"))
									{
										_registryService.SetRegistryTweak(ref curTweak, true);
										if (TweakIsEnabledAndShouldBeChecked(ref curTweak))
										{
											curNode.Checked = true;
											MessageBox.Show("error saving: " + curTweak.Id.ToString());
										}
									}
								}
								else if (curNode.Checked == true && curTweak.TweakEnabled == false)
								{
									if (curNode.Tag == null || !curNode.Tag.Equals("task"))
									{
										_registryService.SetRegistryTweak(ref curTweak, false);
										if (!TweakIsEnabledAndShouldBeChecked(ref curTweak))
										{
											curNode.Checked = false;
											MessageBox.Show("error saving: " + curTweak.Id.ToString());
										}
									}
								}
							}
							catch (Exception ex)
							{
								LogService.LogError(ex);
								throw;
							}
						}
					}

					if (!silent)
					{
						//Save the changes if licensed version
						if (Form1.Licman.LicenseIsPro)
						{
							// Only a non-silent apply with a pro license writes the current
							// choices to the settings XML file in the startup folder.
							_xmlSettingsService.SaveCurrentSettings(Application.StartupPath + "\\DoNotSpy10-Settings.xml", assemblyInfo);
						}
					}

					//Only show the MessageBox if it's not silent, otherwise just close the Application
					if (!silent)
					{
						MessageBox.Show(LocalizationService.GetTranslation("Msg_Text_SuccessfullyApplied"), LocalizationService.GetTranslation("Msg_Title_SuccessfullyApplied"), MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
					else
					{
						// A silent apply ends the process here, so the flag reset below runs only
						// in the non-silent case.
						Environment.Exit(0);
					}

					CurrentlyApplying = false;
				}
			}
			catch (Exception ex)
			{
				CurrentlyApplying = false;
				LogService.LogError(ex);
				throw;
			}
		}
	}
}
