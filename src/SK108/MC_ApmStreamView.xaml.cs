using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK108
{
    /// <summary>
    /// MC_ApmStreamView.xaml 的交互逻辑
    /// </summary>
    public partial class MC_ApmStreamView : Page
    {
        public MC_ApmStreamView()
        {
            InitializeComponent();  
            DataContext = MC_ApmStreamViewModel.Instance;
            Loaded += (s, e) => MC_ApmStreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmStreamViewModel.Instance.UnloadedCmd.Execute(null);
        }

        private void MC_ApmStream_Completeed(object sender, EventArgs e)
        {
            // After the half-second fade-in, OPEN goes to the mix circle PageCmd.
            MixCircleViewModel.Instance.PageCmd.Execute("OPEN");
        }
    }
}
