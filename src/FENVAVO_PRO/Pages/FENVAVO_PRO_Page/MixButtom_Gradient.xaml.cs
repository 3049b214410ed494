using System.Windows.Controls;

namespace RenraDex.Keyboard.FENVAVO_PRO
{
    public partial class MixButtom_Gradient : Page
    {
        public MixButtom_Gradient()
        {
            InitializeComponent();
            DataContext = MB_GradientViewModel.Instance;
            Loaded += (s, e) => MB_GradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_GradientViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
