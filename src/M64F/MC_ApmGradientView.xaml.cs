using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.M64F
{
    /// <summary>
    /// MC_ApmGradientView.xaml 的交互逻辑
    /// </summary>
    public partial class MC_ApmGradientView : Page
    {
        public MC_ApmGradientView()
        {
            InitializeComponent();
            DataContext = MC_ApmGradientViewModel.Instance;
            Loaded += (s, e) => MC_ApmGradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmGradientViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// Runs each time the ApmGradientMC storyboard completes, executing the SUB_CLOSE_OVER page
        /// command.
        /// </summary>
        private void ApmGradientMC_Completed(object sender, EventArgs e)
        {
            MixCircleViewModel.Instance.PageCmd.Execute("SUB_CLOSE_OVER");
        }
    }
}
