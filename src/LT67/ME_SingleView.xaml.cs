using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// ME_SingleView.xaml 的交互逻辑
    /// </summary>
    public partial class ME_SingleView : Page
    {
        public ME_SingleView()
        {
            InitializeComponent();
            DataContext = ME_SingleViewModel.Instance;
            Loaded += (s, e) => ME_SingleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_SingleViewModel.Instance.UnloadedCmd.Execute(null);
            tb.SetBinding(ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding()
            {
                Source = MixEnterViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(MixEnterViewModel.Instance.IsCustomRGB)),
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
            // Bound to the same CustomColor as the area and custom pages, so changing pages keeps
            // the current colour.
            cpSingle.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty, new System.Windows.Data.Binding()
            {
                Source = MixEnterViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(MixEnterViewModel.Instance.CustomColor)),
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
        }

        /// <summary>
        /// Called when the storyboard begun on Loaded finishes, and runs OPEN every time the page loads.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            MixEnterViewModel.Instance.PageCmd_Execute("OPEN");
        }

    }
}
