using System;
using System.IO;
using System.Windows.Forms;

namespace DoNotSpy10.service
{
	/// <summary>
	/// Appends errors with their time to a log file beside the program and never throws itself.
	/// </summary>
	static class LogService
	{
		public static void LogError(Exception ex)
		{
			try
			{
				File.AppendAllText(Path.Combine(Application.StartupPath, "error.log"), DateTime.Now.ToString("u") + " " + ex + Environment.NewLine);
			}
			catch
			{
				// Logging must not raise a second error.
			}
		}
	}
}
