using System.Windows.Controls;

namespace RenraDex.Keyboard.MOON65
{
    public partial class MM_EqView : Page
    {
        public MM_EqView()
        {
            InitializeComponent();
            DataContext = MM_EqViewModel.Instance;
            Loaded += (s, e) => MM_EqViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MM_EqViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
