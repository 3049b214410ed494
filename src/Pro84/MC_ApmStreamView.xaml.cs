/*
 * Connects the stream effect page to its singleton view model and lifecycle commands. It runs the
 * MixCircleViewModel page command with Constants.ZERO once the entry animation completes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.Pro84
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

        private void SB_StreamEntered_Completed(object sender, EventArgs e)
        {
            MixCircleViewModel.Instance.PageCmd.Execute(Constants.ZERO);
        }
    }
}
