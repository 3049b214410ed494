using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Backlight effect page of MB_CrossViewModel, in MB_Page's frame.
    /// </summary>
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
