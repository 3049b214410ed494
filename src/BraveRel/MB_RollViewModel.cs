/*
 * Edits the colours of three indicator LEDs shown as MixTopKeyboardButton controls, and queues the
 * selected LED's colour to the device. On load, the indicator array is filled from a Grid's
 * children, and each button is coloured from mix_buttom.indicator (num, caps, slk by index 0 to
 * 2). Button 0 is then selected. The selected button is one-way bound to CurLedColor, so colour
 * edits show on it at once. KeyCmd moves that binding to another button. PageThread_Proc copies
 * CurLedColor into the model slot of the selected index and writes a row with that index and
 * colour. Colour edits reach mix_buttom only through that copy.
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.BraveRel
{
    public class MB_RollViewModel : ViewModelBase
    {
        static MB_RollViewModel instance;
        /// <summary>
        /// Created on first read. Assigning null makes the next read create a new instance.
        /// </summary>
        public static MB_RollViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_RollViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Read-only, and always 1.
        /// </summary>
        public int RollSpeed
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// The button currently bound to CurLedColor. It is null after CurLed_ClearBinding until
        /// KeyCmd_Execute or LoadedCmd_Execute picks a new one.
        /// </summary>
        public MixTopKeyboardButton curLed;
        /// <summary>
        /// Index of the selected indicator (0 to 2). It chooses the array slot the CurLedColor
        /// setter paints and the model slot PageThread_Proc updates.
        /// </summary>
        byte curIndicator;
        public SolidColorBrush CurLedColor
        {
            get
            {
                return curLedColor;
            }
            // Brushes are compared by reference, so a new brush with the same colour still counts
            // as a change. The setter paints indicator[curIndicator] directly, so curIndicator
            // must already point at the intended button.
            set
            {
                if (curLedColor != value)
                {
                    curLedColor = value;
                    indicator[curIndicator].LedColor = value;
                    // Uses the same encoded name that CurLed_SetBinding binds to, which is what
                    // refreshes the bound button.
                    NotifyPropertyChanged(StringEncrytor.Encrypting((char)20808));
                    newTaskID++;
                }
            }
        }
        SolidColorBrush curLedColor;
        /// <summary>
        /// Three buttons indexed by their IndicatorIndex. Filled in LoadedCmd_Execute and null
        /// before that.
        /// </summary>
        public MixTopKeyboardButton[] indicator;

        public MB_RollViewModel()
        {
            // KeyCmd is wired to KeyCmd_Execute here. The selection logic therefore works only
            // after LoadedCmd_Execute has filled indicator.
            KeyCmd = new RelayCommand(KeyCmd_Execute);
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // The parameter must be a Grid whose children are all MixTopKeyboardButton controls
            // with IndicatorIndex 0 to 2. A non-Grid becomes null and throws on Children, another
            // child type fails the foreach cast, and any other index overflows the array.
            indicator = new MixTopKeyboardButton[3];
            foreach (MixTopKeyboardButton kbtn in (parameter as System.Windows.Controls.Grid).Children)
            {
                indicator[kbtn.IndicatorIndex] = kbtn;
                switch (kbtn.IndicatorIndex)
                {
                    case 0:
                        kbtn.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mix_buttom.indicator.num.r, NavigationViewModel.Instance.mix_buttom.indicator.num.g, NavigationViewModel.Instance.mix_buttom.indicator.num.b));
                        break;
                    case 1:
                        kbtn.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mix_buttom.indicator.caps.r, NavigationViewModel.Instance.mix_buttom.indicator.caps.g, NavigationViewModel.Instance.mix_buttom.indicator.caps.b));
                        break;
                    case 2:
                        kbtn.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mix_buttom.indicator.slk.r, NavigationViewModel.Instance.mix_buttom.indicator.slk.g, NavigationViewModel.Instance.mix_buttom.indicator.slk.b));
                        break;
                }
            }
            // Selects indicator 0 and binds it. This assumes the Grid supplied a button with index
            // 0, or curLed is null and CurLed_SetBinding throws.
            curIndicator = 0;
            curLed = indicator[curIndicator];
            CurLed_SetBinding();
            PageCmd.Execute(StringEncrytor.Encrypting((char)16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            MB_RollPageCmd page_Cmd = (MB_RollPageCmd)Enum.Parse(typeof(MB_RollPageCmd), parameter as string, true);
            switch (page_Cmd)
            {
                case MB_RollPageCmd.OPEN:
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = 0xf0;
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
            // Copies the button's own colour in before binding. The binding's first read then
            // gives that colour instead of the one left over from the previously selected button.
            CurLedColor = curLed.LedColor;
            // OneWay binding: changes flow from CurLedColor to the button, never back.
            curLed.SetBinding(MixTopKeyboardButton.LedColorProperty, new System.Windows.Data.Binding()
            {
                Source = this,
                Path = new System.Windows.PropertyPath(StringEncrytor.Encrypting((char)20808)),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
        }

        /// <summary>
        /// Clearing a binding drops the value it supplied. Writing CurLedColor back as a local
        /// value therefore keeps the button showing its last colour. Calling this with no current
        /// button does nothing.
        /// </summary>
        public void CurLed_ClearBinding()
        {
            if (curLed != null)
            {
                System.Windows.Data.BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.LedColorProperty);
                curLed.LedColor = CurLedColor;
                curLed = null;
            }
        }

        public RelayCommand KeyCmd { get; set; }
        public void KeyCmd_Execute(object parameter)
        {
            // Clears CurPage before switching the selected indicator.
            if (CurPage != null)
                CurPage = null;
            CurLed_ClearBinding();
            // The parameter must be a MixTopKeyboardButton. Anything else leaves curLed null and
            // throws on the next line.
            curLed = parameter as MixTopKeyboardButton;
            // curIndicator is updated before CurLed_SetBinding. The CurLedColor setter inside it
            // then paints the new button, not the old one.
            curIndicator = curLed.IndicatorIndex;
            // Reloads the button's colour from the stored model for its index. This discards any
            // unsent colour the button still displayed.
            switch (curIndicator)
            {
                case 0:
                    curLed.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mix_buttom.indicator.num.r, NavigationViewModel.Instance.mix_buttom.indicator.num.g, NavigationViewModel.Instance.mix_buttom.indicator.num.b));
                    break;
                case 1:
                    curLed.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mix_buttom.indicator.caps.r, NavigationViewModel.Instance.mix_buttom.indicator.caps.g, NavigationViewModel.Instance.mix_buttom.indicator.caps.b));
                    break;
                case 2:
                    curLed.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mix_buttom.indicator.slk.r, NavigationViewModel.Instance.mix_buttom.indicator.slk.g, NavigationViewModel.Instance.mix_buttom.indicator.slk.b));
                    break;
            }
            CurLed_SetBinding();
        }

        public override void PageThread_Proc()
        {
            // With conn_index at -1, neither the row nor the model is touched.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mix_buttom.mode;
                // Byte 7 carries the selected indicator index.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = curIndicator;
                // Dispatcher.Invoke runs the block on the application's UI thread and waits for
                // it. The brush is read where the UI code uses it, and bytes 8 to 10 are complete
                // before writeAddr advances.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    switch (curIndicator)
                    {
                        case 0:
                            // Only here does the edited colour reach the shared mix_buttom model.
                            // Bytes 8 to 10 are then taken from the model slot just written.
                            NavigationViewModel.Instance.mix_buttom.indicator.num.r = CurLedColor.Color.R;
                            NavigationViewModel.Instance.mix_buttom.indicator.num.g = CurLedColor.Color.G;
                            NavigationViewModel.Instance.mix_buttom.indicator.num.b = CurLedColor.Color.B;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mix_buttom.indicator.num.r;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mix_buttom.indicator.num.g;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.mix_buttom.indicator.num.b;
                            break;
                        case 1:
                            NavigationViewModel.Instance.mix_buttom.indicator.caps.r = CurLedColor.Color.R;
                            NavigationViewModel.Instance.mix_buttom.indicator.caps.g = CurLedColor.Color.G;
                            NavigationViewModel.Instance.mix_buttom.indicator.caps.b = CurLedColor.Color.B;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mix_buttom.indicator.caps.r;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mix_buttom.indicator.caps.g;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.mix_buttom.indicator.caps.b;
                            break;
                        case 2:
                            NavigationViewModel.Instance.mix_buttom.indicator.slk.r = CurLedColor.Color.R;
                            NavigationViewModel.Instance.mix_buttom.indicator.slk.g = CurLedColor.Color.G;
                            NavigationViewModel.Instance.mix_buttom.indicator.slk.b = CurLedColor.Color.B;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mix_buttom.indicator.slk.r;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mix_buttom.indicator.slk.g;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.mix_buttom.indicator.slk.b;
                            break;
                    }
                });
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Wraps the row index, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
