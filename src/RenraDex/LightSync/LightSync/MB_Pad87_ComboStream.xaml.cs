using System.Windows.Controls;

namespace RenraDex.LightSync
{
    public partial class MB_Pad87_ComboStream : Page
    {
        public MB_Pad87_ComboStream()
        {
            InitializeComponent();
        }
    }
}
