using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Backlight effect page of MB_RainViewModel, in MB_Page's frame.
    /// </summary>
    public partial class MB_RainView : Page
    {
        public MB_RainView()
        {
            InitializeComponent();
            DataContext = MB_RainViewModel.Instance;
            Loaded += (s, e) => MB_RainViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_RainViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
