/*
 * Runs a single WPF page model for keyboard mixed RGB lighting. It maps the page's 15-by-6 grid of
 * MixEnterButton controls and one whole-board button onto NavigationViewModel.Instance.mixEnter,
 * paints them from that data and queues changes as packets in the active connection's HID send
 * buffer. Loading fills meb and enb from the page grid and repaints every key. KeyCmd then picks a
 * key, or 255,255 for the whole board, and shows the selector. PageCmd commands then lock, reset,
 * save a mode, open sub-pages or import and export the ME_M1 data, all acting on curKeyColNum and
 * curKeyRowNum.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RenraDex.UserControl;
using RenraDex.Helpers;
using Microsoft.Win32;

namespace RenraDex.Keyboard.M75F
{
    /// <summary>
    /// 键盘RGB混光设置界面逻辑类
    /// </summary>
    public class MixEnterViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for the lazily created shared instance. Several members below read through
        /// Instance rather than this, so they act on the singleton's selection.
        /// </summary>
        static MixEnterViewModel instance;
        public static MixEnterViewModel Instance
        {
            get
            {
                // The first read creates the instance. Later reads return the same object until
                // the setter replaces it.
                if (instance == null)
                {
                    instance = new MixEnterViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }
        /// <summary>
        /// Key controls indexed [column, row], with 15 columns (0..14) and 6 rows (0..5). Positions
        /// the page has no control for stay null, so every loop below checks for null.
        /// </summary>
        public MixEnterButton[,] meb ;
        /// <summary>
        /// The whole-board button. It is kept out of meb and addressed everywhere by the 255,255
        /// column/row pair.
        /// </summary>
        public MixEnterButton enb;
        /// <summary>
        /// Row and column of the selected key, or 255 for both when the whole-board button is
        /// selected. Lock, reset and save all act on these values.
        /// </summary>
        public byte curKeyRowNum;
        public byte curKeyColNum;
        /// <summary>
        /// The selected button. It is null until the first Common-style key is clicked.
        /// </summary>
        public MixEnterButton curKey;
        Visibility selectorVisible = Visibility.Hidden;
        Thickness selectorLocation;
        /// <summary>
        /// Fixed positions for the Fn and Ctrl keys. FnMargin and CtrlMargin return one or the
        /// other depending on the swap setting.
        /// </summary>
        Thickness fnMargin = new Thickness(566, 237, 0, 0);
        Thickness ctrlMargin = new Thickness(513, 237, 0, 0);
        RelayCommand recUpDown;
        RelayCommand keyUpDown;
        RelayCommand keyCmd;
        /// <summary>
        /// 构造函数
        /// </summary>
        public MixEnterViewModel()
        {
            // All three commands are created here with no CanExecute handler. The XAML bindings
            // therefore always find them ready.
            KeyCmd = new RelayCommand(KeyCmd_Execute);
            RecUpDown = new RelayCommand(RecUpDown_Execute);
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
        }
        /// <summary>
        /// 轨迹重演压入弹上命令
        /// </summary>
        public RelayCommand RecUpDown
        {
            get { return recUpDown; }
            set { recUpDown = value; }
        }

        /// <summary>
        /// 轨迹重演压入弹上执命令行
        /// </summary>
        /// <param name="parameter">命令参数</param>
        public void RecUpDown_Execute(object parameter)
        {
            // The tip only reacts while whole-board editing is active. Otherwise the press or
            // release is ignored.
            if (NavigationViewModel.Instance.MixEnterEntire)
            {                
                // The string "DOWN" shows the tip, and any other parameter text hides it.
                if (parameter.ToString() == "DOWN")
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
        /// 按键压入弹上命令
        /// </summary>
        public RelayCommand KeyUpDown
        {
            get { return keyUpDown; }
            set { keyUpDown = value; }
        }

        /// <summary>
        /// 按键压入弹上执命令行
        /// </summary>
        /// <param name="parameter">命令参数</param>
        public void KeyUpDown_Execute(object parameter)
        {
            Hook hook = null;
            // A non-null hook on the custom page model means a key sequence is being recorded. In
            // that case key presses are stored instead of toggling the tip.
            if (ME_CustomViewModel.Instance.hook !=null)
            {
                hook = ME_CustomViewModel.Instance.hook;
            }
            // The parameter is comma-separated text. For example "1,2,3" becomes state 1, row 2,
            // column 3 in the recording branch.
            string[] param = parameter.ToString().Split(',');
            if (hook !=null)
            {
                // Convert.ToByte needs numeric text in the first three fields, so this branch
                // expects a parameter such as "1,2,3" and not "DOWN".
                byte state = Convert.ToByte(param[0]);
                byte row = Convert.ToByte(param[1]);
                byte col = Convert.ToByte(param[2]);

                // Fills the FIFO slot at writeAddr with a type-0 entry: the delay read from the
                // hook's timer plus the press state and the key position.
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0x00;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = (ushort)hook.progTim.GetDelay();
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;
                // Advances the write position and wraps it at MAX_PROG_STEP. A writeAddr of
                // MAX_PROG_STEP-1 becomes MAX_PROG_STEP and then 0, so the oldest slot is
                // overwritten next.
                hook.clickKeyboardFIFO.writeAddr++;
                hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
            else
            {
                // Without a recording hook, only the custom page shows the press tip. On other
                // pages the event does nothing.
                if (CurPage == new Uri("/Keyboard/M75F/MixEnterPage/ME_CustomPage.xaml", UriKind.Relative))
                {
                    if (param[0] == "DOWN")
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
        /// 混光过渡速度
        /// </summary>
        public byte MixEnterArgbSpeed
        {
            get { return NavigationViewModel.Instance.devCfg.meArgbSpeed; }
            set {
                // Writes straight into the shared device configuration. newTaskID is increased
                // only when the value really changes, so setting the same speed again does not
                // bump it.
                if (NavigationViewModel.Instance.devCfg.meArgbSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meArgbSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        /// <summary>
        /// 混光扩散速度
        /// </summary>
        public byte MixEnterSpreadSpeed
        {
            get { return NavigationViewModel.Instance.devCfg.meSpreadSpeed; }
            set {
                // Same pattern as MixEnterArgbSpeed: the value is stored in devCfg, and newTaskID
                // is increased only on a real change.
                if (NavigationViewModel.Instance.devCfg.meSpreadSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meSpreadSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        /// <summary>
        /// 按键选择器位置
        /// </summary>
        public Thickness SelectorLocation
        {
            get { return selectorLocation; }
            // Every assignment raises the change notice, even if the value is unchanged.
            set { selectorLocation = value; OnPropertyChanged("SelectorLocation"); }
        }
        /// <summary>
        /// 按键选择器显示控制
        /// </summary>
        public Visibility SelectorVisible
        {
            get { return selectorVisible; }
            set { selectorVisible = value; OnPropertyChanged("SelectorVisible"); }
        }
        /// <summary>
        /// 按键是否自定义RGB
        /// </summary>
        public byte IsCustomRGB
        {
            // Converts the selected key's bool to 0 or 1. On write, any nonzero byte becomes true.
            // It reads through the singleton's curKey, so a key must be selected first.
            get { return Convert.ToByte(Instance.curKey.IsCustomRGB); }
            set { Instance.curKey.IsCustomRGB = Convert.ToBoolean(value); }
        }
        /// <summary>
        /// 按键自定义颜色
        /// </summary>
        public SolidColorBrush CustomColor
        {
            // Hands out the selected key's own brush object. ME_Save reads its Color.R, G and B
            // when storing and sending.
            get { return Instance.curKey.CustomColor; }
            set 
            {
                Instance.curKey.CustomColor = value;
            }
        }
        bool isEntireSelected = false;
        /// <summary>
        /// 总键是否被选中
        /// </summary>
        public bool IsEntireSelected
        {
            get { return isEntireSelected; }
            set {
                // Notifies on every set. KeyCmd_Execute sets this to true for the whole-board
                // button and false for any grid key.
                isEntireSelected = value;
                OnPropertyChanged("IsEntireSelected");
            }
        }
        bool isEntireTipShow = false;
        /// <summary>
        /// 压入弹上Tip显示与否
        /// </summary>
        public bool IsEntireTipShow
        {
            get { return isEntireTipShow; }
            set
            {
                // Toggled only by RecUpDown_Execute while whole-board editing is on.
                isEntireTipShow = value;
                OnPropertyChanged("IsEntireTipShow");
            }
        }
        /// <summary>
        /// FnMargin
        /// </summary>
        public Thickness FnMargin
        {
            get 
            {
                // With FnCtrlSwap on, Fn sits at 566,237. Otherwise Fn takes the Ctrl position at
                // 513,237.
                if (NavigationViewModel.Instance.FnCtrlSwap)
                {
                    return fnMargin;
                }
                return ctrlMargin;
            }
        }

        /// <summary>
        /// CtrlMargin
        /// </summary>
        public Thickness CtrlMargin
        {
            get
            {
                // This is the mirror of FnMargin, so the two properties always return different
                // positions. With FnCtrlSwap off, Ctrl sits at 566,237.
                if (NavigationViewModel.Instance.FnCtrlSwap)
                {
                    return ctrlMargin;
                }
                return fnMargin;
            }
        }

        /// <summary>
        /// 数据加载命令
        /// </summary>
        /// <param name="parameter">命令参数</param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Builds a fresh 15-by-6 grid on every load, so controls from a previous load are
            // dropped.
            meb = new MixEnterButton[15, 6];
            //寻找所有按键控件赋值到需要的地方
            foreach (MixEnterButton child in (parameter as Grid).Children)
            {
                // Every child of the grid is cast to MixEnterButton, so the grid passed in must
                // hold only such buttons. Grid keys go into meb by their own ColNum and RowNum,
                // and the single whole-board button goes into enb.
                if (!child.IsEntireButton)
                {
                    meb[child.ColNum, child.RowNum] = child;
                }
                else
                {
                    enb = child;
                }
            }
            // Keys are repainted from stored data only when mixEnter exists. Otherwise they keep
            // their XAML defaults.
            if (NavigationViewModel.Instance.mixEnter != null)
            {
                ReloadAllKey();
            }
            // Runs the OPEN branch of PageCmd_Execute, which sets IsEnabled.
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// 释放资源命令
        /// </summary>
        /// <param name="parameter">命令参数</param>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Clears the selection, the sub-page and the selector, then removes the custom-step
            // markers. This leaves the page neutral for the next load. SUB_CLOSE_OVER reuses this
            // with a null parameter.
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
            // ProgFlagClear walks meb, so it needs a prior load to have created the grid.
            ProgFlagClear();
        }

        /// <summary>
        /// 界面转跳命令是否可执行判断
        /// </summary>
        /// <param name="parameter">命令参数</param>
        /// <returns>可执行返回真，否则为假</returns>
        public override bool PageCmd_CanExecute(object parameter)
        {
            // Page commands are always allowed.
            return true;
        }

        /// <summary>
        /// 界面转跳命令具体实现
        /// </summary>
        /// <param name="parameter">命令参数</param>
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "lock" and "LOCK" both match. A name that is not in
            // MixEnterPageCmd, or a non-string parameter (which the as cast turns into null),
            // makes Enum.Parse throw.
            MixEnterPageCmd pageCmd = (MixEnterPageCmd)
                    Enum.Parse(typeof(MixEnterPageCmd), parameter as string, true);
            switch (pageCmd)
            {
                case MixEnterPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                //点击上锁命令
                case MixEnterPageCmd.LOCK:
                    // Acts on the current selection. After the lock is sent, the selector
                    // closes.
                    LockedClick(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixEnterPageCmd.SELECTOR_RETURN:
                    SelectorHide();
                    if (curKey != null)
                    {
                        curKey.IsSelected = false;
                    }
                    break;
                case MixEnterPageCmd.RESET:
                    // Resets the selected key, or the whole board when the column and row are 255,
                    // then closes the selector through the SELECTOR_RETURN branch.
                    ResetedClick(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixEnterPageCmd.SINGLE:
                    // The sub-pages only change CurPage and hide the selector. The selected key
                    // and its numbers stay as they are, so the sub-page edits that key.
                    CurPage = new Uri("/Keyboard/M75F/MixEnterPage/ME_SinglePage.xaml", UriKind.Relative);
                    SelectorHide();
                    break;
                case MixEnterPageCmd.AREA:
                    CurPage = new Uri("/Keyboard/M75F/MixEnterPage/ME_AreaPage.xaml", UriKind.Relative);
                    SelectorHide();
                    break;
                //波浪与Laser的转跳控制
                case MixEnterPageCmd.LAZER:
                case MixEnterPageCmd.RIPPLE:                
                    //数据数据的发送
                    if (pageCmd == MixEnterPageCmd.LAZER)
                    {
                        ME_Save(ME_MODE.LAZER);
                    }
                    else
                    {
                        ME_Save(ME_MODE.RIPPLE);
                    }
                    // After saving, the key is deselected and repainted from the stored data. Its
                    // look then reflects what was written, not the values that were being edited.
                    if (Instance.curKey != null)
                    {
                        Instance.curKey.IsSelected = false;
                        Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                    }
                    SelectorHide();
                    break;
                //自定义设置模式转跳
                case MixEnterPageCmd.PROG:
                    CurPage = new Uri("/Keyboard/M75F/MixEnterPage/ME_CustomPage.xaml", UriKind.Relative);
                    SelectorHide();
                    break;
                case MixEnterPageCmd.SUB_CLOSE_OVER:
                    UnloadedCmd_Execute(null);
                    break;
                case MixEnterPageCmd.EXPORT:
                    // Exports only when the dialog returns true. Cancelling or closing the dialog
                    // returns false or null and skips the write.
                    SaveFileDialog dlg = new SaveFileDialog();
                    dlg.Filter = "bin (*.bin) |*.bin";
                    bool? ret = dlg.ShowDialog();
                    if (ret == true)
                    {
                        // Writes the ME_M1 memory area to the chosen file.
                        NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.ME_M1, true, dlg.FileName);
                    }
                    break;
                case MixEnterPageCmd.IMPORT:
                    // Input is locked before the dialog opens. The cancel and failed-load paths
                    // below raise the level back only while it is below zero, so those paths never
                    // push it above zero.
                    MainWindowViewModel.Instance.EnabledLevel--;
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.Filter = "bin (*.bin) |*.bin";
                    bool? res = openFileDialog.ShowDialog();
                    if (res == true)
                    {
                        // A false result from loading the file leaves the in-memory data as
                        // BinFileToMem left it, restores the level and exits without repainting or
                        // notifying the device.
                        if (!NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.ME_M1, openFileDialog.FileName))
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                MainWindowViewModel.Instance.EnabledLevel++;
                            }
                            return;
                        }
                        // After a successful load, ME_M1 goes through MemToBinFile with false and
                        // no file name. All keys are then repainted from the new data, and
                        // ShowINIFileData queues the notice to the device.
                        NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.ME_M1, false, null);
                        ReloadAllKey();
                        ShowINIFileData();
                    }
                    else
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            MainWindowViewModel.Instance.EnabledLevel++;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 按键选择命令
        /// </summary>
        public RelayCommand KeyCmd
        {
            get { return keyCmd; }
            set { keyCmd = value; }
        }

        /// <summary>
        /// 按键选择 执行命令
        /// </summary>
        /// <param name="parameter">函数参数</param>
        public void KeyCmd_Execute(object parameter)
        {
            // Only keys in the Common style can be selected. Clicks on any other style are
            // ignored.
            if ((parameter as MixEnterButton).CurStyle == MixEnterButtonStyle.Common)
            {
                // Before the selection moves, the old key's custom RGB flag and colour are read
                // and its bindings on those two properties are cleared. The values are then
                // written back as local values, so the old key keeps them instead of following the
                // editor panel.
                if (curKey != null)
                {
                    //上次自定义设置的色值保存
                    bool curCustomRGB = Convert.ToBoolean(IsCustomRGB);
                    // IsCustomRGB and CustomColor are read before ClearBinding. Reading after
                    // clearing would return the property defaults instead of the edited values.
                    System.Windows.Data.BindingOperations.ClearBinding(curKey, MixEnterButton.IsCustomRGBProperty);
                    curKey.IsCustomRGB = curCustomRGB;
                    System.Windows.Data.BindingOperations.ClearBinding(curKey, MixEnterButton.CustomColorProperty);
                    curKey.CustomColor = CustomColor;
                }
                // The parameter must be a MixEnterButton. The Common-style check above already
                // dereferences it.
                curKey = parameter as MixEnterButton;
                if (curKey.IsEntireButton)
                {
                    // The 255,255 pair is the whole-board marker. ReloadKey, ResetedClick and
                    // SendMEData all check for it instead of indexing the key grid.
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
                // Shows the selector for every accepted click, including a second click on the
                // same key.
                SelectorShow();
            }
        }

        /// <summary>
        /// 界面转跳时所有按键选择器隐藏
        /// </summary>
        private void SelectorHide()
        {
            // Hides only when the selector is visible, so a hide on an already hidden selector
            // raises no change notice.
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 按键选择器显示
        /// </summary>
        private void SelectorShow()
        {
            // Mirror of SelectorHide: the notice is raised only on a real change of visibility.
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        /// <summary>
        /// 清除键盘显示按键的压下状态
        /// </summary>
        public void KeyDownClear()
        {
            // Walks all 90 grid positions and skips empty ones. The whole-board button is not
            // touched.
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    if (meb[i, j] != null)
                    {
                        meb[i, j].IsKeyDown = false;
                    }
                }
            }
        }
        /// <summary>
        /// 重新读取并显示所有按键状态
        /// </summary>
        private void ReloadAllKey()
        {
            // Repaints all 90 grid positions, including empty ones, which ReloadKey skips. The
            // whole-board button is then repainted separately through the 255,255 marker.
            for (uint i = 0; i < 15; i++)
            {
                for (uint j = 0; j < 6; j++)
                {
                    ReloadKey(Convert.ToInt32(i), Convert.ToInt32(j));
                }
            }
            //总键单独处理
            ReloadKey(255, 255);
        }
        /// <summary>
        /// 按键状态的读取并显示
        /// </summary>
        /// <param name="curCol">按键列号</param>
        /// <param name="curRow">按键行号</param>
        public void ReloadKey(int curCol, int curRow)
        {
            //按键列号 行号为255时 表示处理总键 
            if (curCol == 255 && curRow == 255)
            {
                //总键显示处理
                if (enb != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    // Only the values 1 and 0 change the flag. Any other stored byte leaves the
                    // button's current IsCustomRGB as it was.
                    if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 1)
                    {
                        enb.IsCustomRGB = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 0)
                    {
                        enb.IsCustomRGB = false;
                    }
                    // Builds a new brush from the stored bytes, so the button never shares a brush
                    // object with the stored data.
                    enb.CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.entireR,
                        NavigationViewModel.Instance.mixEnter.entireG,
                        NavigationViewModel.Instance.mixEnter.entireB));
                    // The stored mode byte is cast straight to the button's ME_MODE enum without a
                    // range check.
                    enb.Mode = ((MixEnterButton.ME_MODE)(NavigationViewModel.Instance.mixEnter.entireMode));
                }
            }
            else
            {
                //非总键显示处理
                if (meb[curCol, curRow] != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    // As with the whole-board button, only 1 and 0 update IsLocked and
                    // IsCustomRGB. Other byte values leave the button unchanged.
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
                    // Colour and mode are always overwritten, whatever the locked and custom-RGB
                    // bytes held.
                    meb[curCol, curRow].CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r,
                        NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g,
                        NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b));
                    // The grid key's mode is cast the same way as the whole-board mode.
                    meb[curCol, curRow].Mode = ((MixEnterButton.ME_MODE)(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode));
                }
            }
        }
        /// <summary>
        /// 按键上锁状态实现
        /// </summary>
        /// <param name="phy_col">列号</param>
        /// <param name="phy_row">行号</param>
        private void LockedClick(byte phy_col, byte phy_row)
        {
            // With no connection (conn_index -1), nothing changes: neither the stored lock nor the
            // display.
            if (NavigationViewModel.Instance.conn_index == -1)
            {
                return;
            }
            // Input is locked before the packet is queued.
            MainWindowViewModel.Instance.EnabledLevel--;
            //界面上的锁定的按键状态变换
            if (NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked == 1)
            {
                // Toggles 1 to 0 and 0 to 1, updating both the stored key and its button. Any
                // other stored value stays unchanged but is still sent in byte 7.
                NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked = 0;
                meb[phy_col, phy_row].IsLocked = false;
            }
            else if (NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked == 0)
            {
                NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked = 1;
                meb[phy_col, phy_row].IsLocked = true;
            }

            //数据的发送
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;
            // Every packet in this class starts with the same bytes 0 and 1. Byte 2 differs by
            // sender: 0x01 here, 0x02 in ResetedClick, 0x05 in ShowINIFileData and the PROG_CMD
            // value in SendMEData.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x01;
            // Bytes 5 and 6 hold the column and the row, in that order, and byte 7 holds the lock
            // value after the toggle.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked;
            // Advances the send slot and wraps it at 512. A writeAddr of 511 becomes 512 and then
            // 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        /// <summary>
        /// 按键设置恢复默认
        /// </summary>
        /// <param name="phy_col">列号</param>
        /// <param name="phy_row">行号</param>
        private void ResetedClick(byte phy_col, byte phy_row)
        {
            // With no connection, the reset returns before any stored values change.
            if (NavigationViewModel.Instance.conn_index == -1) return;
            // Input is locked before the data is reset and the packet is queued.
            MainWindowViewModel.Instance.EnabledLevel--;
            
            //按键的初始化 Mode RGB等等
            if (phy_col == 255 && phy_row == 255)
            {
                // The whole board returns to mode 1, custom RGB off and colour 255,0,255. The lock
                // state is not touched for the whole board.
                NavigationViewModel.Instance.mixEnter.entireMode = 1;
                NavigationViewModel.Instance.mixEnter.entireCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.entireR = 255;
                NavigationViewModel.Instance.mixEnter.entireG = 0;
                NavigationViewModel.Instance.mixEnter.entireB = 255;
            }
            else
            {
                // A single key gets the same defaults and is also unlocked. Its custom sequence is
                // replaced by a fresh ME_Custom whose rollDelay is 200.
                NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].mode = 1;
                NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked = 0;
                NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].isCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].r = 255;
                NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].g = 0;
                NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].b = 255;
                NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].custom = new ME_Custom();
                // Replacing custom and setting mode 1 drops this key's steps from the total. If
                // this key had mode 5 with 4 steps and one other key had 3, allStep falls from 7
                // to 3.
                NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].custom.rollDelay = 200;
            }

            //发送数据
            ushort allStep = GetAllStep();
            // The step total is split low byte first into bytes 3 and 4. For example 300 gives
            // byte 3 = 44 and byte 4 = 1.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(allStep);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;
            // Byte 2 is 0x02 for a reset. Bytes 5 and 6 again carry the column and the row, which
            // are 255,255 for the whole board.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x02;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // Wraps the send slot at 512, as in LockedClick. The repaint below then reads the
            // freshly reset values.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            //按键的显示状态重新读取
            ReloadKey(phy_col, phy_row);
        }
        /// <summary>
        /// 获取混光自定义步数总和
        /// </summary>
        /// <returns>混光自定义步数</returns>
        public ushort GetAllStep()
        {
            // Only keys whose stored mode is 5 add their custom step counts. Every other mode
            // contributes nothing.
            ushort tmp = 0;
            for (int j = 0; j < 6; j++)
            {
                for (int i = 0; i < 15; i++)
                {
                    // Walks rows 0..5 in the outer loop and columns 0..14 in the inner loop,
                    // covering all 90 stored keys whether or not a button exists for them.
                    if (NavigationViewModel.Instance.mixEnter.key[i, j].mode == 5)
                    {
                        // The ushort sum wraps in the default unchecked context if the steps add
                        // up past 65535.
                        tmp += NavigationViewModel.Instance.mixEnter.key[i, j].custom.step;
                    }
                }
            }
            // Stores the total in mixEnter as well as returning it, so every send refreshes
            // mixEnter.allStep.
            NavigationViewModel.Instance.mixEnter.allStep = tmp;
            return tmp;
        }
        /// <summary>
        /// 清除所有按键的自定义标识显示
        /// </summary>
        public void ProgFlagClear()
        {
            // Hides the custom-step marker on every grid button. It needs meb to have been filled
            // by a load.
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    if (meb[i, j] != null)
                    {
                        meb[i, j].ProgFlagVisible = false;
                    }
                }
            }
        }
        /// <summary>
        /// 根据自定义设置初始化自定义标识位显示
        /// </summary>
        public void ProgFlagInit(ME_Custom mecKey)
        {
            // Marks the first step entries of the sequence. Each col and row value must lie within
            // 0..14 and 0..5, because meb is indexed by them directly.
            for (int i = 0; i < mecKey.step; i++)
            {
                int curCol = mecKey.col[i];
                int curRow = mecKey.row[i];
                // A step that points at a position with no button is skipped. Repeated positions
                // simply set the marker again.
                if (meb[curCol, curRow] != null)
                {
                    meb[curCol, curRow].ProgFlagVisible = true;
                }
            }
        }
        /// <summary>
        /// 混光数据发送-混光所有设置都用这个方法发送
        /// </summary>
        /// <param name="mode">按键模式</param>
        /// <param name="phy_row">行号</param>
        /// <param name="phy_col">列号</param>
        /// <param name="prog_cmd">发送命令</param>
        /// <param name="is_custom_rgb">按键是否自定义RGB</param>
        /// <param name="r">按键自定义RGBR</param>
        /// <param name="g">按键自定义RGBG</param>
        /// <param name="b">按键自定义RGBB</param>
        public void SendMEData(ME_MODE mode, byte phy_row, byte phy_col, PROG_CMD prog_cmd, byte is_custom_rgb, byte r, byte g, byte b)
        {
            // Recomputes and stores the step total before each send, so bytes 3 and 4 always match
            // the current mode-5 keys. Unlike LockedClick, there is no connection check here, so
            // conn_index must already be valid.
            ushort allStep = Instance.GetAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;
            // Byte 2 carries the command chosen by the caller, and bytes 3 and 4 carry the step
            // total low byte first.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(allStep);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);
            // Bytes 5 and 6 carry the key position, or 255,255 for the whole board. Byte 7 is not
            // written for the whole board. This avoids indexing key[255,255].
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            if (phy_col != 0xff || phy_row != 0xff)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked;
            }
            // Bytes 8 to 12 hold the mode, the custom-RGB flag and the red, green and blue values
            // in that order.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = is_custom_rgb;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = r;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = g;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = b;
            // Advances and wraps the send slot at 512, as in the other senders.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        /// <summary>
        /// 混光数据设置数据发送
        /// </summary>
        /// <param name="mode">模式</param>
        public void ME_Save(ME_MODE mode)
        {
            // With no connection, nothing is stored or sent.
            if (NavigationViewModel.Instance.conn_index == -1)
            {
                return;
            }
            // Input is locked before storing, then SendMEData queues the packet.
            MainWindowViewModel.Instance.EnabledLevel--;
            //Instance 为混光设置主界面的逻辑类
            if (NavigationViewModel.Instance.MixEnterEntire)
            {
                // In whole-board editing, the mode, flag and colour go into the entire fields.
                // Otherwise they go into the key at the singleton's selected column and row.
                NavigationViewModel.Instance.mixEnter.entireMode = (byte)mode;
                // IsCustomRGB and CustomColor both read the selected button, so a key must be
                // selected before saving.
                NavigationViewModel.Instance.mixEnter.entireCustomRGB = IsCustomRGB;
                NavigationViewModel.Instance.mixEnter.entireR = CustomColor.Color.R;
                NavigationViewModel.Instance.mixEnter.entireG = CustomColor.Color.G;
                NavigationViewModel.Instance.mixEnter.entireB = CustomColor.Color.B;
            }
            else
            {
                // Uses the singleton's column and row, which must be real grid positions here. The
                // 255 marker would fall outside the key grid.
                NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].mode = (byte)mode;
                NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].isCustomRGB = IsCustomRGB;
                NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].r = CustomColor.Color.R;
                NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].g = CustomColor.Color.G;
                NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].b = CustomColor.Color.B;
            }
            // Passes the row before the column to match SendMEData's parameter order. That method
            // then writes the column into byte 5 and the row into byte 6.
            SendMEData(mode, Instance.curKeyRowNum, Instance.curKeyColNum, PROG_CMD.PROG_SINGE_SET, IsCustomRGB, CustomColor.Color.R, CustomColor.Color.G, CustomColor.Color.B);
        }
        /// <summary>
        /// 导入成功后通知设备
        /// </summary>
        private void ShowINIFileData()
        {
            // Without a connection, no packet is queued. The level lowered by IMPORT is raised
            // back only while it is below zero.
            if (NavigationViewModel.Instance.conn_index == -1)
            {
                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }
                return;
            }
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;
            // The packet carries only bytes 0 to 2, with 0x05 as byte 2 and no key position or
            // colour.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x05;
            // Advances and wraps the send slot at 512.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
    }
}
