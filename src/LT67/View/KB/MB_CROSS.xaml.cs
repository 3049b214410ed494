using System.Windows.Controls;

namespace RenraDex.Keyboard.LT67
{
    public partial class MB_CrossView : Page
    {
        public MB_CrossView()
        {
            InitializeComponent();
            DataContext = MB_CrossViewModel.Instance;
            Loaded += (s, e) => MB_CrossViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_CrossViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
