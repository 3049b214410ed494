using System.Windows.Controls;

namespace RenraDex.UserControl
{
    /// <summary>
    /// The sleep-time and brightness setter. The pages bind its RangeBase.ValueProperty; the arrow
    /// keys step it up and down.
    /// </summary>
    public class NumUpDown : Slider
    {
    }
}
