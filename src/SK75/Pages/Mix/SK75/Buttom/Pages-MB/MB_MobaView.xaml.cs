using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Backlight effect page of MB_MobaViewModel, in MB_Page's frame.
    /// </summary>
    public partial class MB_MobaView : Page
    {
        public MB_MobaView()
        {
            InitializeComponent();
            DataContext = MB_MobaViewModel.Instance;
            Loaded += (s, e) => MB_MobaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_MobaViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
