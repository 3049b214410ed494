/*
 * Backs a keyboard's full-key programming page by pairing a grid of on-screen key buttons with the
 * physical key records held in NavigationViewModel.Instance.fullKeyProg. LoadedCmd_Execute builds
 * the button grid pkb, indexed by app row and column; ReloadKey and the other button helpers
 * convert physical coordinates to that index through KeyList.PhyToAppIndex. Picking a key stores
 * its physical coordinates and shows a selector, and later page commands (lock, reset, sub-pages,
 * import, export) act on those stored coordinates. Device changes are queued as reports into the
 * active connection's 512-slot send ring, usually after decrementing
 * MainWindowViewModel.Instance.EnabledLevel. Most helpers index pkb without a null check, so the
 * page must have been loaded first.
 */
using Helpers;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.XKL68
{
    /// <summary>
    /// Singleton view model; CurPage, PageCmd, IsEnabled and RaisePropertyChanged come from
    /// ViewModelBase, since this class does not declare them.
    /// </summary>
    public class FullKeyProgViewModel : ViewModelBase
    {
        /// <summary>
        /// The two margins for the Fn and Alt buttons; FnMargin and AltMargin exchange them when
        /// NavigationViewModel.Instance.FnAltSwap is set.
        /// </summary>
        private System.Windows.Thickness FnAltTwoBtn = new System.Windows.Thickness(528, 237, 0, 0);
        private System.Windows.Thickness AltFnTwoBtn = new System.Windows.Thickness(481, 237, 0, 0);

        public enum KBMode
        {
            Select = 1,
            Record = 2
        }

        /// <summary>
        /// Singletone
        /// </summary>
        private static FullKeyProgViewModel instance = null;

        /// <summary>
        /// Created lazily on first read; the setter can replace it, and every later read then
        /// returns the replacement.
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

        /// <summary>
        /// Receives key up/down events as a "state,row,col" string and either records them into an
        /// active hook or toggles the ProgPage tip.
        /// </summary>
        public RelayCommand KeyUpDown { set; get; }
        private KBMode keyMode;
        private System.Windows.Thickness mSelectorLocation;
        private System.Windows.Visibility mSelectorVisible = Visibility.Hidden;
        /// <summary>
        /// Physical row of the key last picked through KeyCmd_Execute; the LOCK and RESET page
        /// commands act on this key and the column below.
        /// </summary>
        public byte curPhyRow;
        public byte curPhyCol;
        /// <summary>
        /// Button grid indexed [AppRow, AppCol], 6 by 21, rebuilt on each load; cells for hidden
        /// buttons or absent positions stay null.
        /// </summary>
        public UserControl.ProgKeyboardButton[,] pkb;
        public UserControl.ProgKeyboardButton curKey;
        /// <summary>
        /// Stays -1 until KeyLayerCmd_Execute stores the chosen layer key index.
        /// </summary>
        public int cur_layer_key_index = -1;
        /// <summary>
        /// Reused by the LayerKeyText getter, which refills and returns this same array on each
        /// read.
        /// </summary>
        private string[] layerKeyText = new string[4];
        private RelayCommand key;
        private RelayCommand mem;
        private RelayCommand keyLayer;

        /// <summary>
        /// Wires each command property to its handler; none of them sets a can-execute check.
        /// </summary>
        public FullKeyProgViewModel() : base()
        {
            KeyLayerCmd = new RelayCommand(KeyLayerCmd_Execute);
            MemCmd = new RelayCommand(MemCmd_Execute);
            KeyCmd = new RelayCommand(KeyCmd_Execute);
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
        }

        /// <summary>
        /// Records only while some page's hook is active: the first non-null hook found among the
        /// Mod, Prog and KeyLayer view models, in that order, receives the event. Without a hook,
        /// the event only drives the tip on ProgPage.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            if (CurPage != null)
            {
                Hook hook = null;
                if (ModModeViewModel.Instance.hook != null) hook = ModModeViewModel.Instance.hook;
                else if (ProgModeViewModel.Instance.hook != null) hook = ProgModeViewModel.Instance.hook;
                else if (KeyLayerViewModel.Instance.hook != null) hook = KeyLayerViewModel.Instance.hook;

                // With a hook, the string must carry at least three comma-separated parts, each 0
                // to 255; Convert.ToByte throws otherwise.
                string[] ret = parameter.ToString().Split(',');

                if (hook != null)
                {
                    byte state = Convert.ToByte(ret[0]);
                    byte row = Convert.ToByte(ret[1]);
                    byte col = Convert.ToByte(ret[2]);

                    // Fills the FIFO slot at writeAddr; type 0 is the value ProgFlagInit treats as
                    // a keyboard step, and delay is the time read from the hook's progTim.
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0x00;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;

                    hook.clickKeyboardFIFO.writeAddr++;
                    // Wraps the write index into a ring of MAX_PROG_STEP slots, so a write at
                    // MAX_PROG_STEP - 1 moves the index back to 0 and later events overwrite the
                    // oldest ones.
                    hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
                }
                else if (CurPage == new Uri("../../Keyboard/XKL68/ProgPage.xaml", UriKind.Relative))
                {
                    // Only state "1" shows the tip; any other state hides it.
                    if (ret[0] == "1")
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

        public FullKeyProgViewModel.KBMode KeyMode
        {
            get { return this.keyMode; }
            set { this.keyMode = value; }
        }

        /// <summary>
        /// Computed on each read with no change notification raised here, so bindings see a
        /// FnAltSwap change only when refreshed elsewhere.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                return NavigationViewModel.Instance.FnAltSwap ? AltFnTwoBtn : FnAltTwoBtn;
            }
        }

        public Thickness AltMargin
        {
            get
            {
                return NavigationViewModel.Instance.FnAltSwap ? FnAltTwoBtn : AltFnTwoBtn;
            }
        }

        /// <summary>
        /// Top-left margin of the selector overlay; the setter raises SelectorLocation so the
        /// overlay moves.
        /// </summary>
        public System.Windows.Thickness SelectorLocation
        {
            get
            {
                return this.mSelectorLocation;
            }
            set
            {
                this.mSelectorLocation = value;
                this.RaisePropertyChanged("SelectorLocation");
            }
        }

        public System.Windows.Visibility SelectorVisible
        {
            get
            {
                return this.mSelectorVisible;
            }

            set
            {
                this.mSelectorVisible = value;
                RaisePropertyChanged("SelectorVisible");
            }
        }

        /// <summary>
        /// Reads the active memory slot number straight from the device configuration; no change
        /// notification is raised from here.
        /// </summary>
        public byte KeyMemNum
        {
            get { return NavigationViewModel.Instance.devCfg.keyMemNum; }
        }

        /// <summary>
        /// Builds one label per layer key, four in all: an active key (is_actived == 1) gets
        /// KeyList.keyStr at row + 1 and its own column, so a key stored at row 2, column 5 shows
        /// keyStr[3, 5]; inactive keys get an empty string.
        /// </summary>
        public string[] LayerKeyText
        {
            get {
                for (int i = 0; i < 4; i++)
                {
                    if (NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                    {
                        int row = NavigationViewModel.Instance.layer_key[i].row + 1;
                        int col = NavigationViewModel.Instance.layer_key[i].col;
                        this.layerKeyText[i] = RenraDex.Keyboard.XKL68.KeyList.keyStr[row, col].ToString();
                    }
                    else
                    {
                        this.layerKeyText[i] = "";
                    }
                }
               return this.layerKeyText; 
            }
        }

        /// <summary>
        /// Always returns false.
        /// </summary>
        public bool IsLayerKeyChecked
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Expects the Grid of buttons; every child is cast to ProgKeyboardButton by the foreach,
        /// so a child of any other type throws. Only visible buttons are stored, and a later button
        /// with the same AppRow and AppCol overwrites an earlier one.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.pkb = new UserControl.ProgKeyboardButton[6, 21];
            foreach (UserControl.ProgKeyboardButton pkb in (parameter as Grid).Children)
            {
                if (pkb.Visibility == System.Windows.Visibility.Visible) this.pkb[pkb.AppRow, pkb.AppCol] = pkb;
            }

            // Button states are refreshed only when a key data set is already selected; then OPEN
            // enables the page.
            if (NavigationViewModel.Instance.fullKeyProg != null) ReloadAllKey();

            this.PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Undoes page state: closes any sub-page, deselects the current key, hides the selector
        /// and clears program flags. ProgFlagClear indexes pkb without a null check, so
        /// LoadedCmd_Execute must have run first.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (this.CurPage != null) this.CurPage = null;
            if (this.curKey != null) this.curKey.IsSelected = false;
            if (this.SelectorVisible == Visibility.Visible) this.SelectorVisible = Visibility.Hidden;
            ProgFlagClear();
            // Raises a change notification under this name so listeners can clear pressed-key
            // state.
            this.RaisePropertyChanged("KeyDownClearByUserControl");
        }

        public RelayCommand KeyCmd
        {
            get { return this.key; }
            set { this.key = value; }
        }
        public RelayCommand MemCmd
        {
            get { return this.mem; }
            set { this.mem = value; }
        }
        public RelayCommand KeyLayerCmd
        {
            get { return this.keyLayer; }
            set { this.keyLayer = value; }
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parses the parameter case-insensitively; a value that is not a string, or names no
            // FullKeyProgPageCmd member, throws.
            FullKeyProgPageCmd enumParameter = (FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), (string)parameter, true);
             switch (enumParameter)
            {
              case FullKeyProgPageCmd.OPEN:
                    this.IsEnabled = true;
                    break;

                case FullKeyProgPageCmd.LOCK:
                    // Toggles the lock of the stored key, then runs SELECTOR_RETURN through
                    // PageCmd so the selector closes and the key is deselected.
                    LockKey(Instance.curPhyRow, Instance.curPhyCol);
                    this.PageCmd.Execute("SELECTOR_RETURN");
                    break;

                case FullKeyProgPageCmd.SELECTOR_RETURN:
                    SelectorHide();
                    if (this.curKey != null) this.curKey.IsSelected = false;
                    break;

                case FullKeyProgPageCmd.RESET:
                    // Resets the stored key to defaults, then closes the selector the same way as
                    // LOCK.
                    ResetKey(Instance.curPhyRow, Instance.curPhyCol);
                    this.PageCmd.Execute("SELECTOR_RETURN");
                    break;

                // MOD, PROG and MEDIA open a sub-page and hide the selector but leave the current
                // key selected for that page to use.
                case FullKeyProgPageCmd.MOD:
                    this.CurPage = new Uri("../../Keyboard/XKL68/ModPage.xaml", UriKind.Relative);
                    SelectorHide();
                    break;

                case FullKeyProgPageCmd.PROG:
                    this.CurPage = new Uri("../../Keyboard/XKL68/ProgPage.xaml", UriKind.Relative);
                    SelectorHide();
                    break;

                case FullKeyProgPageCmd.MEDIA:
                    this.CurPage = new Uri("../../Keyboard/XKL68/MediaPage.xaml", UriKind.Relative);
                    SelectorHide();
                    break;

                // Reuses the unload cleanup when a sub-page reports that it has closed.
                case FullKeyProgPageCmd.SUB_CLOSE_OVER:
                    this.UnloadedCmd_Execute(null);
                    break;

                // Writes the active memory slot to the chosen .bin file; cancelling the dialog
                // writes nothing.
                case FullKeyProgPageCmd.EXPORT:
                    Microsoft.Win32.SaveFileDialog fileDialog = new Microsoft.Win32.SaveFileDialog();

                    fileDialog.Filter = "Bin Files(.bin)|*.bin";
                    bool? result = fileDialog.ShowDialog();
                    if (result == true)
                    {
                        NavigationViewModel.Instance.MemToBinFile((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, true, fileDialog.FileName);
                    }
                    break;

                case FullKeyProgPageCmd.IMPORT:
                    // Lowers EnabledLevel for the whole import; each exit raises it back, but only
                    // while it is below zero, except a successful import while connected, which
                    // leaves it lowered after queuing the load command.
                    MainWindowViewModel.Instance.EnabledLevel--;
                    Microsoft.Win32.OpenFileDialog loadfileDialog = new Microsoft.Win32.OpenFileDialog();
                    loadfileDialog.Filter = "Bin Files(.bin)|*.bin";
                    result = loadfileDialog.ShowDialog();
                    if (result == true)
                    {
                        // A failed load leaves the key data unreloaded and returns straight away
                        // after restoring EnabledLevel.
                        if (NavigationViewModel.Instance.BinFileToMem((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, loadfileDialog.FileName) == false)
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0) MainWindowViewModel.Instance.EnabledLevel++;
                            return;
                        }

                        // Called with false and no file name right after a successful load, before
                        // the buttons are redrawn from the new data.
                        NavigationViewModel.Instance.MemToBinFile((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, false, null);

                        this.ReloadAllKey();
                        // conn_index -1 means no connected device, so nothing is queued.
                        if (NavigationViewModel.Instance.conn_index != -1) Send_Load_KeyMatrixCmd();
                        else if (MainWindowViewModel.Instance.EnabledLevel < 0) MainWindowViewModel.Instance.EnabledLevel++;
                    }
                    else
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0) MainWindowViewModel.Instance.EnabledLevel++;
                    }
                    break;
            }
        }

        public void KeyCmd_Execute(object parameter)
        {
            // Opens the selector only with no sub-page open, on a Normal-style button that has just
            // become selected.
            if (this.CurPage == null && (parameter as UserControl.ProgKeyboardButton).CurStyle == UserControl.KeyStyle.Normal && (parameter as UserControl.ProgKeyboardButton).IsSelected)
            {
                // Keeps the button and its physical coordinates; LOCK and RESET later read
                // curPhyRow and curPhyCol.
                this.curKey = parameter as UserControl.ProgKeyboardButton;
                this.curPhyRow = this.curKey.PhyRow;
                this.curPhyCol = this.curKey.PhyCol;
                // Centres the selector on the key with fixed offsets: a key at Left 100, Top 60,
                // 40 by 40 gives Left 100 + 20 + 50 - 95 = 75 and Top 60 + 20 + 28 - 95 = 13.
                this.SelectorLocation = new Thickness(this.curKey.Margin.Left + this.curKey.Width / 2 + 50 - 95, this.curKey.Margin.Top + this.curKey.Height / 2 + 28 - 95, 0, 0);
                SelectorShow();
            }
        }

        /// <summary>
        /// Closes the selector and deselects the key before opening the layer page, so the
        /// parameter must convert to an integer index.
        /// </summary>
        public void KeyLayerCmd_Execute(object parameter)
        {
            this.SelectorHide();
            if (this.curKey != null) this.curKey.IsSelected = false;
            this.cur_layer_key_index = Convert.ToInt32(parameter);
            this.CurPage = new Uri("../../Keyboard/XKL68/KeyLayerPage.xaml", UriKind.Relative);
        }

        /// <summary>
        /// Switches memory slot by name or digit. Slots 0 and 1 also swap fullKeyProg to
        /// fullKeyProgM1 or fullKeyProgM2 and redraw the buttons, while slots 2 and 3 only change
        /// keyMemNum; an unknown value changes nothing but still runs the final step.
        /// </summary>
        public void MemCmd_Execute(object parameter)
        {
            this.CurPage = null;
            this.SelectorHide();
            // pkb is null before the page first loads, so clearing selection is skipped then.
            if (this.pkb != null) this.KeySelectedClear();

            switch (parameter.ToString())
            {
                case "Main":
                case "0":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 0;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                    this.ReloadAllKey();
                    break;

                case "Boost":
                case "1":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 1;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                    this.ReloadAllKey();
                    break;

                case "Sniper":
                case "2":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 2;
                    break;

               case "Runner":
                case "3":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 3;
                    break;
            }

            // Named parameters ("Main", "Boost", "Sniper", "Runner") increment newTaskID; single
            // digits raise ReloadByUserControl instead, so "1" and "Boost" pick the same slot but
            // notify differently.
            if (parameter.ToString().Length > 1)
            {
                NavigationViewModel.Instance.newTaskID ++;
            }
            else
            {
                this.RaisePropertyChanged("ReloadByUserControl");
            }
        }

        /// <summary>
        /// Sets the value only when it differs, avoiding redundant change notifications.
        /// </summary>
        private void SelectorShow()
        {
            if (this.SelectorVisible != Visibility.Visible) this.SelectorVisible = Visibility.Visible;
        }

        /// <summary>
        /// Same guard as SelectorShow, for hiding.
        /// </summary>
        private void SelectorHide()
        {
            if (this.SelectorVisible == Visibility.Visible) this.SelectorVisible = Visibility.Hidden;
        }

        /// <summary>
        /// Acts only while connected. Toggles locked between 0 and 1, updating data and button
        /// together; any other stored value is left as it is but still sent. EnabledLevel is
        /// lowered here and not raised back in this method.
        /// </summary>
        private void LockKey(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                byte ret_row = phyRow;
                byte ret_col = phyCol;
                // Converts the copies in place, so phyRow and phyCol keep indexing the key data
                // while ret_row and ret_col index pkb.
                KeyList.PhyToAppIndex(ref ret_row, ref ret_col);

                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                    this.pkb[ret_row, ret_col].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 1;
                    this.pkb[ret_row, ret_col].IsLocked = true;
                }

                int connIndex = NavigationViewModel.Instance.conn_index;
                // Report bytes 0 to 2 are 8, 3, 1; byte 6 holds the row and byte 7 the column;
                // other bytes of the slot are not written here.
                NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr, 1] = 3;
                NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr, 2] = 1;
                NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr, 7] = phyCol;
                NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr, 6] = phyRow;
                // Lock flag in the high nibble: locked 1 sends 0x10, locked 0 sends 0x00.
                NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr, 8] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked << 4);
                NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr++;
                // The send ring holds 512 reports; the index wraps from 511 back to 0.
                NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Clears remapping settings and points the mod target at the key's own AppRow and AppCol,
        /// read from its button, so pkb must hold a button at that position.
        /// </summary>
        public void Key_ModReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.interval = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode = 0;
            byte ret_row = phyRow;
            byte ret_col = phyCol;
            KeyList.PhyToAppIndex(ref ret_row, ref ret_col);
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyCol = this.pkb[ret_row, ret_col].AppCol;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyRow = this.pkb[ret_row, ret_col].AppRow;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseButton = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseWheel = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseX = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseY = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.type = 0;
        }

        /// <summary>
        /// Empties the macro: step 0 with null step arrays, and a roll delay of 30. With step 0,
        /// ProgFlagInit never indexes the null arrays.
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
        /// Media settings go back to index 1 with data 0.
        /// </summary>
        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 1;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0;
        }

        /// <summary>
        /// Acts only while connected: returns the key to mode 0 and unlocked, resets all three
        /// setting groups, queues report 8, 3, 2, then redraws the key. EnabledLevel is lowered
        /// here and not raised back in this method.
        /// </summary>
        public void ResetKey(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode = 0;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;

                // data reset
                Key_ModReset(phyRow, phyCol);
                Key_ProgReset(phyRow, phyCol);
                Key_MediaReset(phyRow, phyCol);

                // Must follow Key_ProgReset so this key's steps have already dropped out of the
                // total.
                UInt16 allStepVal = UpdateAllStep();
                int connIndex = NavigationViewModel.Instance.conn_index;
                // Total step count goes in little-endian order: 300 (0x012C) sends 0x2C in byte 4
                // and 0x01 in byte 5.
                NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr, 4] = (byte)allStepVal;
                NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr, 5] = (byte)(allStepVal >> 8);
                NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr, 1] = 3;
                NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr, 2] = 2;
                NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr, 7] = phyCol;
                NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr, 6] = phyRow;
                NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr %= 512;

                this.ReloadKey(phyRow, phyCol);
            }
        }

        /// <summary>
        /// Adds prog.step over the 5 by 16 physical keys whose mode is 1, stores the sum as allStep
        /// and returns it; the UInt16 sum wraps past 65535 in an unchecked context.
        /// </summary>
        public UInt16 UpdateAllStep()
        {
            UInt16 sum = 0;
            for (byte i = 0; i < 5; i++)
            {
                for (byte j = 0; j < 16; j++)
                {
                    if (NavigationViewModel.Instance.fullKeyProg.key[i, j].mode == 0x01)
                    {
                        sum += NavigationViewModel.Instance.fullKeyProg.key[i, j].prog.step;
                    }
                }
            }
            NavigationViewModel.Instance.fullKeyProg.allStep = sum;
            return sum;
        }

        /// <summary>
        /// Walks the 5 by 16 physical grid; ReloadKey skips positions with no button.
        /// </summary>
        private void ReloadAllKey()
        {
            for (byte phyRow = 0; phyRow < 5; phyRow++)
            {
                for (byte phyCol = 0; phyCol < 16; phyCol++)
                {
                    this.ReloadKey(phyRow, phyCol);
                }
            }
        }

        /// <summary>
        /// Deselects every button in the 6 by 21 grid; pkb itself must not be null.
        /// </summary>
        public void KeySelectedClear()
        {
            for (int r = 0; r < 6; r++)
            {
                for (int c = 0; c < 21; c++)
                {
                    if (this.pkb[r, c] != null) this.pkb[r, c].IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Clears the pressed look on every button; pkb must not be null.
        /// </summary>
        public void KeyDownClear()
        {
            for (int r = 0; r < 6; r++)
            {
                for (int c = 0; c < 21; c++)
                {
                    if (this.pkb[r, c] != null) this.pkb[r, c].IsKeyDown = false;
                }
            }
        }

        /// <summary>
        /// Hides every program-step flag; pkb must not be null.
        /// </summary>
        public void ProgFlagClear()
        {
            for (int r = 0; r < 6; r++)
            {
                for (int c = 0; c < 21; c++)
                {
                    if (this.pkb[r, c] != null) this.pkb[r, c].ProgFlagVisible = false;
                }
            }
        }

        /// <summary>
        /// Lights the flag on the buttons used by keyboard steps (type 0) of a macro; keyRow and
        /// keyCol index pkb directly, and each array must hold at least step entries.
        /// </summary>
        public void ProgFlagInit(ProgKey progKey)
        {
            for (int i = 0; i < progKey.step; i++)
            {
                int col = progKey.keyCol[i];
                int row = progKey.keyRow[i];
                if (progKey.type[i] == 0)
                {
                    if (this.pkb[row, col] != null) this.pkb[row, col].ProgFlagVisible = true;
                }
            }
        }

        /// <summary>
        /// Sets the lock mark only for locked values 0 and 1. Mode 0 picks Normal, Change or Hot
        /// from mod.mode 0, 1 or 2, mode 1 is Prog and mode 2 is Media; any other value leaves the
        /// button's Mode unchanged.
        /// </summary>
        public void ReloadKey(byte phyRow, byte phyCol)
        {
            //According to PhyToAppIndex function(), you can draw a table.
            byte ret_row = phyRow;
            byte ret_col = phyCol;
            KeyList.PhyToAppIndex(ref ret_row, ref ret_col);
            // Does nothing before load, for positions without a button, or when no key data set is
            // selected.
            if (this.pkb != null && this.pkb[ret_row, ret_col] != null && NavigationViewModel.Instance.fullKeyProg != null)
            {
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                {
                    this.pkb[ret_row, ret_col].IsLocked = true;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                {
                    this.pkb[ret_row, ret_col].IsLocked = false;
                }

                switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode)
                {
                    case 0x00:
                        {
                            switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode)
                            {
                                case 0x00:
                                    this.pkb[ret_row, ret_col].Mode = UserControl.ProgMode.Normal;
                                    break;

                                case 0x01:
                                    this.pkb[ret_row, ret_col].Mode = UserControl.ProgMode.Change;
                                    break;

                                case 0x02:
                                    this.pkb[ret_row, ret_col].Mode = UserControl.ProgMode.Hot;
                                    break;
                            }

                            break;
                        }
                    case 0x01:
                        {
                            this.pkb[ret_row, ret_col].Mode = UserControl.ProgMode.Prog;
                            break;
                        }
                    case 0x02:
                        {
                            this.pkb[ret_row, ret_col].Mode = UserControl.ProgMode.Media;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Queues report 8, 3, 5 with the active slot number in byte 3; callers must first check
        /// that conn_index is not -1.
        /// </summary>
        private void Send_Load_KeyMatrixCmd()
        {
            int connIndex = NavigationViewModel.Instance.conn_index;
            NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr, 1] = 3;
            NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr, 2] = 5;
            NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr, 3] = NavigationViewModel.Instance.devCfg.keyMemNum;
            NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr %= 512;
        }
    }
}
