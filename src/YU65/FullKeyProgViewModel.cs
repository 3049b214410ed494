/*
 * Backs a WPF key-programming page for the YU65 keyboard. It ties the on-screen key buttons to a
 * per-key profile held in NavigationViewModel.fullKeyProg, redraws the buttons from that profile,
 * and queues device commands to lock a key, reset a key or refresh the stored profile.
 * LoadedCmd_Execute fills pkb from the page grid, indexed by app row and column, while the profile
 * is indexed by physical row and column; KeyList.PhyToAppIndex converts one to the other.
 * Selecting a key stores curKey, curPhyRow and curPhyCol, and the LOCK and RESET page commands act
 * on those. Each device command fills one entry of the connected device's 512-slot send ring and
 * then advances its write index.
 */
using RenraDex.UserControl;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace RenraDex.Keyboard.YU65
{
    public class FullKeyProgViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Public so that other view models can raise change notifications for properties whose
        /// getters read shared state, such as FnMargin, AltMargin and LayerKeyText, which have no
        /// notifying setters.
        /// </summary>
        public void FirePropertyChanged(string name) => OnPropertyChanged(name);

        #region 单类

        private static FullKeyProgViewModel _instance;

        /// <summary>
        /// The instance is created on the first read and shared by every caller; the setter can
        /// replace it, and later reads then return the replacement.
        /// </summary>
        public static FullKeyProgViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FullKeyProgViewModel();
                }
                return _instance;
            }
            set { _instance = value; }
        }
        #endregion

        /// <summary>
        /// Values start at 1, so default(KBMode), which is 0, matches neither member; an unset
        /// KeyMode holds that value.
        /// </summary>
        public enum KBMode
        {
            Select = 0x01,
            Record = 0x02,
        }

        #region ICommand

        private Helpers.RelayCommand _keyUpDown;

        public Helpers.RelayCommand KeyUpDown
        {
            get { return _keyUpDown; }
            set { _keyUpDown = value; }
        }
        #endregion

        #region Event


        /// <summary>
        /// Chooses a hook in a fixed order: the mod page, then the prog page, then the key-layer
        /// page, and takes the first that is non-null. When a hook exists it records the press as
        /// state,row,col. Otherwise it only toggles the tip on the prog page. Nothing happens while
        /// no sub-page is open.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            if (CurPage != null)
            {
                Hook useHook = null;
                if (ModModeViewModel.Instance.hook != null)
                {
                    useHook = ModModeViewModel.Instance.hook;
                }
                else if (ProgModeViewModel.Instance.hook != null)
                {
                    useHook = ProgModeViewModel.Instance.hook;
                }
                else if (KeyLayerViewModel.Instance.hook != null)
                {
                    useHook = KeyLayerViewModel.Instance.hook;
                }
                // The parameter is a comma-separated string. For example "1,2,5" gives state 1,
                // row 2 and col 5. With a hook, fewer than three parts throw
                // IndexOutOfRangeException, and a part that is not a number from 0 to 255 makes
                // Convert.ToByte throw.
                string[] arr = parameter.ToString().Split(',');
                if (useHook != null)
                {
                    byte state = Convert.ToByte(arr[0]);
                    byte row = Convert.ToByte(arr[1]);
                    byte col = Convert.ToByte(arr[2]);
                    // Fills the slot at writeAddr in the hook's FIFO. Type 0 marks a key entry,
                    // the same value ProgFlagInit looks for, and the delay comes from the hook's
                    // timer.
                    useHook.clickKeyboardFIFO.data[useHook.clickKeyboardFIFO.writeAddr].type = 0;
                    useHook.clickKeyboardFIFO.data[useHook.clickKeyboardFIFO.writeAddr].delay = useHook.progTim.GetDelay();
                    useHook.clickKeyboardFIFO.data[useHook.clickKeyboardFIFO.writeAddr].state = state;
                    useHook.clickKeyboardFIFO.data[useHook.clickKeyboardFIFO.writeAddr].row = row;
                    useHook.clickKeyboardFIFO.data[useHook.clickKeyboardFIFO.writeAddr].col = col;
                    // Advances the ring index and wraps it. A write into the last slot,
                    // MAX_PROG_STEP - 1, sets writeAddr back to 0, and nothing here stops the
                    // writer from overwriting entries that have not been read.
                    useHook.clickKeyboardFIFO.writeAddr++;
                    useHook.clickKeyboardFIFO.writeAddr %= useHook.MAX_PROG_STEP;
                }
                else if (CurPage == new Uri("Keyboard/YU65/ProgKeyPage.xaml", UriKind.Relative))
                {
                    // Only the first part is checked here, so a parameter that is just "Normal" is
                    // enough on this path.
                    if (arr[0] == "Normal")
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

        #region 界面数据

        /// <summary>
        /// Plain field with no change notification, so bindings do not update when it is set.
        /// </summary>
        KBMode _keyMode;
        /// <summary>
        /// 当前的按键模式
        /// </summary>
        public KBMode KeyMode
        {
            get { return _keyMode; }
            set { _keyMode = value; }
        }

        /// <summary>
        /// Two fixed positions that FnMargin and AltMargin hand out in swapped order when
        /// NavigationViewModel's FnAltSwap is set.
        /// </summary>
        Thickness FnMarginStore = new Thickness(528, 237, 0, 0);
        Thickness AltMarginStore = new Thickness(481, 237, 0, 0);

        /// <summary>
        /// Worked case: with FnAltSwap false FnMargin returns left 528; with it true, left 481.
        /// AltMargin returns the other value, so the two keys trade places.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap)
                {
                    return AltMarginStore;
                }
                return FnMarginStore;
            }
        }

        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap)
                {
                    return FnMarginStore;
                }
                return AltMarginStore;
            }
        }



        Thickness _selectorLocation;

        /// <summary>
        /// The setter always raises SelectorLocation, even when the value is unchanged.
        /// KeyCmd_Execute computes the value.
        /// </summary>
        public Thickness SelectorLocation
        {
            get { return _selectorLocation; }
            set
            {
                _selectorLocation = value;
                FirePropertyChanged("SelectorLocation");
            }
        }

        /// <summary>
        /// Starts hidden; SelectorShow and SelectorHide change it only when its state actually
        /// changes.
        /// </summary>
        Visibility _selectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get { return _selectorVisible; }
            set
            {
                _selectorVisible = value;
                FirePropertyChanged("SelectorVisible");
            }
        }

        /// <summary>
        /// Read-through to the device config, so it shows a new value only after a KeyMemNum
        /// notification, such as the one MemCmd_Execute raises for a single-digit parameter.
        /// </summary>
        public byte KeyMemNum
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.keyMemNum;
            }
        }

        /// <summary>
        /// Backing store that LayerKeyText rewrites on every read; callers receive this same array
        /// instance each time.
        /// </summary>
        string[] _layer_key_text = new string[4];

        /// <summary>
        /// Rebuilds all four entries on every read. An active layer key shows the label from
        /// KeyList.keyStr with its row shifted down by one. For example, row 0 and col 3 give
        /// keyStr[1,3]. An inactive key shows "None".
        /// </summary>
        public string[] LayerKeyText
        {
            get
            {
                for (int i = 0; i < 4; i++)
                {
                    if (NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                    {
                        int row_index = NavigationViewModel.Instance.layer_key[i].row + 1;
                        int col_index = NavigationViewModel.Instance.layer_key[i].col;
                        _layer_key_text[i] = KeyList.keyStr[row_index, col_index].ToString();
                    }
                    else
                    {
                        _layer_key_text[i] = "None";
                    }
                }
                return _layer_key_text;
            }
        }

        /// <summary>
        /// Always false; nothing in this class sets a value behind it.
        /// </summary>
        public bool IsLayerKeyChecked
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region 数据加载
        /// <summary>
        /// The parameter must be a Grid whose children are all ProgKeyboardButton; any other child
        /// type makes the foreach cast throw InvalidCastException. Each load builds a new 6 x 21
        /// array, so buttons from an earlier load are dropped.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            //加载控制类
            pkb = new ProgKeyboardButton[6, 21];
            //绑定按钮和按键
            foreach (ProgKeyboardButton btn in (parameter as Grid).Children)
            {
                // Hidden buttons are left out and their slots stay null; every other method here
                // checks for null before it touches a slot.
                if (btn.Visibility == Visibility.Visible)
                {
                    pkb[btn.AppRow, btn.AppCol] = btn;
                }
            }
            //加载控制信息
            if (NavigationViewModel.Instance.fullKeyProg != null)
            {
                // Skipped when no profile has been loaded, so the buttons keep the styles they had
                // in XAML.
                ReloadAllKeys();
            }
            //启动自动跳转
            PageCmd.Execute("MOD");
        }

        /// <summary>
        /// Closes any sub-page, deselects the key, hides the selector, clears the prog flags and
        /// refreshes the layer-key labels. ProgFlagClear indexes pkb directly, so pkb must already
        /// have been set by LoadedCmd_Execute.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (CurPage != null)
            {
                CurPage = null;
            }
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
            ProgFlagClear();
            FirePropertyChanged("LayerKeyText");
        }
        #endregion

        #region 界面方法
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parses the name without regard to case, so "mod" and "MOD" both map to MOD. A name
            // that is not in FullKeyProgPageCmd makes Enum.Parse throw ArgumentException.
            FullKeyProgPageCmd cmdName = (FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), (string)parameter, true);

            switch (cmdName)
            {
                case FullKeyProgPageCmd.OPEN:
                    {
                        IsEnabled = true;
                        break;
                    }
                case FullKeyProgPageCmd.LOCK:
                    {
                        // Acts on the key most recently chosen in KeyCmd_Execute, through the
                        // shared instance, then returns to the mod page.
                        Key_LockOper(Instance.curPhyRow, Instance.curPhyCol);
                        PageCmd.Execute("MOD");
                        break;
                    }
                case FullKeyProgPageCmd.SELECTOR_RETURN:
                    {
                        SelectorHide();
                        if (curKey != null)
                        {
                            curKey.IsSelected = false;
                        }
                        break;
                    }
                case FullKeyProgPageCmd.RESET:
                    {
                        // Resets the last selected key on both host and device, then returns to
                        // the mod page the same way LOCK does.
                        ResetKey(Instance.curPhyRow, Instance.curPhyCol);
                        PageCmd.Execute("MOD");
                        break;
                    }
                // MOD, PROG and MEDIA each open their sub-page and hide the selector; the key
                // stays selected.
                case FullKeyProgPageCmd.MOD:
                    {
                        CurPage = new Uri("Keyboard/YU65/ModKeyPage.xaml", UriKind.Relative);
                        SelectorHide();
                        break;
                    }
                case FullKeyProgPageCmd.PROG:
                    {
                        CurPage = new Uri("Keyboard/YU65/ProgKeyPage.xaml", UriKind.Relative);
                        SelectorHide();
                        break;
                    }
                case FullKeyProgPageCmd.MEDIA:
                    {
                        CurPage = new Uri("Keyboard/YU65/MediaKeyPage.xaml", UriKind.Relative);
                        SelectorHide();
                        break;
                    }
                case FullKeyProgPageCmd.SUB_CLOSE_OVER:
                    {
                        // Reuses the page-unload clean-up so that closing a sub-page leaves the
                        // same state as leaving the page.
                        UnloadedCmd_Execute(null);
                        break;
                    }
                case FullKeyProgPageCmd.EXPORT:
                    {
                        SaveFileDialog saveFileDialog = new SaveFileDialog();
                        saveFileDialog.Filter = Properties.Resources.String280;
                        bool? res = saveFileDialog.ShowDialog();
                        if (res == true)
                        {
                            // Writes the profile slot given by keyMemNum to the chosen file; the
                            // true flag selects the file-writing form of MemToBinFile.
                            NavigationViewModel.Instance.MemToBinFile((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, true, saveFileDialog.FileName);
                        }
                        break;
                    }
                case FullKeyProgPageCmd.IMPORT:
                    {
                        // The import lowers EnabledLevel up front. It raises it again only on
                        // cancel, on a failed load, or on a success with no device connected, and
                        // only while the level is below zero. On a success with a device connected
                        // the level is left lowered.
                        MainWindowViewModel.Instance.EnabledLevel--;
                        OpenFileDialog openFileDialog = new OpenFileDialog();
                        openFileDialog.Filter = Properties.Resources.String280;
                        bool? res = openFileDialog.ShowDialog();
                        if (res == true)
                        {
                            // Loads the file into the slot for the current keyMemNum. On success
                            // the same slot is passed back through MemToBinFile with false and no
                            // file name, and then the buttons are redrawn and the device is told
                            // to refresh.
                            if (NavigationViewModel.Instance.BinFileToMem((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, openFileDialog.FileName))
                            {
                                NavigationViewModel.Instance.MemToBinFile((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, false, null);
                                ReloadAllKeys();
                                SendRefreshCmd();
                            }
                            else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                MainWindowViewModel.Instance.EnabledLevel++;
                            }
                        }
                        else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            MainWindowViewModel.Instance.EnabledLevel++;
                        }
                        break;
                    }
            }
        }
        #endregion

        #region ICommand

        private Helpers.RelayCommand _keyCmd;

        public Helpers.RelayCommand KeyCmd
        {
            get { return _keyCmd; }
            set { _keyCmd = value; }
        }

        private Helpers.RelayCommand _memCmd;

        public Helpers.RelayCommand MemCmd
        {
            get { return _memCmd; }
            set { _memCmd = value; }
        }


        private Helpers.RelayCommand _keyLayerCmd;

        public Helpers.RelayCommand KeyLayerCmd
        {
            get { return _keyLayerCmd; }
            set { _keyLayerCmd = value; }
        }
        #endregion

        #region Event
        /// <summary>
        /// Wires the four relay commands to their handlers; the relay commands have no can-execute
        /// checks here.
        /// </summary>
        public FullKeyProgViewModel()
        {
            KeyLayerCmd = new Helpers.RelayCommand((obj) => KeyLayerCmd_Execute(obj));
            MemCmd = new Helpers.RelayCommand((obj) => MemCmd_Execute(obj));
            KeyCmd = new Helpers.RelayCommand((obj) => KeyCmd_Execute(obj));
            KeyUpDown = new Helpers.RelayCommand((obj) => KeyUpDown_Execute(obj));
        }
        //按键选择处理
        public void KeyCmd_Execute(object parameter)
        {
            // Acts only when no sub-page is open and the clicked button has the Normal style and
            // is selected. The selection flag is therefore set before this command runs, and
            // clicks that deselect a key fall through.
            if (CurPage == null && (parameter as ProgKeyboardButton).CurStyle == KeyStyle.Normal && (parameter as ProgKeyboardButton).IsSelected)
            {
                curKey = parameter as ProgKeyboardButton;
                // These physical coordinates are what LOCK and RESET pass on to the profile and
                // the device.
                curPhyRow = curKey.PhyRow;
                curPhyCol = curKey.PhyCol;
                // Places the selector from the button's margin and size. For example, a button
                // with left 100, top 60, width 40 and height 40 gives left 100 + 20 + 50 - 95 = 75
                // and top 60 + 20 + 28 - 95 = 13.
                SelectorLocation = new Thickness(curKey.Margin.Left + curKey.Width / 2 + 50 - 95, curKey.Margin.Top + curKey.Height / 2 + 28 - 95, 0, 0);
                SelectorShow();
            }
        }

        /// <summary>
        /// Buttons indexed by app row and column (6 x 21). Profile data uses physical coordinates,
        /// which KeyList.PhyToAppIndex converts into indexes for this array.
        /// </summary>
        public ProgKeyboardButton[,] pkb;
        public ProgKeyboardButton curKey;
        public byte curPhyRow;
        public byte curPhyCol;
        /// <summary>
        /// Stays -1 until KeyLayerCmd_Execute stores the chosen layer key's index.
        /// </summary>
        public int cur_layer_key_index = -1;

        /// <summary>
        /// Closes the selector and deselects the key before it opens the layer page, so the page
        /// never shows a selection and a layer edit at once.
        /// </summary>
        public void KeyLayerCmd_Execute(object parameter)
        {
            SelectorHide();
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            // Convert.ToInt32 accepts a boxed number or a numeric string, so "2" gives index 2;
            // text that is not a number throws FormatException.
            cur_layer_key_index = Convert.ToInt32(parameter);
            CurPage = new Uri("Keyboard/YU65/LayerKeyPage.xaml", UriKind.Relative);
        }

        //键值操作
        public void MemCmd_Execute(object parameter)
        {
            CurPage = null;
            SelectorHide();
            // Guarded because this can run before the page has loaded and filled pkb.
            if (pkb != null) KeySelectedClear();
            // "M1" and "M2" switch the active profile and redraw the keys. "M3" and "M4" only
            // change keyMemNum; they do not swap fullKeyProg or redraw. The digits "0" to "3", which
            // DecideMemSelOrRefresh sends, behave the same as "M1" to "M4".
            switch (parameter.ToString())
            {
                case "M1":
                case "0":
                    {
                        NavigationViewModel.Instance.devCfg.keyMemNum = 0;
                        NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                        ReloadAllKeys();
                        break;
                    }
                case "M2":
                case "1":
                    {
                        NavigationViewModel.Instance.devCfg.keyMemNum = 1;
                        NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                        ReloadAllKeys();
                        break;
                    }
                case "M3":
                case "2":
                    {
                        NavigationViewModel.Instance.devCfg.keyMemNum = 2;
                        break;
                    }
                case "M4":
                case "3":
                    {
                        NavigationViewModel.Instance.devCfg.keyMemNum = 3;
                        break;
                    }
            }
            //更新任务ID
            if (parameter.ToString().Length > 1)
                NavigationViewModel.Instance.newTaskID++;
            else
                FirePropertyChanged("KeyMemNum");
        }
        #endregion

        #region 功能函数

        /// <summary>
        /// Sets the value only when it differs, so the notifying setter fires just once per change.
        /// </summary>
        private void SelectorShow()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        private void SelectorHide()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        //按键锁定与解锁操作
        private void Key_LockOper(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                byte row = phyRow;
                byte col = phyCol;
                // row and col are copies, so the physical coordinates stay intact for the profile
                // index and for the command bytes.
                KeyList.PhyToAppIndex(ref row, ref col);
                //主机侧操作
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                    pkb[row, col].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 1;
                    pkb[row, col].IsLocked = true;
                }
                //设备侧操作
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x01;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phyRow;
                // The lock flag goes in the upper four bits, so locked 1 sends 0x10 and locked 0
                // sends 0x00.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked << 4);
                // Advances the device ring index and wraps at 512 slots, so slot 511 is followed
                // by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        //恢复按键的各类成员数据到默认值
        public void Key_ModReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.interval = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode = 0;
            byte row = phyRow;
            byte col = phyCol;
            KeyList.PhyToAppIndex(ref row, ref col);
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyCol = pkb[row, col].AppCol;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyRow = pkb[row, col].AppRow;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseButton = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseWheel = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseX = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseY = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.type = 0;
        }

        /// <summary>
        /// Sets the step count to 0 and nulls the step arrays together, so later loops bounded by
        /// step, such as ProgFlagInit, never index them. Roll delay goes back to 30.
        /// </summary>
        public void Key_ProgReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.isRoll = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.isComboMode = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.rollDelay = 30;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.step = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.interval = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.keyCol = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.keyRow = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.mouseButton = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.status = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.type = null;
        }

        /// <summary>
        /// Media entries reset to index 1 with data 0.
        /// </summary>
        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 1;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0;
        }

        //恢复按键到默认
        public void ResetKey(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                //主机侧操作
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode = 0;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                Key_ModReset(phyRow, phyCol);
                Key_ProgReset(phyRow, phyCol);
                Key_MediaReset(phyRow, phyCol);
                //更新计数
                ushort allStep = UpdateAllStep();
                //设备侧操作
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)allStep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(allStep >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                // 0x02 in byte 2 distinguishes this command from the lock command, which uses
                // 0x01, and the refresh command, which uses 0x05.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x02;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                //刷新
                ReloadKey(phyRow, phyCol);
            }
        }

        /// <summary>
        /// Adds up prog.step for the 5 x 15 physical keys whose mode is 1. For example, two prog
        /// keys with 10 and 25 steps give 35, and steps stored on keys in other modes are ignored.
        /// Under C#'s default unchecked arithmetic a total above 65535 wraps around. The result is
        /// also stored in the profile's allStep.
        /// </summary>
        public ushort UpdateAllStep()
        {
            ushort allStep = 0;
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 15; j++)
                {
                    if (NavigationViewModel.Instance.fullKeyProg.key[i, j].mode == 1)
                    {
                        allStep += NavigationViewModel.Instance.fullKeyProg.key[i, j].prog.step;
                    }
                }
            }
            NavigationViewModel.Instance.fullKeyProg.allStep = allStep;
            return allStep;
        }

        //刷新数据到界面
        private void ReloadAllKeys()
        {
            for (byte i = 0; i < 5; i++)
            {
                for (byte j = 0; j < 15; j++)
                {
                    ReloadKey(i, j);
                }
            }
        }

        /// <summary>
        /// KeySelectedClear, KeyDownClear and ProgFlagClear each walk all 6 x 21 app slots and skip
        /// null ones, but each needs pkb itself to be set.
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

        /// <summary>
        /// Shows the flag on every button used as a key step (type 0) in the given program. keyRow
        /// and keyCol are used as app indexes directly, with no conversion, and the arrays must
        /// hold at least step entries.
        /// </summary>
        public void ProgFlagInit(ProgKey progKey)
        {
            for (int i = 0; i < progKey.step; i++)
            {
                int col = progKey.keyCol[i];
                int row = progKey.keyRow[i];
                if (progKey.type[i] == 0)
                {
                    if (pkb[row, col] != null)
                    {
                        pkb[row, col].ProgFlagVisible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Converts to app coordinates and then copies the lock flag and mode onto the button. It
        /// does nothing when pkb, that button or the profile is missing, so it can be called before
        /// the page loads.
        /// </summary>
        public void ReloadKey(byte phyRow, byte phyCol)
        {
            byte row = phyRow;
            byte col = phyCol;
            KeyList.PhyToAppIndex(ref row, ref col);
            if (pkb != null)
            {
                if (pkb[row, col] != null)
                {
                    if (NavigationViewModel.Instance.fullKeyProg != null)
                    {
                        //锁定信息
                        if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                        {
                            pkb[row, col].IsLocked = true;
                        }
                        else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                        {
                            pkb[row, col].IsLocked = false;
                        }
                        //模式信息
                        byte mode = NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode;
                        // Mode 0 is chosen by mod.mode: 0 gives Normal, 1 Change, 2 Hot. Mode 1
                        // gives Prog and mode 2 gives Media. Any other value leaves the button's
                        // Mode unchanged.
                        switch (mode)
                        {
                            case 0:
                                {
                                    byte mouse_mod = NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode;
                                    switch (mouse_mod)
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
            }
        }

        //按键方案刷新消息
        private void SendRefreshCmd()
        {
            // Tells the device to reload the stored key profile whose number is in byte 3, using
            // byte 2 = 0x05. With no device connected nothing is sent and the enabled level is
            // raised again.
            if (NavigationViewModel.Instance.conn_index == -1)
            {
                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }
                return;
            }
            // With a device connected the command is queued and EnabledLevel is not raised here.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x05;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = NavigationViewModel.Instance.devCfg.keyMemNum;
            // Same 512-slot ring wrap as the lock and reset commands, all writing through the same
            // writeAddr.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        #endregion
    }
}
