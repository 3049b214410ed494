using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MixButtom_NormallyView : Page
    {
        public MixButtom_NormallyView()
        {
            InitializeComponent();
            DataContext = MB_NormallyViewModel.Instance;
            Loaded += (s, e) => MB_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
