/*
 * Connects the page to the shared MB_StreamViewModel instance: that instance becomes the
 * DataContext, the page's Loaded and Unloaded events run its commands, and cpStream binds to it.
 */
namespace RenraDex.Keyboard.LT64
{
    /// <summary>
    /// MB_StreamView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_StreamView
    {
        /// <summary>
        /// Page for the stream effect. The picker mirrors the shared view-model's stream colour
        /// in both directions.
        /// </summary>
        public MB_StreamView()
        {
            // Must run first: it creates the named elements, so cpStream is null before this call.
            InitializeComponent();
            DataContext = MB_StreamViewModel.Instance;
            Loaded += (s, e) => MB_StreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_StreamViewModel.Instance.UnloadedCmd.Execute(null);
            // Source is set explicitly, so this binding does not depend on DataContext; if the
            // path does not match a property, WPF reports a binding error instead of throwing.
            cpStream.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty,
                new System.Windows.Data.Binding
                {
                    Source = MB_StreamViewModel.Instance,
                    Path = new System.Windows.PropertyPath(@"StreamColor"),
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                    UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
                }
            );
        }

        private void sb_Normal_Completed(object sender, System.EventArgs e)
        {
            MixButtomViewModel.Instance.PageCmd.Execute(@"SUB_CLOSE_OVER");
        }
    }
}
