/*
 * Code-behind for a page that uses the shared MC_ApmReptileViewModel instance as its data context
 * and passes the page's Loaded and Unloaded events to that instance's commands. It also ties the
 * cpApmReptile colour panel's selected brush to ApmReptileColor in both directions.
 */
using ColorControl;
using RenraDex.Helpers;
using RenraDex.UserControl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// Interaction logic for MC_ApmReptileView.xaml
    /// </summary>
    public partial class MC_ApmReptileView : Page
    {
        #region Construction
        public MC_ApmReptileView()
        {
            InitializeComponent();
            DataContext = MC_ApmReptileViewModel.Instance;
            Loaded += (s, e) => MC_ApmReptileViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmReptileViewModel.Instance.UnloadedCmd.Execute(null);

            // Two-way with a PropertyChanged trigger, so a brush picked in the panel is written to
            // ApmReptileColor at once, and a change made in the view model shows in the panel.
            this.cpApmReptile.SetBinding(
                ColorControlPanel.SelectBrushProperty,
                new Binding
                {
                    Source = MC_ApmReptileViewModel.Instance,
                    Path = new PropertyPath(nameof(MC_ApmReptileViewModel.Instance.ApmReptileColor)),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
        }
        #endregion

        /// <summary>
        /// Runs when the 0.3 s fade-in ends and runs OPEN on the circle page, whatever the picker
        /// shows.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            MixCircleViewModel.Instance.PageCmd.Execute("OPEN");
        }
    }
}
