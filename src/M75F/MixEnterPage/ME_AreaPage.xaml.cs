using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class ME_AreaPageView : Page
    {
        public ME_AreaPageView()
        {
            InitializeComponent();
            DataContext = ME_AreaViewModel.Instance;
            Loaded += (s, e) => ME_AreaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_AreaViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
