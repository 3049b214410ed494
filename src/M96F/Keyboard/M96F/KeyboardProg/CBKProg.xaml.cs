using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class ComboKeyProgView : Page
    {
        public ComboKeyProgView()
        {
            InitializeComponent();
            DataContext = ComboKeyProgViewModel.Instance;
            Loaded += (s, e) => ComboKeyProgViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => ComboKeyProgViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
