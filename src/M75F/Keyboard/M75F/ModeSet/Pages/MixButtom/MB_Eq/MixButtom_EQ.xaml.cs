using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MixButtom_EQView : Page
    {
        public MixButtom_EQView()
        {
            InitializeComponent();
            DataContext = MB_EqViewModel.Instance;
            Loaded += (s, e) => MB_EqViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_EqViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
