using System.Windows.Controls;

namespace RenraDex.Keyboard.MOON65
{
    public partial class MM_CPicView : Page
    {
        public MM_CPicView()
        {
            InitializeComponent();
            DataContext = MM_PicViewModel.Instance;
            Loaded += (s, e) => MM_PicViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MM_PicViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
