/*
 * Shows a fixed dialog with no control box while SysRestore creates a restore point named after
 * GlobalSettings.ProductNameRegistry. The dialog then closes itself whether the call succeeded or
 * failed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DoNotSpy10.@global;
using DoNotSpy10.service;

namespace DoNotSpy10
{
	/// <summary>
	/// Tells the user while a restore point is created through SysRestore, reports a failure and
	/// closes.
	/// </summary>
	class FrmRestore : Form
	{
		public FrmRestore()
		{
			Text = LocalizationService.GetTranslation("Frm_Restore_Title");
			Controls.Add(new Label { Text = LocalizationService.GetTranslation("Frm_Restore_Working"), Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
			ClientSize = new Size(360, 90);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			StartPosition = FormStartPosition.CenterParent;
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// Paints the label now, because the following call blocks the UI thread until the
			// restore point is done.
			Refresh();
			// A false result, whether from a failed native call or a caught exception, shows an
			// error box before the dialog closes.
			if (!SysRestore.CreateRestorePoint(GlobalSettings.ProductNameRegistry))
			{
				MessageBox.Show(LocalizationService.GetTranslation("Msg_Text_RestoreFailed"), LocalizationService.GetTranslation("Msg_Title_RestoreFailed"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			Close();
		}
	}
}
