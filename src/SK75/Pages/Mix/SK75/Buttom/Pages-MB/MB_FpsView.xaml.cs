using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Backlight effect page of MB_FpsViewModel, in MB_Page's frame.
    /// </summary>
    public partial class MB_FpsView : Page
    {
        public MB_FpsView()
        {
            InitializeComponent();
            DataContext = MB_FpsViewModel.Instance;
            Loaded += (s, e) => MB_FpsViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_FpsViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
