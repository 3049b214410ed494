using System.Windows.Controls;

namespace RenraDex.Keyboard.LT67
{
    public partial class MB_MobaView : Page
    {
        public MB_MobaView()
        {
            InitializeComponent();
            DataContext = MB_MobaViewModel.Instance;
            Loaded += (s, e) => MB_MobaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_MobaViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
