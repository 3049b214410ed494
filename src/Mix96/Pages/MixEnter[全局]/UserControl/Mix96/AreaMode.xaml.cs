using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix96
{
    public partial class AreaMode : Page
    {
        public AreaMode()
        {
            InitializeComponent();
            DataContext = ME_AreaViewModel.Instance;
            Loaded += (s, e) => ME_AreaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_AreaViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
