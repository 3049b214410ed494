using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.ID68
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
        /// Fires when the 0.3 s fade-in started on Page.Loaded ends, then runs OPEN on the
        /// circle page.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // switch page
            MixCircleViewModel.Instance.PageCmd.Execute("OPEN");
        }
    }
}
