using System.Windows.Controls;

namespace RenraDex.Keyboard.MC65
{
    public partial class CBKProgView : Page
    {
        public CBKProgView()
        {
            InitializeComponent();
            DataContext = ComboKeyProgViewModel.Instance;
            Loaded += (s, e) => ComboKeyProgViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => ComboKeyProgViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
