using System.Windows.Controls;

namespace RenraDex.Keyboard.MOON65
{
    public partial class MC_HorseControl : Page
    {
        public MC_HorseControl()
        {
            InitializeComponent();
            DataContext = MC_HorseViewModel.Instance;
            Loaded += (s, e) => MC_HorseViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_HorseViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
