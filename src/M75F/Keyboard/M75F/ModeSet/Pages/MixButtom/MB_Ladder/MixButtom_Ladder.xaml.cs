using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MixButtom_LadderView : Page
    {
        public MixButtom_LadderView()
        {
            InitializeComponent();
            DataContext = MB_LadderViewModel.Instance;
            Loaded += (s, e) => MB_LadderViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_LadderViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
