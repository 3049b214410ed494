using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK108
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
        /// OPEN goes to MixCircleViewModel, not MixButtomViewModel, once the 0.5 s
        /// fade-in completes.
        /// </summary>
        private void MC_ApmBreath_Completeed(object sender, EventArgs e)
        {
            MixCircleViewModel.Instance.PageCmd.Execute("OPEN");
        }
    }
}
