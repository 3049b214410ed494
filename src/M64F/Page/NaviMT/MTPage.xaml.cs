using System.Windows.Controls;

namespace RenraDex.Keyboard.M64F
{
    public partial class MTPage : Page
    {
        public MTPage()
        {
            InitializeComponent();
            DataContext = MixTopViewModel.Instance;
            Loaded += (s, e) => MixTopViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => MixTopViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
