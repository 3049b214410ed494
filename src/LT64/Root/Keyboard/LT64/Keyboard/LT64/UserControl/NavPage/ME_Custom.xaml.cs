using System.Windows.Controls;

namespace RenraDex.Keyboard.LT64
{
    public partial class ME_CustomPage : Page
    {
        public ME_CustomPage()
        {
            InitializeComponent();
            DataContext = ME_SingleViewModel.Instance;
            Loaded += (s, e) => ME_SingleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_SingleViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
