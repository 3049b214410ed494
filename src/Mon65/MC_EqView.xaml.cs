using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// Ring music EQ (Page/Keyboard/Mon65/MC/MC_Eq.xaml under the ring page).
    /// </summary>
    public partial class MC_EqView : Page
    {
        public MC_EqView()
        {
            InitializeComponent();
            DataContext = MC_EqViewModel.Instance;
            Loaded += (s, e) => MC_EqViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_EqViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
