using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// Interaction logic for MC_ApmStreamView.xaml
    /// </summary>
    public partial class MC_ApmStreamView : Page
    {
        #region Construction
        public MC_ApmStreamView()
        {
            InitializeComponent();
            DataContext = MC_ApmStreamViewModel.Instance;
            Loaded += (s, e) => MC_ApmStreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmStreamViewModel.Instance.UnloadedCmd.Execute(null);
        }
        #endregion

        /// <summary>
        /// Runs when the 0.3 s fade-in ends and runs OPEN on the circle page. Loaded can
        /// fire again, so this can repeat.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            MixCircleViewModel.Instance.PageCmd.Execute("OPEN");
        }
    }
}
