using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Key-LED sub-page of MT_NormallyViewModel, at the absolute Uri MixTopViewModel sets.
    /// </summary>
    public partial class SK75_MT_Normal : Page
    {
        public SK75_MT_Normal()
        {
            InitializeComponent();
            DataContext = MT_NormallyViewModel.Instance;
            Loaded += (s, e) => MT_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MT_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
