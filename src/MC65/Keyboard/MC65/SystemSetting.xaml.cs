using System.Windows.Controls;

namespace RenraDex.Keyboard.MC65
{
    public partial class SystemSettingView : Page
    {
        public SystemSettingView()
        {
            InitializeComponent();
            DataContext = NavigationViewModel.Instance;
        }
    }
}
