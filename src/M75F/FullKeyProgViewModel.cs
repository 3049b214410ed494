/*
 * Backs a key-programming page: it keeps a grid of on-screen key buttons, copies each key's stored
 * settings from NavigationViewModel.Instance.fullKeyProg onto them, and turns user actions into
 * edits of that data plus packets queued in the connected device's send buffer. LoadedCmd_Execute
 * must run first, because it builds the pkb button grid that ReloadKey, Key_ModReset and the clear
 * helpers index. Selecting a key records its physical coordinates and shows a selector, and
 * PageCmd then locks or resets that key or opens a sub page; while a sub page is open, key
 * selection is ignored. Memory slot switches and file import or export swap or rewrite the shared
 * key data and reload the buttons.
 */
using RenraDex.UserControl;
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace RenraDex.Keyboard.M75F
{
    /// <summary>
    /// Shared through the Instance singleton, which other view models and the PageCmd LOCK and
    /// RESET branches read. It coordinates the button grid, the selector overlay and the HID send
    /// queue.
    /// </summary>
    public class FullKeyProgViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing store for Instance; stays null until the first get or an explicit set.
        /// </summary>
        private static FullKeyProgViewModel m_instance;
        /// <summary>
        /// Command bound to key press and release events; runs KeyUpDown_Execute.
        /// </summary>
        private Helpers.RelayCommand keyUpDown;
        /// <summary>
        /// Plain field with no change notification; a binding does not refresh when KeyMode is set.
        /// </summary>
        private FullKeyProgViewModel.KBMode keyMode;
        /// <summary>
        /// Margin of the selector overlay, computed in KeyCmd_Execute from the chosen key's
        /// position and size.
        /// </summary>
        private Thickness selectorLocation;
        /// <summary>
        /// Fixed positions for the Fn and Ctrl buttons; FnMargin and CtrlMargin swap them when
        /// FnCtrlSwap is set.
        /// </summary>
        private Thickness fnMargin = new Thickness(513.0, 237.0, 0.0, 0.0);
        private Thickness ctrlMargin = new Thickness(566.0, 237.0, 0.0, 0.0);
        /// <summary>
        /// Starts hidden, so nothing is shown until a key is selected.
        /// </summary>
        private Visibility selectorVisible = Visibility.Hidden;
        /// <summary>
        /// Buttons indexed by application row and column (6 by 20); cells with no button stay null,
        /// which is why every loop over it checks for null.
        /// </summary>
        public ProgKeyboardButton[,] pkb;
        /// <summary>
        /// Last key picked through KeyCmd; kept after the selector closes so later commands can
        /// deselect it.
        /// </summary>
        public ProgKeyboardButton curKey;
        /// <summary>
        /// Physical coordinates of curKey, which LOCK and RESET pass to ToggleKeyLock and ResetKey.
        /// They index fullKeyProg.key directly, while pkb needs KeyList.PhyToAppIndex first.
        /// </summary>
        public byte curPhyRow;
        public byte curPhyCol;
        /// <summary>
        /// Stays -1 until KeyLayerCmd_Execute stores the layer key slot that was chosen.
        /// </summary>
        public int cur_layer_key_index = -1;
        private Helpers.RelayCommand keyCommand;
        private Helpers.RelayCommand memCommand;
        private Helpers.RelayCommand keyLayerCommand;
        /// <summary>
        /// One reused buffer for LayerKeyText; every read overwrites and returns this same array
        /// instance.
        /// </summary>
        private string[] tempKeyText = new string[4];

        /// <summary>
        /// Creates the instance lazily on first read. The setter can replace it, and the public
        /// constructor can make other instances that Instance does not return.
        /// </summary>
        public static FullKeyProgViewModel Instance
        {
            get
            {
                if (FullKeyProgViewModel.m_instance == null)
                    FullKeyProgViewModel.m_instance = new FullKeyProgViewModel();
                return FullKeyProgViewModel.m_instance;
            }
            set => FullKeyProgViewModel.m_instance = value;
        }

        /// <summary>
        /// Wires each command to its handler. Handlers run only through these commands, so removing
        /// a line here disables that command.
        /// </summary>
        public FullKeyProgViewModel()
        {
            this.KeyLayerCmd = new Helpers.RelayCommand(new Action<object>(this.KeyLayerCmd_Execute));
            this.MemCmd = new Helpers.RelayCommand(new Action<object>(this.MemCmd_Execute));
            this.KeyCmd = new Helpers.RelayCommand(new Action<object>(this.KeyCmd_Execute));
            this.KeyUpDown = new Helpers.RelayCommand(new Action<object>(this.KeyUpDown_Execute));
        }

        public Helpers.RelayCommand KeyUpDown
        {
            get => this.keyUpDown;
            set => this.keyUpDown = value;
        }

        /// <summary>
        /// Takes a comma-separated "state,row,col" string. When a recording hook is active, the
        /// fields go into its click FIFO; otherwise it only updates the tip on the program-mode
        /// page.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            // A null CurPage means no sub page is open, so there is nothing to record and nothing
            // to tip.
            if (this.CurPage == (Uri)null)
                return;
            // Picks the first non-null hook in the order mod mode, program mode, key layer. If
            // more than one is set, the earlier view model wins.
            Hook hook = (Hook)null;
            if (ModModeViewModel.Instance.hook != null)
                hook = ModModeViewModel.Instance.hook;
            else if (ProgModeViewModel.Instance.hook != null)
                hook = ProgModeViewModel.Instance.hook;
            else if (KeyLayerViewModel.Instance.hook != null)
                hook = KeyLayerViewModel.Instance.hook;
            // Split happens before the hook test because both branches read strArray[0].
            string[] strArray = parameter.ToString().Split(',');
            if (hook != null)
            {
                // With a hook, the first three fields must parse as bytes or Convert.ToByte
                // throws. A state of 255 is dropped without writing an entry.
                byte num = Convert.ToByte(strArray[0]);
                if (num == byte.MaxValue)
                    return;
                byte row = Convert.ToByte(strArray[1]);
                byte col = Convert.ToByte(strArray[2]);
                // Fills the slot at writeAddr with type 0, the delay since the previous event from
                // progTim, and the state, row and column. The writes must finish before the index
                // advances.
                hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].type = (byte)0;
                hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].state = num;
                hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].row = row;
                hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].col = col;
                // Advances and wraps the write index. For example, with MAX_PROG_STEP of 100,
                // writeAddr 99 becomes 100 and then 0, so old entries are overwritten once the
                // ring is full.
                ++hook.clickKeyboardFIFO.writeAddr;
                hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
            else
            {
                // The tip applies only on the program-mode page, compared by relative URI. Any
                // other page returns with IsTipShow unchanged.
                if (this.CurPage != new Uri("Keyboard/M75F/Pages/ProgModePage.xaml", UriKind.Relative))
                    return;
                // The first field, used as a key identifier here, turns the tip on only for "K89".
                // Any other key turns it off.
                if (strArray[0] == "K89")
                    ProgModeViewModel.Instance.IsTipShow = true;
                else
                    ProgModeViewModel.Instance.IsTipShow = false;
            }
        }

        public FullKeyProgViewModel.KBMode KeyMode
        {
            get => this.keyMode;
            set => this.keyMode = value;
        }

        /// <summary>
        /// When FnCtrlSwap is true the two fixed margins are exchanged, so the Fn button is drawn
        /// where Ctrl normally is, and the reverse.
        /// </summary>
        public Thickness FnMargin => !NavigationViewModel.Instance.FnCtrlSwap ? this.fnMargin : this.ctrlMargin;

        public Thickness CtrlMargin => !NavigationViewModel.Instance.FnCtrlSwap ? this.ctrlMargin : this.fnMargin;

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is the same.
        /// </summary>
        public Thickness SelectorLocation
        {
            get => this.selectorLocation;
            set
            {
                this.selectorLocation = value;
                this.OnPropertyChanged("SelectorLocation");
            }
        }

        /// <summary>
        /// ShowSelector and HideSelector check the current value before setting it, so they avoid
        /// redundant notifications.
        /// </summary>
        public Visibility SelectorVisible
        {
            get => this.selectorVisible;
            set
            {
                this.selectorVisible = value;
                this.OnPropertyChanged("SelectorVisible");
            }
        }

        /// <summary>
        /// Reads the active memory slot number stored by MemCmd_Execute.
        /// </summary>
        public byte KeyMemNum => NavigationViewModel.Instance.devCfg.keyMemNum;

        /// <summary>
        /// Returns a caption for each of the 4 layer keys: the key text at its stored row and
        /// column when is_actived is 1, otherwise a placeholder. Any is_actived value other than 1
        /// counts as inactive. KeyList.keyStr must hold an entry at every active row and column.
        /// </summary>
        public string[] LayerKeyText
        {
            get
            {
                for (int index = 0; index < 4; ++index)
                {
                    if ((int)NavigationViewModel.Instance.layer_key[index].is_actived == 1)
                    {
                        int row = (int)NavigationViewModel.Instance.layer_key[index].row;
                        int col = (int)NavigationViewModel.Instance.layer_key[index].col;
                        this.tempKeyText[index] = KeyList.keyStr[row, col].ToString();
                    }
                    else
                        this.tempKeyText[index] = "空";
                }
                return this.tempKeyText;
            }
        }

        /// <summary>
        /// Always false, so any checked state bound to it never starts checked.
        /// </summary>
        public bool IsLayerKeyChecked => false;

        public Helpers.RelayCommand KeyCmd
        {
            get => this.keyCommand;
            set => this.keyCommand = value;
        }

        public Helpers.RelayCommand MemCmd
        {
            get => this.memCommand;
            set => this.memCommand = value;
        }

        public Helpers.RelayCommand KeyLayerCmd
        {
            get => this.keyLayerCommand;
            set => this.keyLayerCommand = value;
        }

        /// <summary>
        /// Expects the Grid holding the key buttons. Every child must be a ProgKeyboardButton or
        /// the foreach cast throws, and each child lands at its AppRow and AppCol, so two buttons
        /// with the same cell leave only the later one.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Builds a new 6 by 20 grid on each load, dropping buttons from an earlier load.
            this.pkb = new ProgKeyboardButton[6, 20];
            foreach (ProgKeyboardButton child in (parameter as Grid).Children)
                this.pkb[(int)child.AppRow, (int)child.AppCol] = child;
            // Buttons are synced only once key data exists; until then they keep their defaults.
            if (NavigationViewModel.Instance.fullKeyProg != null)
                this.ReloadAllKey();
            // Goes through the command rather than setting IsEnabled directly, so the OPEN branch
            // is the single place that enables the page.
            this.PageCmd.Execute((object)"OPEN");
        }

        /// <summary>
        /// Returns the page to a neutral state: no sub page, no selected key, selector hidden,
        /// program flags cleared. ProgFlagClear walks pkb, so LoadedCmd_Execute must have run
        /// first.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (this.CurPage != (Uri)null)
                this.CurPage = (Uri)null;
            if (this.curKey != null)
                this.curKey.IsSelected = false;
            if (this.SelectorVisible == Visibility.Visible)
                this.SelectorVisible = Visibility.Hidden;
            this.ProgFlagClear();
            // Raises a change notification named "LOCK" so listeners keyed to that name refresh.
            this.OnPropertyChanged("LOCK");
        }

        public override bool PageCmd_CanExecute(object parameter) => true;

        /// <summary>
        /// Parses the parameter as a FullKeyProgPageCmd name, ignoring case. A name that matches no
        /// member makes Enum.Parse throw.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), (string)parameter, true))
            {
                case FullKeyProgPageCmd.OPEN:
                    this.IsEnabled = true;
                    break;
                case FullKeyProgPageCmd.LOCK:
                    // Acts on the singleton's stored coordinates rather than this instance's
                    // fields, then goes back through SELECTOR_RETURN to close the selector and
                    // deselect the key.
                    this.ToggleKeyLock(Instance.curPhyRow, Instance.curPhyCol);
                    this.PageCmd.Execute((object)"SELECTOR_RETURN");
                    break;
                case FullKeyProgPageCmd.SELECTOR_RETURN:
                    this.HideSelector();
                    // curKey may still be null if no key has been picked since start-up.
                    if (this.curKey == null)
                        break;
                    this.curKey.IsSelected = false;
                    break;
                // Same pattern as LOCK: act on the stored key, then close the selector through
                // SELECTOR_RETURN.
                case FullKeyProgPageCmd.RESET:
                    this.ResetKey(Instance.curPhyRow, Instance.curPhyCol);
                    this.PageCmd.Execute((object)"SELECTOR_RETURN");
                    break;
                // Sub pages are opened by setting CurPage. Once it is non-null, KeyCmd_Execute
                // ignores key clicks and KeyUpDown_Execute starts handling input.
                case FullKeyProgPageCmd.MOD:
                    this.CurPage = new Uri("Keyboard/M75F/Pages/ModModePage.xaml", UriKind.Relative);
                    this.HideSelector();
                    break;
                case FullKeyProgPageCmd.PROG:
                    this.CurPage = new Uri("Keyboard/M75F/Pages/ProgModePage.xaml", UriKind.Relative);
                    this.HideSelector();
                    break;
                case FullKeyProgPageCmd.MEDIA:
                    this.CurPage = new Uri("Keyboard/M75F/Pages/MediaModePage.xaml", UriKind.Relative);
                    this.HideSelector();
                    break;
                // A sub page has closed, so the page runs the same cleanup as an unload.
                case FullKeyProgPageCmd.SUB_CLOSE_OVER:
                    this.UnloadedCmd_Execute((object)null);
                    break;
                // Writes the active memory slot to the chosen .bin file through MemToBinFile with
                // its second argument true. A cancelled dialog returns false and a closed one
                // returns null, and both skip the export.
                case FullKeyProgPageCmd.EXPORT:
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Filter = "键盘配置文件(*.bin)|*.bin";
                    bool? nullable = saveFileDialog.ShowDialog();
                    if (!(nullable.GetValueOrDefault() == true & nullable.HasValue))
                        break;
                    NavigationViewModel.Instance.MemToBinFile((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, true, saveFileDialog.FileName);
                    break;
                // Lowers EnabledLevel before the dialog. Every exit that does not reach
                // SendKeyMemNumOver raises it again if it is below zero.
                case FullKeyProgPageCmd.IMPORT:
                    MainWindowViewModel instance1 = MainWindowViewModel.Instance;
                    instance1.EnabledLevel = instance1.EnabledLevel - 1;
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.Filter = "键盘配置文件(*.bin)|*.bin";
                    nullable = openFileDialog.ShowDialog();
                    if (nullable.GetValueOrDefault() == true && nullable.HasValue)
                    {
                        // When loading the file into the active slot fails, only the EnabledLevel
                        // restore runs and the keys are not reloaded.
                        if (!NavigationViewModel.Instance.BinFileToMem((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, openFileDialog.FileName))
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel >= 0)
                                break;
                            MainWindowViewModel instance2 = MainWindowViewModel.Instance;
                            instance2.EnabledLevel = instance2.EnabledLevel + 1;
                            break;
                        }
                        // After a good load, calls MemToBinFile with false and no file name, then
                        // refreshes every button and sends the slot number. If no device is
                        // connected, SendKeyMemNumOver restores EnabledLevel.
                        NavigationViewModel.Instance.MemToBinFile((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, false, (string)null);
                        this.ReloadAllKey();
                        this.SendKeyMemNumOver();
                        break;
                    }
                    // Dialog cancelled: only the level lowered at the start of IMPORT is restored.
                    if (MainWindowViewModel.Instance.EnabledLevel >= 0)
                        break;
                    MainWindowViewModel instance3 = MainWindowViewModel.Instance;
                    instance3.EnabledLevel = instance3.EnabledLevel + 1;
                    break;
            }
        }

        /// <summary>
        /// Opens the selector only when no sub page is open and the clicked button has Normal style
        /// and is already selected. Otherwise the click is ignored and curKey keeps its old value.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (this.CurPage != (Uri)null || !((parameter as ProgKeyboardButton).CurStyle == KeyStyle.Normal) || !(parameter as ProgKeyboardButton).IsSelected)
                return;
            this.curKey = parameter as ProgKeyboardButton;
            this.curPhyRow = this.curKey.PhyRow;
            this.curPhyCol = this.curKey.PhyCol;
            // Centers the selector on the key, with a fixed offset of 50 horizontally and 28
            // vertically, minus 95 on each axis. For example, Left 100 and Width 40 give
            // 100+20+50-95 = 75, and Top 50 and Height 40 give 50+20+28-95 = 3.
            this.SelectorLocation = new Thickness(this.curKey.Margin.Left + this.curKey.Width / 2.0 + 50.0 - 95.0, this.curKey.Margin.Top + this.curKey.Height / 2.0 + 28.0 - 95.0, 0.0, 0.0);
            this.ShowSelector();
        }

        /// <summary>
        /// Closes the selector and deselects the key before switching pages. The parameter must
        /// convert to an int, and that value becomes the layer key slot the KeyLayer page edits.
        /// </summary>
        public void KeyLayerCmd_Execute(object parameter)
        {
            this.HideSelector();
            if (this.curKey != null)
                this.curKey.IsSelected = false;
            this.cur_layer_key_index = Convert.ToInt32(parameter);
            this.CurPage = new Uri("Keyboard/M75F/Pages/KeyLayerPage.xaml", UriKind.Relative);
        }

        /// <summary>
        /// Switches the active key memory slot. It first closes any sub page and the selector and
        /// clears all selections; the pkb check allows this to run before the page has loaded.
        /// </summary>
        public void MemCmd_Execute(object parameter)
        {
            this.CurPage = (Uri)null;
            this.HideSelector();
            if (this.pkb != null) this.KeySelectedClear();
            string str = parameter.ToString();
            switch (str)
            {
                // Slots 0 and 1 point fullKeyProg at the data for that slot and redraw the
                // buttons. Slots 2 and 3 change only the stored number and leave fullKeyProg and
                // the buttons as they were.
                case "KEYMEM0":
                case "123D":
                    NavigationViewModel.Instance.devCfg.keyMemNum = (byte)0;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                    this.ReloadAllKey();
                    break;
                case "ADDD":
                case "KEYMEM1":
                case "123S":
                    NavigationViewModel.Instance.devCfg.keyMemNum = (byte)1;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                    this.ReloadAllKey();
                    break;
                case "KEYMEM2":
                case "ADDS":
                    NavigationViewModel.Instance.devCfg.keyMemNum = (byte)2;
                    break;
                case "KEYMEM3":
                    NavigationViewModel.Instance.devCfg.keyMemNum = (byte)3;
                    break;
            }
            // Each named case is longer than one character, so those increment newTaskID. Only a
            // parameter of one character or less raises the "EXPORT" notification instead.
            if (parameter.ToString().Length > 1)
            {
                ++NavigationViewModel.Instance.newTaskID;
            }
            else
            {
                this.OnPropertyChanged("EXPORT");
            }
        }

        /// <summary>
        /// Sets the value only when it changes, so no redundant PropertyChanged is raised.
        /// </summary>
        private void ShowSelector()
        {
            if (this.SelectorVisible == Visibility.Visible)
                return;
            this.SelectorVisible = Visibility.Visible;
        }

        /// <summary>
        /// Any state other than Visible, including Collapsed, is left as it is.
        /// </summary>
        private void HideSelector()
        {
            if (this.SelectorVisible != Visibility.Visible)
                return;
            this.SelectorVisible = Visibility.Hidden;
        }

        /// <summary>
        /// Flips the stored lock flag between 0 and 1, mirrors it on the button, and queues one
        /// packet for the device. With no connection (conn_index -1) nothing changes. The caller
        /// passes physical coordinates, and these are mapped to pkb indices first.
        /// </summary>
        private void ToggleKeyLock(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index == -1)
                return;
            MainWindowViewModel instance1 = MainWindowViewModel.Instance;
            instance1.EnabledLevel = instance1.EnabledLevel - 1;
            byte appRow = phyRow;
            byte appCol = phyCol;
            KeyList.PhyToAppIndex(ref appRow, ref appCol);
            // Only 0 and 1 are toggled. Any other stored value is left in the data and the button,
            // but it is still sent below.
            if ((int)NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].locked == 1)
            {
                NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].locked = (byte)0;
                this.pkb[(int)appRow, (int)appCol].IsLocked = false;
            }
            else if ((int)NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].locked == 0)
            {
                NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].locked = (byte)1;
                this.pkb[(int)appRow, (int)appCol].IsLocked = true;
            }
            // Fills the send slot at writeAddr: bytes 0 to 2 hold 8, 3 and 1, byte 6 the row, byte
            // 7 the column, and byte 8 the lock flag shifted left by 4 (1 becomes 16). Unset bytes
            // keep whatever the slot held before.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)3;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phyCol;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phyRow;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((uint)NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].locked << 4);
            // Advances the ring index of the 512-entry send buffer, so 511 wraps to 0.
            ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= (ushort)512;
        }

        /// <summary>
        /// Restores mod settings to a plain key: interval, mode, mouse fields and type are set to
        /// 0, and keyRow and keyCol are set to the application coordinates of the key's own button,
        /// so the key maps to itself. The button must exist in pkb, or indexing it throws.
        /// </summary>
        public void Key_ModReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.interval = (byte)0;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.mode = (byte)0;
            byte phyRow1 = phyRow;
            byte phyCol1 = phyCol;
            KeyList.PhyToAppIndex(ref phyRow1, ref phyCol1);
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.keyCol = this.pkb[(int)phyRow1, (int)phyCol1].AppCol;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.keyRow = this.pkb[(int)phyRow1, (int)phyCol1].AppRow;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.mouseButton = (byte)0;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.mouseWheel = (byte)0;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.mouseX = (ushort)0;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.mouseY = (ushort)0;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.type = (byte)0;
        }

        /// <summary>
        /// Clears the macro: step 0, roll and combo off, rollDelay 30, and every per-step array set
        /// to null. Code that later reads these arrays, such as ProgFlagInit, must not index them
        /// while step is 0.
        /// </summary>
        public void Key_ProgReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.isRoll = (byte)0;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.rollDelay = (ushort)30;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.step = (byte)0;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.isComboMode = (byte)0;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.interval = (uint[])null;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.keyCol = (byte[])null;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.keyRow = (byte[])null;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.mouseButton = (byte[])null;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.status = (byte[])null;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.type = (byte[])null;
        }

        /// <summary>
        /// Media settings return to index 1 with data 0.
        /// </summary>
        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].media.index = (byte)1;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].media.data = (byte)0;
        }

        /// <summary>
        /// Returns a key to its defaults: mode 0, unlocked, with mod, macro and media settings
        /// cleared. It then recomputes the total macro step count, queues a packet, and redraws the
        /// button. It does nothing when no device is connected.
        /// </summary>
        public void ResetKey(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index == -1)
                return;
            MainWindowViewModel instance1 = MainWindowViewModel.Instance;
            instance1.EnabledLevel = instance1.EnabledLevel - 1;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mode = (byte)0;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].locked = (byte)0;
            this.Key_ModReset(phyRow, phyCol);
            this.Key_ProgReset(phyRow, phyCol);
            this.Key_MediaReset(phyRow, phyCol);
            // Runs after the key's mode is set to 0, so the reset key's macro steps are no longer
            // counted in the total.
            ushort allStep = this.UpdateAllStep();
            // The 16-bit total goes out low byte first in bytes 4 and 5. For example, 300 is sent
            // as 44 and 1. Byte 2 is 2 here, where ToggleKeyLock uses 1.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)allStep;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((uint)allStep >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)3;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)2;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phyCol;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phyRow;
            ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= (ushort)512;
            // The button is redrawn only after the packet is queued, using the data that was just
            // reset.
            this.ReloadKey(phyRow, phyCol);
        }

        /// <summary>
        /// Adds up prog.step over keys with mode 1 in the first 15 columns of the 6 rows and stores
        /// the total in fullKeyProg.allStep. The largest possible total, 90 keys times 255, is
        /// 22950, which fits in the ushort.
        /// </summary>
        public ushort UpdateAllStep()
        {
            ushort num = 0;
            for (byte index1 = 0; (int)index1 < 6; ++index1)
            {
                for (byte index2 = 0; (int)index2 < 15; ++index2)
                {
                    if ((int)NavigationViewModel.Instance.fullKeyProg.key[(int)index1, (int)index2].mode == 1)
                        num += NavigationViewModel.Instance.fullKeyProg.key[(int)index1, (int)index2].prog.step;
                }
            }
            NavigationViewModel.Instance.fullKeyProg.allStep = num;
            return num;
        }

        /// <summary>
        /// Covers the same 6 by 15 physical range as UpdateAllStep; ReloadKey skips positions with
        /// no button.
        /// </summary>
        private void ReloadAllKey()
        {
            for (byte index1 = 0; (int)index1 < 6; ++index1)
            {
                for (byte index2 = 0; (int)index2 < 15; ++index2)
                    this.ReloadKey(index1, index2);
            }
        }

        /// <summary>
        /// Walks the full 6 by 20 application grid and skips empty cells. pkb must already be
        /// built.
        /// </summary>
        public void KeySelectedClear()
        {
            for (int index1 = 0; index1 < 6; ++index1)
            {
                for (int index2 = 0; index2 < 20; ++index2)
                {
                    if (this.pkb[index1, index2] != null)
                        this.pkb[index1, index2].IsSelected = false;
                }
            }
        }

        public void KeyDownClear()
        {
            for (int index1 = 0; index1 < 6; ++index1)
            {
                for (int index2 = 0; index2 < 20; ++index2)
                {
                    if (this.pkb[index1, index2] != null)
                        this.pkb[index1, index2].IsKeyDown = false;
                }
            }
        }

        /// <summary>
        /// Hides the program-step markers on every button; ProgFlagInit sets them again for one
        /// macro.
        /// </summary>
        public void ProgFlagClear()
        {
            for (int index1 = 0; index1 < 6; ++index1)
            {
                for (int index2 = 0; index2 < 20; ++index2)
                {
                    if (this.pkb[index1, index2] != null)
                        this.pkb[index1, index2].ProgFlagVisible = false;
                }
            }
        }

        /// <summary>
        /// Marks the button for each macro step whose type is 0. The keyRow and keyCol arrays index
        /// pkb directly, so they must hold at least step entries within 6 by 20.
        /// </summary>
        public void ProgFlagInit(ProgKey progKey)
        {
            for (int index = 0; index < (int)progKey.step; ++index)
            {
                int keyCol = (int)progKey.keyCol[index];
                int keyRow = (int)progKey.keyRow[index];
                if ((int)progKey.type[index] == 0 && this.pkb[keyRow, keyCol] != null)
                    this.pkb[keyRow, keyCol].ProgFlagVisible = true;
            }
        }

        /// <summary>
        /// Copies one key's stored lock flag and mode onto its button. It returns when the grid,
        /// the button or the key data is missing, so it is safe to call before load or for
        /// positions with no button.
        /// </summary>
        public void ReloadKey(byte phyRow, byte phyCol)
        {
            byte appRow = phyRow;
            byte appCol = phyCol;
            KeyList.PhyToAppIndex(ref appRow, ref appCol);
            if (this.pkb == null || this.pkb[(int)appRow, (int)appCol] == null || NavigationViewModel.Instance.fullKeyProg == null)
                return;
            if ((int)NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].locked == 1)
                this.pkb[(int)appRow, (int)appCol].IsLocked = true;
            else if ((int)NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].locked == 0)
                this.pkb[(int)appRow, (int)appCol].IsLocked = false;
            // Mode 0 picks Normal, Change or Hot from mod.mode, mode 1 shows Prog and mode 2 shows
            // Media. Any other value leaves the button's previous Mode unchanged.
            switch (NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mode)
            {
                case 0:
                    switch (NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.mode)
                    {
                        case 0:
                            this.pkb[(int)appRow, (int)appCol].Mode = ProgMode.Normal;
                            break;
                        case 1:
                            this.pkb[(int)appRow, (int)appCol].Mode = ProgMode.Change;
                            break;
                        case 2:
                            this.pkb[(int)appRow, (int)appCol].Mode = ProgMode.Hot;
                            break;
                    }
                    break;
                case 1:
                    this.pkb[(int)appRow, (int)appCol].Mode = ProgMode.Prog;
                    break;
                case 2:
                    this.pkb[(int)appRow, (int)appCol].Mode = ProgMode.Media;
                    break;
            }
        }

        private void SendKeyMemNumOver()
        {
            // With no device connected, the lowered EnabledLevel is raised again and nothing is
            // sent.
            if (NavigationViewModel.Instance.conn_index == -1)
            {
                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    ++MainWindowViewModel.Instance.EnabledLevel;
                return;
            }
            // Queues a packet holding the active slot number in byte 3, with byte 2 set to 5. On
            // this path EnabledLevel is left as it is.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)3;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)5;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = NavigationViewModel.Instance.devCfg.keyMemNum;
            ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= (ushort)512;
        }

        /// <summary>
        /// Values start at 1, so a default KBMode of 0 matches neither member.
        /// </summary>
        public enum KBMode
        {
            Select = 1,
            Record = 2,
        }
    }
}
