/*
 * Backs a lighting editor for a keyboard drawn as a 16 by 5 grid of MixEnterButton controls plus
 * one whole-board button, and keeps those buttons in step with the per-key settings held in
 * NavigationViewModel.Instance.mixEnter. LoadedCmd_Execute gathers the buttons into meb and enb
 * and fills them from memory through ReloadKey. KeyCmd_Execute then records the clicked button as
 * curKey with its column and row, using 255,255 for the whole-board button. PageCmd_Execute turns
 * page commands into actions: it switches sub-pages, or it locks, resets or saves the selected
 * key. Those actions change mixEnter and append a packet to the connected device's send ring of
 * 512 slots, and each sender advances and wraps its writeAddr. Several members reach the selection
 * through the static Instance, so the loaded page and Instance must be the same object for the
 * selected key's values to line up.
 */
using RenraDex.UserControl;
using Helpers;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace RenraDex.Keyboard.MC65
{
    public class MixEnterViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the object handed out by Instance; stays null until the first read or an explicit
        /// set.
        /// </summary>
        private static MixEnterViewModel _instance;
        /// <summary>
        /// Builds the view model on the first read when none exists, and the setter lets any other
        /// object take its place; IsCustomRGB, CustomColor, ME_Save and the LAZER and RIPPLE
        /// commands read curKey and the selected row and column through this property rather than
        /// through this.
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

            set => _instance = value;
        }

        // 相应RecUpDown命令的对象
        private RelayCommand _recUpDown;

        // 相应KeyUpDown命令的对象
        private RelayCommand _keyUpDown;

        #region 路径（用户控件）

        /// <summary>
        /// Starts hidden, so the key selector appears only after KBSelectorShow runs on an accepted
        /// key click.
        /// </summary>
        private Visibility _selectorVisible = Visibility.Hidden;

        private Thickness _selectorLocation;

        /// <summary>
        /// Backing value for IsEntireSelected; KeyCmd_Execute sets it true when the whole-board
        /// button is clicked and false for a grid key.
        /// </summary>
        private bool _isEntireSelected = false;

        /// <summary>
        /// Backing value for IsEntireTipShow, changed by RecUpDown_Execute only while whole-board
        /// mode is on.
        /// </summary>
        private bool _isEntireTipShow = false;

        #endregion

        #region 重复特效（左Fn，右Alt）

        /// <summary>
        /// Two fixed top-left margins for the effect overlays; FnMargin and AltMargin hand them out
        /// in one order or the other depending on FnAltSwap.
        /// </summary>
        private Thickness _fnMargin = new Thickness(481, 182, 0, 0);
        private Thickness _altMargin = new Thickness(528, 182, 0, 0);

        #endregion

        /// <summary>
        /// Wires the three commands declared here to their handlers; the PageCmd, LoadedCmd and
        /// UnloadedCmd handlers below override base members, and PageCmd itself is reached through
        /// this.PageCmd.
        /// </summary>
        public MixEnterViewModel()
        {
            KeyCmd = new RelayCommand(KeyCmd_Execute);
            RecUpDown = new RelayCommand(RecUpDown_Execute);
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
        }

        /// <summary>
        /// 相应RecUpDown命令的对象
        /// </summary>
        public RelayCommand RecUpDown
        {
            get => _recUpDown;

            set => _recUpDown = value;
        }

        /// <summary>
        /// 按键弹起事件相应函数
        /// </summary>
        /// <param name="parameter">事件参数</param>
        public void RecUpDown_Execute(object parameter)
        {
            // Acts only when the navigation view model is in whole-board mode: the parameter text
            // "left" shows the whole-board tip and any other text hides it; outside that mode the
            // tip keeps its current value.
            if (NavigationViewModel.Instance.MixEnterEntire)
            {
                if (parameter.ToString() == "left")
                {
                    IsEntireTipShow = true;
                }
                else
                {
                    IsEntireTipShow = false;
                }
            }
        }

        /// <summary>
        /// 相应KeyUpDown命令的对象
        /// </summary>
        public RelayCommand KeyUpDown
        {
            get => _keyUpDown;

            set => _keyUpDown = value;
        }

        /// <summary>
        /// 按键弹起事件相应函数
        /// </summary>
        /// <param name="parameter">事件参数</param>
        public void KeyUpDown_Execute(object parameter)
        {
            // Handles a key press or release from the on-screen matrix in one of two ways. When
            // ME_CustomViewModel holds a hook, whatever page is shown, the parameter is read as
            // "state,row,col" and one record is appended to the hook's click FIFO. Otherwise, and
            // only while CurPage equals the custom page Uri set by PROG, the first comma field
            // decides the tip: "left" shows it and anything else hides it.
            Hook hook = null;

            // 获取键鼠守护对象
            if (ME_CustomViewModel.Instance.hook != null)
            {
                // Hook mode is chosen whenever this hook is set; a null hook falls through to the
                // custom-page handling below.
                hook = ME_CustomViewModel.Instance.hook;
            }

            // 十字符串分割成按下弹起、行数、列数
            string[] paramList = parameter.ToString().Split(',');

            // 键鼠守护模式
            if (hook != null)
            {
                // Each field must be decimal text from 0 to 255, or Convert.ToByte throws; for
                // "1,3,7" the state is 1, the row 3 and the column 7.
                byte upDown = Convert.ToByte(paramList[0]);
                byte row = Convert.ToByte(paramList[1]);
                byte col = Convert.ToByte(paramList[2]);

                // All five fields go into the slot at the current writeAddr, which is only
                // advanced afterwards, so they form one record; type is always 0 and delay is the
                // timer's value cast to ushort.
                hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].type = 0;
                hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].delay = 
                    (ushort)hook.progTim.GetDelay();
                hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].state = upDown;
                hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].row = row;
                hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].col = col;
                hook.clickKeyboardFIFO.writeAddr++;
                // Wraps the write position back to 0 after the last slot, so the FIFO holds
                // MAX_PROG_STEP records; with a MAX_PROG_STEP of 100, writeAddr 99 becomes 100 and
                // then 0.
                hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
            // 混合自定义模式
            else
            {
                // 页面是自定义
                if (CurPage == new Uri("Keyboard/MC65/MixEnterCustomPage.xaml", UriKind.Relative))
                {
                    // 层级
                    if (paramList[0] == "left")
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
        /// 混合型自定义动态演示软件效果速度
        /// </summary>
        public ushort MixEnterArgbSpeed
        {
            // Reads and writes the speed directly in devCfg; the setter increments newTaskID only
            // when the value differs, so assigning the current value leaves both untouched.
            get => NavigationViewModel.Instance.devCfg.meArgbSpeed;

            set
            {
                if (NavigationViewModel.Instance.devCfg.meArgbSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meArgbSpeed = value;
                    NavigationViewModel.Instance.newTaskID += 1;
                }
            }
        }

        /// <summary>
        /// 混合型自定义动态演示软件扩散速度
        /// </summary>
        public ushort MixEnterSpreadSpeed
        {
            // Same pattern as MixEnterArgbSpeed for the spread speed: only a different value is
            // stored, and each stored change increments newTaskID once.
            get => NavigationViewModel.Instance.devCfg.meSpreadSpeed;

            set
            {
                if (NavigationViewModel.Instance.devCfg.meSpreadSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meSpreadSpeed = value;
                    NavigationViewModel.Instance.newTaskID += 1;
                }
            }
        }

        /// <summary>
        /// 框选用户控件的位置
        /// </summary>
        public Thickness SelectorLocation
        {
            // Raises SelectorLocation on every set, even when the margin is unchanged.
            get => _selectorLocation;

            set
            {
                _selectorLocation = value;

                RaisePropertyChanged("SelectorLocation");
            }
        }

        /// <summary>
        /// 框选用户控件是否显示
        /// </summary>
        public Visibility SelectorVisible
        {
            // KBSelectorShow and KBSelectorHide assign this only when the value actually changes,
            // so each switch raises the notification at most once.
            get => _selectorVisible;

            set
            {
                _selectorVisible = value;

                // 框选用户控件响应此事件，控制它的显示/隐藏
                RaisePropertyChanged("SelectorVisible");
            }
        }

        /// <summary>
        /// 自定义混合型选中按键状态
        /// </summary>
        public byte IsCustomRGB
        {
            // Exposes the selected key's bool as 0 or 1 for byte-based storage; any nonzero byte
            // sets true, so writing 2 reads back as 1.
            get => Convert.ToByte(Instance.curKey.IsCustomRGB);

            set
            {
                Instance.curKey.IsCustomRGB = Convert.ToBoolean(value);
            }
        }

        /// <summary>
        /// 自定义混合型选中按键颜色
        /// </summary>
        public SolidColorBrush CustomColor
        {
            // Passes the selected key's brush through unchanged; ME_Save reads its Color channels
            // to store and send the colour.
            get => Instance.curKey.CustomColor;

            set
            {
                Instance.curKey.CustomColor = value;
            }
        }

        /// <summary>
        /// 当前选中的是否是整体设置
        /// </summary>
        public bool IsEntireSelected
        {
            get => _isEntireSelected;

            set
            {
                _isEntireSelected = value;

                // 右侧菜单响应此事件，显示按键或者整体设置项
                RaisePropertyChanged("IsEntireSelected");
            }
        }

        /// <summary>
        /// Shown or hidden by RecUpDown_Execute; raises its change notification on every set.
        /// </summary>
        public bool IsEntireTipShow
        {
            get => _isEntireTipShow;

            set
            {
                _isEntireTipShow = value;

                RaisePropertyChanged("IsEntireTipShow");
            }
        }

        /// <summary>
        /// With FnAltSwap on, the Fn overlay takes the first margin (481,182) and Alt the second
        /// (528,182); with it off the two are exchanged, so FnMargin and AltMargin always return
        /// opposite margins.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap)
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
        /// Mirror of FnMargin for the Alt overlay.
        /// </summary>
        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap)
                {
                    return _altMargin;
                }
                else
                {
                    return _fnMargin;
                }
            }
        }

        /// <summary>
        /// 当前选中的按键
        /// </summary>
        public MixEnterButton curKey;

        /// <summary>
        /// 当前选中按键的行数
        /// </summary>
        public byte curKeyRowNum;

        /// <summary>
        /// 当前选中按键的列数
        /// </summary>
        public byte curKeyColNum;

        /// <summary>
        /// 定义一个按键矩阵（整体设置除外）
        /// </summary>
        public MixEnterButton[,] meb;

        /// <summary>
        /// 整体设置按键
        /// </summary>
        public MixEnterButton enb;

        // 相应KeyCmd命令的对象
        private RelayCommand _keyCmd;

        /// <summary>
        /// 页面导航加载命令响应函数
        /// </summary>
        /// <param name="parameter">加载事件参数</param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Rebuilds the key matrix from the page's Grid, indexed [column, row]. Every child
            // must be a MixEnterButton, since the foreach casts each one, and grid keys need
            // ColNum below 16 and RowNum below 5. The whole-board button goes to enb instead; if
            // several are flagged, the last one wins.
            meb = new MixEnterButton[16, 5];

            // 获取页面上所有的控件
            foreach (MixEnterButton child in (parameter as Grid).Children)
            {
                if (!(child as MixEnterButton).IsEntireButton)
                {
                    meb[(child as MixEnterButton).ColNum, (child as MixEnterButton).RowNum] = (child as MixEnterButton);
                }
                else
                {
                    enb = (child as MixEnterButton);
                }
            }

            // 更新按键模式
            if (NavigationViewModel.Instance.mixEnter != null)
            {
                // Fills every button from the shared mixEnter memory; this step is skipped while
                // no memory has been loaded.
                ME_KeyLoad();
            }

            // 勾选单键模式
            this.PageCmd.Execute("Single");
        }

        /// <summary>
        /// Leaves the page in a neutral state: deselects the current key, clears CurPage, hides the
        /// selector and hides every programming flag. ProgFlagClear reads meb, so this needs
        /// LoadedCmd_Execute to have built it first.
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

            if (this.SelectorVisible == Visibility.Visible)
            {
                this.SelectorVisible = Visibility.Hidden;
            }

            ProgFlagClear();
        }

        /// <summary>
        /// Page commands are always allowed to run.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// 页面导航响应函数
        /// </summary>
        /// <param name="parameter">页面切换命令参数</param>
        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse ignores case, so the "Single" sent on load matches SINGLE; a name outside
            // MixEnterPageCmd throws ArgumentException, and a null parameter throws as well.
            MixEnterPageCmd cmd = (MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd), parameter as string, true);

            switch (cmd)
            {
                case MixEnterPageCmd.OPEN:
                    IsEnabled = true;
                    break;

                // Toggles the lock of the selected key in memory and on the device, then reuses
                // SELECTOR_RETURN to hide the selector and deselect the key.
                case MixEnterPageCmd.LOCK:
                    ME_KeyLock(curKeyColNum, curKeyRowNum);
                    this.PageCmd.Execute("SELECTOR_RETURN");
                    break;

                case MixEnterPageCmd.SELECTOR_RETURN:
                    KBSelectorHide();
                    if (this.curKey != null)
                    {
                        this.curKey.IsSelected = false;
                    }
                    break;

                // Resets the selected key, or the whole board when 255,255 is selected, then
                // deselects the same way LOCK does.
                case MixEnterPageCmd.RESET:
                    ME_KeyReset(curKeyColNum, curKeyRowNum);
                    this.PageCmd.Execute("SELECTOR_RETURN");
                    break;

                // SINGLE, AREA and PROG only swap the sub-page and hide the selector; the PROG
                // page Uri is the one KeyUpDown_Execute compares against.
                case MixEnterPageCmd.SINGLE:
                    // 还原前一页面对键矩阵的遮挡
                    CurPage = new Uri("Keyboard/MC65/MixEnterSinglePage.xaml", UriKind.Relative);

                    KBSelectorHide();
                    break;

                case MixEnterPageCmd.AREA:
                    // 还原前一页面对键矩阵的遮挡
                    CurPage = new Uri("Keyboard/MC65/MixEnterAreaPage.xaml", UriKind.Relative);

                    KBSelectorHide();
                    break;

                // Stores and sends the chosen mode for the selection, then reloads the selected
                // button from memory so it shows what was stored; with 255,255 selected, ReloadKey
                // refreshes the whole-board button. RIPPLE below follows the same steps.
                case MixEnterPageCmd.LAZER:
                    ME_Save(ME_MODE.LAZER);

                    if (Instance.curKey != null)
                    {
                        Instance.curKey.IsSelected = false;

                        // 重加载整体
                        Instance.ReloadKey((int)Instance.curKeyColNum, (int)Instance.curKeyRowNum);
                    }

                    KBSelectorHide();
                    break;

                case MixEnterPageCmd.RIPPLE:
                    ME_Save(ME_MODE.RIPPLE);

                    if (Instance.curKey != null)
                    {
                        Instance.curKey.IsSelected = false;

                        // 重加载整体
                        Instance.ReloadKey((int)Instance.curKeyColNum, (int)Instance.curKeyRowNum);
                    }

                    KBSelectorHide();
                    break;

                case MixEnterPageCmd.PROG:
                    // 还原前一页面对键矩阵的遮挡
                    CurPage = new Uri("Keyboard/MC65/MixEnterCustomPage.xaml", UriKind.Relative);

                    KBSelectorHide();
                    break;

                // Runs the unload clean-up without the page actually being unloaded.
                case MixEnterPageCmd.SUB_CLOSE_OVER:
                    this.UnloadedCmd_Execute(null);
                    break;

                // Writes the in-memory settings to the chosen .bin path; cancelling the dialog
                // writes nothing.
                case MixEnterPageCmd.EXPORT:
                    // 打开输出文件路径选择窗口
                    SaveFileDialog sfd = new SaveFileDialog();

                    sfd.Filter = @"BIN文件(*.bin)|*.bin";
                    if (sfd.ShowDialog() == true)
                    {
                        // 导出内存混合型设置值到bin文件中
                        NavigationViewModel.Instance.MemToBinFile(
                            NavigationViewModel.MEM_NUM.ME_M1,
                            true,
                            sfd.FileName);
                    }
                    break;

                // Lowers EnabledLevel before the dialog. Every path that does not go on to the
                // progress packet raises it again, but only while it is below 0. For example, 0
                // becomes -1, and a cancelled dialog brings it back to 0.
                case MixEnterPageCmd.IMPORT:
                    MainWindowViewModel.Instance.EnabledLevel--;

                    // 打开输入文件路径选择窗口
                    OpenFileDialog ofd = new OpenFileDialog();

                    ofd.Filter = @"BIN文件(*.bin)|*.bin";
                    // On success the file's data goes into memory, is written back through
                    // MemToBinFile with false and no path, and is reloaded into all buttons. With
                    // a device connected, the progress packet follows and EnabledLevel stays
                    // lowered.
                    if (ofd.ShowDialog() == true)
                    {
                        // 当file_select.bin读取失败
                        if (!NavigationViewModel.Instance.BinFileToMem(
                            NavigationViewModel.MEM_NUM.ME_M1,
                            ofd.FileName))
                        {
                            // 还原导航解禁
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                ++MainWindowViewModel.Instance.EnabledLevel;
                            }
                            // This return leaves PageCmd_Execute entirely, so the reload and
                            // progress steps below never run after a failed read.
                            return;
                        }

                        // 更新内存数据到主控与file_select.bin
                        NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.ME_M1, false, null);

                        // 重加载菜单中的模式
                        this.ME_KeyLoad();

                        // 给按键矩阵新区域初始化进度指示
                        if (NavigationViewModel.Instance.conn_index != -1)
                            this.ME_Progressbar();
                        else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            ++MainWindowViewModel.Instance.EnabledLevel;
                    }
                    else
                    {
                        // 还原导航解禁
                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            ++MainWindowViewModel.Instance.EnabledLevel;
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// 按键矩阵按钮命令
        /// </summary>
        public RelayCommand KeyCmd
        {
            get => _keyCmd;

            set => _keyCmd = value;
        }

        /// <summary>
        /// 按键矩阵按钮命令响应函数
        /// </summary>
        /// <param name="parameter">按键矩阵按钮命令参数</param>
        public void KeyCmd_Execute(object parameter)
        {
            // 左键按下
            if ((parameter as MixEnterButton).CurStyle == MixEnterButtonStyle.Common)
            {
                // 将之前选中按键的边框样式还原为默认
                if (curKey != null)
                {
                    // 先解除绑定，否则值改变将会把此值强制绑定
                    bool curCustomRGB = Convert.ToBoolean(IsCustomRGB);
                    // Reads the flag before clearing the binding, because ClearBinding drops the
                    // bound value and the property falls back to its default. Writing it back as a
                    // local value keeps the previously selected button showing its own setting
                    // once the view model moves on to the new key.
                    BindingOperations.ClearBinding(curKey, MixEnterButton.IsCustomRGBProperty);

                    // 还原
                    curKey.IsCustomRGB = curCustomRGB;

                    // 解除绑定
                    BindingOperations.ClearBinding(curKey, MixEnterButton.CustomColorProperty);
                    curKey.CustomColor = this.CustomColor;
                }

                // 获取当前点击的按键
                curKey = (MixEnterButton)parameter;

                // 整体
                if (curKey.IsEntireButton)
                {
                    // 255,255 marks the whole-board button; ReloadKey, ME_KeyReset and SendMEData
                    // test for the same pair.
                    this.curKeyRowNum = 255;
                    this.curKeyColNum = 255;
                    IsEntireSelected = true;
                }
                // 单键
                else
                {
                    // 获取行列号
                    this.curKeyRowNum = curKey.RowNum;
                    this.curKeyColNum = curKey.ColNum;
                    IsEntireSelected = false;
                }

                // Shows the selector after every accepted click; a click on a button whose
                // CurStyle is not Common changes nothing at all.
                KBSelectorShow();
            }
        }

        /// <summary>
        /// 显示矩阵框选器方框
        /// </summary>
        private void KBSelectorShow()
        {
            // Assigns only on a change, so repeated clicks raise SelectorVisible only once.
            if (this.SelectorVisible != Visibility.Visible)
            {
                this.SelectorVisible = Visibility.Visible;
            }
        }

        /// <summary>
        /// 隐藏矩阵框选器方框
        /// </summary>
        private void KBSelectorHide()
        {
            if (this.SelectorVisible == Visibility.Visible)
            {
                this.SelectorVisible = Visibility.Hidden;
            }
        }
        
        /// <summary>
        /// 清除所有自定义演示安装的按键
        /// </summary>
        public void KeyDownClear()
        {
            // Clears the key-down mark on every grid button; positions with no button stay null in
            // meb and are skipped.
            for (int i = 0; i < 16; ++i)
            {
                for (int j = 0; j < 5; ++j)
                {
                    if (meb[i, j] != null)
                    {
                        // 清除自定义演示安装中的状态
                        meb[i, j].IsKeyDown = false;
                    }
                }
            }
        }

        /// <summary>
        /// 重加载所有按键
        /// </summary>
        private void ME_KeyLoad()
        {
            // 重加载矩阵
            for (int i = 0; i < 16; ++i)
            {
                // Reloads all 80 grid positions, column by column, then the whole-board button
                // through the 255,255 pair.
                for (int j = 0; j < 5; ++j)
                {
                    ReloadKey(i, j);
                }
            }

            // 重加载整体
            ReloadKey(255, 255);
        }

        /// <summary>
        /// 重加载单个按键
        /// </summary>
        /// <param name="curCol">列数</param>
        /// <param name="curRow">行数</param>
        public void ReloadKey(int curCol, int curRow)
        {
            // Copies one entry of mixEnter into its button: 255,255 selects enb and the entire
            // fields, and anything else selects meb[col, row] and key[col, row]. Flag bytes map 1
            // to true and 0 to false; any other value leaves the button's flag as it was. Nothing
            // happens while the button or mixEnter is null.
            if (curCol == 255 && curRow == 255)
            {
                if (enb != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    // 如果是否自定义颜色为1，转换为true
                    if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 1)
                    {
                        enb.IsCustomRGB = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 0)
                    {
                        enb.IsCustomRGB = false;
                    }

                    // 自定义颜色
                    enb.CustomColor = new SolidColorBrush(Color.FromRgb(
                        NavigationViewModel.Instance.mixEnter.entireR,
                        NavigationViewModel.Instance.mixEnter.entireG,
                        NavigationViewModel.Instance.mixEnter.entireB));

                    // 模式
                    enb.Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.entireMode;
                }
            }
            else
            {
                // Both arrays are indexed [column, row], so the column must be below 16 and the
                // row below 5, or the lookup throws.
                if (meb[curCol, curRow] != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    // 如果是否锁定值为1，转换为true
                    if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 1)
                    {
                        meb[curCol, curRow].IsLocked = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 0)
                    {
                        meb[curCol, curRow].IsLocked = false;
                    }

                    // 如果是否自定义颜色为1，转换为true
                    if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 1)
                    {
                        meb[curCol, curRow].IsCustomRGB = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 0)
                    {
                        meb[curCol, curRow].IsCustomRGB = false;
                    }

                    // 自定义颜色
                    meb[curCol, curRow].CustomColor = new SolidColorBrush(Color.FromRgb(
                        NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r,
                        NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g,
                        NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b));

                    // 模式
                    meb[curCol, curRow].Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode;
                }
            }
        }

        /// <summary>
        /// 按键锁定与解锁（仅RGB改变，非混合型模式）
        /// </summary>
        /// <param name="a">列数</param>
        /// <param name="b">行数</param>
        private void ME_KeyLock(byte a, byte b)
        {
            // Only runs with a connected device. Flips the stored lock between 1 and 0 and mirrors
            // it on the button; a stored value other than 0 or 1 is left as is but still sent. The
            // packet carries 0x08 and 0x09, command byte 1, then the column, row and lock value in
            // bytes 5 to 7; the slot's other bytes are not written here.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                // 将内存里的数据改变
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

                // 向发送环状队列添加混合型指令数据包
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = a;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = b;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] =
                        NavigationViewModel.Instance.mixEnter.key[a, b].locked;

                // Advances to the next of the 512 ring slots, wrapping 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// 按键恢复默认（混合型特效）
        /// </summary>
        /// <param name="a">列数</param>
        /// <param name="b">行数</param>
        private void ME_KeyReset(byte a, byte b)
        {
            // As in lock and save, with conn_index -1 nothing changes and nothing is queued.
            if (NavigationViewModel.Instance.conn_index == -1) return;
            // Lowers EnabledLevel before changing memory; a key and the whole board get the same
            // defaults: mode 1, custom colour off, and colour bytes 255, 0, 255.
            MainWindowViewModel.Instance.EnabledLevel--;

            ushort allStep;

            // 判断是否为整体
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
                // A key reset also unlocks the key and replaces its custom program with a fresh
                // ME_Custom whose rollDelay is 200, so any programmed steps of that key are
                // dropped before the step total is recounted.
                NavigationViewModel.Instance.mixEnter.key[a, b].mode = 1;
                NavigationViewModel.Instance.mixEnter.key[a, b].locked = 0;
                NavigationViewModel.Instance.mixEnter.key[a, b].isCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.key[a, b].r = 255;
                NavigationViewModel.Instance.mixEnter.key[a, b].g = 0;
                NavigationViewModel.Instance.mixEnter.key[a, b].b = 255;
                NavigationViewModel.Instance.mixEnter.key[a, b].custom = new ME_Custom();
                // 自定义默认延迟
                NavigationViewModel.Instance.mixEnter.key[a, b].custom.rollDelay = 200;
            }

            // 获取自定义总步数
            allStep = GetAllStep();

            // 向发送环状队列添加混合型指令数据包
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
            // The total step count goes out low byte first in byte 3 and high byte in byte 4; 300
            // steps give 44 and 1, since 300 = 1 x 256 + 44. Command byte 2 is 2 for a reset, and
            // bytes 7 onward are not written here.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 2;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = a;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = b;

            // Same ring advance as in ME_KeyLock; ReloadKey then shows the defaults on the reset
            // button.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            // 重加载矩阵页面修改的按键
            ReloadKey(a, b);
        }

        /// <summary>
        /// 获取自定义总步数
        /// </summary>
        /// <returns></returns>
        public ushort GetAllStep()
        {
            // Sums custom.step over every key whose stored mode is 5, scanning rows 0 to 4 and
            // columns 0 to 15, and stores the total in mixEnter.allStep as well as returning it.
            // Each such key needs a non-null custom. The ushort sum wraps past 65535 in the
            // default unchecked context; two mode-5 keys with 10 and 25 steps give 35.
            ushort allStep = 0;

            for (int i = 0; i < 5; ++i)
            {
                for (int j = 0; j < 16; ++j)
                {
                    if (NavigationViewModel.Instance.mixEnter.key[j, i].mode == 5)
                    {
                        allStep += NavigationViewModel.Instance.mixEnter.key[j, i].custom.step;
                    }
                }
            }

            // 统计数量回赋
            NavigationViewModel.Instance.mixEnter.allStep = allStep;

            return allStep;
        }

        /// <summary>
        /// 将所有“编程标志”按键临时状态显示不可见
        /// </summary>
        public void ProgFlagClear()
        {
            // Hides the programming flag on every grid button; needs meb built and skips empty
            // positions.
            for (int i = 0; i < 16; ++i)
            {
                for (int j = 0; j < 5; ++j)
                {
                    if (meb[i, j] != null)
                    {
                        // 清除编程演示安装中的状态
                        meb[i, j].ProgFlagVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// 将编程页面初始化的“编程步骤的按键”临时状态显示可见
        /// </summary>
        public void ProgFlagInit(ME_Custom mecKey)
        {
            // Marks the keys used by the first step entries of mecKey, where entry i names column
            // col[i] and row row[i]. Repeated keys are simply marked again, a step of 0 marks
            // nothing, and every pair must fall inside the 16 by 5 matrix. Marks from earlier
            // calls stay until ProgFlagClear runs.
            int col, row;   // 列和行

            for (int i = 0; i < mecKey.step; ++i)
            {
                col = mecKey.col[i];
                row = mecKey.row[i];

                if (meb[col, row] != null)
                {
                    meb[col, row].ProgFlagVisible = true;
                }
            }
        }

        /// <summary>
        /// 发送单键的混合型模式设置值
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="col">列</param>
        /// <param name="mode">模式</param>
        public void SendMEData(ME_MODE mode, byte phy_row, byte phy_col, PROG_CMD prog_cmd, byte is_custom_rgb, byte r, byte g, byte b)
        {
            // 获取自定义总步数
            ushort allStep = MixEnterViewModel.Instance.GetAllStep();

            // 向发送环状队列添加混合型指令数据包
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;

            // Fills one ring slot for a settings packet. Bytes 0 and 1 are 0x08 and 0x09, byte 2
            // is the command, and bytes 3 and 4 hold the step total low byte first. Byte 8 is the
            // mode, byte 9 the custom-colour flag, and bytes 10 to 12 are red, green and blue.
            // Because fastConnList is indexed by conn_index, callers send only when connected, as
            // ME_Save checks.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);

            // Bytes 5 and 6 carry the key position, or 255,255 for the whole board.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = phy_col;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;

            // 非整体时
            if (!(phy_col == 255 && phy_row == 255))
            {
                // Byte 7 carries the key's lock value only for a single key; for the whole board
                // that byte keeps whatever the slot held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] =
                    NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked;
            }

            // The mode enum value is narrowed to one byte.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)mode;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = is_custom_rgb;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = r;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = g;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = b;

            // Moves to the next slot so the packet counts as queued; wraps at 512.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <search>
        /// MC65,MixEnter
        /// </search>
        /// <summary>
        /// 保存混合型的七种特殊效果数据到内存并发送到主控
        /// </summary>
        /// <param name="mode"></param>
        public void ME_Save(ME_MODE mode)
        {
            // 是连接状态
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Only with a device connected: lowers EnabledLevel, stores the mode and the
                // selected colour, and sends them. The branch follows the navigation view model's
                // MixEnterEntire flag, not IsEntireSelected.
                MainWindowViewModel.Instance.EnabledLevel--;

                // 整体
                if (NavigationViewModel.Instance.MixEnterEntire)
                {
                    // Whole-board mode keeps one shared entry; its colour comes from the selected
                    // key's brush.
                    NavigationViewModel.Instance.mixEnter.entireMode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.entireCustomRGB = this.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.entireR = this.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.entireG = this.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.entireB = this.CustomColor.Color.B;
                }
                // 单键
                else
                {
                    // Single-key mode writes into key[column, row] of the selected button, so the
                    // selected position must lie inside the matrix.
                    NavigationViewModel.Instance.mixEnter.key[
                        Instance.curKeyColNum, Instance.curKeyRowNum].mode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.key[
                        Instance.curKeyColNum, Instance.curKeyRowNum].isCustomRGB = this.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[
                        Instance.curKeyColNum, Instance.curKeyRowNum].r = this.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[
                        Instance.curKeyColNum, Instance.curKeyRowNum].g = this.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[
                        Instance.curKeyColNum, Instance.curKeyRowNum].b = this.CustomColor.Color.B;
                }

                // Sends with PROG_SINGE_SET and the selected row and column, which are 255,255
                // after the whole-board button was clicked; the colour values are the ones just
                // stored.
                this.SendMEData(mode,
                    Instance.curKeyRowNum,
                    Instance.curKeyColNum,
                    PROG_CMD.PROG_SINGE_SET,
                    this.IsCustomRGB,
                    this.CustomColor.Color.R,
                    this.CustomColor.Color.G,
                    this.CustomColor.Color.B);
            }
        }

        /// <summary>
        /// 刷新混合型进度条两端文字的样式
        /// </summary>
        private void ME_Progressbar()
        {
            // 向发送环状队列添加混合型指令数据包
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;

            // Queues a packet carrying only 0x08, 0x09 and command byte 5, sent after a successful
            // import while a device is connected; the rest of the slot is not written.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 5;

            // Same ring advance as in the other senders, wrapping at 512.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

    }
}
