/*
 * Drives a per-key lighting page. It gathers the page's MixEnterButton controls into a 15 by 5
 * grid indexed [column, row] plus one whole-board button, and keeps them in step with the shared
 * model NavigationViewModel.Instance.mixEnter. Selecting a button through KeyCmd stores it in
 * curKey with its position, or 255, 255 for the whole board, and shows the selector. PageCmd then
 * locks, resets or saves a mode for that position: each such action edits the model, lowers
 * MainWindowViewModel.Instance.EnabledLevel, appends a record to the connected device's 512-slot
 * send ring and updates the affected button. Import and export move memory ME_M1 through a chosen
 * .sdb file.
 */
using System;
using System.Windows;
using System.Windows.Threading;

using Helpers;

using RenraDex.UserControl;
using System.Windows.Data;

namespace RenraDex.Keyboard.MOON65
{
    /// <summary>
    /// 混合设备类型
    /// </summary>
    public class MixEnterViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance. The setter may replace it, and storing null makes
        /// the next read build a fresh instance.
        /// </summary>
        private static MixEnterViewModel instance;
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

        private RelayCommand recCmd;
        /// <summary>
        /// The selector starts hidden, and only a KeyCmd selection shows it.
        /// </summary>
        private Visibility visible = Visibility.Hidden;
        private Thickness location = new Thickness(0, 0, 0, 0);

        private bool isEntireSelected = false;
        private bool isEntireTipShow = false;

        /// <summary>
        /// Rebuilt on each load. Slots with no matching button stay null.
        /// </summary>
        public MixEnterButton[,] meb;
        /// <summary>
        /// The one button flagged IsEntireButton. If a grid held several, the last one seen wins.
        /// </summary>
        public MixEnterButton enb;
        public MixEnterButton curKey;
        /// <summary>
        /// Both coordinates are 255 while the whole-board button is selected. ReloadKey,
        /// KeyResetCmd and SendMEData test for this marker.
        /// </summary>
        public byte curKeyRowNum;
        public byte curKeyColNum;

        /// <summary>
        /// Only KeyCmd and RecUpDown are created here. PageCmd and the load commands are not.
        /// </summary>
        public MixEnterViewModel()
        {
            KeyCmd = new RelayCommand(KeyCmd_Execute);
            RecUpDown = new RelayCommand(RecUpDown_Execute);
        }

        public RelayCommand RecUpDown
        {
            get { return recCmd; }
            set { recCmd = value; }
        }

        /// <summary>
        /// MixEnterButton按钮一处区域
        /// </summary>
        private Thickness FnMarginInLargeMode = new Thickness(481, 182, 0, 0);
        /// <summary>
        /// FnMargin and AltMargin hand out these two margins in opposite order, so swapping Fn and
        /// Alt swaps where the two buttons sit.
        /// </summary>
        private Thickness FnMarginInSmallMode = new Thickness(528, 182, 0, 0);

        public void RecUpDown_Execute(object parameter)
        {
            // Acts only while the whole-board flag is nonzero. "up" shows the tip and any other
            // value hides it. A null parameter throws at ToString.
            if (NavigationViewModel.Instance.MixEnterEntire != 0)
            {
                if (parameter.ToString() == "up")
                {
                    IsEntireTipShow = true;
                }
                else
                {
                    IsEntireTipShow = false;
                }
            }
        }

        public byte MixEnterArgbSpeed
        {
            get
            {
                return NavigationViewModel.Instance.light_cfg.me_argb_speed;
            }
            set
            {
                // Same-value writes are ignored, so the task counter moves only on a real change.
                if (NavigationViewModel.Instance.light_cfg.me_argb_speed != value)
                {
                    NavigationViewModel.Instance.light_cfg.me_argb_speed = value;
                    NavigationViewModel.Instance.newTaskID++;        //调用下位机处理程序，激活方案
                }
            }
        }
        public byte MixEnterSpreadSpeed
        {
            get
            {
                return NavigationViewModel.Instance.light_cfg.me_spread_speed;
            }
            set
            {
                if (NavigationViewModel.Instance.light_cfg.me_spread_speed != value)
                {
                    NavigationViewModel.Instance.light_cfg.me_spread_speed = value;
                    NavigationViewModel.Instance.newTaskID++;        //调用下位机处理程序，激活方案
                }
            }
        }

        /// <summary>
        /// SelectorLocation and SelectorVisible notify on every set. SelectorShow and SelectorHide
        /// compare first to avoid redundant notifications.
        /// </summary>
        public Thickness SelectorLocation
        {
            get { return location; }
            set
            {
                location = value;
                RaisePropertyChanged("SelectorLocation");
            }
        }
        public Visibility SelectorVisible
        {
            get { return visible; }
            set
            {
                visible = value;
                RaisePropertyChanged("SelectorVisible");
            }
        }

        public byte IsCustomRGB
        {
            // Converts the selected button's flag to 1 or 0. Setting any nonzero byte, for example
            // 2, makes it true. Both the read and the write require curKey to be non-null.
            get { return Convert.ToByte(Instance.curKey.IsCustomRGB); }
            set
            {
                Instance.curKey.IsCustomRGB = Convert.ToBoolean(value);
            }
        }

        public System.Windows.Media.SolidColorBrush CustomColor
        {
            // Passes the brush straight through to curKey, so callers read and write the selected
            // button's colour.
            get { return Instance.curKey.CustomColor; }
            set
            {
                Instance.curKey.CustomColor = value;
            }
        }

        /// <summary>
        /// 判断是否选中了整个键盘
        /// </summary>
        public bool IsEntireSelected
        {
            get
            {
                return isEntireSelected;
            }
            set
            {
                isEntireSelected = value;
                RaisePropertyChanged("IsEntireSelected");
            }
        }

        /// <summary>
        /// 判断是否显示整个键盘灯效提示
        /// </summary>
        public bool IsEntireTipShow
        {
            get
            {
                return isEntireTipShow;
            }
            set
            {
                isEntireTipShow = value;
                RaisePropertyChanged("IsEntireTipShow");
            }
        }

        public Thickness FnMargin
        {
            get
            {
                // A nonzero FnAltSwap puts Fn at the large-mode margin (481, 182) and Alt at the
                // small-mode one (528, 182). Zero reverses them.
                if (NavigationViewModel.Instance.FnAltSwap != 0)
                {
                    return FnMarginInLargeMode;
                }
                else
                {
                    return FnMarginInSmallMode;
                }
            }
        }

        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap != 0)
                {
                    return FnMarginInSmallMode;
                }
                else
                {
                    return FnMarginInLargeMode;
                }
            }
        }

        /// <summary>
        /// 与MainWindow一起载入
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            //获取MixEnterButton的Grid里面的按钮

            meb = new MixEnterButton[15, 5];

            // The parameter must be the Grid that holds the buttons. The typed foreach casts each
            // child, so a child of any other type throws. A button that shares a position with
            // another replaces it, since the later assignment wins.
            foreach (MixEnterButton i in (parameter as System.Windows.Controls.Grid).Children)
            {
                if (!i.IsEntireButton)
                {
                    meb[i.ColNum, i.RowNum] = i;
                }
                else
                {
                    enb = i;
                }
            }
            // Without a loaded model, the buttons keep their current state.
            if (NavigationViewModel.Instance.mixEnter != null)
            {
                LoadMixEnter();
            }
            // Here opening is passed by name, "OPEN", and PageCmd_Execute parses it
            // case-insensitively.
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// 离开键盘功能页面
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Leaves the model untouched. It only clears the selected flag, the sub-page and the
            // selector, and curKey still points at the last button.
            if (curKey != null)
                curKey.IsSelected = false;
            if (CurPage != null)
                CurPage = null;
            if (SelectorVisible == Visibility.Visible)
                SelectorVisible = Visibility.Hidden;
        }

        /// <summary>
        /// 页面打开/关闭指令是否启用
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// 页面打开/关闭指令
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            // Parses the command name case-insensitively. An unknown name throws
            // ArgumentException.
            switch ((me_page_cmd)Enum.Parse(typeof(me_page_cmd), (string)parameter, true))
            {
                case me_page_cmd.OPEN:
                    IsEnabled = true;
                    break;
                case me_page_cmd.LOCK:
                    // Toggles the lock at the stored coordinates, then reuses SELECTOR_RETURN to
                    // hide the selector and deselect the button.
                    KeyLockCmd(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case me_page_cmd.SELECTOR_RETURN:
                    SelectorHide();
                    if (curKey != null)
                        curKey.IsSelected = false;
                    break;
                case me_page_cmd.RESET:
                    KeyResetCmd(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case me_page_cmd.SINGLE:
                    // Switches the sub-page to the single-key editor and hides the selector, but
                    // the selection stays.
                    CurPage = new Uri("/Source_Code/Wedgets/MixEnter/MixEnterSingle.xaml", UriKind.Relative);
                    SelectorHide();
                    break;
                case me_page_cmd.AREA:
                    CurPage = new Uri("/Source_Code/Wedgets/MixEnter/MixEnterArea.xaml", UriKind.Relative);
                    SelectorHide();
                    break;
                case me_page_cmd.LAZER:
                case me_page_cmd.RIPPLE:
                    // The shared case parses the parameter again to tell which of the two modes
                    // was chosen.
                    if ((me_page_cmd)Enum.Parse(typeof(me_page_cmd), (string)parameter, true) == me_page_cmd.LAZER)
                    {
                        ME_Save(me_mode_t.LAZER);
                    }
                    else
                    {
                        ME_Save(me_mode_t.RIPPLE);
                    }
                    if (Instance.curKey != null)
                    {
                        Instance.curKey.IsSelected = false;
                        // Reloading from the model shows what ME_Save just stored. With curKey
                        // null, nothing is redrawn.
                        Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                    }
                    SelectorHide();
                    break;
                case me_page_cmd.SUB_CLOSE_OVER:
                    UnloadedCmd_Execute(null);
                    break;
                case me_page_cmd.EXPORT:
                    // Writes memory ME_M1 to the chosen file. A cancelled dialog writes nothing.
                    Microsoft.Win32.SaveFileDialog exportFileDialog = new Microsoft.Win32.SaveFileDialog();
                    exportFileDialog.Filter = "AlienWare SDB Files(.sdb)|*.sdb";

                    if (exportFileDialog.ShowDialog() == true)
                    {
                        NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.ME_M1, true, exportFileDialog.FileName);
                    }
                    break;
                case me_page_cmd.IMPORT:
                    // The level is lowered before the dialog opens. It is raised again only on
                    // cancel, on a failed load or with no device to send to, and only while it is
                    // below 0. On a successful import it stays lowered.
                    MainWindowViewModel.Instance.EnabledLevel--;      //关闭隐式消息运行
                    Microsoft.Win32.OpenFileDialog importFileDialog = new Microsoft.Win32.OpenFileDialog();
                    importFileDialog.Filter = "AlienWare SDB Files(.sdb)|*.sdb";
                    if (importFileDialog.ShowDialog() == true)
                    {
                        /* 写入下位机 */
                        if (NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.ME_M1, importFileDialog.FileName))
                        {
                            // LoadMixEnter refreshes the buttons only after both memory calls. The
                            // idle record is queued only when a device is connected.
                            NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.ME_M1, false, null);
                            LoadMixEnter();
                            if (NavigationViewModel.Instance.conn_index != -1)
                                SendIDEL();
                            else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                MainWindowViewModel.Instance.EnabledLevel++;      //恢复隐式消息运行
                        }
                        else
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                MainWindowViewModel.Instance.EnabledLevel++;      //恢复隐式消息运行
                        }
                    }
                    else
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            MainWindowViewModel.Instance.EnabledLevel++;      //恢复隐式消息运行
                    }
                    break;

                // Accepted but ignored, unlike SUB_CLOSE_OVER, which runs the unload steps.
                case me_page_cmd.SUB_CLOSE:
                    break;
            }
        }

        /// <summary>
        /// 按键切换指令
        /// </summary>
        private RelayCommand keyCmd;
        public RelayCommand KeyCmd
        {
            get { return keyCmd; }
            set { keyCmd = value; }
        }

        /// <summary>
        /// 按键切换
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            // Only buttons in the Common style react, and others leave the selection as it is. The
            // parameter must be a MixEnterButton, otherwise the null from the as-cast throws here.
            if ((parameter as MixEnterButton).CurStyle == MixEnterButtonStyle.Common)
            {
                if (curKey != null)
                {
                    // Before the selection moves, the old button's values are read, its bindings
                    // are cleared and the values are written back as plain values. Clearing a
                    // binding alone drops the bound value, so without this copy the old button
                    // would lose its colour and custom flag.
                    byte curCustomRGB = IsCustomRGB;
                    System.Windows.Media.SolidColorBrush curCustomColor = CustomColor;
                    BindingOperations.ClearBinding(curKey, MixEnterButton.IsCustomRGBProperty);

                    curKey.IsCustomRGB = Convert.ToBoolean(curCustomRGB);
                    BindingOperations.ClearBinding(curKey, MixEnterButton.CustomColorProperty);

                    curKey.CustomColor = curCustomColor;
                }

                curKey = parameter as MixEnterButton;

                if (curKey.IsEntireButton)
                {
                    // 255 in both coordinates marks the whole-board target. It is never a real
                    // grid position, since the grid has 15 columns and 5 rows.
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
                // The selector is shown for every Common-style click, including a click on the
                // button that is already selected.
                SelectorShow();
            }
        }

        /// <summary>
        /// 选择器显示
        /// </summary>
        private void SelectorShow()
        {
            // Compares first, so an already visible selector raises no second notification.
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        /// <summary>
        /// 选择器隐藏
        /// </summary>
        private void SelectorHide()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }
        /// <summary>
        /// 清除按下的按键标志
        /// </summary>
        public void KeyDownClear()
        {
            // Clears the pressed flag on every grid button. meb must already be built by
            // LoadedCmd_Execute, otherwise this throws.
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    if (meb[i, j] != null)
                        meb[i, j].IsKeyDown = false;
                }
            }
        }

        /// <summary>
        /// 获取混合键盘信息
        /// </summary>
        private void LoadMixEnter()
        {
            // Refreshes all 75 grid slots, then the whole-board button through its 255, 255
            // marker.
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
        /// 重新填充按键信息
        /// </summary>
        /// <param name="curCol">当前列</param>
        /// <param name="curRow">当前行</param>
        public void ReloadKey(int curCol, int curRow)
        {
            // The 255, 255 pair selects the whole-board button, and any other pair indexes the 15
            // by 5 grids. The lock and custom flags change only for stored values 0 or 1; any
            // other byte leaves the button's flag as it was. Colour and mode are always copied.
            if (curCol == 255 && curRow == 255)
            {
                if (enb != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    if (NavigationViewModel.Instance.mixEnter.entire_custom_rgb == 1)
                        enb.IsCustomRGB = true;
                    else if (NavigationViewModel.Instance.mixEnter.entire_custom_rgb == 0)
                        enb.IsCustomRGB = false;

                    // Builds a new brush from the stored bytes. For example, r 255, g 0, b 255
                    // gives full red and blue with no green.
                    enb.CustomColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixEnter.entire_r, NavigationViewModel.Instance.mixEnter.entire_g, NavigationViewModel.Instance.mixEnter.entire_b));

                    // The stored byte is cast straight to ME_MODE, so a value with no matching
                    // member is kept as a bare number.
                    enb.Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.entire_mode;
                }
            }
            else
            {
                if (meb[curCol, curRow] != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 1)
                        meb[curCol, curRow].IsLocked = true;
                    else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 0)
                        meb[curCol, curRow].IsLocked = false;

                    if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].is_custom_rgb == 1)
                        meb[curCol, curRow].IsCustomRGB = true;
                    else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].is_custom_rgb == 0)
                        meb[curCol, curRow].IsCustomRGB = false;

                    meb[curCol, curRow].CustomColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b));

                    meb[curCol, curRow].Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode;
                }
            }
        }

        /// <summary>
        /// 键盘锁定/解锁
        /// </summary>
        /// <param name="col">列</param>
        /// <param name="row">行</param>
        private void KeyLockCmd(byte col, byte row)
        {
            // Does nothing while no device is connected. The position must be a real grid slot
            // that holds a button: the 255, 255 pair is out of range here, and a null meb slot
            // throws.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;      //关闭隐式消息运行

                // Flips 1 to 0 and 0 to 1. Any other stored value is left as it is and still sent.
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

                // Lock record layout: columns 0 and 1 are header bytes, 2 is the command, 5 and 6
                // are the column and row, and 7 is the new lock value. Columns 3 and 4 are not
                // written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;            //发送HID报文功能字节
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;          //发送HID报文功能字节
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)PROG_CMD.PROG_LOCK_UNLOCK;           //激活方案
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[col, row].locked;
                // The same wrap as every record, so slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// 键盘重置
        /// </summary>
        /// <param name="col">列</param>
        /// <param name="row">行</param>
        private void KeyResetCmd(byte col, byte row)
        {
            // As in KeyLockCmd and ME_Save, with conn_index -1 nothing changes and nothing is queued.
            if (NavigationViewModel.Instance.conn_index == -1) return;
            // Lowered once per reset and not raised again in this method.
            MainWindowViewModel.Instance.EnabledLevel--;      //关闭隐式消息运行
            if (col == 255 && row == 255)
            {
                // The whole-board reset restores mode 1, turns the custom colour off and sets
                // colour 255, 0, 255. A key reset does the same and also unlocks the key.
                NavigationViewModel.Instance.mixEnter.entire_mode = 1;
                NavigationViewModel.Instance.mixEnter.entire_custom_rgb = Convert.ToByte(false);
                NavigationViewModel.Instance.mixEnter.entire_r = 0xff;
                NavigationViewModel.Instance.mixEnter.entire_g = 0x00;
                NavigationViewModel.Instance.mixEnter.entire_b = 0xff;
            }
            else
            {
                NavigationViewModel.Instance.mixEnter.key[col, row].mode = 1;
                NavigationViewModel.Instance.mixEnter.key[col, row].locked = Convert.ToByte(false);
                NavigationViewModel.Instance.mixEnter.key[col, row].is_custom_rgb = Convert.ToByte(false);
                NavigationViewModel.Instance.mixEnter.key[col, row].r = 0xff;
                NavigationViewModel.Instance.mixEnter.key[col, row].g = 0x00;
                NavigationViewModel.Instance.mixEnter.key[col, row].b = 0xff;
            }

            // The reset record has no byte 7, only the header, the command and the position.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;            //发送HID报文功能字节
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;          //发送HID报文功能字节
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)PROG_CMD.PROG_RESET_KEY;           //激活方案
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = row;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            // Redraws the affected button from the values just restored, or the whole-board button
            // for 255, 255.
            ReloadKey(col, row);
        }

        /// <summary>
        /// 发送混合键盘数据
        /// </summary>
        /// <param name="mode">模式，单键、区域、激光、涟漪</param>
        /// <param name="phy_row">行</param>
        /// <param name="phy_col">列</param>
        /// <param name="prog_cmd">方案命令</param>
        /// <param name="is_custom_rgb">是否用户自定义颜色</param>
        /// <param name="r">红</param>
        /// <param name="g">绿</param>
        /// <param name="b">蓝</param>
        public void SendMEData(me_mode_t mode, byte phy_row, byte phy_col, PROG_CMD prog_cmd, byte is_custom_rgb, byte r, byte g, byte b)
        {
            // Assumes a device is connected, since a conn_index of -1 would be an invalid index;
            // ME_Save checks this first. The parameters come as row then column, but byte 5 gets
            // the column and byte 6 the row.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;            //发送HID报文功能字节
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;          //发送HID报文功能字节
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;           //激活方案
            // Bytes 5 and 6 carry the position, or 255, 255 for the whole-board target. Byte 7
            // is left unwritten for that target. Indexing key[255, 255] would be out of range
            // for the 15 by 5 grid.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            if (phy_col != 255 || phy_row != 255)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked;
            }

            // Bytes 8 to 12 carry the mode, the custom flag, and the red, green and blue values.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = is_custom_rgb;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = r;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = g;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = b;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// 混合键盘区域保存
        /// </summary>
        /// <param name="mode">模式</param>
        public void ME_Save(me_mode_t mode)
        {
            // Nothing happens without a device. The values come from the selected button through
            // IsCustomRGB and CustomColor, so curKey must be set.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;      //关闭隐式消息运行

                // A nonzero MixEnterEntire stores into the whole-board fields. Otherwise the
                // current coordinates must be a real grid slot, not the 255, 255 marker.
                if (NavigationViewModel.Instance.MixEnterEntire != 0)
                {
                    NavigationViewModel.Instance.mixEnter.entire_mode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.entire_custom_rgb = IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.entire_r = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.entire_g = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.entire_b = CustomColor.Color.B;
                }
                else
                {
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].mode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].is_custom_rgb = IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].r = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].g = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].b = CustomColor.Color.B;
                }
                // The same record goes out in both cases, addressed by the current coordinates,
                // with command PROG_SINGE_SET.
                SendMEData(mode, Instance.curKeyRowNum, Instance.curKeyColNum, PROG_CMD.PROG_SINGE_SET, IsCustomRGB, CustomColor.Color.R, CustomColor.Color.G, CustomColor.Color.B);
            }
        }

        /// <summary>
        /// 发送IDLE休眠命令
        /// </summary>
        private void SendIDEL()
        {
            // A three-byte record with no position or payload. Callers must check conn_index
            // first, as the import path does.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;            //发送HID报文功能字节
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;          //发送HID报文功能字节
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)PROG_CMD.PROG_SET_IDLE;           //激活方案
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
    }
}
