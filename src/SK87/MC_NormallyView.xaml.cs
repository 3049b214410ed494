/*
 * Backs a page with one shared view model, running its load and unload commands with the page and
 * binding the colour panel's selected brush two ways to the model's NormallyColor.
 */
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK87
{
    public partial class MC_NormallyView : Page
    {
        public MC_NormallyView()
        {
            InitializeComponent();
            DataContext = MC_NormallyViewModel.Instance;
            // The same view model instance serves every page created, so each showing of the page
            // runs its load command again.
            Loaded += (s, e) => MC_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_NormallyViewModel.Instance.UnloadedCmd.Execute(null);

            //绑定选择的颜色
            cpNormally.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty, new System.Windows.Data.Binding()
            {
                Source = MC_NormallyViewModel.Instance,
                Path = new PropertyPath("NormallyColor"),
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
        }

        private void Sb_Normally_Completed(object sender, System.EventArgs e)
        {
            // On completion, passes the SUB_CLOSE_OVER string to the mix-circle model's page
            // command.
            MixCircleViewModel.Instance.PageCmd.Execute("SUB_CLOSE_OVER");
        }
    }
}
