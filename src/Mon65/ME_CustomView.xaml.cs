using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// Per-key custom (macro) lighting (mon65/mixEnter/ME_Custom.xaml under the per-key lighting page).
    /// </summary>
    public partial class ME_CustomView : Page
    {
        public ME_CustomView()
        {
            InitializeComponent();
            DataContext = ME_CustomViewModel.Instance;
            Loaded += (s, e) => ME_CustomViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_CustomViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
