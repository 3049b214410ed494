using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix96
{
    public partial class SingleMode : Page
    {
        public SingleMode()
        {
            InitializeComponent();
            DataContext = ME_SingleViewModel.Instance;
            Loaded += (s, e) => ME_SingleViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ME_SingleViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
