using System.Windows.Controls;

namespace RenraDex.Keyboard.ID68
{
    public partial class MC_HorsePage : Page
    {
        public MC_HorsePage()
        {
            InitializeComponent();
            DataContext = MC_HorseViewModel.Instance;
            Loaded += (s, e) => MC_HorseViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_HorseViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
