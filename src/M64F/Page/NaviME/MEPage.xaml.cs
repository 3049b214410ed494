using System.Windows.Controls;

namespace RenraDex.Keyboard.M64F
{
    public partial class MEPage : Page
    {
        public MEPage()
        {
            InitializeComponent();
            DataContext = MixEnterViewModel.Instance;
            Loaded += (s, e) => MixEnterViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => MixEnterViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
