using System.Windows.Controls;

namespace RenraDex.Keyboard.IFD68
{
    public partial class ME_SinglePage : Page
    {
        public ME_SinglePage()
        {
            InitializeComponent();
            DataContext = ME_SingleViewModel.Instance;
            Loaded += (s, e) => ME_SingleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_SingleViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
