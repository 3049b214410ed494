/*
 * Manages the combo-key page by mirroring the 32 combo-key slots in
 * NavigationViewModel.Instance.cbkProg.key into the observable CBKList, and resets, shifts,
 * imports or exports those slots in place. Changes the connected device must learn about are
 * written as one command row into the connection's send ring at writeAddr, after which writeAddr
 * is advanced and wrapped at 512. Key presses from the keyboard view go into the FIFO of whichever
 * trigger, modifier or program editor holds a Hook, looked up in that order. LoadedCmd must run
 * first: it builds the 6x21 button grid that the flag and key-state helpers read, then opens the
 * page.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using System.Windows.Threading;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.LT64
{
    /// <summary>
    /// Shared page view model reached through Instance; PageCmd, the editors' view models and
    /// NavigationViewModel all read and write the same cbkProg slots through it.
    /// </summary>
    public class ComboKeyProgViewModel : Helpers.ViewModelBase
    {
        static ComboKeyProgViewModel instance;
        /// <summary>
        /// The getter creates the object on first read. The setter lets other code replace the
        /// shared object, and later Instance reads then return the replacement.
        /// </summary>
        public static ComboKeyProgViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ComboKeyProgViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Rebuilt in place by UpdateCBKList from the used slots, so a bound list keeps the same
        /// collection instance; emptied again on unload.
        /// </summary>
        ObservableCollection<ComboKey> cbkList = new ObservableCollection<ComboKey>();
        OpenFileDialog _ofdImport = new OpenFileDialog();
        /// <summary>
        /// -1 means nothing is selected; DEL and CHANGE act only when this is 0 or more and the
        /// list is not empty.
        /// </summary>
        int cbkListSelectIndex = -1;
        /// <summary>
        /// Left unset, this holds the enum's first value, Visible, until the Ctl helpers change it.
        /// </summary>
        Visibility _Editor_Visible;
        /// <summary>
        /// FN图标位置
        /// </summary>
        Thickness _FnMargin = new Thickness(528, 237, 0, 0);
        /// <summary>
        /// Alt图标位置
        /// </summary>
        Thickness _AltMargin = new Thickness(481, 237, 0, 0);
        /// <summary>
        /// 需要修改触发按键的键位按键
        /// </summary>
        public int new_cbk_index = -1;
        /// <summary>
        /// Set by KeyCmd_Execute when the main page is showing and a normal-style button is clicked
        /// while selected.
        /// </summary>
        public ProgKeyboardButton curKey;
        /// <summary>
        /// Indexed as [AppRow, AppCol] with 6 rows and 21 columns; cells with no button stay null,
        /// which is why every loop over it checks for null.
        /// </summary>
        public ProgKeyboardButton[,] pkb;

        /// <summary>
        /// Only KeyUpDown and KeyCmd are created here; SourceChanged is not assigned, so it stays
        /// null unless set elsewhere.
        /// </summary>
        public ComboKeyProgViewModel()
        {
            KeyUpDown = new Helpers.RelayCommand(KeyUpDown_Execute);
            KeyCmd = new Helpers.RelayCommand(KeyCmd_Execute);
        }

        /// <summary>
        /// Replacing the whole collection raises CBKList; adding and removing items relies on the
        /// collection's own change events instead.
        /// </summary>
        public ObservableCollection<ComboKey> CBKList
        {
            get
            {
                return cbkList;
            }
            set
            {
                cbkList = value;
                OnPropertyChanged("CBKList");
            }
        }

        public int CBKListSelectIndex
        {
            get
            {
                return cbkListSelectIndex;
            }
            set
            {
                cbkListSelectIndex = value;
                OnPropertyChanged("CBKListSelectIndex");
            }
        }

        /// <summary>
        /// Hidden while the editor sub-page is open (ADD, CHANGE) and visible again on load or
        /// SUB_CLOSE_OVER.
        /// </summary>
        public Visibility EditorVisible
        {
            get
            {
               return _Editor_Visible;
            }
            set
            {
                _Editor_Visible = value;
                OnPropertyChanged("EditorVisible");
            }
        }

        /// <summary>
        /// With FnAltSwap on, the Fn icon takes the Alt position, so it sits at left 481 instead of
        /// 528. Neither margin getter raises a change event, so a bound view only sees a new value
        /// when it reads the property again.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap)
                {
                    return _AltMargin;
                }
                else
                {
                    return _FnMargin;
                }              
            }
        }

        /// <summary>
        /// Mirror of FnMargin: with FnAltSwap on, the Alt icon moves to left 528.
        /// </summary>
        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap)
                {
                    return _FnMargin;
                }
                else
                {
                    return _AltMargin;
                }
            }
        }

        public Helpers.RelayCommand KeyUpDown { get; set; }

        /// <summary>
        /// Does nothing while CurPage is null, that is, while no editor sub-page is open. The hook
        /// comes from the first of the trigger, modifier and program view models that has one, so
        /// when several are set only the trigger's hook is used.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            if (CurPage != null) 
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

                // The parameter text is comma separated as state,row,col; "1,2,3" gives state 1,
                // row 2, col 3. With a hook all three fields go through Convert.ToByte, so a field
                // that is not a number from 0 to 255 throws. Without a hook only the first field
                // is read.
                string[] st1 = parameter.ToString().Split(new char[] { ',' });
                if (hook != null)
                {
                    byte state = Convert.ToByte(st1[0]);
                    byte physical_row = Convert.ToByte(st1[1]);
                    byte physical_col = Convert.ToByte(st1[2]);

                    {
                        // Fills the entry at the FIFO's write position with the key state, the
                        // physical row and column, and the delay since the last step taken from
                        // progTim.
                        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = (byte)Hook.ClickType.KEYBOARD;
                        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = physical_row;
                        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = physical_col;
                        // Advancing and then taking the remainder by MAX_PROG_STEP makes the FIFO
                        // a ring: the entry after the last slot is 0 again, and older entries are
                        // overwritten once the ring fills.
                        hook.clickKeyboardFIFO.writeAddr++;
                        hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
                    }
                }
                else if (CurPage == (new Uri("Keyboard/LT64/View/CBKProgEditor.xaml", UriKind.Relative)) &&
                    CBKTrigViewModel.Instance.CurPage == (new Uri("Keyboard/LT64/View/CBK_Trigger.xaml", UriKind.Relative)))
                {
                    {
                        // Reached only with no hook, while the editor and its trigger sub-page are
                        // both open. Escape shows the program page's tip; any other key hides it
                        // again.
                        if (st1[0] == "Escape")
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
        }


        public Helpers.RelayCommand KeyCmd { get; set; }
        /// <summary>
        /// Acts only while the main page shows (CurPage null); the parameter is the clicked
        /// ProgKeyboardButton, kept in curKey only if it has the Normal style and is selected.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (CurPage == null)
            {
                if ((parameter as ProgKeyboardButton).CurStyle == KeyStyle.Normal && (parameter as ProgKeyboardButton).IsSelected == true)
                {
                    curKey = (parameter as ProgKeyboardButton);
                }
            }            
        }

        public Helpers.RelayCommand SourceChanged { get; set; }
        public void SourceChanged_Execute(object parameter)
        {
        }

        /// <summary>
        /// Clearing CurPage makes the next load start on the list page rather than inside the
        /// editor.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            CBKList.Clear();
            CurPage = null;
        }

        /// <summary>
        /// Each child of the Grid is cast to ProgKeyboardButton by the typed foreach, and its
        /// AppRow and AppCol must fall inside 6x21. The grid has to be built before the editor is
        /// shown and OPEN reloads the list.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            pkb = new ProgKeyboardButton[6, 21];
            foreach (ProgKeyboardButton btn in (parameter as Grid).Children)
            {
                pkb[btn.AppRow, btn.AppCol] = btn;
            }

            EditorVisiableCtl();
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// The page command is always enabled; the parameter is checked by Enum.Parse in
        /// PageCmd_Execute instead.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The parameter is a command name matched to ComboKeyProgPageCmd without regard to case,
        /// so "open" and "OPEN" both work; a name that matches no member makes Enum.Parse throw.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            ComboKeyProgPageCmd c = (ComboKeyProgPageCmd)Enum.Parse(typeof(ComboKeyProgPageCmd), (string)parameter, true);

            switch (c)
            {
                // Clears the pending change target on the shared Instance and rebuilds the list
                // from the slots. The page thread is created once with 30, then mre.Set lets it
                // run and newTaskID is bumped.
                case ComboKeyProgPageCmd.OPEN:
                    {
                        Instance.new_cbk_index = -1;
                        UpdateCBKList();
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                // Opens the editor with the trigger sub-page reset; unlike CHANGE it leaves
                // new_cbk_index as it is.
                case ComboKeyProgPageCmd.ADD:
                    {
                        CBKTrigViewModel.Instance.CurPage = null;
                        CurPage = new Uri("Keyboard/LT64/View/CBKProgEditor.xaml", UriKind.Relative);
                        EditorHiddenCtl();
                    }
                    break;
                // Deletion shifts later slots down by one. Example with 4 entries and position 1
                // selected: key[1] gets a clone of key[2], key[2] a clone of key[3], then slot 3
                // is reset by CBK_Remove. This relies on the used slots being 0 to Count-1, so
                // that list positions equal slot numbers.
                case ComboKeyProgPageCmd.DEL:
                    {
                        if (CBKList.Count > 0 && CBKListSelectIndex >= 0)
                        {
                            // Kept before CBK_Remove rebuilds the list, so the device command
                            // carries the position that was selected.
                            byte index = (byte)CBKListSelectIndex;

                            if (CBKListSelectIndex == CBKList.Count - 1)
                            {
                                CBK_Remove((byte)CBKListSelectIndex);
                            }
                            else
                            {
                                for (int i = 0; i < CBKList.Count; i++)
                                {
                                    if (i >= CBKListSelectIndex && i < CBKList.Count - 1)
                                    {
                                        NavigationViewModel.Instance.cbkProg.key[i] = 
                                            NavigationViewModel.Instance.cbkProg.key[i + 1].Clone();
                                    }
                                }

                                // The last slot now duplicates its neighbour, so resetting it
                                // removes the copy; CBK_Remove also recounts and rebuilds the
                                // list.
                                CBK_Remove((byte)(CBKList.Count - 1));
                            }

                            // Sent after the local update, so the command carries the reduced key
                            // count and step total.
                            cbk_remove_cmd(index);
                        }
                    }
                    break;
                case ComboKeyProgPageCmd.CHANGE:
                    {
                        if (CBKList.Count > 0 && CBKListSelectIndex >= 0)
                        {
                            // The editor reads this position to know which slot it is changing
                            // instead of adding a new one.
                            new_cbk_index = (byte)CBKListSelectIndex;

                            CBKTrigViewModel.Instance.CurPage = null;
                            CurPage = new Uri("Keyboard/LT64/View/CBKProgEditor.xaml", UriKind.Relative);
                            EditorHiddenCtl();
                        }
                    }
                    break;
                // EnabledLevel is lowered first. Each path that ends without sending anything
                // raises it again, but only while it is below zero. After a successful load with a
                // device connected, read_buf_cmd is queued and the level is left lowered here.
                case ComboKeyProgPageCmd.IMPORT:
                    {
                        MainWindowViewModel.Instance.EnabledLevel--;
                        OpenFileDialog op = new OpenFileDialog();
                        op.Filter = "bin files (*.bin)|*.bin|All files (*.*)|*.*";

                        if (op.ShowDialog() == true)
                        {
                            // If the file cannot be loaded into the CBK_M1 memory, the slots are
                            // left as BinFileToMem left them and the list is not rebuilt.
                            if (NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.CBK_M1, op.FileName) == false)
                            {
                                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                {
                                    MainWindowViewModel.Instance.EnabledLevel++;
                                }

                                return;
                            }

                            NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, false, null);
                            UpdateCBKList();
                            // conn_index of -1 means no device connection, so nothing is queued.
                            if (NavigationViewModel.Instance.conn_index != -1)
                            {
                                read_buf_cmd();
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

                            return;
                        }
                    }
                    break;
                // Only writes the CBK_M1 memory to the chosen file; no device command is queued
                // and EnabledLevel is not touched.
                case ComboKeyProgPageCmd.EXPORT:
                    {
                        SaveFileDialog sfd = new SaveFileDialog();
                        sfd.Filter = "bin files (*.bin)|*.bin|All files (*.*)|*.*";
                        if (sfd.ShowDialog() == true)
                        {
                            NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, true, sfd.FileName);
                        }
                    }
                    break;
                case ComboKeyProgPageCmd.CLEAR:
                    {                       
                        // All 32 slots are reset, whether used or not; the counts and list are
                        // then recomputed, and a clear command is queued.
                        for (byte i = 0; i < 32; i++)
                        {
                            CBK_Reset(i);
                        }

                        UpdateCntStep();
                        UpdateCBKList();
                        clear_buf_cmd();
                    }
                    break;
                case ComboKeyProgPageCmd.CLOSE:
                    // Resetting mre holds the page thread at its wait until OPEN sets it again.
                    mre.Reset();
                    IsEnabled = false;
                    break;
                // Signals the end of the editor sub-page: the list page and the editor panel come
                // back.
                case ComboKeyProgPageCmd.SUB_CLOSE_OVER:
                    {
                        CurPage = null;
                        EditorVisiableCtl();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Attached to each ComboKey in UpdateCBKList. Only IsActived changes are forwarded, as an
        /// enable or disable command for that entry's list Index.
        /// </summary>
        private void Instance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsActived")
            {
                cbk_state_cmd((byte)(sender as ComboKey).Index, (sender as ComboKey).IsActived);
            }
        }

        /// <summary>
        /// Assigns only on a real change, so no extra EditorVisible notification is raised.
        /// </summary>
        void EditorVisiableCtl()
        {
            if (EditorVisible != Visibility.Visible)
            {
                EditorVisible = Visibility.Visible;
            }
        }

        void EditorHiddenCtl()
        {
            if (EditorVisible == Visibility.Visible)
            {
                EditorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Clears the pressed state of every grid button; pkb must have been built by
        /// LoadedCmd_Execute first.
        /// </summary>
        public void KeyDownClear()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 21; j++)
                {
                    if (pkb[i,j] != null)
                    {
                        pkb[i, j].IsKeyDown = false;
                    }
                }
            }
        }

        /// <summary>
        /// Hides every trigger flag; use before TrigFlagInit, which only sets flags and never
        /// clears them.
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
        /// trig_key holds 5 physical-row bit masks; for each of 14 columns, the column counts as a
        /// trigger when all bits of ScanValueList[j] are set in that row's mask. Example: if
        /// trig_key[2] contains all the bits of ScanValueList[4], physical (2,4) is converted in
        /// place by PhyToAppIndex to grid coordinates and that button's flag is shown.
        /// </summary>
        public void TrigFlagInit(ComboKey cbk)
        {
            byte physical_row = 0;
            byte physical_col = 0;

            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 14; j++)
                {
                    if ((cbk.trig_key[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
                    {
                        physical_row = (byte)i;
                        physical_col = (byte)j;

                        KeyList.PhyToAppIndex(ref physical_row, ref physical_col);

                        if (pkb[physical_row, physical_col] != null)
                        {
                            pkb[physical_row, physical_col].ProgFlagVisible = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Zeroing all five row masks leaves the slot with no trigger key.
        /// </summary>
        public void CBK_TrigReset(byte index)
        {
            for (int i = 0; i < 5; i++)
            {
                NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] = 0;
            }
        }

        /// <summary>
        /// Zeroes every field of the modifier part, type and mode included.
        /// </summary>
        public void CBK_ModReset(byte index)
        {
            NavigationViewModel.Instance.cbkProg.key[index].mod.interval = 0;
            NavigationViewModel.Instance.cbkProg.key[index].mod.mode = 0;
            NavigationViewModel.Instance.cbkProg.key[index].mod.keyCol = 0;
            NavigationViewModel.Instance.cbkProg.key[index].mod.keyRow = 0;
            NavigationViewModel.Instance.cbkProg.key[index].mod.mouseButton = 0;
            NavigationViewModel.Instance.cbkProg.key[index].mod.mouseWheel = 0;
            NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX = 0;
            NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY = 0;
            NavigationViewModel.Instance.cbkProg.key[index].mod.type = 0;
        }

        /// <summary>
        /// Skips a null slot or a null program part. The step count goes back to 0, so the slot
        /// adds nothing to allStep, the step arrays are dropped, and rollDelay goes back to 30
        /// rather than 0.
        /// </summary>
        public void CBK_ProgReset(byte index)
        {
            if (NavigationViewModel.Instance.cbkProg.key[index] != null)
            {
                if (NavigationViewModel.Instance.cbkProg.key[index].prog != null)
                {
                    NavigationViewModel.Instance.cbkProg.key[index].prog.isRoll = 0;
                    NavigationViewModel.Instance.cbkProg.key[index].prog.isComboMode = 0;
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
        }

        /// <summary>
        /// The media part returns to index 1 with data 0.
        /// </summary>
        public void CBK_MediaReset(byte index)
        {
            NavigationViewModel.Instance.cbkProg.key[index].media.index = 1;
            NavigationViewModel.Instance.cbkProg.key[index].media.data = 0;
        }

        /// <summary>
        /// Puts the slot back into MOD mode and resets all four parts; the counts and CBKList are
        /// not touched, so callers follow with UpdateCntStep and UpdateCBKList.
        /// </summary>
        public void CBK_Reset(byte index)
        {
            NavigationViewModel.Instance.cbkProg.key[index].mode = KEY_MODE.MOD;
            CBK_TrigReset(index);
            CBK_ModReset(index);
            CBK_ProgReset(index);
            CBK_MediaReset(index);
        }

        /// <summary>
        /// The bound is key_cnt from the last UpdateCntStep. An index at or past it shows a message
        /// box and changes nothing.
        /// </summary>
        public void CBK_Remove(byte index)
        {
            if (index >= NavigationViewModel.Instance.cbkProg.key_cnt)
            {
                MessageBox.Show("下标越界!");
            }
            else
            {
                CBK_Reset(index);
                UpdateCntStep();
                UpdateCBKList();
            }
        }

        /// <summary>
        /// 更新组合按键步数和个数
        /// </summary>
        public UInt16 UpdateCntStep()
        {
            // Counts the used slots and adds prog.step only for those in PROG mode. Example: slot
            // 0 PROG with step 5 and slot 1 MOD, both used, gives key_cnt 2 and allStep 5. The
            // total is stored and also returned for the remove command.
            UInt16 cnt_step = 0;
            byte key_cnt = 0;

            for (int i = 0; i < 32; i++)
            {
                if (NavigationViewModel.Instance.cbkProg.key[i].IsUsed == true)
                {
                    key_cnt++;

                    if (NavigationViewModel.Instance.cbkProg.key[i].mode == KEY_MODE.PROG)
                    {
                        cnt_step += NavigationViewModel.Instance.cbkProg.key[i].prog.step;
                    }
                }
            }

            NavigationViewModel.Instance.cbkProg.key_cnt = key_cnt;
            NavigationViewModel.Instance.cbkProg.allStep = cnt_step;
            return cnt_step;
        }

        /// <summary>
        /// 更新CBKlist
        /// </summary>
        public void UpdateCBKList()
        {
            // Clearing and refilling keeps the same collection instance, so bindings to CBKList
            // stay attached.
            if (CBKList != null)
            {
                CBKList.Clear();
                // The loop covers all 32 slots and lists the used ones. Each ComboKey gets its position in
                // the list as its Index, and that is the index later sent in the enable command.
                for (int i = 0; i < 32; i++)
                {
                    if (NavigationViewModel.Instance.cbkProg.key[i].IsUsed == true)
                    {
                        CBKList.Add(new ComboKey(NavigationViewModel.Instance.cbkProg.key[i].trig_key,
                            CBKList.Count,
                            NavigationViewModel.Instance.cbkProg.key[i].mode,
                            NavigationViewModel.Instance.cbkProg.key[i].mod,
                            NavigationViewModel.Instance.cbkProg.key[i].prog,
                            NavigationViewModel.Instance.cbkProg.key[i].media));

                        // With this handler, toggling the entry's IsActived in the view queues an
                        // enable or disable command to the device.
                        CBKList[CBKList.Count - 1].PropertyChanged += Instance_PropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Writes one row at the send ring's writeAddr using the same first two header bytes as the
        /// other commands here. Byte 6 holds the list index and byte 7 is 1 for enabled or 0 for
        /// disabled; other bytes of the row are not written here. EnabledLevel is lowered first.
        /// </summary>
        private void cbk_state_cmd(byte index, bool is_enabled)
        {
            MainWindowViewModel.Instance.EnabledLevel--;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;

            if (is_enabled)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 1;
            }
            else
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 0;
            }

            // Advancing and wrapping at 512 makes the send buffer a ring of 512 rows: a writeAddr
            // of 511 becomes 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// 删除单个组合按键命令
        /// </summary>
        public void cbk_remove_cmd(byte index)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // Recomputed here so the row carries the totals after the deletion; key_cnt is
                // refreshed by the same call.
                UInt16 t = UpdateCntStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                
                // The 16-bit step total is stored low byte first: t = 300 gives byte 3 = 44 and
                // byte 4 = 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)t;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(t >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Header only, with no payload bytes; unlike the other commands it does not lower
        /// EnabledLevel itself, since IMPORT has already done so.
        /// </summary>
        private void read_buf_cmd()
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 6;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Header-only row queued after CLEAR; EnabledLevel is lowered as it is for the state
        /// command.
        /// </summary>
        private void clear_buf_cmd()
        {
            MainWindowViewModel.Instance.EnabledLevel--;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 8;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }


        /// <summary>
        /// Reads the current connection index into a local and does nothing further with it.
        /// </summary>
        public override void PageThread_Proc()
        {
            int index = NavigationViewModel.Instance.conn_index;
        }
    }
}
