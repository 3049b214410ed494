using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MixButtom_GradientView : Page
    {
        public MixButtom_GradientView()
        {
            InitializeComponent();
            DataContext = MB_GradientViewModel.Instance;
            Loaded += (s, e) => MB_GradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_GradientViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
