using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Backlight effect page of MB_AssociateViewModel, in MB_Page's frame.
    /// </summary>
    public partial class MB_AssociateView : Page
    {
        public MB_AssociateView()
        {
            InitializeComponent();
            DataContext = MB_AssociateViewModel.Instance;
            Loaded += (s, e) => MB_AssociateViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_AssociateViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
