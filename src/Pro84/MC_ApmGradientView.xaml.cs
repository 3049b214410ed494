/*
 * Connects the gradient effect page to its singleton view model and passes Loaded and Unloaded to
 * that model's commands. When the entry animation completes, it runs the MixCircleViewModel page
 * command with Constants.ZERO.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.Pro84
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

        private void SB_GradientEntered_Completed(object sender, EventArgs e)
        {
            MixCircleViewModel.Instance.PageCmd.Execute(Constants.ZERO);
        }
    }
}
