using System;
using System.Linq;
using System.Windows.Forms;

namespace DoNotSpy10
{
	static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			// "/silent <settings.xml>" applies the file without showing the window; "/log" beside it
			// appends what changed to log.txt.
			var xmlPath = args.FirstOrDefault(a => a != "/silent" && a != "/log");
			if (args.Contains("/silent") && xmlPath != null)
			{
				new Form1().ApplySettingsSilently(xmlPath, args.Contains("/log"));
				return;
			}
			Application.Run(new Form1());
		}
	}
}
