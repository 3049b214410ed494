using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Backlight effect page of MB_BumpViewModel, in MB_Page's frame.
    /// </summary>
    public partial class MB_BumpView : Page
    {
        public MB_BumpView()
        {
            InitializeComponent();
            DataContext = MB_BumpViewModel.Instance;
            Loaded += (s, e) => MB_BumpViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_BumpViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
