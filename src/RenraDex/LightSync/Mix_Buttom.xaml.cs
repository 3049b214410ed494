using System.Windows.Controls;

namespace RenraDex.LightSync
{
    public partial class Mix_Buttom : Page
    {
        public Mix_Buttom()
        {
            InitializeComponent();
            DataContext = MixButtomViewModel.Instance;
            Loaded += (s, e) => MixButtomViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MixButtomViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
