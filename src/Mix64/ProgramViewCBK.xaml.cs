using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix64
{
    public partial class ProgramViewCBK : Page
    {
        public ProgramViewCBK()
        {
            InitializeComponent();
            DataContext = ComboKeyProgViewModel.Instance;
            Loaded += (s, e) => ComboKeyProgViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => ComboKeyProgViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
