using System.Windows.Controls;

namespace RenraDex.Keyboard.IFD68
{
    public partial class MB_GradientView : Page
    {
        public MB_GradientView()
        {
            InitializeComponent();
            DataContext = MB_GradientViewModel.Instance;
            Loaded += (s, e) => MB_GradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_GradientViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
