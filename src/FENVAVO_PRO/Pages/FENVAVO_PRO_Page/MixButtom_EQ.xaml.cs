using System.Windows.Controls;

namespace RenraDex.Keyboard.FENVAVO_PRO
{
    public partial class MixButtom_EQ : Page
    {
        public MixButtom_EQ()
        {
            InitializeComponent();
            DataContext = MB_EqViewModel.Instance;
            Loaded += (s, e) => MB_EqViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_EqViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
