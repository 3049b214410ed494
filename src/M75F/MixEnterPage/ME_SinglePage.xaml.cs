using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class ME_SinglePageView : Page
    {
        public ME_SinglePageView()
        {
            InitializeComponent();
            DataContext = ME_SingleViewModel.Instance;
            Loaded += (s, e) => ME_SingleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_SingleViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
