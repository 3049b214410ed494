/*
 * Code-behind for the key-layer page. It binds to the shared KeyLayerViewModel and runs its Loaded
 * and Unloaded commands with no parameter. Its jumpOut handler has FullKeyProgViewModel page to
 * NAV_PARENT.
 */
using System;
using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// KeyLayerView.xaml 的交互逻辑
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

        private void jumpOut(object sender, EventArgs e)
        {
            FullKeyProgViewModel.Instance.PageCmd_Execute(NavigationViewModel.NAV_PARENT);
        }
    }
}
