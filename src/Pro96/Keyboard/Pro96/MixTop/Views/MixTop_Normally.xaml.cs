using System.Windows.Controls;

namespace RenraDex.Keyboard.Pro96
{
    public partial class MixTop_Normally : Page
    {
        public MixTop_Normally()
        {
            InitializeComponent();
            DataContext = MT_NormallyViewModel.Instance;
            Loaded += (s, e) => MT_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MT_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
