using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MB_CrossPage : Page
    {
        public MB_CrossPage()
        {
            InitializeComponent();
            DataContext = MB_CrossViewModel.Instance;
            Loaded += (s, e) => MB_CrossViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_CrossViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
