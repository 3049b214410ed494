using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MixButtom_BlinkView : Page
    {
        public MixButtom_BlinkView()
        {
            InitializeComponent();
            DataContext = MB_BlinkViewModel.Instance;
            Loaded += (s, e) => MB_BlinkViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_BlinkViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
