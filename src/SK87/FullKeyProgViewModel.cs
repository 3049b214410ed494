/*
 * Drives the full-keyboard programming page of an SK87 keyboard: it gathers the on-screen
 * ProgKeyboardButton controls into a 6×21 grid and paints each one from the shared per-key table
 * in NavigationViewModel, which is a 6×17 physical grid. LoadedCmd_Execute must run first, because
 * most methods index pkb without checking it for null. Picking a key moves a selector ring to it.
 * Page commands then either open a sub-page for modifier, program, media or layer settings, or
 * lock or reset the picked key; lock and reset edit the table, queue a HID report in the connected
 * device's 512-slot send ring, and repaint the key. Memory commands switch which stored table is
 * shown.
 */
using RenraDex.UserControl;
using Helpers;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK87
{
    public class FullKeyProgViewModel : ViewModelBase
    {
        private static FullKeyProgViewModel instance;
        /// <summary>
        /// Lazily creates one shared view model on first read; the setter lets another object
        /// replace it, and later reads return whatever was stored last.
        /// </summary>
        public static FullKeyProgViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FullKeyProgViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        private byte keyDelay = 1;
        /// <summary>
        /// Two page positions that the Fn and Alt key overlays trade between, depending on the
        /// firmware version (see FnMargin and AltMargin).
        /// </summary>
        private Thickness thick_normal = new Thickness(528, 237, 0, 0);
        private Thickness thick_extra = new Thickness(481, 237, 0, 0);
        private Thickness selectorLocation = new Thickness(0, 0, 0, 0);
        private Visibility selectorVisible = Visibility.Hidden;
        /// <summary>
        /// Buttons indexed by their AppRow/AppCol (6 rows × 21 columns), filled in
        /// LoadedCmd_Execute; cells with no button stay null.
        /// </summary>
        public ProgKeyboardButton[,] pkb;
        public ProgKeyboardButton curKey;
        /// <summary>
        /// Physical coordinates of the last key picked in KeyCmd_Execute; the LOCK and RESET page
        /// commands act on them.
        /// </summary>
        public byte curPhyRow, curPhyCol;
        /// <summary>
        /// Stays -1 until KeyLayerCmd_Execute stores the layer slot chosen for the layer sub-page.
        /// </summary>
        public int cur_layer_key_index = -1;
        public FullKeyProgViewModel()
        {
            KeyLayerCmd = new RelayCommand(KeyLayerCmd_Execute);
            MemCmd = new RelayCommand(MemCmd_Execute);
            KeyCmd = new RelayCommand(KeyCmd_Execute);
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
        }
        private RelayCommand keyUpDown;
        public RelayCommand KeyUpDown { get => keyUpDown; set => keyUpDown = value; }
        /// <summary>
        /// Expects a parameter of the form "state,row,col", for example "1,2,5". The recording hook
        /// comes from the first of the mod, prog and layer view models that has one, checked in
        /// that order. With a hook, one keyboard event is written at the FIFO's write slot and the
        /// slot advances modulo MAX_PROG_STEP, so with MAX_PROG_STEP 100 a write at slot 99 leaves
        /// the next write at 0. Without a hook, the same press only shows or hides the tip on the
        /// program sub-page. Nothing happens while no sub-page is open.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)//写入Fifo执行
        {
            if (CurPage != null)
            {
                Hook hook_test = null;
                if (ModModeViewModel.Instance.hook != null)
                {
                    hook_test = ModModeViewModel.Instance.hook;
                }
                else if (ProgModeViewModel.Instance.hook != null)
                {
                    hook_test = ProgModeViewModel.Instance.hook;
                }
                else if (KeyLayerViewModel.Instance.hook != null)
                {
                    hook_test = KeyLayerViewModel.Instance.hook;
                }
                var parm_arr = parameter.ToString().Split(',');
                if (hook_test != null)
                {
                    byte keyState = Convert.ToByte(parm_arr[0]), curKeyRow = Convert.ToByte(parm_arr[1]), curKeyCol = Convert.ToByte(parm_arr[2]);
                    hook_test.clickKeyboardFIFO.data[hook_test.clickKeyboardFIFO.writeAddr].type = 0;
                    // The recorded delay is whatever the hook's timer reports, cast to a byte.
                    hook_test.clickKeyboardFIFO.data[hook_test.clickKeyboardFIFO.writeAddr].delay = (byte)hook_test.progTim.GetDelay();
                    hook_test.clickKeyboardFIFO.data[hook_test.clickKeyboardFIFO.writeAddr].state = keyState;
                    hook_test.clickKeyboardFIFO.data[hook_test.clickKeyboardFIFO.writeAddr].row = curKeyRow;
                    hook_test.clickKeyboardFIFO.data[hook_test.clickKeyboardFIFO.writeAddr].col = curKeyCol;
                    hook_test.clickKeyboardFIFO.writeAddr++;
                    hook_test.clickKeyboardFIFO.writeAddr %= hook_test.MAX_PROG_STEP;
                }
                else
                {
                    // Uri defines ==, so this compares the two addresses rather than the object
                    // references.
                    if(CurPage == new Uri("UserControl/KeyboardProg2.xaml", UriKind.Relative))//点击键盘图标
                    {
                        if (parm_arr[0] == "1")//点下
                        {
                            ProgModeViewModel.Instance.IsTipShow = true;
                        }
                        else//点上
                        {
                            ProgModeViewModel.Instance.IsTipShow = false;
                        }
                    }
                }
            }
        }
        public byte KeyDelay
        {
            get
            {
                return keyDelay;
            }
            set
            {
                keyDelay = value;
                OnPropertyChanged("KeyDelay");
            }
        }
        /// <summary>
        /// Reads the last character of RomVer: "1" puts the Fn overlay at the 481 position, and any
        /// other value puts it at 528. An empty RomVer makes Substring throw.
        /// </summary>
        public Thickness FnMargin
        {
            get 
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "1")
                {
                    return thick_extra;
                }
                else
                {
                    return thick_normal;
                }
            }
        }
        /// <summary>
        /// Mirrors FnMargin, so Fn and Alt always get opposite positions for the same RomVer.
        /// </summary>
        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "1")
                {
                    return thick_normal;
                }
                else
                {
                    return thick_extra;
                }
            }
        }
        public Thickness SelectorLocation
        {
            get
            {
                return selectorLocation;
            }
            set
            {
                selectorLocation = value;
                OnPropertyChanged("SelectorLocation");
            }
        }
        public Visibility SelectorVisible
        {
            get
            {
                return selectorVisible;
            }
            set
            {
                selectorVisible = value;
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
        string[] key_text_arr = new string[4];
        /// <summary>
        /// Returns the same four-slot array on every read, refilled each time. An active layer key
        /// shows the key label found at its row and column; an inactive slot gets the placeholder
        /// text.
        /// </summary>
        public string[] LayerKeyText
        {
            get
            {
                for (int i = 0; i < 4; i++)
                {
                    if (NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                    {
                        int row = NavigationViewModel.Instance.layer_key[i].row, col = NavigationViewModel.Instance.layer_key[i].col;
                        key_text_arr[i] = KeyList.keyStr[row, col].ToString();
                    }
                    else
                    {
                        key_text_arr[i] = "无";
                    }
                }
                return key_text_arr;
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
        /// The parameter must be a Grid whose children are all ProgKeyboardButton; any other child
        /// makes kb null and the indexing throws. If two buttons share an AppRow/AppCol, the later
        /// one wins. Keys are painted only once a table is loaded, then OPEN enables the page.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)//初始化
        {
            pkb = new ProgKeyboardButton[6,21];
            foreach (var child in (parameter as Grid).Children)
            {
                var kb = child as ProgKeyboardButton;
                pkb[kb.AppRow, kb.AppCol] = kb;
            }
            if(NavigationViewModel.Instance.fullKeyProg != null)
                ReloadAllKeys();
            
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Closes any sub-page, drops the selection and selector, and hides all program flags. It
        /// relies on pkb from LoadedCmd_Execute because ProgFlagClear reads it. The SUB_CLOSE_OVER
        /// page command also routes here.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)//清空重置
        {
            if(CurPage != null)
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
            OnPropertyChanged("IsEnabled");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// The parameter must be a string naming a FullKeyProgPageCmd member, in any letter case; a
        /// name that matches no member makes Enum.Parse throw.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), (string)parameter, true))
            {
                case FullKeyProgPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case FullKeyProgPageCmd.LOCK:
                    {
                        // Both LOCK and RESET act on the last key picked in KeyCmd_Execute, then
                        // send SELECTOR_RETURN to the page command.
                        LockByRowCol(Instance.curPhyRow, Instance.curPhyCol);
                        PageCmd.Execute("SELECTOR_RETURN");
                    }
                    break;
                // Ends a lock or reset, or any dismissal of the selector, by hiding the ring and
                // unselecting the key.
                case FullKeyProgPageCmd.SELECTOR_RETURN:
                    SelectorHide();
                    if (curKey != null)
                        curKey.IsSelected = false;
                    break;
                case FullKeyProgPageCmd.RESET:
                    {
                        ResetKey(Instance.curPhyRow, Instance.curPhyCol);
                        PageCmd.Execute("SELECTOR_RETURN");
                    }
                    break;
                // Opening any settings sub-page hides the selector, but the picked key stays
                // selected so it remains marked.
                case FullKeyProgPageCmd.MOD:
                    CurPage = new Uri("UserControl/KeyboardMod.xaml", UriKind.Relative);
                    SelectorHide();
                    break;
                case FullKeyProgPageCmd.PROG:
                    CurPage = new Uri("UserControl/KeyboardProg2.xaml", UriKind.Relative);
                    SelectorHide();
                    break;
                case FullKeyProgPageCmd.MEDIA:
                    CurPage = new Uri("UserControl/KeyboardMedia.xaml", UriKind.Relative);
                    SelectorHide();
                    break;
                case FullKeyProgPageCmd.SUB_CLOSE_OVER:
                    UnloadedCmd_Execute(null);
                    break;
                default:
                    break;
            }
        }
        private RelayCommand keyCmd;
        public RelayCommand KeyCmd { get => keyCmd;set => keyCmd = value; }
        private RelayCommand memCmd;
        public RelayCommand MemCmd { get => memCmd; set => memCmd = value; }
        private RelayCommand keyLayerCmd;
        public RelayCommand KeyLayerCmd { get => keyLayerCmd; set => keyLayerCmd = value; }
        /// <summary>
        /// Acts only while no sub-page is open, and only on a Normal-style button that is already
        /// selected. It records the key's physical position and centres the selector ring on it.
        /// </summary>
        public void KeyCmd_Execute(object parameter)//单键配置初始化
        {
            if (CurPage == null)
            {
                if ((parameter as ProgKeyboardButton).CurStyle == RenraDex.UserControl.KeyStyle.Normal && (parameter as ProgKeyboardButton).IsSelected)
                {
                    curKey = parameter as ProgKeyboardButton;
                    curPhyRow = curKey.PhyRow;
                    curPhyCol = curKey.PhyCol;

                    // Key centre plus a (50, 28) offset, minus 95 on each axis. For example,
                    // Margin (100, 60) and size 40×40 give left 100+20+50-95 = 75 and top
                    // 60+20+28-95 = 13.
                    SelectorLocation = new Thickness(curKey.Margin.Left + curKey.Width / 2 + 50 - 95, curKey.Margin.Top + curKey.Height / 2 + 28 - 95, 0, 0);
                    SelectorShow();
                }
            }
        }
        /// <summary>
        /// Converts the parameter to the layer slot index, clears any key selection, and opens the
        /// layer sub-page.
        /// </summary>
        public void KeyLayerCmd_Execute(object parameter)
        {
            SelectorHide();
            if (curKey != null)
                curKey.IsSelected = false;
            cur_layer_key_index = Convert.ToInt32(parameter);
            CurPage = new Uri("UserControl/KeyboardLayer.xaml", UriKind.Relative);
        }
        /// <summary>
        /// Accepts either "memN" or a bare digit "N". Memories 0 and 1 swap the active table to the
        /// first or second stored table and repaint every key. Memories 2 and 3 only record the
        /// number, with no table swap or repaint.
        /// </summary>
        public void MemCmd_Execute(object parameter)
        {
            CurPage = null;
            SelectorHide();
            KeySelectedClear();
            string temp_str = parameter.ToString();
            switch (temp_str)
            {
                case "mem0":
                case "0":
                    {
                        NavigationViewModel.Instance.devCfg.keyMemNum = 0;
                        NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                        ReloadAllKeys();
                    }
                    break;
                case "mem1":
                case "1":
                    {
                        NavigationViewModel.Instance.devCfg.keyMemNum = 1;
                        NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                        ReloadAllKeys();
                    }
                    break;
                case "mem2":
                case "2":
                    {
                        NavigationViewModel.Instance.devCfg.keyMemNum = 2;
                    }
                    break;
                case "mem3":
                case "3":
                    {
                        NavigationViewModel.Instance.devCfg.keyMemNum = 3;
                    }
                    break;
                default:
                    break;
            }
            // The "memN" forms, and any unmatched string longer than one character, bump
            // newTaskID. Single-character parameters instead refresh IsLayerKeyChecked.
            if (parameter.ToString().Length > 1)
                NavigationViewModel.Instance.newTaskID++;
            else
                OnPropertyChanged("IsLayerKeyChecked");
        }
        /// <summary>
        /// Sets the visibility only when it changes, so PropertyChanged fires only on a real
        /// change; SelectorHide does the same.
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
        /// Does nothing while no device is connected (conn_index is -1). Otherwise it flips the
        /// key's locked flag between 0x00 and 0x01 and mirrors the result on the button. Any other
        /// stored value is left as it is but still sent.
        /// </summary>
        private void LockByRowCol(byte phyRow ,byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                var fastConn = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index];
                MainWindowViewModel.Instance.EnabledLevel--;
                byte appRow = phyRow, appCol=phyCol;
                PhyToApp(ref appRow, ref appCol);
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0x01)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0x00;
                    pkb[appRow, appCol].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0x00)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0x01;
                    pkb[appRow, appCol].IsLocked = true;
                }
                // Report bytes 0–2 are 0x08, 0x03 and sub-code 0x00, followed by row, column and
                // the lock flag shifted into the high nibble: locked 1 sends 0x10, and 0 sends
                // 0x00.
                fastConn.hidDev.sendBuf.data[fastConn.hidDev.sendBuf.writeAddr, 0x00] = 0x08;
                fastConn.hidDev.sendBuf.data[fastConn.hidDev.sendBuf.writeAddr, 0x01] = 0x03;
                fastConn.hidDev.sendBuf.data[fastConn.hidDev.sendBuf.writeAddr, 0x02] = 0x00;
                fastConn.hidDev.sendBuf.data[fastConn.hidDev.sendBuf.writeAddr, 0x04] = phyCol;
                fastConn.hidDev.sendBuf.data[fastConn.hidDev.sendBuf.writeAddr, 0x03] = phyRow;
                fastConn.hidDev.sendBuf.data[fastConn.hidDev.sendBuf.writeAddr, 0x05] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked << 4);
                fastConn.hidDev.sendBuf.writeAddr++;
                // The send ring has 512 slots, so a write at slot 511 moves the write slot back to
                // 0.
                fastConn.hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Clears the modifier settings and points the remapped key at the button's own
        /// AppRow/AppCol. That button must exist in pkb, or the lookup throws.
        /// </summary>
        public void Key_ModReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.interval = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode = 0;
            byte appRow = phyRow, appCol = phyCol;
            PhyToApp(ref appRow, ref appCol);
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyCol = pkb[appRow, appCol].AppCol;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyRow = pkb[appRow, appCol].AppRow;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseButton = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseWheel = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseX = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseY = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.type = 0;
        }
        /// <summary>
        /// Leaves an empty program: zero steps with null step arrays, no repeat, and a repeat delay
        /// of 30.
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
        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 1;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.is_up_clear = 0;
        }
        /// <summary>
        /// Needs a connected device. It sets the key back to mode 0x00, unlocked, with default
        /// modifier, program and media settings. It then recomputes the total step count, queues a
        /// report with sub-code 0x01, and repaints the key.
        /// </summary>
        public void ResetKey(byte phyRow, byte phyCol)//点单个配置栏位的模式触发逻辑
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                var fastConn = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index];
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode = 0x00;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0x00;
                Key_ModReset(phyRow, phyCol);
                Key_ProgReset(phyRow, phyCol);
                Key_MediaReset(phyRow, phyCol);
                ushort All_step = UpdateAllStep();
                // The total travels little-endian in bytes 0x12 and 0x13: 300 is sent as 0x2C and
                // then 0x01.
                fastConn.hidDev.sendBuf.data[fastConn.hidDev.sendBuf.writeAddr, 0x12] = (byte)(All_step & 0xff);
                fastConn.hidDev.sendBuf.data[fastConn.hidDev.sendBuf.writeAddr, 0x13] = (byte)(All_step >> 8);
                fastConn.hidDev.sendBuf.data[fastConn.hidDev.sendBuf.writeAddr, 0x00] = 0x08;
                fastConn.hidDev.sendBuf.data[fastConn.hidDev.sendBuf.writeAddr, 0x01] = 0x03;
                fastConn.hidDev.sendBuf.data[fastConn.hidDev.sendBuf.writeAddr, 0x02] = 0x01;
                fastConn.hidDev.sendBuf.data[fastConn.hidDev.sendBuf.writeAddr, 0x04] = phyCol;
                fastConn.hidDev.sendBuf.data[fastConn.hidDev.sendBuf.writeAddr, 0x03] = phyRow;
                fastConn.hidDev.sendBuf.writeAddr++;
                fastConn.hidDev.sendBuf.writeAddr %= 512;
                ReloadKey(phyRow, phyCol);
            }
        }
        /// <summary>
        /// Adds up the program step counts of every key in program mode (0x01) across the 6×17
        /// physical grid and stores the total in the table. Because the total is a ushort, a sum
        /// above 65535 wraps.
        /// </summary>
        public ushort UpdateAllStep()
        {
            ushort All = 0;
            for (int w = 0; w < 6; w++)
            {
                for (int h = 0; h < 17; h++)
                {
                    if (NavigationViewModel.Instance.fullKeyProg.key[w, h].mode == 0x01)
                    {
                        All += NavigationViewModel.Instance.fullKeyProg.key[w, h].prog.step;
                    }
                }
            }
            NavigationViewModel.Instance.fullKeyProg.allStep = All;
            return All;
        }
        /// <summary>
        /// Walks the physical 6×17 grid, not the wider 6×21 button grid, and repaints each key
        /// through ReloadKey.
        /// </summary>
        private void ReloadAllKeys()
        {
            for (byte phyRow = 0; phyRow < 6; phyRow++)
            {
                for (byte phyCol = 0; phyCol < 17; phyCol++)
                {
                    ReloadKey(phyRow, phyCol);
                }
            }
        }
        /// <summary>
        /// Unselects every button; empty cells are skipped. pkb must already exist.
        /// </summary>
        public void KeySelectedClear()
        {
            for (int w = 0; w < 6; w++)
            {
                for (int h = 0; h < 21; h++)
                {
                    if (pkb[w, h] != null)
                    {
                        pkb[w, h].IsSelected = false;
                    }
                }
            }
        }
        /// <summary>
        /// Clears the pressed look on every button, skipping empty cells.
        /// </summary>
        public void KeyDownClear()
        {
            for (int j = 0; j < 6; j++)
            {
                for (int i = 0; i < 21; i++)
                {
                    if (pkb[j, i] != null)
                    {
                        pkb[j, i].IsKeyDown = false;
                    }                   
                }
            }
        }
        public void ProgFlagClear()
        {
            for (int w = 0; w < 6; w++)
            {
                for (int h = 0; h < 21; h++)
                {
                    if (pkb[w, h] != null)
                    {
                        pkb[w, h].ProgFlagVisible = false;
                    }                    
                }
            }
        }
        /// <summary>
        /// Shows a program flag on the button at each step's recorded row and column, for keyboard
        /// steps (type 0) only. These coordinates index pkb directly, with no PhyToApp conversion.
        /// The step arrays must hold at least step entries, and a coordinate outside 6×21 throws.
        /// </summary>
        public void ProgFlagInit(ProgKey progKey)
        {
            
            for (int i = 0; i < progKey.step; i++)
            {
                int entCol = progKey.keyCol[i];
                int entRow = progKey.keyRow[i];
                //显示程序标志
                if (progKey.type[i] == 0)
                {
                    if (pkb[entRow, entCol] != null)
                    {
                        pkb[entRow, entCol].ProgFlagVisible = true;
                    }
                }
            }
        }
        /// <summary>
        /// Repaints one button from the table. It does nothing when there is no button grid, no
        /// button at that place, or no table loaded. A locked value other than 0 or 1 leaves
        /// IsLocked unchanged.
        /// </summary>
        public void ReloadKey(byte phyRow, byte phyCol)
        {
            byte appRow = phyRow, appCol = phyCol;
            PhyToApp(ref appRow, ref appCol);//物理和逻辑匹配。
            if (pkb!=null && pkb[appRow, appCol] != null && NavigationViewModel.Instance.fullKeyProg != null)
            {
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0x01)
                {
                    pkb[appRow, appCol].IsLocked = true;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0x00)
                {
                    pkb[appRow, appCol].IsLocked = false;
                }
                var mode = NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode;
                // Key mode 0x00 picks its look from the modifier sub-mode (0 normal, 1 change, 2
                // hot); 0x01 shows it as a program key and 0x02 as a media key. Unknown values
                // leave the button's Mode as it was.
                switch (mode)
                {
                    case 0x00:
                        switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode)
                        {
                            case 0x00:
                                pkb[appRow, appCol].Mode = RenraDex.UserControl.ProgMode.Normal;
                                break;
                            case 0x01:
                                pkb[appRow, appCol].Mode = RenraDex.UserControl.ProgMode.Change;
                                break;
                            case 0x02:
                                pkb[appRow, appCol].Mode = RenraDex.UserControl.ProgMode.Hot;
                                break;
                            default:
                                break;
                        }
                        break;
                    case 0x01:
                        pkb[appRow, appCol].Mode = RenraDex.UserControl.ProgMode.Prog;
                        break;
                    case 0x02:
                        pkb[appRow, appCol].Mode = RenraDex.UserControl.ProgMode.Media;
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Takes a row and column by reference. Callers copy the physical coordinates into
        /// appRow/appCol first, then index pkb with whatever values this leaves in them.
        /// </summary>
        void PhyToApp( ref byte row, ref byte col)
        {
        }
    }
}
