/*
 * Page code-behind that only loads its XAML; its intro handler executes the main window view
 * model's shared page command with the Home value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace RenraDex.M64F.IAP
{
	/// <summary>
	/// NavigationView.xaml 的交互逻辑
	/// </summary>
	public partial class NavigationView : Page
	{

		public NavigationView()
		{
			this.InitializeComponent();

		}

		private void logoIntroAnimDone(object sender, System.EventArgs e)
		{
			MainWindowViewModel.Instance.PageCmd.Execute(MainWindowViewModel.PageEnum.Home);
		}
	}
}
