/*
 * Code-behind that binds the view to the shared NavigationViewModel and forwards Loaded and
 * Unloaded to its commands. When a storyboard completes, it tells the main window to leave this
 * page.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace RenraDex.Mix64.IAP
{
	/// <summary>
	/// NavigationView.xaml 的交互逻辑
	/// </summary>
	public partial class NavigationView
	{
		public NavigationView()
		{
			InitializeComponent();
			DataContext = NavigationViewModel.Instance;
			Loaded += (s, e) => NavigationViewModel.Instance.LoadedCmd.Execute(null);
			Unloaded += (s, e) => NavigationViewModel.Instance.UnloadedCmd.Execute(null);
		}

		/// <summary>
		/// The exit runs only when the storyboard finishes, so the animation plays out before the
		/// page changes.
		/// </summary>
		private void StoryboardCompletedHandler(object sender, EventArgs e)
		{
			MainWindowViewModel.Instance.PageCmd.Execute(MainPageCMD.Mix64_IAP_EXIT);
		}
	}
}
