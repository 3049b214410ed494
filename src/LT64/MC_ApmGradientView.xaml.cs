/*
 * Connects a WPF page to the shared MC_ApmGradientViewModel singleton and runs its Loaded and
 * Unloaded commands with the page's lifetime. Its Storyboard_Completed handler asks
 * MixCircleViewModel to switch pages.
 */
namespace RenraDex.Keyboard.LT64
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using RenraDex.Keyboard.LT64;
    
    
    /// <summary>
    /// MC_ApmGradientView.xaml 的交互逻辑
    /// </summary>
    public partial class MC_ApmGradientView : Page
    {
        
        public MC_ApmGradientView()
        {
            this.InitializeComponent();
            DataContext = MC_ApmGradientViewModel.Instance;
            Loaded += (s, e) => MC_ApmGradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmGradientViewModel.Instance.UnloadedCmd.Execute(null);
        }
        
        private void Storyboard_Completed(object sender, System.EventArgs e)
        {
            // The page key passed to PageCmd comes from the string table. MC_ApmReptileView uses
            // the same lookup when its storyboard completes.
            MixCircleViewModel.Instance.PageCmd.Execute(Messages.StringTable.GetString(16896));
        }
    }
}
