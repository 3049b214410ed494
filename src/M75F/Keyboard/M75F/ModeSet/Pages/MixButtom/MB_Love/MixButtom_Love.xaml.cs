using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MixButtom_LoveView : Page
    {
        public MixButtom_LoveView()
        {
            InitializeComponent();
            DataContext = MB_LoveViewModel.Instance;
            Loaded += (s, e) => MB_LoveViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_LoveViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
