/*
 * Drives the Pro84 full-key programming page. It keeps a 6x19 grid of ProgKeyboardButton controls
 * and mirrors the per-key settings in NavigationViewModel.Instance.fullKeyProg onto them. The user
 * selects a key to lock or reset it, or opens a Mod, Prog or Media sub-page. Loading fills the
 * grid from the page's Grid and refreshes every physical key. KeyCmd shows a selector by the
 * chosen key and stores its physical row and column, which the LOCK and RESET page commands then
 * use. Those two change the shared model and queue a config report into the active connection's
 * 512-slot send ring.
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace RenraDex.Keyboard.Pro84
{
    public class FullKeyProgViewModel : ViewModelBase
    {
        #region Singleton
        private static FullKeyProgViewModel _instance;
        /// <summary>
        /// Lazily creates one shared instance on first read; the setter can replace it. Page
        /// commands read curPhyRow and curPhyCol through this instance.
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
        /// Selector positions for the Fn and Alt memory buttons; FnMargin and AltMargin swap them
        /// for ROM versions ending in "P".
        /// </summary>
        private Thickness _fnMargin = new Thickness(528,237,0,0);
        private Thickness _altMargin = new Thickness(481, 237, 0, 0);
        private Visibility _selectorVisible = Visibility.Hidden;
        /// <summary>
        /// Index of the layer key being edited; stays -1 until KeyLayerCmd_Execute sets it from its
        /// parameter.
        /// </summary>
        public int cur_layer_key_index = -1;
        /// <summary>
        /// Reusable buffer for LayerKeyText; every read of that property rewrites and returns this
        /// same array.
        /// </summary>
        private string[] layerKeyText = new string[4];

        /// <summary>
        /// On-screen buttons indexed by app row (0-5) and app column (0-18), filled in
        /// LoadedCmd_Execute. The helpers that touch it require Loaded to have run first.
        /// </summary>
        public ProgKeyboardButton[,] pkb;
        /// <summary>
        /// Last key chosen through KeyCmd; deselected when the selector closes or the page unloads.
        /// </summary>
        public ProgKeyboardButton curKey;
        /// <summary>
        /// Physical row and column of curKey; LOCK and RESET pass these to Lock_Key and ResetKey.
        /// </summary>
        public byte curPhyRow;
        public byte curPhyCol;

        /// <summary>
        /// Wires the four commands this class defines to their handlers.
        /// </summary>
        public FullKeyProgViewModel()
        {
            KeyLayerCmd = new RelayCommand(KeyLayerCmd_Execute);
            MemCmd = new RelayCommand(MemCmd_Execute);
            KeyCmd = new RelayCommand(KeyCmd_Execute);
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
        }

        
        #region Property
        #region KeyUpDown_Event
        private RelayCommand _keyUpDown;
        public RelayCommand KeyUpDown
        {
            get { return _keyUpDown; }
            set { _keyUpDown = value; }
        }

        /// <summary>
        /// Records one key event while a recording hook exists; otherwise it only toggles the Prog
        /// page tip. Nothing happens unless a sub-page is open (CurPage set).
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            if (CurPage != null)
            {
                Hook hook = null;
                // Hooks are checked in a fixed priority: Mod mode first, then Prog mode, then Key
                // layer. The first non-null one receives the event.
                if (ModModeViewModel.Instance.hook != null)
                {
                    hook = ModModeViewModel.Instance.hook;
                }
                else if(ProgModeViewModel.Instance.hook != null)
                {
                    hook = ProgModeViewModel.Instance.hook;
                }
                else if (KeyLayerViewModel.Instance.hook != null)
                {
                    hook = KeyLayerViewModel.Instance.hook;
                }

                // The parameter's text is split on commas. With a hook, the first three fields
                // must parse as bytes (state, row, col); for example "1,2,5" gives state 1, row 2,
                // col 5. Otherwise Convert.ToByte throws.
                string[] paras = parameter.ToString().Split(new char[] { ',' });

                if(hook != null)
                {
                    byte state = Convert.ToByte(paras[0]);
                    byte row = Convert.ToByte(paras[1]);
                    byte col = Convert.ToByte(paras[2]);
                    // Fills the FIFO slot at writeAddr with a type-0 record. It carries the
                    // elapsed delay from progTim plus the key state and position.
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;
                    // Advances the write index and wraps it at MAX_PROG_STEP. When writeAddr is
                    // one below MAX_PROG_STEP it becomes 0, and older slots are overwritten.
                    hook.clickKeyboardFIFO.writeAddr++;
                    hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
                }
                else
                {
                    // Without a hook, only the Prog sub-page reacts. A first field of exactly
                    // "Key" shows the tip; any other value hides it.
                    if (CurPage == new Uri("Pages/Keyboard_Pro84/FullKeyPage/Prog/ProgPage.xaml", UriKind.Relative))
                    {
                        if (paras[0] == "Key")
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
        #endregion

        #region Keyboard_Mode
        /// <summary>
        /// Defaults to 0, which is not a named KBMode member.
        /// </summary>
        private KBMode mode;
        public KBMode KeyMode
        {
            get { return mode; }
            set { mode = value; }
        }
        #endregion

        #region Page_Selector
        public Thickness FnMargin
        {
            get
            {
                // Reads the last character of RomVer, so RomVer must be non-empty or Substring
                // throws. A trailing "P" returns the Alt position for Fn, and the next getter does
                // the reverse.
                if(NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "P")
                {
                    return _altMargin;
                }
                return _fnMargin;
            }
        }

        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "P")
                {
                    return _fnMargin;
                }
                return _altMargin;
            }
        }

        private Thickness _selectorLocation;
        public Thickness SelectorLocation
        {
            get { return _selectorLocation; }
            set
            {
                _selectorLocation = value;

                OnPropertyChanged(nameof(SelectorLocation));
            }
        }

        public Visibility SelectorVisible
        {
            get { return _selectorVisible; }
            set
            {
                _selectorVisible = value;

                OnPropertyChanged(nameof(SelectorVisible));
            }
        }
        #endregion

        #region KeyMemNum
        /// <summary>
        /// Index of the active key memory; MemCmd_Execute sets it to 0-3.
        /// </summary>
        public byte KeyMemNum
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.keyMemNum;
            }
        }
        #endregion

        #region LayerKeyText
        /// <summary>
        /// Rebuilt on every read from the four layer_key entries. Active ones (is_actived == 1)
        /// show the key name at their row and column; all others show "Null".
        /// </summary>
        public string[] LayerKeyText
        {
            get
            {
                for (int i = 0; i < 4; i++)
                {
                    if(NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                    {
                        int row = NavigationViewModel.Instance.layer_key[i].row;
                        int col = NavigationViewModel.Instance.layer_key[i].col;
                        layerKeyText[i] = KeyList.keyStr[row, col].ToString();
                    }
                    else
                    {
                        layerKeyText[i] = "Null";
                    }
                }
                return layerKeyText;
            }
        }
        #endregion

        #region IsLayerKeyChecked
        /// <summary>
        /// Always false. Raising PropertyChanged for it makes bound controls read false again,
        /// which clears any checked state they hold.
        /// </summary>
        public bool IsLayerKeyChecked
        {
            get
            {
                return false;
            }
        }
        #endregion
        #endregion

        #region Binding Commands
        #region Loaded
        /// <summary>
        /// The parameter must be a Grid whose children are all ProgKeyboardButton, or the foreach
        /// cast throws. Each button is stored at its own AppRow and AppCol; a later child with the
        /// same position replaces an earlier one.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            pkb = new ProgKeyboardButton[6, 19];
            foreach (ProgKeyboardButton button in (parameter as Grid).Children)
            {
                pkb[button.AppRow, button.AppCol] = button;
            }
            #region Key_Loaded
            // Key visuals are refreshed only when a key set is already selected. Otherwise the
            // buttons keep their default look until MemCmd loads one.
            if (NavigationViewModel.Instance.fullKeyProg != null)
            {
                FullKey_Loaded();
            }
            #endregion

            // Sets IsEnabled after the grid is ready.
            PageCmd.Execute("OPEN");
        }
        #endregion

        #region Unloaded
        /// <summary>
        /// Returns the page to its idle state: no sub-page, no selected key, selector hidden and
        /// programming flags cleared. SUB_CLOSE_OVER also calls it with a null parameter.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if(CurPage != null)
            {
                CurPage = null;
            }
            if(curKey != null)
            {
                curKey.IsSelected = false;
            }
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
            // Dereferences pkb, so Loaded must have run before this.
            ProgFlagClear();
            OnPropertyChanged(nameof(IsLayerKeyChecked));
        }
        #endregion

        #region Page Command
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Parses the string parameter as a FullKeyProgPageCmd, ignoring case; an unknown name
        /// makes Enum.Parse throw. Values with no case do nothing.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            FullKeyProgPageCmd page = (FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), (string)parameter, true);
            switch (page)
            {
                #region Open_Close
                case FullKeyProgPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case FullKeyProgPageCmd.LOCK:
                    // Toggles the lock on the key last chosen through KeyCmd, then closes the
                    // selector through the SELECTOR_RETURN case below.
                    Lock_Key(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case FullKeyProgPageCmd.SUB_CLOSE_OVER:
                    UnloadedCmd_Execute(null);
                    break;
                #endregion
                #region Single_Click
                case FullKeyProgPageCmd.SELECTOR_RETURN:
                    SelectorVisible_Close();
                    if(curKey != null)
                    {
                        curKey.IsSelected = false;
                    }
                    break;
                case FullKeyProgPageCmd.RESET:
                    // Clears every setting of the chosen key and sends a reset report; the
                    // selector then closes the same way as for LOCK.
                    ResetKey(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case FullKeyProgPageCmd.MOD:
                    // Opening a sub-page keeps curKey selected and only hides the selector. KeyCmd
                    // ignores clicks while CurPage is set.
                    CurPage = new Uri("Pages/Keyboard_Pro84/FullKeyPage/Mod/ModPage.xaml", UriKind.Relative);
                    SelectorVisible_Close();
                    break;
                case FullKeyProgPageCmd.PROG:
                    CurPage = new Uri("Pages/Keyboard_Pro84/FullKeyPage/Prog/ProgPage.xaml", UriKind.Relative);
                    SelectorVisible_Close();
                    break;
                case FullKeyProgPageCmd.MEDIA:
                    CurPage = new Uri("Pages/Keyboard_Pro84/FullKeyPage/Media/MediaPage.xaml", UriKind.Relative);
                    SelectorVisible_Close();
                    break;
                #endregion
                default:
                    break;
            }
        }
        #endregion

        #region Command_Binding
        private RelayCommand _keyCmd;
        private RelayCommand _memCmd;
        private RelayCommand _keyLayerCmd;

        public RelayCommand KeyCmd
        {
            get { return _keyCmd; }
            set { _keyCmd = value; }
        }

        public RelayCommand MemCmd
        {
            get { return _memCmd; }
            set { _memCmd = value; }
        }

        public RelayCommand KeyLayerCmd
        {
            get { return _keyLayerCmd; }
            set { _keyLayerCmd = value; }
        }

        /// <summary>
        /// Acts only when no sub-page is open, the clicked button has Normal style and it is now
        /// selected. Deselecting clicks leave curKey and the selector as they are.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if ((CurPage == null) && ((parameter as ProgKeyboardButton).CurStyle == KeyStyle.Normal))
            {
                if ((parameter as ProgKeyboardButton).IsSelected == true)
                {
                    curKey = parameter as ProgKeyboardButton;
                    curPhyRow = curKey.PhyRow;
                    curPhyCol = curKey.PhyCol;

                    // Centres the selector on the key, then shifts it by (50, 28) and back by 95
                    // on both axes. For a key with left margin 100, width 40, top 200 and height
                    // 40, the selector goes to (75, 153).
                    SelectorLocation = new Thickness((curKey.Margin.Left + curKey.Width / 2) + 50 - 95,
                                                     (curKey.Margin.Top + curKey.Height / 2) + 28 - 95,
                                                     0,
                                                     0);

                    SelectorVisible_Active();
                }
            }
        }

        /// <summary>
        /// Closes the selector and deselects the key before opening the Key layer page. The
        /// parameter is converted to the layer-key index.
        /// </summary>
        public void KeyLayerCmd_Execute(object parameter)
        {
            SelectorVisible_Close();
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            cur_layer_key_index = Convert.ToInt32(parameter);
            CurPage = new Uri("Pages/Keyboard_Pro84/FullKeyPage/Mod/KeyLayerPage.xaml", UriKind.Relative);
        }

        /// <summary>
        /// Switches the active key memory. Beforehand it clears the sub-page, the selector and
        /// every button's selection.
        /// </summary>
        public void MemCmd_Execute(object parameter)
        {
            CurPage = null;
            SelectorVisible_Close();
            KeySelectedClear();
            switch (parameter.ToString())
            {
                // "M1"/"Fn" and "M2"/"Alt" also swap fullKeyProg to the matching stored set and
                // redraw every key. "M3" and "M4" only change keyMemNum and leave fullKeyProg and
                // the buttons as they are.
                case "M1":
                case "Fn":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 0;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                    FullKey_Loaded();
                    break;
                case "M2":
                case "Alt":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 1;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                    FullKey_Loaded();
                    break;
                case "M3":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 2;
                    break;
                case "M4":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 3;
                    break;
                default:
                    break;
            }
            // Any parameter longer than one character, including every named case ("M1" has length
            // 2), increments newTaskID. A one-character parameter only refreshes
            // IsLayerKeyChecked.
            if (parameter.ToString().Length > 1)
            {
                NavigationViewModel.Instance.newTaskID++;
            }
            else
            {
                OnPropertyChanged(nameof(IsLayerKeyChecked));
            }
        }
        #endregion
        #endregion

        #region Function
        #region Render
        private void SelectorVisible_Active()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        private void SelectorVisible_Close()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }
        #endregion
        #region Main
        /// <summary>
        /// Toggles the lock flag of the key at physical row a and column b, mirrors it on the
        /// button, and queues one config report. It does nothing while no connection is selected
        /// (conn_index == -1).
        /// </summary>
        private void Lock_Key(byte a, byte b)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Lowers the main window's enabled level before the report is queued.
                MainWindowViewModel.Instance.EnabledLevel--;
                byte appRow = a;
                byte appCol = b;
                CalKeyboardIndex(ref appRow, ref appCol);
                // Only 1 and 0 are toggled; any other stored value is left unchanged, as is the
                // button. pkb must hold a button at this position or the access throws.
                if (NavigationViewModel.Instance.fullKeyProg.key[a, b].locked == 1)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[a, b].locked = 0;
                    pkb[appRow, appCol].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[a, b].locked == 0)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[a, b].locked = 1;
                    pkb[appRow, appCol].IsLocked = true;
                }

                // The whole report is written into the row at writeAddr before the index advances:
                // bytes 0-2 hold the config ID, key command and lock task; byte 3 the row; byte 4
                // the column.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HID_ID.HID_ID_CONFIG;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)HID_CMD_CONFIG.HID_CMD_CONFIG_KEY;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)TASK_CMD_CONFIG.TASK_CMD_CONFIG_KEY_LOCKED;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = a;
                // The lock flag is sent in the high nibble, so 1 becomes 0x10 and 0 stays 0x00.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[a, b].locked << 4);
                // Moves to the next of 512 send slots, wrapping from 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Returns the Mod settings to zeros, with the key row and column taken from the key's own
        /// button. Since Loaded stores each button at its own AppRow and AppCol, this points the
        /// key back at itself.
        /// </summary>
        public void Key_ModReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.interval = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode = 0;
            byte appRow = phyRow;
            byte appCol = phyCol;
            CalKeyboardIndex(ref appRow, ref appCol);
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyCol = pkb[appRow, appCol].AppCol;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyRow = pkb[appRow, appCol].AppRow;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseButton = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseWheel = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseX = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseY = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.type = 0;
        }

        /// <summary>
        /// Returns Prog settings to defaults: no roll, roll delay 30, zero steps and null step
        /// arrays. With step at 0, ProgFlagInit never reads those null arrays.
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
        /// Sets the Media settings to index 1 with zero data and no clear-on-release.
        /// </summary>
        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 1;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.is_up_clear = 0;
        }

        /// <summary>
        /// Only while connected. It sets the key to mode 0 (Mod) and unlocked, resets all three
        /// setting groups, recounts steps, queues a reset report and redraws the key.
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
                // Must follow the mode change above, so this key's old Prog steps are no longer
                // counted in the total sent to the device.
                ushort allStep = UpdateAllStep();

                // The step total goes out little-endian in bytes 18 and 19. A total of 300 is sent
                // as 44 then 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)allStep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(allStep >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HID_ID.HID_ID_CONFIG;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)HID_CMD_CONFIG.HID_CMD_CONFIG_KEY;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)TASK_CMD_CONFIG.TASK_CMD_CONFIG_KEY_RESET;
                // Bytes 3 and 4 carry the physical row and column, matching the lock report's
                // layout.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = phyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                // Redraws the button from the model, so it shows Normal mode and unlocked.
                ReloadKey(phyRow, phyCol);
            }
        }

        /// <summary>
        /// Adds prog.step over the 6x15 physical keys whose mode is 1 (Prog). It stores the sum in
        /// fullKeyProg.allStep and returns it; keys in other modes add nothing.
        /// </summary>
        public ushort UpdateAllStep()
        {
            ushort allStep = 0;
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 15; ++j)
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
        /// Redraws every physical key (6 rows by 15 columns) from the current fullKeyProg.
        /// </summary>
        private void FullKey_Loaded()
        {
            for (byte i = 0; i < 6; ++i)
            {
                for (byte j = 0; j < 15; ++j)
                {
                    ReloadKey(i, j);
                }
            }

        }
        #endregion

        #region Button_Render
        /// <summary>
        /// Clears selection on every button in the 6x19 grid, skipping empty positions. Like the
        /// two methods after it, it needs pkb already built.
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
        /// Marks every key that a Prog sequence presses. Each step whose type is Key shows the flag
        /// on the button at that step's row and column.
        /// </summary>
        public void ProgFlagInit(ProgKey progKey)
        {
            int col;
            int row;

            // The keyCol, keyRow and type arrays must hold at least progKey.step entries. Their
            // values index pkb directly, without CalKeyboardIndex, so they must lie within 6 rows
            // and 19 columns.
            for (int step = 0; step < progKey.step; step++)
            {
                col = progKey.keyCol[step];
                row = progKey.keyRow[step];
                if(progKey.type[step] == (byte)FullKeyProg_Prog_EventListenType.Key)
                {
                    if (pkb[row, col] != null)
                    {
                        pkb[row, col].ProgFlagVisible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Copies one physical key's lock state and mode from fullKeyProg onto its button. It
        /// returns silently if the grid, the button or the key set is missing.
        /// </summary>
        public void ReloadKey(byte phyRow, byte phyCol)
        {
            byte appRow = phyRow;
            byte appCol = phyCol;
            CalKeyboardIndex(ref appRow, ref appCol);
            if (pkb != null)
            {
                if (pkb[appRow, appCol] != null)
                {
                    if (NavigationViewModel.Instance.fullKeyProg != null)
                    {
                        // Only stored values 1 and 0 change the lock display; anything else keeps
                        // the button's current state.
                        if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                        {
                            pkb[appRow, appCol].IsLocked = true;
                        }
                        else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                        {
                            pkb[appRow, appCol].IsLocked = false;
                        }
                        // Key mode 0 shows the Mod sub-mode (Normal, Change or Hot), 1 shows Prog
                        // and 2 shows Media. An unrecognised mode or sub-mode leaves the button's
                        // Mode unchanged.
                        switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode)
                        {
                            #region Mod
                            case 0:
                                switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode)
                                {
                                    case (byte)FullKeyMod_Mode.Normal:
                                        pkb[appRow, appCol].Mode = ProgMode.Normal;
                                        break;
                                    case (byte)FullKeyMod_Mode.Change:
                                        pkb[appRow, appCol].Mode = ProgMode.Change;
                                        break;
                                    case (byte)FullKeyMod_Mode.Hot:
                                        pkb[appRow, appCol].Mode = ProgMode.Hot;
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            #endregion
                            #region Prog
                            case 1:
                                pkb[appRow, appCol].Mode = ProgMode.Prog;
                                break;
                            #endregion
                            #region Media
                            case 2:
                                pkb[appRow, appCol].Mode = ProgMode.Media;
                                break;
                            #endregion
                            default:
                                break;
                        }
                    }
                }
            }
        }
        #endregion
        #endregion

        #region Support
        /// <summary>
        /// Takes row and column by reference. Its body changes neither, so the app indices used by
        /// callers equal the physical ones.
        /// </summary>
        private void CalKeyboardIndex(ref byte row, ref byte col)
        {
        }
        #endregion

        /// <summary>
        /// Numbered from 1, so the default value 0 of a KBMode field matches neither member.
        /// </summary>
        public enum KBMode
        {
            Select = 1,
            Record = 2,
        }
    }
}
