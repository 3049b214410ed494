/*
 * Code-behind for a page backed by the MC_BlinkViewModel singleton: its Loaded and Unloaded events
 * run the model's commands, a color panel edits BlinkColor, and the end of an animation sends OPEN
 * to the mix-circle model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace RenraDex.Keyboard.SK108
{
    /// <summary>
    /// MC_BlinkView.xaml 的交互逻辑
    /// </summary>
    public partial class MC_BlinkView : Page
    {
        public MC_BlinkView()
        {
            InitializeComponent();
            DataContext = MC_BlinkViewModel.Instance;
            Loaded += (s, e) => MC_BlinkViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_BlinkViewModel.Instance.UnloadedCmd.Execute(null);
            // The singleton is named as Source. TwoWay with PropertyChanged pushes each brush
            // change in the panel into BlinkColor immediately, and model changes flow back into
            // the panel.
            this.cpBlink.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty, new Binding() { Source = MC_BlinkViewModel.Instance, Path = new PropertyPath(nameof(MC_BlinkViewModel.BlinkColor)), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        }

        /// <summary>
        /// When the fade-in ends, this hands OPEN to the mix circle PageCmd.
        /// </summary>
        private void MC_ApmBreath_Completeed(object sender, EventArgs e)
        {
            MixCircleViewModel.Instance.PageCmd.Execute("OPEN");
        }
    }
}
