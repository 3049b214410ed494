using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MixButtom_DonutView : Page
    {
        public MixButtom_DonutView()
        {
            InitializeComponent();
            DataContext = MB_DonutViewModel.Instance;
            Loaded += (s, e) => MB_DonutViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_DonutViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
