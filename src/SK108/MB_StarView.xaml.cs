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
        /// Fires when the half-second fade-in ends. "-1" sent to PageCmd returns to the mode list.
        /// </summary>
        private void gdMB_Completeed(object sender, EventArgs e)
        {
            MixButtomViewModel.Instance.PageCmd.Execute("-1");
        }
    }
}
