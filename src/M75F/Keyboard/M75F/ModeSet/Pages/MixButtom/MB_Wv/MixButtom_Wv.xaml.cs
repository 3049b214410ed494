using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MixButtom_WvView : Page
    {
        public MixButtom_WvView()
        {
            InitializeComponent();
            DataContext = MB_WvViewModel.Instance;
            Loaded += (s, e) => MB_WvViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_WvViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
