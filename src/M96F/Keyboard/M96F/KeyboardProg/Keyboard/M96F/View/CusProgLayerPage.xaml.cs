using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class CusProgLayerPage : Page
    {
        public CusProgLayerPage()
        {
            InitializeComponent();
            DataContext = KeyLayerViewModel.Instance;
            Loaded += (s, e) => KeyLayerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => KeyLayerViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
