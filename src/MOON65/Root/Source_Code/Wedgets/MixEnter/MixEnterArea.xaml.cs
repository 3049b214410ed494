using System.Windows.Controls;

namespace RenraDex.Keyboard.MOON65
{
    public partial class MixEnterArea : Page
    {
        public MixEnterArea()
        {
            InitializeComponent();
            DataContext = ME_AreaViewModel.Instance;
            Loaded += (s, e) => ME_AreaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_AreaViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
