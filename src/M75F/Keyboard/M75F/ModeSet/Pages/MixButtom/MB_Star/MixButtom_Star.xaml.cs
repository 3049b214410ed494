using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MixButtom_StarView : Page
    {
        public MixButtom_StarView()
        {
            InitializeComponent();
            DataContext = MB_StarViewModel.Instance;
            Loaded += (s, e) => MB_StarViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_StarViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
