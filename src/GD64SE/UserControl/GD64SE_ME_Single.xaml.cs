using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64SE
{
    public partial class GD64SE_ME_Single : Page
    {
        public GD64SE_ME_Single()
        {
            InitializeComponent();
            DataContext = ME_SingleViewModel.Instance;
            Loaded += (s, e) => ME_SingleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_SingleViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
