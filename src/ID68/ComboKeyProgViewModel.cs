/*
 * View model for a keyboard tool's combo-key list page. It mirrors the shared cbkProg slot table
 * held by NavigationViewModel into the bindable CBKList, edits and resets slots in that table, and
 * queues command rows into the connected device's send ring buffer. LoadedCmd_Execute maps the
 * on-screen buttons into pkb, then runs PageCmd "OPEN", which rebuilds the list and starts the
 * page thread. ADD and CHANGE set CurPage to the editor view and hide the list editor, and
 * SUB_CLOSE_OVER brings it back. While CurPage is set, key events from the view go through
 * KeyUpDown_Execute into the active sub-page's Hook FIFO. Every change to the table is followed by
 * UpdateCntStep and UpdateCBKList, so key_cnt, allStep and the list stay in step with the slots.
 */
using RenraDex.UserControl;
using Helpers;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.ID68
{
    public class ComboKeyProgViewModel : ViewModelBase
    {
        #region singleton pattern
        /// <summary>
        /// singleton pattern
        /// </summary>
        private static ComboKeyProgViewModel _instance = null;
        /// <summary>
        /// Creates the instance on the first read. The setter replaces the shared instance, and the
        /// public constructor can still make separate ones, so state reached through Instance, such
        /// as new_cbk_index in the OPEN case, may belong to a different object than this.
        /// </summary>
        public static ComboKeyProgViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ComboKeyProgViewModel();
                }
                return ComboKeyProgViewModel._instance;
            }
            set { _instance = value; }
        }
        #endregion
        //************************************************* Var begin ****************************************
        private ObservableCollection<Keyboard.ID68.ComboKey> _cbkList = new ObservableCollection<Keyboard.ID68.ComboKey>();
        private Visibility _editorVisible;
        private OpenFileDialog fileDialog = new OpenFileDialog();
        /// <summary>
        /// Left offsets for the Fn and Alt key positions on the drawn keyboard. FnMargin and
        /// AltMargin return them crossed when FnAltSwap is set. With the swap on, FnMargin yields
        /// the 481 position and AltMargin the 528 one.
        /// </summary>
        private Thickness fnMargin = new Thickness(528, 237, 0, 0);
        private Thickness altMargin = new Thickness(481, 237, 0, 0);
        //************************************************* Var   end ****************************************
        //************************************************* Prop begin ****************************************
        public int new_cbk_index = -1;										//修改按键组合指向的COMBO序号
        //************************************************* Prop   end ****************************************
        //************************************************* func begin ****************************************
        public ComboKeyProgViewModel()
        {
            // Only these two commands are created here, so SourceChanged stays null unless it is
            // assigned from outside.
            this.KeyUpDown = new RelayCommand(new Action<object>(this.KeyUpDown_Execute));
            this.KeyCmd = new RelayCommand(new Action<object>(this.KeyCmd_Execute));
        }

        /// <summary>
        /// UpdateCBKList and UnloadedCmd_Execute clear and refill the existing collection in place
        /// instead of calling this setter, so bindings see item Clear/Add notifications rather than
        /// a property change.
        /// </summary>
        public ObservableCollection<ComboKey> CBKList
        {
            get { return _cbkList; }
            set 
            { 
                _cbkList = value;
                RaisePropertyChanged("CBKList");
            } 
        }

        /// <summary>
        /// -1 means no selection. DEL and CHANGE do nothing while this is negative or the list is
        /// empty, and otherwise use it directly as a cbkProg slot index.
        /// </summary>
        private int _cbkListSelectIndex = -1;
        public int CBKListSelectIndex
        {
            get
            {
                return _cbkListSelectIndex;
            }
            set
            {
                _cbkListSelectIndex = value;
                RaisePropertyChanged("CBKListSelectIndex");
            }
        }

        /// <summary>
        /// Visibility.Visible is the enum's zero value, so the editor starts out visible until
        /// ProgBusy hides it.
        /// </summary>
        public Visibility EditorVisible
        {
            get { return _editorVisible; }
            set 
            { 
                _editorVisible = value;
                RaisePropertyChanged("EditorVisible");
            }
        }

        /// <summary>
        /// Reads the swap flag on every get. A binding only sees a new value when the view re-reads
        /// the property, because nothing here raises a change for it.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap)
                {
                    return altMargin;
                }
                return fnMargin;
            }
        }

        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap)
                {
                    return fnMargin;
                }
                return altMargin;
            }
        }

        private RelayCommand _keyUpDown = null;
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
        /// Runs only while a sub-editor page is open (CurPage not null). The parameter's text must
        /// be "state,row,col", for example "1,2,5" for state 1, row 2, column 5. Convert.ToByte
        /// throws on non-numeric fields or values above 255, and fewer than three fields throws
        /// when indexed. The hook is taken from the first sub-page that has one, in the order
        /// trigger, modifier, program.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            if (this.CurPage != null)
            {
                Hook hook = null;
                if (CBKTrigViewModel.Instance.hook != null)
                {
                    hook = CBKTrigViewModel.Instance.hook;
                }
                else if (CBKModViewModel.Instance.hook != null)
                {
                    hook = CBKModViewModel.Instance.hook;
                }
                else if (CBKProgViewModel.Instance.hook != null)
                {
                    hook = CBKProgViewModel.Instance.hook;
                }

                // Split before the hook check because the tip branch below also reads str[0], even
                // when no hook is recording.
                string[] str = parameter.ToString().Split(',');
                if (hook != null)
                {
                    byte keyState = Convert.ToByte(str[0]);
                    byte keyRow = Convert.ToByte(str[1]);
                    byte keyCol = Convert.ToByte(str[2]);

                    //app事件转换成硬件事件压入应用缓冲区
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                    // Each event fills one FIFO record: type 0, the delay measured by progTim
                    // since the previous step, and the key state and position.
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = keyState;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = keyRow;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = keyCol;
                    hook.clickKeyboardFIFO.writeAddr++;
                    // Wraps the write position at MAX_PROG_STEP, so the step after the last slot
                    // overwrites slot 0. With a size of N, writeAddr N-1 becomes 0.
                    hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
                }
                else if (this.CurPage == new Uri("Keyboard/ID68/ComboKeyProgView.xaml", UriKind.Relative) && CBKTrigViewModel.Instance.CurPage == new Uri("Keyboard/ID68/CBKTrigView.xaml", UriKind.Relative))
                {
                    // Reached only when no hook is recording and both the editor page and the
                    // trigger page are showing. A state field of "3" shows the program page's tip,
                    // and any other state hides it.
                    if (str[0] == "3")
                    {
                        CBKProgViewModel.Instance.IsTipShow = true;
                    }
                    else
                    {
                        CBKProgViewModel.Instance.IsTipShow = false;
                    }
                }
            }
        }

        private RelayCommand _KeyCmd = null;//availableKey
        public RelayCommand KeyCmd
        {
            get
            {
                return _KeyCmd;
            }
            set
            {
                _KeyCmd = value;
            }
        }
        /// <summary>
        /// Acts only in list mode (CurPage null), the opposite of KeyUpDown_Execute. The parameter
        /// is cast directly, so anything other than a ProgKeyboardButton throws. A click is
        /// remembered in curKey only when the button has Normal style and is selected.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (this.CurPage == null)
            {
                ProgKeyboardButton clickKey = (ProgKeyboardButton)parameter;
                if (clickKey.CurStyle == KeyStyle.Normal && clickKey.IsSelected == true)
                {
                    curKey = clickKey;
                }
            }
        }

        private RelayCommand _sourceChanged = null;
        public RelayCommand SourceChanged
        {
            get
            {
                return _sourceChanged;
            }
            set
            {
                _sourceChanged = value;
            }
        }

        public void SourceChanged_Execute(object parameter)
        {
        }

        /// <summary>
        /// Walks the full 6 by 21 grid that LoadedCmd_Execute allocates, so it must not run before
        /// a load, while pkb is still null. Null cells are grid positions without a button.
        /// </summary>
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

        /// <summary>
        /// Hides the trigger marker on every mapped button. TrigFlagInit only sets markers and
        /// never clears them, so call this first to show a single entry's trigger keys.
        /// </summary>
        public void TrigFlagClear()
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
        /// trig_key holds five bit-mask words, one per physical row. A key counts as part of the
        /// trigger when all bits of its column mask from KeyList.ScanValueList are set. For
        /// example, if trig_key[2] contains ScanValueList[4]'s bits, physical (2,4) is converted in
        /// place by PhyToAppIndex to the button's pkb position, and that button's flag is shown.
        /// Positions that map to no button are skipped.
        /// </summary>
        public void TrigFlagInit(ComboKey cbk)
        {
            byte phyRow = 0;
            byte phyCol = 0;
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 15; j++)
                {
                    if ((cbk.trig_key[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
                    {
                        phyRow = (byte)i;
                        phyCol = (byte)j;
                        KeyList.PhyToAppIndex(ref phyRow, ref phyCol);
                        if (pkb[phyRow, phyCol] != null)
                        {
                            pkb[phyRow, phyCol].ProgFlagVisible = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Zeroes all five row masks, so TrigFlagInit will mark no key for this slot.
        /// </summary>
        public void CBK_TrigReset(byte index)
        {
            for (int i = 0; i < 5; i++)
            {
                NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] = 0;
            }
        }

        /// <summary>
        /// Puts every modifier field back to zero, including mode and type.
        /// </summary>
        public void CBK_ModReset(byte index)
        {
            NavigationViewModel.Instance.cbkProg.key[index].mod.interval = 0;
            NavigationViewModel.Instance.cbkProg.key[index].mod.mode = 0x00;
            NavigationViewModel.Instance.cbkProg.key[index].mod.keyCol = 0;
            NavigationViewModel.Instance.cbkProg.key[index].mod.keyRow = 0;
            NavigationViewModel.Instance.cbkProg.key[index].mod.mouseButton = 0;
            NavigationViewModel.Instance.cbkProg.key[index].mod.mouseWheel = 0;
            NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX = 0;
            NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY = 0;
            NavigationViewModel.Instance.cbkProg.key[index].mod.type = 0x00;
        }

        /// <summary>
        /// Skipped when the slot or its prog part is null. Step 0 makes UpdateCntStep add nothing
        /// for this slot, and the per-step arrays are dropped rather than cleared. rollDelay is put
        /// back to 30.
        /// </summary>
        public void CBK_ProgReset(byte index)
        {
            if (NavigationViewModel.Instance.cbkProg.key[index] != null && NavigationViewModel.Instance.cbkProg.key[index].prog != null)
            {
                NavigationViewModel.Instance.cbkProg.key[index].prog.isRoll = 0x00;
                NavigationViewModel.Instance.cbkProg.key[index].prog.isComboMode = 0x00;
                NavigationViewModel.Instance.cbkProg.key[index].prog.rollDelay = 30;
                NavigationViewModel.Instance.cbkProg.key[index].prog.step = 0;
                NavigationViewModel.Instance.cbkProg.key[index].prog.interval = null;
                NavigationViewModel.Instance.cbkProg.key[index].prog.keyCol = null;
                NavigationViewModel.Instance.cbkProg.key[index].prog.keyRow = null;
                NavigationViewModel.Instance.cbkProg.key[index].prog.mouseButton = null;
                NavigationViewModel.Instance.cbkProg.key[index].prog.status = null;
                NavigationViewModel.Instance.cbkProg.key[index].prog.type = null;
            }
        }

        /// <summary>
        /// Media part goes back to index 0x01 with data 0x00, not all zeros.
        /// </summary>
        public void CBK_MediaReset(byte index)
        {
            NavigationViewModel.Instance.cbkProg.key[index].media.index = 0x01;
            NavigationViewModel.Instance.cbkProg.key[index].media.data = 0x00;
        }

        /// <summary>
        /// Leaves the slot in MOD mode with cleared trigger, modifier, program and media parts. The
        /// ComboKey's IsUsed decides whether later counting still includes it.
        /// </summary>
        public void CBK_Reset(byte index)
        {
            NavigationViewModel.Instance.cbkProg.key[index].mode = Keyboard.ID68.KEY_MODE.MOD;
            CBK_TrigReset(index);
            CBK_ModReset(index);
            CBK_ProgReset(index);
            CBK_MediaReset(index);
        }
        /// <summary>
        /// The index must be below the current key_cnt, otherwise only a message box is shown. The
        /// slot is reset in place and not moved, which is why DEL shifts later slots down first and
        /// then removes the last one.
        /// </summary>
        public void CBK_Remove(byte index)
        {
            if (index < NavigationViewModel.Instance.cbkProg.key_cnt)
            {
                CBK_Reset(index);
                UpdateCntStep();
                UpdateCBKList();
            }
            else
            {
                MessageBox.Show("test fail");
            }
        }
        /// <summary>
        /// Scans all 32 slots regardless of key_cnt. It counts the used ones and sums prog.step
        /// only for used slots in PROG mode. For example, three used slots, two of them PROG with
        /// 10 and 25 steps, give key_cnt 3 and allStep 35. The sum is both stored in the table and
        /// returned.
        /// </summary>
        public UInt16 UpdateCntStep()
        {
            UInt16 steps = 0;
            byte count = 0;
            for (int i = 0; i < 32; i++)
            {
                if (NavigationViewModel.Instance.cbkProg.key[i].IsUsed == true)
                {
                    count++;
                    if (NavigationViewModel.Instance.cbkProg.key[i].mode == Keyboard.ID68.KEY_MODE.PROG)
                    {
                        steps += NavigationViewModel.Instance.cbkProg.key[i].prog.step;
                    }
                }
            }
            NavigationViewModel.Instance.cbkProg.key_cnt = count;
            NavigationViewModel.Instance.cbkProg.allStep = steps;
            return steps;
        }
        /// <summary>
        /// Reads only the first key_cnt slots, so it relies on used slots being packed at the
        /// front, which DEL keeps by shifting. Each item's Index is its list position
        /// (CBKList.Count before adding), not necessarily the slot number if an unused slot falls
        /// inside that range.
        /// </summary>
        public void UpdateCBKList()
        {
            if (CBKList != null)
            {
                CBKList.Clear();
                for (int i = 0; i < NavigationViewModel.Instance.cbkProg.key_cnt; i++)
                {
                    if (NavigationViewModel.Instance.cbkProg.key[i].IsUsed == true)
                    {
                        CBKList.Add(new ComboKey(NavigationViewModel.Instance.cbkProg.key[i].trig_key, CBKList.Count, NavigationViewModel.Instance.cbkProg.key[i].mode, NavigationViewModel.Instance.cbkProg.key[i].mod, NavigationViewModel.Instance.cbkProg.key[i].prog, NavigationViewModel.Instance.cbkProg.key[i].media));
                        // Forwards each item's IsActived changes to the device as an activation
                        // row for that item's Index. Items dropped by the next Clear keep this
                        // handler but are no longer shown.
                        CBKList[CBKList.Count - 1].PropertyChanged += new PropertyChangedEventHandler((object sender, PropertyChangedEventArgs e) =>
                         {
                             if (e.PropertyName == "IsActived")
                             {
                                 actived_state((byte)((Keyboard.ID68.ComboKey)sender).Index, ((Keyboard.ID68.ComboKey)sender).IsActived);
                             }
                         });
                    }
                }
            }
        }

        /// <summary>
        /// Hides the list editor while the sub-editor page is open. ProgIdle reverses it when
        /// SUB_CLOSE_OVER arrives or when the page loads.
        /// </summary>
        private void ProgBusy()
        {
            if (EditorVisible == Visibility.Visible)
            {
                EditorVisible = Visibility.Hidden;
            }
        }

        private void ProgIdle()
        {
            if (EditorVisible != Visibility.Visible)
            {
                EditorVisible = Visibility.Visible;
            }
        }

        /// <summary>
        /// Set by KeyCmd_Execute to the last selected Normal-style button clicked in list mode.
        /// </summary>
        public ProgKeyboardButton curKey;
        /// <summary>
        /// Indexed [AppRow, AppCol] with 6 rows and 21 columns. It is null until LoadedCmd_Execute
        /// runs, and cells with no button stay null.
        /// </summary>
        public ProgKeyboardButton[,] pkb;
        //************************************************* funcs   end ****************************************
        //************************************************* overrides begin ****************************************
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Clearing CurPage returns the page to list mode, so KeyUpDown_Execute ignores key
            // events until ADD or CHANGE runs again.
            CBKList.Clear();
            CurPage = null;
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // A fresh grid is built on every load. Every child of the Grid parameter must be a
            // ProgKeyboardButton, or the foreach cast throws. Each button's AppRow must be 0 to 5
            // and AppCol 0 to 20, and a later button with the same position overwrites an earlier
            // one.
            pkb = new ProgKeyboardButton[6, 21];
            foreach (ProgKeyboardButton button in (parameter as Grid).Children)
            {
                pkb[button.AppRow, button.AppCol] = button;
            }
            ProgIdle();
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter) { return true; }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a ComboKeyProgPageCmd value, matched without
            // regard to case. A non-string throws on the cast, and an unknown name makes
            // Enum.Parse throw.
            ComboKeyProgPageCmd command = (ComboKeyProgPageCmd)Enum.Parse(typeof(ComboKeyProgPageCmd), (string)parameter, true);
            switch (command)
            {
                case ComboKeyProgPageCmd.OPEN:
                    {
                        // -1 marks that no existing slot is being changed, so a following ADD is
                        // treated as a new entry. The page thread is created only once, with 30
                        // passed to PageThreadInit. mre is signalled and newTaskID is bumped each
                        // time the page opens.
                        Instance.new_cbk_index = -1;
                        UpdateCBKList();
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }
                        mre.Set();
                        newTaskID = newTaskID + 1;
						this.IsEnabled = true;
                    }
                    break;
                case ComboKeyProgPageCmd.ADD:
                    {
                        // Clears the trigger page's CurPage, then switches this page to the editor
                        // view and hides the list editor. new_cbk_index keeps the -1 set by OPEN.
                        CBKTrigViewModel.Instance.CurPage = null;
                        this.CurPage = new Uri("Keyboard/ID68/ComboKeyProgView.xaml", UriKind.Relative);
                        ProgBusy();
                    }
                    break;
                case ComboKeyProgPageCmd.DEL:
                    {
                        // Deleting from the middle shifts later slots down one place and then
                        // removes the last one. With four entries and index 1 selected, slot 1
                        // gets a Clone of slot 2, slot 2 a Clone of slot 3, then slot 3 is reset
                        // and the counts and list are rebuilt.
                        if ((CBKList.Count > 0) && (CBKListSelectIndex >= 0))
                        {
                            // Taken before CBK_Remove rebuilds the list, so the device row carries
                            // the position the user selected.
                            byte cbk_index = (byte)this.CBKListSelectIndex;
                            if (this.CBKListSelectIndex == (CBKList.Count - 1))
                            {
                                CBK_Remove((byte)this.CBKListSelectIndex);
                            }
                            else
                            {
                                for (int i = 0; i < CBKList.Count; i++)
                                {
                                    if ((i >= this.CBKListSelectIndex) && (i < CBKList.Count - 1))
                                    {
                                        NavigationViewModel.Instance.cbkProg.key[i] = NavigationViewModel.Instance.cbkProg.key[i + 1].Clone();
                                    }
                                }
                                CBK_Remove((byte)(CBKList.Count - 1));
                            }
                            cbk_remove_cmd(cbk_index);
                        }
                    }
                    break;
                case ComboKeyProgPageCmd.CHANGE:
                    {
                        if ((CBKList.Count > 0) && (CBKListSelectIndex >= 0))
                        {
                            // Records which slot the editor should overwrite, unlike ADD, which
                            // leaves -1.
                            new_cbk_index = (byte)this.CBKListSelectIndex;
                            CBKTrigViewModel.Instance.CurPage = null;
                            this.CurPage = new Uri("Keyboard/ID68/ComboKeyProgView.xaml", UriKind.Relative);
                            ProgBusy();
                        }
                    }
                    break;
                case ComboKeyProgPageCmd.IMPORT:
                    {
                        // EnabledLevel is lowered before the dialog. Each failing or cancelled
                        // exit raises it again only when it is below zero. When a device is
                        // connected, that path leaves it lowered while the import row is queued.
                        MainWindowViewModel.Instance.EnabledLevel--;
                        OpenFileDialog openFileDialog = new OpenFileDialog();
                        openFileDialog.Filter = string.Format("bin files(*.bin)|*.bin");
                        bool? result = openFileDialog.ShowDialog();
                        if (result == true)
                        {
                            // A false result from BinFileToMem aborts the import before the list
                            // is rebuilt.
                            if (!NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.CBK_M1, openFileDialog.FileName))
                            {
                                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                {
                                    MainWindowViewModel.Instance.EnabledLevel++;
                                }
                                return;
                            }
                            // After a successful load, CBK_M1 is passed to MemToBinFile with false
                            // and no file name, and the list is then rebuilt from the table.
                            NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, false, null);
                            UpdateCBKList();
                            if (NavigationViewModel.Instance.conn_index != -1)
                            {
                                import_key_cmd();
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
                    }
                    break;
                case ComboKeyProgPageCmd.EXPORT:
                    {
                        // Writes the CBK_M1 data to the chosen file. Cancelling does nothing, and
                        // EnabledLevel is not touched on this path.
                        SaveFileDialog saveFileDialog = new SaveFileDialog();
                        saveFileDialog.Filter = string.Format("bin files(*.bin)|*.bin");
                        bool? result = saveFileDialog.ShowDialog();
                        if (result == true)
                        {
                            NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, true, saveFileDialog.FileName);
                        }
                    }
                    break;
                case ComboKeyProgPageCmd.CLEAR:
                    {
                        // Resets every one of the 32 slots, recounts, and rebuilds the list before
                        // queuing the clear row. The row is queued without checking conn_index.
                        for (int i = 0; i < 32; i++)
                        {
                            CBK_Reset((byte)i);
                        }
                        UpdateCntStep();
                        UpdateCBKList();
                        clear_key_cmd();
                    }
                    break;
                case ComboKeyProgPageCmd.CLOSE:
                    {
                        // Resetting mre holds the page thread at its wait until the next OPEN
                        // signals it again.
                        mre.Reset();
                        this.IsEnabled = false;
                    }
                    break;
                case ComboKeyProgPageCmd.SUB_CLOSE_OVER:
                    {
                        // The sub-editor has finished, so the page leaves editor mode and the list
                        // editor is shown again.
                        CurPage = null;
                        ProgIdle();
                    }
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
        }

        /// <summary>
        /// Fills one 2D row of the send ring at writeAddr: bytes 0 and 1 are 0x08 and 0x0D as in
        /// every row here, byte 2 is 0x03, byte 6 is the entry index, and byte 7 is 1 for active or
        /// 0 otherwise. Bytes not written keep their earlier contents. conn_index is used directly
        /// as the fastConnList index.
        /// </summary>
        private void actived_state(byte index, Boolean isActived)
        {
            MainWindowViewModel.Instance.EnabledLevel--;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0D;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x03;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            if (isActived)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 0x01;
            }
            else
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 0x00;
            }
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            // The ring has 512 rows, so after row 511 the next write goes to row 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Recounts first so the row carries the current totals. allStep is sent low byte first:
        /// 300 (0x012C) puts 0x2C in byte 3 and 0x01 in byte 4. Byte 5 is key_cnt and byte 6 is the
        /// removed position.
        /// </summary>
        public void cbk_remove_cmd(byte index)
        {
            // A remove packet is queued only while a device is connected, as is the import packet.
            // The clear and activation packets do not check this.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                ushort steps = UpdateCntStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0D;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x04;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)steps;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(steps >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Only the header and command byte 0x06 are written. PageCmd IMPORT calls this only when
        /// conn_index is not -1.
        /// </summary>
        private void import_key_cmd()
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0D;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x06;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Lowers EnabledLevel and queues a row with command byte 0x08 after the usual 0x08, 0x0D
        /// header.
        /// </summary>
        private void clear_key_cmd()
        {
            MainWindowViewModel.Instance.EnabledLevel--;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0D;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        //************************************************* overrides   end ****************************************
    }
}
