using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MixButtom_RollView : Page
    {
        public MixButtom_RollView()
        {
            InitializeComponent();
            DataContext = MB_RollViewModel.Instance;
            Loaded += (s, e) => MB_RollViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_RollViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
