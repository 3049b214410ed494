using System.Windows.Data;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.SK98
{
    /// <summary>
    /// The MixTop host as MT_NormallyViewModel reaches it: the LED being edited, whose bindings
    /// CLOSE drops (SK98 holds no MixTop grid of its own).
    /// </summary>
    public class MixTopViewModel : Helpers.ViewModelBase
    {
        static MixTopViewModel _Instance;
        public static MixTopViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MixTopViewModel();
                }
                return _Instance;
            }
        }

        public MixTopKeyboardButton curLed;

        /// <summary>
        /// Drops the bindings of the LED being edited; it keeps the values last shown.
        /// </summary>
        public void CurLed_ClearBinding()
        {
            if (curLed != null)
            {
                var color = curLed.LedColor;
                var mode = curLed.Mode;
                var actived = curLed.IsActived;
                BindingOperations.ClearAllBindings(curLed);
                curLed.LedColor = color;
                curLed.Mode = mode;
                curLed.IsActived = actived;
                curLed.IsChecked = false;
                curLed = null;
            }
        }
    }
}
