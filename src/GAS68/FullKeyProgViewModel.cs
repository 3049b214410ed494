/*
 * A view model for a keyboard-programming page that shows each key's stored settings on a grid of
 * on-screen key buttons and sends key changes to the device. LoadedCmd_Execute indexes the buttons
 * into pkb by AppRow/AppCol. Init and ReloadKey then copy each key record in
 * NavigationViewModel.Instance.fullKeyProg onto its button's lock and mode. A physical key maps to
 * a button one row lower, through PhyToRowCol. Clicking a selected key opens a selector; LOCK and
 * RESET edit the stored record, queue a command frame in the connected device's send buffer, and
 * close the selector. Methods that index pkb need LoadedCmd_Execute to have run first, or they
 * throw NullReferenceException.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using RenraDex.Helpers;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.GAS68
{
    public class FullKeyProgViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared instance, created on first read; the setter can replace it, and the LOCK and
        /// RESET branches read curPhyRow/curPhyCol through it.
        /// </summary>
        public static FullKeyProgViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new FullKeyProgViewModel();
                }

                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        private static FullKeyProgViewModel _Instance;

        private RelayCommand _KeyUpDown;

        private KBMode _KeyMode;
        public enum KBMode
        {
            Select = 1,
            Record,
        }

        private Thickness _SelectorLocation;
        /// <summary>
        /// Buttons indexed [AppRow, AppCol] in a 6 x 21 grid; slots with no button stay null, so
        /// every loop over it checks for null.
        /// </summary>
        public ProgKeyboardButton[,] pkb;
        public ProgKeyboardButton curKey;
        /// <summary>
        /// Physical row and column of the key picked by KeyCmd_Execute, kept for the LOCK and RESET
        /// commands.
        /// </summary>
        public byte curPhyRow;
        public byte curPhyCol;
        public FullKeyProgViewModel()
        {           
            this.KeyLayerCmd = new RelayCommand(this.KeyLayerCmd_Execute);
            this.MemCmd = new RelayCommand(this.MemCmd_Execute);
            this.KeyCmd = new RelayCommand(this.KeyCmd_Execute);
            this.KeyUpDown = new RelayCommand(this.KeyUpDown_Execute);
        }

        public RelayCommand KeyUpDown
        {
            get { return this._KeyUpDown; }
            set { this._KeyUpDown = value; }
        }
        
        #region 模拟按键/引擎编程 按下和/弹起
        /// <summary>
        /// The parameter is a "state,row,col" string. A hook is searched in the order Mod, Prog,
        /// KeyLayer, and the first non-null one wins. With a hook, the event is queued in its FIFO.
        /// Without one, it only toggles the tip on the programming page.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            if (CurPage != null)
            {
                Hook curHook = null;
                if (ModModeViewModel.Instance.hook != null)
                {
                    curHook = ModModeViewModel.Instance.hook;
                }
                else if (ProgModeViewModel.Instance.hook != null)
                {
                    curHook = ProgModeViewModel.Instance.hook;
                }
                else if (KeyLayerViewModel.Instance.hook != null)
                {
                    curHook = KeyLayerViewModel.Instance.hook;
                }

                // Split runs before the hook check, so a parameter with fewer than three fields
                // only fails on the Convert calls below when a hook exists.
                string[] param = parameter.ToString().Split(new char[] { ',' });

                if (curHook != null)
                {
                    byte state = Convert.ToByte(param[0]);
                    byte row = Convert.ToByte(param[1]);
                    byte col = Convert.ToByte(param[2]);
                    // Each entry gets type 0 and the delay read from the hook's timer before the
                    // write index moves on. Filling all fields first means a reader never meets a
                    // half-written slot at the index it has not reached.
                    curHook.clickKeyboardFIFO.data[curHook.clickKeyboardFIFO.writeAddr].type = 0;
                    curHook.clickKeyboardFIFO.data[curHook.clickKeyboardFIFO.writeAddr].delay = curHook.progTim.GetDelay();
                    curHook.clickKeyboardFIFO.data[curHook.clickKeyboardFIFO.writeAddr].state = state;
                    curHook.clickKeyboardFIFO.data[curHook.clickKeyboardFIFO.writeAddr].row = row;
                    curHook.clickKeyboardFIFO.data[curHook.clickKeyboardFIFO.writeAddr].col = col;
                    curHook.clickKeyboardFIFO.writeAddr++;
                    // The write index wraps modulo MAX_PROG_STEP, so the FIFO is a ring. With
                    // MAX_PROG_STEP = 100, an index of 99 becomes 100 and then 0, and the next
                    // entry overwrites slot 0.
                    curHook.clickKeyboardFIFO.writeAddr %= curHook.MAX_PROG_STEP;
                }
                else if (CurPage == new Uri(@"/Keyboard/FullKey/ProgPage.xaml", UriKind.Relative))
                {
                    // State "0" shows the tip and any other state hides it. In this branch, row
                    // and column are ignored.
                    if (param[0] == "0")
                    {
                        ProgModeViewModel.Instance.IsTipShow = true;
                    }
                    else
                    {
                        ProgModeViewModel.Instance.IsTipShow = false;
                    }
                }
            }
        }
        #endregion

        #region 页面柔性载入数据
        /// <summary>
        /// Rebuilds pkb each time the page loads. Each button goes in at its own AppRow/AppCol, so
        /// two buttons with the same coordinates leave only the last one in place.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            pkb = new ProgKeyboardButton[6, 21];
            Grid keys = parameter as Grid;
            // Foreach casts every Grid child to ProgKeyboardButton, so a child of any other type
            // throws InvalidCastException. A parameter that is not a Grid makes keys null and
            // throws NullReferenceException.
            foreach (ProgKeyboardButton pk in keys.Children)
            {
               pkb[pk.AppRow, pk.AppCol] = pk;
            }

            // Buttons are only synced with stored key data once a program set has been loaded;
            // otherwise they keep their XAML defaults.
            if (NavigationViewModel.Instance.fullKeyProg != null)
            {
                Init();
            }

            PageCmd.Execute("OPEN");
        }
        #endregion

        #region 卸载页面清空属性
        /// <summary>
        /// Clears the subpage, the selected key's highlight, the selector and the program flags.
        /// Then it raises a change for every binding at once.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {          
            // 卸载页面
            if (CurPage != null)
            {
                CurPage = null;
            }
            // 按键被点中的特效
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            // 更改键位小框隐藏
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
            ProgFlagClear();
            // An empty property name tells WPF bindings that all properties changed, so every
            // bound value on the page is read again.
            OnPropertyChanged(string.Empty);
        }
        #endregion

        #region 页面跳转
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The string is parsed without regard to case, so "lock" and "LOCK" both match. A name
            // not in FullKeyProgPageCmd throws ArgumentException, and a parameter that is not a
            // string throws InvalidCastException.
            switch ((FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), (string)parameter, true))
            {
                case FullKeyProgPageCmd.OPEN:
                    {
                        IsEnabled = true;
                        break;
                    }
                #region 选择按键
                case FullKeyProgPageCmd.LOCK:
                    {
                        // LOCK and RESET act on the key saved by the last KeyCmd, then close the
                        // selector page through SELECTOR_RETURN.
                        LockKey(Instance.curPhyRow, Instance.curPhyCol);
                        
                        PageCmd.Execute("SELECTOR_RETURN");
                        break;
                    }
                case FullKeyProgPageCmd.SELECTOR_RETURN:
                    {
                        // Unlike LOCK and RESET, this branch only hides the selector and
                        // unhighlights the key; no device command is sent.
                        SelectorClose();
                        if (curKey != null)
                        {
                            curKey.IsSelected = false;
                        }
                        break;
                    }
                case FullKeyProgPageCmd.RESET:
                    {
                        ResetKey(Instance.curPhyRow, Instance.curPhyCol);
                        PageCmd.Execute("SELECTOR_RETURN");
                        break;
                    }
                #endregion

                #region 页面跳转
                case FullKeyProgPageCmd.MOD:
                    {
                        // Opening a subpage also hides the selector. KeyCmd_Execute ignores clicks
                        // while CurPage is set, so no new selector can open over the subpage.
                        CurPage = new Uri(@"/Keyboard/FullKey/ModPage.xaml", UriKind.Relative);
                        SelectorClose();
                        break;
                    }
                case FullKeyProgPageCmd.PROG:
                    {
                        CurPage = new Uri(@"/Keyboard/FullKey/ProgPage.xaml", UriKind.Relative);
                        SelectorClose();
                        break;
                    }
                case FullKeyProgPageCmd.MEDIA:
                    {
                        CurPage = new Uri(@"/Keyboard/FullKey/MediaPage.xaml", UriKind.Relative);
                        SelectorClose();
                        break;
                    }
                #endregion

                #region 卸载页面
                case FullKeyProgPageCmd.SUB_CLOSE_OVER:
                    {
                        // Runs the same cleanup as the view's own unload event.
                        UnloadedCmd_Execute(null);
                        break;
                    }
                    #endregion
            }
        }
        #endregion

        #region 页面命令
        public RelayCommand KeyCmd { get; set; }
        public RelayCommand MemCmd { get; set; }
        public RelayCommand KeyLayerCmd { get; set; }
        #endregion

        #region 按键被按下
        /// <summary>
        /// Acts only with no subpage open, and only on a Normal-style button that is already
        /// selected. In that case it records the key, places the selector near it and shows it.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (CurPage == null)
            {
                if (((parameter as ProgKeyboardButton).CurStyle == KeyStyle.Normal) &&
                    (parameter as ProgKeyboardButton).IsSelected == true)
                {
                    curKey = parameter as ProgKeyboardButton;
                    curPhyRow = curKey.PhyRow;
                    curPhyCol = curKey.PhyCol;
                    // The selector is placed relative to the key's centre, offset by 50 - 95 = -45
                    // horizontally and 28 - 95 = -67 vertically. For a key with margin (100, 50)
                    // and size 40 x 40, the centre is (120, 70), so the selector's top-left is
                    // (75, 3).
                    SelectorLocation = new Thickness((curKey.Margin.Left + curKey.Width / 2) + 50 - 95,
                                                         (curKey.Margin.Top + curKey.Height / 2) + 28 - 95, 0, 0);
                    SelectorOpen();
                }
            }
        }

        /// <summary>
        /// Index of the layer key chosen by the last KeyLayerCmd_Execute; -1 until one is chosen.
        /// </summary>
        public int cur_layer_key_index = -1;
        /// <summary>
        /// Clears the current selection, stores the layer-key index from the parameter, and
        /// switches to the layer page.
        /// </summary>
        public void KeyLayerCmd_Execute(object parameter)
        {
            SelectorClose();
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }

            cur_layer_key_index = Convert.ToInt32(parameter);
            CurPage = new Uri(@"/Keyboard/FullKey/KeyLayerPage.xaml", UriKind.Relative);
        }
        #endregion

        #region 恢复出厂 内存0 内存1 内存2 内存3
        /// <summary>
        /// Closes the subpage, the selector and all key highlights, then sets the memory number on
        /// the device config. For 0 and 1 it also swaps the active program set and reloads every
        /// key.
        /// </summary>
        public void MemCmd_Execute(object parameter)
        {
            CurPage = null;
            SelectorClose();
            KeySelectedClear();
            // Each memory accepts either its label text or a single digit. Any other value changes
            // nothing here, but still reaches the check below.
            switch (parameter.ToString())
            {
                case "恢复出厂":
                case "0":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 0;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                    Init();
                    break;
                case "内存1":
                case "1":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 1;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                    Init();
                    break;
                case "内存2":
                case "2":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 2;
                    break;
                case "内存3":
                case "3":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 3;
                    break;
                default: break;
            }

            // Label text (more than one character) increments NavigationViewModel's newTaskID. A
            // single digit instead raises a change for all bindings.
            if (parameter.ToString().Length > 1)
            {
                NavigationViewModel.Instance.newTaskID++;
            }
            else
            {
                OnPropertyChanged(string.Empty);
            }
        }
        #endregion

        #region 视图属性
        /// <summary>
        /// Rebuilds the four labels on every read and returns the same array instance. An active
        /// layer key shows the key-name text at its row plus one, matching the row shift in
        /// PhyToRowCol. An inactive one shows the fixed text.
        /// </summary>
        public string[] LayerKeyText
        {
            get
            {
                for (int i = 0; i < 4; i++)
                {
                    if (NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                    {
                        int row = NavigationViewModel.Instance.layer_key[i].row + 1;
                        int col = NavigationViewModel.Instance.layer_key[i].col;

                        layer_key_text[i] = KeyList.keyStr[row, col].ToString();
                    }
                    else
                    {
                        layer_key_text[i] = "定义";
                    }
                }

                return layer_key_text;
            }
        }

        private string[] layer_key_text = new string[4];
        public bool IsLayerKeyChecked
        {
            get { return false; }
        }

        public KBMode KeyMode
        {
            get { return this._KeyMode; }
            set { this._KeyMode = value; }
        }

        /// <summary>
        /// If RomVer's last character is "0", the Fn and Alt positions swap, so FnMargin returns
        /// the Alt location and AltMargin returns the Fn location. An empty RomVer makes Substring
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "0")
                {
                    return AltLocation;
                }

                return FnLocation;
            }
        }

        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "0")
                {
                    return FnLocation;
                }

                return AltLocation;
            }
        }

        /// <summary>
        /// Fn and Alt share a top of 237 and differ only in left margin, 528 against 481, so
        /// swapping them moves the two buttons across each other.
        /// </summary>
        private Thickness FnLocation = new Thickness(528, 237, 0, 0);
        private Thickness AltLocation = new Thickness(481, 237, 0, 0);

        public Thickness SelectorLocation
        {
            get
            {
                return this._SelectorLocation;
            }
            set
            {
                this._SelectorLocation = value;
                OnPropertyChanged("SelectorLocation");
            }
        }

        private Visibility _SelectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get
            {
                return this._SelectorVisible;
            }
            set
            {
                this._SelectorVisible = value;
                OnPropertyChanged("SelectorVisible");
            }
        }

        public byte KeyMemNum
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.keyMemNum;
            }
        }
        #endregion

        #region 打开调音小窗口
        /// <summary>
        /// The visibility check means PropertyChanged is only raised when the selector actually
        /// changes state.
        /// </summary>
        private void SelectorOpen()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        #endregion

        #region 关闭调音小窗口
        private void SelectorClose()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }
        #endregion

        #region 锁定键位
        /// <summary>
        /// Does nothing unless a device connection is selected (conn_index not -1). It flips the
        /// stored lock flag between 0 and 1, shows the result on the button, and queues a lock
        /// frame.
        /// </summary>
        private void LockKey(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                byte row = phyRow;
                byte col = phyCol;
                PhyToRowCol(ref row, ref col);

                // Only 0 and 1 are toggled. Any other stored value leaves both the record and the
                // button unchanged, and that value is still sent below.
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                {// 把高亮状态关闭
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                    // The button is found by the shifted row from PhyToRowCol, while the stored
                    // record uses the physical row. Physical (2, 4) updates key[2, 4] and pkb[3,
                    // 4].
                    pkb[row, col].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                {// 把高亮状态打开
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 1;
                    pkb[row, col].IsLocked = true;
                }

                // The frame goes in the send buffer of the current connection's HID device, at the
                // slot given by its write index.
                var id = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                var data = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data;
                data[id, 0] = 8;// 全键编程指令
                data[id, 1] = 3;// 设置键位参数
                data[id, 2] = 0;// 设置模式
                data[id, 3] = phyRow;// 铁牛中的行
                data[id, 4] = phyCol;// 铁牛中的列
                // The lock flag goes in the high nibble of byte 5, so locked 1 is sent as 0x10
                // (16) and locked 0 as 0.
                data[id, 5] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked << 4);// 锁定
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The send buffer is a 512-slot ring: an index of 511 becomes 512 and wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion

        #region 恢复键位属性为模块属性
        /// <summary>
        /// Turns the key's remap settings back to a plain key. Interval, mode, mouse fields and
        /// type become 0, and the target row and column become the button's own AppRow/AppCol, so
        /// the key maps to itself.
        /// </summary>
        public void Key_ModReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.interval = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode = 0;

            byte row = phyRow;
            byte col = phyCol;
            PhyToRowCol(ref row, ref col);

            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyCol = pkb[row, col].AppCol;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyRow = pkb[row, col].AppRow;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseButton = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseWheel = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseX = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseY = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.type = 0;
        }
        #endregion

        #region 恢复键位属性为编程属性
        /// <summary>
        /// Clears the programmed sequence: step 0, no roll, a roll delay of 30, and null step
        /// arrays. Because step is 0, ProgFlagInit's loop never reads the null arrays.
        /// </summary>
        public void Key_ProgReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.isRoll = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.rollDelay = 30;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.step = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.interval = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.keyCol = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.keyRow = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.mouseButton = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.status = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.type = null;
        }
        #endregion

        #region 恢复键位属性为多媒体属性
        /// <summary>
        /// Resets the media settings to index 1 with zero data and is_up_clear off.
        /// </summary>
        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 1;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.is_up_clear = 0;
        }
        #endregion

        #region 恢复键位属性
        /// <summary>
        /// Needs a connection, as LockKey does. Sets the key to mode 0, unlocked, and resets its
        /// remap, program and media settings. It then recounts the total step count, queues a reset
        /// frame carrying that total, and redraws the button.
        /// </summary>
        public void ResetKey(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode = 0;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                Key_ModReset(phyRow, phyCol);
                Key_ProgReset(phyRow, phyCol);
                Key_MediaReset(phyRow, phyCol);

                // The total is counted after the reset, when the key's mode is already 0, so its
                // old steps are no longer counted.
                ushort temp = UpdateAllStep();

                var id = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                var data = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data;
                // The total goes low byte first in bytes 18 and 19. A total of 300 (0x012C) is
                // sent as 0x2C then 0x01.
                data[id, 18] = (byte)(temp & 0xff);
                data[id, 19] = (byte)(temp >> 8);
                data[id, 0] = 8;// 全键编程指令
                data[id, 1] = 3;// 设置键位参数
                data[id, 2] = 1;// 重置键位属性
                data[id, 3] = phyRow;// 铁牛中的行
                data[id, 4] = phyCol;// 铁牛中的列
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                ReloadKey(phyRow, phyCol);
            }
        }
        #endregion

        #region 更新全键盘支持的总步数
        /// <summary>
        /// Adds up prog.step over the 5 x 15 physical keys whose mode is 1 (programmed), stores the
        /// sum in allStep and returns it. Keys with 10 and 25 steps give 35. The sum is a ushort,
        /// so it wraps past 65535 in the default unchecked context.
        /// </summary>
        public ushort UpdateAllStep()
        {
            ushort step = 0;
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 15; j++)
                {
                    if (NavigationViewModel.Instance.fullKeyProg.key[i, j].mode == 1)
                    {
                        step += NavigationViewModel.Instance.fullKeyProg.key[i, j].prog.step;
                    }
                }
            }
            NavigationViewModel.Instance.fullKeyProg.allStep = step;

            return step;
        }
        #endregion

        #region 对所有按键进行全面的初始化
        /// <summary>
        /// Redraws every physical key, rows 0 to 4 and columns 0 to 14. After the row shift these
        /// are pkb rows 1 to 5, so pkb row 0 and columns 15 to 20 are never set from stored data.
        /// </summary>
        private void Init()
        {
            for (byte i = 0; i < 5; i++)
            {
                for (byte j = 0; j < 15; j++)
                {
                    ReloadKey(i, j);
                }
            }
        }
        #endregion

        #region 清除按键被选择状态
        /// <summary>
        /// Clears the highlight on every placed button. Along with KeyDownClear and ProgFlagClear
        /// below, it scans the whole 6 x 21 grid rather than only the physical keys.
        /// </summary>
        public void KeySelectedClear()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 21; j++)
                {
                    if (pkb[i, j] != null)
                    {
                        pkb[i, j].IsSelected = false;
                    }
                }
            }
        }
        #endregion

        #region 清除按键被按下状态
        public void KeyDownClear()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 21; j++)
                {
                    if (pkb[i, j] != null)
                    {
                        pkb[i, j].IsKeyDown = false;
                    }
                }
            }
        }
        #endregion

        #region 清除留键辅助点
        public void ProgFlagClear()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 21; j++)
                {
                    if (pkb[i, j] != null)
                    {
                        pkb[i, j].ProgFlagVisible = false;
                    }
                }
            }
        }
        #endregion

        #region 
        /// <summary>
        /// Shows the flag on the button of each step with type 0. For step = 3 with types {0, 1,
        /// 0}, steps 0 and 2 are flagged. keyRow/keyCol index pkb directly, with no row shift, and
        /// out-of-range values throw IndexOutOfRangeException.
        /// </summary>
        public void ProgFlagInit(ProgKey progKey)
        {
            for (int k = 0; k < progKey.step; k++)
            {
                int col = progKey.keyCol[k];
                int row = progKey.keyRow[k];

                if (progKey.type[k] == 0)
                {
                    if (pkb[row, col] != null)
                    {
                        pkb[row, col].ProgFlagVisible = true;
                    }
                }
            }
        }
        #endregion

        #region 重新载入此键盘 将所有属性更改 重新渲染
        /// <summary>
        /// Copies one stored key onto its button: first the lock flag, then the display mode. Mode
        /// 0 uses the remap sub-mode (0 Normal, 1 Change, 2 Hot), mode 1 means Prog and mode 2
        /// means Media. Any other value leaves the button's mode as it was.
        /// </summary>
        public void ReloadKey(byte phyRow, byte phyCol)
        {
            byte row = phyRow;
            byte col = phyCol;
            PhyToRowCol(ref row, ref col);

            // Skips quietly when the page has not loaded, no button sits at the shifted position,
            // or no program set is active. This lets Init and ResetKey run at any time.
            if (pkb != null && pkb[row, col] != null && NavigationViewModel.Instance.fullKeyProg != null)
            {
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                {
                    pkb[row, col].IsLocked = true;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                {
                    pkb[row, col].IsLocked = false;
                }

                switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode)
                {
                    case 0:
                        {
                            switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode)
                            {
                                case 0:
                                    {
                                        pkb[row, col].Mode = ProgMode.Normal;
                                        break;
                                    }
                                case 1:
                                    {
                                        pkb[row, col].Mode = ProgMode.Change;
                                        break;
                                    }
                                case 2:
                                    {
                                        pkb[row, col].Mode = ProgMode.Hot;
                                        break;
                                    }
                            }
                            break;
                        }
                    case 1:
                        {
                            pkb[row, col].Mode = ProgMode.Prog;
                            break;
                        }
                    case 2:
                        {
                            pkb[row, col].Mode = ProgMode.Media;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Maps physical coordinates to pkb coordinates by adding one to the row; the column stays
        /// the same. Physical (0, 3) becomes button (1, 3).
        /// </summary>
        private void PhyToRowCol(ref byte row, ref byte col)
        {
            row += 1;
        }
        #endregion
    }
}
