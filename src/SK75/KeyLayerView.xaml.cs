/*
 * Code-behind for a sub-page bound to the KeyLayerViewModel singleton. Its Loaded and Unloaded
 * events run that view model's commands.
 */
using System;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Interaction logic for KeyLayerView.xaml
    /// </summary>
    public partial class KeyLayerView : Page
    {
        public KeyLayerView()
        {
            InitializeComponent();
            DataContext = KeyLayerViewModel.Instance;
            Loaded += (s, e) => KeyLayerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => KeyLayerViewModel.Instance.UnloadedCmd.Execute(null);
        }
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // When the closing storyboard ends, this tells FullKeyProgViewModel the sub-page has
            // finished closing.
            FullKeyProgViewModel.Instance.PageCmd_Execute("SUB_CLOSE_OVER");
        }
    }
}
