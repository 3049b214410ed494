/*
 * Edits up to 32 combo-key entries held in NavigationViewModel.Instance.cbkProg, shows the used
 * ones in CBKList for binding, and queues HID reports for the connected device. PageCmd_Execute
 * parses a command name and dispatches it. Edits change cbkProg, then UpdateCntStep recounts,
 * UpdateCBKList rebuilds the bound list, and a report row is appended to the connection's 512-row
 * send ring. LoadedCmd_Execute must run before KeyDownClear, TrigFlagClear or TrigFlagInit,
 * because it fills the pkb grid they read. The CBKTrigViewModel, CBKModViewModel and
 * CBKProgViewModel singletons share hook and page state with this one, which is itself reached
 * through Instance.
 */
using RenraDex.Helpers;
using Microsoft.Win32;
using ObfuscatorRuntime;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace RenraDex.Keyboard.LT67
{
    public class ComboKeyProgViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance, created lazily on first read; the Instance setter can
        /// replace it.
        /// </summary>
        private static ComboKeyProgViewModel instance;

        /// <summary>
        /// Rebuilt from cbkProg by UpdateCBKList, which subscribes ComboKey_PropertyChanged on each
        /// new entry.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ComboKey> comboKeyList = new System.Collections.ObjectModel.ObservableCollection<ComboKey>();

        private Microsoft.Win32.OpenFileDialog fileDialog = new Microsoft.Win32.OpenFileDialog();

        /// <summary>
        /// -1 means nothing is selected; DEL and CHANGE do nothing while this is negative.
        /// </summary>
        private int selectedIndex = -1;

        /// <summary>
        /// Visibility.Visible is the enum's default value, so the editor counts as visible until
        /// HideEditor runs.
        /// </summary>
        private System.Windows.Visibility editorVisible;

        private Helpers.RelayCommand keyUpDownCommand;

        /// <summary>
        /// The two margins differ only in the left offset (528 against 481); FnMargin and AltMargin
        /// hand them out so that Fn and Alt never share one.
        /// </summary>
        private System.Windows.Thickness rightKeyMargin = new System.Windows.Thickness(528d, 237d, 0d, 0d);

        private System.Windows.Thickness leftKeyMargin = new System.Windows.Thickness(481d, 237d, 0d, 0d);

        /// <summary>
        /// Set by KeyCmd_Execute to the last clicked key that is selected and in Normal style while
        /// no sub-page is shown.
        /// </summary>
        public RenraDex.UserControl.ProgKeyboardButton curKey;

        public static ComboKeyProgViewModel Instance
        {
            get
            {
                if (ComboKeyProgViewModel.instance == null)
                {
                    ComboKeyProgViewModel.instance = new ComboKeyProgViewModel();
                }
                return ComboKeyProgViewModel.instance;
            }
            set
            {
                ComboKeyProgViewModel.instance = value;
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<ComboKey> CBKList
        {
            get
            {
                return this.comboKeyList;
            }
            set
            {
                this.comboKeyList = value;
                // Replacing the whole collection needs this notification; Clear and Add on the
                // existing collection notify through the collection itself.
                this.OnPropertyChanged(((HiddenStrings.Get(25176))));
            }
        }

        public int CBKListSelectIndex
        {
            get
            {
                return this.selectedIndex;
            }
            set
            {
                this.selectedIndex = value;
                this.OnPropertyChanged(((HiddenStrings.Get(25194))));
            }
        }

        /// <summary>
        /// Set by CHANGE to the selected list index and reset to -1 by OPEN; ADD leaves it
        /// unchanged.
        /// </summary>
        public int new_cbk_index = -1;

        public System.Windows.Visibility EditorVisible
        {
            get
            {
                return this.editorVisible;
            }
            set
            {
                this.editorVisible = value;
                this.OnPropertyChanged(((HiddenStrings.Get(25236))));
            }
        }

        public System.Windows.Thickness FnMargin
        {
            get
            {
                // With FnAltSwap true, Fn gets the left margin (481) and Alt the right (528); with
                // it false, the two are swapped back.
                if (NavigationViewModel.Instance.FnAltSwap)
                {
                    return this.leftKeyMargin;
                }
                return this.rightKeyMargin;
            }
        }

        public System.Windows.Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap)
                {
                    return this.rightKeyMargin;
                }
                return this.leftKeyMargin;
            }
        }

        /// <summary>
        /// Grid of 6 rows by 21 columns, indexed by each button's AppRow and AppCol; cells with no
        /// button stay null, which is why the loops over it check for null.
        /// </summary>
        public RenraDex.UserControl.ProgKeyboardButton[,] pkb;

        public ComboKeyProgViewModel()
        {
            // SourceChanged is not assigned here, so only KeyUpDown and KeyCmd have commands after
            // construction.
            this.KeyUpDown = new Helpers.RelayCommand(new System.Action<object>(this.KeyUpDown_Execute));
            this.KeyCmd = new Helpers.RelayCommand(new System.Action<object>(this.KeyCmd_Execute));
        }

        public Helpers.RelayCommand KeyUpDown
        {
            get
            {
                return this.keyUpDownCommand;
            }
            set
            {
                this.keyUpDownCommand = value;
            }
        }

        /// <summary>
        /// Expects a "state,row,col" string and acts only while a sub-page is shown. If any of the
        /// three sub-view models holds a hook, the key event is recorded into that hook; otherwise,
        /// on one specific pair of pages, the tip flag is set from the first field.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            if (this.CurPage != null)
            {
                RenraDex.Hook hook = null;
                // Hooks are checked in a fixed order (trigger, then modifier, then program), and
                // the first one that is not null is used.
                if (RenraDex.Keyboard.LT67.CBKTrigViewModel.Instance.hook != null)
                {
                    hook = RenraDex.Keyboard.LT67.CBKTrigViewModel.Instance.hook;
                }
                else if (RenraDex.Keyboard.LT67.CBKModViewModel.Instance.hook != null)
                {
                    hook = RenraDex.Keyboard.LT67.CBKModViewModel.Instance.hook;
                }
                else if (RenraDex.Keyboard.LT67.CBKProgViewModel.Instance.hook != null)
                {
                    hook = RenraDex.Keyboard.LT67.CBKProgViewModel.Instance.hook;
                }
                // Split runs before the hook check because the tip branch below also reads
                // parts[0].
                string[] parts = parameter.ToString().Split(new char[]
                {
                    ','
                });
                if (hook != null)
                {
                    // Convert.ToByte throws on text that is not a number or on a value above 255,
                    // and a parameter with fewer than three parts throws on indexing.
                    byte b = System.Convert.ToByte(parts[0]);
                    byte b2 = System.Convert.ToByte(parts[1]);
                    byte b3 = System.Convert.ToByte(parts[2]);
                    // Fills the FIFO slot at writeAddr with type 0, the delay read from progTim,
                    // and the state, row and column.
                    hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].type = 0;
                    hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                    hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].state = b;
                    hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].row = b2;
                    hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].col = b3;
                    hook.clickKeyboardFIFO.writeAddr++;
                    // The increment and the modulo keep the write position inside the ring; with a
                    // limit of 100, position 99 becomes 100 and then 0.
                    hook.clickKeyboardFIFO.writeAddr = (byte)(hook.clickKeyboardFIFO.writeAddr % hook.MAX_PROG_STEP);
                    return;
                }
                // Uri overloads == as value equality, so Uris built fresh here match the stored
                // CurPage by content rather than by reference.
                if (this.CurPage == new System.Uri(ObfuscatorRuntime.HiddenStrings.Get(25266), System.UriKind.Relative) && RenraDex.Keyboard.LT67.CBKTrigViewModel.Instance.CurPage == new System.Uri(ObfuscatorRuntime.HiddenStrings.Get(25302), System.UriKind.Relative))
                {
                    // One specific first-field value shows the tip and returns; any other value
                    // hides it.
                    if (parts[0] == (HiddenStrings.Get((19222))))
                    {
                        RenraDex.Keyboard.LT67.CBKProgViewModel.Instance.IsTipShow = true;
                        return;
                    }
                    RenraDex.Keyboard.LT67.CBKProgViewModel.Instance.IsTipShow = false;
                }
            }
        }

        public Helpers.RelayCommand KeyCmd
        {
            get
            {
                return this.keyCommand;
            }
            set
            {
                this.keyCommand = value;
            }
        }

        public void KeyCmd_Execute(object parameter)
        {
            // The && short-circuits, so the casts run only when CurPage is null; a parameter that
            // is not a ProgKeyboardButton then gives null from as and throws on CurStyle.
            if (this.CurPage == null && (parameter as RenraDex.UserControl.ProgKeyboardButton).CurStyle == RenraDex.UserControl.KeyStyle.Normal && (parameter as RenraDex.UserControl.ProgKeyboardButton).IsSelected)
            {
                this.curKey = (parameter as RenraDex.UserControl.ProgKeyboardButton);
            }
        }

        private Helpers.RelayCommand keyCommand;

        public Helpers.RelayCommand SourceChanged
        {
            get
            {
                return this.sourceChangedCommand;
            }
            set
            {
                this.sourceChangedCommand = value;
            }
        }

        public void SourceChanged_Execute(object parameter)
        {
        }

        private Helpers.RelayCommand sourceChangedCommand;

        public override void UnloadedCmd_Execute(object parameter)
        {
            // The next load's OPEN command rebuilds the list from cbkProg, so clearing it here
            // loses no entry data.
            this.CBKList.Clear();
            this.CurPage = null;
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // A new grid is built on every load; every child of the Grid must be a
            // ProgKeyboardButton or the foreach cast throws, and AppRow and AppCol must be below 6
            // and 21.
            this.pkb = new RenraDex.UserControl.ProgKeyboardButton[6, 21];
            foreach (RenraDex.UserControl.ProgKeyboardButton current in (parameter as System.Windows.Controls.Grid).Children)
            {
                this.pkb[(int)current.AppRow, (int)current.AppCol] = current;
            }
            this.ShowEditor();
            // Goes through PageCmd, the same path the page's buttons use, so the load ends in
            // PageCmd_Execute's switch.
            this.PageCmd.Execute(HiddenStrings.Get((16800)));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case; an unknown name throws ArgumentException and a parameter that
            // is not a string throws on the cast, while enum values with no case here do nothing.
            switch ((ComboKeyProgPageCmd)System.Enum.Parse(typeof(ComboKeyProgPageCmd), (string)parameter, true))
            {
                case ComboKeyProgPageCmd.OPEN:
                    {
                        // OPEN resets new_cbk_index to -1 so that no entry from an earlier CHANGE
                        // stays chosen.
                        ComboKeyProgViewModel.Instance.new_cbk_index = -1;
                        this.UpdateCBKList();
                        // The page thread is created only while tPage is null, so later opens
                        // reuse it; mre is set here and reset by CLOSE, and newTaskID is bumped on
                        // each open.
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }
                        this.mre.Set();
                        this.newTaskID += 1u;
                        this.IsEnabled = true;
                        return;
                    }
                case ComboKeyProgPageCmd.IMPORT:
                    {
                        // Interaction is held off while the file dialog is up. It is restored here
                        // only on cancel or a failed load; on success, SendImportCmd sends the
                        // report and leaves the level lowered, or restores it when no device is
                        // connected.
                        RenraDex.MainWindowViewModel.Instance.EnabledLevel--;
                        Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                        // Import and export use the same filter string.
                        openFileDialog.Filter = (HiddenStrings.Get(138044));
                        if (openFileDialog.ShowDialog() == true)
                        {
                            // When BinFileToMem returns false, the level is restored and the
                            // method returns with cbkProg and the list left as they were.
                            if (!NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.CBK_M1, openFileDialog.FileName))
                            {
                                if (RenraDex.MainWindowViewModel.Instance.EnabledLevel < 0)
                                {
                                    RenraDex.MainWindowViewModel.Instance.EnabledLevel++;
                                }
                                return;
                            }
                            // Runs after a successful load and before the list is rebuilt, with
                            // false and no file name; EXPORT calls the same method with true and
                            // the chosen path.
                            NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, false, null);
                            this.UpdateCBKList();
                            this.SendImportCmd();
                        }
                        else if (RenraDex.MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            RenraDex.MainWindowViewModel.Instance.EnabledLevel++;
                            return;
                        }
                        break;
                    }
                case ComboKeyProgPageCmd.EXPORT:
                    {
                        Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                        saveFileDialog.Filter = (HiddenStrings.Get(138044));
                        if (saveFileDialog.ShowDialog() != true)
                        {
                            return;
                        }
                        // Export only writes CBK_M1 to the chosen file; it sends no report and
                        // leaves EnabledLevel unchanged.
                        NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, true, saveFileDialog.FileName);
                        return;
                    }
                case ComboKeyProgPageCmd.ADD:
                    {
                        // Shows the editing sub-page with the same URI that CHANGE uses, after
                        // clearing the trigger page; SUB_CLOSE_OVER undoes both steps.
                        RenraDex.Keyboard.LT67.CBKTrigViewModel.Instance.CurPage = null;
                        this.CurPage = new System.Uri(ObfuscatorRuntime.HiddenStrings.Get(25266), System.UriKind.Relative);
                        this.HideEditor();
                        return;
                    }
                case ComboKeyProgPageCmd.DEL:
                    {
                        // List positions are used directly as cbkProg slot indices, which holds
                        // only while the used slots run from 0 without gaps. Example: with 3
                        // entries and index 1 selected, slot 2 is copied into slot 1, slot 2 is
                        // removed, and the report carries index 1.
                        if (this.CBKList.Count > 0 && this.CBKListSelectIndex >= 0)
                        {
                            // Captured first so that the report carries the index selected when
                            // DEL ran, whatever CBKListSelectIndex becomes after the list is
                            // rebuilt.
                            byte b = (byte)this.CBKListSelectIndex;
                            if (this.CBKListSelectIndex == this.CBKList.Count - 1)
                            {
                                this.CBK_Remove((byte)this.CBKListSelectIndex);
                            }
                            else
                            {
                                for (int i = 0; i < this.CBKList.Count; i++)
                                {
                                    if (i >= this.CBKListSelectIndex && i < this.CBKList.Count - 1)
                                    {
                                        // Clone gives slot i its own copy, so the reset of the
                                        // last slot that follows does not clear the data moved
                                        // down.
                                        NavigationViewModel.Instance.cbkProg.key[i] = NavigationViewModel.Instance.cbkProg.key[i + 1].Clone();
                                    }
                                }
                                this.CBK_Remove((byte)(this.CBKList.Count - 1));
                            }
                            this.cbk_remove_cmd(b);
                            return;
                        }
                        break;
                    }
                case ComboKeyProgPageCmd.CHANGE:
                    {
                        if (this.CBKList.Count > 0 && this.CBKListSelectIndex >= 0)
                        {
                            // Records which entry the sub-page should edit before the sub-page is
                            // shown.
                            this.new_cbk_index = this.CBKListSelectIndex;
                            RenraDex.Keyboard.LT67.CBKTrigViewModel.Instance.CurPage = null;
                            this.CurPage = new System.Uri(ObfuscatorRuntime.HiddenStrings.Get(25266), System.UriKind.Relative);
                            this.HideEditor();
                            return;
                        }
                        break;
                    }
                case ComboKeyProgPageCmd.CLEAR:
                    {
                        // The byte counter runs from 0 to 31, which resets every slot in cbkProg
                        // and not only the listed ones.
                        for (byte b2 = 0; b2 < 32; b2 += 1)
                        {
                            this.CBK_Reset(b2);
                        }
                        // Recounting comes first, so that key_cnt and allStep reflect the reset
                        // slots before UpdateCBKList reads key_cnt and before the clear report is
                        // queued.
                        this.UpdateCntStep();
                        this.UpdateCBKList();
                        this.SendClearCmd();
                        return;
                    }
                case ComboKeyProgPageCmd.CLOSE:
                    {
                        // Resetting mre pairs with the Set in OPEN.
                        this.mre.Reset();
                        this.IsEnabled = false;
                        return;
                    }
                case ComboKeyProgPageCmd.SUB_CLOSE_OVER:
                    {
                        // Ends the sub-page shown by ADD or CHANGE and brings the editor back.
                        this.CurPage = null;
                        this.ShowEditor();
                        return;
                    }
            }
        }

        private void ComboKey_PropertyChanged(object a, PropertyChangedEventArgs b)
        {
            // Only a change to one specific property is forwarded, as a report that carries the
            // entry's list index and its IsActived value.
            if (b.PropertyName == (HiddenStrings.Get((18576))))
            {
                this.SendActiveCmd((byte)(a as ComboKey).Index, (a as ComboKey).IsActived);
            }
        }

        private void ShowEditor()
        {
            // Assigns only on a change, so no redundant notification is raised.
            if (this.EditorVisible != System.Windows.Visibility.Visible)
            {
                this.EditorVisible = System.Windows.Visibility.Visible;
            }
        }

        private void HideEditor()
        {
            if (this.EditorVisible == System.Windows.Visibility.Visible)
            {
                // Hidden, unlike Collapsed, keeps the editor's layout space.
                this.EditorVisible = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Needs pkb from LoadedCmd_Execute; null cells are skipped.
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

        public void TrigFlagClear()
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
        /// Each of the 5 trig_key words holds one physical row, tested against the first 15
        /// ScanValueList masks. Each match is converted in place by PhyToAppIndex to an app row and
        /// column, and that button's flag is shown. Existing flags are not cleared, so
        /// TrigFlagClear has to run first for a fresh display.
        /// </summary>
        public void TrigFlagInit(RenraDex.Keyboard.LT67.ComboKey cbk)
        {
            byte b = 0;
            byte b2 = 0;
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 15; j++)
                {
                    // A match needs every bit of the column mask set, not just one of them.
                    if ((cbk.trig_key[i] & RenraDex.Keyboard.LT67.KeyList.ScanValueList[j]) == RenraDex.Keyboard.LT67.KeyList.ScanValueList[j])
                    {
                        b = (byte)i;
                        b2 = (byte)j;
                        RenraDex.Keyboard.LT67.KeyList.PhyToAppIndex(ref b, ref b2);
                        if (this.pkb[(int)b, (int)b2] != null)
                        {
                            this.pkb[(int)b, (int)b2].ProgFlagVisible = true;
                        }
                    }
                }
            }
        }

        public void CBK_TrigReset(byte index)
        {
            for (int i = 0; i < 5; i++)
            {
                NavigationViewModel.Instance.cbkProg.key[(int)index].trig_key[i] = 0u;
            }
        }

        public void CBK_ModReset(byte index)
        {
            NavigationViewModel.Instance.cbkProg.key[(int)index].mod.interval = ((ushort)0);
            NavigationViewModel.Instance.cbkProg.key[(int)index].mod.mode = ((byte)0);
            NavigationViewModel.Instance.cbkProg.key[(int)index].mod.keyCol = ((byte)0);
            NavigationViewModel.Instance.cbkProg.key[(int)index].mod.keyRow = ((byte)0);
            NavigationViewModel.Instance.cbkProg.key[(int)index].mod.mouseButton = ((byte)0);
            NavigationViewModel.Instance.cbkProg.key[(int)index].mod.mouseWheel = ((byte)0);
            NavigationViewModel.Instance.cbkProg.key[(int)index].mod.mouseX = ((ushort)0);
            NavigationViewModel.Instance.cbkProg.key[(int)index].mod.mouseY = ((ushort)0);
            NavigationViewModel.Instance.cbkProg.key[(int)index].mod.type = ((byte)0);
        }

        /// <summary>
        /// Program data is reset only when the entry and its prog exist, unlike the modifier and
        /// media resets; rollDelay goes back to 30 and the step arrays are set to null.
        /// </summary>
        public void CBK_ProgReset(byte index)
        {
            if (NavigationViewModel.Instance.cbkProg.key[(int)index] != null && NavigationViewModel.Instance.cbkProg.key[(int)index].prog != null)
            {
                NavigationViewModel.Instance.cbkProg.key[(int)index].prog.isRoll = 0;
                NavigationViewModel.Instance.cbkProg.key[(int)index].prog.isComboMode = 0;
                NavigationViewModel.Instance.cbkProg.key[(int)index].prog.rollDelay = 30;
                NavigationViewModel.Instance.cbkProg.key[(int)index].prog.step = 0;
                NavigationViewModel.Instance.cbkProg.key[(int)index].prog.interval = null;
                NavigationViewModel.Instance.cbkProg.key[(int)index].prog.keyCol = null;
                NavigationViewModel.Instance.cbkProg.key[(int)index].prog.keyRow = null;
                NavigationViewModel.Instance.cbkProg.key[(int)index].prog.mouseButton = null;
                NavigationViewModel.Instance.cbkProg.key[(int)index].prog.status = null;
                NavigationViewModel.Instance.cbkProg.key[(int)index].prog.type = null;
            }
        }

        public void CBK_MediaReset(byte index)
        {
            // The media index resets to 1, not 0.
            NavigationViewModel.Instance.cbkProg.key[(int)index].media.index = ((byte)1);
            NavigationViewModel.Instance.cbkProg.key[(int)index].media.data = 0;
        }

        /// <summary>
        /// Puts the slot back in MOD mode and clears all four parts; CLEAR applies it to every slot
        /// and CBK_Remove to one slot.
        /// </summary>
        public void CBK_Reset(byte index)
        {
            NavigationViewModel.Instance.cbkProg.key[(int)index].mode = KEY_MODE.MOD;
            this.CBK_TrigReset(index);
            this.CBK_ModReset(index);
            this.CBK_ProgReset(index);
            this.CBK_MediaReset(index);
        }

        public void CBK_Remove(byte index)
        {
            // Only slots below key_cnt are reset; any other index shows a message box and changes
            // nothing.
            if ((int)index < (int)NavigationViewModel.Instance.cbkProg.key_cnt)
            {
                this.CBK_Reset(index);
                this.UpdateCntStep();
                this.UpdateCBKList();
                return;
            }
            System.Windows.MessageBox.Show((HiddenStrings.Get((25376))));
        }

        /// <summary>
        /// Counts used slots across all 32 and sums prog.step over those in PROG mode. Example:
        /// slot 0 PROG with step 5, slot 1 MOD, slot 2 PROG with step 3 gives key_cnt 3 and allStep
        /// 8. A ushort sum wraps above 65535.
        /// </summary>
        public ushort UpdateCntStep()
        {
            ushort allStep = 0;
            byte b = 0;
            for (int i = 0; i < 32; i++)
            {
                if (NavigationViewModel.Instance.cbkProg.key[i].IsUsed)
                {
                    b += 1;
                    if (NavigationViewModel.Instance.cbkProg.key[i].mode == KEY_MODE.PROG)
                    {
                        allStep += NavigationViewModel.Instance.cbkProg.key[i].prog.step;
                    }
                }
            }
            NavigationViewModel.Instance.cbkProg.key_cnt = b;
            NavigationViewModel.Instance.cbkProg.allStep = allStep;
            return allStep;
        }

        /// <summary>
        /// Scans only the first key_cnt slots. Each ComboKey gets its position in CBKList as its
        /// Index, which matches the slot only while the used slots have no gaps.
        /// </summary>
        public void UpdateCBKList()
        {
            if (this.CBKList != null)
            {
                this.CBKList.Clear();
                for (int i = 0; i < (int)NavigationViewModel.Instance.cbkProg.key_cnt; i++)
                {
                    if (NavigationViewModel.Instance.cbkProg.key[i].IsUsed)
                    {
                        this.CBKList.Add(new RenraDex.Keyboard.LT67.ComboKey(NavigationViewModel.Instance.cbkProg.key[i].trig_key, this.CBKList.Count, NavigationViewModel.Instance.cbkProg.key[i].mode, NavigationViewModel.Instance.cbkProg.key[i].mod, NavigationViewModel.Instance.cbkProg.key[i].prog, NavigationViewModel.Instance.cbkProg.key[i].media));
                        this.CBKList[this.CBKList.Count - 1].PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.ComboKey_PropertyChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Lowers EnabledLevel, then writes one report row at writeAddr: bytes 0 and 1 hold 8 and
        /// 13, byte 2 holds 3, byte 6 the entry index, and byte 7 holds 1 for active or 0
        /// otherwise.
        /// </summary>
        private void SendActiveCmd(byte a, bool b)
        {
            RenraDex.MainWindowViewModel.Instance.EnabledLevel--;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = a;
            if (b)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 1;
            }
            else
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 0;
            }
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            // Wraps the row index so that row 511 is followed by row 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Queues a report only when a connection is selected. It recomputes the counts first, so
        /// that bytes 3 and 4 carry allStep low byte first (300 becomes 44 then 1), byte 2 holds 4,
        /// byte 5 the new key_cnt and byte 6 the removed index.
        /// </summary>
        public void cbk_remove_cmd(byte index)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                RenraDex.MainWindowViewModel.Instance.EnabledLevel--;
                ushort allStep = this.UpdateCntStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Queues a report with 6 in byte 2 and no further payload; unlike the other senders, it
        /// does not lower EnabledLevel itself.
        /// </summary>
        private void SendImportCmd()
        {
            if (NavigationViewModel.Instance.conn_index == -1)
            {
                if (RenraDex.MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    RenraDex.MainWindowViewModel.Instance.EnabledLevel++;
                }
                return;
            }
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 6;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Lowers EnabledLevel and queues a report whose byte 2 is 8, with the same 8 and 13 header
        /// as the other reports.
        /// </summary>
        private void SendClearCmd()
        {
            RenraDex.MainWindowViewModel.Instance.EnabledLevel--;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        public override void PageThread_Proc()
        {
            int conn_index = NavigationViewModel.Instance.conn_index;
        }
    }
}
