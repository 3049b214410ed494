using System.Windows.Controls;

namespace RenraDex.Keyboard.MOON65
{
    public partial class MC_StarControl : Page
    {
        public MC_StarControl()
        {
            InitializeComponent();
            DataContext = MC_StarViewModel.Instance;
            Loaded += (s, e) => MC_StarViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_StarViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
