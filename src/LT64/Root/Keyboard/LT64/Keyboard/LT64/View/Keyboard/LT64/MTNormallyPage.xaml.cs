using System.Windows.Controls;

namespace RenraDex.Keyboard.LT64
{
    public partial class MTNormallyPage : Page
    {
        public MTNormallyPage()
        {
            InitializeComponent();
            DataContext = MT_NormallyViewModel.Instance;
            Loaded += (s, e) => MT_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MT_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
