using System.Windows.Controls;

namespace RenraDex.Keyboard.MC65
{
    public partial class MixEnterCustomPage : Page
    {
        public MixEnterCustomPage()
        {
            InitializeComponent();
            DataContext = ME_CustomViewModel.Instance;
            Loaded += (s, e) => ME_CustomViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_CustomViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
