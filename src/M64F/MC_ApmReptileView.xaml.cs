using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace RenraDex.Keyboard.M64F
{
    /// <summary>
    /// MC_ApmReptileView.xaml 的交互逻辑
    /// </summary>
    public partial class MC_ApmReptileView : Page
    {
        public MC_ApmReptileView()
        {
            InitializeComponent();
            DataContext = MC_ApmReptileViewModel.Instance;
            Loaded += (s, e) => MC_ApmReptileViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmReptileViewModel.Instance.UnloadedCmd.Execute(null);

            // Two-way, so a colour picked in the panel reaches ApmReptileColor at once, and a brush
            // set in the view model shows in the panel.
            cpApmReptile.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty,
                                new Binding
                                {
                                    Source = MC_ApmReptileViewModel.Instance,
                                    Path = new PropertyPath("ApmReptileColor"),
                                    Mode = BindingMode.TwoWay,
                                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                });
        }


        /// <summary>
        /// Same hand-back as the other effect pages: runs SUB_CLOSE_OVER on completion.
        /// </summary>
        private void ApmReptileMC_Completed(object sender, EventArgs e)
        {
            MixCircleViewModel.Instance.PageCmd.Execute("SUB_CLOSE_OVER");
        }
    }
}
