/*
 * Drives the SK98 full-keyboard programming page. On load it collects a 6-by-19 grid of
 * ProgKeyboardButton controls and mirrors each physical key's entry in NavigationViewModel's
 * fullKeyProg onto its button (lock state and mode). Clicking a normal key records its physical
 * position and opens a selector; page commands from that selector then lock or reset the key, or
 * switch CurPage to the modifier, macro, media or layer-key sub-page. Lock and reset changes are
 * written to the shared model first and then queued as one row in the connected device's 512-row
 * send ring. Key up/down events go into the recording FIFO of whichever sub-page hook is active,
 * and memory commands swap which stored key set fullKeyProg refers to.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RenraDex.UserControl;
using Microsoft.Win32;

namespace RenraDex.Keyboard.SK98
{
    /// <summary>
    /// 一键键码配置视图模型
    /// </summary>
    public class FullKeyProgViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Two interaction modes stored through KeyMode; the explicit values start at 1, so a
        /// default-initialised keyMode field holds 0, which matches neither member.
        /// </summary>
        public enum KBMode
        {
            Select = 1,
            Record = 2
        }
        private static FullKeyProgViewModel instance = null;
        /// <summary>
        /// Created lazily on first read and shared with other view models; the setter can replace
        /// it, and PageCmd_Execute reads curPhyRow and curPhyCol through Instance, so a replaced
        /// instance changes which selection LOCK and RESET act on.
        /// </summary>
        public static FullKeyProgViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FullKeyProgViewModel();
                }
                return FullKeyProgViewModel.instance;
            }
            set { FullKeyProgViewModel.instance = value; }
        }
        /// <summary>
        /// Two positions 47 units apart horizontally that FnMargin and AltMargin hand out, swapped
        /// for firmware whose version string ends in 6.
        /// </summary>
        private Thickness fnMargin = new Thickness(528, 237, 0, 0);
        private Thickness altMargin = new Thickness(481, 237, 0, 0);
        private Thickness selectorLocation = new Thickness(0, 0, 0, 0);
        private Helpers.RelayCommand keyCmd;
        private Helpers.RelayCommand memCmd;
        private Helpers.RelayCommand keyLayerCmd = null;
        private Visibility selectorVisible = Visibility.Hidden;
        private KBMode keyMode;
        /// <summary>
        /// Buttons indexed by [AppRow, AppCol], filled in LoadedCmd_Execute; null until the page
        /// loads, and slots with no button stay null, which is why the loops over it check each
        /// entry.
        /// </summary>
        public ProgKeyboardButton[,] pkb;
        /// <summary>
        /// Index of the layer key chosen in KeyLayerCmd_Execute; -1 until one is chosen.
        /// </summary>
        public int cur_layer_key_index = -1;
        public FullKeyProgViewModel()
        {
            this.KeyLayerCmd = new Helpers.RelayCommand(this.KeyLayerCmd_Execute);
            this.MemCmd = new Helpers.RelayCommand(this.MemCmd_Execute);
            this.KeyCmd = new Helpers.RelayCommand(this.KeyCmd_Execute);
            this.KeyUpDown = new Helpers.RelayCommand(this.KeyUpDown_Execute);
        }
        private Helpers.RelayCommand keyUpDown = null;
        public Helpers.RelayCommand KeyUpDown
        {
            get { return this.keyUpDown; }
            set { this.keyUpDown = value; }
        }
        /// <summary>
        /// Expects parameter text of the form "state,row,col"; e.g. "1,2,5" gives state 1 at
        /// physical row 2, column 5. Does nothing while no sub-page is open.
        /// </summary>
        public void KeyUpDown_Execute(Object parameter)
        {
            if (CurPage != null)
            {

                // The hook comes from the first of the modifier, macro and layer-key view models
                // that has one, checked in that order.
                Hook t_hook = null;
                if (ModModeViewModel.Instance.hook != null)
                {
                    t_hook = ModModeViewModel.Instance.hook;
                }
                else if (ProgModeViewModel.Instance.hook != null)
                {
                    t_hook = ProgModeViewModel.Instance.hook;
                }
                else if (KeyLayerViewModel.Instance.hook != null)
                {
                    t_hook = KeyLayerViewModel.Instance.hook;
                }
                // parameter must not be null; with a hook present, fewer than three
                // comma-separated fields make data[1] or data[2] throw.
                string[] data = parameter.ToString().Split(',');
                if (t_hook != null)
                {
                    // Convert.ToByte throws on text that isn't a number from 0 to 255, so a
                    // malformed parameter aborts before the FIFO is touched.
                    byte state = Convert.ToByte(data[0]);
                    byte phy_row = Convert.ToByte(data[1]);
                    byte phy_col = Convert.ToByte(data[2]);
                    {
                        // Fills the slot at writeAddr with a type-0 entry stamped with progTim's
                        // delay, then advances writeAddr; the modulo makes it a ring, so with
                        // MAX_PROG_STEP of N, a write at N-1 wraps to 0 and later writes overwrite
                        // earlier slots.
                        t_hook.clickKeyboardFIFO.data[t_hook.clickKeyboardFIFO.writeAddr].type = 0;
                        t_hook.clickKeyboardFIFO.data[t_hook.clickKeyboardFIFO.writeAddr].delay = t_hook.progTim.GetDelay();
                        t_hook.clickKeyboardFIFO.data[t_hook.clickKeyboardFIFO.writeAddr].state = state;
                        t_hook.clickKeyboardFIFO.data[t_hook.clickKeyboardFIFO.writeAddr].row = phy_row;
                        t_hook.clickKeyboardFIFO.data[t_hook.clickKeyboardFIFO.writeAddr].col = phy_col;
                        t_hook.clickKeyboardFIFO.writeAddr++;
                        t_hook.clickKeyboardFIFO.writeAddr %= t_hook.MAX_PROG_STEP;
                    }
                }
                else
                {
                    // With no hook, only the macro page reacts: a state of "6" shows its tip and
                    // any other value hides it. Uri equality compares the relative paths, not the
                    // instances.
                    if (this.CurPage == new Uri("Keyboard/SK98/KeyProg.xaml", UriKind.Relative))
                    {
                        if (data[0] == "6")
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
        public KBMode KeyMode
        {
            get { return this.keyMode; }
            set { this.keyMode = value; }
        }
        public Thickness FnMargin
        {
            get
            {
                // Takes the last character of RomVer, so RomVer must be non-empty; e.g. a version
                // ending in "6" gives this position 481,237 instead of 528,237.
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "6")
                {
                    //6兼容性版键盘
                    return this.altMargin;
                }
                else
                {
                    return this.fnMargin;
                }
            }
        }
        public Thickness AltMargin
        {
            get
            {
                // Mirror of FnMargin: both properties swap together, so the two positions are
                // never handed out to the same key.
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "6")
                {
                    //6兼容性版键盘
                    return this.fnMargin;
                }
                else
                {
                    return this.altMargin;
                }
            }
        }
        public Thickness SelectorLocation
        {
            get { return this.selectorLocation; }
            set 
            { 
                this.selectorLocation = value;
                this.OnPropertyChanged("SelectorLocation");
            }
        }
        public Visibility SelectorVisible
        {
            get { return this.selectorVisible; }
            set 
            { 
                this.selectorVisible = value;
                this.OnPropertyChanged("SelectorVisible");
            }
        }
        /// <summary>
        /// Read-only view of the slot number stored in devCfg; MemCmd_Execute writes that value and
        /// raises the change notification for this property.
        /// </summary>
        public byte KeyMemNum
        {
            get { return NavigationViewModel.Instance.devCfg.keyMemNum; }
        }

        private string[] layerKeyText = new string[4];
        /// <summary>
        /// Recomputed on every read for the four layer keys. An active key shows the label KeyList
        /// holds at its row and column, and an inactive one shows the fixed setting prompt. The
        /// same array instance is overwritten and returned each time.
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
                        layerKeyText[i] = "设置";
                    }
                }
                return layerKeyText;
            }
        }

        /// <summary>
        /// Always reports false.
        /// </summary>
        public bool IsLayerKeyChecked
        {
            get {
                return false;
            }
        }

        /// <summary>
        /// parameter must be the Grid holding the buttons. The foreach casts every child to
        /// ProgKeyboardButton, so any other child type throws InvalidCastException. A fresh 6-by-19
        /// array replaces any earlier one, and a button whose AppRow or AppCol falls outside it
        /// throws.
        /// </summary>
        public override void LoadedCmd_Execute(Object parameter)
        {
            pkb = new ProgKeyboardButton[6, 19];
            foreach (ProgKeyboardButton button in (parameter as Grid).Children)
            {
                this.pkb[button.AppRow, button.AppCol] = button;
            }
            // The key set may not be loaded yet; the buttons then keep their XAML state until
            // MemCmd_Execute or ResetKey reloads them.
            if (NavigationViewModel.Instance.fullKeyProg != null)
            {
                ReloadPhyKB();
            }
            // Goes through PageCmd, so IsEnabled is set by the same path as the other page
            // commands.
            this.PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Also serves as the SUB_CLOSE_OVER cleanup: it closes any sub-page, deselects the current
        /// key, hides the selector and macro flags, and raises LayerKeyText so bindings re-read the
        /// layer key labels.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (CurPage != null)
            {
                this.CurPage = null;
            }
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            if (SelectorVisible == Visibility.Visible)
            {
                this.SelectorVisible = Visibility.Hidden;
            }
            // ProgFlagClear indexes pkb, so this relies on LoadedCmd_Execute having run first.
            ProgFlagClear();
            this.OnPropertyChanged("LayerKeyText");
        }
        public override bool PageCmd_CanExecute(Object parameter)
        {
            return true;
        }
        /// <summary>
        /// The parameter is parsed case-insensitively, so "lock" and "LOCK" both match; a name not
        /// in FullKeyProgPageCmd makes Enum.Parse throw.
        /// </summary>
        public override void PageCmd_Execute(Object parameter)
        {
            FullKeyProgPageCmd cmd;
            cmd = (FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case FullKeyProgPageCmd.OPEN:
                    this.IsEnabled = true;
                    break;
                case FullKeyProgPageCmd.LOCK:
                    // LOCK and RESET act on the key captured by KeyCmd_Execute, then re-enter this
                    // method with SELECTOR_RETURN to hide the selector and deselect that key.
                    ReversePhyKeyLockState(Instance.curPhyRow, Instance.curPhyCol);
                    this.PageCmd.Execute("SELECTOR_RETURN");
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
                    this.PageCmd.Execute("SELECTOR_RETURN");
                    break;
                // Sub-page commands hide the selector but leave the key selected, and curPhyRow
                // and curPhyCol stay as set.
                case FullKeyProgPageCmd.MOD:
                    this.CurPage = new Uri("Keyboard/SK98/ModMode.xaml", UriKind.Relative);
                    SelectorClose();
                    break;
                case FullKeyProgPageCmd.PROG:
                    this.CurPage = new Uri("Keyboard/SK98/KeyProg.xaml", UriKind.Relative);
                    SelectorClose();
                    break;
                case FullKeyProgPageCmd.MEDIA:
                    this.CurPage = new Uri("Keyboard/SK98/Media.xaml", UriKind.Relative);
                    SelectorClose();
                    break;
                case FullKeyProgPageCmd.SUB_CLOSE_OVER:
                    UnloadedCmd_Execute(null);
                    break;
            }
        }
        public Helpers.RelayCommand KeyCmd
        {
            get { return this.keyCmd; }
            set { this.keyCmd = value; }
        }
        public Helpers.RelayCommand MemCmd
        {
            get { return this.memCmd; }
            set { this.memCmd = value; }
        }
        public Helpers.RelayCommand KeyLayerCmd
        {
            get { return this.keyLayerCmd; }
            set { this.keyLayerCmd = value; }
        }
        /// <summary>
        /// Key under the selector and its physical coordinates, set in KeyCmd_Execute; LOCK and
        /// RESET use the coordinates, not the button.
        /// </summary>
        public ProgKeyboardButton curKey;
        public byte curPhyRow;
        public byte curPhyCol;
        public void KeyCmd_Execute(Object parameter)
        {
            // The selector opens only when no sub-page is shown and the clicked key is a
            // Normal-style key that is now selected.
            if (CurPage == null && (parameter as ProgKeyboardButton).CurStyle == KeyStyle.Normal && (parameter as ProgKeyboardButton).IsSelected)
            {
                curKey = parameter as ProgKeyboardButton;
                curPhyRow = curKey.PhyRow;
                curPhyCol = curKey.PhyCol;
                // Shifts the selector's origin from the key centre by 50-95 = -45 across and 28-95
                // = -67 down; e.g. a key at Margin 100,50 with Width and Height 40 centres at
                // 120,70 and gives 75,3.
                this.SelectorLocation = new Thickness(curKey.Margin.Left + curKey.Width / 2 + 50 - 95, curKey.Margin.Top + curKey.Height / 2 + 28 - 95, 0, 0);
                SelectorOpen();
            }
        }
        /// <summary>
        /// Closes the selector and deselects before opening the layer-key page; the parameter must
        /// convert to int and is kept in cur_layer_key_index.
        /// </summary>
        public void KeyLayerCmd_Execute(Object parameter)
        {
            SelectorClose();
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            cur_layer_key_index = System.Convert.ToInt32(parameter);
            this.CurPage = new Uri("Keyboard/SK98/KeyLayer.xaml", UriKind.Relative);
        }
        /// <summary>
        /// Always clears the sub-page, the selector and every key selection first, even when the
        /// parameter matches no case.
        /// </summary>
        public void MemCmd_Execute(Object parameter)
        {
            this.CurPage = null;
            SelectorClose();
            KeySelectedClear();
            string par = parameter.ToString();
            switch (par)
            {
                // Slots 0 and 1 switch fullKeyProg to the stored set M1 or M2 and reload every
                // button from it. Slots 2 and 3 only record the number, so the buttons keep
                // showing the previous set. "6" selects slot 1, like "2".
                case "":
                case "1":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 0;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                    ReloadPhyKB();
                    break;
                case "2":
                case "6":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 1;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                    ReloadPhyKB();
                    break;
                case "3":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 2;
                    break;
                case "9":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 3;
                    break;
                default:
                    break;
            }
            // Every matched case is at most one character, so a longer parameter changes no slot:
            // it only does the clearing above and bumps newTaskID, and KeyMemNum gets no change
            // notification.
            if (parameter.ToString().Length > 1)
            {
                //键盘角标另说
                NavigationViewModel.Instance.newTaskID++;
            }
            else
            {
                this.OnPropertyChanged("KeyMemNum");
            }
        }
        /// <summary>
        /// Writes only on a real change, so the setter does not raise PropertyChanged redundantly.
        /// </summary>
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
        /// Does nothing when no device is connected (conn_index -1). Otherwise it lowers
        /// EnabledLevel, flips the model's lock flag and the button's IsLocked, then queues one
        /// packet.
        /// </summary>
        private void ReversePhyKeyLockState(byte phy_row, byte phy_col)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                byte row = phy_row;
                byte col = phy_col;
                GetLogicFromPhysics(ref row, ref col);

                // Only 0 and 1 toggle; any other stored value is left as it is, yet the packet
                // below is still queued carrying it.
                if (NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked == 1)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked = 0;
                    this.pkb[row, col].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked == 0)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked = 1;
                    this.pkb[row, col].IsLocked = true;
                }
                // Packet layout in the current ring row: bytes 0 and 1 are 8 and 3, and byte 2 is
                // 0 here where ResetKey puts 1. Byte 3 holds the physical row and byte 4 the
                // column. Byte 5 holds the lock flag shifted into the high nibble, so locked gives
                // 0x10 and unlocked 0x00.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = phy_row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4);
                // The send buffer is a 512-row ring: writeAddr 511 advances to 512 and wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Returns the key's modifier entry to neutral. keyRow and keyCol are set to the button's
        /// own AppRow and AppCol, so the reset entry names the key itself; pkb must hold a button
        /// at the mapped position, or this throws.
        /// </summary>
        public void Key_ModReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.interval = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode = 0;
            byte row = phyRow;
            byte col = phyCol;
            GetLogicFromPhysics(ref row, ref col);
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyCol = pkb[row, col].AppCol;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyRow = pkb[row, col].AppRow;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseButton = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseWheel = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseX = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseY = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.type = 0;
        }
        /// <summary>
        /// Clears the macro: step 0 with null step arrays, no repeat, and rollDelay back to 30.
        /// ProgFlagInit and UpdateAllStep only read up to step, so they never touch the null
        /// arrays.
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
        /// Puts the media entry back on its first item, with no data and is_up_clear off.
        /// </summary>
        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 1;//默认第1项
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.is_up_clear = 0;
        }
        /// <summary>
        /// Only runs while connected. It resets mode to 0, the lock and all three sections in the
        /// shared model before building the packet.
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

                // allStep is recomputed after the macro reset, so the total sent no longer counts
                // this key. It goes out low byte first; e.g. 300 (0x012C) puts 0x2C in byte 18 and
                // 0x01 in byte 19.
                ushort allStep = UpdateAllStep();

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)allStep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(allStep >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = phyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                // Refreshes just this button; with mode 0 and mod.mode 0, ReloadKey shows it as
                // Normal and clears IsLocked.
                ReloadKey(phyRow, phyCol);
            }
        }
        /// <summary>
        /// Sums prog.step over the 6-by-18 physical grid for keys in macro mode (mode 1) and stores
        /// the total in fullKeyProg.allStep. The compound += narrows back to ushort, so in an
        /// unchecked context a total above 65535 wraps.
        /// </summary>
        public ushort UpdateAllStep()
        {
            ushort allStep = 0;
            for (int r = 0; r < 6; r++)
            {
                for (int c = 0; c < 18; c++)
                {
                    if (NavigationViewModel.Instance.fullKeyProg.key[r, c].mode == 1)
                    {
                        allStep += NavigationViewModel.Instance.fullKeyProg.key[r, c].prog.step;
                    }
                }
            }
            NavigationViewModel.Instance.fullKeyProg.allStep = allStep;
            return allStep;
        }
        /// <summary>
        /// Walks the 6-by-18 physical positions, one column fewer than pkb has; ReloadKey skips any
        /// position without a button.
        /// </summary>
        private void ReloadPhyKB()
        {
            for (byte r = 0; r < 6; r++)
            {
                for (byte c = 0; c < 18; c++)
                {
                    ReloadKey(r, c);
                }
            }
        }
        /// <summary>
        /// Covers all 6-by-19 slots; empty slots are null, hence the check.
        /// </summary>
        public void KeySelectedClear()
        {
            for (int r = 0; r < 6; r++)
            {
                for (int c = 0; c < 19; c++)
                {
                    if (this.pkb[r, c] != null)
                    {
                        this.pkb[r, c].IsSelected = false;
                    }
                }
            }
        }
        /// <summary>
        /// Clears the pressed look on every placed button.
        /// </summary>
        public void KeyDownClear()
        {
            for (int r = 0; r < 6; r++)
            {
                for (int c = 0; c < 19; c++)
                {
                    if (this.pkb[r, c] != null)
                    {
                        this.pkb[r, c].IsKeyDown = false;
                    }
                }
            }
        }
        /// <summary>
        /// Hides the macro marker on every placed button.
        /// </summary>
        public void ProgFlagClear()
        {
            for (int r = 0; r < 6; r++)
            {
                for (int c = 0; c < 19; c++)
                {
                    if (this.pkb[r, c] != null)
                    {
                        this.pkb[r, c].ProgFlagVisible = false;
                    }
                }
            }
        }
        /// <summary>
        /// Marks every key that appears as a type-0 step among the first step entries of the macro;
        /// other step types are skipped. It indexes pkb with keyRow and keyCol as stored, without
        /// GetLogicFromPhysics, and adds flags without clearing old ones, so earlier flags remain
        /// until ProgFlagClear runs.
        /// </summary>
        public void ProgFlagInit(ProgKey progKey)
        {
            int keyCol;
            int keyRow;
            for (int i = 0; i < progKey.step; i++)
            {
                keyCol = progKey.keyCol[i];
                keyRow = progKey.keyRow[i];
                if (progKey.type[i] == 0)
                {
                    if (pkb[keyRow, keyCol] != null)
                    {
                        pkb[keyRow, keyCol].ProgFlagVisible = true;
                    }
                }
            }
        }
        /// <summary>
        /// Copies one model key's lock state and mode onto its button. The early returns let it be
        /// called before the page loads, for positions without a button, and before any key set is
        /// loaded.
        /// </summary>
        public void ReloadKey(byte phyRow, byte phyCol)
        {
            byte logicRow = phyRow;
            byte logicCol = phyCol;
            GetLogicFromPhysics(ref logicRow, ref logicCol);
            if (this.pkb == null)
            {
                return;
            }
            if (this.pkb[logicRow, logicCol] == null)
            {
                return;
            }
            if (NavigationViewModel.Instance.fullKeyProg == null)
            {
                return;
            }
            // Only locked values 0 and 1 are mirrored; any other value leaves IsLocked as it was.
            if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
            {
                this.pkb[logicRow, logicCol].IsLocked = true;
            }
            else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
            {
                this.pkb[logicRow, logicCol].IsLocked = false;
            }
            // mode 1 shows Prog and mode 2 shows Media, while mode 0 refines by mod.mode: 0
            // Normal, 1 Change, 2 Hot. Any unlisted value leaves the button's Mode unchanged, so
            // it keeps its previous state.
            byte keyMode = NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode;
            switch (keyMode)
            {
                case 1://宏
                    this.pkb[logicRow, logicCol].Mode = ProgMode.Prog;
                    break;
                case 0://组合键
                    switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode)
                    {
                        case 0:
                            this.pkb[logicRow, logicCol].Mode = ProgMode.Normal;
                            break;
                        case 1:
                            this.pkb[logicRow, logicCol].Mode = ProgMode.Change;
                            break;
                        case 2:
                            this.pkb[logicRow, logicCol].Mode = ProgMode.Hot;
                            break;
                        default:
                            break;
                    }
                    break;
                case 2:
                    this.pkb[logicRow, logicCol].Mode = ProgMode.Media;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// The body leaves both ref arguments unchanged, so callers index pkb with the physical row
        /// and column.
        /// </summary>
        private void GetLogicFromPhysics(ref byte row, ref byte col)
        {
        }

    }
}
