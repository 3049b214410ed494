using System.Windows.Controls;

namespace RenraDex.UserControl
{
    /// <summary>The list of the macro and remap pages: a ListView.</summary>
    public class MetroListView : ListView
    {
    }
}
