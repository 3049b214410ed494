/*
 * Drives a page that shows the keyboard as a grid of ProgKeyboardButton controls. From it the user
 * picks a key to lock or reset, opens a mod, prog, media or layer sub-page, switches memory slots,
 * and imports or exports a slot. Key data lives in NavigationViewModel.Instance.fullKeyProg,
 * indexed by physical row and column, while buttons sit in pkb, indexed by app row and column;
 * KeyList.PhyToAppIndex converts one to the other before a button is touched. LoadedCmd_Execute
 * fills pkb, which the reload and clear helpers read. Changes for a connected device are queued as
 * rows in the sendBuf ring of the fastConnList entry at conn_index, while KeyUpDown queues
 * recorded key events into the FIFO of a sub-page hook.
 */
using System;
using System.Windows;
using RenraDex.Helpers;
using RenraDex.UserControl;
using Microsoft.Win32;

namespace RenraDex.Keyboard.M64F
{
    /// <summary>
    /// Shared through the Instance singleton, so sub-page view models and this page see the same
    /// selection state and button grid.
    /// </summary>
    public class FullKeyProgViewModel : ViewModelBase
    {
        /// <summary>
        /// Select is 1 and Record follows as 2; no member has the value 0.
        /// </summary>
        public enum KBMode
        {
            Select = 1,
            Record,
        }

        #region ========== INS ==========

        private static FullKeyProgViewModel _instance;
        /// <summary>
        /// Created on the first read when no instance is set; the setter can replace it, and later
        /// reads return the replacement.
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

            set => _instance = value;
        }

        #endregion

        private RelayCommand _keyUpDown;

        public RelayCommand KeyUpDown
        {
            get => _keyUpDown;
            set => _keyUpDown = value;
        }
        /// <summary>
        /// Expects parameter text of the form "state,row,col". It records the key event into the
        /// first hook found, checked in the order ModMode, ProgMode, KeyLayer; with no hook it only
        /// toggles the ProgMode tip.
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

                // Split before the hook check because the no-hook branch also reads the first
                // field.
                var a = parameter.ToString().Split(',');

                if (hook != null)
                {
                    // Convert.ToByte throws on non-numeric text or values above 255, and fewer
                    // than three fields throws IndexOutOfRangeException.
                    var s = Convert.ToByte(a[0]);
                    var r = Convert.ToByte(a[1]);
                    var c = Convert.ToByte(a[2]);

                    // Fills the slot at writeAddr with type 0 and the delay from the hook's timer,
                    // then sets state, row and column from the parameter.
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = s;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = r;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = c;
                    hook.clickKeyboardFIFO.writeAddr++;
                    // Wraps the write index so the FIFO is a ring; if MAX_PROG_STEP were 64, index
                    // 63 would advance to 64 and wrap to 0.
                    hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
                }
                else
                {
                    // Uri's == compares values, so a newly built relative Uri matches CurPage when
                    // the path text is the same.
                    if (CurPage == new Uri("/Pages/Keyboard/M64F/ProgMode.xaml", UriKind.Relative))
                    {
                        // A first field of "1" shows the tip, and any other text hides it.
                        if (a[0] == "1")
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
        /// Plain field access with no Notify, so bindings do not update when it changes.
        /// </summary>
        public KBMode KeyMode
        {
            get => _kBMode;
            set => _kBMode = value;
        }

        // ========== ATTR ==========
        private KBMode _kBMode;
        private Thickness _selectorLocation;
        /// <summary>
        /// Fn and Alt share these two margins and trade places through FnAltSwap: when the flag is
        /// true Fn gets the 481 margin and Alt the 528 one, and when it is false they are reversed.
        /// </summary>
        private Thickness _fnMarginFalse = new Thickness(528, 237, 0, 0);
        private Thickness _fnMarginTrue = new Thickness(481,237,0,0);
        private Visibility _selectorVisible = Visibility.Hidden;
        public ProgKeyboardButton[,] pkb;
        public ProgKeyboardButton curKey;
        public int cur_layer_key_index = -1;
        public byte curPhyRow;
        public byte curPhyCol;


        // ========== METHOD ==========
        public FullKeyProgViewModel()
        {
            KeyLayerCmd = new RelayCommand(KeyLayerCmd_Execute);
            MemCmd = new RelayCommand(MemCmd_Execute);
            KeyCmd = new RelayCommand(KeyCmd_Execute);
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
        }

        public Thickness FnMargin
        {
            get
            {
                // Compared with == true, so only a true flag selects _fnMarginTrue here.
                if (NavigationViewModel.Instance.FnAltSwap == true)
                {
                    return _fnMarginTrue;
                }
                else
                {
                    return _fnMarginFalse;
                }
            }
        }

        public Thickness AltMargin
        {
            get
            {
                // The inverse test of FnMargin, so the two keys never get the same margin.
                if (NavigationViewModel.Instance.FnAltSwap == false)
                {
                    return _fnMarginTrue;
                }
                else
                {
                    return _fnMarginFalse;
                }
            }
        }

        public Thickness SelectorLocation
        {
            get => _selectorLocation;
            set
            {
                // Notify passes the property name so bound views re-read the new margin.
                _selectorLocation = value; Notify("SelectorLocation");
            }
        }

        public Visibility SelectorVisible
        {
            get => _selectorVisible;
            set
            {
                _selectorVisible = value; Notify("SelectorVisible");
            }
        }

        /// <summary>
        /// Read live from devCfg on each get; UnloadedCmd_Execute raises Notify for it so views
        /// refresh after a slot change.
        /// </summary>
        public byte KeyMemNum => NavigationViewModel.Instance.devCfg.keyMemNum;


        /// <summary>
        /// One array is reused and returned by every get, so callers holding an earlier result see
        /// it overwritten.
        /// </summary>
        private string[] layerKeyText = new string[4];
        public string[] LayerKeyText
        {
            get
            {
                // Rebuilds all four entries from layer_key on each read.
                for (int i = 0; i < 4; i++)
                {
                    if (NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                    {


                        // The stored row is shifted down by one before indexing keyStr; for
                        // example, a layer key at row 0, column 3 reads keyStr[1, 3].
                        int r = NavigationViewModel.Instance.layer_key[i].row + 1;
                        int c = NavigationViewModel.Instance.layer_key[i].col;
                        layerKeyText[i] = KeyList.keyStr[r, c].ToString();
                    }
                    else
                    {
                        // Any slot whose is_actived is not 1 gets this fixed text.
                        layerKeyText[i] = "#000000";
                    }
                }


                return layerKeyText;
            }
        }

        public bool IsLayerKeyChecked
        {
            get
            {
                // Always false whatever the state.
                return false;
            }
        }

        /// <summary>
        /// The parameter must be the Grid holding the buttons. Each child is cast in the foreach,
        /// so a child of another type throws InvalidCastException.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Sized 6 by 21, so every button's AppRow must be below 6 and AppCol below 21.
            pkb = new ProgKeyboardButton[6, 21];

            var q = (parameter as System.Windows.Controls.Grid).Children;

            foreach (ProgKeyboardButton item in q)
            {
                // Cells with no button stay null, which is why the grid helpers skip null entries.
                pkb[item.AppRow, item.AppCol] = item;
            }



            // Buttons are refreshed only when key data is already loaded; otherwise they keep
            // their default look.
            if (NavigationViewModel.Instance.fullKeyProg != null)
            {
                ReloadKeys();
            }

            // Goes through PageCmd so the OPEN case sets IsEnabled.
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Puts the page back to its idle state: no sub-page, no selected key, selector hidden and
        /// prog flags cleared. SUB_CLOSE_OVER runs it with a null parameter.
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
            ProgFlagClear();
            Notify("KeyMemNum");



        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parses case-insensitively; unknown text throws ArgumentException, and a non-string
            // parameter throws InvalidCastException.
            FullKeyProgPageCmd argument = (FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), (string)parameter, true);

            switch (argument)
            {

                case FullKeyProgPageCmd.OPEN:
                    IsEnabled = true;
                    break;

                case FullKeyProgPageCmd.LOCK:
                    // Uses the row and column saved on Instance by KeyCmd_Execute, then re-enters
                    // PageCmd to hide the selector and deselect the key.
                    KeyLock(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;

                case FullKeyProgPageCmd.SELECTOR_RETURN:
                    SelectorHidden();
                    if (curKey != null)
                    {
                        curKey.IsSelected = false;
                    }

                    break;

                case FullKeyProgPageCmd.RESET:
                    // Same flow as LOCK, with the key reset instead of toggled.
                    this.ResetKey(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;

                case FullKeyProgPageCmd.MOD:
                    // Setting CurPage opens the sub-page, and while it is non-null KeyCmd_Execute
                    // ignores clicks.
                    CurPage = new Uri("/Pages/Keyboard/M64F/ModMode.xaml", UriKind.Relative);
                    SelectorHidden();
                    break;

                case FullKeyProgPageCmd.PROG:
                    CurPage = new Uri("/Pages/Keyboard/M64F/ProgMode.xaml", UriKind.Relative);
                    SelectorHidden();
                    break;

                case FullKeyProgPageCmd.MEDIA:
                    CurPage = new Uri("/Pages/Keyboard/M1/MediaMode.xaml", UriKind.Relative);
                    SelectorHidden();
                    break;

                case FullKeyProgPageCmd.SUB_CLOSE_OVER:
                    UnloadedCmd_Execute(null);
                    break;

                case FullKeyProgPageCmd.EXPORT:
                    // ShowDialog returns a nullable bool, and only true writes the current slot to
                    // the chosen file.
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Filter = "Calvatec Key(M64F) Memory File (*.mifgd)|*.mifgd";
                    bool? r = saveFileDialog.ShowDialog();
                    if (r == true)
                    {
                        NavigationViewModel.Instance.MemToBinFile((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, true, saveFileDialog.FileName);
                    }
                    break;

                case FullKeyProgPageCmd.IMPORT:
                    // Lowered before the dialog. Every path except a successful import while
                    // connected raises it again, and only while it is below zero.
                    MainWindowViewModel.Instance.EnabledLevel -= 1;
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.Filter = "Calvatec Key(M64F) Memory File (*.mifgd)|*.mifgd";
                    bool? w = openFileDialog.ShowDialog();
                    if (w == true)
                    {
                        bool ret = NavigationViewModel.Instance.BinFileToMem((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, openFileDialog.FileName);
                        if (ret == false)
                        {
                            // Raised only when negative, so this path never pushes the level above
                            // zero.
                            if(MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                MainWindowViewModel.Instance.EnabledLevel += 1;
                            }
                            // Leaves the switch, so a failed import neither rewrites the slot nor
                            // reloads the buttons.
                            break;
                        }
                        // After a good import, the loaded slot is written back through
                        // MemToBinFile with no file name. The buttons are then refreshed, and the
                        // device, if connected, is told to save that slot.
                        NavigationViewModel.Instance.MemToBinFile((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, false, null);
                        ReloadKeys();
                        // When connected, the save request is queued and EnabledLevel stays
                        // lowered.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            SendSaveMemFlag();
                        }
                        else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            MainWindowViewModel.Instance.EnabledLevel += 1;
                        }
                    }
                    else
                    {
                        // A cancelled dialog restores the level in the same guarded way.
                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            MainWindowViewModel.Instance.EnabledLevel += 1;
                        }
                    }
                    break;
            }
        }

        private RelayCommand _keyCmd;

        public RelayCommand KeyCmd
        {
            get => _keyCmd;
            set => _keyCmd = value;
        }

        // ===== KEY LAYER ======
        private RelayCommand _keyLayerCmd;

        public RelayCommand KeyLayerCmd
        {
            get => _keyLayerCmd;
            set => _keyLayerCmd = value;
        }
        /// <summary>
        /// The parameter, as a number or numeric text, selects the layer key. The selector is
        /// hidden and the current key deselected before the layer page opens.
        /// </summary>
        public void KeyLayerCmd_Execute(object parameter)
        {
            SelectorHidden();
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            cur_layer_key_index = Convert.ToInt32(parameter);
            CurPage = new Uri("/Pages/Keyboard/M64F/KeyLayerMode.xaml",UriKind.Relative);
        }

        private RelayCommand _memCmd;

        public RelayCommand MemCmd
        {
            get => _memCmd;
            set => _memCmd = value;
        }
        /// <summary>
        /// Accepts "0" to "3" or "M1" to "M4". It closes any sub-page, hides the selector, clears
        /// selection and sets keyMemNum.
        /// </summary>
        public void MemCmd_Execute(object parameter)
        {
            CurPage = null;
            SelectorHidden();
            // Guarded because pkb stays null until the page has loaded.
            if (pkb != null) KeySelectedClear();

            switch (parameter.ToString())
            {
                case "0":
                case "M1":
                    // For slots 0 and 1, fullKeyProg is pointed at the stored copy for that slot
                    // and the buttons are refreshed. For slots 2 and 3, only keyMemNum changes.
                    NavigationViewModel.Instance.devCfg.keyMemNum = 0;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                    ReloadKeys();
                    break;

                case "1":
                case "M2":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 1;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                    ReloadKeys();
                    break;

                case "2":
                case "M3":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 2;
                    break;

                case "3":
                case "M4":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 3;
                    break;
            }

            // The "M" forms increment newTaskID. The single-digit forms raise MEM_NUM_RECONFIRM
            // instead. Unmatched text still reaches this test.
            if(parameter.ToString().Length > 1)
            {
                NavigationViewModel.Instance.newTaskID++;
            }
            else
            {
                Notify("MEM_NUM_RECONFIRM");
            }





        }
        // ========== FUNC. =========
        private void SelectorVisibleVisiable()
        {
            // Assigning only on change keeps Notify from firing when the value is already set;
            // SelectorHidden below works the same way.
            if(SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        private void SelectorHidden()
        {
            if (SelectorVisible != Visibility.Hidden)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// a and b are physical indexes into fullKeyProg.key. Nothing happens unless a device is
        /// connected (conn_index not -1).
        /// </summary>
        private void KeyLock(byte a, byte b)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel -= 1;

                byte phyRow, phyCol;
                phyRow = a;
                phyCol = b;
                // After this call phyRow and phyCol hold the app-grid indexes for pkb, while a and
                // b still index the key data.
                KeyList.PhyToAppIndex(ref phyRow, ref phyCol);

                // Toggles between 1 and 0. Any other locked value is left as it is and the button
                // is not updated, but the row is still queued.
                if (NavigationViewModel.Instance.fullKeyProg.key[a, b].locked == 1)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[a, b].locked = 0;
                    pkb[phyRow, phyCol].IsLocked = false;
                }
                else if(NavigationViewModel.Instance.fullKeyProg.key[a, b].locked == 0)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[a, b].locked = 1;
                    pkb[phyRow, phyCol].IsLocked = true;
                }

                // Builds one send row: bytes 0 to 2 are fixed, bytes 6 and 7 are the physical key,
                // and byte 8 carries locked shifted left by 4, so locked 1 gives 0x10.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = a;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[a, b].locked << 4);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The send buffer is a 512-row ring, so index 511 advances to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }
        }

        /// <summary>
        /// Clears the mod settings but points keyRow and keyCol at the button's own AppRow and
        /// AppCol, so the key maps to itself. pkb must be loaded for this.
        /// </summary>
        public void Key_ModReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.interval = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode = 0;
            byte appRow = phyRow;
            byte appCol = phyCol;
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
        /// rollDelay returns to 30 while step becomes 0 and the per-step arrays become null. A
        /// later ProgFlagInit on this key loops zero times.
        /// </summary>
        public void Key_ProgReset(byte phyRow, byte phyCol)
        {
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
        /// The media index resets to 1, not 0.
        /// </summary>
        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 1;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data= 0;
        }

        /// <summary>
        /// Only acts when connected. It clears mode and lock, resets the mod, prog and media parts,
        /// and recomputes the step total after the reset so this key no longer counts toward it.
        /// </summary>
        public void ResetKey(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel -= 1;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode = 0;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                this.Key_ModReset(phyRow, phyCol);
                this.Key_ProgReset(phyRow, phyCol);
                this.Key_MediaReset(phyRow, phyCol);
                ushort a = UpdateAllStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 2;
                // The total goes low byte first into bytes 4 and 5; a total of 300 gives 44 and
                // then 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)a;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(a >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                // Refreshes only this button, using the reset data.
                ReloadKey(phyRow, phyCol);
            }
        }
        /// <summary>
        /// Sums prog.step over the 5-by-14 physical grid for keys whose mode is 1, and stores the
        /// sum in allStep. The compound += narrows back to ushort, so a total past 65535 wraps.
        /// </summary>
        public ushort UpdateAllStep()
        {
            ushort r = 0;
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 14; j++)
                {
                    if (NavigationViewModel.Instance.fullKeyProg.key[i, j].mode == 1)
                    {
                        r += NavigationViewModel.Instance.fullKeyProg.key[i, j].prog.step;
                    }
                }
            }
            NavigationViewModel.Instance.fullKeyProg.allStep = r;
            return r;
        }
        /// <summary>
        /// Covers the same 5-by-14 physical range as UpdateAllStep, one key at a time.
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
        /// Walks the whole 6-by-21 app grid, skipping empty cells; KeyDownClear and ProgFlagClear
        /// below do the same.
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
        /// Marks each step of type 0, for steps below progKey.step. The stored row and column index
        /// pkb directly, without PhyToAppIndex.
        /// </summary>
        public void ProgFlagInit(ProgKey progKey)
        {
            for(int i = 0; i < progKey.step; i++)
            {
                int col = progKey.keyCol[i];
                int row = progKey.keyRow[i];
                if (progKey.type[i] == 0 && pkb[row, col]!= null)
                {
                    pkb[row, col].ProgFlagVisible = true;
                }
            }
        }
        /// <summary>
        /// Maps the physical key to its button and does nothing if the grid, the button or the key
        /// data is missing. A locked or mode value outside the cases handled here leaves that part
        /// of the button unchanged.
        /// </summary>
        public void ReloadKey(byte phyRow, byte phyCol)
        {
           
            byte appRow = phyRow;
            byte appCol = phyCol;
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
                        // For mode 0, the mod sub-mode chooses between Normal, Change and Hot.
                        switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode)
                        {
                            case 0:
                                pkb[appRow, appCol].Mode = ProgMode.Normal;
                                break;
                            case 1:
                                pkb[appRow, appCol].Mode = ProgMode.Change;
                                break;
                            case 2:
                                pkb[appRow, appCol].Mode = ProgMode.Hot;
                                break;
                        }
                        break;
                    case 1:
                        pkb[appRow, appCol].Mode = ProgMode.Prog;
                        break;
                    case 2:
                        pkb[appRow, appCol].Mode = ProgMode.Media;
                        break;
                }
            }
        }

        /// <summary>
        /// Only acts when no sub-page is open and the clicked button has Normal style and is
        /// already selected. It records the key and places the selector.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (CurPage == null && (parameter as ProgKeyboardButton).CurStyle == KeyStyle.Normal && (parameter as ProgKeyboardButton).IsSelected == true)
            {
                curKey = parameter as ProgKeyboardButton;
                curPhyRow = curKey.PhyRow;
                curPhyCol= curKey.PhyCol;
                // Centres the selector on the key with fixed offsets: Left 100 with Width 40 gives
                // 100 + 20 + 50 - 95 = 75, and Top 100 with Height 40 gives 100 + 20 + 28 - 95 =
                // 53.
                SelectorLocation = new Thickness(curKey.Margin.Left + (curKey.Width)/2 + 50 -95, curKey.Margin.Top + (curKey.Height) / 2 + 28 - 95, 0, 0);
                SelectorVisibleVisiable();
            }
        }

        /// <summary>
        /// Queues a row whose byte 3 is the current slot number. It does not check conn_index, so
        /// callers must check it first, as the IMPORT path does.
        /// </summary>
        private void SendSaveMemFlag()
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 5;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = NavigationViewModel.Instance.devCfg.keyMemNum;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

    }
}
