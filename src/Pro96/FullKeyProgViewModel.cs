/*
 * View model for the full-key programming screen, where the on-screen keyboard edits the key table
 * shared through NavigationViewModel.Instance.fullKeyProg. LoadedCmd_Execute has to run first: it
 * fills the pkb button grid, which the reload and clear helpers then walk. A click on a key opens
 * the selector over it, and the selector's page commands either open a mode sub-page or change the
 * key. Lock and reset change the shared key table, queue a packet in the connected device's send
 * ring and redraw the button. A memory command swaps which key table is active and reloads every
 * button from it.
 */
using RenraDex.UserControl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.Pro96
{
    public class FullKeyProgViewModel : Helpers.ViewModelBase
    {
        public enum KBMode { Select = 1, Record }

        /// <summary>
        /// Backing field for the lazily created shared instance; the setter can replace it.
        /// </summary>
        private static FullKeyProgViewModel instance;
        public static FullKeyProgViewModel Instance
        {
            get
            {
                if (instance == null) instance = new FullKeyProgViewModel();
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        /// <summary>
        /// Command fed by key press and release from the on-screen keyboard; the constructor
        /// assigns it.
        /// </summary>
        private Helpers.RelayCommand keyUpDown;
        private KBMode keyMode = 0;
        /// <summary>
        /// These two positions are handed out crosswise by FnMargin and AltMargin, depending on the
        /// firmware string.
        /// </summary>
        private Thickness fnMargin = new Thickness(528, 237, 0, 0);
        private Thickness altMargin = new Thickness(481, 237, 0, 0);
        public Helpers.RelayCommand KeyUpDown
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
        /// Takes a "state,row,col" string such as "1,2,3" (state 1, row 2, column 3). It uses the
        /// hook of the first of the mod, prog or key-layer view models that has one. If a hook is
        /// found, the event is appended to that hook's click FIFO. If no hook is found and the
        /// programming sub-page is shown, only the state part is used, to toggle the tip.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            if (CurPage != null)
            {
                Hook hook = null;
                // The order of these checks sets priority: when more than one view model holds a
                // hook, the mod view model's hook is used.
                if (ModModeViewModel.Instance.hook != null) hook = ModModeViewModel.Instance.hook;
                else if (ProgModeViewModel.Instance.hook != null) hook = ProgModeViewModel.Instance.hook;
                else if (KeyLayerViewModel.Instance.hook != null) hook = KeyLayerViewModel.Instance.hook;
                string[] pos = parameter.ToString().Split(',');
                if (hook != null)
                {
                    byte state = Convert.ToByte(pos[0]);
                    byte row = Convert.ToByte(pos[1]);
                    byte col = Convert.ToByte(pos[2]);
                    // Each FIFO record stores the time since the previous event, taken from the
                    // hook's program timer, so that recorded steps keep their spacing.
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;
                    // The write index wraps at MAX_PROG_STEP. When it sits on the last slot, the
                    // increment and modulo bring it back to 0, and later writes overwrite the
                    // oldest records.
                    hook.clickKeyboardFIFO.writeAddr++;
                    hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
                }
                else if (CurPage == new Uri("/RenraDex;component/Pro96FullKeyProgram/ProgModePage.xaml", UriKind.Relative))//程序模式
                {
                    // State "1" shows the tip and returns at once; any other state hides it.
                    if (pos[0] == "1")
                    {
                        ProgModeViewModel.Instance.IsTipShow = true;
                        return;
                    }
                    ProgModeViewModel.Instance.IsTipShow = false;
                }
            }
        }
        public KBMode KeyMode
        {
            get
            {
                return keyMode;
            }
            set
            {
                keyMode = value;
            }
        }
        /// <summary>
        /// If the last character of RomVer is "1", the Fn and Alt buttons trade positions;
        /// otherwise each keeps its own margin. RomVer must not be empty, or Substring throws.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "1")
                {
                    return altMargin;
                }
                else
                {
                    return fnMargin;
                }
            }
        }
        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "1")
                {
                    return fnMargin;
                }
                else
                {
                    return altMargin;
                }
            }
        }

        private Thickness selectorLocation = new Thickness();
        private Visibility selectorVisible = Visibility.Hidden;
        /// <summary>
        /// Buttons indexed by [AppRow, AppCol], 6 rows by 19 columns. Slots with no button stay
        /// null, so every loop over the grid checks for null.
        /// </summary>
        public ProgKeyboardButton[,] pkb;
        /// <summary>
        /// Key the selector was last opened for. It stays set after the selector closes, so later
        /// commands can still deselect it.
        /// </summary>
        public ProgKeyboardButton curKey;
        /// <summary>
        /// Physical position of curKey, read by the LOCK and RESET page commands.
        /// </summary>
        public byte curPhyRow;
        public byte curPhyCol;
        /// <summary>
        /// Index of the layer key chosen through KeyLayerCmd; -1 until one is chosen.
        /// </summary>
        public int cur_layer_key_index = -1;
        /// <summary>
        /// One reused array is returned by LayerKeyText, so each read overwrites the contents a
        /// caller got earlier.
        /// </summary>
        private string[] layerKeyText = new string[4];

        /// <summary>
        /// Wires the four commands to their handlers; the page bindings read them through the
        /// properties.
        /// </summary>
        public FullKeyProgViewModel()
        {
            KeyLayerCmd = new Helpers.RelayCommand(KeyLayerCmd_Execute);
            MemCmd = new Helpers.RelayCommand(MemCmd_Execute);
            KeyCmd = new Helpers.RelayCommand(KeyCmd_Execute);
            KeyUpDown = new Helpers.RelayCommand(KeyUpDown_Execute);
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
                RaisePropertyChanged("SelectorLocation");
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
                RaisePropertyChanged("SelectorVisible");
            }
        }
        public byte KeyMemNum
        {
            get
            {
                // Index of the active memory, which MemCmd_Execute writes; it only reaches the UI
                // when KeyMemNum is raised.
                return NavigationViewModel.Instance.devCfg.keyMemNum;
            }
        }
        /// <summary>
        /// Rebuilt on every read from the four layer_key entries. An active entry shows the key
        /// label at its row and column in KeyList.keyStr; an inactive entry gives an empty string.
        /// </summary>
        public string[] LayerKeyText
        {
            get
            {
                for (int i = 0; i < 4; i++)
                {
                    if (NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                    {
                        int row = NavigationViewModel.Instance.layer_key[i].row;
                        int col = NavigationViewModel.Instance.layer_key[i].col;
                        layerKeyText[i] = KeyList.keyStr[row, col].ToString();
                    }
                    else
                    {
                        layerKeyText[i] = string.Empty;
                    }
                }
                return layerKeyText;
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
        /// The parameter must be the Grid holding the keyboard, and every child must be a
        /// ProgKeyboardButton, or the foreach cast throws. Each button goes into the slot named by
        /// its own AppRow and AppCol.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            pkb = new ProgKeyboardButton[6, 19];
            var grid = parameter as Grid;
            foreach (ProgKeyboardButton b in grid.Children)
            {
                pkb[b.AppRow, b.AppCol] = b;
            }
            // Buttons are filled from the key table only once one is loaded; then OPEN enables the
            // page.
            if (NavigationViewModel.Instance.fullKeyProg != null)
            {
                KeyMP29ReloadAll();
            }
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Clears page and selection state when the page goes away, and is reused by
        /// SUB_CLOSE_OVER. ProgFlagClear needs pkb, so LoadedCmd_Execute must have run first. The
        /// last notice makes the layer key labels be read again.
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
            RaisePropertyChanged("LayerKeyText");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The command string is parsed case-insensitively into FullKeyProgPageCmd, so "open"
            // and "OPEN" match the same case. A string that is not a member makes Enum.Parse
            // throw.
            switch (((FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), (string)parameter, true)))
            {
                case FullKeyProgPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case FullKeyProgPageCmd.LOCK:
                    // Lock and reset use the singleton's stored physical row and column from the
                    // last key click, then close the selector through the same command path.
                    KeyLock(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case FullKeyProgPageCmd.SELECTOR_RETURN:

                    SelectorClose();
                    if (curKey != null)
                    {
                        curKey.IsSelected = false;
                    }
                    break;
                case FullKeyProgPageCmd.RESET:
                    ResetKey(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case FullKeyProgPageCmd.MOD:
                    // The three mode commands show a sub-page and hide the selector, but leave the
                    // key selected, so the sub-page can still use curKey.
                    CurPage = new Uri("/RenraDex;component/Pro96FullKeyProgram/ModModePage.xaml", UriKind.Relative);
                    SelectorClose();
                    break;
                case FullKeyProgPageCmd.PROG:
                    CurPage = new Uri("/RenraDex;component/Pro96FullKeyProgram/ProgModePage.xaml", UriKind.Relative);
                    SelectorClose();
                    break;
                case FullKeyProgPageCmd.MEDIA:
                    CurPage = new Uri("/RenraDex;component/Pro96FullKeyProgram/MediaModePage.xaml", UriKind.Relative);
                    SelectorClose();
                    break;
                case FullKeyProgPageCmd.SUB_CLOSE_OVER:
                    UnloadedCmd_Execute(null);
                    break;
            }
        }
        public Helpers.RelayCommand KeyCmd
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
        public Helpers.RelayCommand MemCmd
        {
            get
            {
                return memCmd;
            }
            set
            {
                memCmd = value;
            }
        }
        public Helpers.RelayCommand KeyLayerCmd
        {
            get
            {
                return keyLayerCmd;
            }
            set
            {
                keyLayerCmd = value;
            }
        }

        public void KeyCmd_Execute(object parameter)
        {
            if (CurPage == null)
            {
                // The selector opens only when no sub-page is shown, the key uses the Normal style and the
                // click left it selected.
                if ((parameter as ProgKeyboardButton).CurStyle == KeyStyle.Normal)
                {
                    if ((parameter as ProgKeyboardButton).IsSelected == true)
                    {
                        curKey = parameter as ProgKeyboardButton;
                        curPhyRow = curKey.PhyRow;
                        curPhyCol = curKey.PhyCol;
                        // Places the selector from the key's centre. For example, a key at margin
                        // (100, 50) of size 40 by 40 gives a left of 100 + 20 + 50 - 95 = 75 and a
                        // top of 50 + 20 + 28 - 95 = 3.
                        SelectorLocation = new Thickness(curKey.Margin.Left + curKey.Width / 2 + 50 - 95, curKey.Margin.Top + curKey.Height / 2 + 28 - 95, 0, 0);
                        SelectorOpen();
                    }
                }
            }
        }
        /// <summary>
        /// The parameter is converted to an int layer key index before the key layer page opens;
        /// the selector is closed and the current key deselected first.
        /// </summary>
        public void KeyLayerCmd_Execute(object parameter)
        {
            SelectorClose();
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            cur_layer_key_index = Convert.ToInt32(parameter);
            CurPage = new Uri("/RenraDex;component/Pro96FullKeyProgram/KeyLayerPage.xaml", UriKind.Relative);
        }
        /// <summary>
        /// Shuts any sub-page, hides the selector and clears every selection before switching
        /// memory. Only M1/"4800" and M2/"1" point fullKeyProg at another table and reload the
        /// buttons. S1 and S2 only store the index.
        /// </summary>
        public void MemCmd_Execute(object parameter)
        {
            CurPage = null;
            SelectorClose();
            KeySelectedClear();
            switch (parameter.ToString())
            {
                case "M1":
                case "4800":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 0;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                    KeyMP29ReloadAll();
                    break;
                case "M2":
                case "1":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 1;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                    KeyMP29ReloadAll();
                    break;
                case "S1":
                case "2000":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 2;
                    break;
                case "S2":
                case "1900S":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 3;
                    break;
            }
            // The choice between the two updates depends on the length of the parameter text, not
            // on which case matched. "M1" has length 2, so it bumps newTaskID and raises no
            // KeyMemNum notice. "1" has length 1, so it raises KeyMemNum.
            if (parameter.ToString().Length > 1)
            {
                NavigationViewModel.Instance.newTaskID++;
            }
            else
            {
                RaisePropertyChanged("KeyMemNum");
            }
        }
        private Helpers.RelayCommand keyCmd;
        private Helpers.RelayCommand memCmd;
        private Helpers.RelayCommand keyLayerCmd;

        private void SelectorOpen()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        private void SelectorClose()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Works only while a device is connected (conn_index not -1), and lowers
        /// MainWindowViewModel's EnabledLevel before queueing. A locked value of 1 becomes 0 and 0
        /// becomes 1. Any other value is left as it is, but is still sent.
        /// </summary>
        private void KeyLock(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                byte showRow = phyRow;
                byte showCol = phyCol;
                RowColPhyToApp(ref showRow, ref showCol);

                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                    pkb[showRow, showCol].IsLocked = false;

                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 1;
                    pkb[showRow, showCol].IsLocked = true;
                }
                // Writes one packet row at the ring's write slot: bytes 0-2 as set here, byte 3
                // the physical row, byte 4 the physical column and byte 5 the lock flag shifted
                // left by 4. A flag of 1 gives 0x10.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = phyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked << 4);
                // The send ring holds 512 rows. The index moves past the row just written and
                // wraps from 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Clears the key's mod settings. It sets the mapped row and column to the button's own
        /// AppRow and AppCol, so the key is mapped to itself.
        /// </summary>
        public void Key_ModReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.interval = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode = 0;
            byte showRow = phyRow;
            byte showCol = phyCol;
            RowColPhyToApp(ref showRow, ref showCol);
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyCol = pkb[showRow, showCol].AppCol;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyRow = pkb[showRow, showCol].AppRow;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseButton = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseWheel = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseX = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseY = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.type = 0;
        }
        /// <summary>
        /// Empties the program: step 0, repeat off with a roll delay of 30, and every per-step
        /// array set to null. Anything that reads those arrays must first check step or null.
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
        /// Sets the media settings back to index 1, with zero data and the up-clear flag off.
        /// </summary>
        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 1;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.is_up_clear = 0;
        }
        /// <summary>
        /// Needs a connection, like KeyLock. Mode and lock go to 0 before UpdateAllStep runs, so
        /// the key's old program steps are no longer counted in the total.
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
                ushort newCrc = UpdateAllStep();
                // The new step total goes in little-endian in bytes 18 and 19. A total of 300
                // (0x012C) gives 0x2C, then 0x01. The header in bytes 0-2 differs from a lock
                // packet only in byte 2.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)newCrc;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(newCrc >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = phyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                // Redraws the button from the reset table entry after the packet is queued.
                ReloadKey(phyRow, phyCol);
            }
        }
        /// <summary>
        /// Adds up prog.step for each key whose mode is 1 over physical rows 0-5 and columns 0-17.
        /// Two program keys with 10 and 25 steps give 35. The ushort total wraps past 65535. It is
        /// stored as allStep and also returned.
        /// </summary>
        public ushort UpdateAllStep()
        {
            ushort step = 0;
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 18; j++)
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
        /// <summary>
        /// Redraws physical rows 0-5 and columns 0-17 from the active key table.
        /// </summary>
        private void KeyMP29ReloadAll()
        {
            for (byte i = 0; i < 6; i++)
            {
                for (byte j = 0; j < 18; j++)
                {
                    ReloadKey(i, j);
                }
            }
        }
        /// <summary>
        /// This method and the two clear helpers after it walk the whole 6 by 19 grid, skip empty
        /// slots and need pkb to be built.
        /// </summary>
        public void KeySelectedClear()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 19; j++)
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
                for (int j = 0; j < 19; j++)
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
                for (int j = 0; j < 19; j++)
                {
                    if (pkb[i, j] != null)
                    {
                        pkb[i, j].ProgFlagVisible = false;
                    }
                }
            }
        }
        /// <summary>
        /// For each of the program's first step entries whose type is 0, marks the button at that
        /// step's row and column. The row and column index pkb directly, so they must lie within 6
        /// by 19.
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
        /// Does nothing unless the grid, the button and the key table all exist. A locked value
        /// other than 0 or 1 leaves IsLocked as it was.
        /// </summary>
        public void ReloadKey(byte phyRow, byte phyCol)
        {
            byte showRow = phyRow;
            byte showCol = phyCol;
            RowColPhyToApp(ref showRow, ref showCol);
            if (pkb != null)
            {
                if (pkb[showRow, showCol] != null)
                {
                    if (NavigationViewModel.Instance.fullKeyProg != null)
                    {
                        if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                        {
                            pkb[showRow, showCol].IsLocked = true;
                        }
                        else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                        {
                            pkb[showRow, showCol].IsLocked = false;
                        }
                        // Mode 0 takes the style from mod.mode (0 Normal, 1 Change, 2 Hot). Mode 1
                        // is Prog and mode 2 is Media. Any value not listed leaves the button's
                        // Mode unchanged.
                        switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode)
                        {
                            case 0:
                                switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode)
                                {
                                    case 0:
                                        pkb[showRow, showCol].Mode = ProgMode.Normal;
                                        break;
                                    case 1:
                                        pkb[showRow, showCol].Mode = ProgMode.Change;
                                        break;
                                    case 2:
                                        pkb[showRow, showCol].Mode = ProgMode.Hot;
                                        break;
                                }
                                break;
                            case 1:
                                pkb[showRow, showCol].Mode = ProgMode.Prog;
                                break;
                            case 2:
                                pkb[showRow, showCol].Mode = ProgMode.Media;
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The body is empty, so row and column come back unchanged, and the button grid is indexed
        /// by the same row and column as the key table.
        /// </summary>
        private void RowColPhyToApp(ref byte row, ref byte col)
        {
        }
    }
}
