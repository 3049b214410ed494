using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// SK75's per-key lighting: the key grid (ME_list's cells and the key-table cells recording reaches, and the whole-board key), the mode selector, the key's colour, the sub-page frame.
    /// </summary>
    public partial class Enter_Page : Page
    {
        public Enter_Page()
        {
            InitializeComponent();
            DataContext = MixEnterViewModel.Instance;
            Loaded += (s, e) => MixEnterViewModel.Instance.LoadedCmd.Execute(gdKB);
            Unloaded += (s, e) => MixEnterViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
