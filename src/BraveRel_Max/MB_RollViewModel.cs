/*
 * Lets the user pick one of three indicator LEDs, change its color, and queue that color into the
 * connected device's HID send buffer. LoadedCmd_Execute collects the three buttons from a Grid,
 * paints each from the colors stored in NavigationViewModel.Instance.mix_buttom.indicator, selects
 * index 0 and opens the page. KeyCmd_Execute moves the selection to another button. The selected
 * button is bound one-way to CurLedColor, so changing that property repaints it. PageThread_Proc
 * copies CurLedColor back into the stored color for the selected index and writes one row of the
 * 512-row send ring: fixed bytes, the index and the RGB bytes.
 */
using RenraDex.UserControl;
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace RenraDex.Keyboard.BraveRel_Max
{
    public class MB_RollViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance, created on the first read of Instance; the setter can
        /// replace it.
        /// </summary>
        static MB_RollViewModel mInstance;

        /// <summary>
        /// Buttons indexed by IndicatorIndex: slot 0 pairs with the stored num color, 1 with caps
        /// and 2 with slk. LoadedCmd_Execute fills it.
        /// </summary>
        public UserControl.MixTopKeyboardButton[] indicator;
        /// <summary>
        /// The button currently bound to CurLedColor; it is null between CurLed_ClearBinding and
        /// the next selection.
        /// </summary>
        public UserControl.MixTopKeyboardButton curLed;
        /// <summary>
        /// Index of the selected LED, 0 to 2. It chooses the slot the CurLedColor setter repaints,
        /// the stored color PageThread_Proc updates, and the value written to byte 7 of each row.
        /// </summary>
        private byte curIndex = 0;
        private SolidColorBrush curLedColor;

        public MB_RollViewModel()
        {
            KeyCmd = new Helpers.RelayCommand(KeyCmd_Execute);
        }

        public static MB_RollViewModel Instance
        {
            get { if (mInstance == null) { mInstance = new MB_RollViewModel(); } return mInstance; }
            set { mInstance = value; }
        }

        public int RollSpeed => 1;

        public SolidColorBrush CurLedColor
        {
            get { return curLedColor; }
            set
            {
                // SolidColorBrush has no equality operator, so this compares references: a new
                // brush with the same color still counts as a change, repaints the button and
                // increments newTaskID.
                if (curLedColor != value)
                {
                    curLedColor = value;
                    // Writes the button directly, not only through the binding set in
                    // CurLed_SetBinding, so the slot is repainted even while no binding is active.
                    // indicator must already be filled by LoadedCmd_Execute.
                    indicator[curIndex].LedColor = value;
                    OnPropertyChanged(nameof(CurLedColor));
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // The parameter must be a Grid whose children are all MixTopKeyboardButton with
            // IndicatorIndex 0 to 2. The foreach casts each child, so any other child type throws,
            // and an index outside 0 to 2 overruns the three slots. If two children share an
            // index, the later one is kept.
            indicator = new UserControl.MixTopKeyboardButton[3];
            foreach (UserControl.MixTopKeyboardButton led in (parameter as Grid).Children)
            {
                indicator[led.IndicatorIndex] = led;
                switch (led.IndicatorIndex)
                {
                    // Each case paints the button from its stored RGB, so the page opens showing
                    // the saved colors.
                    case 0:
                        led.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(
                            NavigationViewModel.Instance.mix_buttom.indicator.num.r,
                            NavigationViewModel.Instance.mix_buttom.indicator.num.g,
                            NavigationViewModel.Instance.mix_buttom.indicator.num.b));
                        break;
                    case 1:
                        led.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(
                            NavigationViewModel.Instance.mix_buttom.indicator.caps.r,
                            NavigationViewModel.Instance.mix_buttom.indicator.caps.g,
                            NavigationViewModel.Instance.mix_buttom.indicator.caps.b));
                        break;
                    case 2:
                        led.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(
                            NavigationViewModel.Instance.mix_buttom.indicator.slk.r,
                            NavigationViewModel.Instance.mix_buttom.indicator.slk.g,
                            NavigationViewModel.Instance.mix_buttom.indicator.slk.b));
                        break;
                    default:
                        break;
                }

            }
            // The selection restarts at index 0 on every load; binding copies that button's brush
            // into CurLedColor before the page is opened.
            curIndex = 0;
            curLed = indicator[curIndex];
            CurLed_SetBinding();
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "open" matches OPEN. A name with no matching member
            // throws ArgumentException, and a null parameter throws ArgumentNullException.
            MB_RollPageCmd page = (MB_RollPageCmd)Enum.Parse(typeof(MB_RollPageCmd), (string)parameter, true);
            switch (page)
            {
                case MB_RollPageCmd.OPEN:
                    // PageThreadInit(30) runs only while tPage is null, so reopening after CLOSE
                    // reuses what the first OPEN created. mre.Set here pairs with mre.Reset in
                    // CLOSE.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    // 240 is the same value PageThread_Proc writes to byte 2 of each row.
                    NavigationViewModel.Instance.MB_Mode = 240;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_RollPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        private void CurLed_SetBinding()
        {
            // This must come before SetBinding. CurLedColor first takes the button's own brush, so
            // the binding starts from the color already shown and does not push the previous
            // selection's color onto the new button.
            CurLedColor = curLed.LedColor;
            // The binding is one-way, from CurLedColor to the button's LedColorProperty; the
            // button never writes back.
            curLed.SetBinding(MixTopKeyboardButton.LedColorProperty, new Binding()
            {
                Source = this,
                Path = new System.Windows.PropertyPath("CurLedColor"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        }

        public void CurLed_ClearBinding()
        {
            if (curLed != null)
            {
                // ClearBinding clears the property's value, which would return the button to its
                // default color. The last CurLedColor is therefore written back as a local value
                // so the button stays painted.
                BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.LedColorProperty);
                curLed.LedColor = CurLedColor;
                // Null marks that no button is bound, so the null check above turns a second call
                // into a no-op.
                curLed = null;
            }
        }

        public Helpers.RelayCommand KeyCmd { get; set; }
        /// <summary>
        /// Moves the selection to the clicked button passed as parameter. The old button is unbound
        /// first; otherwise it would stay bound and follow the new selection's color.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (CurPage != null) CurPage = null;
            CurLed_ClearBinding();

            curLed = parameter as MixTopKeyboardButton;
            // curIndex must change before CurLed_SetBinding, because the CurLedColor setter it
            // triggers repaints indicator[curIndex].
            curIndex = curLed.IndicatorIndex;
            switch (curIndex)
            {
                // Reloading the stored color onto the button lets CurLed_SetBinding copy the saved
                // value into CurLedColor. For example, clicking index 1 builds a brush from
                // caps.r, caps.g and caps.b, and that brush becomes CurLedColor.
                case 0:
                    curLed.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(
                        NavigationViewModel.Instance.mix_buttom.indicator.num.r,
                        NavigationViewModel.Instance.mix_buttom.indicator.num.g,
                        NavigationViewModel.Instance.mix_buttom.indicator.num.b));
                    break;
                case 1:
                    curLed.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(
                        NavigationViewModel.Instance.mix_buttom.indicator.caps.r,
                        NavigationViewModel.Instance.mix_buttom.indicator.caps.g,
                        NavigationViewModel.Instance.mix_buttom.indicator.caps.b));
                    break;
                case 2:
                    curLed.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(
                        NavigationViewModel.Instance.mix_buttom.indicator.slk.r,
                        NavigationViewModel.Instance.mix_buttom.indicator.slk.g,
                        NavigationViewModel.Instance.mix_buttom.indicator.slk.b));
                    break;
                default:
                    break;
            }

            CurLed_SetBinding();
        }

        /// <summary>
        /// Fills the row at writeAddr in the connected device's sendBuf: fixed bytes 0 to 2, the
        /// selected index in byte 7 and the RGB of CurLedColor in bytes 8 to 10. Then writeAddr
        /// advances.
        /// </summary>
        public override void PageThread_Proc()
        {
            // While conn_index is -1, nothing is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 240;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = curIndex;

                // Dispatcher.Invoke runs the lambda on the UI thread, where the brush can be read.
                // It returns only after the lambda finishes, so bytes 8 to 10 are in the row
                // before writeAddr advances below.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    switch (curIndex)
                    {
                        default:
                            break;
                        case 0:
                            // The stored color is updated before it is copied into the row, so the
                            // saved value and the sent bytes agree. LoadedCmd_Execute and
                            // KeyCmd_Execute read these fields back later.
                            NavigationViewModel.Instance.mix_buttom.indicator.num.r = CurLedColor.Color.R;
                            NavigationViewModel.Instance.mix_buttom.indicator.num.g = CurLedColor.Color.G;
                            NavigationViewModel.Instance.mix_buttom.indicator.num.b = CurLedColor.Color.B;

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mix_buttom.indicator.num.r;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mix_buttom.indicator.num.g;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,10] = NavigationViewModel.Instance.mix_buttom.indicator.num.b;
                            break;
                        case 1:
                            NavigationViewModel.Instance.mix_buttom.indicator.caps.r = CurLedColor.Color.R;
                            NavigationViewModel.Instance.mix_buttom.indicator.caps.g = CurLedColor.Color.G;
                            NavigationViewModel.Instance.mix_buttom.indicator.caps.b = CurLedColor.Color.B;

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mix_buttom.indicator.caps.r;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mix_buttom.indicator.caps.g;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,10] = NavigationViewModel.Instance.mix_buttom.indicator.caps.b;
                            break;
                        case 2:
                            NavigationViewModel.Instance.mix_buttom.indicator.slk.r = CurLedColor.Color.R;
                            NavigationViewModel.Instance.mix_buttom.indicator.slk.g = CurLedColor.Color.G;
                            NavigationViewModel.Instance.mix_buttom.indicator.slk.b = CurLedColor.Color.B;

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mix_buttom.indicator.slk.r;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mix_buttom.indicator.slk.g;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,10] = NavigationViewModel.Instance.mix_buttom.indicator.slk.b;
                            break;
                    }
                });

                // The ring holds 512 rows. After row 511, writeAddr wraps to 0: 511 + 1 = 512, and
                // 512 % 512 = 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
