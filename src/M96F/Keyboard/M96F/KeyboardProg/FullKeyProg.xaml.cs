using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class FullKeyProgView : Page
    {
        public FullKeyProgView()
        {
            InitializeComponent();
            DataContext = FullKeyProgViewModel.Instance;
            Loaded += (s, e) => FullKeyProgViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => FullKeyProgViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
