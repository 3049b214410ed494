/*
 * Lets the user pick one of three indicator LEDs, recolor it, and send the chosen index and color
 * to the connected keyboard. LoadedCmd_Execute collects the three buttons from a Grid and paints
 * each from the colors stored in NavigationViewModel.Instance.mix_buttom.indicator. It then
 * selects index 0 and binds that button's LedColor one-way to CurLedColor, and KeyCmd_Execute
 * later moves that binding to whichever button is clicked. While the page is open, PageThread_Proc
 * fills one send-buffer record per call. LedColorChange, run on the UI thread, copies CurLedColor
 * back into the stored colors and into that same record.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Helpers;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.FENVAVO_PRO
{
    public class MB_RollViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance; it is created on the first read and can be replaced through
        /// the setter.
        /// </summary>
        private static MB_RollViewModel _instance;
        /// <summary>
        /// The button currently bound to CurLedColor; it is null between CurLed_ClearBinding and
        /// the next selection.
        /// </summary>
        public MixTopKeyboardButton curLed;
        /// <summary>
        /// Index of the selected LED (0 num, 1 caps, 2 slk in the branches below); it picks the
        /// stored color set in LedColorChange and is sent as byte 7 of each record.
        /// </summary>
        private byte _curledId;
        private SolidColorBrush _curLedColor;
        /// <summary>
        /// Three buttons indexed by their IndicatorIndex and filled in LoadedCmd_Execute;
        /// CurLedColor's setter writes through this array, so it must be filled before CurLedColor
        /// changes.
        /// </summary>
        public MixTopKeyboardButton[] indicator;

        public MB_RollViewModel()
        {
            // KeyCmd is built in the constructor, so it exists as soon as Instance is first read
            // and before the view binds to it.
            KeyCmd = new RelayCommand(KeyCmd_Execute);
        }

        #region 单例模式

        public static MB_RollViewModel Instance
        {
            get { return _instance ?? (_instance = new MB_RollViewModel()); }
            set { _instance = value; }
        }

        #endregion

        /// <summary>
        /// Constant; nothing in this class sends a roll speed, while the Star and Stream pages send
        /// their speeds in bytes 3 and 4.
        /// </summary>
        public int RollSpeed { get { return 1; } }

        public SolidColorBrush CurLedColor
        {
            get { return this._curLedColor; }
            set
            {
                // Brushes are compared by reference, so a new brush with the same color still
                // counts as a change and bumps newTaskID.
                if (this._curLedColor != value)
                {
                    _curLedColor = value;
                    // Pushes the new brush straight to the button at _curledId, so _curledId must
                    // point at a filled slot of indicator.
                    indicator[_curledId].LedColor = value;
                    RaisePropertyChanged("CurLedColor");
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// parameter must be a Grid whose every child is a MixTopKeyboardButton with IndicatorIndex
        /// 0 to 2; any other child or index makes the casts or the array indexing throw. The array
        /// is rebuilt on each load, so buttons from an earlier load are dropped.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            indicator = new MixTopKeyboardButton[3];
            foreach (var child in (parameter as Grid).Children)
            {
                // The slot comes from the button's IndicatorIndex, not its position in the Grid,
                // so children may appear in any order; two buttons with the same index leave only
                // the later one in the array.
                indicator[(child as MixTopKeyboardButton).IndicatorIndex] = (child as MixTopKeyboardButton);
                // Each button starts with the color last stored for its LED; for example,
                // IndicatorIndex 1 reads indicator.caps r, g and b.
                switch ((child as MixTopKeyboardButton).IndicatorIndex)
                {
                    case 0:
                        (child as MixTopKeyboardButton).LedColor = new SolidColorBrush(
                            Color.FromRgb(
                                NavigationViewModel.Instance.mix_buttom.indicator.num.r,
                                NavigationViewModel.Instance.mix_buttom.indicator.num.g,
                                NavigationViewModel.Instance.mix_buttom.indicator.num.b
                                )
                            );
                        break;
                    case 1:
                        (child as MixTopKeyboardButton).LedColor = new SolidColorBrush(
                            Color.FromRgb(
                                NavigationViewModel.Instance.mix_buttom.indicator.caps.r,
                                NavigationViewModel.Instance.mix_buttom.indicator.caps.g,
                                NavigationViewModel.Instance.mix_buttom.indicator.caps.b
                                )
                            );
                        break;
                    case 2:
                        (child as MixTopKeyboardButton).LedColor = new SolidColorBrush(
                            Color.FromRgb(
                                NavigationViewModel.Instance.mix_buttom.indicator.slk.r,
                                NavigationViewModel.Instance.mix_buttom.indicator.slk.g,
                                NavigationViewModel.Instance.mix_buttom.indicator.slk.b
                                )
                            );
                        break;
                }
            }

            // After every load LED 0 is the selected one, whatever was selected before.
            _curledId = (byte)0;
            curLed = indicator[_curledId];

            // Must follow the assignment of curLed, since Led_SetBinding reads curLed and binds
            // it.
            Led_SetBinding();

            // Opening comes last, so the page thread only runs once the indicators and the binding
            // are in place.
            this.PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" works; a name not in MB_RollPageCmd throws
            // ArgumentException, and a non-string parameter fails the cast.
            MB_RollPageCmd cmd = (MB_RollPageCmd)Enum.Parse(typeof(MB_RollPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_RollPageCmd.OPEN:
                    // The page thread is created once and reused by later OPENs, since CLOSE does
                    // not clear tPage.
                    if(tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    // Records this page's mode value in NavigationViewModel; the Star and Stream
                    // pages write their own values on OPEN.
                    NavigationViewModel.Instance.MB_Mode = 0xf0;
                    newTaskID++;
                    this.IsEnabled = true;
                    break;
                case MB_RollPageCmd.CLOSE:
                    // CLOSE only resets mre and disables the page; the thread and the LED binding
                    // stay as they are.
                    mre.Reset();
                    this.IsEnabled = false;
                    break;
            }
        }

        #region CurLed绑定

        /// <summary>
        /// The button's color is copied into CurLedColor before binding, so the binding's first
        /// value is the button's own color rather than the color left from the previously selected
        /// LED. Through the setter this also bumps newTaskID whenever the brush object differs.
        /// </summary>
        private void Led_SetBinding()
        {
            CurLedColor = curLed.LedColor;

            curLed.SetBinding(MixTopKeyboardButton.LedColorProperty,
                new Binding()
                {
                    Source = this,
                    Path = new PropertyPath("CurLedColor"),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
        }

        /// <summary>
        /// Does nothing when no LED is selected, so two calls in a row are harmless.
        /// </summary>
        public void CurLed_ClearBinding()
        {
            if (curLed != null)
            {
                BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.LedColorProperty);
                // After ClearBinding the property no longer takes its value from CurLedColor, so
                // the last bound color is written back as a local value to keep the button showing
                // it.
                curLed.LedColor = CurLedColor;
                curLed = null;
            }
        }
        #endregion

        public RelayCommand KeyCmd { get; set; }

        /// <summary>
        /// parameter is the clicked MixTopKeyboardButton. The old binding is cleared and its color
        /// pinned before curLed changes; the new button is then repainted from its stored color and
        /// bound. Example: clicking the button with IndicatorIndex 2 sets _curledId to 2, paints it
        /// from indicator.slk, and makes that brush CurLedColor.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (CurPage != null)
                CurPage = null;

            CurLed_ClearBinding();
            curLed = parameter as MixTopKeyboardButton;
            _curledId = (parameter as MixTopKeyboardButton).IndicatorIndex;
            // An index outside 0 to 2 matches no case, so the button keeps its current color and
            // is still bound below.
            switch (_curledId)
            {
                case 0:
                    curLed.LedColor = new SolidColorBrush(
                        Color.FromRgb(
                            NavigationViewModel.Instance.mix_buttom.indicator.num.r,
                            NavigationViewModel.Instance.mix_buttom.indicator.num.g,
                            NavigationViewModel.Instance.mix_buttom.indicator.num.b
                            )
                        );
                    break;
                case 1:
                    curLed.LedColor = new SolidColorBrush(
                        Color.FromRgb(
                            NavigationViewModel.Instance.mix_buttom.indicator.caps.r,
                            NavigationViewModel.Instance.mix_buttom.indicator.caps.g,
                            NavigationViewModel.Instance.mix_buttom.indicator.caps.b
                            )
                        );
                    break;
                case 2:
                    curLed.LedColor = new SolidColorBrush(
                        Color.FromRgb(
                            NavigationViewModel.Instance.mix_buttom.indicator.slk.r,
                            NavigationViewModel.Instance.mix_buttom.indicator.slk.g,
                            NavigationViewModel.Instance.mix_buttom.indicator.slk.b
                            )
                        );
                    break;
            }
            Led_SetBinding();
        }

        /// <summary>
        /// Runs on the page thread and does nothing while conn_index is -1. Each call fills the
        /// record at writeAddr: fixed bytes 0 and 1, the mode in byte 2, the selected LED in byte
        /// 7, and the color in bytes 8 to 10 through LedColorChange. Bytes 3 to 6 keep whatever
        /// that slot already held.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mix_buttom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = _curledId;
                // Dispatcher.Invoke waits for LedColorChange to finish, so bytes 8 to 10 land in
                // this same record before writeAddr advances. The brush is read on the UI thread
                // that owns it.
                Application.Current.Dispatcher.Invoke(new Action(LedColorChange));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The record index wraps at 512: 511 becomes 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Saves the current color into the stored set for _curledId, so a reload or a later KeyCmd
        /// shows it, and writes the same R, G and B into bytes 8 to 10 of the record at writeAddr.
        /// It indexes fastConnList with conn_index without checking it, relying on the -1 check in
        /// PageThread_Proc.
        /// </summary>
        private void LedColorChange()
        {
            switch (_curledId)
            {
                case 0:
                    // num
                    NavigationViewModel.Instance.mix_buttom.indicator.num.r = CurLedColor.Color.R;
                    NavigationViewModel.Instance.mix_buttom.indicator.num.g = CurLedColor.Color.G;
                    NavigationViewModel.Instance.mix_buttom.indicator.num.b = CurLedColor.Color.B;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mix_buttom.indicator.num.r;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mix_buttom.indicator.num.g;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.mix_buttom.indicator.num.b;
                    break;
                case 1:
                    // caps
                    NavigationViewModel.Instance.mix_buttom.indicator.caps.r = CurLedColor.Color.R;
                    NavigationViewModel.Instance.mix_buttom.indicator.caps.g = CurLedColor.Color.G;
                    NavigationViewModel.Instance.mix_buttom.indicator.caps.b = CurLedColor.Color.B;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mix_buttom.indicator.caps.r;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mix_buttom.indicator.caps.g;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.mix_buttom.indicator.caps.b;
                    break;
                case 2:
                    // slk
                    NavigationViewModel.Instance.mix_buttom.indicator.slk.r = CurLedColor.Color.R;
                    NavigationViewModel.Instance.mix_buttom.indicator.slk.g = CurLedColor.Color.G;
                    NavigationViewModel.Instance.mix_buttom.indicator.slk.b = CurLedColor.Color.B;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mix_buttom.indicator.slk.r;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mix_buttom.indicator.slk.g;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.mix_buttom.indicator.slk.b;
                    break;
            }
        }
    }
}
