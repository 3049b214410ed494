using System.Windows.Controls;

namespace RenraDex.Keyboard.MOON65
{
    public partial class MC_StreamControl : Page
    {
        public MC_StreamControl()
        {
            InitializeComponent();
            DataContext = MC_StreamViewModel.Instance;
            Loaded += (s, e) => MC_StreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_StreamViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
