/*
 * Makes the shared MB_WindViewModel instance the DataContext and the target of load and unload
 * commands, and binds cpWind's selected brush to its WindColor.
 */
namespace RenraDex.Keyboard.LT64
{
    /// <summary>
    /// MB_WindView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_WindView
    {
        public MB_WindView()
        {
            InitializeComponent();
            DataContext = MB_WindViewModel.Instance;
            Loaded += (s, e) => MB_WindViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_WindViewModel.Instance.UnloadedCmd.Execute(null);
            // The PropertyChanged trigger pushes each brush change from the picker into WindColor
            // at once; TwoWay mode also updates the picker when WindColor changes.
            cpWind.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty, new System.Windows.Data.Binding
            {
                Source = MB_WindViewModel.Instance,
                Path = new System.Windows.PropertyPath(@"WindColor"),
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
