using System.Windows.Controls;

namespace RenraDex.UserControl
{
    /// <summary>
    /// The back caption of the sub-pages. A page starts its leave animation on its
    /// MouseLeftButtonDown, so it is a ContentControl: a ButtonBase would mark that event handled.
    /// </summary>
    public class DesButton : ContentControl
    {
    }
}
