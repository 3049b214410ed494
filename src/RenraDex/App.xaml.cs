using System.Windows;

namespace RenraDex
{
	public partial class App : Application
	{
		/// <summary>The first start argument: the logon task starts the program with its autostart argument.</summary>
		public static string startMode = "";

		public static string[] gTexts;

		private void Application_Startup(object sender, StartupEventArgs e)
		{
			if (e.Args.Length > 0)
			{
				startMode = e.Args[0];
			}
		}
	}
}
