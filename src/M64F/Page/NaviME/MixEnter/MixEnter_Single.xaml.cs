using System.Windows.Controls;

namespace RenraDex.Keyboard.M64F
{
    public partial class MixEnter_Single : Page
    {
        public MixEnter_Single()
        {
            InitializeComponent();
            DataContext = ME_SingleViewModel.Instance;
            Loaded += (s, e) => ME_SingleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_SingleViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
