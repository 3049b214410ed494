using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MC_BlinkView : Page
    {
        public MC_BlinkView()
        {
            InitializeComponent();
            DataContext = MC_BlinkViewModel.Instance;
            Loaded += (s, e) => MC_BlinkViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_BlinkViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
