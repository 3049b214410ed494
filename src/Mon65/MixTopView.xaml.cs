using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// Mon65's light-strip page (RenraDex/Keyboard/Mon65/MixTop.xaml): the 20 LEDs of the strip (row 0, columns 0-19), their mode and colour.
    /// </summary>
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
