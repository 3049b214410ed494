using System.Windows.Controls;

namespace RenraDex.LightSync
{
    public partial class MB_Wind : Page
    {
        public MB_Wind()
        {
            InitializeComponent();
            DataContext = MB_WindViewModel.Instance;
            Loaded += (s, e) => MB_WindViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_WindViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
