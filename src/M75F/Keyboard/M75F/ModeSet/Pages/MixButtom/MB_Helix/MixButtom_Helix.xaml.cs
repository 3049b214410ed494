using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MixButtom_HelixView : Page
    {
        public MixButtom_HelixView()
        {
            InitializeComponent();
            DataContext = MB_HelixViewModel.Instance;
            Loaded += (s, e) => MB_HelixViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_HelixViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
