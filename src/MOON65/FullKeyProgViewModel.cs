/*
 * This is the view model behind a key-programming screen for the MOON65 keyboard. It holds the
 * on-screen ProgKeyboardButton grid, the selected key with its selector overlay, and the sub-page
 * shown through CurPage. Per-key settings are read and changed in
 * NavigationViewModel.Instance.fullKeyProg, indexed by physical row and column. Buttons are held
 * in pkb by app row and column, and KeyList.phy_to_app_index maps physical positions to app
 * positions. Lock, reset and memory-write actions run only while conn_index is not -1; each
 * changes the shared data, refreshes buttons and appends a report to that connection's 512-slot
 * sendBuf ring. LoadedCmd_Execute has to fill pkb before the methods that index it without a null
 * check.
 */
using RenraDex.UserControl;
using Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace RenraDex.Keyboard.MOON65
{
    public class FullKeyProgViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance. The constructor is public, so an object made elsewhere is
        /// separate from this one unless it is assigned through the setter.
        /// </summary>
        private static FullKeyProgViewModel _Instance = null;
        private KBMode _KeyMode;
        private Thickness _selectorLocation;
        /// <summary>
        /// Indexed [app row, app col] over a 6 x 21 grid and rebuilt in LoadedCmd_Execute. Slots
        /// with no button stay null, which is why every loop over it checks for null.
        /// </summary>
        public ProgKeyboardButton[,] pkb;
        /// <summary>
        /// Set by KeyCmd_Execute. LOCK and RESET then act on curPhyRow/curPhyCol, the physical
        /// position copied from this button.
        /// </summary>
        public ProgKeyboardButton curKey;
        public byte curPhyRow;
        public byte curPhyCol;
        private RelayCommand _keyCmd;
        private RelayCommand _memCmd;
        private RelayCommand _KeyLayerCmd;
        /// <summary>
        /// A read creates the instance when none is set. After the setter stores null, the next
        /// read creates a fresh one.
        /// </summary>
        public static FullKeyProgViewModel Instance
        {
            get
            {
                if(_Instance == null)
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
        /// <summary>
        /// Two fixed positions that FnMargin and AltMargin hand out in swapped order, depending on
        /// FnAltSwap.
        /// </summary>
        private Thickness _FnMargin = new Thickness(528, 237, 0, 0);
        private Thickness _AltMargin = new Thickness(481, 237, 0, 0);
        private Visibility _selectorVisible = Visibility.Hidden;
        /// <summary>
        /// Holds -1 until KeyLayerCmd_Execute stores the index passed with the layer command.
        /// </summary>
        public int cur_layer_key_index = -1;
        /// <summary>
        /// A single array that LayerKeyText refills on each read, so every caller gets the same
        /// array instance.
        /// </summary>
        private string[] _layerKeyText = new string[4];
        /// <summary>
        /// Binds each command to its handler. Until this runs, the command properties are null.
        /// </summary>
        public FullKeyProgViewModel()
        {
            KeyLayerCmd = new RelayCommand(KeyLayerCmd_Execute);
            MemCmd = new RelayCommand(MemCmd_Execute);
            KeyCmd = new RelayCommand(KeyCmd_Execute);
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
        }
        private RelayCommand _keyUpDown;
        public RelayCommand KeyUpDown
        {
            get
            {
                return _keyUpDown;
            }
            set
            {
                _keyUpDown = value;
            }
        }
        /// <summary>
        /// Expects a "state,row,col" string. The hook is taken from the first of ModModeViewModel,
        /// ProgModeViewModel and KeyLayerViewModel whose hook is non-null, in that order. With a
        /// hook, the click is appended to that hook's clickKeyboardFIFO. Without one, the first
        /// field only switches the tip on the program page.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            if (CurPage!=null)
            {
                Hook activeHook = null;
                if (ModModeViewModel.Instance.hook != null)
                {
                    activeHook = ModModeViewModel.Instance.hook;
                }
                else if (ProgModeViewModel.Instance.hook != null)
                {
                    activeHook = ProgModeViewModel.Instance.hook;
                }
                else if (KeyLayerViewModel.Instance.hook != null)
                {
                    activeHook = KeyLayerViewModel.Instance.hook;
                }
                // parameter must be non-null because ToString is called on it. For example,
                // "1,2,3" splits into state 1, row 2, col 3.
                string[] content = parameter.ToString().Split(',');
                if (activeHook != null)
                {
                    // Convert.ToByte throws when a field is not numeric or lies outside 0-255, for
                    // example "256". Both cases happen before the FIFO is touched.
                    byte upDown = Convert.ToByte(content[0]);
                    byte click_row = Convert.ToByte(content[1]);
                    byte click_col = Convert.ToByte(content[2]);
                    // Every field of the slot at writeAddr is filled before the pointer moves, so
                    // the slot is complete once writeAddr passes it. The delay comes from the
                    // hook's progTim at the moment of the click.
                    activeHook.clickKeyboardFIFO.data[activeHook.clickKeyboardFIFO.writeAddr].type = 0x00;
                    activeHook.clickKeyboardFIFO.data[activeHook.clickKeyboardFIFO.writeAddr].delay = activeHook.progTim.GetDelay();
                    activeHook.clickKeyboardFIFO.data[activeHook.clickKeyboardFIFO.writeAddr].state = upDown;
                    activeHook.clickKeyboardFIFO.data[activeHook.clickKeyboardFIFO.writeAddr].row = click_row;
                    activeHook.clickKeyboardFIFO.data[activeHook.clickKeyboardFIFO.writeAddr].col = click_col;
                    activeHook.clickKeyboardFIFO.writeAddr++;
                    // Wraps the write position. For example, when writeAddr is MAX_PROG_STEP - 1,
                    // the increment gives MAX_PROG_STEP and the modulo brings it back to 0.
                    activeHook.clickKeyboardFIFO.writeAddr %= activeHook.MAX_PROG_STEP;
                }
                else
                {
                    // Uri's == compares values, so a new Uri built from the same relative string
                    // matches the one the PROG command stored in CurPage.
                    if (CurPage==new Uri("UserControl/FullKeyProgM1Page.xaml", UriKind.Relative))
                    {
                        if(content[0]== "FullKeyProgPorgPage")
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
        /// The setter raises no change notification. UnloadedCmd_Execute raises "KeyMode"
        /// explicitly.
        /// </summary>
        public KBMode KeyMode
        {
            get
            {
                return _KeyMode;
            }
            set
            {
                _KeyMode = value;
            }
        }
        /// <summary>
        /// When FnAltSwap is 0 this returns _FnMargin, and otherwise _AltMargin. AltMargin does the
        /// reverse, so the two positions trade places. Neither getter raises a change notification
        /// here.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap == 0)
                    return _FnMargin;
                return _AltMargin;
            }
        }
        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap == 0)
                    return _AltMargin;
                return _FnMargin;
            }
        }
        public Thickness SelectorLocation
        {
            get
            {
                return _selectorLocation;
            }

            // Raises a notification on every set. ShowSelector and SelectorInvisible therefore
            // guard their writes to SelectorVisible to skip sets that change nothing.
            set
            {
                _selectorLocation = value;
                NotifyPropertyChanged("SelectorLocation");
            }
        }
        public Visibility SelectorVisible
        {
            get
            {
                return _selectorVisible;
            }

            set
            {
                _selectorVisible = value;
                NotifyPropertyChanged("SelectorVisible");
            }
        }
        /// <summary>
        /// Has no backing field and reads dev_cfg directly. MemCmd_Execute raises the notification
        /// after changing the slot.
        /// </summary>
        public Byte KeyMemNum
        {
            get
            {
                return NavigationViewModel.Instance.dev_cfg.keyMemNum;
            }
        }
        public string[] LayerKeyText
        {
            get
            {
                // Goes through the four layer entries. An active entry (is_actived 0x01) is looked
                // up in KEY_CHAR_LIST at row + 1, so a stored row 0 reads row 1 of the table. Any
                // other entry shows "N/A".
                for (int layer = 0; layer < 4; layer++)
                {
                    if (NavigationViewModel.Instance.layer_key[layer].is_actived == 0x01)
                    {
                        int row = NavigationViewModel.Instance.layer_key[layer].row + 1;
                        int col = NavigationViewModel.Instance.layer_key[layer].col;
                        _layerKeyText[layer] = KeyList.KEY_CHAR_LIST[row, col].ToString();
                    }
                    else
                    {
                        _layerKeyText[layer] = "N/A";
                    }
                }
                return _layerKeyText;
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
        /// parameter must be a Grid whose children are all ProgKeyboardButton, since the foreach
        /// casts each one. A later button with the same AppRow/AppCol overwrites an earlier one.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            // A new array replaces the old one, so buttons from a previous load are no longer
            // referenced.
            pkb = new ProgKeyboardButton[6, 21];
            foreach (ProgKeyboardButton c in (parameter as Grid).Children)
                pkb[c.AppRow, c.AppCol] = c;
            // Redraws only when a memory slot is already loaded into fullKeyProg.
            if (NavigationViewModel.Instance.fullKeyProg != null)
                ReloadDisp();
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Resets page, selection and selector, then clears program flags. ProgFlagClear indexes
        /// pkb without a null check, so this needs LoadedCmd_Execute to have run first.
        /// SUB_CLOSE_OVER calls this with a null parameter.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (CurPage != null)
                CurPage = null;
            if(curKey!=null)
                curKey.IsSelected = false;
            if (SelectorVisible == Visibility.Visible)
                SelectorVisible = Visibility.Hidden;
            ProgFlagClear();
            NotifyPropertyChanged("KeyMode");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case and throws ArgumentException for a name that is not in
            // full_key_prog_page_cmd. A parsed value with no case here falls to default and does
            // nothing.
            var param = (full_key_prog_page_cmd)Enum.Parse(typeof(full_key_prog_page_cmd), (string)parameter, true);
            switch (param)
            {
                case full_key_prog_page_cmd.OPEN:
                    IsEnabled = true;
                    break;
                case full_key_prog_page_cmd.LOCK:
                    // Locks or unlocks the position stored by KeyCmd_Execute, then runs
                    // SELECTOR_RETURN to hide the selector and deselect the key.
                    DoLock(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    this.PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case full_key_prog_page_cmd.SELECTOR_RETURN:
                    SelectorInvisible();
                    if (curKey != null)
                        curKey.IsSelected = false;
                    break;
                case full_key_prog_page_cmd.RESET:
                    ResetKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    this.PageCmd.Execute("SELECTOR_RETURN");
                    break;
                // The sub-page commands MOD, PROG and MEDIA hide the selector but leave curKey
                // selected. SELECTOR_RETURN and UnloadedCmd_Execute clear that selection.
                case full_key_prog_page_cmd.MOD:
                    CurPage = new Uri("UserControl/FullKeyModPage.xaml", UriKind.Relative);
                    SelectorInvisible();
                    break;
                case full_key_prog_page_cmd.PROG:
                    CurPage = new Uri("UserControl/FullKeyProgM1Page.xaml", UriKind.Relative);
                    SelectorInvisible();
                    break;
                case full_key_prog_page_cmd.MEDIA:
                    CurPage = new Uri("UserControl/FullKeyProgM1MediaPage.xaml", UriKind.Relative);
                    SelectorInvisible();
                    break;
                // SUB_CLOSE does nothing. SUB_CLOSE_OVER runs the full unload cleanup.
                case full_key_prog_page_cmd.SUB_CLOSE:
                    break;
                case full_key_prog_page_cmd.SUB_CLOSE_OVER:
                    UnloadedCmd_Execute(null);
                    break;
                case full_key_prog_page_cmd.EXPORT:
                    // Saves the slot chosen by keyMemNum to the picked file. Cancelling the dialog
                    // writes nothing.
                    var saveFileDialog1 = new SaveFileDialog();
                    saveFileDialog1.Filter = "tdm files (*.tdm)|*.tdm";
                    if (saveFileDialog1.ShowDialog() == true)
                    {
                        NavigationViewModel.Instance.MemToBinFile((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.dev_cfg.keyMemNum, true, saveFileDialog1.FileName);
                    }
                    break;
                case full_key_prog_page_cmd.IMPORT:
                    // EnabledLevel is lowered before the dialog. The cancel and failure paths
                    // restore it; on success with a device connected it stays lowered.
                    MainWindowViewModel.Instance.EnabledLevel--;
                    var openFileDiglog = new OpenFileDialog();
                    openFileDiglog.Filter = "tdm files (*.tdm)|*.tdm";
                    if (openFileDiglog.ShowDialog() == true)
                    {
                        if (!NavigationViewModel.Instance.BinFileToMem((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.dev_cfg.keyMemNum, openFileDiglog.FileName))
                        {
                            // Increments only while the level is negative. For example, 0 lowered
                            // to -1 is restored to 0, but 1 lowered to 0 stays at 0.
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                MainWindowViewModel.Instance.EnabledLevel++;
                            }
                            break;
                        }
                        // On success the loaded slot is written back to memory, the screen is
                        // redrawn and, when a device is connected, a write command is queued.
                        NavigationViewModel.Instance.MemToBinFile((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.dev_cfg.keyMemNum, false, null);
                        ReloadDisp();
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            WriteMemTo();
                        }
                        else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            MainWindowViewModel.Instance.EnabledLevel++;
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
                default:
                    break;
            }
        }
        public RelayCommand KeyCmd
        {
            get
            {
                return _keyCmd;
            }
            set
            {
                _keyCmd = value;
            }
        }
        public RelayCommand MemCmd
        {
            get
            {
                return _memCmd;
            }
            set
            {
                _memCmd = value;
            }
        }
        public RelayCommand KeyLayerCmd
        {
            get
            {
                return _KeyLayerCmd;
            }
            set
            {
                _KeyLayerCmd = value;
            }
        }
        /// <summary>
        /// Acts only when no sub-page is open, the button's style is Normal and its IsSelected is
        /// already true. parameter must be a ProgKeyboardButton; otherwise button is null and the
        /// test throws.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            var button = parameter as ProgKeyboardButton;
            if (CurPage == null && button.CurStyle == KeyStyle.Normal && button.IsSelected)
            {
                curKey = parameter as ProgKeyboardButton;
                curPhyRow = curKey.PhyRow;
                curPhyCol = curKey.PhyCol;
                // Centres the selector on the key, shifted by (50, 28) and then pulled back by 95
                // on both axes. For example, Margin (100, 60) with size 40 x 40 gives Left
                // 100+20+50-95 = 75 and Top 60+20+28-95 = 13.
                SelectorLocation = new Thickness(curKey.Margin.Left + curKey.Width / 2 + 50 - 95, curKey.Margin.Top + curKey.Height / 2 + 28 - 95, 0, 0);
                ShowSelector();
            }
        }
        /// <summary>
        /// Clears the current selection before switching to the layer page. Convert.ToInt32 turns a
        /// null parameter into 0.
        /// </summary>
        public void KeyLayerCmd_Execute(object parameter)
        {
            SelectorInvisible();
            if (curKey != null)
                curKey.IsSelected = false;
            cur_layer_key_index = Convert.ToInt32(parameter);
            CurPage = new Uri("UserControl/FullKeyLayerPage.xaml", UriKind.Relative);
        }
        /// <summary>
        /// Closes any sub-page, hides the selector and deselects keys; deselection happens only
        /// once pkb exists. The parameter then picks the memory slot.
        /// </summary>
        public void MemCmd_Execute(object parameter)
        {
            CurPage = null;
            SelectorInvisible();
            if (pkb != null) KeySelectedClear();
            switch (parameter.ToString())
            {
                case "M1":
                    NavigationViewModel.Instance.dev_cfg.keyMemNum = 0x00;
                    // M1 and M2 (including "FullKeyProgPorgPage") switch fullKeyProg to the
                    // matching stored program and redraw. BT and 2P only change keyMemNum and
                    // leave fullKeyProg and the buttons as they were.
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                    ReloadDisp();
                    break;
                case "M2":
                case "FullKeyProgPorgPage":
                    NavigationViewModel.Instance.dev_cfg.keyMemNum = 0x01;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                    ReloadDisp();
                    break;
                case "BT":
                    NavigationViewModel.Instance.dev_cfg.keyMemNum = 0x02;
                    break;
                case "2P":
                    NavigationViewModel.Instance.dev_cfg.keyMemNum = 0x03;
                    break;
                default:
                    break;
            }

            // "M1", "M2", "BT" and "2P" are all two characters long, so each of them bumps
            // newTaskID and skips the KeyMemNum notification. Only a parameter of one character or
            // less raises that notification.
            if (parameter.ToString().Length > 1)
            {
                NavigationViewModel.Instance.newTaskID++;
            }
            else
            {
                NotifyPropertyChanged("KeyMemNum");
            }
        }
        private void ShowSelector()
        {
            if (SelectorVisible != Visibility.Visible)
                SelectorVisible = Visibility.Visible;
        }
        private void SelectorInvisible()
        {
            if (SelectorVisible == Visibility.Visible)
                SelectorVisible = Visibility.Hidden;
        }
        /// <summary>
        /// Runs only while connected and lowers EnabledLevel, which this method does not restore.
        /// It flips locked between 1 and 0; any other value is left as it is but still sent. The
        /// button is found through the app index, while the data and report use the physical
        /// position.
        /// </summary>
        void DoLock(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                byte app_row = phyRow;
                byte app_col = phyCol;
                KeyList.phy_to_app_index(ref app_row, ref app_col);
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                    pkb[app_row, app_col].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 1;
                    pkb[app_row, app_col].IsLocked = true;
                }
                // Fills one report in the current sendBuf slot: bytes 0-2 hold fixed command
                // bytes, byte 6 the row, byte 7 the column and byte 8 locked shifted left 4, so
                // locked 1 gives 0x10.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x01;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked << 4);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The ring has 512 slots, so writeAddr 511 advances to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Clears the modifier settings and points key_row/key_col at the key's own button
        /// position, so the key maps to itself. This needs pkb filled and a button at the mapped
        /// slot.
        /// </summary>
        public void Key_ModReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.interval = 0x00;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode = 0x00;
            byte phy_row = phyRow;
            byte phy_col = phyCol;
            KeyList.phy_to_app_index(ref phy_row, ref phy_col);
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.key_col = pkb[phy_row, phy_col].AppCol;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.key_row = pkb[phy_row, phy_col].AppRow;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.ms_button = 0x00;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.ms_wheel = 0x00;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.ms_x = 0x00;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.ms_y = 0x00;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.type = 0x00;
        }
        /// <summary>
        /// Sets step to 0 together with the per-step arrays set to null. ProgFlagInit reads these
        /// arrays only step times, so a reset key never dereferences them.
        /// </summary>
        public void Key_ProgReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.is_roll = 0x00;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.is_combo = 0x00;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.roll_delay = 30;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.step = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.interval = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.key_col = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.key_row = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.ms_button = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.status = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.type = null;
        }
        /// <summary>
        /// Returns the media setting to index 1 with zero data.
        /// </summary>
        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 0x01;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0x0000;
        }
        /// <summary>
        /// Runs only while connected and lowers EnabledLevel. The key's mode, lock and its
        /// modifier, program and media parts are all reset before all_step is recomputed, so the
        /// reset key's steps no longer count.
        /// </summary>
        public void ResetKey(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode = 0x00;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0x00;
                Key_ModReset(phyRow, phyCol);
                Key_ProgReset(phyRow, phyCol);
                Key_MediaReset(phyRow, phyCol);
                UInt16 all_step = UpdateAllStep();
                // Sends all_step low byte first. For example, 300 (0x012C) puts 0x2C in byte 4 and
                // 0x01 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)all_step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(all_step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x02;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                ReloadKey(phyRow, phyCol);
            }
        }
        /// <summary>
        /// Adds prog.step for each key in the 5 x 15 physical grid whose mode is 0x01, and stores
        /// the total in fullKeyProg.all_step. For example, program keys with 10 and 25 steps give
        /// 35, while a mode-0 key with 5 steps is skipped. A total above 65535 wraps around.
        /// </summary>
        public UInt16 UpdateAllStep()
        {
            UInt16 all_step = 0;
            for(int i=0;i<5;i++)
            {
                for(int j=0;j<15;j++)
                {
                    if (NavigationViewModel.Instance.fullKeyProg.key[i, j].mode == 0x01)
                        all_step += NavigationViewModel.Instance.fullKeyProg.key[i, j].prog.step;
                }
            }
            NavigationViewModel.Instance.fullKeyProg.all_step = all_step;
            return all_step;
        }
        /// <summary>
        /// Redraws every physical position. ReloadKey skips any position that has no button or no
        /// loaded data.
        /// </summary>
        void ReloadDisp()
        {
            for (byte pr = 0; pr < 5; pr++)
                for (byte pc = 0; pc < 15; pc++)
                    ReloadKey(pr, pc);
        }
        /// <summary>
        /// This and the two clear methods below index pkb without checking the array itself, so it
        /// must already be built. MemCmd_Execute guards its call.
        /// </summary>
        public void KeySelectedClear()
        {
            for (int r = 0; r < 6; r++)
                for (int c = 0; c < 21; c++)
                    if (pkb[r, c] != null)
                        pkb[r, c].IsSelected = false;
        }
        public void KeyDownClear()
        {
            for (int r = 0; r < 6; r++)
                for (int c = 0; c < 21; c++)
                    if (pkb[r, c] != null)
                        pkb[r, c].IsKeyDown = false;
        }
        public void ProgFlagClear()
        {
            for (int r = 0; r < 6; r++)
                for (int c = 0; c < 21; c++)
                    if (pkb[r, c] != null)
                        pkb[r, c].ProgFlagVisible = false;
        }
        /// <summary>
        /// Marks the buttons used by steps of type 0x00. The stored key_row/key_col go straight
        /// into pkb, so they must already be app positions inside 6 x 21.
        /// </summary>
        public void ProgFlagInit(prog_key progKey)
        {
            for (int i = 0; i < progKey.step; i++)
            {
                int col = progKey.key_col[i];
                int row = progKey.key_row[i];
                if ((progKey.type[i] == 0x00) && (pkb[row, col] != null))
                    pkb[row, col].ProgFlagVisible = true;
            }
        }
        /// <summary>
        /// Converts the physical position to an app position and updates that button only when pkb,
        /// the button and fullKeyProg are all present. Lock values other than 1 or 0 leave IsLocked
        /// as it was.
        /// </summary>
        public void ReloadKey(byte phyRow, byte phyCol)
        {
            byte app_row = phyRow;
            byte app_col = phyCol;
            KeyList.phy_to_app_index(ref app_row, ref app_col);
            if (pkb != null && pkb[app_row, app_col] != null)
            {
                if (NavigationViewModel.Instance.fullKeyProg != null)
                {
                    if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                        pkb[app_row, app_col].IsLocked = true;
                    else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                        pkb[app_row, app_col].IsLocked = false;
                    // Mode 0 picks the look from mod.mode: 0 Normal, 1 Change, 2 Hot. Mode 1 is
                    // Prog and mode 2 is Media. Any other value leaves the button's Mode
                    // unchanged.
                    switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode)
                    {
                        case 0x00:
                            switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode)
                            {
                                case 0x00:
                                    pkb[app_row, app_col].Mode = ProgMode.Normal;
                                    break;
                                case 0x01:
                                    pkb[app_row, app_col].Mode = ProgMode.Change;
                                    break;
                                case 0x02:
                                    pkb[app_row, app_col].Mode = ProgMode.Hot;
                                    break;
                                default:
                                    break;
                            }
                        // This break ends the outer mode-0 case, after the inner switch.
                        break;
                        case 0x01:
                            pkb[app_row, app_col].Mode = ProgMode.Prog;
                            break;
                        case 0x02:
                            pkb[app_row, app_col].Mode = ProgMode.Media;
                            break;
                        default:
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Queues one report whose byte 3 is the current keyMemNum. Callers must check conn_index
        /// first, as IMPORT does, because a value of -1 is used directly as an index.
        /// </summary>
        void WriteMemTo()
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x05;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = NavigationViewModel.Instance.dev_cfg.keyMemNum;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        /// <summary>
        /// Neither member is 0, so KeyMode holds the default value 0 until something sets it.
        /// </summary>
        public enum KBMode
        {
            Select = 1,
            Record = 2,
        }
    }
}
