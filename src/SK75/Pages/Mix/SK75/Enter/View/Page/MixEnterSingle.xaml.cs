using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Per-key lighting sub-page of ME_SingleViewModel: SAVE stores the key's mode and colour set on Enter_Page.
    /// </summary>
    public partial class MixEnterSingle : Page
    {
        public MixEnterSingle()
        {
            InitializeComponent();
            DataContext = ME_SingleViewModel.Instance;
            Loaded += (s, e) => ME_SingleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_SingleViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
