using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MC_StarView : Page
    {
        public MC_StarView()
        {
            InitializeComponent();
            DataContext = MC_StarViewModel.Instance;
            Loaded += (s, e) => MC_StarViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_StarViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
