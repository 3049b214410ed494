using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.XKL68
{
    /// <summary>
    /// CBKMediaView.xaml 的交互逻辑
    /// </summary>
    public partial class CBKMediaView : Page
    {
        public CBKMediaView()
        {
            InitializeComponent();
            DataContext = CBKMediaViewModel.Instance;
            Loaded += (s, e) => CBKMediaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKMediaViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// Runs when the sbMedia storyboard ends. It clears the combo-key sub-page
        /// via SUB_CLOSE_OVER.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            ComboKeyProgViewModel.Instance.PageCmd_Execute("SUB_CLOSE_OVER");
        }
    }
}
