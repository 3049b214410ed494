using System.Windows.Controls;

namespace RenraDex.Keyboard.BraveRel
{
    public partial class MB_GRADIENTPage : Page
    {
        public MB_GRADIENTPage()
        {
            InitializeComponent();
            DataContext = MB_GradientViewModel.Instance;
            Loaded += (s, e) => MB_GradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_GradientViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
