using System.Windows.Controls;

namespace RenraDex.Keyboard.MOON65
{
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
