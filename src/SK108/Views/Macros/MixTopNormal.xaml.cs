using System.Windows.Controls;

namespace RenraDex.Keyboard.SK108
{
    public partial class MT_NormallyView : Page
    {
        public MT_NormallyView()
        {
            InitializeComponent();
            DataContext = MT_NormallyViewModel.Instance;
            Loaded += (s, e) => MT_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MT_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
