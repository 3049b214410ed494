/*
 * Drives the mix-enter lighting editor for a 15-column by 5-row grid of key buttons plus one
 * whole-board button. On load it maps the buttons from the page's Grid and paints each one from
 * NavigationViewModel.Instance.mixEnter. Clicking a button makes it the current key and shows the
 * selector, whose commands lock, reset or save that key, or open a sub-page that saves later.
 * Lock, reset and save first change the shared mixEnter data, then fill one row of the connected
 * device's send buffer, advance its write index modulo 512 and lower
 * MainWindowViewModel.Instance.EnabledLevel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.SK68
{
    public class MixEnterViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Created on first read. Sub-pages and this class's own ME_Save reach the current key
        /// through it, and the setter can replace it.
        /// </summary>
        private static MixEnterViewModel _instance;
        public static MixEnterViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MixEnterViewModel();
                }
                return _instance;
            }
            set { _instance = value; }
        }

        public MixEnterViewModel()
        {
            // KeyCmd selects a button, RecUpDown toggles the whole-board tip, and KeyUpDown
            // records or reports key presses.
            KeyCmd = new Helpers.RelayCommand(KeyCmd_Execute);
            RecUpDown = new Helpers.RelayCommand(RecUpDown_Execute);
            KeyUpDown = new Helpers.RelayCommand(KeyUpDown_Execute);
        }

        #region --crl--
        public Helpers.RelayCommand RecUpDown { get; set; }

        /// <summary>
        /// The tip is shown while the parameter is "1" and hidden for any other value, but only
        /// while whole-board mode is on; otherwise the tip keeps its last state.
        /// </summary>
        public void RecUpDown_Execute(object parameter)
        {
            if (NavigationViewModel.Instance.MixEnterEntire)
            {
                if (parameter.ToString() == "1")
                {
                    IsEntireTipShow = true;
                }
                else
                {
                    IsEntireTipShow = false;
                }
            }
        }
        public Helpers.RelayCommand KeyUpDown { get; set; }

        /// <summary>
        /// Takes a comma-separated parameter of state, row and column.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            // While ME_CustomViewModel holds a hook, key events are recorded into it instead of
            // driving the tip.
            Hook hook = null;
            if (ME_CustomViewModel.Instance.hook != null)
            {
                hook = ME_CustomViewModel.Instance.hook;
            }

            // Only the recording path reads param[1] and param[2], so the tip path needs just the
            // state field.
            string[] param = parameter.ToString().Split(',');

            if (hook != null)
            {
                //连按宏录制
                byte keyState = Convert.ToByte(param[0]);
                byte rowNum = Convert.ToByte(param[1]);
                byte colNum = Convert.ToByte(param[2]);
                // Each event fills the slot at writeAddr with type 0, the hook's elapsed delay
                // cast to ushort, the state, the row and the column. writeAddr then advances and
                // wraps at MAX_PROG_STEP; if that were 100, a write at 99 would move the index
                // back to 0.
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = (ushort)hook.progTim.GetDelay();
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = keyState;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = rowNum;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = colNum;

                hook.clickKeyboardFIFO.writeAddr++;
                hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
            else
            {
                // The tip reacts only while CurPage is the custom page opened by PROG; "1" shows
                // it and any other state hides it.
                if (CurPage == new Uri("Keyboard/SK68/ME_Custom.xaml", UriKind.Relative))
                {
                    if (param[0] == "1")
                    {
                        ME_CustomViewModel.Instance.IsTipShow = true;
                    }
                    else
                    {
                        ME_CustomViewModel.Instance.IsTipShow = false;
                    }
                }
            }
        }

        /// <summary>
        /// Reads and writes the speed directly in the device configuration. A real change
        /// increments newTaskID, while writing the same value changes neither; no PropertyChanged
        /// is raised.
        /// </summary>
        public ushort MixEnterArgbSpeed
        {
            get { return NavigationViewModel.Instance.devCfg.meArgbSpeed; }
            set
            {
                if (NavigationViewModel.Instance.devCfg.meArgbSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meArgbSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as MixEnterArgbSpeed, applied to the spread speed field.
        /// </summary>
        public ushort MixEnterSpreadSpeed
        {
            get { return NavigationViewModel.Instance.devCfg.meSpreadSpeed; }
            set
            {
                if (NavigationViewModel.Instance.devCfg.meSpreadSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meSpreadSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        #endregion

        #region --out--

        /// <summary>
        /// The selector starts hidden; SelectorShow and SelectorRetake write it only when the
        /// visibility actually changes.
        /// </summary>
        private Thickness _selectorLocation;
        private System.Windows.Visibility _selectorVisible = Visibility.Hidden;
        public Thickness SelectorLocation
        {
            get { return _selectorLocation; }
            set
            {
                _selectorLocation = value;
                OnPropertyChanged("SelectorLocation");
            }

        }
        public Visibility SelectorVisible
        {
            get { return _selectorVisible; }
            set
            {
                _selectorVisible = value;
                OnPropertyChanged("SelectorVisible");
            }

        }

        /// <summary>
        /// FnMargin and AltMargin swap between these two fixed positions.
        /// </summary>
        private Thickness _fnMargin = new Thickness(481, 182, 0, 0);
        private Thickness _altMargin = new Thickness(528, 182, 0, 0);
        /// <summary>
        /// Exposes the current key's IsCustomRGB as 0 or 1, so ME_Save can store it straight into
        /// mixEnter bytes. Any nonzero byte set here becomes true. It reads Instance.curKey, so a
        /// key must be selected.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return Convert.ToByte(Instance.curKey.IsCustomRGB); }
            set { Instance.curKey.IsCustomRGB = Convert.ToBoolean(value); }
        }

        /// <summary>
        /// Exposes the current key's brush; ME_Save reads its R, G and B both for the stored data
        /// and for the queued command.
        /// </summary>
        public SolidColorBrush CustomColor
        {
            get { return Instance.curKey.CustomColor; }
            set { Instance.curKey.CustomColor = value; }
        }

        private bool _isEntireSelected;
        /// <summary>
        /// Set by KeyCmd_Execute: true while the whole-board button is the current key.
        /// </summary>
        public bool IsEntireSelected
        {
            get { return _isEntireSelected; }
            set
            {
                _isEntireSelected = value;
                OnPropertyChanged("IsEntireSelected");
            }
        }

        private bool _isEntireTipShow;
        public bool IsEntireTipShow
        {
            get { return _isEntireTipShow; }
            set
            {
                _isEntireTipShow = value;
                OnPropertyChanged("IsEntireTipShow");
            }
        }

        /// <summary>
        /// If RomVer ends in "1", Fn gets its own margin; for any other last character it gets the
        /// Alt margin. The value is computed on every read and raises no change notification.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(
                        NavigationViewModel.Instance.RomVer.Length - 1, 1) == "1")
                {
                    return _fnMargin;
                }
                else
                {
                    return _altMargin;
                }
            }
        }

        /// <summary>
        /// Mirrors FnMargin with the same test, so the two properties always return opposite
        /// margins.
        /// </summary>
        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(
                        NavigationViewModel.Instance.RomVer.Length - 1, 1) == "1")
                {
                    return _altMargin;
                }
                else
                {
                    return _fnMargin;
                }
            }
        }
        #endregion

        #region --pageCmd--
        /// <summary>
        /// meb is indexed [column, row], 15 by 5. enb is the whole-board button. curKey,
        /// curKeyColNum and curKeyRowNum name the selection that the selector commands act on, and
        /// 255,255 stands for the whole-board button.
        /// </summary>
        public MixEnterButton[,] meb;
        public MixEnterButton enb;
        public MixEnterButton curKey;
        public byte curKeyRowNum;
        public byte curKeyColNum;
        public override void LoadedCmd_Execute(object parameter)
        {
            // The map is rebuilt on every load. Each Grid child must be a MixEnterButton or the
            // foreach cast throws. A later button with the same column and row replaces the
            // earlier one, and positions with no button stay null.
            meb = new MixEnterButton[15, 5];
            foreach (MixEnterButton item in (parameter as Grid).Children)
            {
                if (!item.IsEntireButton)
                {
                    meb[item.ColNum, item.RowNum] = item;
                }
                else
                {
                    enb = item;
                }
            }
            // Painting from stored data is skipped until mixEnter exists; the buttons then keep
            // whatever state they had.
            if (NavigationViewModel.Instance.mixEnter != null)
            {
                Reload();
            }

            // OPEN is issued only after the buttons are mapped and painted, and it sets IsEnabled.
            PageCmd.Execute("Open");
        }

        /// <summary>
        /// Deselects the key, closes any sub-page and the selector, and hides every programming
        /// flag. SUB_CLOSE_OVER reuses this with a null parameter, which is never read.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            if (CurPage != null)
            {
                CurPage = null;
            }
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }

            ProgFlagClear();
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The string is matched to MixEnterPageCmd ignoring case; an unknown name throws.
            MixEnterPageCmd cmd = (MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MixEnterPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case MixEnterPageCmd.LOCK:
                    // Lock then closes the selector through SELECTOR_RETURN.
                    LockCmd_Execute(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                // Hides the selector and deselects the button but keeps curKey and its indices, so
                // a sub-page can still save to them.
                case MixEnterPageCmd.SELECTOR_RETURN:
                    SelectorRetake();
                    if (curKey != null)
                    {
                        curKey.IsSelected = false;
                    }
                    break;
                case MixEnterPageCmd.RESET:
                    // Reset follows the lock pattern: the device row is queued first, then the
                    // selector closes.
                    ResetCmd_Execute(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixEnterPageCmd.SINGLE:
                    // SINGLE, AREA and PROG only open a sub-page through CurPage and hide the
                    // selector; saving is left to that sub-page.
                    CurPage = new Uri("Keyboard/SK68/ME_Single.xaml", UriKind.Relative);
                    SelectorRetake();
                    break;
                case MixEnterPageCmd.AREA:
                    CurPage = new Uri("Keyboard/SK68/ME_Area.xaml", UriKind.Relative);
                    SelectorRetake();
                    break;
                case MixEnterPageCmd.LAZER:
                // Laser and ripple need no sub-page. The mode is saved at once, the key is
                // deselected and repainted from mixEnter, and the selector hides.
                case MixEnterPageCmd.RIPPLE:
                    if (cmd == MixEnterPageCmd.LAZER)
                    {
                        ME_Save(MixEnterButton.ME_MODE.LAZER);
                    }
                    else
                    {
                        ME_Save(MixEnterButton.ME_MODE.RIPPLE);
                    }
                    if (Instance.curKey != null)
                    {
                        Instance.curKey.IsSelected = false;
                        Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                    }
                    SelectorRetake();
                    break;
                case MixEnterPageCmd.PROG:
                    CurPage = new Uri("Keyboard/SK68/ME_Custom.xaml", UriKind.Relative);
                    SelectorRetake();
                    break;
                case MixEnterPageCmd.SUB_CLOSE_OVER:
                    UnloadedCmd_Execute(null);
                    break;
                default:
                    break;
            }
        }


        public Helpers.RelayCommand KeyCmd { get; set; }

        public void KeyCmd_Execute(object parameter)
        {
            // Only buttons in the Common style can be selected; other styles leave the selection
            // unchanged.
            if ((parameter as MixEnterButton).CurStyle == MixEnterButtonStyle.Common)
            {
                if (curKey != null)
                {
                    // The old key's IsCustomRGB and CustomColor are read before ClearBinding and
                    // written back afterwards. The old button keeps the values it showed, now as
                    // local values instead of bindings.
                    bool oldCustomRGB = Convert.ToBoolean(IsCustomRGB);
                    SolidColorBrush oldColor = CustomColor;
                    BindingOperations.ClearBinding(curKey, MixEnterButton.IsCustomRGBProperty);
                    curKey.IsCustomRGB = oldCustomRGB;
                    BindingOperations.ClearBinding(curKey, MixEnterButton.CustomColorProperty);
                    curKey.CustomColor = oldColor;
                }
                curKey = parameter as MixEnterButton;

                // The whole-board button gets the 255,255 marker that ReloadKey and ME_Save test
                // for; any other button uses its own grid position.
                if (curKey.IsEntireButton)
                {
                    curKeyRowNum = 255;
                    curKeyColNum = 255;
                    IsEntireSelected = true;
                }
                else
                {
                    curKeyRowNum = curKey.RowNum;
                    curKeyColNum = curKey.ColNum;
                    IsEntireSelected = false;
                }

                SelectorShow();
            }
        }

        private void SelectorShow()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        private void SelectorRetake()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Clears the pressed look on every grid button; positions without a button are skipped.
        /// </summary>
        public void KeyDownClear()
        {
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    if (meb[i, j] != null)
                    {
                        meb[i, j].IsKeyDown = false;
                    }
                }
            }
        }

        /// <summary>
        /// Repaints all 75 grid positions and then the whole-board button through the 255,255
        /// marker.
        /// </summary>
        private void Reload()
        {
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    ReloadKey(i, j);
                }
            }
            ReloadKey(255, 255);
        }

        /// <summary>
        /// Copies the stored settings for one position onto its button, with 255,255 selecting enb.
        /// Lock and custom-RGB flags change only for stored values 0 or 1, so any other byte leaves
        /// the button's flag as it was. The colour is built from the stored R, G and B, and the
        /// mode byte is cast straight to ME_MODE. Nothing happens when the button or mixEnter is
        /// missing.
        /// </summary>
        public void ReloadKey(int curCol, int curRow)
        {
            if (curCol == 255 && curRow == 255)
            {
                if (enb != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 1)
                    {
                        enb.IsCustomRGB = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 0)
                    {
                        enb.IsCustomRGB = false;
                    }
                    enb.CustomColor =
                        new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.entireR,
                            NavigationViewModel.Instance.mixEnter.entireG, NavigationViewModel.Instance.mixEnter.entireB));
                    enb.Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.entireMode;
                }
            }
            else
            {
                if (meb[curCol, curRow] != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 1)
                    {
                        meb[curCol, curRow].IsLocked = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 0)
                    {
                        meb[curCol, curRow].IsLocked = false;
                    }
                    if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 1)
                    {
                        meb[curCol, curRow].IsCustomRGB = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 0)
                    {
                        meb[curCol, curRow].IsCustomRGB = false;
                    }
                    meb[curCol, curRow].CustomColor =
                        new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r,
                            NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b));
                    meb[curCol, curRow].Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode;
                }
            }

        }

        /// <summary>
        /// Toggles the stored lock byte of the key at column a, row b between 0 and 1 and mirrors
        /// it on the button; any other byte is left unchanged but still sent. One command row is
        /// then queued: bytes 0 to 2 are 8, 9 and 0, bytes 5 and 6 carry the column and row, and
        /// byte 7 carries the lock byte.
        /// </summary>
        private void LockCmd_Execute(byte a, byte b)
        {
            // With conn_index -1 neither the stored data nor the button changes, and nothing is
            // queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // EnabledLevel is lowered once for each row queued.
                MainWindowViewModel.Instance.EnabledLevel--;
                if (NavigationViewModel.Instance.mixEnter.key[a, b].locked == 1)
                {
                    NavigationViewModel.Instance.mixEnter.key[a, b].locked = 0;
                    meb[a, b].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.mixEnter.key[a, b].locked == 0)
                {
                    NavigationViewModel.Instance.mixEnter.key[a, b].locked = 1;
                    meb[a, b].IsLocked = true;
                }

                // All writes go to the row at the current writeAddr of the connected device's send
                // buffer.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        writeAddr, 1] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        writeAddr, 5] = a;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        writeAddr, 6] = b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[a, b].locked;

                // Advancing and wrapping at 512 makes the buffer a ring; for example, writeAddr
                // 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    writeAddr %= 512;
            }
        }

        /// <summary>
        /// As in lock and save, with conn_index -1 nothing changes and nothing is queued.
        /// </summary>
        private void ResetCmd_Execute(byte a, byte b)
        {
            if (NavigationViewModel.Instance.conn_index == -1) return;
            MainWindowViewModel.Instance.EnabledLevel--;
            // The 255,255 marker resets only the whole-board settings to mode 1, custom RGB off
            // and colour (255, 0, 255). A single key is also unlocked and gets a new ME_Custom
            // with rollDelay 200.
            if (a == 255 && b == 255)
            {
                NavigationViewModel.Instance.mixEnter.entireMode = 1;
                NavigationViewModel.Instance.mixEnter.entireCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.entireR = 255;
                NavigationViewModel.Instance.mixEnter.entireG = 0;
                NavigationViewModel.Instance.mixEnter.entireB = 255;
            }
            else
            {
                NavigationViewModel.Instance.mixEnter.key[a, b].mode = 1;
                NavigationViewModel.Instance.mixEnter.key[a, b].locked = 0;
                NavigationViewModel.Instance.mixEnter.key[a, b].isCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.key[a, b].r = 255;
                NavigationViewModel.Instance.mixEnter.key[a, b].g = 0;
                NavigationViewModel.Instance.mixEnter.key[a, b].b = 255;
                NavigationViewModel.Instance.mixEnter.key[a, b].custom = new ME_Custom();
                NavigationViewModel.Instance.mixEnter.key[a, b].custom.rollDelay = 200;
            }
            // The step total is recomputed after the reset, so a key leaving mode 5 drops its
            // steps. It is sent low byte first in bytes 3 and 4; a total of 300 gives 44 and 1.
            ushort allStep = GetAllStep();

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    writeAddr, 3] = (byte)allStep;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    writeAddr, 4] = (byte)(allStep >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    writeAddr, 1] = 9;
            // Byte 2 is 1 here, where lock and save write 0; bytes 7 and above are not written by
            // reset.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    writeAddr, 2] = 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    writeAddr, 5] = a;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    writeAddr, 6] = b;


            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                writeAddr %= 512;

            // The button is repainted from the reset data.
            ReloadKey(a, b);
        }

        /// <summary>
        /// Sums custom.step over every key in mode 5, walking row by row, then stores the total in
        /// mixEnter.allStep and returns it. The sum is a ushort in an unchecked context, so a total
        /// above 65535 wraps modulo 65536.
        /// </summary>
        public ushort GetAllStep()
        {
            ushort step = 0;
            for (int j = 0; j < 5; j++)
            {
                for (int i = 0; i < 15; i++)
                {
                    if (NavigationViewModel.Instance.mixEnter.key[i, j].mode == 5)
                    {
                        step += NavigationViewModel.Instance.mixEnter.key[i, j].custom.step;
                    }
                }
            }
            NavigationViewModel.Instance.mixEnter.allStep = step;
            return step;
        }

        /// <summary>
        /// Hides the programming flag on every grid button; UnloadedCmd_Execute calls this when the
        /// page unloads.
        /// </summary>
        public void ProgFlagClear()
        {
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    if (meb[i, j] != null)
                    {
                        meb[i, j].ProgFlagVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// For each of the mecKey.step entries, col[i] and row[i] pick a button whose flag is
        /// shown. A key used more than once is simply set again, and positions without a button are
        /// skipped.
        /// </summary>
        public void ProgFlagInit(ME_Custom mecKey)
        {
            for (int i = 0; i < mecKey.step; i++)
            {
                int keyCol = mecKey.col[i];
                int keyRow = mecKey.row[i];
                if (meb[keyCol, keyRow] != null)
                {
                    meb[keyCol, keyRow].ProgFlagVisible = true;
                }
            }
        }

        /// <summary>
        /// Stores the chosen mode, custom-RGB flag and colour of the current selection in mixEnter
        /// and queues one command row. MixEnterEntire decides which record is written. The 255,255
        /// test further down decides whether the key's position and lock byte go into bytes 5 to 7,
        /// and bytes 8 to 12 carry the mode, the flag and R, G, B.
        /// </summary>
        public void ME_Save(MixEnterButton.ME_MODE mode)
        {
            // Without a connected device nothing is stored either, so the edit is not kept.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                if (NavigationViewModel.Instance.MixEnterEntire)
                    {
                        NavigationViewModel.Instance.mixEnter.entireMode = (byte)mode;
                        NavigationViewModel.Instance.mixEnter.entireCustomRGB = this.IsCustomRGB;
                        NavigationViewModel.Instance.mixEnter.entireR = this.CustomColor.Color.R;
                        NavigationViewModel.Instance.mixEnter.entireG = this.CustomColor.Color.G;
                        NavigationViewModel.Instance.mixEnter.entireB = this.CustomColor.Color.B;

                    }
                    else
                    {
                        NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].mode = (byte)mode;
                        NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].isCustomRGB = this.IsCustomRGB;
                        NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].r = this.CustomColor.Color.R;
                        NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].g = this.CustomColor.Color.G;
                        NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].b = this.CustomColor.Color.B;
                    }
                // The total is computed after the new mode is stored, so switching this key into
                // or out of mode 5 is reflected in this command.
                ushort allStep = Instance.GetAllStep();
                // Bytes 0 to 4 hold 8, 9 and 0, followed by the low and high byte of the step
                // total.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        writeAddr, 1] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        writeAddr, 3] = (byte)allStep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        writeAddr, 4] = (byte)(allStep >> 8);
                // Bytes 5 to 7 are written only when the selection is not the 255,255 marker. They
                // carry the column, the row and the stored lock byte, which save leaves unchanged.
                if ((curKeyColNum != 255) || (curKeyRowNum != 255))
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                            sendBuf.writeAddr, 5] = Instance.curKeyColNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                            sendBuf.writeAddr, 6] = Instance.curKeyRowNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                            sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].locked;
                }
                // The mode, flag and colour bytes come from the same properties just stored, so
                // the queued row matches mixEnter.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        writeAddr, 8] = (byte)mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        writeAddr, 9] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        writeAddr, 10] = this.CustomColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        writeAddr, 11] = this.CustomColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        writeAddr, 12] = this.CustomColor.Color.B;

                // The row is complete before writeAddr moves on, and writeAddr wraps at 512 as in
                // lock and reset.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    writeAddr %= 512;
            }
        }
        #endregion

    }
}
