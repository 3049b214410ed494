/*
 * Backs the MixEnter page. It holds a 4 by 5 grid of key buttons plus one entire-board button and
 * tracks which one is selected. It shows the stored config from NavigationViewModel.mixEnter on
 * those buttons. LoadedCmd_Execute collects the buttons and refreshes them, and KeyCmd_Execute
 * selects one. PageCmd_Execute routes page commands to ME_Save, MeLockButton and MeResetButton.
 * Each of these updates mixEnter, writes one packet into the connected device's 512-slot send
 * ring, and then redraws the button. The singleton Instance is shared with ME_SingleViewModel, and
 * saving reads the colour through curKey, so a key must be selected first.
 */
using RenraDex.Helpers;
using RenraDex.Keyboard.Pro17;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace RenraDex.Keyboard.Pro17
{
    public class MixEnterViewModel : ViewModelBase
    {
        /// <summary>
        /// Raises property-changed for the property named in the lambda, e.g. Set(() =&gt;
        /// SelectorLocation); the setters below call it after storing the new value so bound views
        /// read the updated field.
        /// </summary>
        public void Set<T>(System.Linq.Expressions.Expression<System.Func<T>> property) => RaisePropertyChanged(property);
        #region 变量

        private static MixEnterViewModel instance;

        private RelayCommand recUpDown;
        private RelayCommand keyUpDown;

        private Visibility _selectorVisible = Visibility.Hidden;
        private Thickness _selectorLocation;

        /// <summary>
        /// Two fixed margins for the Fn and Alt markers; FnMargin and AltMargin hand them out
        /// swapped according to RomVer, so the two properties never return the same one.
        /// </summary>
        private Thickness TIM_FN = new Thickness(481, 182, 0, 0);
        private Thickness TIM_ALT = new Thickness(528, 182, 0, 0);

        private bool _isEntireSelected;
        private bool _isEntireTipShow;
        /// <summary>
        /// Grid of plain key buttons indexed [ColNum, RowNum] and sized 4 by 5, so columns run 0–3
        /// and rows 0–4. Slots with no button stay null, and the loops here check for that. enb
        /// holds the entire-board button, and curKey holds the last clicked Common-style button.
        /// </summary>
        public UserControl.MixEnterButton[,] meb;
        public UserControl.MixEnterButton enb;
        public UserControl.MixEnterButton curKey;

        /// <summary>
        /// Position of curKey; both are 0xff when the entire-board button is selected, and
        /// ReloadKey and ME_Save treat that pair as the whole-board case.
        /// </summary>
        public byte curKeyRowNum;
        public byte curKeyColNum;
        #endregion

        #region 构造函数
        /// <summary>
        /// Created on first read when unset; ME_SingleViewModel and this class's own save paths
        /// reach state through it, so replacing it through the setter changes which buttons and
        /// selection they see.
        /// </summary>
        public static MixEnterViewModel Instance
        {
            get
            {
                // If the instance is null then create one and init the Queue
                if (instance == null)
                    instance = new MixEnterViewModel();
                return instance;
            }
            set
            {
                instance = value;
            }

        }

        public MixEnterViewModel()
        {
            // Wires the three button-facing commands to their handlers; page and load handling
            // come from the overrides below.
            KeyCmd = new RelayCommand(KeyCmd_Execute);
            RecUpDown = new RelayCommand(RecUpDown_Execute);
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
        }
        #endregion

        #region 属性





        #region 命令

        /// <summary>
        /// 鼠标抬起和按下的事件
        /// </summary>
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
            // The tip only changes while the whole-board setting is active; otherwise the press is
            // ignored. Any parameter other than the string 17 hides the tip, and a null parameter
            // throws on ToString.
            if (NavigationViewModel.Instance.MixEnterEntire)
            {

                //如果点击的是FN
                if (parameter.ToString() == "17")
                {
                    IsEntireTipShow = true;
                }
                //否则为ALT
                else
                {
                    IsEntireTipShow = false;
                }
            }
        }

        /// <summary>
        /// 鼠标抬起和按下的事件
        /// </summary>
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
        /// The parameter is a comma-separated state,row,col string, e.g. "1,2,3" gives state 1, row
        /// 2, col 3. With a recording hook present, each call appends one record. Without a hook,
        /// only the first field is looked at, and only on the custom page.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            Hook hook = null;

            if (ME_CustomViewModel.Instance.hook != null)
            {
                hook = ME_CustomViewModel.Instance.hook;
            }

            string[] strs = parameter.ToString().Split(',');

            // Each field must parse as 0–255; Convert.ToByte throws FormatException or
            // OverflowException otherwise, before anything is written to the FIFO.
            if (hook != null)
            {
                byte state = Convert.ToByte(strs[0]);
                byte row = Convert.ToByte(strs[1]);
                byte col = Convert.ToByte(strs[2]);


                // The record is filled in place at writeAddr and only then is the address
                // advanced, so each call takes exactly one slot.
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                // 时间都一样，按下和抬起都会记录
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = (UInt16)hook.progTim.GetDelay();
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;

                // Advancing and then taking the remainder makes the FIFO circular: with writeAddr
                // at MAX_PROG_STEP - 1 it becomes MAX_PROG_STEP and then 0, and the next record
                // overwrites slot 0.
                hook.clickKeyboardFIFO.writeAddr++;
                hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP; // 循环转圈写

            }
            else
            {
                // True only while CurPage holds the same relative path that the PROG case of
                // PageCmd_Execute sets.
                if (CurPage == new Uri("Keyboard/Pro17/Pages/MixEnterCustom.xaml", UriKind.Relative))
                {
                    if (strs[0] == "17")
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
        /// 灯效速度
        /// </summary>
        public UInt16 MixEnterArgbSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.meArgbSpeed;
            }
            set
            {
                // The config is written and newTaskID bumped only on a real change, so setting the
                // same speed again leaves newTaskID alone; no property-changed event is raised
                // here.
                if (NavigationViewModel.Instance.devCfg.meArgbSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meArgbSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }

        /// <summary>
        /// 特效速度
        /// </summary>
        public UInt16 MixEnterSpreadSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.meSpreadSpeed;
            }
            set
            {
                // Same rule as the light speed: only a different value touches devCfg and bumps
                // newTaskID.
                if (NavigationViewModel.Instance.devCfg.meSpreadSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meSpreadSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }



        public Thickness SelectorLocation
        {
            get { return _selectorLocation; }
            set
            {
                _selectorLocation = value;
                Set(() => SelectorLocation);
            }
        }
        public Visibility SelectorVisible
        {
            get { return _selectorVisible; }
            set
            {
                _selectorVisible = value;
                Set(() => SelectorVisible);
            }
        }



        /// <summary>
        /// Bridges the selected button's bool to the byte form stored in the config and sent in
        /// packets. True reads as 1 and false as 0, and any nonzero byte written becomes true. It
        /// goes through the singleton's curKey, so reading it with nothing selected throws.
        /// </summary>
        public byte IsCustomRGB
        {
            //取当前颜色的布尔值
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
        /// Same pass-through for the colour; ME_Save takes R, G and B from this brush, so the
        /// config gets whatever colour curKey shows at save time.
        /// </summary>
        public SolidColorBrush CustomColor
        {
            //取当前颜色
            get
            {
                return MixEnterViewModel.Instance.curKey.CustomColor;
            }
            set
            {
                MixEnterViewModel.Instance.curKey.CustomColor = value;
            }
        }

        public bool IsEntireSelected
        {
            get { return _isEntireSelected; }
            set
            {
                _isEntireSelected = value;
                Set(() => IsEntireSelected);
            }
        }

        public bool IsEntireTipShow
        {
            get { return _isEntireTipShow; }
            set
            {
                _isEntireTipShow = value;
                Set(() => IsEntireTipShow);
            }
        }

        public Thickness FnMargin
        {
            //如果ROM版本标记位是a
            get
            {
                // Looks at the last character of RomVer: ending in a lowercase a gives Fn the
                // first margin, and anything else swaps them, e.g. a version ending in b puts Fn
                // at the Alt position. An empty RomVer makes Substring throw, and a null one
                // throws on Length.
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "a")
                {
                    return TIM_FN;
                }
                else
                {
                    return TIM_ALT;
                }
            }
        }

        public Thickness AltMargin
        {
            get
            {
                // Mirror of FnMargin, so for any RomVer the two return different margins.
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "a")
                {
                    return TIM_ALT;
                }
                else
                {
                    return TIM_FN;
                }
            }
        }

        #endregion
        #endregion

        #region 函数

        #region 其他函数
        /// <summary>
        /// Must run before any key is clicked or refreshed. It builds meb fresh on each load, so
        /// buttons from an earlier load are dropped. The foreach casts every Grid child to
        /// MixEnterButton, so any other child type throws InvalidCastException. If there are
        /// several entire-board buttons, the last one wins.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            //初始化MEB数组
            meb = new UserControl.MixEnterButton[4, 5];
            //遍历底盘，找到所有的混击按键
            foreach (UserControl.MixEnterButton item in (parameter as Grid).Children)
            {
                if (item.IsEntireButton == false)
                {
                    // Stored column first, matching ReloadKey's [curCol, curRow] order; a ColNum
                    // above 3 or RowNum above 4 throws IndexOutOfRangeException.
                    meb[item.ColNum, item.RowNum] = item;
                }
                else
                {
                    enb = item;
                }
            }
            //如果混击配置是空的，不要刷新
            if (NavigationViewModel.Instance.mixEnter != null)
            {
                // Without a config the buttons keep their own defaults; ReloadKey checks mixEnter
                // as well, so this guard only skips the loop.
                RefreshAllKeys();
            }

            // Sent after the buttons are filled; the OPEN case of PageCmd_Execute sets IsEnabled.
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Deselects curKey, clears CurPage, hides the selector and clears recording markers. It
        /// also runs for SUB_CLOSE_OVER with a null parameter, which it never reads. ProgFlagClear
        /// walks meb, so LoadedCmd_Execute must have run first.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (this.curKey != null)
            {
                this.curKey.IsSelected = false;
            }
            if (CurPage != null)
            {
                CurPage = null;
            }
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
            //录制标志清除
            ProgFlagClear();
        }


        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "lock" and "LOCK" match; a string outside MixEnterPageCmd
            // throws ArgumentException and a non-string parameter throws InvalidCastException.
            MixEnterPageCmd cmd = (MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MixEnterPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case MixEnterPageCmd.LOCK:
                    // Arguments go in column, row order; MeLockButton's first parameter indexes
                    // the first dimension of key and meb, which is the column in meb.
                    MeLockButton(curKeyColNum, curKeyRowNum);
                    // SUB_CLOSE has no action in this switch, so after LOCK and RESET the page's
                    // own state stays as it is.
                    PageCmd.Execute("SUB_CLOSE");
                    break;
                case MixEnterPageCmd.SELECTOR_RETURN:
                    //隐藏按键选中框
                    TimKeyHolderHide();
                    if (curKey != null)
                    {
                        curKey.IsSelected = false;
                    }
                    break;
                case MixEnterPageCmd.RESET:
                    // Same column-first order; with the whole board selected both values are 0xff,
                    // which MeResetButton treats as the entire-board reset.
                    MeResetButton(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("SUB_CLOSE");
                    break;
                case MixEnterPageCmd.SINGLE:
                    // SINGLE, AREA and PROG only navigate and hide the selector; for SINGLE the
                    // save happens later through ME_SingleViewModel's SAVE.
                    CurPage = new Uri("Keyboard/Pro17/Pages/MixEnterSingle.xaml", UriKind.Relative);
                    TimKeyHolderHide();
                    break;
                case MixEnterPageCmd.AREA:
                    CurPage = new Uri("Keyboard/Pro17/Pages/MixEnterArea.xaml", UriKind.Relative);
                    TimKeyHolderHide();
                    break;
                case MixEnterPageCmd.LAZER:
                    // LAZER and RIPPLE need no sub-page: the mode is saved at once, then the key
                    // is deselected and redrawn from the updated config.
                    ME_Save(UserControl.MixEnterButton.ME_MODE.LAZER);
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    TimKeyHolderHide();
                    break;
                case MixEnterPageCmd.RIPPLE:
                    ME_Save(UserControl.MixEnterButton.ME_MODE.RIPPLE);
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    TimKeyHolderHide();
                    break;
                case MixEnterPageCmd.PROG:
                    CurPage = new Uri("Keyboard/Pro17/Pages/MixEnterCustom.xaml", UriKind.Relative);
                    TimKeyHolderHide();
                    break;
                case MixEnterPageCmd.SUB_CLOSE:
                    break;
                case MixEnterPageCmd.SUB_CLOSE_OVER:
                    // Runs the full unload cleanup while the page stays loaded.
                    UnloadedCmd_Execute(null);
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region 灯光页函数
        /// <summary>
        /// 命令
        /// </summary>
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
        private RelayCommand keyCmd;
        /// <summary>
        /// Selects a clicked button. A null or non-button parameter makes the as-cast null and
        /// throws on CurStyle.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            // Only buttons in the Common style take a click; any other style ignores it.
            if((parameter as UserControl.MixEnterButton).CurStyle == UserControl.MixEnterButtonStyle.Common)//第一次显示是没有格子可以点的
            {
                //清除之前的绑定：因为本质上颜色还是取这个按键的当前颜色，那绑定会有问题
                if (curKey != null)
                {
                    // The outgoing key's values are read through IsCustomRGB and CustomColor
                    // before its bindings are cleared, because both still point at curKey.
                    // ClearBinding drops the bound value. Writing the saved values back keeps the
                    // old key showing what it showed.
                    bool oldCustomRGB = Convert.ToBoolean(this.IsCustomRGB);
                    SolidColorBrush oldColor = this.CustomColor;
                    BindingOperations.ClearBinding(curKey, UserControl.MixEnterButton.IsCustomRGBProperty);
                    curKey.IsCustomRGB = oldCustomRGB;
                    BindingOperations.ClearBinding(curKey, UserControl.MixEnterButton.CustomColorProperty);
                    curKey.CustomColor = oldColor;
                }
                
                //存储当前按钮
                curKey = parameter as UserControl.MixEnterButton;

                // The entire-board button gets the 0xff,0xff pair instead of a grid position,
                // which later calls test to pick the whole-board path.
                if (curKey.IsEntireButton)
                {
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

                //用按钮实例的属性（mode和颜色）来确定选中的按钮播放器  
                UpDataMECheckPlay();
            }
        }


        /// <summary>
        /// 显示按键选中框
        /// </summary>
        private void UpDataMECheckPlay()
        {
            // Checking first avoids raising property-changed again when the selector is already
            // visible.
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        /// <summary>
        /// 隐藏按键选中框
        /// </summary>
        private void TimKeyHolderHide()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }
        #endregion
        #region 按键页函数
        /// <summary>
        /// 按键按下状态清除
        /// </summary>
        public void KeyDownClear()
        {
            // Walks all 20 grid slots; the entire-board button in enb is not touched, and meb must
            // already be built.
            for (int j = 0; j < 4; j++)
            {
                for (int k = 0; k < 5; k++)
                {
                    if (meb[j, k] != null)
                    {
                        meb[j, k].IsKeyDown = false;
                    }
                }
            }
        }
        #endregion

        #region USB交互
        /// <summary>
        /// Redraws the 20 grid slots, then the entire-board button through the 0xff,0xff pair;
        /// ReloadKey skips any null slot.
        /// </summary>
        private void RefreshAllKeys()
        {
            for (int j = 0; j < 4; j++)
            {
                for (int k = 0; k < 5; k++)
                {
                    ReloadKey(j, k);
                }
            }
            //整体按键
            ReloadKey(0xff, 0xff);
        }

        #region 刷新当前界面混击相关按键
        /// <summary>
        /// 按配置刷新指定按键的显示状态
        /// </summary>
        /// <param name="curCol"></param>
        /// <param name="curRow"></param>
        public void ReloadKey(int curCol, int curRow)
        {
            // The 0xff,0xff pair selects enb and the entire* fields; any other pair indexes meb
            // and mixEnter.key, so it must stay within 0–3 and 0–4.
            if (curCol == 0xff && curRow == 0xff)
            {
                if (this.enb != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    //触发器初始化配置变更IsLocked 
                    if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 1)
                    {
                        this.enb.IsCustomRGB = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 0)
                    {
                        this.enb.IsCustomRGB = false;
                    }
                    this.enb.CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.entireR,
                        NavigationViewModel.Instance.mixEnter.entireG, NavigationViewModel.Instance.mixEnter.entireB));
                    //触发DataTriger的mode变更，按键显示之前的状态
                    this.enb.Mode = (UserControl.MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.entireMode;
                }
            }
            else
            {
                // Checked before mixEnter is read, so an empty slot or missing config skips the
                // key without error.
                if (this.meb[curCol, curRow] != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    //触发器初始化配置变更IsLocked 
                    if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 1)
                    {
                        this.meb[curCol, curRow].IsLocked = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 0)
                    {
                        this.meb[curCol, curRow].IsLocked = false;
                    }

                    if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 1)
                    {
                        this.meb[curCol, curRow].IsCustomRGB = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 0)
                    {
                        this.meb[curCol, curRow].IsCustomRGB = false;
                    }
                    this.meb[curCol, curRow].CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r,
                        NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b));
                    //触发DataTriger的mode变更，按键显示之前的状态
                    this.meb[curCol, curRow].Mode = (UserControl.MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode;
                }
            }
        }

        #endregion

        #region 设备上下传
        /// <summary>
        /// 按键状态锁定
        /// </summary>
        private void MeLockButton(byte row, byte col)
        {
            // Toggles one key's lock in the config and on its button, then queues one packet;
            // nothing happens while conn_index is -1. The first parameter receives curKeyColNum
            // from the LOCK case.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // EnabledLevel is lowered once for each packet queued, here as in MeResetButton
                // and ME_Save.
                MainWindowViewModel.Instance.EnabledLevel--;
                //如果按键是状态被锁定，那么解锁，并同步到序列缓存：状态有修改
                if (NavigationViewModel.Instance.mixEnter.key[row, col].locked == 1)
                {
                    NavigationViewModel.Instance.mixEnter.key[row, col].locked = 0;
                    this.meb[row, col].IsLocked = false;
                }
                //如果按键是状态是自定义，那么锁定，并同步到序列缓存：状态有修改
                else if (NavigationViewModel.Instance.mixEnter.key[row, col].locked == 0)
                {
                    NavigationViewModel.Instance.mixEnter.key[row, col].locked = 1;
                    this.meb[row, col].IsLocked = true;
                }

                // Packet layout in the current sendBuf slot: bytes 0–2 are 8, 9, 0 as in ME_Save,
                // bytes 5 and 6 hold the key position, and byte 7 holds the new lock value; bytes
                // 3 and 4 are not written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[row, col].locked;
                // Advancing and taking the remainder makes sendBuf a 512-slot ring: slot 511 is
                // followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// 按键状态复位
        /// </summary>
        private void MeResetButton(byte row, byte col)
        {
            // As in lock and save, with conn_index -1 nothing changes and nothing is queued.
            if (NavigationViewModel.Instance.conn_index == -1) return;
            // Restores defaults for one key or, with 0xff,0xff, the whole-board settings, then
            // queues a packet and redraws.
            UInt16 allStep;

            MainWindowViewModel.Instance.EnabledLevel--;

            if (row == 0xff && col == 0xff)
            {
                NavigationViewModel.Instance.mixEnter.entireMode = 1;
                NavigationViewModel.Instance.mixEnter.entireCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.entireR = 0xff;
                NavigationViewModel.Instance.mixEnter.entireG = 0;
                NavigationViewModel.Instance.mixEnter.entireB = 0xff;
            }
            else
            {
                // Mode 1 takes the key out of recording, and a new ME_Custom replaces its old
                // recording with rollDelay 200.
                NavigationViewModel.Instance.mixEnter.key[row, col].mode = 1;
                NavigationViewModel.Instance.mixEnter.key[row, col].locked = 0;
                NavigationViewModel.Instance.mixEnter.key[row, col].isCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.key[row, col].r = 0xff;
                NavigationViewModel.Instance.mixEnter.key[row, col].g = 0;
                NavigationViewModel.Instance.mixEnter.key[row, col].b = 0xff;
                NavigationViewModel.Instance.mixEnter.key[row, col].custom = new ME_Custom();
                NavigationViewModel.Instance.mixEnter.key[row, col].custom.rollDelay = 200;
            }

            // Computed after the reset, so a key that was in mode 5 no longer adds its steps; e.g.
            // if it held 40 of 100 total steps, 60 is sent.
            allStep = GetAllStep();

            // allStep goes low byte first into bytes 3 and 4, e.g. 310 gives byte 3 = 54 and byte
            // 4 = 1. Byte 2 is 1 here, where lock and save write 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = row;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            // Redraws from the config just changed; with 0xff,0xff this updates enb.
            ReloadKey(row, col);


        }

        #region 获取总录制步数
        /// <summary>
        /// 获取总录制步数
        /// </summary>
        /// <returns></returns>
        public UInt16 GetAllStep()
        {
            // Sums custom.step over the 20 keys whose mode is 5, stores the total in
            // mixEnter.allStep and returns it; e.g. two such keys with 10 and 300 steps give 310.
            // Each mode-5 key needs a non-null custom, or the read throws.
            UInt16 temp = 0;

            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    if (NavigationViewModel.Instance.mixEnter.key[j, i].mode == 5) // 录制模式
                    {
                        temp += NavigationViewModel.Instance.mixEnter.key[j, i].custom.step;
                    }
                }
            }

            NavigationViewModel.Instance.mixEnter.allStep = temp;
            return temp;
        }
        #endregion

        /// <summary>
        /// Hides the recording marker on every grid button; ProgFlagInit sets them again for one
        /// recording.
        /// </summary>
        public void ProgFlagClear()
        {
            for (int j = 0; j < 4; j++)
            {
                for (int k = 0; k < 5; k++)
                {
                    if (meb[j, k] != null)
                    {
                        meb[j, k].ProgFlagVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Marks each key used in the first step entries of the recording. col[i] and row[i] are
        /// read as a pair, so both arrays need at least step entries. A key used twice is simply
        /// set twice, and markers set earlier are not cleared here.
        /// </summary>
        public void ProgFlagInit(ME_Custom mecKey)
        {
            for (int i = 0; i < mecKey.step; i++)
            {
                int col = mecKey.col[i];
                int row = mecKey.row[i];
                if (meb[col, row] != null)
                {
                    meb[col, row].ProgFlagVisible = true;
                }
            }
        }

        /// <summary>
        /// Writes the mode and colour of the selected key, or of the whole board, into the config
        /// and queues one packet with them. Nothing is written or queued while conn_index is -1.
        /// The colour and flag are read through curKey, so a key must be selected.
        /// </summary>
        public void ME_Save(UserControl.MixEnterButton.ME_MODE mode)
        {
            // 如果HID设备处于连接状态
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // The branch follows NavigationViewModel.MixEnterEntire, while the packet's bytes
                // 5–7 below follow the curKey position pair.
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
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].mode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].isCustomRGB = IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].r = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].g = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].b = CustomColor.Color.B;
                }
                // The step total is read after the mode changes, so it matches the stored modes.
                UInt16 allStep = Instance.GetAllStep();


                //确定命令（时间戳可以不设置置）
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                // Same low-byte-first split of the step total as in MeResetButton.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);

                //状态修改
                // Bytes 5 and 6 carry the key position, or 0xff,0xff for the whole board. Byte 7
                // is read from the key array only for a real key; for the whole board it is 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = Instance.curKeyColNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = Instance.curKeyRowNum;
                if (curKeyColNum != 0xff || curKeyRowNum != 0xff)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].locked;

                }
                else
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 0;
                }
                // Bytes 8–12 repeat what was stored above (mode, the 0/1 flag, then R, G, B), so
                // the device gets the same values as the config.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = CustomColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = CustomColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = CustomColor.Color.B;

                // Moves to the next of the 512 ring slots, wrapping from 511 to 0 as in
                // MeLockButton.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion

        #endregion
        #endregion


    }
}
