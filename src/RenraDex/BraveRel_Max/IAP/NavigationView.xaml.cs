/*
 * Code-behind for a navigation page that binds the page to the shared navigation view model and
 * turns the page's load and unload events into that model's commands.
 */
namespace RenraDex.BraveRel_Max.IAP;

using System;
using System.Windows.Controls;
using System.Windows.Media.Animation;

public partial class NavigationView : Page
{
    public NavigationView()
    {
        InitializeComponent();
        DataContext = NavigationViewModel.Instance;
        Loaded += (s, e) => NavigationViewModel.Instance.LoadedCmd.Execute(null);
        Unloaded += (s, e) => NavigationViewModel.Instance.UnloadedCmd.Execute(null);
    }
    /// <summary>
    /// Passes the string "3" as the parameter to the main window's page command.
    /// </summary>
    private void Sb_Completed(object sender, EventArgs e) => MainWindowViewModel.Instance.PageCmd.Execute("3");
}
