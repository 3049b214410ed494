using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MixButtom_FPSView : Page
    {
        public MixButtom_FPSView()
        {
            InitializeComponent();
            DataContext = MB_FpsViewModel.Instance;
            Loaded += (s, e) => MB_FpsViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_FpsViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
