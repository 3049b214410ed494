using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.ID68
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

        /// <summary>
        /// After the 0.3 s fade-in from Page.Loaded, runs OPEN on the circle page; each new Loaded
        /// repeats this.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // switch page
            MixCircleViewModel.Instance.PageCmd.Execute("OPEN");
        }
    }
}
