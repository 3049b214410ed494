using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// Mon65's per-key lighting page (RenraDex/Keyboard/Mon65/MixEnter.xaml): a cell per key at its row and column of the key table, and the whole-board cell.
    /// </summary>
    public partial class MixEnterView : Page
    {
        public MixEnterView()
        {
            InitializeComponent();
            DataContext = MixEnterViewModel.Instance;
            Loaded += (s, e) => MixEnterViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => MixEnterViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
