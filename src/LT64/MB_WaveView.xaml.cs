/*
 * Wires the page to the shared MB_WaveViewModel instance. That instance is the DataContext and
 * runs its commands when the page loads and unloads, and cpWave's brush is kept two-way with
 * WaveColor.
 */
namespace RenraDex.Keyboard.LT64
{
    /// <summary>
    /// MB_WaveView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_WaveView
    {
        public MB_WaveView()
        {
            InitializeComponent();
            DataContext = MB_WaveViewModel.Instance;
            // Loaded can fire again after Unloaded, so each command may run more than once for one
            // page; each run gets a null parameter.
            Loaded += (s, e) => MB_WaveViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_WaveViewModel.Instance.UnloadedCmd.Execute(null);
            cpWave.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty, new System.Windows.Data.Binding
            {
                Source = MB_WaveViewModel.Instance,
                Path = new System.Windows.PropertyPath(@"WaveColor"),
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
        }

        private void sb_Normal_Completed(object sender, System.EventArgs e)
        {
            MixButtomViewModel.Instance.PageCmd.Execute(@"SUB_CLOSE_OVER");
        }
    }
}
