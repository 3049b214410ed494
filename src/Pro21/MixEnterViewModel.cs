/*
 * Runs the Mix Enter lighting page: it keeps the grid of key buttons, tracks which key is selected
 * and turns the user's choices into device packets. Buttons are gathered when the view loads and
 * refreshed from the shared NavigationViewModel.mixEnter model by ReloadKey. Selecting a key sets
 * curKey and its column and row (0xff,0xff for the whole-board button) and shows the selector;
 * page commands then lock, reset or save that key. Save, lock and reset each update the model and
 * write one entry into the connected device's send ring at its write address, which wraps at 512.
 * ME_SingleViewModel and the other sub-pages reach this state through the Instance singleton.
 */
using Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;
using RenraDex.UserControl;
using System.Threading;

namespace RenraDex.Keyboard.Pro21
{
    public class MixEnterViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on first read when unset; the setter replaces the shared instance, which every
        /// other reference through Instance then sees.
        /// </summary>
        public static MixEnterViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MixEnterViewModel();
                }

                return MixEnterViewModel.instance;
            }

            set
            {
                instance = value;
            }
        }

        private static MixEnterViewModel instance = null;

        /// <summary>
        /// Backs SelectorVisible; the selector starts hidden until a key is chosen.
        /// </summary>
        private Visibility _SelectorVisible = Visibility.Hidden;

        /// <summary>
        /// Left and top offsets used by FnMargin and AltMargin; which button gets which offset
        /// depends on the firmware version.
        /// </summary>
        private Thickness keyMargin = new Thickness(481, 182, 0, 0);
        private Thickness entireMargin = new Thickness(528, 182, 0, 0);
        public MixEnterViewModel()
            : base()
        {
            // All three commands are created here, so the bound buttons only work on instances
            // built through this constructor.
            this.KeyCmd = new RelayCommand(KeyCmd_Execute);
            this.RecUpDown = new RelayCommand(RecUpDown_Execute);
            this.KeyUpDown = new RelayCommand(KeyUpDown_Execute);
        }

        private RelayCommand _recUpDown;
        public RelayCommand RecUpDown
        {
            get { return _recUpDown; }
            set { _recUpDown = value; }
        }
        public void RecUpDown_Execute(object parameter)
        {
            // Tip changes only take effect while the whole-board mode is on; otherwise the call
            // does nothing.
            if(NavigationViewModel.Instance.MixEnterEntire)
            {
                // A parameter of "0" shows the tip and any other value hides it, so the view is
                // expected to send "0" on press and something else on release.
                if (parameter.ToString() == "0")
                {
                    IsEntireTipShow = true;
                }
                else
                {
                    IsEntireTipShow = false;
                }
            }
        }

        private RelayCommand _keyUpDown;
        public RelayCommand KeyUpDown
        {
            get { return _keyUpDown; }
            set { _keyUpDown = value; }
        }
        public void KeyUpDown_Execute(object parameter)
        {
            // With a recording hook, the key event is queued into the hook's program FIFO; without
            // one, it only toggles the tip on the program page.
            Hook hook=null;

            if (ME_CustomViewModel.Instance.hook != null)
            {
                hook = ME_CustomViewModel.Instance.hook;
            }

            // The parameter is "state,row,col"; for example "1,2,3" gives state 1, row 2, column
            // 3. Each field must fit in a byte for Convert.ToByte.
            string[] arg = parameter.ToString().Split(',');

            if (hook != null)
            {
                byte state, row, col;

                state = Convert.ToByte(arg[0]);
                row = Convert.ToByte(arg[1]);
                col = Convert.ToByte(arg[2]);

                // Fills the FIFO slot at writeAddr with event type 0, the delay from the hook's
                // timer and the key position, before advancing the write address.
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = (ushort)hook.progTim.GetDelay();
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;
                hook.clickKeyboardFIFO.writeAddr++;
                // The index wraps at MAX_PROG_STEP, so once the ring is full the oldest slots are
                // written over.
                hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
            else if (CurPage == new Uri("/Views/ProgPage.xaml", UriKind.Relative))
            {
                // Only the state field matters here; row and column are not parsed on this path.
                if (arg[0] == "0")
                {
                    ME_CustomViewModel.Instance.IsTipShow = true;
                }
                else
                {
                    ME_CustomViewModel.Instance.IsTipShow = false;
                }
            }
        }

        public ushort MixEnterArgbSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.meArgbSpeed;
            }
            // A changed value goes straight into devCfg and increments newTaskID; setting the same
            // speed leaves both untouched.
            set
            {
                if (NavigationViewModel.Instance.devCfg.meArgbSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meArgbSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }


        public ushort MixEnterSpreadSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.meSpreadSpeed;
            }
            // Follows the same rule as MixEnterArgbSpeed: only a real change writes
            // devCfg.meSpreadSpeed and increments newTaskID.
            set
            {
                if (NavigationViewModel.Instance.devCfg.meSpreadSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meSpreadSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }

        /// <summary>
        /// Starts at zero margins; the property setter raises change notification so the view moves
        /// the selector.
        /// </summary>
        private Thickness selectorLocation = new Thickness(0, 0, 0, 0);

        public Thickness SelectorLocation
        {
            get
            {
                return selectorLocation;
            }
            set
            {
                selectorLocation = value;
                RaisePropertyChanged("SelectorLocation");
            }
        }

        public Visibility SelectorVisible
        {
            get
            {
                return _SelectorVisible;
            }
            set
            {
                _SelectorVisible = value;
                RaisePropertyChanged("SelectorVisible");
            }
        }

        /// <summary>
        /// Reads and writes through the singleton's curKey, so a key must have been selected first;
        /// 1 maps to true and 0 to false.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return Convert.ToByte(MixEnterViewModel.Instance.curKey.IsCustomRGB);
            }
            set
            {
                MixEnterViewModel.Instance.curKey.IsCustomRGB = Convert.ToBoolean(value);
            }
        }

        /// <summary>
        /// Gives the selected button's brush itself, so the colour bytes in ME_Save come from
        /// whatever the button currently shows.
        /// </summary>
        public SolidColorBrush CustomColor
        {
            get
            {
                return MixEnterViewModel.Instance.curKey.CustomColor;
            }
            set
            {
                MixEnterViewModel.Instance.curKey.CustomColor = value;
            }
        }


        private bool _isEntireSelected = false;

        /// <summary>
        /// True while the whole-board button is the selected key; KeyCmd_Execute sets it on each
        /// selection.
        /// </summary>
        public bool IsEntireSelected
        {
            get
            {
                return _isEntireSelected;
            }
            set
            {
                _isEntireSelected = value;
                RaisePropertyChanged("IsEntireSelected");
            }
        }

        private bool _isEntireTipShow = false;

        public bool IsEntireTipShow
        {
            get { return _isEntireTipShow; }
            set
            {
                _isEntireTipShow = value;
                RaisePropertyChanged("IsEntireTipShow");
            }
        }

        public Thickness FnMargin
        {
            // Picks by the last character of RomVer; for example "1.0.0" ends in "0", so Fn sits
            // at left 481 and Alt (below) at left 528, and any other ending swaps them.
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "0")
                    return keyMargin;
                else
                    return entireMargin;
            }
        }

        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "0")
                    return entireMargin;
                else
                    return keyMargin;
            }
        }

        /// <summary>
        /// Key buttons indexed [column, row], 4 columns by 6 rows; enb holds the whole-board
        /// button.
        /// </summary>
        public MixEnterButton[,] meb;
        public MixEnterButton enb;

        /// <summary>
        /// The selected button and its position; both numbers are 0xff when the whole-board button
        /// is selected.
        /// </summary>
        public MixEnterButton curKey;
        public byte curKeyRowNum;
        public byte curKeyColNum;

        public override void LoadedCmd_Execute(object parameter)
        {
            // A fresh array each load, so buttons from an earlier load are dropped before the Grid
            // is scanned.
            meb = new MixEnterButton[4, 6];

            // The foreach casts every child, so each child of the Grid must be a MixEnterButton;
            // if more than one is a whole-board button, the last one wins.
            foreach (MixEnterButton item in (parameter as Grid).Children)
            {
                if (item.IsEntireButton == false)
                {
                    // ColNum must be 0 to 3 and RowNum 0 to 5 to fit the array.
                    meb[item.ColNum, item.RowNum] = item;
                }
                else
                {
                    enb = item;
                }
            }

            // Buttons are filled from the model only when one has been loaded; otherwise they keep
            // their XAML defaults.
            if (NavigationViewModel.Instance.mixEnter != null)
            {
                ReloadCusKeyUI();
            }
            // The page is enabled through the page command, which runs the OPEN case.
            PageCmd.Execute("Open");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Runs on unload and after a sub-page finishes closing: deselects the key, clears the
            // sub-page, hides the selector and clears program flags. ProgFlagClear needs meb, so a
            // load must have come first.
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
            // Parsing ignores case, which is why "Selector_Return" matches SELECTOR_RETURN; an
            // unknown name throws.
            MixEnterPageCmd cmd = (MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MixEnterPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case MixEnterPageCmd.LOCK:
                    // Toggles the lock, then closes the selector and deselects the key through the
                    // SELECTOR_RETURN case.
                    Lock(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("Selector_Return");
                    break;
                case MixEnterPageCmd.SELECTOR_RETURN:
                    SelectorClose();
                    if (curKey != null)
                    {
                        curKey.IsSelected = false;
                    }
                    break;
                case MixEnterPageCmd.RESET:
                    Reset(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("Selector_Return");
                    break;
                case MixEnterPageCmd.SINGLE:
                    // Sub-page choices keep curKey selected, since the sub-page works on that key;
                    // only the selector is hidden.
                    CurPage = new Uri("/Views/ME_SinglePage.xaml", UriKind.Relative);
                    SelectorClose();
                    break;
                case MixEnterPageCmd.AREA:
                    CurPage = new Uri("/Views/ME_CustomPage.xaml", UriKind.Relative);
                    SelectorClose();
                    break;
                case MixEnterPageCmd.LAZER:
                case MixEnterPageCmd.RIPPLE:
                    // Both effects share one path: save with the chosen mode, then deselect and
                    // redraw the key from the model.
                    if (cmd == MixEnterPageCmd.LAZER)
                        ME_Save(MixEnterButton.ME_MODE.LAZER);
                    else
                        ME_Save(MixEnterButton.ME_MODE.RIPPLE);
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    SelectorClose();
                    break;
                case MixEnterPageCmd.PROG:
                    CurPage = new Uri("/Views/ProgPage.xaml", UriKind.Relative);
                    SelectorClose();
                    break;
                case MixEnterPageCmd.SUB_CLOSE_OVER:
                    // A sub-page that has finished closing triggers the same cleanup as unloading
                    // the view.
                    UnloadedCmd_Execute(null);
                    break;
                default:
                    break;
            }
        }

        private RelayCommand _keyCmd;
        public RelayCommand KeyCmd
        {
            get { return _keyCmd; }
            set { _keyCmd = value; }
        }
        /// <summary>
        /// Only buttons in the Common style select. parameter must be a MixEnterButton.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            // Before switching keys, the old key's bindings for the custom-RGB flag and colour are
            // cleared and the current values written back. The old button then keeps those values
            // as plain values instead of following later edits.
            if ((parameter as MixEnterButton).CurStyle == MixEnterButtonStyle.Common)
            {
                if (curKey != null)
                {
                    bool oldCustomRGB = Convert.ToBoolean(IsCustomRGB);
                    SolidColorBrush oldColor = CustomColor;
                    BindingOperations.ClearBinding(curKey, MixEnterButton.IsCustomRGBProperty);
                    curKey.IsCustomRGB = oldCustomRGB;
                    BindingOperations.ClearBinding(curKey, MixEnterButton.CustomColorProperty);
                    curKey.CustomColor = oldColor;
                }
                curKey = parameter as MixEnterButton;

                if (curKey.IsEntireButton == true)
                {
                    // 0xff,0xff marks the whole-board button; ReloadKey and ME_Save check for
                    // exactly this pair.
                    curKeyRowNum = 0xff;
                    curKeyColNum = 0xff;
                    IsEntireSelected = true;
                }
                else
                {
                    curKeyRowNum = curKey.RowNum;
                    curKeyColNum = curKey.ColNum;
                    IsEntireSelected = false;
                }
                SelectorOpen();
            }
        }

        /// <summary>
        /// Each helper only sets the value when it changes, so no change notification is raised
        /// when the state is already right.
        /// </summary>
        private void SelectorOpen()
        {
            if (SelectorVisible == Visibility.Visible)
                return;
            SelectorVisible = Visibility.Visible;
        }
        private void SelectorClose()
        {
            if (SelectorVisible != Visibility.Visible)
                return;
            SelectorVisible = Visibility.Hidden;
        }

        /// <summary>
        /// Clears the pressed state on every key button; slots left empty in the Grid are skipped.
        /// </summary>
        public void KeyDownClear()
        {
            for (int i = 0; i < meb.GetLength(0); i++)
            {
                for (int j = 0; j < meb.GetLength(1); j++)
                {
                    if (meb[i, j] != null)
                        meb[i, j].IsKeyDown = false;
                }
            }
        }

        private void ReloadCusKeyUI()
        {
            // Outer loop over the 4 columns and inner over the 6 rows, 24 keys in all, then the
            // whole-board button.
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    ReloadKey(i, j);
                }
            }
            ReloadKey(0xff, 0xff);
        }

        public void ReloadKey(int curCol, int curRow)
        {
            // Only the exact pair 0xff,0xff selects the whole-board button; with enb or the model
            // unset nothing changes.
            if (curCol == 0xff && curRow == 0xff)
            {
                if (enb != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    // Only 1 and 0 change the flag; any other stored value leaves the button's
                    // flag as it was. The lock and key custom-RGB checks below follow the same
                    // rule.
                    if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 1)
                    {
                        enb.IsCustomRGB = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 0)
                    {
                        enb.IsCustomRGB = false;
                    }
                    // The colour is rebuilt from the stored R, G and B bytes, so the button shows
                    // exactly what the model holds; mode is cast straight to ME_MODE.
                    enb.CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.entireR, NavigationViewModel.Instance.mixEnter.entireG, NavigationViewModel.Instance.mixEnter.entireB));
                    enb.Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.entireMode;
                    return;
                }
            }
            else
            {
                // For example ReloadKey(2, 5) copies key[2,5] from the model into meb[2,5]; a
                // missing button or model leaves it untouched.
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
                    meb[curCol, curRow].CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b));
                    meb[curCol, curRow].Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode;
                }
            }
        }

        private void Lock(byte curKeyColNum, byte curKeyRowNum)
        {
            // Nothing happens without a connection (conn_index -1); otherwise EnabledLevel is
            // lowered by one before the packet is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                // Flips 1 to 0 or 0 to 1 in both the model and the button; any other stored value
                // is left alone but still sent in byte 7.
                if (NavigationViewModel.Instance.mixEnter.key[curKeyColNum, curKeyRowNum].locked == 1)
                {
                    NavigationViewModel.Instance.mixEnter.key[curKeyColNum, curKeyRowNum].locked = 0;
                    meb[curKeyColNum, curKeyRowNum].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.mixEnter.key[curKeyColNum, curKeyRowNum].locked == 0)
                {
                    NavigationViewModel.Instance.mixEnter.key[curKeyColNum, curKeyRowNum].locked = 1;
                    meb[curKeyColNum, curKeyRowNum].IsLocked = true;
                }

                // Byte 0 is MASTER_PROC, byte 1 ME and byte 2 is 0, the same header ME_Save uses;
                // bytes 5 to 7 carry column, row and the new lock flag.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.ME;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = curKeyColNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = curKeyRowNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[curKeyColNum, curKeyRowNum].locked;

                // Moving writeAddr to the next slot is the last step; it wraps after slot 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// With no connection (conn_index -1) nothing changes and nothing is queued.
        /// Restores mode 1, no custom RGB and colour FF/00/FF. For a single key it also clears the
        /// lock and replaces the custom program, with rollDelay 200.
        /// </summary>
        private void Reset(byte curKeyColNum, byte curKeyRowNum)
        {
            // Runs the full reset only with a connection, and lowers EnabledLevel by one like Lock
            // and ME_Save.
            if (NavigationViewModel.Instance.conn_index == -1) return;
            MainWindowViewModel.Instance.EnabledLevel--;
            ushort allstep;

            if (curKeyColNum == 0xff && curKeyRowNum == 0xff)
            {
                NavigationViewModel.Instance.mixEnter.entireMode = 1;
                NavigationViewModel.Instance.mixEnter.entireCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.entireR = 0xff;
                NavigationViewModel.Instance.mixEnter.entireG = 0x00;
                NavigationViewModel.Instance.mixEnter.entireB = 0xff;
            }
            else
            {
                NavigationViewModel.Instance.mixEnter.key[curKeyColNum, curKeyRowNum].mode = 1;
                NavigationViewModel.Instance.mixEnter.key[curKeyColNum, curKeyRowNum].locked = 0;
                NavigationViewModel.Instance.mixEnter.key[curKeyColNum, curKeyRowNum].isCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.key[curKeyColNum, curKeyRowNum].r = 0xff;
                NavigationViewModel.Instance.mixEnter.key[curKeyColNum, curKeyRowNum].g = 0x00;
                NavigationViewModel.Instance.mixEnter.key[curKeyColNum, curKeyRowNum].b = 0xff;
                // A fresh ME_Custom replaces the key's program, so its old steps are dropped
                // before the step total is counted below.
                NavigationViewModel.Instance.mixEnter.key[curKeyColNum, curKeyRowNum].custom = new ME_Custom();
                NavigationViewModel.Instance.mixEnter.key[curKeyColNum, curKeyRowNum].custom.rollDelay = 200;
            }

            // Counted after the reset, so bytes 3 and 4 carry the new total, low byte first; for
            // example 300 (0x012C) becomes 0x2C then 0x01.
            allstep = GetAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allstep;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allstep >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.ME;

            // Byte 2 is 1 for a reset, where save and lock send 0; this entry writes only bytes 0
            // to 6.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = curKeyColNum;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = curKeyRowNum;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            // Redraws the reset key, or the whole-board button for 0xff,0xff, from the values just
            // stored.
            ReloadKey(curKeyColNum, curKeyRowNum);
        }

        /// <summary>
        /// Sums the program steps of every key in CUSTOM mode. Such keys need a non-null custom.
        /// The ushort sum wraps above 65535. The result is also stored in mixEnter.allStep.
        /// </summary>
        public ushort GetAllStep()
        {
            ushort step = 0;

            for (int j = 0; j < 6; j++)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (NavigationViewModel.Instance.mixEnter.key[i, j].mode == (byte)MixEnterButton.ME_MODE.CUSTOM)
                    {
                        // For example two CUSTOM keys with 10 and 25 steps give 35; keys in any
                        // other mode add nothing.
                        step += NavigationViewModel.Instance.mixEnter.key[i, j].custom.step;
                    }
                }
            }
            NavigationViewModel.Instance.mixEnter.allStep = step;
            return step;
        }

        /// <summary>
        /// Hides the program marker on every key button; empty slots are skipped.
        /// </summary>
        public void ProgFlagClear()
        {
            for (int i = 0; i < meb.GetLength(0); i++)
            {
                for (int j = 0; j < meb.GetLength(1); j++)
                {
                    if (meb[i, j] != null)
                    {
                        meb[i, j].ProgFlagVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Marks each position named in the program's first step entries; for example step 2 with
        /// col {1,3} and row {0,4} shows markers on meb[1,0] and meb[3,4]. Flags set earlier stay
        /// on until ProgFlagClear runs.
        /// </summary>
        public void ProgFlagInit(ME_Custom mecKey)
        {
            for (int i = 0; i < mecKey.step; i++)
            {
                int curCol = mecKey.col[i];
                int curRow = mecKey.row[i];
                if (meb[curCol, curRow] != null)
                {
                    meb[curCol, curRow].ProgFlagVisible = true;
                }
            }
        }

        /// <summary>
        /// Whether the whole board or one key is written is decided by
        /// NavigationViewModel.MixEnterEntire. What bytes 5 to 7 carry is decided by
        /// curKeyColNum and curKeyRowNum.
        /// </summary>
        public void ME_Save(MixEnterButton.ME_MODE mode)
        {
            // Without a connection neither the model nor the send ring changes.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                if (NavigationViewModel.Instance.MixEnterEntire == true)
                {
                    // The custom-RGB flag and colour come from the selected button through
                    // IsCustomRGB and CustomColor, so a key must be selected.
                    NavigationViewModel.Instance.mixEnter.entireMode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.entireCustomRGB = IsCustomRGB;

                    NavigationViewModel.Instance.mixEnter.entireR = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.entireG = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.entireB = CustomColor.Color.B;
                }
                else
                {
                    // Stores into the model slot of the selected key; its lock flag is kept as it
                    // is.
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].mode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].isCustomRGB = IsCustomRGB;

                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].r = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].g = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].b = CustomColor.Color.B;
                }
                // The total is read after the new mode is stored, so bytes 3 and 4 carry the
                // total after this save.
                ushort allstep = Instance.GetAllStep();

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.ME;

                // Byte 2 is 0, marking a save rather than the reset sent by Reset.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allstep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allstep >> 8);
                // Bytes 5 and 6 carry the key position, or 0xff,0xff for the whole board. Byte 7
                // is the key's lock flag, sent as 0 for the whole board.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = Instance.curKeyColNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = Instance.curKeyRowNum;
                // The whole-board case is decided by the position pair, not by MixEnterEntire, so
                // both need to agree for the packet to match what was stored.
                if (curKeyColNum != 0xff || curKeyRowNum != 0xff)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].locked;
                }
                else
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 0;
                }
                // Bytes 8 to 12 carry the mode, the custom-RGB flag and R, G, B, read again from
                // the selected button.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = IsCustomRGB;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = CustomColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = CustomColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = CustomColor.Color.B;

                // The entry counts as queued only once writeAddr moves on; the index wraps after
                // slot 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
