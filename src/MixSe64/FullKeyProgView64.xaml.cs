using RenraDex.Keyboard.MixSe64;
using RenraDex.Utility;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using System.IO;

namespace RenraDex.Keyboard.MixSe64
{
    /// <summary>
    /// FullKeyProgView64.xaml 的交互逻辑
    /// </summary>
    public partial class FullKeyProgView : Page
    {
        public FullKeyProgView()
        {
            this.InitializeComponent();
            DataContext = FullKeyProgViewModel.Instance;
            Loaded += (s, e) => FullKeyProgViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => FullKeyProgViewModel.Instance.UnloadedCmd.Execute(null);
            // The Windows lock label shows only while NavigationViewModel.Instance.IsWinLock is
            // true. When it is false, the converter collapses the label. The binding is one-way,
            // from the shared view model.
            this.txtWinLock.SetBinding(Label.VisibilityProperty, new Binding
            {
                Source = NavigationViewModel.Instance,
                Path = new PropertyPath("IsWinLock"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new System.Windows.Controls.BooleanToVisibilityConverter(),
            });
        }
        
        private void frm_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // Only new navigations reach the inner frame. Back, forward and refresh are cancelled.
            if (e.NavigationMode != System.Windows.Navigation.NavigationMode.New)
            {
                e.Cancel = true;
            }
        }
    }
}
