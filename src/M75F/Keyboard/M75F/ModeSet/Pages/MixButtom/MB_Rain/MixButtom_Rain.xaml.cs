using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MixButtom_RainView : Page
    {
        public MixButtom_RainView()
        {
            InitializeComponent();
            DataContext = MB_RainViewModel.Instance;
            Loaded += (s, e) => MB_RainViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_RainViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
