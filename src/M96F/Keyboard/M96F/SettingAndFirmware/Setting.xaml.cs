using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class SettingView : Page
    {
        public SettingView()
        {
            InitializeComponent();
            DataContext = NavigationViewModel.Instance;
        }
    }
}
