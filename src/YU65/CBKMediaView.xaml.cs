/*
 * Code-behind for a WPF page bound to the shared CBKMediaViewModel singleton, passing load and
 * unload on to its commands; when a storyboard finishes, it tells ComboKeyProgViewModel to open
 * its page.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace RenraDex.Keyboard.YU65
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

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // Calls PageCmd_Execute directly, so no CanExecute check runs first.
            ComboKeyProgViewModel.Instance.PageCmd_Execute("OPEN");
        }
    }
}
