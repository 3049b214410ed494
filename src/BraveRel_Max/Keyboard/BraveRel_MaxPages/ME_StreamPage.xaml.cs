using System.Windows.Controls;

namespace RenraDex.Keyboard.BraveRel_Max
{
    public partial class ME_StreamPage : Page
    {
        public ME_StreamPage()
        {
            InitializeComponent();
            DataContext = ME_StreamViewModel.Instance;
            Loaded += (s, e) => ME_StreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_StreamViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
