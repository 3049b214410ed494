/*
 * Code-behind for a sub-page bound to the MediaModeViewModel singleton. Its Loaded and Unloaded
 * events run that view model's commands.
 */
using System;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Interaction logic for MediaModeView.xaml
    /// </summary>
    public partial class MediaModeView : Page
    {
        public MediaModeView()
        {
            InitializeComponent();
            DataContext = MediaModeViewModel.Instance;
            Loaded += (s, e) => MediaModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MediaModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // When the closing storyboard ends, this tells FullKeyProgViewModel the sub-page has
            // finished closing.
            FullKeyProgViewModel.Instance.PageCmd_Execute("SUB_CLOSE_OVER");
        }
    }
}
