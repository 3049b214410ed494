using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class ME_CustomPageView : Page
    {
        public ME_CustomPageView()
        {
            InitializeComponent();
            DataContext = ME_CustomViewModel.Instance;
            Loaded += (s, e) => ME_CustomViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_CustomViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
