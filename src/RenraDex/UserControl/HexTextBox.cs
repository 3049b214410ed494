using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.UserControl
{
    /// <summary>A text box for a hexadecimal ID: it takes hex digits only.</summary>
    public class HexTextBox : TextBox
    {
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            foreach (char c in e.Text)
            {
                if (!Uri.IsHexDigit(c))
                {
                    e.Handled = true;
                    return;
                }
            }
            base.OnPreviewTextInput(e);
        }
    }
}
