using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Per-key lighting sub-page of ME_AreaViewModel: SAVE stores the key's mode and colour set on Enter_Page.
    /// </summary>
    public partial class MixEnterArea : Page
    {
        public MixEnterArea()
        {
            InitializeComponent();
            DataContext = ME_AreaViewModel.Instance;
            Loaded += (s, e) => ME_AreaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_AreaViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
