/*
 * Binds the page and cpWv to the shared MB_WvViewModel instance and runs that instance's commands
 * when the page loads and unloads.
 */
namespace RenraDex.Keyboard.LT64
{
    /// <summary>
    /// MB_WvView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_WvView
    {
        public MB_WvView()
        {
            InitializeComponent();
            // One instance serves every page object, so any state it holds persists after this
            // page unloads.
            DataContext = MB_WvViewModel.Instance;
            Loaded += (s, e) => MB_WvViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_WvViewModel.Instance.UnloadedCmd.Execute(null);
            cpWv.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty,
                new System.Windows.Data.Binding
                {
                    Source = MB_WvViewModel.Instance,
                    Path = new System.Windows.PropertyPath(@"WvColor"),
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                    UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
                }
            );
        }

        /// <summary>
        /// Has an event-handler signature; whenever it is invoked, it ignores sender and arguments
        /// and sends the fixed string SUB_CLOSE_OVER to the shared MixButtomViewModel page command.
        /// </summary>
        private void sb_Normal_Completed(object sender, System.EventArgs e)
        {
            MixButtomViewModel.Instance.PageCmd.Execute(@"SUB_CLOSE_OVER");
        }
    }
}
