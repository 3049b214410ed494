using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MC_HorseView : Page
    {
        public MC_HorseView()
        {
            InitializeComponent();
            DataContext = MC_HorseViewModel.Instance;
            Loaded += (s, e) => MC_HorseViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_HorseViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
