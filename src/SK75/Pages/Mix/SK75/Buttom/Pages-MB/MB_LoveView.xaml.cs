using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Backlight effect page of MB_LoveViewModel, in MB_Page's frame.
    /// </summary>
    public partial class MB_LoveView : Page
    {
        public MB_LoveView()
        {
            InitializeComponent();
            DataContext = MB_LoveViewModel.Instance;
            Loaded += (s, e) => MB_LoveViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_LoveViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
