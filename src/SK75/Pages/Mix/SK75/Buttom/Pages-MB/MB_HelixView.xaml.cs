using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Backlight effect page of MB_HelixViewModel, in MB_Page's frame.
    /// </summary>
    public partial class MB_HelixView : Page
    {
        public MB_HelixView()
        {
            InitializeComponent();
            DataContext = MB_HelixViewModel.Instance;
            Loaded += (s, e) => MB_HelixViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_HelixViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
