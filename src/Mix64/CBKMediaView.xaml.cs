/*
 * Code-behind for a page that binds to the shared CBKMediaViewModel and relays its load and unload
 * events to that view model's commands. A separate unload handler also sends a close notice to
 * ComboKeyProgViewModel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.CodeDom.Compiler;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace RenraDex.Keyboard.Mix64
{
    /// <summary>
    /// CBKMediaView.xaml 
    /// </summary>
    public partial class CBKMediaView :  Page
    {
        public CBKMediaView()
        {
            InitializeComponent();
            // Every page instance binds to whatever CBKMediaViewModel.Instance returns at
            // construction time.
            DataContext = CBKMediaViewModel.Instance;
            Loaded += (s, e) => CBKMediaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKMediaViewModel.Instance.UnloadedCmd.Execute(null);

        }
        private void gd_Unloaded(object sender, EventArgs e)
        {
            ComboKeyProgViewModel.Instance.PageCmd_Execute("SUB_CLOSE_OVER");
        }
    }
}
