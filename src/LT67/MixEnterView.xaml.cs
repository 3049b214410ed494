/*
 * Hosts the mix-entry page around the MixEnterViewModel singleton. On load it hands the model the
 * gdKB element, and on unload it runs the model's unload command. Brightness and the entire toggle
 * bind two-way to NavigationViewModel instead, so those values are kept there. A navigating
 * handler lets only new navigations through.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Navigation;

namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// MixEnterView.xaml 的交互逻辑
    /// </summary>
    public partial class MixEnterView : Page
    {
        public MixEnterView()
        {
            InitializeComponent();
            DataContext = MixEnterViewModel.Instance;
            // gdKB is passed as the command parameter here, unlike the sub-pages, which pass null.
            Loaded += (s, e) => MixEnterViewModel.Instance.LoadedCmd.Execute(gdKB);
            Unloaded += (s, e) => MixEnterViewModel.Instance.UnloadedCmd.Execute(null);
            sldBright.SetBinding(Slider.ValueProperty, new System.Windows.Data.Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.Bright)),
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
            cbEntire.SetBinding(ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding()
            {
                Source = NavigationViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(NavigationViewModel.Instance.MixEnterEntire)),
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
        }

        private void Frm_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Back, Forward and Refresh are cancelled, so the frame changes only through fresh
            // navigation and never through journal history.
            if (e.NavigationMode != NavigationMode.New) e.Cancel = true;
        }
    }
}
