using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Backlight effect page of MB_DonutViewModel, in MB_Page's frame.
    /// </summary>
    public partial class MB_DonutView : Page
    {
        public MB_DonutView()
        {
            InitializeComponent();
            DataContext = MB_DonutViewModel.Instance;
            Loaded += (s, e) => MB_DonutViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_DonutViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
