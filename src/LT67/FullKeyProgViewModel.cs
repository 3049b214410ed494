/*
 * Drives the full-keyboard programming page. It places each on-screen key control into a 6 by 21
 * grid, mirrors the 5 by 15 physical key table held in NavigationViewModel.fullKeyProg onto those
 * controls, and turns user actions into changes to that table and into packets queued on the
 * connected device's HID send ring. Physical coordinates are converted to grid coordinates with
 * KeyList.PhyToAppIndex before any control is touched. KeyCmd_Execute remembers the selected key's
 * physical row and column, and the LOCK and RESET page commands use them later. Sub-pages for
 * modifier, program, media and layer editing open by setting CurPage, and on-screen key presses
 * are queued into whichever of those pages' hooks exists.
 */
using RenraDex.Keyboard.Class;
using RenraDex.UserControl;
using Helpers;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// FullKeyProgViewModel的作用是模拟键盘的效果，ProgKeyboardButton[,] pkb;
    /// 是一个指向全键编程控件的二维数组。
    /// </summary>
    public class FullKeyProgViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazily created shared instance. The setter lets callers replace it, and after it is set
        /// to null the next get builds a fresh one.
        /// </summary>
        private static FullKeyProgViewModel _instance = null;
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
            set
            {
                _instance = value;
            }
        }

        private RelayCommand keyUpDown = null;
        /// <summary>
        /// These two margins place the Fn and Alt keys. FnMargin and AltMargin hand them out
        /// swapped when FnAltSwap is set, so the keys trade places without changing either value.
        /// </summary>
        private Thickness fnMargin = new Thickness(528, 237, 0, 0);
        private Thickness altMargin = new Thickness(481, 237, 0, 0);

        public enum KBMode
        {
            Select = 1,
            Record
        }
        private KBMode keyMode = KBMode.Select;
        public KBMode KeyMode
        {
            get { return keyMode; }
            set { keyMode = value; }
        }
        public Thickness FnMargin
        {
            get
            {
                return NavigationViewModel.Instance.FnAltSwap ? altMargin : fnMargin;
            }
        }
        public Thickness AltMargin
        {
            get
            {
                return NavigationViewModel.Instance.FnAltSwap ? fnMargin : altMargin;
            }
        }
        /// <summary>
        /// Top-left margin of the pop-up selector, computed in KeyCmd_Execute from the chosen key.
        /// Raising the change notification moves the selector on screen.
        /// </summary>
        private Thickness selectorLocation;
        public Thickness SelectorLocation
        {
            get { return selectorLocation; }
            set
            {
                selectorLocation = value;
                Notify("SelectorLocation");
            }
        }
        private Visibility selectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get
            {
                return selectorVisible;
            }
            set
            {
                selectorVisible = value;
                Notify("SelectorVisible");
            }
        }

        /// <summary>
        /// Commands are bound here once. The Loaded handler, not the constructor, builds the key
        /// grid, so pkb stays null until the view has loaded.
        /// </summary>
        public FullKeyProgViewModel()
        {
            KeyLayerCmd = new RelayCommand(KeyLayerCmd_Execute);
            MemCmd = new RelayCommand(MemCmd_Execute);
            KeyCmd = new RelayCommand(KeyCmd_Execute);
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
        }
        public RelayCommand KeyUpDown
        {
            get { return keyUpDown; }
            set
            {
                keyUpDown = value;
            }
        }
        /// <summary>
        /// Takes a "state,row,col" string from the on-screen keyboard. If a sub-page hook exists,
        /// the first one found in the order modifier, program, layer gets the event in its click
        /// FIFO, with a delay from its program timer. The slot at writeAddr is filled, then
        /// writeAddr wraps at MAX_PROG_STEP, so with 100 steps, 99 advances to 0. With no hook,
        /// only the program page reacts: its tip shows when the first field is "17".
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            if (CurPage != null)
            {
                Hook hk = null;
                if (ModModeViewModel.Instance.hook != null)
                {
                    hk = ModModeViewModel.Instance.hook;
                }
                else if (ProgModeViewModel.Instance.hook != null)
                {
                    hk = ProgModeViewModel.Instance.hook;
                }
                else if (KeyLayerViewModel.Instance.hook != null)
                {
                    hk = KeyLayerViewModel.Instance.hook;
                }

                // The hook branch needs three comma-separated fields, each parsing as a byte. The
                // no-hook branch reads only the first field.
                string[] tem = parameter.ToString().Split(',');
                if (hk != null)
                {
                    byte state = Convert.ToByte(tem[0]);
                    byte row = Convert.ToByte(tem[1]);
                    byte col = Convert.ToByte(tem[2]);
                    hk.clickKeyboardFIFO.data[hk.clickKeyboardFIFO.writeAddr].type = 0;
                    hk.clickKeyboardFIFO.data[hk.clickKeyboardFIFO.writeAddr].delay = hk.progTim.GetDelay();
                    hk.clickKeyboardFIFO.data[hk.clickKeyboardFIFO.writeAddr].state = state;
                    hk.clickKeyboardFIFO.data[hk.clickKeyboardFIFO.writeAddr].row = row;
                    hk.clickKeyboardFIFO.data[hk.clickKeyboardFIFO.writeAddr].col = col;
                    hk.clickKeyboardFIFO.writeAddr++;
                    hk.clickKeyboardFIFO.writeAddr %= hk.MAX_PROG_STEP;
                }
                else
                {
                    // Uri equality compares the relative path by value, so a newly built Uri
                    // matches the current page.
                    if (CurPage == new Uri(@"Keyboard/LT67/ProgMode.xaml", UriKind.Relative))
                    {
                        if (tem[0] == "17")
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
        }

        /// <summary>
        /// Active profile slot number, read straight from the device config. MemCmd_Execute raises
        /// its change notification after a single-digit slot switch.
        /// </summary>
        public byte KeyMemNum
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.keyMemNum;
            }
        }
        private string[] layerKeyText = new string[4];
        /// <summary>
        /// Refills and returns the same four-element array on every read. An active layer key shows
        /// the label KeyList.keyStr holds at its row plus one and its column, so a key at row 2,
        /// column 5 reads keyStr[3, 5]. An inactive slot shows the fixed placeholder text.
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
                        layerKeyText[i] = KeyList.keyStr[row, col].ToString();
                    }
                    else
                    {
                        layerKeyText[i] = "无";
                    }
                }
                return layerKeyText;
            }
        }
        /// <summary>
        /// Always reports false. UnloadedCmd_Execute raises its change notification.
        /// </summary>
        public bool IsLayerKeyChecked
        {
            get
            {
                bool retVal = false;
                return retVal;
            }
        }

        /// <summary>
        /// Index of the layer slot whose editor was opened last. KeyLayerCmd_Execute sets it from
        /// its parameter, and -1 means none has been chosen yet.
        /// </summary>
        public int cur_layer_key_index = -1;

        /// <summary>
        /// Key controls indexed by their on-screen row and column. Slots with no control stay null,
        /// and every loop over the grid skips them.
        /// </summary>
        public ProgKeyboardButton[,] pkb;
        public ProgKeyboardButton curKey = null;
        /// <summary>
        /// Physical matrix position of the selected key. LOCK and RESET use it after the selector
        /// is closed.
        /// </summary>
        public byte curPhyRow;
        public byte curPhyCol;

        /// <summary>
        /// Rebuilds the grid on every load. Each child of the passed Grid must be a
        /// ProgKeyboardButton, because foreach casts each child and throws otherwise. A later child
        /// with the same AppRow and AppCol replaces an earlier one. Key states are drawn from
        /// memory only when a profile table is loaded, and then OPEN enables the page.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            pkb = new ProgKeyboardButton[6, 21];
            foreach (ProgKeyboardButton item in (parameter as Grid).Children)
            {
                pkb[item.AppRow, item.AppCol] = item;
            }

            if (NavigationViewModel.Instance.fullKeyProg != null)
            {
                ReadFromMem();
            }
            PageCmd.Execute("OPEN");//打开编程控件小键盘时，遮罩层支持点击关闭控件。
        }

        /// <summary>
        /// Leaves the page in a neutral state: it closes any sub-page, deselects the current key,
        /// hides the selector and clears program markers, so the next load starts without stale
        /// highlights. It needs pkb to have been built by a load first.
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

            Notify("IsLayerKeyChecked");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The string is matched to the enum ignoring case. A name the enum lacks makes
            // Enum.Parse throw.
            FullKeyProgPageCmd arg = (FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), (string)parameter, true);
            switch (arg)
            {
                case FullKeyProgPageCmd.OPEN:
                    {
                        IsEnabled = true;
                        break;
                    }
                case FullKeyProgPageCmd.LOCK:
                    {
                        // Uses the physical position saved by KeyCmd_Execute. It then runs
                        // SELECTOR_RETURN through the command, which closes the selector and
                        // deselects the key.
                        KeyLock(Instance.curPhyRow, Instance.curPhyCol);
                        PageCmd.Execute("SELECTOR_RETURN");//lock后遮罩层回复点击无效状态。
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
                        ResetKey(Instance.curPhyRow, Instance.curPhyCol);
                        PageCmd.Execute("SELECTOR_RETURN");
                        break;
                    }
                case FullKeyProgPageCmd.MOD:
                    {
                        // Opening a sub-page hides the selector but leaves curKey selected and its
                        // saved physical position in place.
                        CurPage = new Uri(@"Keyboard/LT67/ModMode.xaml", UriKind.Relative);
                        SelectorHide();
                        break;
                    }
                case FullKeyProgPageCmd.PROG:
                    {
                        CurPage = new Uri(@"Keyboard/LT67/ProgMode.xaml", UriKind.Relative);
                        SelectorHide();
                        break;
                    }
                case FullKeyProgPageCmd.MEDIA:
                    {
                        CurPage = new Uri(@"Keyboard/LT67/MediaMode.xaml", UriKind.Relative);
                        SelectorHide();
                        break;
                    }
                case FullKeyProgPageCmd.SUB_CLOSE_OVER:
                    {
                        // Closing a sub-page runs the same cleanup as unloading the page.
                        UnloadedCmd_Execute(null);
                        break;
                    }
                case FullKeyProgPageCmd.EXPORT:
                    {
                        //导出编程到本地文件
                        SaveFileDialog saveDialog = new SaveFileDialog();
                        saveDialog.Filter = "二进制文件(*.bin)|*.bin" + "|" + "所有文件(*.*)|*.*";
                        if (saveDialog.ShowDialog() == true)
                        {
                            // Writes the active slot's data to the chosen path. The slot number is
                            // keyMemNum cast to MEM_NUM.
                            NavigationViewModel.Instance.MemToBinFile((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, true, saveDialog.FileName);
                        }
                        break;
                    }
                case FullKeyProgPageCmd.IMPORT:
                    {
                        //从本地文件导入编程到 设备存储编号！！！
                        MainWindowViewModel.Instance.EnabledLevel--;//有弹窗的情况下，禁止软件其他入口输入

                        // Every exit path handles EnabledLevel. A cancelled dialog or a failed
                        // read raises it again when it is below zero. On success, SendToDev raises
                        // it only when no device is connected.
                        OpenFileDialog openDialog = new OpenFileDialog();
                        openDialog.Filter = "二进制文件(*.bin)|*.bin" + "|" + "所有文件(*.*)|*.*";
                        if (openDialog.ShowDialog() == true)
                        {
                            //读取本地编程文件并写入内存
                            if (NavigationViewModel.Instance.BinFileToMem((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, openDialog.FileName) == true)
                            {
                                //针对编程对象导入内存，进行编号保存。
                                NavigationViewModel.Instance.MemToBinFile((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, false, null);

                                // After a successful import, the on-screen keys are redrawn from
                                // memory and the device is told which slot to use.
                                ReadFromMem();
                                SendToDev();
                            }
                            else
                            {
                                if(MainWindowViewModel.Instance.EnabledLevel<0)
                                    MainWindowViewModel.Instance.EnabledLevel++;
                            }
                        }
                        else
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                MainWindowViewModel.Instance.EnabledLevel++;
                        }
                        break;
                    }

            }
        }

        public RelayCommand KeyCmd
        {
            get { return keyCmd; }
            set
            {
                keyCmd = value;
            }
        }
        private RelayCommand keyCmd = null;
        public RelayCommand MemCmd
        {
            get { return memCmd; }
            set
            {
                memCmd = value;
            }
        }
        private RelayCommand memCmd = null;
        public RelayCommand KeyLayerCmd
        {
            get { return keyLayerCmd; }
            set
            {
                keyLayerCmd = value;
            }
        }
        private RelayCommand keyLayerCmd = null;

        public void KeyCmd_Execute(object parameter)
        {
            // Acts only when no sub-page is open and the button uses the normal style. The
            // button's own IsSelected state decides whether this press selects it, so a press that
            // leaves it unselected changes nothing here.
            if (CurPage == null && (parameter as ProgKeyboardButton).CurStyle == KeyStyle.Normal)
            {
                if ((parameter as ProgKeyboardButton).IsSelected)
                {
                    curKey = (ProgKeyboardButton)parameter;
                    curPhyRow = curKey.PhyRow;
                    curPhyCol = curKey.PhyCol;
                    // Centres the selector on the key. For a 40 by 40 key at left 100 and top 40,
                    // the selector goes to left 100 + 20 + 50 - 95 = 75 and top 40 + 20 + 28 - 95
                    // = -7.
                    SelectorLocation = new Thickness(curKey.Margin.Left + curKey.Width / 2 + 50 - 95, curKey.Margin.Top + curKey.Height / 2 + 28 - 95, 0, 0);
                    SelectorShow();
                }
            }
        }
        public void KeyLayerCmd_Execute(object parameter)
        {
            SelectorHide();
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            // The parameter goes through Convert.ToInt32, so it must be numeric text or a number.
            cur_layer_key_index = Convert.ToInt32(parameter);
            CurPage = new Uri(@"Keyboard/LT67/KeyLayer.xaml", UriKind.Relative);
        }

        /// <summary>
        /// Switches the active profile slot. Any sub-page and the selector are closed first and all
        /// keys are deselected. The pkb check lets this run before the page has loaded.
        /// </summary>
        public void MemCmd_Execute(object parameter)
        {
            CurPage = null;
            SelectorHide();
            if (pkb != null) KeySelectedClear();
            // "0"/"M1" through "3"/"M4" select profile slots 0 to 3. Only slots 0 and 1 also swap
            // in fullKeyProg and redraw. Slots 3 and 4 change only the number.
            switch (parameter.ToString())
            {
                case "0":
                case "M1":
                    {
                        // Slots 0 and 1 also swap fullKeyProg for their stored table and redraw
                        // every key from it.
                        NavigationViewModel.Instance.devCfg.keyMemNum = 0;
                        NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                        ReadFromMem();
                        break;
                    }
                case "1":
                case "M2":
                    {
                        NavigationViewModel.Instance.devCfg.keyMemNum = 1;
                        NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                        ReadFromMem();
                        break;
                    }
                case "2":
                case "M3":
                    {
                        NavigationViewModel.Instance.devCfg.keyMemNum = 2;
                        break;
                    }
                case "3":
                case "M4":
                    {
                        NavigationViewModel.Instance.devCfg.keyMemNum = 3;
                        break;
                    }
                default: break;
            }
            // Two-character names such as "M2" advance newTaskID, while single digits such as "1"
            // only refresh KeyMemNum. An unmatched parameter still takes one of these branches,
            // chosen by its length.
            if (parameter.ToString().Length > 1)
            {
                NavigationViewModel.Instance.newTaskID++;
            }
            else
            {
                Notify("KeyMemNum");
            }
        }

        /// <summary>
        /// Show and hide set the property only on a real change, so no redundant change
        /// notification is raised.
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

        /// <summary>
        /// Toggles the lock of one physical key and queues a packet for it. With no connection
        /// (conn_index -1) nothing changes. EnabledLevel is lowered before the packet is queued. A
        /// lock value other than 0 or 1 is left as it is but still sent.
        /// </summary>
        private void KeyLock(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index == -1)
            {
                return;
            }
            MainWindowViewModel.Instance.EnabledLevel--;
            byte appRow = phyRow, appCol = phyCol;
            // The control's grid position is derived from the physical one, and pkb must already
            // hold a control there.
            KeyList.PhyToAppIndex(ref appRow, ref appCol);
            if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
            {
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                pkb[appRow, appCol].IsLocked = false;
            }
            else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
            {
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 1;
                pkb[appRow, appCol].IsLocked = true;
            }
            // Packet layout in the ring slot at writeAddr: bytes 0 to 2 are 8, 3 and sub-code 1,
            // byte 6 is the physical row, byte 7 the physical column, and byte 8 the lock flag
            // shifted left by four. A locked key therefore sends 16 and an unlocked one 0. Other
            // bytes of the slot are not written here.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phyCol;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phyRow;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked << 4);
            // The send ring holds 512 slots, and the index wraps, so 511 advances to 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        /// <summary>
        /// 还原键位至默认状态
        /// </summary>
        /// <param name="phyRow"></param>
        /// <param name="phyCol"></param>
        public void Key_ModReset(byte phyRow, byte phyCol)
        {
            // Makes the key a plain key that maps to itself. The target row and column are the
            // grid position of the key's own control, so pkb must be loaded before this runs.
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.interval = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode = 0;
            byte appRow = phyRow, appCol = phyCol;
            KeyList.PhyToAppIndex(ref appRow, ref appCol);
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyCol = pkb[appRow, appCol].AppCol;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyRow = pkb[appRow, appCol].AppRow;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseButton = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseWheel = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseX = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseY = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.type = 0;
        }
        /// <summary>
        /// 还原键位至默认状态
        /// </summary>
        /// <param name="phyRow"></param>
        /// <param name="phyCol"></param>
        public void Key_ProgReset(byte phyRow, byte phyCol)
        {
            // Empties the program: step count 0, all step arrays null and roll delay back to 30.
            // ProgFlagInit reads no array while step is 0, so the null arrays are not touched
            // there.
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
        /// 还原键位至默认状态
        /// </summary>
        /// <param name="phyRow"></param>
        /// <param name="phyCol"></param>
        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 1;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0;
        }
        /// <summary>
        /// Fully resets one physical key, and only while a device is connected. Mode, lock, and the
        /// modifier, program and media settings return to defaults, and the program step total is
        /// recomputed. A packet carrying that total and the key position is queued before the
        /// control is redrawn.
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
                ushort allStep = UpdateAllStep();

                // The 16-bit total is split low byte first into bytes 4 and 5, so a total of 300
                // sends 44 then 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(allStep >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                // Same header as KeyLock but with sub-code 2. No lock byte is written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                // The redraw comes after the packet, so the control shows the reset mode and the
                // unlocked state.
                ReloadKey(phyRow, phyCol);
            }
        }

        /// <summary>
        /// Sums the step counts of every physical key in program mode (mode 1) over the 5 by 15
        /// matrix, and stores the total in fullKeyProg.allStep. Keys in other modes add nothing
        /// even if their step is non-zero. In an unchecked context, the ushort total wraps past
        /// 65535.
        /// </summary>
        public ushort UpdateAllStep()
        {
            ushort allStep = 0;
            for (byte phyRow = 0; phyRow < 5; phyRow++)
            {
                for (byte phyCol = 0; phyCol < 15; phyCol++)
                {
                    if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode == 1)
                    {
                        allStep += NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.step;
                    }
                }
            }
            NavigationViewModel.Instance.fullKeyProg.allStep = allStep;
            return allStep;
        }
        /// <summary>
        /// Redraws every physical key from the current table. ReloadKey maps each key to its
        /// control.
        /// </summary>
        private void ReadFromMem()
        {
            for (byte phyRow = 0; phyRow < 5; phyRow++)
            {
                for (byte phyCol = 0; phyCol < 15; phyCol++)
                {
                    ReloadKey(phyRow, phyCol);
                }
            }
        }
        /// <summary>
        /// The three clear helpers walk the whole 6 by 21 grid and reset one flag on each control
        /// present. All three need pkb to be built.
        /// </summary>
        public void KeySelectedClear()
        {
            for (int r = 0; r < 6; r++)
            {
                for (int c = 0; c < 21; c++)
                {
                    if (pkb[r, c] != null)
                    {
                        pkb[r, c].IsSelected = false;
                    }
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
                    {
                        pkb[r, c].IsKeyDown = false;
                    }
                }
            }
        }
        public void ProgFlagClear()
        {
            for (int r = 0; r < 6; r++)
            {
                for (int c = 0; c < 21; c++)
                {
                    if (pkb[r, c] != null)
                    {
                        pkb[r, c].ProgFlagVisible = false;
                    }
                }
            }
        }
        /// <summary>
        /// Marks the controls a program presses. For each of the first step entries whose type is
        /// 0, the control at that keyRow and keyCol is flagged. These values index pkb directly as
        /// grid positions, so they must lie within 6 rows and 21 columns.
        /// </summary>
        public void ProgFlagInit(ProgKey progKey)
        {
            for (int i = 0; i < progKey.step; i++)
            {
                int col = progKey.keyCol[i];
                int row = progKey.keyRow[i];
                if (progKey.type[i] == 0 && pkb[row, col] != null)
                {
                    pkb[row, col].ProgFlagVisible = true;
                }
            }
        }
        /// <summary>
        /// Brings one control in line with its stored key. A lock value of 1 or 0 sets IsLocked,
        /// and any other value leaves it alone. Mode 0 picks Normal, Change or Hot from the
        /// modifier sub-mode, mode 1 shows Prog and mode 2 shows Media; any other value keeps the
        /// current display. Nothing happens until pkb, the mapped control and fullKeyProg all
        /// exist.
        /// </summary>
        public void ReloadKey(byte phyRow, byte phyCol)
        {
            byte appRow = phyRow, appCol = phyCol;
            KeyList.PhyToAppIndex(ref appRow, ref appCol);
            if (pkb != null && pkb[appRow, appCol] != null && NavigationViewModel.Instance.fullKeyProg != null)
            {
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                {
                    pkb[appRow, appCol].IsLocked = true;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                {
                    pkb[appRow, appCol].IsLocked = false;
                }
                switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode)
                {
                    case 0:
                        {
                            switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode)
                            {
                                case 0: pkb[appRow, appCol].Mode = ProgMode.Normal; break;
                                case 1: pkb[appRow, appCol].Mode = ProgMode.Change; break;
                                case 2: pkb[appRow, appCol].Mode = ProgMode.Hot; break;
                                default: break;
                            }
                            break;
                        }
                    case 1:
                        {
                            pkb[appRow, appCol].Mode = ProgMode.Prog;
                            break;
                        }
                    case 2:
                        {
                            pkb[appRow, appCol].Mode = ProgMode.Media;
                            break;
                        }
                    default: break;
                }
            }
        }

        /// <summary>
        /// 参数4和参数6及以后设为0的情况下，固件不遍历键盘！
        /// </summary>
        private void SendToDev()
        {
            // Queues a packet naming the active slot: header 8, 3, sub-code 5, with the slot
            // number in byte 3. Without a connection it only raises EnabledLevel back when it is
            // below zero.
            if (NavigationViewModel.Instance.conn_index == -1)
            {
                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    MainWindowViewModel.Instance.EnabledLevel++;
                return;
            }
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 5;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = NavigationViewModel.Instance.devCfg.keyMemNum;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
    }
}
