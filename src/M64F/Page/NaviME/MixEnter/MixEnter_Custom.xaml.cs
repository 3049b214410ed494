using System.Windows.Controls;

namespace RenraDex.Keyboard.M64F
{
    public partial class MixEnter_Custom : Page
    {
        public MixEnter_Custom()
        {
            InitializeComponent();
            DataContext = ME_CustomViewModel.Instance;
            Loaded += (s, e) => ME_CustomViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_CustomViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
