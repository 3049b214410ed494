using System.Windows.Controls;

namespace RenraDex.Keyboard.Pro96
{
    public partial class ProgModePage : Page
    {
        public ProgModePage()
        {
            InitializeComponent();
            DataContext = ProgModeViewModel.Instance;
            Loaded += (s, e) => ProgModeViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => ProgModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
