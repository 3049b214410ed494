/*
 * Backs a keyboard key-programming page: it maps the page's grid of key buttons to a 5-by-15 table
 * of per-key settings held by NavigationViewModel and keeps each button's lock state and mode in
 * step with that table. Key clicks open a selector beside the chosen key, from which the page can
 * lock, reset or open the modify, program or media subpages. Lock and reset change the shared
 * table, then queue a report in the connected device's circular send buffer. Physical coordinates
 * become button coordinates by adding one to the row, so the button array must be filled when the
 * page loads before any per-key call runs.
 */
using RenraDex.UserControl;
using Helpers;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65
{
    public class FullKeyProgViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for the shared instance; the getter creates it on first read, and the
        /// setter can replace it.
        /// </summary>
        private static FullKeyProgViewModel instance;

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

        /// <summary>
        /// Command that records key presses and releases from the on-screen keyboard; see
        /// KeyUpDown_Execute.
        /// </summary>
        private RelayCommand keyUpDown;

        private FullKeyProgViewModel.KBMode keyMode;

        private Thickness rightKeyMargin;

        private Thickness leftKeyMargin;

        private Thickness selectorLocation;

        private Visibility selectorVisible;

        /// <summary>
        /// Button grid indexed by button row and column, 6 by 21; it stays null until
        /// LoadedCmd_Execute runs, and some cells may stay null if no button claims them.
        /// </summary>
        public ProgKeyboardButton[,] pkb;

        /// <summary>
        /// Button last chosen through KeyCmd_Execute; it is unselected again when the selector
        /// closes or the page unloads.
        /// </summary>
        public ProgKeyboardButton curKey;

        /// <summary>
        /// Physical coordinates of curKey; LOCK and RESET in PageCmd_Execute read these from the
        /// shared instance.
        /// </summary>
        public byte curPhyRow;

        public byte curPhyCol;

        /// <summary>
        /// Layer key slot chosen by KeyLayerCmd_Execute; it stays -1 until that command runs.
        /// </summary>
        public int cur_layer_key_index = -1;

        private RelayCommand keyCmd;

        private RelayCommand memCmd;

        private RelayCommand keyLayerCmd;

        /// <summary>
        /// Reused four-entry buffer that LayerKeyText refills on each read.
        /// </summary>
        private string[] layerKeyText;

        public RelayCommand KeyUpDown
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

        public FullKeyProgViewModel.KBMode KeyMode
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
        /// The last character of RomVer chooses the placement: "1" puts Fn at the left margin and
        /// Alt at the right, and any other character swaps them. An empty RomVer makes Substring
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "1")
                {
                    return leftKeyMargin;
                }
                return rightKeyMargin;
            }
        }

        /// <summary>
        /// Mirror of FnMargin, so Fn and Alt always take opposite margins.
        /// </summary>
        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "1")
                {
                    return rightKeyMargin;
                }
                return leftKeyMargin;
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
                // Raises the change notice so the bound selector moves.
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

        /// <summary>
        /// Reads the shared device configuration directly, so callers that change keyMemNum must
        /// raise "KeyMemNum" themselves, as MemCmd_Execute does for one-character parameters.
        /// </summary>
        public byte KeyMemNum
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.keyMemNum;
            }
        }

        public RelayCommand KeyCmd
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

        public RelayCommand MemCmd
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

        public RelayCommand KeyLayerCmd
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

        /// <summary>
        /// Rebuilds the labels of the four layer key slots on each read. An active slot looks up
        /// its label in KeyList.keyStr at the stored row plus one, the same row shift px_Inc
        /// applies. For example, a slot at row 2, column 5 reads keyStr[3, 5]. An inactive slot
        /// gets an empty string.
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
                        layerKeyText[i] = "";
                    }
                }
                return layerKeyText;
            }
        }

        /// <summary>
        /// Constant; no state here changes it.
        /// </summary>
        public bool IsLayerKeyChecked
        {
            get
            {
                return false;
            }
        }

        public FullKeyProgViewModel()
            : base()
        {
            // Fixed margins for the Fn and Alt buttons; FnMargin and AltMargin choose between
            // them.
            rightKeyMargin = new Thickness(528.0, 237.0, 0.0, 0.0);
            leftKeyMargin = new Thickness(481.0, 237.0, 0.0, 0.0);
            selectorVisible = Visibility.Hidden;
            // Sized to match the four layer key slots read in LayerKeyText.
            layerKeyText = new string[4];
            KeyLayerCmd = new RelayCommand(KeyLayerCmd_Execute);
            MemCmd = new RelayCommand(MemCmd_Execute);
            KeyCmd = new RelayCommand(KeyCmd_Execute);
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
        }

        /// <summary>
        /// Takes a "state,row,col" string such as "1,2,7". It only acts while a subpage is open,
        /// that is, while CurPage is not null.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            if (CurPage != null)
            {
                // The first hook found is used, checked in the order modify, program, then key
                // layer.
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
                // Split before the hook test because the ProgPage branch below also reads the
                // first part.
                string[] parts = parameter.ToString().Split(',');
                if (hook != null)
                {
                    byte state = Convert.ToByte(parts[0]);
                    byte row = Convert.ToByte(parts[1]);
                    byte col = Convert.ToByte(parts[2]);
                    // Appends one entry, with type 0 and the delay from progTim, at the FIFO write
                    // position. The position then wraps at MAX_PROG_STEP, so once the FIFO is full
                    // the oldest slots are overwritten.
                    hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].type = 0;
                    hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                    hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].state = state;
                    hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].row = row;
                    hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].col = col;
                    hook.clickKeyboardFIFO.writeAddr++;
                    hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
                }
                else if (CurPage == new Uri("Keyboard/Mon65/ProgPage.xaml", UriKind.Relative))
                {
                    if (parts[0] == "1")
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

        /// <summary>
        /// Receives the Grid that holds the buttons and files each child under its own AppRow and
        /// AppCol. A child that is not a ProgKeyboardButton makes the foreach cast throw. Two
        /// buttons with the same coordinates leave the later one in the array.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            pkb = new ProgKeyboardButton[6, 21];
            foreach (ProgKeyboardButton progKeyboardButton in (parameter as Grid).Children)
            {
                pkb[(int)progKeyboardButton.AppRow, (int)progKeyboardButton.AppCol] = progKeyboardButton;
            }
            // Refreshes every button from the table only once a table exists; ReloadKey would skip
            // all keys anyway if it were null.
            if (NavigationViewModel.Instance.fullKeyProg != null)
            {
                Exs_Update();
            }
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Closes any subpage, clears the selection and selector, and hides all program flags.
        /// ProgFlagClear indexes pkb, so this needs LoadedCmd_Execute to have run first.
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
            OnPropertyChanged("");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The parameter is parsed as a FullKeyProgPageCmd name, ignoring case; a string that
        /// matches no name makes Enum.Parse throw ArgumentException.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), (string)parameter, true))
            {
                case FullKeyProgPageCmd.OPEN:
                    {
                        IsEnabled = true;
                        break;
                    }
                case FullKeyProgPageCmd.LOCK:
                    {
                        // Acts on the key chosen last through KeyCmd_Execute, then closes the
                        // selector through the command rather than by a direct call.
                        LOCK_Update(Instance.curPhyRow, Instance.curPhyCol);
                        PageCmd.Execute("SELECTOR_RETURN");
                        break;
                    }
                case FullKeyProgPageCmd.SELECTOR_RETURN:
                    {
                        HideSelector();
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
                // MOD, PROG and MEDIA each open their subpage and hide the selector, but leave
                // curKey selected.
                case FullKeyProgPageCmd.MOD:
                    {
                        CurPage = new Uri("Keyboard/Mon65/ModPage.xaml", UriKind.Relative);
                        HideSelector();
                        break;
                    }
                case FullKeyProgPageCmd.PROG:
                    {
                        CurPage = new Uri("Keyboard/Mon65/ProgPage.xaml", UriKind.Relative);
                        HideSelector();
                        break;
                    }
                case FullKeyProgPageCmd.MEDIA:
                    {
                        CurPage = new Uri("Keyboard/Mon65/MediaPage.xaml", UriKind.Relative);
                        HideSelector();
                        break;
                    }
                // Signal from a subpage that it has closed; it runs the same clean-up as unloading
                // the page.
                case FullKeyProgPageCmd.SUB_CLOSE_OVER:
                    {
                        UnloadedCmd_Execute(null);
                        break;
                    }
            }
        }

        /// <summary>
        /// Opens the selector only when no subpage is open, the button's CurStyle is 0 and the
        /// button is already selected.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (CurPage == null && (int)(parameter as ProgKeyboardButton).CurStyle == 0 && (parameter as ProgKeyboardButton).IsSelected)
            {
                curKey = (parameter as ProgKeyboardButton);
                curPhyRow = curKey.PhyRow;
                curPhyCol = curKey.PhyCol;
                // Positions the selector from the key's margin and size. For example, a 40 by 40
                // key at left 100 and top 60 gives 100 + 20 + 50 - 95 = 75 and 60 + 20 + 28 - 95 =
                // 13.
                SelectorLocation = new Thickness(curKey.Margin.Left + curKey.Width / 2.0 + 50.0 - 95.0, curKey.Margin.Top + curKey.Height / 2.0 + 28.0 - 95.0, 0.0, 0.0);
                ShowSelector();
            }
        }

        /// <summary>
        /// The parameter must convert to an int; it becomes cur_layer_key_index before the key
        /// layer page opens.
        /// </summary>
        public void KeyLayerCmd_Execute(object parameter)
        {
            HideSelector();
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            cur_layer_key_index = Convert.ToInt32(parameter);
            CurPage = new Uri("Keyboard/Mon65/KeyLayer.xaml", UriKind.Relative);
        }

        /// <summary>
        /// Switches the active key memory. The parameter is a name or its digit: "Machine" or "0",
        /// "Software" or "1", "D1" or "2", "D0" or "3".
        /// </summary>
        public void MemCmd_Execute(object parameter)
        {
            CurPage = null;
            HideSelector();
            // KeySelectedClear would fail on a null array, so it is skipped before the page has
            // loaded.
            if (pkb != null) KeySelectedClear();
            switch (parameter.ToString())
            {
                // Only slots 0 and 1 swap the shared fullKeyProg table and refresh the buttons;
                // slots 2 and 3 change keyMemNum alone.
                case "Machine":
                case "0":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 0;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                    Exs_Update();
                    break;
                case "Software":
                case "1":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 1;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                    Exs_Update();
                    break;
                case "D1":
                case "2":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 2;
                    break;
                case "D0":
                case "3":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 3;
                    break;
            }
            // Named parameters bump newTaskID, while single-digit ones only raise the KeyMemNum
            // change notice.
            if (parameter.ToString().Length > 1)
            {
                NavigationViewModel.Instance.newTaskID++;
            }
            else
            {
                OnPropertyChanged("KeyMemNum");
            }
        }

        /// <summary>
        /// ShowSelector and HideSelector set SelectorVisible only on a real change, which avoids
        /// repeated change notices.
        /// </summary>
        private void ShowSelector()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        private void HideSelector()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Toggles the lock of one physical key and queues a report, but only while a connection is
        /// chosen (conn_index is not -1). A locked value other than 0 or 1 is left as is, and the
        /// report is still queued.
        /// </summary>
        private void LOCK_Update(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel mainWindow = MainWindowViewModel.Instance;
                // Lowers the main window's EnabledLevel before the report is queued.
                mainWindow.EnabledLevel--;
                byte appRow = phyRow;
                byte appCol = phyCol;
                px_Inc(ref appRow, ref appCol);
                if (NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].locked == 1)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].locked = 0;
                    pkb[(int)appRow, (int)appCol].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].locked == 0)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].locked = 1;
                    pkb[(int)appRow, (int)appCol].IsLocked = true;
                }
                // Fills the current send slot: bytes 0 to 2 are the fixed values 8, 3 and 0, byte
                // 3 is the row and byte 4 the column.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] =  8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] =  3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] =  0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = phyRow;
                // The lock flag is shifted into the high nibble, so locked 1 sends 16 and locked 0
                // sends 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].locked << 4);
                // Moves to the next slot, wrapping at 512.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Restores a key's modify settings to their defaults. The target is the button's own
        /// AppRow and AppCol, so the key maps to itself. This needs the pkb cell for the key to
        /// exist.
        /// </summary>
        public void Key_ModReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.interval = 0;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.mode = 0;
            byte appRow = phyRow;
            byte appCol = phyCol;
            px_Inc(ref appRow, ref appCol);
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.keyCol = pkb[(int)appRow, (int)appCol].AppCol;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.keyRow = pkb[(int)appRow, (int)appCol].AppRow;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.mouseButton = 0;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.mouseWheel = 0;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.mouseX = 0;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.mouseY = 0;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.type = 0;
        }

        /// <summary>
        /// Clears a key's program. step 0 with null arrays means loops bounded by step, such as
        /// ProgFlagInit, never read the arrays.
        /// </summary>
        public void Key_ProgReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.isRoll = 0;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.rollDelay = 30;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.step = 0;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.interval = null;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.keyCol = null;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.keyRow = null;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.mouseButton = null;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.status = null;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.type = null;
        }

        /// <summary>
        /// Restores the media settings to index 1 with no data and no clear-on-release.
        /// </summary>
        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].media.index = 1;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].media.data = 0;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].media.is_up_clear = 0;
        }

        /// <summary>
        /// Resets one physical key to plain mode and queues a reset report; nothing happens without
        /// a connection.
        /// </summary>
        public void ResetKey(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel mainWindow = MainWindowViewModel.Instance;
                mainWindow.EnabledLevel--;
                // The key's mode must be 0 before UpdateAllStep runs, so the new total leaves out
                // this key's old program steps.
                NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mode = 0;
                NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].locked = 0;
                Key_ModReset(phyRow, phyCol);
                Key_ProgReset(phyRow, phyCol);
                Key_MediaReset(phyRow, phyCol);
                ushort allStep = UpdateAllStep();
                // Writes the total as two bytes, low byte first. For example, 300 gives 44 in byte
                // 18 and 1 in byte 19.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)allStep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(allStep >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] =  8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] =  3;
                // Byte 2 is 1 here, against 0 in LOCK_Update's report.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] =  1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = phyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                // Refreshes the button last, once the table holds the reset values.
                ReloadKey(phyRow, phyCol);
            }
        }

        /// <summary>
        /// Sums the program step counts of every key in program mode (mode 1) over the 5-by-15
        /// physical table. It stores the total in fullKeyProg.allStep and returns it. Keys in other
        /// modes add nothing, even if they still hold a step count. The ushort sum wraps past 65535
        /// unless checked arithmetic is on.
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

        /// <summary>
        /// Refreshes every physical key, so all 75 buttons show the lock and mode in the current
        /// table.
        /// </summary>
        private void Exs_Update()
        {
            for (byte row = 0; row < 5; row++)
            {
                for (byte col = 0; col < 15; col++)
                {
                    ReloadKey(row, col);
                }
            }
        }

        /// <summary>
        /// KeySelectedClear, KeyDownClear and ProgFlagClear each walk the whole 6-by-21 array and
        /// skip empty cells. They need pkb to be filled first.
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
        /// Marks each button pressed in a program; only steps of type 0 set a flag. The stored
        /// keyRow and keyCol index pkb directly, without px_Inc, because Key_ModReset and the
        /// recorder store button coordinates.
        /// </summary>
        public void ProgFlagInit(ProgKey progKey)
        {
            for (int i = 0; i < progKey.step; i++)
            {
                int col = (int)progKey.keyCol[i];
                int row = (int)progKey.keyRow[i];
                if ((int)progKey.type[i] == 0 && pkb[row, col] != null)
                {
                    pkb[row, col].ProgFlagVisible = true;
                }
            }
        }

        /// <summary>
        /// Copies one physical key's lock state and mode onto its button. It does nothing when the
        /// array, the button or the table is missing. Lock values other than 0 or 1, and mode
        /// values outside the cases below, leave the button's current state unchanged.
        /// </summary>
        public void ReloadKey(byte phyRow, byte phyCol)
        {
            byte appRow = phyRow;
            byte appCol = phyCol;
            px_Inc(ref appRow, ref appCol);
            if (pkb != null && pkb[(int)appRow, (int)appCol] != null && NavigationViewModel.Instance.fullKeyProg != null)
            {
                if (NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].locked == 1)
                {
                    pkb[(int)appRow, (int)appCol].IsLocked = true;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].locked == 0)
                {
                    pkb[(int)appRow, (int)appCol].IsLocked = false;
                }
                // Mode 0 keys take their display from the modify sub-mode: 0 is Normal, 1 is
                // Change and 2 is Hot. Mode 1 shows Prog and mode 2 shows Media.
                switch (NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mode)
                {
                    case 0:
                        switch (NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.mode)
                        {
                            case 0:
                                {
                                    pkb[(int)appRow, (int)appCol].Mode = ProgMode.Normal;
                                    break;
                                }
                            case 1:
                                {
                                    pkb[(int)appRow, (int)appCol].Mode = ProgMode.Change;
                                    break;
                                }
                            case 2:
                                {
                                    pkb[(int)appRow, (int)appCol].Mode = ProgMode.Hot;
                                    break;
                                }
                        }
                        break;
                    case 1:
                        {
                            pkb[(int)appRow, (int)appCol].Mode = ProgMode.Prog;
                            break;
                        }
                    case 2:
                        {
                            pkb[(int)appRow, (int)appCol].Mode = ProgMode.Media;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Turns physical coordinates into button coordinates by moving the row down one; the
        /// column stays as is. For example, physical (0, 3) becomes button (1, 3), so row 0 of pkb
        /// is never reached from a physical key.
        /// </summary>
        private void px_Inc(ref byte row, ref byte col)
        {
            row += 1;
        }

        /// <summary>
        /// Record takes the value 2, the next after Select.
        /// </summary>
        public enum KBMode
        {
            Select = 1,
            Record
        }
    }
}
