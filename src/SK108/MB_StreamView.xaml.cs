using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK108
{
    /// <summary>
    /// MB_StreamView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_StreamView : Page
    {
        public MB_StreamView()
        {
            InitializeComponent();
            DataContext = MB_StreamViewModel.Instance;
            Loaded += (s, e) => MB_StreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_StreamViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// Called once the 0.5 s opacity animation completes. PageCmd gets OPEN.
        /// </summary>
        private void gdMB_Stream_Completeed(object sender, EventArgs e)
        {
            MixButtomViewModel.Instance.PageCmd.Execute("OPEN");
        }
    }
}
