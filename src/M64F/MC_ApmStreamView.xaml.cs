using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.M64F
{
    /// <summary>
    /// MC_ApmStreamView.xaml 的交互逻辑
    /// </summary>
    public partial class MC_ApmStreamView : Page
    {
        public MC_ApmStreamView()
        {
            InitializeComponent();
            DataContext = MC_ApmStreamViewModel.Instance;
            Loaded += (s, e) => MC_ApmStreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmStreamViewModel.Instance.UnloadedCmd.Execute(null);
        }
        /// <summary>
        /// Called whenever the ApmStreamMC storyboard completes; each completion executes the
        /// SUB_CLOSE_OVER page command.
        /// </summary>
        private void ApmStreamMC_Completed(object sender, EventArgs e)
        {
            MixCircleViewModel.Instance.PageCmd.Execute("SUB_CLOSE_OVER");
        }
    }
}
