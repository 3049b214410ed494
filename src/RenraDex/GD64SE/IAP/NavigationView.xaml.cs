namespace RenraDex.GD64SE.IAP
{
using System.Windows;
using System.Windows.Controls;
using RenraDex;
using System.Windows.Media.Animation;
using System;
using RenraDex.GD64SE.IAP.Data;
using RenraDex.GD64SE.IAP.Models;
using RenraDex.GD64SE.IAP.Properties;
using Microsoft.Win32.TaskScheduler;

    public partial class NavigationView : Page
    {
        public NavigationView()
        {
            InitializeComponent();
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // Runs when the sbUnload storyboard finishes, so the page is unloaded only after its
            // closing animation has played out.
            MainWindowViewModel.Instance.PageCmd.Execute(PageCommand.Unload);
        }
    }
}
