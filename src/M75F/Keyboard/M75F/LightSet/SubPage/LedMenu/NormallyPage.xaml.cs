using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class NormallyPageView : Page
    {
        public NormallyPageView()
        {
            InitializeComponent();
            DataContext = MT_NormallyViewModel.Instance;
            Loaded += (s, e) => MT_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MT_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
