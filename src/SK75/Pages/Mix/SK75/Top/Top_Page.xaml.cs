using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// SK75's key LEDs: the LED grid (ME_list's cells) and the two indicators, the mode selector, the LED's colour and scope, the sub-page frame.
    /// </summary>
    public partial class Top_Page : Page
    {
        public Top_Page()
        {
            InitializeComponent();
            DataContext = MixTopViewModel.Instance;
            Loaded += (s, e) => MixTopViewModel.Instance.LoadedCmd.Execute(gdKB);
            Unloaded += (s, e) => MixTopViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
