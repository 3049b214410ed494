using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class HorseView : Page
    {
        public HorseView()
        {
            InitializeComponent();
            DataContext = MC_HorseViewModel.Instance;
            Loaded += (s, e) => MC_HorseViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_HorseViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
