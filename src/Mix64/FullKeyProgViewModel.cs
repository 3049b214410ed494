/*
 * Runs a keyboard's full-key programming page: it maps on-screen key buttons to a per-key
 * configuration table held in NavigationViewModel, shows a selector over the chosen key, and
 * switches sub-pages by setting CurPage. Loading gathers the buttons into a 6×21 grid indexed by
 * app row and column. The table is indexed by physical row and column, and KeyList.PhyToAppIndex
 * converts between the two before a button is touched. Lock, reset and import change the table,
 * refresh the affected buttons through ReloadKey, and queue a report into the connected device's
 * 512-slot circular send buffer. Key events that arrive while a recording hook exists are appended
 * to that hook's circular FIFO instead.
 */
using RenraDex.UserControl;
using Helpers;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.Mix64
{
    /// <summary>
    /// One shared object is reached through Instance, and the page commands read the selected key's
    /// coordinates from that shared object.
    /// </summary>
    public class FullKeyProgViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance; it stays null until the first read creates the object.
        /// </summary>
        private static FullKeyProgViewModel _Instance;
        private RelayCommand _KeyUpDown;
        private KBMode _KBMode;
        private RelayCommand _KeyCmd;
        private RelayCommand _MemCmd;
        private RelayCommand _KeyLayerCmd;
        /// <summary>
        /// The getter creates the object on first use. Assigning null through the setter makes the
        /// next read create a fresh one.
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
            set => _Instance = value;
        }
        /// <summary>
        /// Binds each of the four command properties to its handler so the view can invoke them as
        /// soon as the object exists.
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
            get => _KeyUpDown;
            set => _KeyUpDown = value;
        }

        /// <summary>
        /// Takes a comma-separated "state,row,col" string. It does nothing unless a sub-page is
        /// open. The hook comes from the first view model that has one, checked in the order mod,
        /// prog, then key layer.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            if (CurPage != null)
            {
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

                // The split happens before the hook check because the branch without a hook reads
                // the first field as a key name. A null parameter throws here.
                string[] s = parameter.ToString().Split(',');

                if (hook != null)
                {
                    // Each field must parse as a byte, or Convert.ToByte throws FormatException or
                    // OverflowException. For example, "1,3,7" gives state 1, row 3 and col 7.
                    byte state = Convert.ToByte(s[0]);
                    byte row = Convert.ToByte(s[1]);
                    byte col = Convert.ToByte(s[2]);

                    // Fills the FIFO slot at writeAddr with a type 0 entry, whose delay comes from
                    // the hook's progTim.GetDelay.
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;
                    // Advances and wraps the write index, so after MAX_PROG_STEP writes the index
                    // returns to 0 and the earliest slots are written over.
                    hook.clickKeyboardFIFO.writeAddr++;
                    hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
                }
                else
                {
                    // Uri equality compares the relative paths, so the tip logic runs only while
                    // the programming main page is shown.
                    if (CurPage == new Uri("Pages/Mix64/FullKeyProg/KeyProgMain.xaml", UriKind.Relative))
                    {
                        // The Fn key shows the tip and stops there. Any other key hides it.
                        if (s[0] == "Mix64_Fn")
                        {
                            ProgModeViewModel.Instance.IsTipShow = true;
                            return;
                        }
                        ProgModeViewModel.Instance.IsTipShow = false;
                    }
                }
            }
        }

        public KBMode KeyMode
        {
            get => _KBMode;
            set => _KBMode = value;
        }

        /// <summary>
        /// Fixed positions for the Fn and Alt buttons. FnMargin and AltMargin swap them while
        /// FnAltSwap is set, and they send no change notice of their own.
        /// </summary>
        private Thickness _FnMargin = new Thickness(528, 237, 0, 0);
        private Thickness _AltMargin = new Thickness(481, 237, 0, 0);
        public Thickness FnMargin
        {
            get => NavigationViewModel.Instance.FnAltSwap ? _AltMargin : _FnMargin;
        }
        public Thickness AltMargin
        {
            get => NavigationViewModel.Instance.FnAltSwap ? _FnMargin : _AltMargin;
        }
        /// <summary>
        /// Top-left position of the selector overlay. KeyCmd_Execute computes it from the chosen
        /// key's geometry.
        /// </summary>
        private Thickness _SelectorLocation;
        public Thickness SelectorLocation
        {
            get => _SelectorLocation;
            set
            {
                _SelectorLocation = value;
                OnPropertyChanged("SelectorLocation");
            }
        }
        /// <summary>
        /// Starts hidden. SelectorShow and SelectorHide change it only when the value actually
        /// differs.
        /// </summary>
        private Visibility _SelectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get => _SelectorVisible;
            set
            {
                _SelectorVisible = value;
                OnPropertyChanged("SelectorVisible");
            }
        }
        /// <summary>
        /// Reads the device configuration directly and raises no change notice when the memory
        /// number changes.
        /// </summary>
        public byte KeyMemNum
        {
            get => NavigationViewModel.Instance.devCfg.keyMemNum;
        }
        /// <summary>
        /// Button grid indexed [appRow, appCol]. It is null until LoadedCmd_Execute runs, and
        /// positions with no button stay null.
        /// </summary>
        public ProgKeyboardButton[,] pkb;
        /// <summary>
        /// Last key chosen through KeyCmd_Execute. curPhyRow and curPhyCol hold its physical
        /// coordinates for LOCK and RESET.
        /// </summary>
        public ProgKeyboardButton curKey;
        public byte curPhyRow;
        public byte curPhyCol;
        /// <summary>
        /// Layer key index passed to KeyLayerCmd_Execute. It is -1 until that command first runs.
        /// </summary>
        public int cur_layer_key_index = -1;
        /// <summary>
        /// Reused buffer: LayerKeyText rewrites and returns this same array on every read.
        /// </summary>
        private string[] str = new string[4];
        public string[] LayerKeyText
        {
            get
            {
                // Fills one entry per layer key, four in all. An active key shows its
                // KeyList.keyStr text, looked up one row down: a layer key at row 2, col 5 reads
                // keyStr[3, 5]. An inactive key shows a fixed unbound label.
                for (int i = 0; i < 4; i++)
                {
                    if (NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                    {
                        int row = NavigationViewModel.Instance.layer_key[i].row + 1;
                        int col = NavigationViewModel.Instance.layer_key[i].col;
                        str[i] = KeyList.keyStr[row, col].ToString();
                    }
                    else
                    {
                        str[i] = "未绑定Layer";
                    }
                }
                return str;
            }
        }
        /// <summary>
        /// Always reports false.
        /// </summary>
        public bool IsLayerKeyChecked
        {
            get => false;
        }
        /// <summary>
        /// Select is 1, so Record is 2, and no member has the value 0.
        /// </summary>
        public enum KBMode
        {
            Select = 1,
            Record
        }
        /// <summary>
        /// The parameter must be a Grid whose children are all ProgKeyboardButton, or the foreach
        /// cast throws. Each AppRow must be below 6 and each AppCol below 21. When two buttons
        /// share a position, the later one wins. Buttons are refreshed only when a table is already
        /// loaded, and OPEN then enables the page.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            pkb = new ProgKeyboardButton[6, 21];
            foreach (ProgKeyboardButton k in (parameter as Grid).Children)
            {
                pkb[k.AppRow, k.AppCol] = k;
            }
            if (NavigationViewModel.Instance.fullKeyProg != null)
            {
                ReloadAllKey();
            }
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Also reached through SUB_CLOSE_OVER with a null parameter. ProgFlagClear indexes pkb
        /// without a null check, so the grid must already be loaded.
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
            // Makes the view reread FnMargin, so a FnAltSwap change made elsewhere is picked up.
            OnPropertyChanged("FnMargin");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Parses the string case-insensitively into FullKeyProgPageCmd, so an unknown name throws
        /// ArgumentException. Enum values with no case below do nothing.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), (string)parameter, true))
            {
                case FullKeyProgPageCmd.SELECTOR_RETURN:
                    {
                        SelectorHide();
                        if (curKey != null)
                        {
                            curKey.IsSelected = false;
                        }
                        break;
                    }
                case FullKeyProgPageCmd.OPEN:
                    {
                        IsEnabled = true;
                        break;
                    }
                case FullKeyProgPageCmd.LOCK:
                    {
                        // The coordinates come from the shared Instance, where KeyCmd_Execute
                        // stores them when it runs on that object.
                        LockKey(Instance.curPhyRow, Instance.curPhyCol);
                        // After lock or reset, the SELECTOR_RETURN page command is sent right
                        // away.
                        PageCmd.Execute("SELECTOR_RETURN");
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
                        // Each sub-page command sets CurPage, which also makes KeyUpDown_Execute
                        // start acting, and then hides the selector.
                        CurPage = new Uri("Pages/Mix64/FullKeyProg/ModMode.xaml", UriKind.Relative);
                        SelectorHide();
                        break;
                    }
                case FullKeyProgPageCmd.PROG:
                    {
                        CurPage = new Uri("Pages/Mix64/FullKeyProg/KeyProgMain.xaml", UriKind.Relative);
                        SelectorHide();
                        break;
                    }
                case FullKeyProgPageCmd.MEDIA:
                    {
                        CurPage = new Uri("Pages/Mix64/FullKeyProg/MediaMode.xaml", UriKind.Relative);
                        SelectorHide();
                        break;
                    }
                case FullKeyProgPageCmd.SUB_CLOSE_OVER:
                    {
                        UnloadedCmd_Execute(null);
                        break;
                    }
                // Saves the current memory slot to the chosen file. The second argument is true
                // here, while the import path passes false and no file name.
                case FullKeyProgPageCmd.EXPORT:
                    {
                        SaveFileDialog dialog = new SaveFileDialog() { Filter = "Progtab文件(*.tab)|*.tab" };
                        if (dialog.ShowDialog() == true)
                        {
                            NavigationViewModel.Instance.MemToBinFile((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, true, dialog.FileName);
                        }
                        break;
                    }
                case FullKeyProgPageCmd.IMPORT:
                    {
                        // Lowers EnabledLevel before the dialog opens. A cancelled dialog, a
                        // failed load, or a success with no device connected raises it again when
                        // it is negative. A success with a device connected leaves it lowered and
                        // queues the completion report.
                        MainWindowViewModel.Instance.EnabledLevel--;
                        OpenFileDialog dialog = new OpenFileDialog() { Filter = "Progtab文件(*.tab)|*.tab" };
                        if (dialog.ShowDialog() == true)
                        {
                            if (!NavigationViewModel.Instance.BinFileToMem((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, dialog.FileName))
                            {
                                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                {
                                    MainWindowViewModel.Instance.EnabledLevel++;
                                }
                            }
                            else
                            {
                                // After a successful load, calls MemToBinFile with false and no
                                // path, then refreshes every button from the table.
                                NavigationViewModel.Instance.MemToBinFile((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, false, null);
                                ReloadAllKey();
                                if (NavigationViewModel.Instance.conn_index != -1)
                                {
                                    Write_FullKeyProgOver();
                                }
                                else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                {
                                    MainWindowViewModel.Instance.EnabledLevel++;
                                }
                            }
                        }
                        else
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                MainWindowViewModel.Instance.EnabledLevel++;
                            }
                        }
                        break;
                    }
            }
        }

        public RelayCommand KeyCmd
        {
            get => _KeyCmd;
            set => _KeyCmd = value;
        }
        public RelayCommand MemCmd
        {
            get => _MemCmd;
            set => _MemCmd = value;
        }
        public RelayCommand KeyLayerCmd
        {
            get => _KeyLayerCmd;
            set => _KeyLayerCmd = value;
        }

        /// <summary>
        /// Acts only when no sub-page is open and the clicked button has style 0 and is selected.
        /// The parameter must be a ProgKeyboardButton, or the casts fail.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (CurPage == null && (int)(parameter as ProgKeyboardButton).CurStyle == 0 && (parameter as ProgKeyboardButton).IsSelected)
            {
                curKey = (parameter as ProgKeyboardButton);
                curPhyRow = curKey.PhyRow;
                curPhyCol = curKey.PhyCol;

                // Centres the selector on the key. Left is margin.Left + width/2 − 45 and top is
                // margin.Top + height/2 − 67. For example, Left 100, Width 40, Top 200 and Height
                // 40 give (75, 153).
                SelectorLocation = new Thickness(curKey.Margin.Left + curKey.Width / 2 + 50 - 95, curKey.Margin.Top + curKey.Height / 2 + 28 - 95, 0, 0);

                SelectorShow();
            }
        }
        /// <summary>
        /// Closes the selector and deselects the key before the layer page opens, so the two views
        /// are never shown together.
        /// </summary>
        public void KeyLayerCmd_Execute(object parameter)
        {
            SelectorHide();
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            // Convert.ToInt32 accepts a numeric string or a number. Text that is not numeric
            // throws before the page changes.
            cur_layer_key_index = Convert.ToInt32(parameter);
            CurPage = new Uri("Pages/Mix64/FullKeyProg/KeyLayerMode.xaml", UriKind.Relative);
        }
        /// <summary>
        /// Always closes any sub-page and the selector first. The selection is cleared only when
        /// the button grid is loaded.
        /// </summary>
        public void MemCmd_Execute(object parameter)
        {
            CurPage = null;
            SelectorHide();
            if (pkb != null) KeySelectedClear();
            switch (parameter.ToString())
            {
                // Both names select memory 0, point fullKeyProg at the M1 table, and repaint the
                // buttons. M2 does the same with memory 1.
                case "M1":
                case "数字1键":
                    {
                        NavigationViewModel.Instance.devCfg.keyMemNum = 0;
                        NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                        ReloadAllKey();
                        break;
                    }
                case "M2":
                case "数字2键":
                    {
                        NavigationViewModel.Instance.devCfg.keyMemNum = 1;
                        NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                        ReloadAllKey();
                        break;
                    }
                // M3 and M4 only set the memory number; fullKeyProg and the buttons stay as they
                // were.
                case "M3":
                case "数字3键":
                    {
                        NavigationViewModel.Instance.devCfg.keyMemNum = 2;
                        break;
                    }
                case "M4":
                case "数字4键":
                    {
                        NavigationViewModel.Instance.devCfg.keyMemNum = 3;
                        break;
                    }
            }
            // Every named case is longer than one character, for example "M1" has length 2, so
            // each of them bumps newTaskID. Only a one-character parameter raises ShowMemAlert
            // instead.
            if (parameter.ToString().Length > 1)
            {
                NavigationViewModel.Instance.newTaskID += 1;
            }
            else
            {
                OnPropertyChanged("ShowMemAlert");
            }
        }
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
        /// Does nothing without a connection. It toggles the lock between 0 and 1 in both the table
        /// and the button. Any other stored value is left unchanged, but a report is still queued.
        /// The button grid must be loaded.
        /// </summary>
        private void LockKey(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                byte appRow = phyRow, appCol = phyCol;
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

                // Report layout in the buffer slot at writeAddr: bytes 0–2 are fixed, byte 6 is
                // the row, byte 7 is the col, and byte 8 is the lock value shifted left by 4, so 1
                // becomes 0x10.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x01;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked << 4);
                // Moves to the next slot and wraps at 512, so index 511 goes to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Clears the key's mod settings and sets its target row and col to the button's own AppRow
        /// and AppCol, so the key maps to itself. A button must exist at that position, or the
        /// lookup throws.
        /// </summary>
        public void Key_ModReset(byte phyRow, byte phyCol)
        {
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
        /// Sets step to 0 alongside the null arrays, so ProgFlagInit's step-bounded loop never
        /// reads them. The roll delay returns to 30.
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
        /// <summary>
        /// Media resets to index 1 with data 0.
        /// </summary>
        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 1;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0;
        }
        /// <summary>
        /// Only with a connection. The key returns to mode 0 and unlocked, and its mod, prog and
        /// media parts are cleared. The total step count is then recomputed, because this key's
        /// steps no longer count.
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

                ushort num = UpdateAllStep();

                // Bytes 4–5 carry the total step count low byte first. For example, 300 gives 0x2C
                // and 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)num;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(num >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x02;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                // Runs after the report is queued, so the button shows the cleared state.
                ReloadKey(phyRow, phyCol);
            }
        }
        /// <summary>
        /// Adds up prog.step for every key in mode 1 across the 5×14 physical table and stores the
        /// sum in allStep. The sum is kept in a ushort.
        /// </summary>
        public ushort UpdateAllStep()
        {
            ushort num = 0;
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 14; j++)
                {
                    if (NavigationViewModel.Instance.fullKeyProg.key[i, j].mode == 1)
                    {
                        num += NavigationViewModel.Instance.fullKeyProg.key[i, j].prog.step;
                    }
                }
            }
            NavigationViewModel.Instance.fullKeyProg.allStep = num;
            return num;
        }
        /// <summary>
        /// Covers the 5×14 physical table. ReloadKey skips positions that have no button.
        /// </summary>
        private void ReloadAllKey()
        {
            for (byte i = 0; i < 5; i++)
            {
                for (byte j = 0; j < 14; j++)
                {
                    ReloadKey(i, j);
                }
            }
        }
        /// <summary>
        /// Visits all 6×21 slots and skips empty ones. pkb must already be loaded.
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
        /// <summary>
        /// Same walk as KeySelectedClear, resetting the pressed state instead.
        /// </summary>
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
        /// <summary>
        /// Hides every programming flag. UnloadedCmd_Execute relies on this.
        /// </summary>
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
        /// Marks the button for each type 0 step. keyRow and keyCol index pkb directly, as app
        /// coordinates. The arrays must hold at least step entries.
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
        /// Converts to app coordinates, then does nothing unless both the button and the table
        /// exist. A lock value other than 0 or 1 leaves IsLocked as it was.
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
                // Mode 0 picks Normal, Change or Hot from mod.mode 0, 1 or 2. Mode 1 is Prog and
                // mode 2 is Media. Any other value leaves the button's Mode unchanged.
                switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode)
                {
                    case 0:
                        {
                            switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode)
                            {
                                case 0:
                                    {
                                        pkb[appRow, appCol].Mode = ProgMode.Normal;
                                        break;
                                    }
                                case 1:
                                    {
                                        pkb[appRow, appCol].Mode = ProgMode.Change;
                                        break;
                                    }
                                case 2:
                                    {
                                        pkb[appRow, appCol].Mode = ProgMode.Hot;
                                        break;
                                    }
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
                }
            }
        }

        /// <summary>
        /// Queues the completion report carrying the memory number in byte 3. Callers check
        /// conn_index first, because this indexes fastConnList with it directly.
        /// </summary>
        private void Write_FullKeyProgOver()
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x05;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = NavigationViewModel.Instance.devCfg.keyMemNum;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
    }
}
