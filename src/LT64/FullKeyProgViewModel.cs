/*
 * A keyboard-programming page is driven from here: the on-screen key buttons are kept in a grid
 * indexed by app row and column, and each button shows the stored state of its key (locked flag,
 * mode and sub-mode). A selector opens next to the clicked key. Lock, reset and the mod, prog and
 * media sub pages act on the key whose physical row and column are stored on the shared singleton.
 * Changes go into NavigationViewModel.Instance.fullKeyProg. While a connection index is set, lock,
 * reset and import also queue a report into that connection's 512-slot send ring. Switching memory
 * slots repoints fullKeyProg, and import and export move the current memory to and from a binary
 * file. LoadedCmd_Execute has to fill pkb before any method that indexes it.
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.LT64
{
    public class FullKeyProgViewModel : ViewModelBase
    {
        /// <summary>
        /// Select is fixed at 1, so Record takes the value 2; here the mode is only stored and
        /// returned through KeyMode.
        /// </summary>
        public enum KBMode
        {
            Select = 1,
            Record
        }

        /// <summary>
        /// Backing field for the lazily built singleton; PageCmd_Execute reads curPhyRow and
        /// curPhyCol through Instance, not through this.
        /// </summary>
        private static FullKeyProgViewModel mInstance = null;

        /// <summary>
        /// The getter creates an instance on first use. The setter can replace it, and assigning
        /// null makes the next get build a fresh instance with an empty pkb.
        /// </summary>
        public static FullKeyProgViewModel Instance
        {
            get
            {
                if (FullKeyProgViewModel.mInstance == null)
                {
                    FullKeyProgViewModel.mInstance = new FullKeyProgViewModel();
                }
                return FullKeyProgViewModel.mInstance;
            }
            set
            {
                FullKeyProgViewModel.mInstance = value;
            }
        }

        private RelayCommand keyUpDown;

        private FullKeyProgViewModel.KBMode keyMode;

        private Thickness selectorLocation;

        /// <summary>
        /// Fixed screen position used for one of the two modifier keys; FnMargin and AltMargin hand
        /// out this value or altMargin depending on the swap flag.
        /// </summary>
        private Thickness fnMargin = new Thickness(528.0, 237.0, 0.0, 0.0);

        private Thickness altMargin = new Thickness(481.0, 237.0, 0.0, 0.0);

        private Visibility selectorVisible = Visibility.Hidden;

        /// <summary>
        /// Buttons indexed by app row and app column (6 by 21), rebuilt on each load. Cells with no
        /// button stay null, which is why every loop over it tests for null.
        /// </summary>
        public ProgKeyboardButton[,] pkb;

        /// <summary>
        /// Button whose selector is open; its physical row and column are copied into curPhyRow and
        /// curPhyCol, which LOCK and RESET use afterwards.
        /// </summary>
        public ProgKeyboardButton curKey;

        public byte curPhyRow;

        public byte curPhyCol;

        /// <summary>
        /// Index chosen through KeyLayerCmd; stays -1 until a layer key is picked.
        /// </summary>
        public int cur_layer_key_index = -1;

        private RelayCommand mem;

        private RelayCommand key;

        private RelayCommand keyLayer;

        /// <summary>
        /// One four-entry buffer reused by LayerKeyText, so every read returns the same array
        /// instance with refreshed contents.
        /// </summary>
        private string[] layerKeyText = new string[4];

        public RelayCommand KeyUpDown
        {
            get
            {
                return this.keyUpDown;
            }
            set
            {
                this.keyUpDown = value;
            }
        }

        /// <summary>
        /// The parameter is a "state,row,col" string and nothing happens unless a sub page is open.
        /// The hook is taken from the first of the Mod, Prog and KeyLayer view models that has one,
        /// in that order. With a hook, one click event is written at the FIFO write index, stamped
        /// with the delay from progTim. The index then advances and wraps at MAX_PROG_STEP, so with
        /// a limit of 100 a write at 99 moves the index to 0. Without a hook, only the ProgModePage
        /// tip flag is changed.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            if (this.CurPage != null)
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
                // A null parameter throws from ToString. Fewer than three parts, or a part that is
                // not a number from 0 to 255, throws in the Convert.ToByte calls below.
                string[] parts = parameter.ToString().Split(new char[]
				{
					','
				});
                if (hook != null)
                {
                    byte state = Convert.ToByte(parts[0]);
                    byte row = Convert.ToByte(parts[1]);
                    byte col = Convert.ToByte(parts[2]);
                    // Each field is set on the slot at writeAddr before writeAddr moves, so all
                    // five values land in the same FIFO entry.
                    hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].type = 0;
                    hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                    hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].state = state;
                    hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].row = row;
                    hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].col = col;
                    hook.clickKeyboardFIFO.writeAddr++;
                    hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
                }
                else if (this.CurPage == new Uri(APPResources.ProgModePage, UriKind.Relative))
                {
                    // Only the first comma-separated field is compared here; row and column are
                    // ignored on this path.
                    if (parts[0] == APPResources.Mem3)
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
            get
            {
                return this.keyMode;
            }
            set
            {
                this.keyMode = value;
            }
        }

        /// <summary>
        /// With FnAltSwap set, the two stored positions trade places, so FnMargin returns altMargin
        /// and AltMargin returns fnMargin.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if (!NavigationViewModel.Instance.FnAltSwap)
                {
                    return this.fnMargin;
                }
                return this.altMargin;
            }
        }

        public Thickness AltMargin
        {
            get
            {
                if (!NavigationViewModel.Instance.FnAltSwap)
                {
                    return this.altMargin;
                }
                return this.fnMargin;
            }
        }

        public Thickness SelectorLocation
        {
            get
            {
                return this.selectorLocation;
            }
            set
            {
                this.selectorLocation = value;
                this.RaisePropertyChanged("SelectorLocation");
            }
        }

        public Visibility SelectorVisible
        {
            get
            {
                return this.selectorVisible;
            }
            set
            {
                this.selectorVisible = value;
                this.RaisePropertyChanged("SelectorVisible");
            }
        }

        /// <summary>
        /// Reads the shared device configuration on each get; MemCmd changes that value without
        /// raising a change notification for this property.
        /// </summary>
        public byte KeyMemNum
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.keyMemNum;
            }
        }

        /// <summary>
        /// All four entries are rebuilt on every read from NavigationViewModel.Instance.layer_key.
        /// An entry counts as active only when is_actived is exactly 1; any other value shows
        /// NoneText.
        /// </summary>
        public string[] LayerKeyText
        {
            get
            {
                for (int i = 0; i < 4; i++)
                {
                    if (NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                    {
                        // The stored row is shifted down one row before the lookup, so a layer key
                        // at row 0, column 3 shows keyStr[1, 3].
                        int row = NavigationViewModel.Instance.layer_key[i].row + 1;
                        int col = (int)NavigationViewModel.Instance.layer_key[i].col;
                        this.layerKeyText[i] = KeyList.keyStr[row, col].ToString();
                    }
                    else
                    {
                        this.layerKeyText[i] = APPResources.NoneText;
                    }
                }
                return this.layerKeyText;
            }
        }

        /// <summary>
        /// Always false; no state is consulted.
        /// </summary>
        public bool IsLayerKeyChecked
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Wires the four commands declared in this class to their handlers; the base class
        /// provides the PageCmd used elsewhere.
        /// </summary>
        public FullKeyProgViewModel()
        {
            this.KeyLayerCmd = new RelayCommand(new Action<object>(this.KeyLayerCmd_Execute));
            this.MemCmd = new RelayCommand(new Action<object>(this.MemCmd_Execute));
            this.KeyCmd = new RelayCommand(new Action<object>(this.KeyCmd_Execute));
            this.KeyUpDown = new RelayCommand(new Action<object>(this.KeyUpDown_Execute));
        }

        /// <summary>
        /// The parameter must be the Grid holding the keys. foreach casts every child to
        /// ProgKeyboardButton, so any other child type throws. Two buttons with the same AppRow and
        /// AppCol leave the later one in the cell, and a row of 6 or more or a column of 21 or more
        /// throws. Buttons are refreshed only when a configuration is already loaded, and then the
        /// start page command runs.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.pkb = new ProgKeyboardButton[6, 21];
            foreach (ProgKeyboardButton current in (parameter as Grid).Children)
            {
                this.pkb[(int)current.AppRow, (int)current.AppCol] = current;
            }
            if (NavigationViewModel.Instance.fullKeyProg != null)
            {
                this.ReloadProg();
            }
            this.PageCmd.Execute(APPResources.StartPage);
        }

        /// <summary>
        /// Clears the sub page, the selected key, the selector and the prog flags, then notifies
        /// LayerKeyText so bound text re-reads layer_key. SUB_CLOSE_OVER also ends here with a null
        /// parameter.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (this.CurPage != null)
            {
                this.CurPage = null;
            }
            if (this.curKey != null)
            {
                this.curKey.IsSelected = false;
            }
            if (this.SelectorVisible == Visibility.Visible)
            {
                this.SelectorVisible = Visibility.Hidden;
            }
            this.ProgFlagClear();
            this.RaisePropertyChanged("LayerKeyText");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The string parameter is parsed case-insensitively into FullKeyProgPageCmd. A name that
        /// is not in the enum makes Enum.Parse throw, and a null parameter throws as well.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            FullKeyProgPageCmd fullKeyProgPageCmd = (FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), (string)parameter, true);
            switch (fullKeyProgPageCmd)
            {
                case FullKeyProgPageCmd.OPEN:
                    this.IsEnabled = true;
                    return;
                case FullKeyProgPageCmd.SUB_CLOSE:
                    return;
                case FullKeyProgPageCmd.LOCK:
                    // LOCK and RESET both act on the stored key first and then dispatch
                    // SelectorReturnCmd, which hides the selector and deselects curKey.
                    this.Keylock(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    this.PageCmd.Execute(APPResources.SelectorReturnCmd);
                    return;
                case FullKeyProgPageCmd.SELECTOR_RETURN:
                    this.KeyHexagonHide();
                    if (this.curKey != null)
                    {
                        this.curKey.IsSelected = false;
                    }
                    return;
                case FullKeyProgPageCmd.RESET:
                    this.ResetKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    this.PageCmd.Execute(APPResources.SelectorReturnCmd);
                    return;
                case FullKeyProgPageCmd.MOD:
                    // Opening a sub page hides the selector, but curKey stays selected until
                    // SELECTOR_RETURN or unload.
                    this.CurPage = new Uri(APPResources.ModModePage, UriKind.Relative);
                    this.KeyHexagonHide();
                    return;
                case FullKeyProgPageCmd.PROG:
                    this.CurPage = new Uri(APPResources.ProgModePage, UriKind.Relative);
                    this.KeyHexagonHide();
                    return;
                case FullKeyProgPageCmd.MEDIA:
                    this.CurPage = new Uri(APPResources.MideaModePage, UriKind.Relative);
                    this.KeyHexagonHide();
                    return;
                case FullKeyProgPageCmd.SUB_CLOSE_OVER:
                    this.UnloadedCmd_Execute(null);
                    return;
                case FullKeyProgPageCmd.EXPORT:
                    {
                        // Writes the memory named by the current keyMemNum to the chosen file;
                        // nothing happens when the dialog is cancelled.
                        Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                        saveFileDialog.Filter = APPResources.BinFileFilter;
                        bool? flag = saveFileDialog.ShowDialog();
                        // True only when the dialog returned true; a cancelled dialog (false) or a
                        // null result skips the write.
                        if (flag.GetValueOrDefault() == true & flag.HasValue)
                        {
                            NavigationViewModel.Instance.MemToBinFile((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, true, saveFileDialog.FileName);
                            return;
                        }
                        return;
                    }
                case FullKeyProgPageCmd.IMPORT:
                    // EnabledLevel is lowered before the dialog opens. Each exit that does not
                    // queue a memory report raises it by one again, but only while it is below
                    // zero. The connected success path leaves it lowered after MemUpate.
                    MainWindowViewModel.Instance.EnabledLevel--;
                    {
                        Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                        openFileDialog.Filter = APPResources.BinFileFilter;
                        bool? flag = openFileDialog.ShowDialog();
                        if (flag.GetValueOrDefault() == true & flag.HasValue)
                        {
                            // A false result from BinFileToMem returns early, so the buttons are
                            // not reloaded and nothing is sent.
                            if (!NavigationViewModel.Instance.BinFileToMem((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, openFileDialog.FileName))
                            {
                                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                {
                                    MainWindowViewModel.Instance.EnabledLevel++;
                                }
                                return;
                            }
                            // After a good import this call runs with false and no file name, then
                            // every button is rebuilt from fullKeyProg before the device is told
                            // which memory is in use.
                            NavigationViewModel.Instance.MemToBinFile((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, false, null);
                            this.ReloadProg();
                            if (NavigationViewModel.Instance.conn_index != -1)
                            {
                                this.MemUpate();
                            }
                            else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                MainWindowViewModel.Instance.EnabledLevel++;
                            }
                            return;
                        }
                        else
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                MainWindowViewModel.Instance.EnabledLevel++;
                            }
                            return;
                        }
                    }
                default:
                    return;
            }
        }

        public RelayCommand KeyCmd
        {
            get
            {
                return this.key;
            }
            set
            {
                this.key = value;
            }
        }

        public RelayCommand MemCmd
        {
            get
            {
                return this.mem;
            }
            set
            {
                this.mem = value;
            }
        }

        public RelayCommand KeyLayerCmd
        {
            get
            {
                return this.keyLayer;
            }
            set
            {
                this.keyLayer = value;
            }
        }

        public void KeyCmd_Execute(object parameter)
        {
            // A key opens the selector only when no sub page is open, the key uses the Normal style,
            // and it is selected.
            if (this.CurPage == null && ((ProgKeyboardButton)parameter).CurStyle == KeyStyle.Normal && ((ProgKeyboardButton)parameter).IsSelected)
            {
                // Trace of the selector offset: a key with Margin.Left 100, Margin.Top 60 and size
                // 40 by 40 gives a left of 100 + 20 + 50 - 95 = 75 and a top of 60 + 20 + 28 - 95
                // = 13.
                this.curKey = (parameter as ProgKeyboardButton);
                this.curPhyRow = this.curKey.PhyRow;
                this.curPhyCol = this.curKey.PhyCol;
                this.SelectorLocation = new Thickness(this.curKey.Margin.Left + this.curKey.Width / 2.0 + 50.0 - 95.0, this.curKey.Margin.Top + this.curKey.Height / 2.0 + 28.0 - 95.0, 0.0, 0.0);
                this.KeyHexagonShow();
            }
        }

        /// <summary>
        /// Closes the selector and deselects the current key before opening KeyLayerPage. The
        /// parameter is parsed with Convert.ToInt32, so a non-numeric value throws before the page
        /// changes.
        /// </summary>
        public void KeyLayerCmd_Execute(object parameter)
        {
            this.KeyHexagonHide();
            if (this.curKey != null)
            {
                this.curKey.IsSelected = false;
            }
            this.cur_layer_key_index = Convert.ToInt32(parameter);
            this.CurPage = new Uri(APPResources.KeyLayerPage, UriKind.Relative);
        }

        /// <summary>
        /// The sub page, the selector and all selections are cleared first; the null check lets
        /// this run before the grid is loaded. Mem1 or Mem2 selects memory 0 with fullKeyProgM1,
        /// and Mem32 or Mem3 selects memory 1 with fullKeyProgM2, each followed by a reload of the
        /// buttons. For memories 2 and 3 only keyMemNum changes: fullKeyProg and the buttons keep
        /// the previous memory.
        /// </summary>
        public void MemCmd_Execute(object parameter)
        {
            this.CurPage = null;
            this.KeyHexagonHide();
            if (this.pkb != null) this.KeySelectedClear();
            string a = parameter.ToString();
            if (a == APPResources.Mem1 || a == APPResources.Mem2)
            {
                NavigationViewModel.Instance.devCfg.keyMemNum = 0;
                NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                this.ReloadProg();
            }
            else if (a == APPResources.Mem32 || a == APPResources.Mem3)
            {
                NavigationViewModel.Instance.devCfg.keyMemNum = 1;
                NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                this.ReloadProg();
            }
            else if (a == APPResources.Mem4 || a == APPResources.Mem42)
            {
                NavigationViewModel.Instance.devCfg.keyMemNum = 2;
            }
            else if (a == APPResources.Mem431 || a == APPResources.Mem432)
            {
                NavigationViewModel.Instance.devCfg.keyMemNum = 3;
            }
            // A parameter longer than one character increments newTaskID and returns early, so
            // LayerKeyText is notified only for one-character parameters.
            if (parameter.ToString().Length > 1)
            {
                NavigationViewModel.Instance.newTaskID += 1;
                return;
            }
            this.RaisePropertyChanged("LayerKeyText");
        }

        /// <summary>
        /// Assigns only when the state differs, so no PropertyChanged is raised for an overlay that
        /// is already visible.
        /// </summary>
        private void KeyHexagonShow()
        {
            if (this.SelectorVisible != Visibility.Visible)
            {
                this.SelectorVisible = Visibility.Visible;
            }
        }

        private void KeyHexagonHide()
        {
            if (this.SelectorVisible == Visibility.Visible)
            {
                this.SelectorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Runs only while a connection index is set and lowers EnabledLevel. A locked value of 1
        /// becomes 0 and 0 becomes 1, and the button mirrors the change. Any other value is left as
        /// it is but is still sent. The button is found by converting the physical position to app
        /// coordinates, so pkb must be loaded.
        /// </summary>
        private void Keylock(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                byte appRow = phyRow;
                byte appCol = phyCol;
                KeyList.PhyToAppIndex(ref appRow, ref appCol);
                if (NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].locked == 1)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].locked = 0;
                    this.pkb[(int)appRow, (int)appCol].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].locked == 0)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].locked = 1;
                    this.pkb[(int)appRow, (int)appCol].IsLocked = true;
                }
                // The report fills one slot: bytes 0 to 2 are 8, 3, 1, byte 6 is the physical row,
                // byte 7 is the physical column, and byte 8 is the lock flag shifted left by four
                // (1 gives 16). Bytes not written keep whatever the slot held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((int)NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].locked << 4);
                // Advancing and then taking the remainder by 512 wraps the ring, so a write at
                // slot 511 leaves the next write at slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Every mod field is zeroed except the target key, which is set to the button's own app
        /// row and column so the key maps to itself. The pkb cell for this position must hold a
        /// button, or the property reads throw.
        /// </summary>
        public void Key_ModReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.interval = 0;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.mode = 0;
            byte appRow = phyRow;
            byte appCol = phyCol;
            KeyList.PhyToAppIndex(ref appRow, ref appCol);
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.keyCol = this.pkb[(int)appRow, (int)appCol].AppCol;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.keyRow = this.pkb[(int)appRow, (int)appCol].AppRow;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.mouseButton = 0;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.mouseWheel = 0;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.mouseX = 0;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.mouseY = 0;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.type = 0;
        }

        /// <summary>
        /// Step drops to 0 and the per-step arrays become null, while rollDelay goes back to 30.
        /// Code that walks the steps must stop at step; ProgFlagInit does, so a reset key touches
        /// no array there.
        /// </summary>
        public void Key_ProgReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.isRoll = 0;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.isComboMode = 0;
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
        /// Media settings return to index 1 with data 0.
        /// </summary>
        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].media.index = 1;
            NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].media.data = 0;
        }

        /// <summary>
        /// Runs only while connected and lowers EnabledLevel. The key is set to mode 0 and
        /// unlocked, and all three sub-configurations are cleared. UpdateAllStep runs after
        /// Key_ProgReset so that this key's steps are no longer counted in the total. The button is
        /// refreshed last, after the report is queued.
        /// </summary>
        public void ResetKey(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mode = 0;
                NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].locked = 0;
                this.Key_ModReset(phyRow, phyCol);
                this.Key_ProgReset(phyRow, phyCol);
                this.Key_MediaReset(phyRow, phyCol);
                ushort allStep = this.UpdateAllStep();
                // The total is split low byte first: 300 steps gives 44 in byte 4 and 1 in byte 5.
                // Bytes 0 to 2 are then 8, 3, 2, with the physical row and column in bytes 6 and
                // 7.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)allStep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(allStep >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                this.ReloadKey(phyRow, phyCol);
            }
        }

        /// <summary>
        /// Sums prog.step over the 5 by 14 physical keys whose mode is 1, skipping keys in any
        /// other mode, and stores the total in fullKeyProg.allStep as well as returning it. In the
        /// default unchecked context a total above 65535 wraps.
        /// </summary>
        public ushort UpdateAllStep()
        {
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

        /// <summary>
        /// Visits each of the 5 by 14 physical positions; ReloadKey maps each one to app
        /// coordinates and skips positions without a button, so partly filled grids are fine.
        /// </summary>
        private void ReloadProg()
        {
            for (byte b = 0; b < 5; b += 1)
            {
                for (byte b2 = 0; b2 < 14; b2 += 1)
                {
                    this.ReloadKey(b, b2);
                }
            }
        }

        /// <summary>
        /// Walks the whole 6 by 21 app grid and skips empty cells; pkb itself must already be
        /// loaded.
        /// </summary>
        public void KeySelectedClear()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 21; j++)
                {
                    if (this.pkb[i, j] != null)
                    {
                        this.pkb[i, j].IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// Same walk as KeySelectedClear, clearing the key-down highlight on every present button.
        /// </summary>
        public void KeyDownClear()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 21; j++)
                {
                    if (this.pkb[i, j] != null)
                    {
                        this.pkb[i, j].IsKeyDown = false;
                    }
                }
            }
        }

        /// <summary>
        /// Same walk, hiding the prog flag on every button; the unload handler relies on it with a
        /// loaded grid.
        /// </summary>
        public void ProgFlagClear()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 21; j++)
                {
                    if (this.pkb[i, j] != null)
                    {
                        this.pkb[i, j].ProgFlagVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// For each of the first step entries whose type is 0, the button at keyRow and keyCol is
        /// flagged. Other types are skipped. The stored row and column are used as app grid indices
        /// directly, with no physical conversion, and values past 6 by 21 throw.
        /// </summary>
        public void ProgFlagInit(ProgKey progKey)
        {
            for (int i = 0; i < progKey.step; i++)
            {
                int col = (int)progKey.keyCol[i];
                int row = (int)progKey.keyRow[i];
                if (progKey.type[i] == 0)
                {
                    if (this.pkb[row, col] != null)
                    {
                        this.pkb[row, col].ProgFlagVisible = true;
                    }
                }
            }
        }

        /// <summary>
        /// The physical position is converted in place to app coordinates. Nothing happens unless
        /// the grid, the button and fullKeyProg all exist. Locked values other than 0 and 1 leave
        /// IsLocked unchanged.
        /// </summary>
        public void ReloadKey(byte phyRow, byte phyCol)
        {
            byte appRow = phyRow;
            byte appCol = phyCol;
            KeyList.PhyToAppIndex(ref appRow, ref appCol);
            if (this.pkb != null && this.pkb[(int)appRow, (int)appCol] != null && NavigationViewModel.Instance.fullKeyProg != null)
            {
                if (NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].locked == 1)
                {
                    this.pkb[(int)appRow, (int)appCol].IsLocked = true;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].locked == 0)
                {
                    this.pkb[(int)appRow, (int)appCol].IsLocked = false;
                }
                // Key mode 1 shows Prog and 2 shows Media; mode 0 falls back to the mod sub-mode.
                // Any other value leaves the button's Mode as it was.
                byte mode = NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mode;
                if (mode != 0)
                {
                    if (mode != 1)
                    {
                        if (mode == 2)
                        {
                            this.pkb[(int)appRow, (int)appCol].Mode = ProgMode.Media;
                        }
                    }
                    else
                    {
                        this.pkb[(int)appRow, (int)appCol].Mode = ProgMode.Prog;
                    }
                }
                else
                {
                    // Sub-mode 0 shows Normal, 1 shows Change and 2 shows Hot; other values leave
                    // Mode unchanged.
                    byte mode2 = NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.mode;
                    if (mode2 != 0)
                    {
                        if (mode2 != 1)
                        {
                            if (mode2 == 2)
                            {
                                this.pkb[(int)appRow, (int)appCol].Mode = ProgMode.Hot;
                            }
                        }
                        else
                        {
                            this.pkb[(int)appRow, (int)appCol].Mode = ProgMode.Change;
                        }
                    }
                    else
                    {
                        this.pkb[(int)appRow, (int)appCol].Mode = ProgMode.Normal;
                    }
                }
            }
        }

        /// <summary>
        /// Queues a report whose bytes 0 to 2 are 8, 3, 5, with the current keyMemNum in byte 3,
        /// then advances the 512-slot ring. It indexes fastConnList without a check, so callers
        /// must first confirm conn_index is not -1, as the import path does.
        /// </summary>
        private void MemUpate()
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
