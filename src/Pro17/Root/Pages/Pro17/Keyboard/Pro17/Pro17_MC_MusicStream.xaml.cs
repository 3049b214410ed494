using System.Windows.Controls;

namespace RenraDex.Keyboard.Pro17
{
    public partial class MC_MusicStreamPage : Page
    {
        public MC_MusicStreamPage()
        {
            InitializeComponent();
            DataContext = MC_StreamViewModel.Instance;
            Loaded += (s, e) => MC_StreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_StreamViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
