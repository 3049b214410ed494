/*
 * View model behind a full-keyboard key-programming page. It maps on-screen ProgKeyboardButton
 * controls to the device's key table held by NavigationViewModel and keeps the two in step.
 * Loading indexes the buttons into a 6×21 grid and repaints them from the key table. Selecting a
 * key records its physical row and column. Page commands then lock, reset or open a sub-page for
 * that key. Lock and reset change the shared key table and queue a report in the connected
 * device's send ring. The button grid must be loaded before most of the other methods run.
 */
using Helpers;
using System;
using System.Windows.Controls;
using System.Windows;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.GD64S
{
    public class FullKeyProgViewModel : ViewModelBase
    {
        #region singleton
        /// <summary>
        /// Lazily created on the first read of Instance. The setter can replace it, so other code
        /// reading Instance sees the replacement.
        /// </summary>
        static FullKeyProgViewModel _instance;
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
        #endregion
        /// <summary>
        /// Two fixed positions that FnMargin and AltMargin hand out, swapped when the firmware
        /// version ends in a particular character.
        /// </summary>
        Thickness FnTmpMargin = new Thickness(528, 237, 0, 0);
        Thickness AltTmpMargin = new Thickness(481, 237, 0, 0);
        public RelayCommand KeyUpDown { get; set; }
        /// <summary>
        /// Parameter is a "state,row,col" text such as "1,2,5". While some hook is active, the key
        /// event is appended to that hook's recording queue. Otherwise, on the programming
        /// sub-page, the first field only toggles the programming tip.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            if (CurPage != null)
            {
                // Takes the first non-null hook in this fixed order: mod mode, then prog mode,
                // then key layer. A later hook is used only when every earlier one is null.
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
                // A parameter with fewer than three comma-separated fields makes the indexing
                // below throw once a hook exists.
                string[] tempStr = parameter.ToString().Split(new char[] { ',' });
                if (hook != null)
                {
                    // Convert.ToByte throws on text that is not a number or is outside 0–255. For
                    // "1,2,5" the values are state 1, row 2, col 5.
                    byte state = Convert.ToByte(tempStr[0]);
                    byte row = Convert.ToByte(tempStr[1]);
                    byte col = Convert.ToByte(tempStr[2]);
                    // Every entry written here has type 0. Its delay comes from the hook's program
                    // timer, so each entry holds the time since the previous recorded event as
                    // that timer reports it.
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;
                    // Advances the write index as a ring: with MAX_PROG_STEP of 100, an index of
                    // 99 becomes 100 and wraps to 0. Older entries are overwritten with no check
                    // against a read index.
                    hook.clickKeyboardFIFO.writeAddr++;
                    hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
                }
                else if(CurPage == new Uri(ObfuscatorRuntime.HiddenStrings.Get(26128), UriKind.Relative))
                {
                    // Uri's == compares by value, so a freshly built relative Uri matches the
                    // stored CurPage.
                    if (tempStr[0] == ObfuscatorRuntime.HiddenStrings.Get(19222))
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
        public KBMode KeyMode { get; set; }
        /// <summary>
        /// Select is 1, so Record is 2. The default value 0 of KeyMode is neither member.
        /// </summary>
        public enum KBMode
        {
            Select = 1,
            Record,
        }
        /// <summary>
        /// If the last character of RomVer equals the looked-up string, Fn takes the Alt position
        /// and vice versa. AltMargin mirrors this, so the two margins never coincide. An empty
        /// RomVer makes Substring throw.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == ObfuscatorRuntime.HiddenStrings.Get(19222))
                {
                    return AltTmpMargin;
                }
                else
                {
                    return FnTmpMargin;
                }
            }
        }
        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == ObfuscatorRuntime.HiddenStrings.Get(19222))
                {
                    return FnTmpMargin;
                }
                else
                {
                    return AltTmpMargin;
                }
            }
        }
        private Thickness _SelectorLocation;
        /// <summary>
        /// Raises a change notification after each assignment, even when the value is unchanged.
        /// </summary>
        public Thickness SelectorLocation
        {
            get { return _SelectorLocation; }
            set
            {
                _SelectorLocation = value;
                NotifyPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(26166));
            }
        }
        /// <summary>
        /// Starts hidden. UpdateSelectorVisible and HideSelector only assign on a real change, so
        /// they avoid redundant notifications.
        /// </summary>
        private Visibility _SelectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get { return _SelectorVisible; }
            set
            {
                _SelectorVisible = value;
                NotifyPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(21262));
            }
        }
        private void UpdateSelectorVisible()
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
        /// Indexed by the buttons' AppRow and AppCol, not by physical row and column. Key_PhyToPic
        /// converts the latter before any lookup. Stays null until LoadedCmd_Execute runs.
        /// </summary>
        public ProgKeyboardButton[,] pkb;
        public byte KeyMemNum
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.keyMemNum;
            }
        }

        /// <summary>
        /// Set from the KeyLayerCmd parameter. -1 means no layer key has been chosen yet.
        /// </summary>
        public int cur_layer_key_index = -1;
        /// <summary>
        /// One label per layer key. The getter refills this same array on every read and returns
        /// it.
        /// </summary>
        string[] _LayerKeyText = new string[4];
        public string[] LayerKeyText
        {
            get
            {
                // Exactly four layer keys are read from NavigationViewModel. Only is_actived equal
                // to 1 counts as active; any other value gets the placeholder text.
                for (int i = 0; i < 4; i++)
                {
                    if (NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                    {
                        // Adds one to the row, the same physical-to-button offset Key_PhyToPic
                        // applies, before looking up the key label.
                        int row = NavigationViewModel.Instance.layer_key[i].row + 1;
                        int col = NavigationViewModel.Instance.layer_key[i].col;
                        _LayerKeyText[i] = KeyList.keyStr[row, col].ToString();
                    }
                    else
                    {
                        _LayerKeyText[i] = ObfuscatorRuntime.HiddenStrings.Get(26202);
                    }
                }
                return _LayerKeyText;
            }
        }
        /// <summary>
        /// Always false, whatever the layer key state.
        /// </summary>
        public bool IsLayerKeyChecked
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Wires each command to its handler. Loaded, Unloaded and PageCmd handling comes through
        /// the overrides below.
        /// </summary>
        public FullKeyProgViewModel() : base()
        {
            KeyLayerCmd = new RelayCommand(KeyLayerCmd_Execute);
            MemCmd = new RelayCommand(MemCmd_Execute);
            KeyCmd = new RelayCommand(KeyCmd_Execute);
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
        }
        /// <summary>
        /// The parameter must be the Grid holding the buttons. Every child is cast to
        /// ProgKeyboardButton, so any other child type yields null and throws on AppRow. Two
        /// buttons with the same AppRow/AppCol leave the later one in the slot.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            pkb = new ProgKeyboardButton[6, 21];
            foreach (var tmp in (parameter as Grid).Children)
            {
                pkb[(tmp as ProgKeyboardButton).AppRow, (tmp as ProgKeyboardButton).AppCol] = (tmp as ProgKeyboardButton);
            }
            // Repaints only when a key table exists. Otherwise the buttons keep their default
            // look.
            if (NavigationViewModel.Instance.fullKeyProg != null)
            {
                ReloadAllKey();
            }
            // Finishes loading by running a page command named by a stored string, parsed like any
            // other PageCmd parameter.
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }
        /// <summary>
        /// Closes any sub-page, deselects and hides the current selection, and clears program
        /// markers. ProgFlagClear needs pkb, so this assumes LoadedCmd_Execute has run.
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
            NotifyPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(26216));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parses the string case-insensitively, so "lock" and "LOCK" both work. A name outside
            // FullKeyProgPageCmd makes Enum.Parse throw ArgumentException.
            switch ((FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), (string)parameter, true))
            {
                case FullKeyProgPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case FullKeyProgPageCmd.LOCK:
                    // Acts on the coordinates KeyCmd_Execute stored on the shared Instance. It
                    // then runs a follow-up page command named by a stored string.
                    LockKey(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(21394));
                    break;
                // Clears the selection without opening a page. curKey stays set, so a later LOCK
                // or RESET still targets it.
                case FullKeyProgPageCmd.SELECTOR_RETURN:
                    HideSelector();
                    if (curKey != null)
                    {
                        curKey.IsSelected = false;
                    }
                    break;
                case FullKeyProgPageCmd.RESET:
                    ResetKey(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(21394));
                    break;
                case FullKeyProgPageCmd.MOD:
                    // MOD, PROG and MEDIA each open a different relative-URI sub-page and hide the
                    // selector. KeyUpDown_Execute compares against the PROG URI.
                    CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(26254), UriKind.Relative);
                    HideSelector();
                    break;
                case FullKeyProgPageCmd.PROG:
                    CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(26128), UriKind.Relative);
                    HideSelector();
                    break;
                case FullKeyProgPageCmd.MEDIA:
                    CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(26290), UriKind.Relative);
                    HideSelector();
                    break;
                // Runs the same teardown as unloading the page.
                case FullKeyProgPageCmd.SUB_CLOSE_OVER:
                    UnloadedCmd_Execute(null);
                    break;
                default:
                    break;
            }
        }
        public RelayCommand KeyCmd { get; set; }
        public RelayCommand MemCmd { get; set; }
        public RelayCommand KeyLayerCmd { get; set; }
        public void KeyCmd_Execute(object parameter)
        {
            // A press selects a key only when no sub-page is open, the button is in the Normal
            // style, and it is already marked selected.
            if (CurPage == null && 
                (parameter as ProgKeyboardButton).CurStyle == KeyStyle.Normal && 
                (parameter as ProgKeyboardButton).IsSelected)
            {
                curKey = (parameter as ProgKeyboardButton);
                curPhyRow = curKey.PhyRow;
                curPhyCol = curKey.PhyCol;
                // Offsets the selector from the key's center. For Margin (100,200) and size 40×40:
                // Left = 100+20+50−95 = 75 and Top = 200+20+28−95 = 153.
                SelectorLocation = new Thickness(curKey.Margin.Left + curKey.Width / 2 + 50 - 95, curKey.Margin.Top + curKey.Height / 2 + 28 - 95, 0, 0);
                UpdateSelectorVisible();
            }
        }
        /// <summary>
        /// Drops any key selection before opening the layer-key sub-page. The parameter must
        /// convert to an int, which becomes cur_layer_key_index.
        /// </summary>
        public void KeyLayerCmd_Execute(object parameter)
        {
            HideSelector();
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            cur_layer_key_index = Convert.ToInt32(parameter);
            CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(26368), UriKind.Relative);
        }
        /// <summary>
        /// Each memory slot is matched by either of two accepted strings. A name matching none
        /// leaves keyMemNum unchanged, but the page, selector and key selection are still cleared.
        /// </summary>
        public void MemCmd_Execute(object parameter)
        {
            CurPage = null;
            HideSelector();
            // Iterates pkb, so this requires the button grid to be loaded.
            KeySelectedClear();
            string memName = parameter.ToString();
            if (memName == ObfuscatorRuntime.HiddenStrings.Get(26406) ||
                memName == ObfuscatorRuntime.HiddenStrings.Get(4800))
            {
                NavigationViewModel.Instance.devCfg.keyMemNum = 0;
                NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                ReloadAllKey();
            }
            else if (memName == ObfuscatorRuntime.HiddenStrings.Get(26418) ||
                memName == ObfuscatorRuntime.HiddenStrings.Get(19222))
            {
                // Only slots 0 and 1 swap in a different key table and repaint. For slots 2 and 3
                // only keyMemNum changes; fullKeyProg and the buttons stay as they were.
                NavigationViewModel.Instance.devCfg.keyMemNum = 1;
                NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                ReloadAllKey();
            }
            else if (memName == ObfuscatorRuntime.HiddenStrings.Get(26430) ||
                memName == ObfuscatorRuntime.HiddenStrings.Get(1086))
            {
                NavigationViewModel.Instance.devCfg.keyMemNum = 2;
            }
            else if (memName == ObfuscatorRuntime.HiddenStrings.Get(26450) ||
                memName == ObfuscatorRuntime.HiddenStrings.Get(19228))
            {
                NavigationViewModel.Instance.devCfg.keyMemNum = 3;
            }
            // A parameter longer than one character bumps newTaskID. A single-character one
            // instead raises a change notification under a stored property name.
            if (parameter.ToString().Length > 1)
            {
                NavigationViewModel.Instance.newTaskID++;
            }
            else
            {
                NotifyPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(26460));
            }
        }
        /// <summary>
        /// Does nothing without a connection (conn_index -1). Otherwise it toggles the key's locked
        /// flag, updates its button and queues a 6-byte report in the send ring.
        /// </summary>
        void LockKey(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                byte tempRow, tempCol;
                // Decremented once per queued report. ResetKey does the same.
                MainWindowViewModel.Instance.EnabledLevel--;
                tempRow = phyRow;
                tempCol = phyCol;
                // Only the button index is shifted. The key table and the report keep the physical
                // coordinates.
                Key_PhyToPic(ref tempRow, ref tempCol);
                // Only 0 and 1 toggle. Any other stored value leaves both the flag and the button
                // as they were, but a report is still queued.
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                    pkb[tempRow, tempCol].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 1;
                    pkb[tempRow, tempCol].IsLocked = true;
                }
                // Report layout: bytes 0–1 are 8 and 3, byte 2 is 0 for lock (ResetKey writes 1),
                // byte 3 the row and byte 4 the column.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = phyRow;
                // The flag sits in the high nibble: locked 1 sends 0x10, unlocked sends 0x00.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked << 4);
                // The send buffer is a 512-slot ring. Writing slot 511 wraps writeAddr to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Returns the key's remap data to neutral. The target key is set to the key's own button
        /// coordinates, so it maps to itself. Requires pkb to be loaded.
        /// </summary>
        public void Key_ModReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.interval = 0x00;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode = 0x00;
            byte picRow = phyRow;
            byte picCol = phyCol;
            Key_PhyToPic(ref picRow, ref picCol);
            // Stores button (App) coordinates, not physical ones, matching how ProgFlagInit
            // indexes pkb with keyRow/keyCol.
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyCol = pkb[picRow, picCol].AppCol;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyRow = pkb[picRow, picCol].AppRow;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseButton = 0x00;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseWheel = 0x00;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseX = 0x00;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseY = 0x00;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.type = 0x00;
        }
        /// <summary>
        /// Clears the recorded macro: zero steps, no repeat, and a roll delay of 30. The per-step
        /// arrays become null, so readers must rely on step being 0 before indexing them.
        /// </summary>
        public void Key_ProgReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.isRoll = 0x00;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.rollDelay = 30;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.step = 0x00;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.interval = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.keyCol = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.keyRow = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.mouseButton = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.status = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.type = null;
        }
        /// <summary>
        /// Sets the media index to 1 and its data and release-clear flag to 0.
        /// </summary>
        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 0x01;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0x00;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.is_up_clear = 0x00;
        }
        /// <summary>
        /// Runs only while connected. It restores all of the key's settings, recomputes the macro
        /// step total, queues a reset report carrying that total, then repaints the one button.
        /// </summary>
        public void ResetKey(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                ushort allStep;
                MainWindowViewModel.Instance.EnabledLevel--;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode = 0x00;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                Key_ModReset(phyRow, phyCol);
                Key_ProgReset(phyRow, phyCol);
                Key_MediaReset(phyRow, phyCol);
                // Must come after Key_ProgReset so the reset key's old steps are no longer counted
                // in the total.
                allStep = UpdateAllStep();
                // Writes the total little-endian into bytes 18–19: 300 (0x012C) becomes 0x2C then
                // 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)allStep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(allStep >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                // Command byte 1 marks reset, where LockKey writes 0. Byte 5 is not written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x01;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = phyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                // Refreshes the button from the reset key table entry.
                ReloadKey(phyRow, phyCol);
            }
        }
        /// <summary>
        /// Sums the step count of every key in mode 1 over the 5×14 physical grid and stores it in
        /// allStep. For example, two programmed keys with 10 and 25 steps give 35. The ushort sum
        /// wraps past 65535.
        /// </summary>
        public ushort UpdateAllStep()
        {
            ushort tempStep = 0;
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 14; j++)
                {
                    if (NavigationViewModel.Instance.fullKeyProg.key[i, j].mode == 1)
                    {
                        tempStep += NavigationViewModel.Instance.fullKeyProg.key[i, j].prog.step;
                    }
                }
            }
            NavigationViewModel.Instance.fullKeyProg.allStep = tempStep;
            return tempStep;
        }
        /// <summary>
        /// Covers the 5×14 physical keys. After the row shift they land in pkb rows 1–5 and columns
        /// 0–13.
        /// </summary>
        void ReloadAllKey()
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
        /// This and the next two methods walk all 6×21 button slots and skip empty ones. Each
        /// throws if pkb has not been built yet.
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
        /// Marks the buttons targeted by the macro's steps. It reads keyRow/keyCol as button
        /// coordinates with no row shift. Only type-0 steps are marked. A step of 0 touches no
        /// array, so this is the only case that works after Key_ProgReset.
        /// </summary>
        public void ProgFlagInit(ProgKey progKey)
        {
            int tempCol, tempRow;
            for (int i = 0; i < progKey.step; i++)
            {
                tempCol = progKey.keyCol[i];
                tempRow = progKey.keyRow[i];
                // A keyRow above 5 or keyCol above 20 throws IndexOutOfRangeException before the
                // null check.
                if (progKey.type[i] == 0 && pkb[tempRow, tempCol] != null)
                {
                    pkb[tempRow, tempCol].ProgFlagVisible = true;
                }
            }
        }
        /// <summary>
        /// Physical coordinates of the key last chosen with KeyCmd_Execute, read by LOCK and RESET.
        /// </summary>
        public byte curPhyRow;
        public byte curPhyCol;
        public ProgKeyboardButton curKey;
        /// <summary>
        /// Repaints one button from the key table. It does nothing before the grid is loaded, for
        /// an empty slot, or without a key table.
        /// </summary>
        public void ReloadKey(byte phyRow, byte phyCol)
        {
            byte tempRow = phyRow, tempCol = phyCol;
            Key_PhyToPic(ref tempRow, ref tempCol);

            if (pkb != null)
            {
                if (pkb[tempRow, tempCol] != null)
                {

                    if (NavigationViewModel.Instance.fullKeyProg != null)
                    {
                        // A locked value other than 0 or 1 leaves IsLocked as it was.
                        if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                        {
                            pkb[tempRow, tempCol].IsLocked = true;
                        }
                        else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                        {
                            pkb[tempRow, tempCol].IsLocked = false;
                        }
                        // Mode 0 shows the remap sub-mode: 0 is Normal, 1 Change, 2 Hot. Mode 1
                        // shows Prog and mode 2 shows Media. Unknown values leave the button's
                        // Mode unchanged.
                        switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode)
                        {
                            case 0:
                                switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode)
                                {
                                    case 0:
                                        pkb[tempRow, tempCol].Mode = ProgMode.Normal;
                                        break;
                                    case 1:
                                        pkb[tempRow, tempCol].Mode = ProgMode.Change;
                                        break;
                                    case 2:
                                        pkb[tempRow, tempCol].Mode = ProgMode.Hot;
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            case 1:
                                pkb[tempRow, tempCol].Mode = ProgMode.Prog;
                                break;
                            case 2:
                                pkb[tempRow, tempCol].Mode = ProgMode.Media;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Converts physical coordinates to button-grid ones in place by moving one row down; the
        /// column is kept. Physical (0,3) becomes pkb (1,3).
        /// </summary>
        void Key_PhyToPic(ref byte row, ref byte col)
        {
            row++;
        }
    }
}
