/*
 * Code-behind for the combo-key programming page. It binds to the ComboKeyProgViewModel singleton,
 * which the sub-pages also call to reopen this page, and it forwards Loaded and Unloaded to that
 * singleton's commands.
 */
using RenraDex.Keyboard.MixSe64;
using RenraDex.Utility;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.MixSe64
{
    /// <summary>
    /// ComboKeyProgView64.xaml 的交互逻辑
    /// </summary>
    public partial class ComboKeyProgView : Page
    {
        public ComboKeyProgView()
        {
            this.InitializeComponent();
            DataContext = ComboKeyProgViewModel.Instance;
            // The named key grid gdKeys is passed to LoadedCmd on each load. Unloaded sends null.
            Loaded += (s, e) => ComboKeyProgViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => ComboKeyProgViewModel.Instance.UnloadedCmd.Execute(null);
        }

        private void frm_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            
        }
    }
}
