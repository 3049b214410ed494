using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Backlight effect page of MB_RotationViewModel, in MB_Page's frame.
    /// </summary>
    public partial class MB_RotationView : Page
    {
        public MB_RotationView()
        {
            InitializeComponent();
            DataContext = MB_RotationViewModel.Instance;
            Loaded += (s, e) => MB_RotationViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_RotationViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
