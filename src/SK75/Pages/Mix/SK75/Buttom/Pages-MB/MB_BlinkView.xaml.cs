using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Backlight effect page of MB_BlinkViewModel, in MB_Page's frame.
    /// </summary>
    public partial class MB_BlinkView : Page
    {
        public MB_BlinkView()
        {
            InitializeComponent();
            DataContext = MB_BlinkViewModel.Instance;
            Loaded += (s, e) => MB_BlinkViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_BlinkViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
