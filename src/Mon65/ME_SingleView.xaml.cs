using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// Single-key lighting (mon65/mixEnter/ME_Single.xaml under the per-key lighting page); the colour is the per-key page's.
    /// </summary>
    public partial class ME_SingleView : Page
    {
        public ME_SingleView()
        {
            InitializeComponent();
            DataContext = ME_SingleViewModel.Instance;
            Loaded += (s, e) => ME_SingleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_SingleViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
