using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64SE
{
    public partial class MT_NormallyPage : Page
    {
        public MT_NormallyPage()
        {
            InitializeComponent();
            DataContext = MT_NormallyViewModel.Instance;
            Loaded += (s, e) => MT_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MT_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
