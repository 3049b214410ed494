using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MixButtom_CrossView : Page
    {
        public MixButtom_CrossView()
        {
            InitializeComponent();
            DataContext = MB_CrossViewModel.Instance;
            Loaded += (s, e) => MB_CrossViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_CrossViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
