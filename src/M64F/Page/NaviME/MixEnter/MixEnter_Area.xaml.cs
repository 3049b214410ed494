using System.Windows.Controls;

namespace RenraDex.Keyboard.M64F
{
    public partial class MixEnter_Area : Page
    {
        public MixEnter_Area()
        {
            InitializeComponent();
            DataContext = ME_AreaViewModel.Instance;
            Loaded += (s, e) => ME_AreaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_AreaViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
