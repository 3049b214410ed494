using System.Windows.Controls;

namespace RenraDex.UserControl
{
    /// <summary>An entry of a page's left menu: a RadioButton.</summary>
    public class LeftMenuRadioButton : RadioButton
    {
    }
}
