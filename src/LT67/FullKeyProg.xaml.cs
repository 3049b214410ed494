using System.Windows.Controls;

namespace RenraDex.Keyboard.LT67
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
