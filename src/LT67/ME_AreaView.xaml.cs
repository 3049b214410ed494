/*
 * Hosts the area colour page. It sets the page's data context to the shared ME_AreaViewModel
 * singleton and forwards load and unload to that model's commands. The toggle and colour panel
 * bind to MixEnterViewModel, so those settings are held there rather than in the page. When a
 * storyboard completes, the page asks MixEnterViewModel to run its OPEN page command.
 */
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// ME_AreaView.xaml 的交互逻辑
    /// </summary>
    public partial class ME_AreaView : Page
    {
        public ME_AreaView()
        {
            InitializeComponent();
            DataContext = ME_AreaViewModel.Instance;
            // The lambdas call the singleton, so every instance of this page drives the same
            // model's commands, always with a null parameter.
            Loaded += (s, e) => ME_AreaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_AreaViewModel.Instance.UnloadedCmd.Execute(null);
            // nameof yields just IsCustomRGB, which is resolved against Source. TwoWay with
            // PropertyChanged writes each toggle back to the model at once.
            tb.SetBinding(ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding()
            {
                Source = MixEnterViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(MixEnterViewModel.Instance.IsCustomRGB)),
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
            // This is the same MixEnterViewModel.CustomColor that the single and custom pages bind
            // to, so a colour picked here carries over when switching between them.
            cpArea.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty, new System.Windows.Data.Binding()
            {
                Source = MixEnterViewModel.Instance,
                Path = new System.Windows.PropertyPath(nameof(MixEnterViewModel.Instance.CustomColor)),
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            MixEnterViewModel.Instance.PageCmd_Execute("OPEN");
        }

    }
}
