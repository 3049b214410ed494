/*
 * Binds the page to the shared navigation view model and ties its load and unload commands to the
 * page lifecycle, and a payment end triggers a main-window page change.
 */
using System;
using System.Windows.Controls;

namespace RenraDex.SK87.IAP;
/// <summary>
/// NavigationView.xaml 的交互逻辑
/// </summary>
public partial class NavigationView : Page
{
    public NavigationView()
    {
        InitializeComponent();
        DataContext = NavigationViewModel.Instance;
        // Runs on every load, so revisiting reruns the command.
        Loaded += (s, e) => NavigationViewModel.Instance.LoadedCmd.Execute(null);
        Unloaded += (s, e) => NavigationViewModel.Instance.UnloadedCmd.Execute(null);
    }

    private void onPayEnd(object sender, EventArgs e)
    {
        MainWindowViewModel.Instance.PageCmd.Execute(Messages.StringTable.GetString(16896));
    }
}
