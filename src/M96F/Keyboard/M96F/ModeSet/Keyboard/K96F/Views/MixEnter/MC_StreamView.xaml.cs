using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MC_StreamView : Page
    {
        public MC_StreamView()
        {
            InitializeComponent();
            DataContext = MC_StreamViewModel.Instance;
            Loaded += (s, e) => MC_StreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_StreamViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
