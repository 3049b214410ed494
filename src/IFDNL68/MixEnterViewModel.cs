/*
 * Backs the lighting page for a grid of 15 columns by 5 rows plus one whole-board button. On load
 * it collects the MixEnterButton controls from a Grid into meb, indexed [column, row], and enb,
 * then paints them from NavigationViewModel.Instance.mixEnter through ReloadKey. KeyCmd records
 * the selected key in curKey with its coordinates (255,255 for the whole-board button) and shows
 * the selector. PageCmd then switches subpages or runs lock, reset or save. Each of these three
 * edits mixEnter, writes one record into the connected device's sendBuf ring at writeAddr,
 * advances writeAddr modulo 512 and lowers MainWindowViewModel.Instance.EnabledLevel by one, and
 * each does so only when conn_index is not -1.
 */
using RenraDex.UserControl;
using Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace RenraDex.Keyboard.IFDNL68
{
    public class MixEnterViewModel:ViewModelBase
    {
        #region 单例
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
            set
            {
                _instance = value;
            }
        }
        #endregion

        #region 绑定属性
        //选择器可视性
        private Visibility selectorVisible = Visibility.Hidden;
        private Thickness selectorLocation = new Thickness(0, 0, 0, 0);
        /// <summary>
        /// fnMargin and altMargin are the two fixed positions that FnMargin and AltMargin swap
        /// between.
        /// </summary>
        private Thickness fnMargin = new Thickness(481, 182, 0, 0);
        private Thickness altMargin = new Thickness(528, 182, 0, 0);
        #endregion

        #region 构造函数
        /// <summary>
        /// Wires the key-selection command and the two press/release commands to their handlers in
        /// this class.
        /// </summary>
        public MixEnterViewModel()
        {
            KeyCmd = new RelayCommand(KeyCmd_Execute);
            RecUpDown = new RelayCommand(RecUpDown_Execute);
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
        }

        private RelayCommand recUpDown;
        public RelayCommand RecUpDown
        {
            get { return recUpDown; }
            set { recUpDown = value; }
        }

        /// <summary>
        /// Acts only while NavigationViewModel.Instance.MixEnterEntire is true. A parameter whose
        /// text is "1" shows the whole-board tip, and any other text hides it. A null parameter
        /// throws on ToString.
        /// </summary>
        public void RecUpDown_Execute(Object parameter)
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

        private RelayCommand keyUpDown;
        public RelayCommand KeyUpDown
        {
            get { return keyUpDown; }
            set { keyUpDown = value; }
        }

        /// <summary>
        /// The parameter is comma-separated text, read as state, row and column. Text like "1,2,3"
        /// gives state 1, row 2 and column 3. While a hook exists on ME_CustomViewModel.Instance,
        /// the press is recorded. Otherwise only the first field is used, to toggle the custom
        /// page's tip.
        /// </summary>
        public void KeyUpDown_Execute(Object parameter)
        {
            Hook hook = null;
            if (ME_CustomViewModel.Instance.hook != null)
            {
                hook = ME_CustomViewModel.Instance.hook;
            }

            string[] paras = parameter.ToString().Split(',');

            if (hook != null) //录制，如果是录制，写入
            {
                // Convert.ToByte throws on text that is not a number or is above 255. It also
                // throws when fewer than three fields were given.
                byte state = Convert.ToByte(paras[0]);
                byte row = Convert.ToByte(paras[1]);
                byte col = Convert.ToByte(paras[2]);

                // Fills the FIFO slot at writeAddr with type 0, the delay read from progTim, the
                // state and the key position.
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = (ushort)hook.progTim.GetDelay();
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;
                // Advances writeAddr and wraps it, so that after the last slot (MAX_PROG_STEP - 1)
                // writing continues at slot 0.
                hook.clickKeyboardFIFO.writeAddr++;
                hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;

            }
            else //不是录制，有toopTip
            {
                // Uri compares by value, so this is true only while the custom programming subpage
                // is the current page.
                if (CurPage == new Uri("AreaControl/IFD/ME_Custom.xaml", UriKind.Relative))
                {
                    if (paras[0] == "1")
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
        /// Reads and writes devCfg directly. A write only counts when the value differs; it then
        /// increments newTaskID, so writing the same value again leaves newTaskID unchanged. No
        /// property-change notice is raised.
        /// </summary>
        public ushort MixEnterArgbSpeed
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
        /// Same rule as MixEnterArgbSpeed, applied to devCfg.meSpreadSpeed.
        /// </summary>
        public ushort MixEnterSpreadSpeed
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

        public Thickness SelectorLocation
        {
            get { return selectorLocation; }
            // Raises the change notice on every set, including when the value is the same.
            set { selectorLocation = value; OnPropertyChanged("SelectorLocation"); }
        }

        public Visibility SelectorVisible
        {
            get { return selectorVisible; }
            set { selectorVisible = value; OnPropertyChanged("SelectorVisible"); }
        }

        /// <summary>
        /// Exposes the selected key's boolean as a byte: true gives 1 and false gives 0. Any
        /// nonzero byte written becomes true. Both accessors go through Instance.curKey, so they
        /// throw while no key is selected.
        /// </summary>
        public byte IsCustomRGB
        {
            get {  return Convert.ToByte(Instance.curKey.IsCustomRGB); }
            set {  Instance.curKey.IsCustomRGB = Convert.ToBoolean(value); }
        }

        /// <summary>
        /// Passes straight through to the selected key's brush. ME_Save reads its Color.R, G and B
        /// when building the device record.
        /// </summary>
        public SolidColorBrush CustomColor
        {
            get { return Instance.curKey.CustomColor; }
            set {  Instance.curKey.CustomColor = value; }
        }

        //全局或灯光区域过滤条件
        private bool entireSelected = false;
        /// <summary>
        /// KeyCmd_Execute sets this to true when the whole-board button is picked and false for a
        /// grid key.
        /// </summary>
        public bool IsEntireSelected
        {
            get { return entireSelected; }
            set { entireSelected = value; OnPropertyChanged("IsEntireSelected"); }
        }

        private bool entireTipShow = false;
        /// <summary>
        /// Set by RecUpDown_Execute from the press/release parameter.
        /// </summary>
        public bool IsEntireTipShow
        {
            get { return entireTipShow; }
            set { entireTipShow = value; OnPropertyChanged("IsEntireTipShow"); }
        }

        /// <summary>
        /// Chooses by the last character of RomVer: "1" returns fnMargin and anything else returns
        /// altMargin. An empty RomVer makes Substring throw.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                string fnMarginType = NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length-1, 1);

                if (fnMarginType == "1")
                {
                    return fnMargin;
                }
                else
                {
                    return altMargin;
                }
            }
        }

        /// <summary>
        /// Returns whichever margin FnMargin does not, so the two properties always hold the two
        /// positions swapped.
        /// </summary>
        public Thickness AltMargin
        {
            get
            {

                string fnMarginType = NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1);

                if (fnMarginType == "1")
                {
                    return altMargin;
                }
                else
                {
                    return fnMargin;
                }
            }
        }

        #endregion

        #region 灯光区的按键
        /// <summary>
        /// meb is indexed [column, row], 15 by 5, and is null where the Grid had no button. enb
        /// holds the whole-board button.
        /// </summary>
        public MixEnterButton[,] meb;
        public MixEnterButton enb;
        #endregion

        #region 当前选择的按键
        /// <summary>
        /// curKey stays null until the first selection. Coordinates of 255,255 mark the whole-board
        /// button.
        /// </summary>
        public MixEnterButton curKey = null;
        public byte curKeyRowNum = 0;
        public byte curKeyColNum = 0;
        #endregion

        #region 窗体加，窗体卸载
        /// <summary>
        /// The parameter must be a Grid whose children are all MixEnterButton, because the foreach
        /// casts each child and any other kind throws. Each load rebuilds meb from scratch. A
        /// button with ColNum of 15 or more, or RowNum of 5 or more, throws on indexing. If several
        /// whole-board buttons exist, enb ends up holding the last one.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            //获取所有的混合灯光按键对象
            meb = new MixEnterButton[15, 5];
            foreach (MixEnterButton mix in (parameter as Grid).Children)
            {
                if (mix.IsEntireButton == false)
                {
                    meb[mix.ColNum, mix.RowNum] = mix;
                }
                else
                {
                    enb = mix;
                }
            }

            // Without a loaded mixEnter the buttons keep whatever state they already have.
            if (NavigationViewModel.Instance.mixEnter != null)
            {
                ReloadKeyAll();
            }

            // The OPEN case matches because the parse ignores case; it enables the page.
            PageCmd.Execute("open");
        }

        /// <summary>
        /// Hides the selector, deselects the key and clears the page, but curKey and its
        /// coordinates stay set. ProgFlagClear then needs meb, so a load must have run first.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            //关闭窗口前，取消按键的选中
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
            //进入其他页面前，清除自定义编程的标识
            ProgFlagClear();
        }
        #endregion

        #region 窗口命令
        public override bool PageCmd_CanExecute(object parameter)
        {
            // Page commands are always allowed.
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "selector_Return" matches SELECTOR_RETURN. A name that is
            // not in MixEnterPageCmd throws.
            MixEnterPageCmd type = (MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd), (string)parameter, true);
            switch (type)
            {
                case MixEnterPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case MixEnterPageCmd.LOCK://锁定/解锁
                    {
                        // Toggles the lock on the selected key's position, then re-enters PageCmd
                        // to hide the selector and deselect the key.
                        LockAndConnect(curKeyColNum,curKeyRowNum);
                        PageCmd.Execute("selector_Return");

                    }
                    break;
                case MixEnterPageCmd.SELECTOR_RETURN:
                    {
                        // Hides the selector and deselects the key, while curKey and its
                        // coordinates are kept.
                        this.RetuenSelector();
                        if (curKey != null)
                        {
                            curKey.IsSelected = false;
                        }

                    }
                    break;
                case MixEnterPageCmd.RESET://复位一个按键
                    {
                        // Resets the selected key, or the whole board when the coordinates are
                        // 255,255, then returns the selector the same way LOCK does.
                        ResetKey(curKeyColNum, curKeyRowNum);
                        PageCmd.Execute("selector_Return");
                    }
                    break;
                case MixEnterPageCmd.SINGLE:
                    {
                        // SINGLE, AREA and PROG only switch the subpage and hide the selector. The
                        // key stays selected so the subpage's save applies to it.
                        CurPage = new Uri("AreaControl/IFD/ME_Single.xaml", UriKind.Relative);
                        this.RetuenSelector();

                    }
                    break;
                case MixEnterPageCmd.AREA:
                    {
                        CurPage = new Uri("AreaControl/IFD/ME_Area.xaml", UriKind.Relative);
                        this.RetuenSelector();

                    }
                    break;
                case MixEnterPageCmd.LAZER:
                    {
                        // LAZER and RIPPLE save at once without a subpage, then deselect and
                        // redraw the key, then hide the selector.
                        ME_Save(MixEnterButton.ME_MODE.LAZER);
                        if (MixEnterViewModel.Instance.curKey != null)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }

                        this.RetuenSelector();

                    }
                    break;
                case MixEnterPageCmd.RIPPLE:
                    {
                        ME_Save(MixEnterButton.ME_MODE.RIPPLE);
                        if (MixEnterViewModel.Instance.curKey != null)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }

                        this.RetuenSelector();
                    }
                    break;
                case MixEnterPageCmd.PROG:
                    {
                        CurPage = new Uri("AreaControl/IFD/ME_Custom.xaml", UriKind.Relative);
                        this.RetuenSelector();
                    }
                    break;
                case MixEnterPageCmd.SUB_CLOSE_OVER:
                    {
                        // Runs the same cleanup as unloading. SUB_CLOSE and any other parsed value
                        // do nothing.
                        UnloadedCmd_Execute(null);   
                    }
                    break;
                case MixEnterPageCmd.SUB_CLOSE:
                default:
                    break;

            }
        }
        #endregion

        #region 灯光区选中命令
        private RelayCommand keyCmd;
        public RelayCommand KeyCmd { get => keyCmd; set => keyCmd = value; }
        /// <summary>
        /// Only buttons whose style is Common can be selected; clicks on other styles are ignored.
        /// A parameter that is not a MixEnterButton throws on CurStyle.
        /// </summary>
        public void KeyCmd_Execute(Object parameter)
        {
            MixEnterButtonStyle curStyle = (parameter as MixEnterButton).CurStyle;

            if (curStyle== MixEnterButtonStyle.Common)
            {
                //清空之前选择的按键
                if (curKey != null)
                {
                    // IsCustomRGB and CustomColor read curKey, so they are read before the bindings go.
                    bool prevCustomRGB = Convert.ToBoolean(IsCustomRGB);
                    SolidColorBrush prevCustomColor = CustomColor;

                    //清除绑定
                    BindingOperations.ClearBinding(curKey, MixEnterButton.IsCustomRGBProperty);
                    // ClearBinding drops the property's local value, so the value read before is
                    // written back to keep the previously selected key looking the same.
                    curKey.IsCustomRGB = prevCustomRGB;

                    BindingOperations.ClearBinding(curKey, MixEnterButton.CustomColorProperty);
                    curKey.CustomColor = prevCustomColor;
                }

                //记录选中键
                curKey = parameter as MixEnterButton;

                // The whole-board button gets 255,255. ReloadKey, ResetKey and ME_Save's record
                // branch treat that pair as the whole board.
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


                // Selecting a key only shows the selector; saving or switching pages hides it
                // again through RetuenSelector.
                ShowSelector();
            }
        }
        #endregion

        #region 选中按键时，显示选择标志
        private void ShowSelector()
        {
            // Skips the set when the selector is already visible, which avoids a redundant change
            // notice.
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        #endregion

        #region 页面跳转时，记得隐藏选择标志
        private void RetuenSelector()
        {
            // Hides the selector only if it is visible. Callers run this on every subpage switch
            // and after each action.
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }
        #endregion

        #region 改键按下效果消除
        public void KeyDownClear()
        {
            // The outer index runs over columns 0 to 14 and the inner one over rows 0 to 4,
            // matching meb[column, row]. Empty slots are skipped.
            for (int heiIndex = 0; heiIndex < 15; heiIndex++)
            {
                for (int widIndex = 0; widIndex < 5; widIndex++)
                {
                    if (meb[heiIndex, widIndex] != null)
                    {
                        meb[heiIndex, widIndex].IsKeyDown = false;
                    }
                }
            }
        }
        #endregion

        #region 将数据加载到灯光按键
        private void ReloadKeyAll()
        {
            // Redraws all 75 grid slots, then the whole-board button through the 255,255 pair.
            for (int heiIndex = 0; heiIndex < 15; heiIndex++)
            {
                for (int widIndex = 0; widIndex < 5; widIndex++)
                {
                    ReloadKey(heiIndex, widIndex);
                }
            }

            ReloadKey(255, 255);
        }

        /// <summary>
        /// Arguments come in column, row order. Nothing happens when the slot has no button, when
        /// enb is null, or when mixEnter is not loaded.
        /// </summary>
        public void ReloadKey(int curCol, int curRow)
        {
            if (curCol == 255 && curRow == 255)
            {
                // For the whole board, a custom flag other than 0 or 1 leaves IsCustomRGB as it
                // was. The color and mode are always overwritten.
                if (enb != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    //自定义
                    if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 1)
                    {
                        enb.IsCustomRGB = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 0)
                    {
                        enb.IsCustomRGB = false;
                    }

                    //颜色
                    enb.CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.entireR, NavigationViewModel.Instance.mixEnter.entireG, NavigationViewModel.Instance.mixEnter.entireB)); ;

                    // The stored byte is cast to the enum without a range check.
                    enb.Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.entireMode;



                }
            }
            else
            {
                // A grid key is redrawn from mixEnter.key at the same [column, row].
                if (meb[curCol, curRow] != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    ///上锁
                    if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 1)
                    {
                        // A locked or custom value other than 0 or 1 leaves the matching button
                        // flag unchanged.
                        meb[curCol, curRow].IsLocked = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 0)
                    {
                        meb[curCol, curRow].IsLocked = false;
                    }

                    //自定义
                    if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 1)
                    {
                        meb[curCol, curRow].IsCustomRGB = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 0)
                    {
                        meb[curCol, curRow].IsCustomRGB = false;
                    }

                    //颜色
                    meb[curCol, curRow].CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b));


                    // As for the whole board, the mode byte is cast to the enum unchecked.
                    meb[curCol, curRow].Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode;

                    
                }
            }

        }
        #endregion

        #region 锁定按键命令
        /// <summary>
        /// Flips locked between 0 and 1 in both mixEnter and the button. A value outside 0 and 1 is
        /// not flipped, but it is still sent.
        /// </summary>
        private void LockAndConnect(byte col,byte row)
        {
            // With no connection nothing happens at all: the stored lock is not changed and
            // EnabledLevel is not lowered.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                //键的状态切换
                if (NavigationViewModel.Instance.mixEnter.key[col, row].locked == 1)
                {
                    NavigationViewModel.Instance.mixEnter.key[col, row].locked = 0;
                    meb[col, row].IsLocked = false ;
                }
                else if (NavigationViewModel.Instance.mixEnter.key[col, row].locked == 0)
                {
                    NavigationViewModel.Instance.mixEnter.key[col, row].locked = 1;
                    meb[col, row].IsLocked = true;
                }

                //发送命令
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;

                // Bytes 5 to 7 of the record carry the column, the row and the new locked value.
                // Bytes 0 to 2 above are fixed header values.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[col, row].locked;

                // Advances the ring index and wraps it: 511 + 1 = 512 becomes 0, so the ring has
                // 512 slots.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion

        #region 复位按键命令
        /// <summary>
        /// Restores defaults in mixEnter first, then queues a record carrying the recomputed step
        /// total and the position, then redraws. Coordinates of 255,255 reset the whole-board
        /// fields; any other pair resets that single key.
        /// </summary>
        private void ResetKey(byte col, byte row)
        {
            if (NavigationViewModel.Instance.conn_index == -1) return;
            MainWindowViewModel.Instance.EnabledLevel--;

            if (col == 255 && row == 255)
            {
                NavigationViewModel.Instance.mixEnter.entireMode = 1;
                NavigationViewModel.Instance.mixEnter.entireCustomRGB = (byte)0;
                NavigationViewModel.Instance.mixEnter.entireR = 255;
                NavigationViewModel.Instance.mixEnter.entireG = 0;
                NavigationViewModel.Instance.mixEnter.entireB = 255;

            }
            else
            {
                NavigationViewModel.Instance.mixEnter.key[col, row].mode = 1;
                NavigationViewModel.Instance.mixEnter.key[col, row].locked = (byte)0;
                NavigationViewModel.Instance.mixEnter.key[col, row].isCustomRGB = (byte)0;
                NavigationViewModel.Instance.mixEnter.key[col, row].r = 255;
                NavigationViewModel.Instance.mixEnter.key[col, row].g = 0;
                NavigationViewModel.Instance.mixEnter.key[col, row].b = 255;

                //复位渐变色彩步数
                NavigationViewModel.Instance.mixEnter.key[col, row].custom = new ME_Custom();
                // The key gets a fresh ME_Custom, so GetAllStep, which runs next, counts whatever
                // step value a new ME_Custom holds.
                NavigationViewModel.Instance.mixEnter.key[col, row].custom.rollDelay = 200;
            }

            //更新全设备步数
            ushort allStep = GetAllStep();

            //发送命令
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(allStep & 0x00FF);
            // Byte 3 holds the low byte and this byte the high byte of allStep. For example, 300 =
            // 0x012C gives 44 in byte 3 and 1 here.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((allStep & 0xFF00) >> 8);


            //发送按键参数
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
            // Byte 2 is 1 here, where LockAndConnect and ME_Save write 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;

            // For a whole-board reset this sends 255,255 as the position.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = row;

            // Advances and wraps writeAddr at 512, as the other writers do.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;


            //重新刷新图形界面
            ReloadKey(col, row);
        }
        #endregion

        #region 获取最新的总步数
        /// <summary>
        /// Adds custom.step for every key whose mode is 5. For example, two such keys with steps 10
        /// and 20 give 30. Keys in any other mode add nothing. A mode-5 key with a null custom
        /// throws. The ushort sum wraps past 65535, since the code does not run in a checked
        /// context.
        /// </summary>
        public ushort GetAllStep()
        {
            ushort allStep = 0;

            for (byte rowIndex = 0; rowIndex < 5; rowIndex++)
            {
                for (byte coiIndex = 0; coiIndex < 15; coiIndex++)
                {
                    if (NavigationViewModel.Instance.mixEnter.key[coiIndex, rowIndex].mode == 5)
                    {
                        allStep += NavigationViewModel.Instance.mixEnter.key[coiIndex, rowIndex].custom.step;
                    }
                }
            }

            // The total is stored back on mixEnter as well as returned.
            NavigationViewModel.Instance.mixEnter.allStep = allStep;

            return allStep;
        }

        #endregion

        #region 自定义编程标志消除
        /// <summary>
        /// 清除编程标志
        /// </summary>
        public void ProgFlagClear()
        {
            // Hides the flag on every grid button. Empty slots are skipped.
            for (int heiIndex = 0; heiIndex < 15; heiIndex++)
            {
                for (int widIndex = 0; widIndex < 5; widIndex++)
                {
                    if (meb[heiIndex, widIndex] != null)
                    {
                        meb[heiIndex, widIndex].ProgFlagVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// 初始化编程标志
        /// </summary>
        /// <param name="mecKey"></param>
        public void ProgFlagInit(ME_Custom mecKey)
        {
            // Marks the buttons at the first mecKey.step entries of col and row. A repeated
            // position is simply set again, and a position outside 15 by 5 throws.
            for (int stepIndex = 0; stepIndex < mecKey.step; stepIndex++)
            {
                int col = mecKey.col[stepIndex];
                int row = mecKey.row[stepIndex];

                if (meb[col, row] != null)
                {
                    meb[col, row].ProgFlagVisible = true;
                }
            }
        }
        #endregion

        #region 保存混合灯光
        /// <summary>
        /// The target is chosen by MixEnterEntire, but the values come from IsCustomRGB and
        /// CustomColor, which read curKey, so a key must be selected. Without a connection nothing
        /// is stored or sent.
        /// </summary>
        public void ME_Save(MixEnterButton.ME_MODE mode)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                //整体设置参数
                if (NavigationViewModel.Instance.MixEnterEntire)
                {

                    // Writes the whole-board fields.
                    NavigationViewModel.Instance.mixEnter.entireMode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.entireCustomRGB = IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.entireR = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.entireG = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.entireB = CustomColor.Color.B;
                    
                }
                else//单键设置参数
                {

                    // Writes the entry at the selected key's column and row.
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].mode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].isCustomRGB = IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].r = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].g = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].b = CustomColor.Color.B;

                }

                // The total is taken after this key's mode changes, so it counts the config as it
                // stands after the save.
                ushort allStep = Instance.GetAllStep();


                //实际发送命令 
                //选择灯光方式
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                // This is the low byte of allStep, and the next line holds the high byte, the same
                // split ResetKey uses.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(allStep & 0x00FF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((allStep & 0xFF00) >> 8);

                //总，或分量
                if (!(Instance.curKeyColNum == 255 && Instance.curKeyRowNum == 255))//键量
                {
                    // For a grid key, bytes 5 to 7 carry its column, row and current locked value.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = Instance.curKeyColNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = Instance.curKeyRowNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].locked;
                }
                else
                {
                    // For the whole-board selection, the position goes out as 255,255 and byte 7
                    // is 0.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = Instance.curKeyColNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = Instance.curKeyRowNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 0;
                }

                // Bytes 8 to 12 carry the mode, the custom flag as 0 or 1, and the red, green and
                // blue of the selected key's brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = CustomColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = CustomColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = CustomColor.Color.B;

                // Advances and wraps writeAddr at 512, as LockAndConnect and ResetKey do.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
