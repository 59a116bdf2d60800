using System.Reflection;

namespace DoNotSpy10
{
	/// <summary>
	/// Facts about the program assembly, written into saved settings.
	/// </summary>
	class AssemblyInfo
	{
		public string AssemblyVersion
		{
			get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
		}
	}
}
