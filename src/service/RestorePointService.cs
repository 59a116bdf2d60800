using System;
using System.Windows.Forms;
using DoNotSpy10.global;

namespace DoNotSpy10.service
{
	/// <summary>
	/// Remembers per instance whether the user already created or declined a restore point, so the
	/// question is asked at most once unless triggered manually.
	/// </summary>
	class RestorePointService
	{
		#region Members and Constructor

		private bool _restorePointalreadyDeniedThisSession;
		private bool _restorePointCreatedThisSession;

		#endregion

		/// <summary>
		/// Asks for and creates a RestorePoint
		/// </summary>
		/// <param name="manuallyTriggered"></param>
		/// <returns>true, if the process may continue</returns>
		public bool RestorePoint(bool manuallyTriggered)
		{
			try
			{
				bool result = false;
				// A manual trigger asks again even after an earlier create or decline.
				if ((_restorePointCreatedThisSession == false && _restorePointalreadyDeniedThisSession == false) || manuallyTriggered == true)
				{
					if (SysRestore.SystemRestoreIsEnabled() == false)
					{
						switch (MessageBox.Show(LocalizationService.GetTranslation("Msg_Text_RestoreDisabled").Replace("(newline)", Environment.NewLine), LocalizationService.GetTranslation("Msg_Title_RestoreDisabled"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning))
						{

							// Cancel leaves result false, which stops the caller.
							case DialogResult.Cancel:
								break;

							case DialogResult.Yes:
								int returnCode = SysRestore.EnableSystemRestore();
								if (returnCode == 0)
								{
									// After enabling restore, the prompt is repeated, and its
									// answer decides whether the current apply goes on.
									result = RestorePoint(false);
								}
								break;

							case DialogResult.No:
								result = true; //User decided to continue without a restorepoint. Mark as true.
								_restorePointalreadyDeniedThisSession = true;
								break;
						}
					}
					else
					{
						result = true; //RestorePoint is already enabled. Mark as true.
						switch (MessageBox.Show(LocalizationService.GetTranslation("Msg_Text_RestoreQuestion"), LocalizationService.GetTranslation("Msg_Title_RestoreQuestion"), MessageBoxButtons.YesNo))
						{
							case DialogResult.Yes:
								FrmRestore frmRestore = new FrmRestore();
								frmRestore.ShowDialog();
								_restorePointCreatedThisSession = true;
								break;

							case DialogResult.No:
								_restorePointalreadyDeniedThisSession = true;
								break;
						}
					}
				}
				else
				{
					result = true;
				}

				return result;
			}
			catch (Exception ex)
			{
				LogService.LogError(ex);
				throw;
			}
		}
	}
}
