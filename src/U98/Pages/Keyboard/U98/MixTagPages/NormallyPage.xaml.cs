using System.Windows.Controls;

namespace RenraDex.Keyboard.U98
{
    /// <summary>
    /// MixTop Frame: Keyboard/U98/MixTagPages/NormallyPage.xaml.
    /// </summary>
    public partial class MT_NormallyPage : Page
    {
        public MT_NormallyPage()
        {
            InitializeComponent();
            DataContext = MT_NormallyViewModel.Instance;
            Loaded += (s, e) => MT_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MT_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
