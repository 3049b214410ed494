using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK108
{
    /// <summary>
    /// MB_StarView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_StarView : Page
    {
        public MB_StarView()
        {
            InitializeComponent();
            DataContext = MB_StarViewModel.Instance;
            Loaded += (s, e) => MB_StarViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_StarViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// Fires when the half-second fade-in ends. OPEN is sent to PageCmd.
        /// </summary>
        private void gdMB_Completeed(object sender, EventArgs e)
        {
            MixButtomViewModel.Instance.PageCmd.Execute("OPEN");
        }
    }
}
