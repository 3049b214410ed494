using System.Windows.Controls;

namespace RenraDex.Keyboard.FENVAVO_PRO
{
    public partial class MixButtom_Stream : Page
    {
        public MixButtom_Stream()
        {
            InitializeComponent();
            DataContext = MB_StreamViewModel.Instance;
            Loaded += (s, e) => MB_StreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_StreamViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
