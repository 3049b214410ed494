using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// Interaction logic for MC_ApmGradientView.xaml
    /// </summary>
    public partial class MC_ApmGradientView : Page
    {
        #region Construction
        public MC_ApmGradientView()
        {
            InitializeComponent();
            DataContext = MC_ApmGradientViewModel.Instance;
            Loaded += (s, e) => MC_ApmGradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmGradientViewModel.Instance.UnloadedCmd.Execute(null);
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
