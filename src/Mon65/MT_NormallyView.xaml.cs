using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// Light-strip colour sub-page (Keyboard/Mon65/MT_NormallyView.xaml under the light-strip page); the colour is the strip page's.
    /// </summary>
    public partial class MT_NormallyView : Page
    {
        public MT_NormallyView()
        {
            InitializeComponent();
            DataContext = MT_NormallyViewModel.Instance;
            Loaded += (s, e) => MT_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MT_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
