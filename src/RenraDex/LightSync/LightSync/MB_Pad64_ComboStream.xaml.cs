using System.Windows.Controls;

namespace RenraDex.LightSync
{
    public partial class MB_Pad64_ComboStream : Page
    {
        public MB_Pad64_ComboStream()
        {
            InitializeComponent();
            DataContext = MB_Pad64_ComboStreamViewModel.Instance;
            Loaded += (s, e) => MB_Pad64_ComboStreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_Pad64_ComboStreamViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
