/*
 * Drives the SK108 full-key programming page, working on the shared key profile held in
 * NavigationViewModel.Instance.fullKeyProg. On load it collects the page's key buttons into a 6 by
 * 21 grid and paints each button's lock state and function mode from the profile. Selecting a key
 * shows a selector, from which the user can lock or reset the key or open a mod, prog, media or
 * key-layer sub-page through CurPage. Lock and reset change the profile first and then queue a
 * command row into the connected device's HID send ring of 512 rows. While a sub-page is open, key
 * down and up clicks are written into the recording FIFO of whichever sub-page view model holds a
 * hook.
 */
using RenraDex.UserControl;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.SK108
{
    public class FullKeyProgViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance; stays null until Instance is first read or assigned.
        /// </summary>
        private static FullKeyProgViewModel instance;

        /// <summary>
        /// Shared instance, created on first read when none exists; the setter can replace it, and
        /// LOCK and RESET in PageCmd_Execute read the current key's coordinates from this instance.
        /// </summary>
        public static FullKeyProgViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new FullKeyProgViewModel();
                return FullKeyProgViewModel.instance;
            }
            set { FullKeyProgViewModel.instance = value; }
        }

        /// <summary>
        /// Starts at 1; the setter raises KeyDelay so bound controls refresh.
        /// </summary>
        private byte keyDelay = 1;

        /// <summary>
        /// Default screen positions for the Fn and Alt buttons; FnMargin and AltMargin hand them
        /// out swapped on some firmware.
        /// </summary>
        private Thickness fnMargin = new Thickness(528, 237, 0, 0);
        private Thickness altMargin = new Thickness(481, 237, 0, 0);

        /// <summary>
        /// Set in the constructor to run KeyUpDown_Execute, which records key down and up clicks
        /// made while a sub-page is open.
        /// </summary>
        private Helpers.RelayCommand keyUpDown;
        public Helpers.RelayCommand KeyUpDown
        {
            get { return keyUpDown; }
            set { keyUpDown = value; }
        }
        //down mode recorder and up mode recorder
        public void KeyUpDown_Execute(object parameter)
        {
            // Expects parameter as "state,row,col" text. Nothing happens unless a sub-page is open
            // (CurPage set), so clicks on the main page are never recorded.
            if (CurPage != null)
            {
                // The hook is picked in a fixed order: the mod page's hook first, then the prog
                // page's, then the key-layer page's. The first one that is not null receives the
                // step.
                Hook hook = null;
                if (ModModeViewModel.Instance.hook != null)
                {
                    hook = ModModeViewModel.Instance.hook;
                }
                else if (ProgModeViewModel.Instance.hook != null)
                {
                    hook = ProgModeViewModel.Instance.hook;
                }
                else if (KeyLayerViewModel.Instance.hook != null)
                {
                    hook = KeyLayerViewModel.Instance.hook;
                }

                // The split happens before the hook check, so vals[0] also drives the prog-page
                // tip branch below.
                string[] vals = parameter.ToString().Split(',');
                // Convert.ToByte throws when a field is missing, is not a number, or lies outside
                // 0 to 255.
                if (hook!=null)
                {
                    byte state = Convert.ToByte(vals[0]);
                    byte row = Convert.ToByte(vals[1]);
                    byte col = Convert.ToByte(vals[2]);
                    // Fills the FIFO slot at writeAddr as a keyboard step; the delay comes from
                    // the hook's step timer at the moment of the click.
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = (byte)ProgType.KEYBOARD;

                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;
                    // writeAddr wraps around MAX_PROG_STEP, so the FIFO is a ring. For example,
                    // with MAX_PROG_STEP of 100, writeAddr 99 becomes 100 and then 0.
                    hook.clickKeyboardFIFO.writeAddr++;
                    hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
                }
                else if (CurPage == new Uri("/Keyboard/SK108/ProgMode/ProgModeView.xaml", UriKind.Relative))
                {
                    // No hook is recording, but the prog page is open: the tip shows when the
                    // state field is "2" and hides for any other value.
                    if (vals[0] == "2")
                        ProgModeViewModel.Instance.IsTipShow = true;
                    else
                        ProgModeViewModel.Instance.IsTipShow = false;
                }
            }
        }

        public byte KeyDelay
        {
            get { return keyDelay; }
            set
            {
                keyDelay = value;
                OnPropertyChanged("KeyDelay");
            }
        }

        /// <summary>
        /// When the last character of RomVer is "2", the Fn and Alt margins are handed out swapped,
        /// so Fn sits at x 481 and Alt at x 528; otherwise Fn sits at 528 and Alt at 481. RomVer
        /// must hold at least one character, or Substring throws.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "2")
                    return altMargin;
                return fnMargin;
            }
        }

        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "2")
                    return fnMargin;
                return altMargin;
            }
        }

        /// <summary>
        /// Button grid indexed by the application row and column read from each button in
        /// LoadedCmd_Execute. Positions with no button stay null, and the whole array stays null
        /// until the page loads.
        /// </summary>
        public ProgKeyboardButton[,] pkb;
        private Thickness selectorLocation = new Thickness();
        private Visibility selectorVisible = Visibility.Hidden;
        /// <summary>
        /// Key chosen by the last accepted KeyCmd_Execute. curPhyRow and curPhyCol copy its
        /// physical position and are the coordinates that LOCK and RESET act on.
        /// </summary>
        public ProgKeyboardButton curKey;
        public byte curPhyRow;
        public byte curPhyCol;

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

        public byte KeyMemNum
        {
            get { return NavigationViewModel.Instance.devCfg.keyMemNum; }
        }

        /// <summary>
        /// One reused array of four entries, refilled on every read of LayerKeyText.
        /// </summary>
        private string[] layer_key_text = new string[4];

        /// <summary>
        /// For each of the four layer keys, an active entry (is_actived equal to 1) shows the key
        /// name from KeyList.keyStr at its row and column, and any other state shows "None". The
        /// getter returns the same array object each time, so a reference a caller keeps sees the
        /// next refill.
        /// </summary>
        public string[] LayerKeyText
        {
            get
            {
                for (int i = 0; i < 4; i++)
                {
                    if (NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                    {
                        int row   = NavigationViewModel.Instance.layer_key[i].row;
                        int col = NavigationViewModel.Instance.layer_key[i].col;
                        layer_key_text[i] = KeyList.keyStr[row, col].ToString();
                    }
                    else
                    {
                        layer_key_text[i] = "None";
                    }
                }
                return layer_key_text;
            }
        }

        public bool IsLayerKeyChecked
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Stays -1 until KeyLayerCmd_Execute stores the command parameter here.
        /// </summary>
        public int cur_layer_key_index = -1;                    //选中键位为层键键位时，它对应的索引值

        #region Commands
        public Helpers.RelayCommand KeyCmd { get; set; }
        public Helpers.RelayCommand MemCmd { get; set; }
        public Helpers.RelayCommand KeyLayerCmd { get; set; }
        #endregion

        /// <summary>
        /// Wires each command to its handler; KeyUpDown is the only command that also has a field
        /// and a settable property.
        /// </summary>
        public FullKeyProgViewModel()
        {
            KeyLayerCmd = new Helpers.RelayCommand(KeyLayerCmd_Execute);
            MemCmd = new Helpers.RelayCommand(MemCmd_Execute);
            KeyCmd = new Helpers.RelayCommand(KeyCmd_Execute);
            KeyUpDown = new Helpers.RelayCommand(KeyUpDown_Execute);
        }

        #region Commands implementation
        /// <summary>
        /// Expects a Grid whose children are all ProgKeyboardButton; the foreach cast throws on any
        /// other child. A fresh grid is built on every load, and if two buttons share an AppRow and
        /// AppCol, the later child wins.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            pkb = new ProgKeyboardButton[6, 21];
            foreach (ProgKeyboardButton item in (parameter as Grid).Children)
            {
                pkb[item.AppRow, item.AppCol] = item;
            }

            // The profile can be null before any device data has been loaded, so painting is
            // skipped in that case.
            if (NavigationViewModel.Instance.fullKeyProg != null)
                FullInit();

            // Opening through PageCmd runs PageCmd_Execute, which sets IsEnabled.
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Runs on page unload and on SUB_CLOSE_OVER with a null parameter. It closes any sub-page,
        /// deselects the key, hides the selector and clears the prog flags. ProgFlagClear walks
        /// pkb, so the page must have loaded first.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (CurPage != null)
                CurPage = null;
            if (curKey != null)
                curKey.IsSelected = false;
            if (SelectorVisible == Visibility.Visible)
                SelectorVisible = Visibility.Hidden;
            ProgFlagClear();
            // Raises a change for the name NavigationViewModel so bindings through that path are
            // re-read.
            OnPropertyChanged("NavigationViewModel");
        }

        public void KeyCmd_Execute(object parameter)
        {
            // A key is taken only when no sub-page is open, the button uses the Normal style and
            // it already reports IsSelected.
            if (CurPage == null && (parameter as ProgKeyboardButton).CurStyle == KeyStyle.Normal && (parameter as ProgKeyboardButton).IsSelected)
            {
                curKey = parameter as ProgKeyboardButton;
                curPhyRow = curKey.PhyRow;
                curPhyCol = curKey.PhyCol;
                // Centres the selector on the key: half the key size plus a fixed shift of 50 and
                // 28, minus 95. For example, a key with Left 100, Width 40, Top 60 and Height 40
                // gives a selector margin of 75, 13.
                SelectorLocation = new Thickness(curKey.Margin.Left + curKey.Width / 2 + 50 - 95, curKey.Margin.Top + curKey.Height / 2 + 28 - 95, 0, 0);
                Selector();
            }
        }

        /// <summary>
        /// Hides the selector and deselects the current key before recording which layer key was
        /// chosen and opening the key-layer page.
        /// </summary>
        public void KeyLayerCmd_Execute(object parameter)
        {
            UnSelector();
            if (curKey != null)
                curKey.IsSelected = false;
            cur_layer_key_index = Convert.ToInt32(parameter);

            CurPage = new Uri("/Keyboard/SK108/KeyLayer/KeyLayerView.xaml", UriKind.Relative);
        }



        /// <summary>
        /// Switches the active key memory. CurPage is cleared and the selection is reset first, so
        /// the selector cannot stay on a key from the previous memory.
        /// </summary>
        public void MemCmd_Execute(object parameter)
        {
            CurPage = null;             //将CurPage置空，防止消息框下次不能打开
            UnSelector();
            KeySelectedClear();             //清空选中键
            // The word form and the digit form map to the same memory index, for example "KeyM2"
            // and "2" both give index 1. The first two memories also point fullKeyProg at their
            // stored profile and repaint every key through FullInit.
            switch (parameter.ToString())
            {
                case "KeyM1":
                case "1":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 0;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                    FullInit();
                    break;
                case "KeyM2":
                case "2":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 1;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                    FullInit();
                    break;
                case "KeyM3":
                case "3":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 2;
                    break;
                case "KeyM4":
                case "4":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 3;
                    break;
                default:
                    break;
            }
            // The length test tells the two parameter forms apart: "KeyM1" has 5 characters and
            // bumps newTaskID, while "1" raises MemCmd_Page_Open instead.
            if (parameter.ToString().Length > 1)
                NavigationViewModel.Instance.newTaskID++;             //记住主页是Key界面时,修改完配置后(左上角Switch M1/M2,右下角Load,Backup)，让主页左下角界面切换至Profile界面
            else
                OnPropertyChanged("MemCmd_Page_Open");
        }
        #endregion

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, and any string that names no FullKeyProgPageCmd value throws
            // ArgumentException.
            FullKeyProgPageCmd cmd = (FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), parameter.ToString(), true);
            switch (cmd)
            {
                case FullKeyProgPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case FullKeyProgPageCmd.LOCK:
                    {
                        // Lock queues the device command first; SELECTOR_RETURN then hides the
                        // selector and deselects the key through a nested PageCmd call.
                        Lock(Instance.curPhyRow, Instance.curPhyCol);
                        PageCmd.Execute("SELECTOR_RETURN");
                    }
                    break;
                // Shared by LOCK, RESET and direct callers to end a key selection.
                case FullKeyProgPageCmd.SELECTOR_RETURN:
                    {
                        UnSelector();
                        if (curKey != null)
                            curKey.IsSelected = false;
                    }
                    break;
                case FullKeyProgPageCmd.RESET:
                    {
                        ResetKey(Instance.curPhyRow, Instance.curPhyCol);
                        PageCmd.Execute("SELECTOR_RETURN");
                    }
                    break;
                case FullKeyProgPageCmd.MOD:
                    {
                        CurPage = new Uri("/Keyboard/SK108/ModMode/ModModeView.xaml", UriKind.Relative);
                        UnSelector();   //隐藏单个配置窗口（选择模式的窗口）
                    }
                    break;
                case FullKeyProgPageCmd.PROG:
                    {
                        CurPage = new Uri("/Keyboard/SK108/ProgMode/ProgModeView.xaml", UriKind.Relative);
                        UnSelector();
                    }
                    break;
                case FullKeyProgPageCmd.MEDIA:
                    {
                        CurPage = new Uri("/Keyboard/SK108/MediaMode/MediaModeView.xaml", UriKind.Relative);
                        UnSelector();
                    }
                    break;
                case FullKeyProgPageCmd.SUB_CLOSE_OVER:
                    {
                        UnloadedCmd_Execute(null);
                    }
                    break;
                // Export and import both target the KEY_M1 memory slot, whatever keyMemNum is
                // currently set to.
                case FullKeyProgPageCmd.EXPORT:
                    {
                        SaveFileDialog dlg = new SaveFileDialog();
                        dlg.Filter = DataLocalPath.binFileFilter;
                        if (dlg.ShowDialog() == true)
                        {
                            NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.KEY_M1, dlg.FileName);
                        }
                    }
                    break;
                case FullKeyProgPageCmd.IMPORT:
                    {
                        OpenFileDialog dlg = new OpenFileDialog();
                        dlg.Filter = DataLocalPath.binFileFilter;
                        if (dlg.ShowDialog() == true)
                        {
                            NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.KEY_M1, dlg.FileName);
                        }
                        // Runs even when the dialog is cancelled, so every key is repainted from
                        // the profile in either case.
                        FullInit();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Selector and UnSelector change SelectorVisible only when the value actually differs, so
        /// no redundant property-change events fire.
        /// </summary>
        private void Selector()
        {
            if (SelectorVisible != Visibility.Visible)
                SelectorVisible = Visibility.Visible;
        }

        private void UnSelector()
        {
            if (SelectorVisible == Visibility.Visible)
                SelectorVisible = Visibility.Hidden;
        }

        /// <summary>
        /// Runs only while a device is connected (conn_index not -1). It toggles the lock flag in
        /// the profile and on the matching button, then queues a command row for the device.
        /// </summary>
        private void Lock(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // EnabledLevel is lowered before the row is queued.
                MainWindowViewModel.Instance.EnabledLevel--;

                // row and col start as the physical coordinates and go through GetAppRowCol to
                // address the pkb button; the profile is always indexed by the physical pair.
                byte row = phyRow; byte col = phyCol;
                GetAppRowCol(ref row, ref col);

                // Only the values 1 and 0 are toggled; any other stored value leaves both the
                // profile and the button as they are, and that value is still sent below.
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                    pkb[row, col].IsLocked = false;         //更新界面上的键锁解锁状态
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 1;
                    pkb[row, col].IsLocked = true;
                }

                // Writes one command row at the ring's writeAddr: bytes 0 to 2 hold 0x8, 0x3, 0x0,
                // byte 3 is the row, byte 4 is the column.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = phyRow;
                // Byte 5 carries the lock flag shifted left by 4, so locked gives 0x10 and
                // unlocked gives 0x00.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked << 4);
                // The send ring holds 512 rows, so writeAddr 511 wraps to 0 after this step.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Clears the key's mod settings and points its mod target back at the button's own
        /// application row and column. pkb must be loaded and must hold a button at that position,
        /// or the lookup throws.
        /// </summary>
        public void Key_ModReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.interval = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode = 0;

            byte row = phyRow; byte col = phyCol;
            GetAppRowCol(ref row, ref col);

            // The target comes from the button's AppRow and AppCol, not from the physical
            // coordinates, so the saved mod maps the key to itself.
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyCol = pkb[row, col].AppCol;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyRow = pkb[row, col].AppRow;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseButton = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseWheel = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseX = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseY = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.type = 0;
        }

        /// <summary>
        /// Clears the key's macro: rolling off, a roll delay of 30, and the step arrays released.
        /// </summary>
        public void Key_ProgReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.isRoll = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.rollDelay = 30;
            // step is set to 0 along with the null arrays, so loops bounded by step, such as
            // ProgFlagInit, never touch the released arrays.
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.step = 0;

            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.interval = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.keyCol = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.keyRow = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.mouseButton = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.status = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.type = null;
        }

        /// <summary>
        /// Resets the media data to index 1 and data 0 for every key.
        /// </summary>
        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 1;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.is_up_clear = 0;

            // The four keys at physical row 0, columns 17 to 20, are instead put back in mode 2
            // with a fixed media data value each. In ResetKey this overrides the mode 0 set just
            // before.
            if ((phyRow == 0) && (phyCol >= 17))
            {
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode = 2;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 1;

                switch (phyCol)
                {
                    case 17:
                        NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0x20;
                        break;
                    case 18:
                        NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0x80;
                        break;
                    case 19:
                        NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0x02;
                        break;
                    case 20:
                        NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0x04;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Runs only while connected. It resets every setting of the key, recomputes the macro step
        /// total, queues a reset row for the device and repaints the button.
        /// </summary>
        public void ResetKey(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                //重置该键为默认值
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode = 0;
                // Unlike Lock, reset always clears the lock flag.
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;

                // The resets must run before UpdateAllStep, so the new total no longer counts this
                // key's old macro steps.
                Key_ModReset(phyRow, phyCol);
                Key_ProgReset(phyRow, phyCol);
                Key_MediaReset(phyRow, phyCol);
                //重置所有文本步骤总数
                ushort allStep = this.UpdateAllStep();

                // The step total goes little-endian into bytes 18 and 19, for example 300 (0x012C)
                // gives 0x2C in byte 18 and 0x01 in byte 19.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)allStep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(allStep >> 8);

                // Same header as Lock except byte 2 is 0x1, with the row and column in bytes 3 and
                // 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = phyRow;
                // Moves to the next ring row, wrapping to 0 after 511, the same as in Lock.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                // Repaints only this key's button, from the profile values just written.
                ReloadKey(phyRow, phyCol);
            }
        }

        //重置所有文本步骤总数
        public ushort UpdateAllStep()
        {
            // Sums prog.step over all 126 keys whose mode is 1 and stores the result in
            // fullKeyProg.allStep as well as returning it.
            ushort tmp = 0;
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 21; j++)
                {
                    // For example, two mode-1 keys with 10 and 25 steps give 35. The ushort sum
                    // wraps past 65535.
                    if (NavigationViewModel.Instance.fullKeyProg.key[i, j].mode == 1)
                        tmp += NavigationViewModel.Instance.fullKeyProg.key[i, j].prog.step;
                }
            }
            // Stored so the profile keeps the total in step with the per-key values.
            NavigationViewModel.Instance.fullKeyProg.allStep = tmp;
            return tmp;
        }

        /// <summary>
        /// Repaints all 6 by 21 physical positions, one ReloadKey call each.
        /// </summary>
        private void FullInit()
        {
            for (byte i = 0; i < 6; i++)
            {
                for (byte j = 0; j < 21; j++)
                {
                    ReloadKey(i, j);
                }
            }
        }

        /// <summary>
        /// KeySelectedClear, KeyDownClear and ProgFlagClear each walk the full grid and skip empty
        /// positions; pkb itself must already exist, or they throw.
        /// </summary>
        public void KeySelectedClear()
        {
            for (int r = 0; r < 6; r++)
            {
                for (int c = 0; c < 21; c++)
                {
                    // Null entries mark grid positions that have no button on this layout.
                    if (pkb[r, c] != null)
                        pkb[r, c].IsSelected = false;
                }
            }
        }

        public void KeyDownClear()
        {
            for (int r = 0; r < 6; r++)
            {
                for (int c = 0; c < 21; c++)
                {
                    if (pkb[r, c] != null)
                        pkb[r, c].IsKeyDown = false;
                }
            }
        }
        /// <summary>
        /// Hides every prog flag; UnloadedCmd_Execute calls it so flags from a finished edit do not
        /// stay on screen.
        /// </summary>
        public void ProgFlagClear()
        {
            for (int r = 0; r < 6; r++)
            {
                for (int c = 0; c < 21; c++)
                {
                    if (pkb[r, c] != null)
                        pkb[r, c].ProgFlagVisible = false;
                }
            }
        }

        /// <summary>
        /// Marks each key that the macro presses. Only the first step entries are read, and only
        /// keyboard steps set a flag.
        /// </summary>
        public void ProgFlagInit(ProgKey progKey)
        {
            for (int i = 0; i < progKey.step; i++)
            {
                // keyRow and keyCol index pkb directly with no GetAppRowCol step, and values
                // outside 6 by 21 throw.
                int col = progKey.keyCol[i];
                int row = progKey.keyRow[i];
                // Steps of any other type, and steps that point at an empty grid position, are
                // skipped.
                if (progKey.type[i] == (int)ProgType.KEYBOARD && pkb[row, col] != null)
                {
                    pkb[row, col].ProgFlagVisible = true;
                }
            }
        }

        /// <summary>
        /// Repaints one button from the profile: the lock state, then a display mode chosen from
        /// the key's function mode.
        /// </summary>
        public void ReloadKey(byte phyRow, byte phyCol)
        {
            byte row = phyRow; byte col = phyCol;
            GetAppRowCol(ref row, ref col);

            // Skips quietly when the grid is not loaded, has no button at that position, or no
            // profile exists, so FullInit and ResetKey can call it at any time.
            if (pkb != null && pkb[row, col] != null && NavigationViewModel.Instance.fullKeyProg != null)
            {
                // Values other than 1 and 0 leave IsLocked as it was.
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                {
                    pkb[row, col].IsLocked = true;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                {
                    pkb[row, col].IsLocked = false;
                }

                // A function mode outside MOD, PROG and MEDIA leaves the button's Mode unchanged.
                switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode)
                {
                    case (byte)KeyFuncMode.MOD:
                        {
                            // For mod keys the mod sub-mode picks Normal, Change or Hot; any other
                            // sub-mode also leaves Mode unchanged.
                            switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode)
                            {
                                case (byte)ModTypes.NORMAL:
                                    pkb[row, col].Mode = ProgMode.Normal;
                                    break;
                                case (byte)ModTypes.CHANGE:
                                    pkb[row, col].Mode = ProgMode.Change;
                                    break;
                                case (byte)ModTypes.HOT:
                                    pkb[row, col].Mode = ProgMode.Hot;
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;
                    case (byte)KeyFuncMode.PROG:
                        pkb[row, col].Mode = ProgMode.Prog;
                        break;
                    case (byte)KeyFuncMode.MEDIA:
                        pkb[row, col].Mode = ProgMode.Media;
                        break;
                    default:
                        break;
                }
            }
        }

        private void GetAppRowCol(ref byte phyRow, ref byte phyCol)
        {
        }
    }

}
