using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MixTopView : Page
    {
        public MixTopView()
        {
            InitializeComponent();
            DataContext = MixTopViewModel.Instance;
            Loaded += (s, e) => MixTopViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => MixTopViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
