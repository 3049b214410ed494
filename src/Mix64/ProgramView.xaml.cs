using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix64
{
    public partial class ProgramView : Page
    {
        public ProgramView()
        {
            InitializeComponent();
            DataContext = FullKeyProgViewModel.Instance;
            Loaded += (s, e) => FullKeyProgViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => FullKeyProgViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
