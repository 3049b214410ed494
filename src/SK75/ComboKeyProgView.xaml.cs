using System.Windows.Controls;
using System.Windows.Navigation;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Interaction logic for ComboKeyProgView.xaml
    /// </summary>
    public partial class ComboKeyProgView : Page
    {
        public ComboKeyProgView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Navigation handler for the inner frame; it cancels nothing, so back and forward are
        /// allowed here.
        /// </summary>
        private void frm_Navigating(object sender, NavigatingCancelEventArgs e)
        {
        }
    }
}
