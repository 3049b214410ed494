using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MixButtom_BumpView : Page
    {
        public MixButtom_BumpView()
        {
            InitializeComponent();
            DataContext = MB_BumpViewModel.Instance;
            Loaded += (s, e) => MB_BumpViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_BumpViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
