using System.Windows.Controls;

namespace RenraDex.Keyboard.IFD68
{
    public partial class MB_StarView : Page
    {
        public MB_StarView()
        {
            InitializeComponent();
            DataContext = MB_StarViewModel.Instance;
            Loaded += (s, e) => MB_StarViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_StarViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
