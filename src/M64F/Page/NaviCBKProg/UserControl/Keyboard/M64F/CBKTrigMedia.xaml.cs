using System.Windows.Controls;

namespace RenraDex.Keyboard.M64F
{
    public partial class CBKTrigMedia : Page
    {
        public CBKTrigMedia()
        {
            InitializeComponent();
            DataContext = CBKMediaViewModel.Instance;
            Loaded += (s, e) => CBKMediaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKMediaViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
