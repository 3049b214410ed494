/*
 * Two WPF view models drive a page of per-key lighting settings for a grid of 15 columns by 5 rows
 * of buttons, plus one button for the whole board. MixEnterViewModel is reached through its lazily
 * created static Instance. It maps the grid's buttons into an array on load and tracks the
 * selected key by column and row, with 255,255 meaning the whole board. It copies settings between
 * those buttons and the shared mixEnter data held by NavigationViewModel. Lock, reset and save
 * first change mixEnter, then queue a report in the send buffer of the connection at conn_index,
 * which is a ring of 512 slots. ME_SingleViewModel's SAVE and CLOSE commands call back into
 * MixEnterViewModel to store the selected key and redraw it from mixEnter.
 */
using System;

namespace RenraDex.Keyboard.GAS68
{
    //M+按键 单键功能
    public class ME_SingleViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Holds the shared instance; the Instance getter creates it on first read, and the setter
        /// can replace it with any object, including null, which makes the next read create a fresh
        /// one.
        /// </summary>
        private static ME_SingleViewModel _instance;
        public static ME_SingleViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ME_SingleViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// The constructor is public, so other instances can be made, but every cross-reference in
        /// this file goes through Instance.
        /// </summary>
        public ME_SingleViewModel() { }
        /// <summary>
        /// Enables the page when it loads; the parameter is ignored.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.IsEnabled = true;
        }
        /// <summary>
        /// The parameter must be a string naming an ME_SinglePageCMD member, matched without regard
        /// to case; Enum.Parse throws for any other text.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            //执行命令转换解析
            ME_SinglePageCMD key = (ME_SinglePageCMD)Enum.Parse(typeof(ME_SinglePageCMD), (string)parameter, true);
            switch (key)
            {
                case ME_SinglePageCMD.CLOSE:
                    // CLOSE disables the page, then deselects the current key and redraws it from
                    // mixEnter, so values edited on the button but not saved are replaced by the
                    // stored ones.
                    IsEnabled = false;
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }                    
                    break;
                // OPEN and CANCEL do nothing in this view model.
                case ME_SinglePageCMD.OPEN:
                    break;
                case ME_SinglePageCMD.SAVE:
                    // SAVE stores mode SINGLE with the current color through ME_Save, which
                    // changes data and queues a report only while a connection is selected. The
                    // key is then redrawn from mixEnter. IsEnabled is left unchanged here, unlike
                    // CLOSE.
                    MixEnterViewModel.Instance.ME_Save(UserControl.MixEnterButton.ME_MODE.SINGLE);
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_SinglePageCMD.CANCEL:
                    break;
                default:
                    break;
            }
        }
    }

    //M+按键主页面
    public class MixEnterViewModel : Helpers.ViewModelBase
    {
        private static MixEnterViewModel _instance;
        /// <summary>
        /// The key selector starts hidden and is shown only by KeyCmd_Execute through ShowSelector.
        /// </summary>
        private System.Windows.Visibility _selectorVisible = System.Windows.Visibility.Hidden;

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
            set
            {
                _instance = value;
            }
        }

        public Helpers.RelayCommand RecUpDown { get; set; }
        /// <summary>
        /// Acts only while MixEnterEntire is set: the text "Hiden" shows the whole-board tip, and
        /// any other text hides it.
        /// </summary>
        public void RecUpDown_Execute(object parameter)
        {
            if (NavigationViewModel.Instance.MixEnterEntire)
            {
                if (parameter.ToString() == "Hiden")
                {
                    this.IsEntireTipShow = true;
                }
                else
                {
                    this.IsEntireTipShow = false;
                }
            }
        }
        public Helpers.RelayCommand KeyUpDown { get; set; }
        /// <summary>
        /// The parameter is comma-separated text. While ME_CustomViewModel holds a hook, its first
        /// three fields are read as state, row and col and appended to the hook's key FIFO.
        /// Otherwise, and only while the custom page is shown, the first field toggles that page's
        /// tip the same way RecUpDown does.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            Hook hook = null;
            if (ME_CustomViewModel.Instance.hook != null)
            {
                hook = ME_CustomViewModel.Instance.hook;
            }
            string[] p = parameter.ToString().Split(',');
            if (hook != null)
            {
                // Convert.ToByte throws for text that is not a number from 0 to 255. For example,
                // "1,2,3" gives state 1, row 2 and col 3, in that order.
                byte state = Convert.ToByte(p[0]);
                byte row = Convert.ToByte(p[1]);
                byte col = Convert.ToByte(p[2]);
                // All five fields go into the slot at writeAddr before the index moves, so a step
                // is complete before the next one starts. Type is always 0 here, and the delay is
                // the progTim reading cast to ushort.
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = (ushort)(hook.progTim.GetDelay());
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;
                // The write index advances and wraps at MAX_PROG_STEP: from MAX_PROG_STEP - 1 it
                // returns to 0 and the next step overwrites the first slot.
                hook.clickKeyboardFIFO.writeAddr++;
                hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
            else if (CurPage == (new Uri("Keyboard/GAS68/ME_Custom.xaml", UriKind.Relative)))
            {
                if (p[0] == "Hiden")
                {
                    ME_CustomViewModel.Instance.IsTipShow = true;
                }
                else
                {
                    ME_CustomViewModel.Instance.IsTipShow = false;
                }
            }
        }
        /// <summary>
        /// Reads and writes the device config directly. The setter increments newTaskID only when
        /// the value differs, so writing the same speed again leaves the counter unchanged. No
        /// property-change event is raised here.
        /// </summary>
        public UInt16 MixEnterArgbSpeed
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
        /// Follows the same rule as MixEnterArgbSpeed: newTaskID is incremented only on an actual
        /// change.
        /// </summary>
        public UInt16 MixEnterSpreadSpeed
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

        private System.Windows.Thickness _selectorLocation = new System.Windows.Thickness(0, 0, 0, 0);
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the thickness is
        /// unchanged.
        /// </summary>
        public System.Windows.Thickness SelectorLocation
        {
            get { return _selectorLocation; }
            set
            {
                _selectorLocation = value;
                OnPropertyChanged("SelectorLocation");
            }
        }
        
        public System.Windows.Visibility SelectorVisible
        {
            get { return _selectorVisible; }
            set
            {
                _selectorVisible = value;
                OnPropertyChanged("SelectorVisible");
            }
        }

        /// <summary>
        /// Exposes the selected button's bool as a byte, 1 or 0, in the form ME_Save stores and
        /// sends. The setter treats any nonzero value as true. Both accessors go through
        /// Instance.curKey, so a key must already be selected.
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
        /// Passes the selected button's brush straight through. ME_Save reads its R, G and B from
        /// here, so those bytes are whatever that button currently shows.
        /// </summary>
        public System.Windows.Media.SolidColorBrush CustomColor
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
        public bool IsEntireSelected
        {
            get
            {
                return _isEntireSelected;
            }
            set
            {
                _isEntireSelected = value;
                OnPropertyChanged("IsEntireSelected");
            }
        }
        private bool _isEntireTipShow = false;
        public bool IsEntireTipShow
        {
            get
            {
                return _isEntireTipShow;
            }
            set
            {
                _isEntireTipShow = value;
                OnPropertyChanged("IsEntireTipShow");
            }
        }

        /// <summary>
        /// Two fixed positions; FnMargin and AltMargin hand them out in swapped order depending on
        /// the firmware version string.
        /// </summary>
        System.Windows.Thickness fnMargin = new System.Windows.Thickness(481, 182, 0, 0);
        System.Windows.Thickness altMargin = new System.Windows.Thickness(528, 182, 0, 0);
        public System.Windows.Thickness FnMargin
        {
            get
            {
                // The last character of RomVer decides the layout. With "0" the Fn marker sits at
                // 481,182 and Alt at 528,182; any other final character swaps the two.
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "0")
                {
                    return fnMargin;
                }
                else
                {
                    return altMargin;
                }
            }
        }
        public System.Windows.Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "0")
                {
                    return altMargin;
                }
                else
                {
                    return fnMargin;
                }
            }
        }

        /// <summary>
        /// Wires the three commands declared here; PageCmd and the load and unload commands come
        /// from ViewModelBase.
        /// </summary>
        public MixEnterViewModel()
        {
            this.KeyCmd = new Helpers.RelayCommand(KeyCmd_Execute);
            this.RecUpDown = new Helpers.RelayCommand(RecUpDown_Execute);
            this.KeyUpDown = new Helpers.RelayCommand(KeyUpDown_Execute);
        }
        private Helpers.RelayCommand _keyCmd;
        public Helpers.RelayCommand KeyCmd
        {
            get { return this._keyCmd; }
            set { this._keyCmd = value; }
        }
        /// <summary>
        /// The parameter is expected to be a MixEnterButton, and only a button with CurStyle 0
        /// reacts. Clicking one makes it the current key and opens the selector.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            UserControl.MixEnterButton key = parameter as UserControl.MixEnterButton;
            if (key.CurStyle == 0)
            {
                if (curKey != null)
                {
                    // The previous key is detached before curKey changes. Its current custom flag
                    // and color are read through this view model, which still points at it. Its
                    // bindings to those properties are then cleared and the values written back as
                    // plain values. This freezes the old button at what it shows, instead of
                    // letting it follow the view model once that reads through the new key.
                    bool curCustomRGB = Convert.ToBoolean(IsCustomRGB);
                    System.Windows.Data.BindingOperations.ClearBinding(curKey, UserControl.MixEnterButton.IsCustomRGBProperty);
                    curKey.IsCustomRGB = curCustomRGB;
                    System.Windows.Data.BindingOperations.ClearBinding(curKey, UserControl.MixEnterButton.CustomColorProperty);
                    curKey.CustomColor = CustomColor;
                }
                // The whole-board button gets column and row 255, which ReloadKey and ME_Save
                // treat as the whole board; any other button uses its own grid position.
                curKey = parameter as UserControl.MixEnterButton;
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
                ShowSelector();
            }
        }
        /// <summary>
        /// Changes the visibility only when it differs, so no redundant PropertyChanged is raised;
        /// HideSelector follows the same rule.
        /// </summary>
        private void ShowSelector()
        {
            if (SelectorVisible != System.Windows.Visibility.Visible)
            {
                SelectorVisible = System.Windows.Visibility.Visible;
            }
        }
        private void HideSelector()
        {
            if (SelectorVisible == System.Windows.Visibility.Visible)
            {
                SelectorVisible = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Buttons indexed as [column, row], 15 by 5; slots with no button stay null, and every
        /// loop over meb checks for that.
        /// </summary>
        public UserControl.MixEnterButton[,] meb;
        /// <summary>
        /// The whole-board button, kept apart from the grid.
        /// </summary>
        public UserControl.MixEnterButton enb;
        public UserControl.MixEnterButton curKey;
        /// <summary>
        /// The byte position of the selected key, or 255 for both when the whole board is selected.
        /// </summary>
        public byte curKeyRowNum;
        public byte curKeyColNum;

        /// <summary>
        /// The parameter must be a Grid whose children are all MixEnterButtons; the foreach cast
        /// throws on any other child. Each grid button goes to its ColNum,RowNum slot, and a later
        /// button at the same position replaces an earlier one. The page then redraws from mixEnter
        /// when that data exists and runs OPEN.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            meb = new UserControl.MixEnterButton[15, 5];
            // This loop variable shadows the curKey field, so loading never changes the selection.
            foreach (UserControl.MixEnterButton curKey in (parameter as System.Windows.Controls.Grid).Children)
            {
                if (!curKey.IsEntireButton)
                {
                    meb[curKey.ColNum, curKey.RowNum] = curKey;
                }
                else
                {
                    enb = curKey;
                }
            }
            if (NavigationViewModel.Instance.mixEnter!=null)
            {
                ReloadWholeKeyboard();
            }
            this.PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Deselects the key, clears the sub-page, hides the selector and removes all program
        /// flags. curKey and its position stay set.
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
            if (SelectorVisible == System.Windows.Visibility.Visible)
            {
                SelectorVisible = System.Windows.Visibility.Hidden;
            }
            ProgFlagClear();
        }

        /// <summary>
        /// Page commands are always allowed.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// The parameter is parsed case-insensitively into MixEnterPageCmd; Enum.Parse throws on
        /// unknown text.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            //执行命令转换解析
            MixEnterPageCmd key = (MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd), (string)parameter, true);
            switch (key)
            {
                case MixEnterPageCmd.LOCK:
                    // Toggles the lock of the key at the stored position and queues the lock
                    // report.
                    LockMixEnterKey(curKeyColNum, curKeyRowNum);
                    // The selector closes after toggling; the lock already shows.
                    this.PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixEnterPageCmd.SELECTOR_RETURN:
                    HideSelector();
                    if (curKey != null)
                    {
                        curKey.IsSelected = false;
                    }
                    break;
                case MixEnterPageCmd.RESET:
                    // Restores the defaults of the selected key, or of the whole board, then
                    // closes the selector as LOCK does.
                    ResetKey(curKeyColNum, curKeyRowNum);
                    this.PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixEnterPageCmd.OPEN:
                    // Only enables the page; LoadedCmd_Execute sends this command after mapping
                    // the buttons.
                    this.IsEnabled = true;
                    break;
                case MixEnterPageCmd.SINGLE:
                    // SINGLE, AREA and PROG each show a sub-page and hide the selector. The key
                    // stays selected so the sub-page's save acts on it.
                    CurPage = new Uri("Keyboard/GAS68/ME_Single.xaml", UriKind.Relative);
                    HideSelector();
                    break;
                case MixEnterPageCmd.AREA:
                    CurPage = new Uri("Keyboard/GAS68/ME_Area.xaml", UriKind.Relative);
                    HideSelector();
                    break;
                case MixEnterPageCmd.LAZER:
                    // LAZER and RIPPLE need no sub-page: they save at once with the current color,
                    // then deselect and redraw the key from mixEnter.
                    ME_Save(UserControl.MixEnterButton.ME_MODE.LAZER);
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    HideSelector();
                    break;
                case MixEnterPageCmd.RIPPLE:
                    ME_Save(UserControl.MixEnterButton.ME_MODE.RIPPLE);
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    HideSelector();
                    break;
                case MixEnterPageCmd.PROG:
                    CurPage = new Uri("Keyboard/GAS68/ME_Custom.xaml", UriKind.Relative);
                    HideSelector();
                    break;
                case MixEnterPageCmd.SUB_CLOSE_OVER:
                    // Runs the same cleanup as page unload.
                    UnloadedCmd_Execute(null);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Clears the pressed state on every mapped button. meb exists only after
        /// LoadedCmd_Execute, so this must run after load.
        /// </summary>
        public void KeyDownClear()
        {
            for (int colIdx = 0; colIdx < 15; colIdx++)
            {
                for (int rowIdx = 0; rowIdx < 5; rowIdx++)
                {
                    if (meb[colIdx, rowIdx] != null)
                    {
                        meb[colIdx, rowIdx].IsKeyDown = false;
                    }
                }
            }
        }
        /// <summary>
        /// Redraws all 75 grid slots, then the whole-board button through the 255,255 position.
        /// </summary>
        private void ReloadWholeKeyboard()
        {
            for (int colIdx = 0; colIdx < 15; colIdx++)
            {
                for (int rowIdx = 0; rowIdx < 5; rowIdx++)
                {
                    ReloadKey(colIdx, rowIdx);
                }
            }
            ReloadKey(255, 255);
        }
        /// <summary>
        /// Copies stored settings from mixEnter into one button. The 255,255 position selects the
        /// whole-board fields and button. Nothing happens while the button slot is empty or
        /// mixEnter is null.
        /// </summary>
        public void ReloadKey(int curCol, int curRow)
        {
            if (curCol == 255 && curRow == 255)
            {
                if (enb != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    // Only a stored 1 or 0 changes the flag; any other value leaves the button as
                    // it was. The lock flag below follows the same rule.
                    if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 1)
                    {
                        enb.IsCustomRGB = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 0)
                    {
                        enb.IsCustomRGB = false;
                    }
                    enb.CustomColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixEnter.entireR, NavigationViewModel.Instance.mixEnter.entireG, NavigationViewModel.Instance.mixEnter.entireB));
                    enb.Mode = (UserControl.MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.entireMode;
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
                    // Color and mode are always overwritten. The color is built from the stored
                    // bytes, for example r 255, g 0, b 255 gives magenta, and the mode byte is
                    // cast straight to ME_MODE.
                    meb[curCol, curRow].CustomColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b));
                    meb[curCol, curRow].Mode = (UserControl.MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode;
                }
            }
        }
        /// <summary>
        /// Acts only while a connection is selected, meaning conn_index is not -1. It lowers
        /// EnabledLevel, flips the stored lock and the button, and queues a report. Bytes 0 and 1
        /// are 0x08 and 0x09, byte 2 is 0, bytes 5 and 6 hold the column and row, and byte 7 holds
        /// the new lock value.
        /// </summary>
        private void LockMixEnterKey(byte col, byte row)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // Only 1 and 0 are flipped; any other stored value is left as it is and still sent
                // in byte 7.
                if (NavigationViewModel.Instance.mixEnter.key[col, row].locked == 1)
                {
                    NavigationViewModel.Instance.mixEnter.key[col, row].locked = 0;
                    meb[col, row].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.mixEnter.key[col, row].locked == 0)
                {
                    NavigationViewModel.Instance.mixEnter.key[col, row].locked = 1;
                    meb[col, row].IsLocked = true;
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[col, row].locked;
                // The write index wraps at 512: slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Puts one key, or the whole board at 255,255, back to defaults in mixEnter and queues a
        /// report. A key gets mode 1, no lock, no custom color, color 255,0,255, and a fresh
        /// ME_Custom with rollDelay 200. The whole board gets mode 1, no custom color and the same
        /// color. Byte 2 of this report is 1, while lock and save send 0. The button is then
        /// redrawn.
        /// </summary>
        private void ResetKey(byte col, byte row)
        {
            // As in lock and save, with conn_index -1 nothing changes and nothing is queued.
            if (NavigationViewModel.Instance.conn_index == -1) return;
            MainWindowViewModel.Instance.EnabledLevel--;
            if (col == 255 && row == 255)
            {
                NavigationViewModel.Instance.mixEnter.entireMode = 1;
                NavigationViewModel.Instance.mixEnter.entireCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.entireR = 255;
                NavigationViewModel.Instance.mixEnter.entireG = 0;
                NavigationViewModel.Instance.mixEnter.entireB = 255;
            }
            else
            {
                NavigationViewModel.Instance.mixEnter.key[col, row].mode = 1;
                NavigationViewModel.Instance.mixEnter.key[col, row].locked = 0;
                NavigationViewModel.Instance.mixEnter.key[col, row].isCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.key[col, row].r = 255;
                NavigationViewModel.Instance.mixEnter.key[col, row].g = 0;
                NavigationViewModel.Instance.mixEnter.key[col, row].b = 255;
                NavigationViewModel.Instance.mixEnter.key[col, row].custom = new ME_Custom();
                NavigationViewModel.Instance.mixEnter.key[col, row].custom.rollDelay = 200;
            }
            // The total is taken after the reset. A key that was in mode 5 is now mode 1, so its
            // program steps drop out of the sum sent here.
            UInt16 allStep = GetAllStep();
            // allStep is split low byte first. For example, 300 is sent as 44 in byte 3 and 1 in
            // byte 4.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = row;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            ReloadKey(col, row);
        }

        /// <summary>
        /// Adds custom.step over every key whose stored mode is 5, writes the sum to
        /// mixEnter.allStep and returns it. For example, two mode-5 keys with 10 and 20 steps give
        /// 30. The sum is a UInt16, so in an unchecked context it wraps past 65535.
        /// </summary>
        public UInt16 GetAllStep()
        {
            UInt16 steps = 0;
            for (byte idx = 0; idx < 5; idx++)
            {
                for (byte idy = 0; idy < 15; idy++)
                {
                    // The outer loop runs over rows and the inner over columns, but the array is
                    // indexed as [column, row], the same as meb.
                    if (NavigationViewModel.Instance.mixEnter.key[idy, idx].mode == 5)
                    {
                        steps += NavigationViewModel.Instance.mixEnter.key[idy, idx].custom.step;
                    }
                }
            }
            NavigationViewModel.Instance.mixEnter.allStep = steps;
            return steps;
        }
        public void ProgFlagClear()
        {
            for (int idx = 0; idx < 15; idx++)
            {
                for (int idy = 0; idy < 5; idy++)
                {
                    if (meb[idx, idy] != null)
                    {
                        meb[idx, idy].ProgFlagVisible = false;
                    }
                }
            }
        }
        /// <summary>
        /// Marks every button used by the first step entries of the program, taking the column and
        /// row of each entry. Positions with no button are skipped, and a repeated position is
        /// simply marked again. Flags set earlier are not removed here; ProgFlagClear does that.
        /// </summary>
        public void ProgFlagInit(ME_Custom mecKey)
        {
            for (int indx = 0; indx < mecKey.step; indx++)
            {
                int col = mecKey.col[indx];
                int row = mecKey.row[indx];
                if (meb[col, row] != null)
                {
                    meb[col, row].ProgFlagVisible = true;
                }
            }
        }
        /// <summary>
        /// Stores the chosen mode with the current custom flag and color, then queues a report, but
        /// only while a connection is selected. MixEnterEntire, not the stored position, decides
        /// whether the whole-board fields or the selected key's fields are written. The custom flag
        /// and color come from the selected button.
        /// </summary>
        public void ME_Save(UserControl.MixEnterButton.ME_MODE mode)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Lowered once per queued report, as in LockMixEnterKey and ResetKey.
                MainWindowViewModel.Instance.EnabledLevel--;
                if (NavigationViewModel.Instance.MixEnterEntire)
                {
                    NavigationViewModel.Instance.mixEnter.entireMode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.entireCustomRGB = IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.entireR = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.entireG = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.entireB = CustomColor.Color.B;
                }
                else
                {
                    // The key is addressed by the stored column and row set in KeyCmd_Execute.
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b = CustomColor.Color.B;
                }
                // The total is taken after this save changes the mode, so it counts the mode now
                // being written.
                UInt16 allStep = MixEnterViewModel.Instance.GetAllStep();
                // Same header as lock and reset; byte 2 is 0 as for lock.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                // Total steps go low byte first, as in ResetKey.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);
                // Bytes 5 and 6 carry the key position, or 255,255 for the whole board. Byte 7 is
                // read from the key array only for a real key, because 255,255 cannot index it.
                // For the whole board, byte 7 is sent as 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = MixEnterViewModel.Instance.curKeyColNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = MixEnterViewModel.Instance.curKeyRowNum;
                if (curKeyColNum != 255 || curKeyRowNum != 255)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked;
                }
                else
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 0;
                }
                // Bytes 8 to 12 hold the mode, the custom flag (1 or 0) and R, G, B. For example,
                // RIPPLE with custom color on and magenta sends (byte)RIPPLE, 1, 255, 0, 255.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = CustomColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = CustomColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = CustomColor.Color.B;
                // Only after every byte is filled does the index move to the next slot, wrapping
                // from 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
