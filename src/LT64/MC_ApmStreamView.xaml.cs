/*
 * Page that binds to the shared stream view model instance and runs its load and unload commands
 * as the page loads and unloads.
 */
using System;
using System.Windows.Controls;

namespace RenraDex.Keyboard.LT64
{
    public partial class MC_ApmStreamView : Page
    {
        public MC_ApmStreamView()
        {
            this.InitializeComponent();
            DataContext = MC_ApmStreamViewModel.Instance;
            Loaded += (s, e) => MC_ApmStreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmStreamViewModel.Instance.UnloadedCmd.Execute(null);
        }

        private void sb_Completed(object sender, EventArgs e)
        {
            // On completion, passes the stream view value to the mix circle page command to switch
            // pages.
            MixCircleViewModel.Instance.PageCmd.Execute(LT64KeyBoardMC.StreamView);
        }
    }
}
