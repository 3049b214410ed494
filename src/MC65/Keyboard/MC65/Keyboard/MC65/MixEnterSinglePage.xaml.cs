using System.Windows.Controls;

namespace RenraDex.Keyboard.MC65
{
    public partial class MixEnterSinglePage : Page
    {
        public MixEnterSinglePage()
        {
            InitializeComponent();
            DataContext = ME_SingleViewModel.Instance;
            Loaded += (s, e) => ME_SingleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_SingleViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
