using System.Windows.Controls;

namespace RenraDex.Keyboard.FENVAVO_PRO
{
    public partial class MixButtom_Star : Page
    {
        public MixButtom_Star()
        {
            InitializeComponent();
            DataContext = MB_StarViewModel.Instance;
            Loaded += (s, e) => MB_StarViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_StarViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
