using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Circle effect page of MC_BlinkViewModel, in Circle_Page's frame.
    /// </summary>
    public partial class MixCircle_BlinkView : Page
    {
        public MixCircle_BlinkView()
        {
            InitializeComponent();
            DataContext = MC_BlinkViewModel.Instance;
            Loaded += (s, e) => MC_BlinkViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_BlinkViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
