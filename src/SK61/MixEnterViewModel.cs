/*
 * Drives an editor for per-key settings on a grid of up to 14 columns by 5 rows of MixEnterButton
 * controls, plus one entire button. Loading collects the buttons into meb and enb, then paints
 * them through ReloadKey from the model in NavigationViewModel.Instance.mixEnter. Clicking a
 * button makes it curKey and shows a selector, whose commands lock, reset or save that key or open
 * a sub-page. When a connection exists (conn_index not -1), lock, reset and save update mixEnter
 * and fill one slot of the connected device's send buffer, a ring of 512 slots whose writeAddr
 * then advances.
 */
using RenraDex.UserControl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK61
{
    public class MixEnterViewModel : Helpers.ViewModelBase
    {
        private static MixEnterViewModel _instance = null;
        /// <summary>
        /// Created on the first get. Several members here read through Instance rather than this,
        /// so replacing it with the setter redirects those reads.
        /// </summary>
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
        /// <summary>
        /// Starts Hidden, so the selector stays out of view until a key is clicked.
        /// </summary>
        private Visibility selectorVisible = Visibility.Hidden;
        /// <summary>
        /// Read only through FnMargin and AltMargin, which hand out these two values in swapped
        /// order depending on the last character of RomVer.
        /// </summary>
        private Thickness fnMargin = new Thickness(481, 182, 0, 0);
        private Thickness altMargin = new Thickness(528, 182, 0, 0);
        /// <summary>
        /// Filled by LoadedCmd_Execute as [ColNum, RowNum], and positions without a button stay
        /// null. Methods that walk it need the page to have loaded first.
        /// </summary>
        public MixEnterButton[,] meb = null;
        /// <summary>
        /// The button flagged IsEntireButton. It is addressed by the column and row pair 0xFF,
        /// 0xFF.
        /// </summary>
        public MixEnterButton enb = null;
        /// <summary>
        /// The key last clicked. Its position is copied to curKeyColNum and curKeyRowNum, with 0xFF
        /// in both for the entire button.
        /// </summary>
        public MixEnterButton curKey = null;
        public byte curKeyRowNum;
        public byte curKeyColNum;
        /// <summary>
        /// Wires the three relay commands to their handlers. No key state exists until the page
        /// loads.
        /// </summary>
        public MixEnterViewModel()
        {
            KeyCmd = new Helpers.RelayCommand(KeyCmd_Execute);
            RecUpDown = new Helpers.RelayCommand(RecUpDown_Execute);
            KeyUpDown = new Helpers.RelayCommand(KeyUpDown_Execute);
        }

        private Helpers.RelayCommand recUpDown;
        public Helpers.RelayCommand RecUpDown
        {
            get { return recUpDown; }
            set { recUpDown = value; }
        }
        /// <summary>
        /// Acts only while MixEnterEntire is set: text "0" shows the entire tip and any other value
        /// hides it. Otherwise the tip keeps its state.
        /// </summary>
        public void RecUpDown_Execute(object parameter)
        {
            if (NavigationViewModel.Instance.MixEnterEntire)
            {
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

        private Helpers.RelayCommand keyUpDown;
        public Helpers.RelayCommand KeyUpDown
        {
            get { return keyUpDown; }
            set { keyUpDown = value; }
        }
        /// <summary>
        /// The parameter text is state,row,col. For example, "1,2,7" gives state 1, row 2 and
        /// column 7.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            // While ME_CustomViewModel holds a hook, each key event is recorded. Without one, the
            // event only drives the custom page's tip.
            Hook hook = null;
            if (ME_CustomViewModel.Instance.hook != null)
            {
                hook = ME_CustomViewModel.Instance.hook;
            }
            // Split before the hook check because the tip branch also reads the first field.
            string[] param = parameter.ToString().Split(',');
            if (hook != null)
            {
                // Convert.ToByte throws on text that is not a number from 0 to 255, so all three
                // fields must be present and in range when recording.
                byte state = Convert.ToByte(param[0]);
                byte row = Convert.ToByte(param[1]);
                byte col = Convert.ToByte(param[2]);
                // The slot at writeAddr is filled in place before the index moves, so the entry is
                // complete once writeAddr passes it.
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = (byte)Hook.ClickType.KEYBOARD;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = (ushort)hook.progTim.GetDelay();
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;
                hook.clickKeyboardFIFO.writeAddr++;
                // Wraps the write index into a ring of MAX_PROG_STEP entries. If it were 100,
                // index 99 would go to 100 and back to 0, reusing the oldest slot.
                hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
            else
            {
                // Uri equality compares the relative addresses, so the tip is touched only while
                // the page set by the PROG command is current.
                if (CurPage == new Uri("/Me_Custom/ME_CustomPage.xaml", UriKind.Relative))
                {
                    if (param[0] == "0")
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
        /// Reads and writes the speed directly in devCfg. A changed value also increments
        /// newTaskID, while setting the same value does neither. No change notification is raised
        /// here.
        /// </summary>
        public UInt16 MixEnterArgbSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.meArgbSpeed;
            }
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
        /// Same pattern as MixEnterArgbSpeed, applied to the spread speed field.
        /// </summary>
        public UInt16 MixEnterSpreadSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.meSpreadSpeed;
            }
            set
            {
                if (NavigationViewModel.Instance.devCfg.meSpreadSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meSpreadSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        private Thickness selectorLocation;
        /// <summary>
        /// Raises change notification on every set, even when the value is unchanged.
        /// </summary>
        public Thickness SelectorLocation
        {
            get { return selectorLocation; }
            set
            {
                selectorLocation = value;
                OnPropertyChanged("SelectorLocation");
            }
        }
        public Visibility SelectorVisible
        {
            get { return selectorVisible; }
            set
            {
                selectorVisible = value;
                OnPropertyChanged("SelectorVisible");
            }
        }
        /// <summary>
        /// Presents curKey's boolean as 0 or 1 for the byte-sized model and buffer fields. On set,
        /// any nonzero byte, such as 2, becomes true. curKey must be set.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return Convert.ToByte(Instance.curKey.IsCustomRGB);
            }
            set
            {
                Instance.curKey.IsCustomRGB = Convert.ToBoolean(value);
            }
        }
        /// <summary>
        /// Passes straight through to curKey's brush. ME_Save reads its Color channels, so curKey
        /// must be set before saving.
        /// </summary>
        public SolidColorBrush CustomColor
        {
            get
            {
                return Instance.curKey.CustomColor;
            }
            set
            {
                Instance.curKey.CustomColor = value;
            }
        }
        private bool isEntireSelected;
        public bool IsEntireSelected
        {
            get { return isEntireSelected; }
            set
            {
                isEntireSelected = value;
                OnPropertyChanged("IsEntireSelected");
            }
        }
        private bool isEntireTipShow;
        public bool IsEntireTipShow
        {
            get { return isEntireTipShow; }
            set
            {
                isEntireTipShow = value;
                OnPropertyChanged("IsEntireTipShow");
            }
        }

        /// <summary>
        /// Chooses by the last character of RomVer. An ending of "0" returns fnMargin; any other
        /// ending, as in "V1.2", returns altMargin. RomVer must be non-empty for Substring to
        /// succeed.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if(NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length-1,1)== "0")
                {
                    return fnMargin;
                }
                return altMargin;
            }
        }
        /// <summary>
        /// Mirror of FnMargin: for the same RomVer the two getters return opposite fields.
        /// </summary>
        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "0")
                {
                    return altMargin;
                }
                return fnMargin;
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // A fresh 14 by 5 array is built on each load, so buttons from an earlier load are
            // dropped.
            meb = new MixEnterButton[14, 5];
            Grid parent = parameter as Grid;
            // Every Grid child must be a MixEnterButton, or the foreach cast throws, and ColNum
            // must be below 14 and RowNum below 5. A later child at the same position overwrites
            // an earlier one, and the last entire button found becomes enb.
            foreach (MixEnterButton child in parent.Children)
            {
                if (!child.IsEntireButton)
                {
                    meb[child.ColNum, child.RowNum] = child;
                }
                else
                {
                    enb = child;
                }
            }
            // Painting is skipped until mixEnter has been read, and the buttons then keep their
            // own initial values.
            if (NavigationViewModel.Instance.mixEnter != null)
            {
                Word_Show();
            }
            // Routed through PageCmd so that the OPEN case sets IsEnabled.
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Also run by SUB_CLOSE_OVER with a null parameter, which it does not read. It deselects
        /// the button but leaves curKey and its indices as they are. ProgFlagClear needs meb from a
        /// prior load.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            if (CurPage != null)
                CurPage = null;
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
        /// <summary>
        /// The parameter must name a MixEnterPageCmd member, compared case-insensitively, or
        /// Enum.Parse throws. LOCK and RESET re-enter this method with SELECTOR_RETURN.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            MixEnterPageCmd mode = (MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd), (string)parameter, true);
            switch (mode)
            {
                case MixEnterPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case MixEnterPageCmd.LOCK:
                    // LOCK and RESET close the selector afterwards.
                    ToggleKeyLock(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixEnterPageCmd.SELECTOR_RETURN:
                    HideSelector();
                    if (curKey != null)
                    {
                        curKey.IsSelected = false;
                    }
                    break;
                case MixEnterPageCmd.RESET:
                    // ResetKey handles the 0xFF pair, so reset also applies when the entire button
                    // is selected.
                    ResetKey(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixEnterPageCmd.SINGLE:
                    // SINGLE, AREA and PROG only switch CurPage and hide the selector. curKey
                    // stays selected for the sub-page, and ME_SingleViewModel deselects it on save
                    // or close.
                    CurPage = new Uri("/Me_Single/ME_SinglePage.xaml", UriKind.Relative);
                    HideSelector();
                    break;
                case MixEnterPageCmd.AREA:
                    CurPage = new Uri("/Me_Area/ME_AreaPage.xaml", UriKind.Relative);
                    HideSelector();
                    break;
                case MixEnterPageCmd.LAZER:
                    // LAZER and RIPPLE need no sub-page. The mode is saved at once, then the key
                    // is deselected and redrawn from the model.
                    ME_Save(UserControl.MixEnterButton.ME_MODE.LAZER);
                    if (Instance.curKey != null)
                    {
                        Instance.curKey.IsSelected = false;
                        Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                    }
                    HideSelector();
                    break;
                case MixEnterPageCmd.RIPPLE:
                    ME_Save(UserControl.MixEnterButton.ME_MODE.RIPPLE);
                    if (Instance.curKey != null)
                    {
                        Instance.curKey.IsSelected = false;
                        Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                    }
                    HideSelector();
                    break;
                case MixEnterPageCmd.PROG:
                    CurPage = new Uri("/Me_Custom/ME_CustomPage.xaml", UriKind.Relative);
                    HideSelector();
                    break;
                // Ends the sub-page session the same way as unloading the page.
                case MixEnterPageCmd.SUB_CLOSE_OVER:
                    UnloadedCmd_Execute(null);
                    break;
                // These commands are accepted but do nothing here.
                case MixEnterPageCmd.SAVE:
                case MixEnterPageCmd.CANCEL:
                case MixEnterPageCmd.SUB_CLOSE_SAVE:
                case MixEnterPageCmd.SUB_CLOSE_NOSAVE:
                case MixEnterPageCmd.SUB_CLOSE:
                    break;
            }
        }
        private Helpers.RelayCommand keyCmd;
        public Helpers.RelayCommand KeyCmd
        {
            get { return keyCmd; }
            set { keyCmd = value; }
        }
        /// <summary>
        /// Only Common-style buttons are selectable, and other styles ignore the click. The
        /// parameter must be a MixEnterButton.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if ((parameter as MixEnterButton).CurStyle == MixEnterButtonStyle.Common)
            {
                // The outgoing key's values are read first, then its bindings are cleared and the
                // values are written back as local values. Clearing a binding alone would drop the
                // bound value, so this order keeps what the old key displayed.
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
                // The entire button gets the 0xFF, 0xFF pair, which ReloadKey, ResetKey and the
                // position bytes in ME_Save test for.
                if (curKey.IsEntireButton)
                {
                    curKeyRowNum = 0xFF;
                    curKeyColNum = 0xFF;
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
        /// Both helpers change SelectorVisible only when needed, avoiding redundant notifications.
        /// HideSelector turns only Visible into Hidden and leaves Collapsed alone.
        /// </summary>
        void ShowSelector()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        void HideSelector()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Clears the pressed state on each button present in meb and skips empty positions.
        /// </summary>
        public void KeyDownClear()
        {
            for (int i = 0; i < 14; i++)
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
        /// Redraws all 70 grid positions, columns 0 to 13 by rows 0 to 4, then the entire button
        /// through the 0xFF pair.
        /// </summary>
        void Word_Show()
        {
            for (int i = 0; i < 14; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    ReloadKey(i, j);
                }
            }
            ReloadKey(0xFF, 0xFF);
        }
        /// <summary>
        /// The 0xFF, 0xFF pair selects enb and mixEnter's entire fields. Any other pair selects
        /// meb[curCol, curRow] and key[curCol, curRow] and must lie within columns 0 to 13 and rows
        /// 0 to 4. Nothing changes if the button is missing or mixEnter is not loaded.
        /// </summary>
        public void ReloadKey(int curCol, int curRow)
        {
            if (curCol == 0xFF && curRow == 0xFF)
            {
                if (enb != null &&
                    NavigationViewModel.Instance.mixEnter != null)
                {
                    // Only 1 and 0 set the flag. Any other stored byte leaves the button's current
                    // value.
                    if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 1)
                    {
                        enb.IsCustomRGB = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 0)
                    {
                        enb.IsCustomRGB = false;
                    }
                    enb.CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.entireR,
                                                                    NavigationViewModel.Instance.mixEnter.entireG,
                                                                    NavigationViewModel.Instance.mixEnter.entireB));
                    // The stored byte is cast directly to ME_MODE.
                    enb.Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.entireMode;
                }
            }
            else
            {
                if (meb[curCol, curRow] != null &&
                    NavigationViewModel.Instance.mixEnter != null)
                {
                    // As with the custom-RGB flag below, a locked byte other than 0 or 1 leaves
                    // IsLocked unchanged.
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
                    meb[curCol, curRow].CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r,
                                                                                NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g,
                                                                                NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b));
                    meb[curCol, curRow].Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode;
                }
            }
        }
        /// <summary>
        /// Flips the stored lock between 1 and 0 and mirrors it on the button. A stored value other
        /// than 0 or 1 is left as is but still queued. col and row index both mixEnter.key and meb,
        /// so they must name a grid key.
        /// </summary>
        void ToggleKeyLock(byte col, byte row)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Decremented once per queued command, as in ResetKey and ME_Save.
                MainWindowViewModel.Instance.EnabledLevel--;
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
                // The slot at writeAddr gets bytes 0 to 2 as 8, 9 and 0, then column, row and the
                // new lock value in bytes 5 to 7. Bytes 3 and 4 are not written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[col, row].locked;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Advances and wraps the ring of 512 slots, so after writeAddr 511 the next slot
                // is 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// As in lock and save, with conn_index -1 nothing changes and nothing is queued.
        /// </summary>
        void ResetKey(byte col, byte row)
        {
            if (NavigationViewModel.Instance.conn_index == -1) return;
            MainWindowViewModel.Instance.EnabledLevel--;
            // The 0xFF pair resets the entire settings. Any other pair resets that key, including
            // its lock, and replaces its ME_Custom with a new one whose rollDelay is 200.
            if (col == 0xFF && row == 0xFF)
            {
                NavigationViewModel.Instance.mixEnter.entireMode = 1;
                NavigationViewModel.Instance.mixEnter.entireCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.entireR = 0xFF;
                NavigationViewModel.Instance.mixEnter.entireG = 0x00;
                NavigationViewModel.Instance.mixEnter.entireB = 0xFF;
            }
            else
            {
                NavigationViewModel.Instance.mixEnter.key[col, row].mode = 1;
                NavigationViewModel.Instance.mixEnter.key[col, row].locked = 0;
                NavigationViewModel.Instance.mixEnter.key[col, row].isCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.key[col, row].r = 0xFF;
                NavigationViewModel.Instance.mixEnter.key[col, row].g = 0x00;
                NavigationViewModel.Instance.mixEnter.key[col, row].b = 0xFF;
                NavigationViewModel.Instance.mixEnter.key[col, row].custom = new ME_Custom();
                NavigationViewModel.Instance.mixEnter.key[col, row].custom.rollDelay = 200;
            }
            // Computed after the reset so the total leaves out a key that has left mode 5. For
            // example, two mode-5 keys with 10 and 4 steps total 14; resetting the 4-step key
            // sends 10.
            UInt16 allstep = GetAllStep();

            // The 16-bit total goes low byte first: 300 is 0x012C, so byte 3 gets 0x2C and byte 4
            // gets 0x01.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allstep;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allstep >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
            // Byte 2 is 1 here, where lock and save write 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;
            // For the entire reset, col and row are both 0xFF.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = row;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            // Redraws the reset button from the model; the 0xFF pair redraws enb.
            ReloadKey(col, row);
        }
        /// <summary>
        /// Sums custom.step over each key whose mode is 5, walking rows 0 to 4 and columns 0 to 13.
        /// The sum is stored in mixEnter.allStep before being returned. Each such key needs a
        /// custom object, and the UInt16 sum wraps past 65535.
        /// </summary>
        public UInt16 GetAllStep()
        {
            UInt16 allstep = 0;
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 14; j++)
                {
                    if (NavigationViewModel.Instance.mixEnter.key[j, i].mode == 5)
                    {
                        allstep += NavigationViewModel.Instance.mixEnter.key[j, i].custom.step;
                    }
                }
            }
            NavigationViewModel.Instance.mixEnter.allStep = allstep;
            return allstep;
        }
        /// <summary>
        /// Hides the program flags on each button present and needs meb from a prior load.
        /// </summary>
        public void ProgFlagClear()
        {
            for (int i = 0; i < 14; i++)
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
        /// Marks the first step positions in mecKey's col and row arrays. For example, step 3 with
        /// col {2, 5, 5} and row {1, 1, 2} flags [2,1], [5,1] and [5,2]. Flags already set stay
        /// set, so ProgFlagClear is needed before showing another key.
        /// </summary>
        public void ProgFlagInit(ME_Custom mecKey)
        {
            for (int i = 0; i < mecKey.step; i++)
            {
                int c = mecKey.col[i];
                int r = mecKey.row[i];
                if (meb[c, r] != null)
                {
                    meb[c, r].ProgFlagVisible = true;
                }
            }
        }
        /// <summary>
        /// Copies mode, custom-RGB flag and color from curKey into either the entire fields or the
        /// selected key, chosen by MixEnterEntire, then queues one slot. curKey must be set.
        /// </summary>
        public void ME_Save(MixEnterButton.ME_MODE mode)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                if (NavigationViewModel.Instance.MixEnterEntire)
                {//全局赋参
                    NavigationViewModel.Instance.mixEnter.entireMode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.entireCustomRGB = IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.entireR = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.entireG = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.entireB = CustomColor.Color.B;
                }
                else
                {//单个按键赋参
                    // curKeyColNum and curKeyRowNum must name a grid position here, not the 0xFF
                    // pair.
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].mode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].isCustomRGB = IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].r = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].g = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].b = CustomColor.Color.B;
                }
                // The step total is read after the new mode is stored, so a key switching into or
                // out of mode 5 is reflected in the total that is sent.
                UInt16 all = Instance.GetAllStep();
                // Header bytes 0 to 2 match ToggleKeyLock. Bytes 3 and 4 carry the step total, low
                // byte first.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)all;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(all >> 8);
                //如果为多个,则不设置该信息 该参数主要用在多个只选中一个时 有些信息不需要改动.所以发送该信息
                if (curKeyColNum != 0xFF || curKeyRowNum != 0xFF)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = Instance.curKeyColNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = Instance.curKeyRowNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].locked;
                }
                // Bytes 8 to 12 carry the mode, the custom-RGB flag as 0 or 1, and the red, green
                // and blue channels.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = CustomColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = CustomColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = CustomColor.Color.B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Same 512-slot wrap as the other queued commands.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
