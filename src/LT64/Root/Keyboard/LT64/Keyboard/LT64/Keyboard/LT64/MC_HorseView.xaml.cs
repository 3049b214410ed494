using System.Windows.Controls;

namespace RenraDex.Keyboard.LT64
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
