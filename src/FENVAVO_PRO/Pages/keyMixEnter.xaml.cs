using System.Windows.Controls;

namespace RenraDex.Keyboard.FENVAVO_PRO
{
    public partial class keyMixEnter : Page
    {
        public keyMixEnter()
        {
            InitializeComponent();
            DataContext = MixEnterViewModel.Instance;
            Loaded += (s, e) => MixEnterViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MixEnterViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
