using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64S
{
    public partial class AP_MixEnter_SinglePage : Page
    {
        public AP_MixEnter_SinglePage()
        {
            InitializeComponent();
            DataContext = ME_SingleViewModel.Instance;
            Loaded += (s, e) => ME_SingleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_SingleViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
