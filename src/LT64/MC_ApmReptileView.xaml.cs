/*
 * Connects a WPF page to the MC_ApmReptileViewModel singleton and runs its Loaded and Unloaded
 * commands with the page's lifetime. It ties the colour panel's selected brush to that view model,
 * and on storyboard completion asks MixCircleViewModel to switch pages.
 */
namespace RenraDex.Keyboard.LT64
{
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media.Animation;
    
    
    /// <summary>
    /// MC_ApmReptileView.xaml 的交互逻辑
    /// </summary>
    public partial class MC_ApmReptileView : Page
    {
        
        public MC_ApmReptileView()
        {
            this.InitializeComponent();
            DataContext = MC_ApmReptileViewModel.Instance;
            Loaded += (s, e) => MC_ApmReptileViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmReptileViewModel.Instance.UnloadedCmd.Execute(null);
            // This must come after InitializeComponent, which creates cpApmReptile. TwoWay with
            // PropertyChanged writes each brush picked in the panel straight to the view model
            // property named by the string-table entry.
            this.cpApmReptile.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty, new Binding()
            {
                Source = MC_ApmReptileViewModel.Instance, 
                Path = new System.Windows.PropertyPath(Messages.StringTable.GetString(32826)), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged 
            });
        }
        
        private void Storyboard_Completed(object sender, System.EventArgs e)
        {
            MixCircleViewModel.Instance.PageCmd.Execute(Messages.StringTable.GetString(16896));
        }
    }
}
