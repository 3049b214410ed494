using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;

namespace RenraDex.Keyboard.ID68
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

            // The TwoWay binding means a colour picked in the panel writes ApmReptileColor
            // at once, and changes made to it elsewhere repaint the panel.
            cpApmReptile.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty, new Binding()
            {
                Source = MC_ApmReptileViewModel.Instance,
                Path = new PropertyPath(nameof(MC_ApmReptileViewModel.ApmReptileColor)),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            });
        }

        /// <summary>
        /// Page.Loaded can fire again when the page is reloaded, which repeats both the fade and
        /// this OPEN.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // switch page
            MixCircleViewModel.Instance.PageCmd.Execute("OPEN");
        }
    }
}
