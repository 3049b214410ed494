using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK108
{
    /// <summary>
    /// MB_WindView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_WindView : Page
    {
        public MB_WindView()
        {
            InitializeComponent();
            DataContext = MB_WindViewModel.Instance;
            Loaded += (s, e) => MB_WindViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_WindViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// Runs at the end of the 0.5 s fade-in and hands OPEN to PageCmd.
        /// </summary>
        private void gdMB_Stream_Completeed(object sender, EventArgs e)
        {
            MixButtomViewModel.Instance.PageCmd.Execute("OPEN");
        }
    }
}
