using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Backlight effect page of MB_LadderViewModel, in MB_Page's frame.
    /// </summary>
    public partial class MB_LadderView : Page
    {
        public MB_LadderView()
        {
            InitializeComponent();
            DataContext = MB_LadderViewModel.Instance;
            Loaded += (s, e) => MB_LadderViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_LadderViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
