/*
 * Backs a keyboard-programming screen that shows one button per key in a 6x21 grid and edits a
 * per-key configuration table held by NavigationViewModel.Instance.fullKeyProg, indexed 5x14. Row
 * r of that table maps to button row r+1 through ConvertRootCmdToPhysicalRootCmd. Clicking a key
 * saves it and shows a selector, then LOCK or RESET change the table entry, queue a
 * six-or-more-byte packet in the connected device's send ring buffer, and repaint the button.
 * Memory commands switch which stored table is active and repaint every key. Key press and release
 * events are either queued into a recording hook's FIFO or used to toggle a tip on the program
 * page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Helpers;

namespace RenraDex.Keyboard.Pro64
{
    public class FullKeyProgViewModel : ViewModelBase
    {
        /// <summary>
        /// Raises a change notification for the named property; the property setters below and
        /// other code use it to refresh bindings.
        /// </summary>
        public void VisibilityChange(string name) => OnPropertyChanged(name);

        public enum KBMode : int
        {
            Select = 1,//选择模式
            Record = 2,//录制模式
        }

        /// <summary>
        /// Created lazily on the first read of Instance; the setter lets another object replace it.
        /// PageCmd_Execute reads the saved key coordinates through Instance, not through this.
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
        /// <summary>
        /// Wires the four commands to their handlers; page, loaded and unloaded commands come from
        /// the base class.
        /// </summary>
        public FullKeyProgViewModel()
        {
            KeyLayerCmd = new RelayCommand(KeyLayerCmd_Execute);
            MemCmd = new RelayCommand(MemCmd_Execute);
            KeyCmd = new RelayCommand(KeyCmd_Execute);
            KeyUpDown = new RelayCommand(new Action<object>(KeyUpDown_Execute));
        }

        private RelayCommand _KeyUpDown;
        public RelayCommand KeyUpDown
        {
            get { return this._KeyUpDown; }
            set { this._KeyUpDown = value; }
        }

        /// <summary>
        /// The parameter's text must be "type,row,col" with each part fitting in a byte, e.g.
        /// "1,3,7". Hooks are tried in a fixed order: Mod, then Prog, then KeyLayer, and the first
        /// non-null one receives the event.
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
                else if (KeyLayerViewModel.Instance.hook!=null)
                {
                    hook = KeyLayerViewModel.Instance.hook;
                }

                // Split happens before the hook test because the tip branch below also reads
                // arr[0].
                string[] arr = parameter.ToString().Split(',');

                if (hook != null)
                {
                    byte typeArg = Convert.ToByte(arr[0]);
                    byte rowArg = Convert.ToByte(arr[1]);
                    byte colArg = Convert.ToByte(arr[2]);

                    // Fills the FIFO slot at writeAddr with a delay from the hook's timer and the
                    // parsed state, row and column; type is always 0 here.
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = typeArg;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = rowArg;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = colArg;

                    hook.clickKeyboardFIFO.writeAddr++;
                    // Wraps the write index, e.g. with writeAddr at MAX_PROG_STEP-1 the increment
                    // and modulo give 0, so the FIFO is a ring and old slots are overwritten.
                    hook.clickKeyboardFIFO.writeAddr %= (ushort)hook.MAX_PROG_STEP;
                }
                else if (CurPage == new Uri("keyboardProg/ProgPage.xaml", UriKind.Relative))
                {
                    // With no hook active, a first field of "0" shows the tip and any other value
                    // hides it.
                    if (arr[0] == "0")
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
        /// The parameter must be the Grid holding the key buttons; foreach casts every child to
        /// ProgKeyboardButton, so any other child type throws. Each button is stored at its AppRow,
        /// AppCol cell, and cells with no button stay null.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            pkb = new UserControl.ProgKeyboardButton[6, 21];
            foreach (UserControl.ProgKeyboardButton btn in (parameter as Grid).Children)
            {
                pkb[btn.AppRow, btn.AppCol] = btn;
            }
            // Buttons are painted from the table only when one is loaded; then the Mod page is
            // opened as the start page.
            if (NavigationViewModel.Instance.fullKeyProg != null)
            {
                ReloadKeys();
            }
            PageCmd.Execute("MOD");
        }

        /// <summary>
        /// Closes any sub-page, deselects the saved key, hides the selector and hides all program
        /// flags. It needs pkb to be filled by LoadedCmd_Execute first, since ProgFlagClear indexes
        /// it.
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
            VisibilityChange("ShowFN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "mod" and "MOD" both match; a string that names no enum
            // member makes Enum.Parse throw.
            switch ((FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), (string)parameter, true))
            {
                case FullKeyProgPageCmd.OPEN: { IsEnabled = true; break; }
                // Each page switch also closes the selector so it never stays over a sub-page.
                case FullKeyProgPageCmd.MOD: { CurPage = new Uri("keyboardProg/ModPage.xaml", UriKind.Relative); SelectorReturn(); break; }
                case FullKeyProgPageCmd.PROG: { CurPage = new Uri("keyboardProg/ProgPage.xaml", UriKind.Relative); SelectorReturn(); break; }
                case FullKeyProgPageCmd.MEDIA: { CurPage = new Uri("keyboardProg/MediaPage.xaml", UriKind.Relative); SelectorReturn(); break; }
                case FullKeyProgPageCmd.SELECTOR_RETURN: { SelectorReturn(); if (curKey != null) { curKey.IsSelected = false; } break; }
                // LOCK and RESET act on the key saved by KeyCmd_Execute, then close the
                // selector.
                case FullKeyProgPageCmd.LOCK: { LockKey(Instance.curPhyRow, Instance.curPhyCol); PageCmd.Execute("SELECTOR_RETURN"); break; }
                case FullKeyProgPageCmd.RESET: { ResetKey(Instance.curPhyRow, Instance.curPhyCol); PageCmd.Execute("SELECTOR_RETURN"); break; }
                // Runs the same cleanup as unloading the page, with a null parameter that the
                // handler does not read.
                case FullKeyProgPageCmd.SUB_CLOSE_OVER: { UnloadedCmd_Execute(null); break; }
                default: break;
            }
        }

        public RelayCommand KeyCmd
        {
            get { return this._KeyCmd; }
            set { this._KeyCmd = value; }
        }
        private RelayCommand _KeyCmd;

        public RelayCommand MemCmd
        {
            get { return this._MemCmd; }
            set { this._MemCmd = value; }
        }
        private RelayCommand _MemCmd;

        public RelayCommand KeyLayerCmd
        {
            get { return this._KeyLayerCmd; }
            set { this._KeyLayerCmd = value; }
        }
        private RelayCommand _KeyLayerCmd;

        /// <summary>
        /// 按键响应
        /// </summary>
        /// <param name="parameter"></param>
        public void KeyCmd_Execute(object parameter)
        {
            // Acts only when no sub-page is open and the clicked button has Normal style and is
            // already marked selected. The parameter must be a ProgKeyboardButton, or the casts
            // give null and the first test throws.
            if (CurPage == null && (parameter as UserControl.ProgKeyboardButton).CurStyle == UserControl.KeyStyle.Normal && (parameter as UserControl.ProgKeyboardButton).IsSelected == true)
            {
                curKey = (parameter as UserControl.ProgKeyboardButton);
                // The key's PhyRow and PhyCol are saved for later LOCK and RESET commands, which
                // run after the selector is shown.
                curPhyRow = curKey.PhyRow;
                curPhyCol = curKey.PhyCol;

                // Centres the selector on the key with fixed pixel offsets; e.g. Left 100 and
                // Width 40 give 100+20+50-95 = 75.
                SelectorLocation = new Thickness(
                    curKey.Margin.Left + curKey.Width / 2 + 50 - 95,
                    curKey.Margin.Top + curKey.Height / 2 + 28 - 95, 0, 0);
                VisibilitySelector();
            }
        }

        /// <summary>
        /// 按键层响应
        /// </summary>
        /// <param name="parameter"></param>
        public void KeyLayerCmd_Execute(object parameter)
        {
            // Closes the selector and deselects the key before opening the layer page, so no key
            // stays in a half-selected state.
            SelectorReturn();
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            // The parameter may be a number or numeric text, since Convert.ToInt32 takes either.
            cur_layer_key_index = Convert.ToInt32(parameter);
            CurPage = new Uri("keyboardProg/KeyLayerPage.xaml", UriKind.Relative);
        }

        /// <summary>
        /// Starts at -1 until KeyLayerCmd_Execute stores a layer key index.
        /// </summary>
        public int cur_layer_key_index = -1;

        #region 记忆
        /// <summary>
        /// 记忆
        /// </summary>
        /// <param name="parameter"></param>
        public void MemCmd_Execute(object parameter)
        {
            // Closes any sub-page, the selector and every selection before switching memory, so
            // nothing refers to a key of the old table.
            CurPage = null;
            SelectorReturn();
            KeySelectedClear();
            // "M1" and "1" select slot 0 with table M1; "M2" and "0" select slot 1 with table M2.
            // Only these two cases swap the active table and repaint; "M3"/"3" and "M4"/"4" change
            // only the slot number.
            switch (parameter.ToString())
            {
                case "M1":
                case "1":
                    {
                        NavigationViewModel.Instance.devCfg.keyMemNum = 0;
                        NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                        ReloadKeys();
                        break;
                    }
                case "M2":
                case "0":
                    {
                        NavigationViewModel.Instance.devCfg.keyMemNum = 1;
                        NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                        ReloadKeys();
                        break;
                    }
                case "M3":
                case "3":
                    {
                        NavigationViewModel.Instance.devCfg.keyMemNum = 2;
                        break;
                    }
                case "M4":
                case "4":
                    {
                        NavigationViewModel.Instance.devCfg.keyMemNum = 3;
                        break;
                    }
                default: break;
            }
            // The length test runs for any parameter: two-character forms such as "M1" increment
            // newTaskID, and single-character forms notify "keyMemSave". An unmatched parameter
            // still reaches this test.
            if (parameter.ToString().Length > 1)
            {
                NavigationViewModel.Instance.newTaskID++;
            }
            else
            {
                VisibilityChange("keyMemSave");
            }
        }
        #endregion

        #region 按键点击之后的状态
        private Thickness _SelectorLocation;
        public Thickness SelectorLocation
        {
            get { return _SelectorLocation; }
            // Every set raises a notification, even when the value has not changed.
            set { _SelectorLocation = value; VisibilityChange("SelectorLocation"); }
        }

        private Visibility _SelectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get { return _SelectorVisible; }
            set { _SelectorVisible = value; VisibilityChange("SelectorVisible"); }
        }

        /// <summary>
        /// Shows the selector only if it is hidden, so no notification fires when nothing changes.
        /// </summary>
        private void VisibilitySelector()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        /// <summary>
        /// Hides the selector only if it is visible; called before page changes and selection
        /// changes.
        /// </summary>
        private void SelectorReturn()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }


        private Thickness _FullFNMargin = new Thickness(528, 237, 0, 0);
        private Thickness _DefualtFNMargin = new Thickness(481, 237, 0, 0);
        public Thickness FnMargin
        {
            get
            {
                // RomVer must be non-empty, since its last character is read with
                // Substring(Length-1, 1). A last character of "0" gives the FN key the default
                // margin; any other gives the full margin.
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "0")
                {
                    return _DefualtFNMargin;
                }
                else
                {
                    return _FullFNMargin;
                }
            }
        }
        public Thickness AltMargin
        {
            get
            {
                // Uses the same test as FnMargin with the two margins swapped, so the Alt and FN
                // keys always exchange positions.
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "0")
                {
                    return _FullFNMargin;
                }
                else
                {
                    return _DefualtFNMargin;
                }
            }
        }
        #endregion

        #region 页面状态
        /// <summary>
        /// Has no setter; it reads the live device setting each time.
        /// </summary>
        public byte KeyMemNum
        {
            get { return NavigationViewModel.Instance.devCfg.keyMemNum; }
        }

        private string[] _LayerKeyText = new string[4];
        public string[] LayerKeyText
        {
            // Rebuilds all four entries on every read and returns the same array instance. An
            // active layer key's row is shifted by 1, as in ConvertRootCmdToPhysicalRootCmd,
            // before indexing keyStr; e.g. row 2, col 4 reads keyStr[3, 4]. An inactive one shows
            // the placeholder text.
            get
            {
                for (int i = 0; i < 4; i++)
                {
                    if (NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                    {
                        int index_row = NavigationViewModel.Instance.layer_key[i].row + 1;
                        int index_col = NavigationViewModel.Instance.layer_key[i].col;
                        _LayerKeyText[i] = KeyList.keyStr[index_row, index_col].ToString();
                    }
                    else
                    {
                        _LayerKeyText[i] = "未设置";
                    }
                }
                return _LayerKeyText;
            }
        }

        public bool IsLayerKeyChecked
        {
            // Always returns false.
            get { return false; }
        }
        #endregion

        #region 按键对象
        /// <summary>
        /// Button grid of 6 rows by 21 columns indexed by AppRow and AppCol; cells with no button
        /// are null, so every loop over it checks for null.
        /// </summary>
        public UserControl.ProgKeyboardButton[,] pkb;
        #endregion

        #region 当前选择按键
        public UserControl.ProgKeyboardButton curKey = null;

        /// <summary>
        /// Table coordinates of the key picked in KeyCmd_Execute; LOCK and RESET read them.
        /// </summary>
        public byte curPhyRow = 0;

        public byte curPhyCol = 0;
        #endregion

        #region 按键状态
        /// <summary>
        /// 按键锁定
        /// </summary>
        /// <param name="phyRow"></param>
        /// <param name="phyCol"></param>
        private void LockKey(byte phyRow, byte phyCol)
        {
            // Does nothing while no device connection is selected; conn_index -1 means none.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                byte physicalRowIndex = phyRow;
                byte physicalcolIndex = phyCol;
                // The table is indexed with phyRow, phyCol while the button uses the shifted row;
                // e.g. table (2,5) updates pkb[3,5].
                ConvertRootCmdToPhysicalRootCmd(ref physicalRowIndex, ref physicalcolIndex);
                // Toggles locked between 1 and 0 and mirrors it on the button. Any other stored
                // value is left as is, but the packet below is still queued.
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                    pkb[physicalRowIndex, physicalcolIndex].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 1;
                    pkb[physicalRowIndex, physicalcolIndex].IsLocked = true;
                }

                // Bytes 0 to 2 are a fixed header ending in 0x00 for lock, where reset uses 0x01.
                // Byte 3 carries the unshifted table row and byte 4 the column.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = phyRow;
                //块内按键锁定记忆
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked << 4);
                // The send buffer holds 512 entries; e.g. writeAddr 511 becomes 0 after this wrap.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// 按键复位
        /// </summary>
        /// <param name="phyRow"></param>
        /// <param name="phyCol"></param>
        public void ResetKey(byte phyRow, byte phyCol)
        {
            // Reset clears the table entry, recounts program steps and queues one packet, then
            // repaints the button; it does nothing without a connection.
            ushort allStep;

            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                // Mode is cleared before UpdateAllStep runs, so this key's old program steps are
                // no longer counted in the total.
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode = 0;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                Key_ModReset(phyRow, phyCol);
                Key_ProgReset(phyRow, phyCol);
                Key_MediaReset(phyRow, phyCol);
                allStep = UpdateAllStep();

                // The step total goes into bytes 18 and 19, low byte first; e.g. 300 (0x012C)
                // gives 0x2C then 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)allStep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(allStep >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x01;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = phyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                ReloadKey(phyRow, phyCol);
            }
        }

        /// <summary>
        /// Restores the key's mod mapping to its own key by storing the AppRow and AppCol of its
        /// button. The button at the shifted position must exist, or pkb[...] is null and this
        /// throws.
        /// </summary>
        public void Key_ModReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.interval = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode = 0;

            byte physicalRowIndex = phyRow;
            byte physicalcolIndex = phyCol;
            ConvertRootCmdToPhysicalRootCmd(ref physicalRowIndex, ref physicalcolIndex);
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyCol = pkb[physicalRowIndex, physicalcolIndex].AppCol;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyRow = pkb[physicalRowIndex, physicalcolIndex].AppRow;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseButton = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseWheel = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseX = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseY = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.type = 0;
        }

        /// <summary>
        /// Sets the roll delay to 30 and the step count to 0 while clearing every per-step array to
        /// null. Code that reads these arrays loops only up to step, as ProgFlagInit does, so
        /// nothing indexes them while step is 0.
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
        /// The media index goes back to 1, not 0, while data and the up-clear flag are zeroed.
        /// </summary>
        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 1;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.is_up_clear = 0;
        }

        /// <summary>
        /// 更新step总数
        /// </summary>
        /// <returns></returns>
        public ushort UpdateAllStep()
        {
            // Sums prog.step over the 5x14 table, counting only keys in mode 1; e.g. two program
            // keys with 10 and 25 steps give 35. The ushort sum wraps past 65535. The total is
            // stored back in the table and also returned for the packet.
            ushort allStep = 0;
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 14; j++)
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
        #endregion

        #region 炫彩变动
        /// <summary>
        /// Repaints each of the 5x14 table entries through ReloadKey, which maps it to its button
        /// and skips missing ones.
        /// </summary>
        private void ReloadKeys()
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
        /// Walks the whole 6x21 grid because buttons are stored by grid position, not by table
        /// position.
        /// </summary>
        public void KeySelectedClear()
        {
            for (int phyRow = 0; phyRow < 6; phyRow++)
            {
                for (int phyCol = 0; phyCol < 21; phyCol++)
                {
                    if (pkb[phyRow, phyCol] != null)
                    {
                        pkb[phyRow, phyCol].IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// Same walk as KeySelectedClear, clearing the key-down state instead.
        /// </summary>
        public void KeyDownClear()
        {
            for (int phyRow = 0; phyRow < 6; phyRow++)
            {
                for (int phyCol = 0; phyCol < 21; phyCol++)
                {
                    if (pkb[phyRow, phyCol] != null)
                    {
                        pkb[phyRow, phyCol].IsKeyDown = false;
                    }
                }
            }
        }

        /// <summary>
        /// Same walk again; called on unload so no program flags remain visible.
        /// </summary>
        public void ProgFlagClear()
        {
            for (int phyRow = 0; phyRow < 6; phyRow++)
            {
                for (int phyCol = 0; phyCol < 21; phyCol++)
                {
                    if (pkb[phyRow, phyCol] != null)
                    {
                        pkb[phyRow, phyCol].ProgFlagVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// For each of the first step entries whose type is 0, shows the flag on the button at the
        /// stored keyRow, keyCol. These values are used as grid indices directly, with no row
        /// shift, since Key_ModReset stores button AppRow and AppCol the same way.
        /// </summary>
        public void ProgFlagInit(ProgKey progKey)
        {
            for (int stepLv1 = 0; stepLv1 < progKey.step; stepLv1++)
            {
                int phyCol = progKey.keyCol[stepLv1];
                int phyRow = progKey.keyRow[stepLv1];

                if (progKey.type[stepLv1] == 0 && pkb[phyRow, phyCol] != null)
                {
                    pkb[phyRow, phyCol].ProgFlagVisible = true;
                }
            }
        }


        public void ReloadKey(byte phyRow, byte phyCol)
        {
            // Table coordinates come in and are shifted to grid coordinates; the null checks let
            // it run before the grid or the table is loaded.
            byte physicalRowIndex = phyRow;
            byte physicalcolIndex = phyCol;
            ConvertRootCmdToPhysicalRootCmd(ref physicalRowIndex, ref physicalcolIndex);

            if (pkb != null && pkb[physicalRowIndex, physicalcolIndex] != null && NavigationViewModel.Instance.fullKeyProg != null)
            {
                // locked 1 sets IsLocked and 0 clears it; other values leave the button as it is.
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                {
                    pkb[physicalRowIndex, physicalcolIndex].IsLocked = true;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                {
                    pkb[physicalRowIndex, physicalcolIndex].IsLocked = false;
                }
                // Mode 0 picks Normal, Change or Hot from the sub-mode; mode 1 is Prog and mode 2
                // is Media. Unlisted values leave the button's Mode unchanged.
                switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode)
                {
                    case 0:
                        switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode)
                        {
                            case 0: { pkb[physicalRowIndex, physicalcolIndex].Mode = UserControl.ProgMode.Normal; break; }
                            case 1: { pkb[physicalRowIndex, physicalcolIndex].Mode = UserControl.ProgMode.Change; break; }
                            case 2: { pkb[physicalRowIndex, physicalcolIndex].Mode = UserControl.ProgMode.Hot; break; }
                        }
                        break;
                    case 1: { pkb[physicalRowIndex, physicalcolIndex].Mode = UserControl.ProgMode.Prog; break; }
                    case 2: { pkb[physicalRowIndex, physicalcolIndex].Mode = UserControl.ProgMode.Media; break; }
                    default: break;
                }
            }
        }
        #endregion

        #region 坐标转换
        /// <summary>
        /// Only the row changes, by +1, and the column stays the same; e.g. (4,13) becomes (5,13).
        /// So table rows 0 to 4 map to grid rows 1 to 5, and grid row 0 has no table entry.
        /// </summary>
        private void ConvertRootCmdToPhysicalRootCmd(ref byte rootCmdAppRow, ref byte rootCmdAppCol)
        {
            rootCmdAppRow = (byte)(rootCmdAppRow + 1);
        }

        #endregion
    }
}
