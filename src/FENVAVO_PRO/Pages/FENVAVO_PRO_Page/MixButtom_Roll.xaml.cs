using System.Windows.Controls;

namespace RenraDex.Keyboard.FENVAVO_PRO
{
    public partial class MixButtom_Roll : Page
    {
        public MixButtom_Roll()
        {
            InitializeComponent();
            DataContext = MB_RollViewModel.Instance;
            Loaded += (s, e) => MB_RollViewModel.Instance.LoadedCmd.Execute(gdLed);
            Unloaded += (s, e) => MB_RollViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
