using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MixButtom_MobaView : Page
    {
        public MixButtom_MobaView()
        {
            InitializeComponent();
            DataContext = MB_MobaViewModel.Instance;
            Loaded += (s, e) => MB_MobaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_MobaViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
