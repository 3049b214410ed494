/*
 * Drives the mix-color lighting page. It maps the page's buttons into a 15-by-6 grid indexed by
 * column and row, plus one whole-board button. It tracks the key the user picks and keeps each
 * button's look in step with the mixEnter data held by NavigationViewModel. Save, lock and reset
 * first change that shared data, then queue one report in the current connection's send ring of
 * 512 slots and lower MainWindowViewModel's EnabledLevel. LoadedCmd_Execute must run first,
 * because it builds the grid that the other methods index. Key reports are either logged into the
 * custom editor's hook queue or used to toggle a tip.
 */
using System;
using System.Windows;
using System.Windows.Media;
using RenraDex.Helpers;
using RenraDex.Keyboard;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.Pro84
{
    public class MixEnterViewModel : ViewModelBase
    {
        #region 自定义类的单例模式实现
        private static MixEnterViewModel instance = null;
        /// <summary>
        /// The instance is created on first read. The setter can swap it, and the sub pages reach
        /// this page through it.
        /// </summary>
        public static MixEnterViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MixEnterViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        #endregion
        //---------------------------------------------------------------------------------------------
        public MixEnterButton[,] meb;
        /// <summary>
        /// This is the button whose IsEntireButton is true. It stands for the whole board and is
        /// addressed as column 255, row 255.
        /// </summary>
        public MixEnterButton enb;
        private Visibility selectorVisible = Visibility.Hidden;
        private Thickness selectorLocation;
        /// <summary>
        /// FnMargin and AltMargin choose between these two fixed margins, depending on the last
        /// character of the ROM version.
        /// </summary>
        private Thickness fnMargin = new Thickness(481, 182, 0, 0);
        private Thickness altMargin = new Thickness(528, 182, 0, 0);
        /// <summary>
        /// This is the button last picked through KeyCmd. curKeyRowNum and curKeyColNum hold its
        /// grid position, or 255 each for the whole-board button. All three stay set after the key
        /// is deselected, so later SAVE, LOCK and RESET commands still address it.
        /// </summary>
        public MixEnterButton curKey = null;
        public byte curKeyRowNum = 0;
        public byte curKeyColNum = 0;
        private bool isEntireSelected = false;
        private bool isEntireTipShow = false;
        //---------------------------------------------------------------------------------------------
        private RelayCommand recUpDown;
        private RelayCommand keyUpDown;
        //---------------------------------------------------------------------------------------------
        public MixEnterViewModel()
        {
            // Connects the three commands declared in this class to their handlers.
            KeyCmd = new RelayCommand(new Action<object>(KeyCmd_Execute));
            RecUpDown = new RelayCommand(new Action<object>(RecUpDown_Execute));
            KeyUpDown = new RelayCommand(new Action<object>(KeyUpDown_Execute));
        }
        //---------------------------------------------------------------------------------------------
        #region recUpDown recUpDown_Execute
        public RelayCommand RecUpDown
        {
            get
            {
                return recUpDown;
            }
            set
            {
                recUpDown = value;
            }
        }
        public void RecUpDown_Execute(object parameter)
        {
            // The tip is shown when the parameter is "1" and hidden otherwise. This only happens
            // while whole-board mode is on; in per-key mode the tip keeps its last value.
            if (NavigationViewModel.Instance.MixEnterEntire == true)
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
        #endregion
        //---------------------------------------------------------------------------------------------
        #region keyUpDown keyUpDown_Execute
        public RelayCommand KeyUpDown
        {
            get
            {
                return keyUpDown;
            }
            set
            {
                keyUpDown = value;
            }
        }
        /// <summary>
        /// The parameter is a comma-separated string of state, row and column. For example, "1,2,5"
        /// gives state 1, row 2, column 5.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            Hook hk = null;
            // The hook is read from the custom page's view model, so key reports are only recorded
            // while that page holds a live hook.
            if (ME_CustomViewModel.Instance.hook != null)
            {
                hk = ME_CustomViewModel.Instance.hook;
            }
            string[] keyInfo = parameter.ToString().Split(',');
            if (hk != null)       //hook活着
            {
                byte mecState = Convert.ToByte(keyInfo[0]);
                byte mecRow = Convert.ToByte(keyInfo[1]);
                byte mecCol = Convert.ToByte(keyInfo[2]);
                // Fills the record at the FIFO write position: type 0, the delay from progTim cast
                // to ushort so only its low 16 bits remain, then state, row and column.
                hk.clickKeyboardFIFO.data[hk.clickKeyboardFIFO.writeAddr].type = 0;
                hk.clickKeyboardFIFO.data[hk.clickKeyboardFIFO.writeAddr].delay = (ushort)hk.progTim.GetDelay();
                hk.clickKeyboardFIFO.data[hk.clickKeyboardFIFO.writeAddr].state = mecState;
                hk.clickKeyboardFIFO.data[hk.clickKeyboardFIFO.writeAddr].row = mecRow;
                hk.clickKeyboardFIFO.data[hk.clickKeyboardFIFO.writeAddr].col = mecCol;
                hk.clickKeyboardFIFO.writeAddr++;
                // The write index wraps at MAX_PROG_STEP. With a limit of 100, for example, index
                // 99 plus 1 becomes 0 and older records are overwritten.
                hk.clickKeyboardFIFO.writeAddr %= hk.MAX_PROG_STEP;
            }
            else
            {
                // Without a hook, a key report only toggles the custom page's tip, and only while
                // that page is the current one. Uri equality compares the two relative addresses.
                if (CurPage == (new Uri("ME_CustomPage.xaml", UriKind.Relative)))
                {
                    if (keyInfo[0] == "1")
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
        #endregion
        //---------------------------------------------------------------------------------------------
        #region 滑动条速度相关
        public ushort MixEnterArgbSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.meArgbSpeed;
            }
            set
            {
                // The value is written straight into devCfg, and newTaskID is bumped only on a
                // real change. Setting the same speed twice does not start a new task. No
                // property-changed event is raised.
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
            set
            {
                // Follows the same rule as the ARGB speed: write only on change, then bump
                // newTaskID.
                if (NavigationViewModel.Instance.devCfg.meSpreadSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meSpreadSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        #endregion
        //---------------------------------------------------------------------------------------------
        public Thickness SelectorLocation             //选择器矩形位置
        {
            get
            {
                return selectorLocation;
            }
            set
            {
                selectorLocation = value;
                // Raises the change event on every set, even when the value is the same.
                OnPropertyChanged();
            }
        }
        public Visibility SelectorVisible             //选择器矩形是否可见
        {
            get
            {
                return selectorVisible;
            }
            set
            {
                selectorVisible = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Turns curKey's boolean into a byte of 1 or 0 for the device data. On set, any nonzero
        /// byte becomes true. It reads curKey through the singleton, so a key must be picked first.
        /// </summary>
        public byte IsCustomRGB                              //获取当前key是否自定义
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
        /// ME_Save reads the R, G and B bytes it stores and sends from this brush.
        /// </summary>
        public SolidColorBrush CustomColor                //获取当前key的颜色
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
        public bool IsEntireSelected
        {
            get
            {
                return isEntireSelected;
            }
            set
            {
                isEntireSelected = value;
                OnPropertyChanged();
            }
        }
        public bool IsEntireTipShow
        {
            get
            {
                return isEntireTipShow;
            }
            set
            {
                isEntireTipShow = value;
                OnPropertyChanged();
            }
        }
        public Thickness FnMargin
        {
            get
            {
                // When RomVer ends in "1", Fn gets the margin at 481 and Alt the one at 528. Any
                // other ending swaps them. AltMargin below mirrors this test.
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "1")
                {
                    return fnMargin;
                }
                else
                {
                    return altMargin;
                }
            }
        }
        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "1")
                {
                    return altMargin;
                }
                else
                {
                    return fnMargin;
                }
            }
        }
        //---------------------------------------------------------------------------------------------
        #region 页面初始加载时，把有的东西都来过一遍
        public override void LoadedCmd_Execute(object parameter)
        {
            // The grid is rebuilt on each load, 15 columns by 6 rows, indexed [column, row]. Each
            // child of the passed Grid is cast to MixEnterButton, so the Grid must hold only such
            // buttons.
            meb = new MixEnterButton[15, 6];
            foreach (MixEnterButton mex in (parameter as System.Windows.Controls.Grid).Children)
            {
                if (mex.IsEntireButton == false)
                {
                    // Grid positions with no button stay null, and the loops below skip them.
                    meb[mex.ColNum, mex.RowNum] = mex;
                }
                else
                {
                    // If more than one whole-board button is present, the last one in child order
                    // is kept.
                    enb = mex;
                }
            }
            // Buttons are filled from device data only once mixEnter exists; until then they keep
            // their defaults.
            if (NavigationViewModel.Instance.mixEnter != null)
            {
                ReloadMixEnterKey();
            }
            // Goes through PageCmd so that OPEN runs PageCmd_Execute and enables the page.
            PageCmd.Execute("OPEN");
        }
        #endregion
        //---------------------------------------------------------------------------------------------
        public override void UnloadedCmd_Execute(object parameter)
        {
            // On unload the key is deselected but curKey and its numbers are kept. The sub page is
            // dropped, the selector hidden and all programming flags cleared.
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
        //---------------------------------------------------------------------------------------------
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsed case-insensitively like the sub page's commands. A string that names no
            // member makes Enum.Parse throw.
            MixEnterPageCmd cmd = (MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MixEnterPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case MixEnterPageCmd.LOCK:
                    // Toggles the current key's lock, then hides the selector and deselects the
                    // key through SELECTOR_RETURN.
                    MixEnterLock(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixEnterPageCmd.SUB_CLOSE_OVER:
                case MixEnterPageCmd.PROG:
                case MixEnterPageCmd.SINGLE:
                case MixEnterPageCmd.AREA:
                case MixEnterPageCmd.LAZER:
                case MixEnterPageCmd.RIPPLE:
                case MixEnterPageCmd.SUB_CLOSE:
                    // SUB_CLOSE falls through to break and does nothing. SUB_CLOSE_OVER runs the
                    // unload cleanup while the page stays loaded.
                    if (cmd != MixEnterPageCmd.SUB_CLOSE && cmd != MixEnterPageCmd.SUB_CLOSE_OVER)
                    {
                        if (cmd == MixEnterPageCmd.SINGLE)
                        {
                            // SINGLE, AREA and PROG only set CurPage and hide the selector. Any
                            // saving happens later from the sub page.
                            CurPage = new Uri("ME_SinglePage.xaml", UriKind.Relative);
                            HideSelector();
                        }
                        else if (cmd == MixEnterPageCmd.AREA)
                        {
                            CurPage = new Uri("ME_AreaPage.xaml", UriKind.Relative);
                            HideSelector();
                        }
                        else if (cmd == MixEnterPageCmd.PROG)
                        {
                            CurPage = new Uri("ME_CustomPage.xaml", UriKind.Relative);
                            HideSelector();
                        }
                        else if (cmd == MixEnterPageCmd.LAZER)
                        {
                            // LAZER needs no sub page. It saves at once in that mode, deselects
                            // the key and redraws it from the stored data, as the single page's
                            // SAVE does.
                            ME_Save(MixEnterButton.ME_MODE.LAZER);
                            if (Instance.curKey != null)
                            {
                                Instance.curKey.IsSelected = false;
                                Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                            }
                            HideSelector();
                        }
                        else if (cmd == MixEnterPageCmd.RIPPLE)
                        {
                            // RIPPLE follows the same save, deselect and redraw steps as LAZER,
                            // only with its own mode.
                            ME_Save(MixEnterButton.ME_MODE.RIPPLE);
                            if (Instance.curKey != null)
                            {
                                Instance.curKey.IsSelected = false;
                                Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                            }
                            HideSelector();
                        }
                    }
                    else if (cmd == MixEnterPageCmd.SUB_CLOSE_OVER)
                    {
                        UnloadedCmd_Execute(null);
                    }
                    break;
                case MixEnterPageCmd.SELECTOR_RETURN:
                    // Hides the selector and deselects the key, but leaves curKey and its position
                    // set.
                    HideSelector();
                    if (curKey != null)
                    {
                        curKey.IsSelected = false;
                    }
                    break;
                case MixEnterPageCmd.RESET:
                    // Resets whatever position is current, so 255,255 resets the whole-board
                    // settings.
                    ResetMixEnter(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                default: break;
            }
        }
        //---------------------------------------------------------------------------------------------
        #region 选择器矩形PageCmd使用的函数
        private void VisibleSelector()
        {
            // Sets the value only on a change, so the property-changed event is not raised again
            // for the same state.
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        private void HideSelector()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }


        #endregion
        private RelayCommand keyCmd;
        public RelayCommand KeyCmd
        {
            get
            {
                return keyCmd;
            }
            set
            {
                keyCmd = value;
            }
        }
        public void KeyCmd_Execute(object parameter)
        {
            // Only buttons in Common style can be picked; a click on a button in any other style
            // does nothing.
            if ((parameter as MixEnterButton).CurStyle == MixEnterButtonStyle.Common)
            {
                if (curKey != null)
                {
                    // Before switching keys, the old button's bindings are cleared and its current
                    // values written back as local values. The old button then keeps its color and
                    // flag instead of following IsCustomRGB and CustomColor, which will read the
                    // new curKey.
                    System.Windows.Data.BindingOperations.ClearBinding(curKey, MixEnterButton.IsCustomRGBProperty);
                    curKey.IsCustomRGB = Convert.ToBoolean(IsCustomRGB);
                    System.Windows.Data.BindingOperations.ClearBinding(curKey, MixEnterButton.CustomColorProperty);
                    curKey.CustomColor = CustomColor;
                }
                curKey = (parameter as MixEnterButton);
                if (curKey.IsEntireButton == true)
                {
                    // The whole-board button has no grid slot, so both numbers are set to 255.
                    // ME_Save, ResetMixEnter and ReloadKey test for 255,255.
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
                VisibleSelector();
            }

        }
        //---------------------------------------------------------------------------------------------
        #region 清除按键的按下状态
        public void KeyDownClear()    //清除所有按钮被按下的状态
        {
            // y walks the 15 columns and x the 6 rows, matching meb[column, row]. Empty slots are
            // skipped.
            for (int y = 0; y < 15; y++)
            {
                for (int x = 0; x < 6; x++)
                {
                    if (meb[y, x] != null)
                    {
                        meb[y, x].IsKeyDown = false;
                    }
                }
            }
        }
        #endregion
        //---------------------------------------------------------------------------------------------
        #region 获取设备枚举信息时，重载所有按键的颜色和模式信息
        private void ReloadMixEnterKey()           //重新加载所有键位
        {
            for (int y = 0; y < 15; y++)         //每轮循环都是列的序号在增加，15是所有列的最大数量   
            {
                for (int x = 0; x < 6; x++)      //每轮循环都是排的序号在增加，6是排的最大数量
                {
                    ReloadKey(y, x);
                }
            }
            // After every grid key, 255,255 redraws the whole-board button.
            ReloadKey(255, 255);
        }
        #endregion
        //---------------------------------------------------------------------------------------------
        #region 重载指定的key
        public void ReloadKey(int curCol, int curRow)
        {
            if (curCol == 255 && curRow == 255)
            {
                if (enb != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    // Only a stored flag of 1 or 0 changes the button; any other byte leaves its
                    // IsCustomRGB as it was.
                    if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 1)
                    {
                        enb.IsCustomRGB = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 0)
                    {
                        enb.IsCustomRGB = false;
                    }
                    // The brush is rebuilt from the stored bytes. For example, the reset values
                    // 255, 0, 255 give magenta.
                    enb.CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.entireR, NavigationViewModel.Instance.mixEnter.entireG, NavigationViewModel.Instance.mixEnter.entireB));
                    // The stored mode byte is cast directly to ME_MODE. A byte outside the enum is
                    // kept as a bare number.
                    enb.Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.entireMode;
                }
            }
            else if (meb[curCol, curRow] != null && NavigationViewModel.Instance.mixEnter != null)
            {
                // Lock and custom flag follow the same rule: only 1 or 0 changes the button, and
                // any other byte leaves it alone.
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
        #endregion
        //---------------------------------------------------------------------------------------------
        #region 锁定当前按键
        private void MixEnterLock(byte col, byte row)
        {
            // With conn_index at -1 nothing changes and nothing is queued. Otherwise EnabledLevel
            // is lowered once for the one queued report.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // The stored lock byte and the button are toggled together. A byte other than 0 or
                // 1 is left unchanged, but it is still sent in byte 7.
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

                // The report goes into the current slot: bytes 0 and 1 are 8 and 9, byte 2 is 0 as
                // in a save, bytes 5 and 6 are column and row, and byte 7 is the new lock state.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[col, row].locked;
                // The write index wraps at 512, so slot 511 plus 1 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
        //---------------------------------------------------------------------------------------------
        #region 重置
        private void ResetMixEnter(byte col, byte row)
        {
            // As in lock and save, with conn_index -1 nothing changes and nothing is queued.
            if (NavigationViewModel.Instance.conn_index == -1) return;
            // One report is queued per reset, so EnabledLevel is lowered once.
            MainWindowViewModel.Instance.EnabledLevel--;
            if (col == 0xFF && row == 0xFF)    //重置全键盘
            {
                // The whole-board defaults are mode 1, custom RGB off and color 255, 0, 255.
                // Per-key lock and custom data are not touched here.
                NavigationViewModel.Instance.mixEnter.entireMode = 1;
                NavigationViewModel.Instance.mixEnter.entireCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.entireR = 255;
                NavigationViewModel.Instance.mixEnter.entireG = 0;
                NavigationViewModel.Instance.mixEnter.entireB = 255;
            }
            else                    //重置当前键位
            {
                // A single key goes back to mode 1, unlocked, custom RGB off and the same default
                // color. Its custom program is replaced by a fresh ME_Custom with rollDelay 200.
                NavigationViewModel.Instance.mixEnter.key[col, row].mode = 1;
                NavigationViewModel.Instance.mixEnter.key[col, row].locked = 0;
                NavigationViewModel.Instance.mixEnter.key[col, row].isCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.key[col, row].r = 255;
                NavigationViewModel.Instance.mixEnter.key[col, row].g = 0;
                NavigationViewModel.Instance.mixEnter.key[col, row].b = 255;
                NavigationViewModel.Instance.mixEnter.key[col, row].custom = new ME_Custom();
                NavigationViewModel.Instance.mixEnter.key[col, row].custom.rollDelay = 200;
            }
            // The step total is taken after the reset, so a key that has just left custom mode no
            // longer counts.
            ushort allStepNum = GetAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStepNum;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStepNum >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
            // Byte 2 is 1 here, where lock and save send 0. The step total goes low byte first
            // into bytes 3 and 4; for example, 300 gives 44 and 1.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = row;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            // Redraws the reset position from the new data; 255,255 redraws the whole-board
            // button.
            ReloadKey(col, row);
        }
        #endregion
        //------------------------------------------
        public UInt16 GetAllStep()
        {
            // Adds the step counts of every key whose mode is CUSTOM, stores the sum in
            // mixEnter.allStep and returns it. Here r walks the 15 columns and c the 6 rows. The
            // sum is 16-bit, so under default unchecked arithmetic it wraps past 65535.
            UInt16 allStepNum = 0;
            for (int c = 0; c < 6; c++)
            {
                for (int r = 0; r < 15; r++)
                {
                    if (NavigationViewModel.Instance.mixEnter.key[r, c].mode == (byte)MixEnterButton.ME_MODE.CUSTOM)
                    {
                        allStepNum += NavigationViewModel.Instance.mixEnter.key[r, c].custom.step;
                    }
                }
            }
            NavigationViewModel.Instance.mixEnter.allStep = allStepNum;
            return allStepNum;
        }
        //---------------------------------------------------------------------------------------------
        #region 清除所有按键中编程的标识
        public void ProgFlagClear()
        {
            // Clears the programming mark on every button in the grid, skipping empty slots.
            for (int y = 0; y < 15; y++)
            {
                for (int x = 0; x < 6; x++)
                {
                    if (meb[y, x] != null)
                    {
                        meb[y, x].ProgFlagVisible = false;
                    }
                }
            }
        }
        #endregion
        //---------------------------------------------------------------------------------------------
        #region 将指定的自定义按键对应的所有按键显示编程标识
        public void ProgFlagInit(ME_Custom mecKey)
        {
            // Marks each key named in the first step entries of mecKey's col and row arrays. A key
            // that appears more than once is simply marked again.
            for (int i = 0; i < mecKey.step; i++)
            {
                int tempCol = mecKey.col[i];
                int tempRow = mecKey.row[i];
                if (meb[tempCol, tempRow] != null)
                {
                    meb[tempCol, tempRow].ProgFlagVisible = true;
                }

            }
        }
        #endregion
        //---------------------------------------------------------------------------------
        #region 混色-保存所有参数
        public void ME_Save(MixEnterButton.ME_MODE mode)                           //混彩编程  按钮
        {
            // Writes the current mode, custom flag and color to the whole-board fields when
            // MixEnterEntire is on, otherwise to the current key's entry. It then queues one
            // report. Nothing happens without a connection.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                if (NavigationViewModel.Instance.MixEnterEntire == true)
                {
                    NavigationViewModel.Instance.mixEnter.entireMode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.entireCustomRGB = IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.entireR = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.entireG = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.entireB = CustomColor.Color.B;
                }
                else
                {
                    // The position comes from the singleton's current key, so the key picked
                    // through KeyCmd is the one saved.
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].mode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].isCustomRGB = IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].r = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].g = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].b = CustomColor.Color.B;
                }
                // The step total is sent with every save, so the device knows the full custom
                // length after any change. It is taken after the mode is written, so it matches the
                // stored modes.
                ushort allStepNum = Instance.GetAllStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStepNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStepNum >> 8);
                // Bytes 5 and 6 carry the column and row, or 255,255 for the whole board. The
                // lock byte 7 is read for a single key only; for the whole board it is sent as 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = Instance.curKeyColNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = Instance.curKeyRowNum;
                if (curKeyColNum != 255 || curKeyRowNum != 255)
                {
                    //高速通道使用 最终当前按键锁定状态的同步方式
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].locked;
                }
                else
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 0;
                }
                // Bytes 8 to 12 carry the mode, the custom flag as 0 or 1, and R, G, B read from
                // CustomColor.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = CustomColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = CustomColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = CustomColor.Color.B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The write index wraps at 512, like the lock and reset reports.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
        //---------------------------------------------------------------------------------------------
    }
}
