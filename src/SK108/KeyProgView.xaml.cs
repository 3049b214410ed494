using System.Windows.Controls;

namespace RenraDex.Keyboard.SK108
{
    public partial class KeyProgView : Page
    {
        public KeyProgView()
        {
            InitializeComponent();
            DataContext = FullKeyProgViewModel.Instance;
            Loaded += (s, e) => FullKeyProgViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => FullKeyProgViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
