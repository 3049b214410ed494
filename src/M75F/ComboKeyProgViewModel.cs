/*
 * Backs a WPF page that lists and edits the combo keys stored in
 * NavigationViewModel.Instance.cbkProg.key. It mirrors the used entries into CBKList and runs page
 * commands: open, add, change, delete, clear, import, export and close. It also sends fixed-layout
 * reports into the ring buffer of the current connection's hidDev.sendBuf. CurPage acts as a mode
 * switch: while it is set, an edit sub-page is open and on-screen key presses go to a sub-page
 * hook; while it is null, KeyCmd_Execute can record the clicked key instead. LoadedCmd_Execute
 * must run first, because it fills the pkb button grid that the keyboard helpers read.
 */
using RenraDex.UserControl;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.M75F
{
    /// <summary>
    /// ComboKeyProg.xaml 的交互逻辑
    /// </summary>
    public  class ComboKeyProgViewModel : Helpers.ViewModelBase
    {
        //构造函数
        public ComboKeyProgViewModel()
        {
            // The constructor wires only KeyUpDown. KeyCmd and SourceChanged have public setters,
            // so they stay null until something outside assigns them.
            KeyUpDown = new Helpers.RelayCommand(KeyUpDown_Execute);
        }

        //定义对象属性
        public static ComboKeyProgViewModel Instance
        {
            // Creates the shared instance on first read, so every caller of Instance gets the same
            // object until the setter replaces it.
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
        private static ComboKeyProgViewModel instance;
        private ObservableCollection<ComboKey> cbkList = new ObservableCollection<ComboKey>();
        private OpenFileDialog openFileDialog = new OpenFileDialog();
        /// <summary>
        /// The value -1 means no row is selected. DEL and CHANGE act only when the index is 0 or
        /// more.
        /// </summary>
        private Int32 selectedIndex = -1;
        /// <summary>
        /// The default value of Visibility is Visible, so the editor starts shown and the first
        /// OnArea call will hide it.
        /// </summary>
        private Visibility editorVisible;
        /// <summary>
        /// These are the two fixed positions that FnMargin and CtrlMargin hand out. Their values
        /// are exchanged when the swap flag is set.
        /// </summary>
        private Thickness fnMargin = new Thickness(513, 237, 0, 0);
        private Thickness ctrlMargin = new Thickness(566, 237, 0, 0);
        /// <summary>
        /// Set only by KeyCmd_Execute, when no sub-page is open and the clicked button has Normal
        /// style and is selected.
        /// </summary>
        public UserControl.ProgKeyboardButton curKey;
        /// <summary>
        /// OPEN sets this to -1 and CHANGE sets it to the selected row. ADD leaves it as it is.
        /// </summary>
        public int new_cbk_index = -1;


        public ObservableCollection<ComboKey> CBKList
        {
            get { return cbkList; }
            set { cbkList = value; RaisePropertyChanged("CBKList"); }
        }
        public int CBKListSelectIndex
        {
            get { return selectedIndex; }
            // The setter stores any value without a range check, so code that reads the index must
            // test it against CBKList.Count.
            set { selectedIndex = value; RaisePropertyChanged("CBKListSelectIndex"); }
        }
        public Visibility EditorVisible
        {
            get { return editorVisible; }
            set { editorVisible = value; RaisePropertyChanged("EditorVisible"); }
        }
        public Thickness FnMargin
        {
            get
            {
                // When FnCtrlSwap is true, the two margins trade places: FnMargin gives (566,237)
                // and CtrlMargin gives (513,237). These getters raise no change notice, so the
                // view picks up a new swap state only when it reads them again.
                if (NavigationViewModel.Instance.FnCtrlSwap)
                {
                    return ctrlMargin;
                }
                else
                {
                    return fnMargin;
                }
            }               
        }
        public Thickness CtrlMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnCtrlSwap)
                {
                    return fnMargin;
                }
                else
                {
                    return ctrlMargin;
                }
            }
        }

        
        //定义命令属性//

        private Helpers.RelayCommand _KeyUpDown;
        public Helpers.RelayCommand KeyUpDown
        {
            get
            {
                return _KeyUpDown;
            }
            set
            {
                _KeyUpDown = value;
            }
        }
        public void KeyUpDown_Execute(object parameter)
        {
            // Key events count only while a sub-page is open. With CurPage null, every key event
            // is ignored.
            if (CurPage != null)
            {
                Hook hook = null;
                // Picks the first hook that is not null, checking the trigger, modifier and
                // program view models in that order. Only one sub-page editor is expected to hold
                // a hook at a time.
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
                // The parameter must not be null. Its text is split on commas: for example "1,2,5"
                // gives state 1, row 2 and col 5.
                String[] data = parameter.ToString().Split(',');

                if (hook != null)
                {
                    // Convert.ToByte throws when a field is not a number or is outside 0 to 255.
                    // These conversions run only when a hook exists.
                    byte state = Convert.ToByte(data[0]);
                    byte row = Convert.ToByte(data[1]);
                    byte col = Convert.ToByte(data[2]);
                    // Fills the FIFO slot at writeAddr with one step: type 0, the delay since the
                    // previous event from progTim.GetDelay(), then the key state and its row and
                    // column.
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;
                    hook.clickKeyboardFIFO.writeAddr++;
                    // Moves the write position forward and wraps it at MAX_PROG_STEP, so the slot
                    // after the last index is 0.
                    hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
                }
                else if(CurPage == new Uri("/RenraDex;component/Keyboard/M75F/ComboKeyProg.xaml", UriKind.Relative)&&
                    CBKTrigViewModel.Instance.CurPage == new Uri("/RenraDex;component/UserControl/CBKTrig.xaml", UriKind.Relative))
                {
                    // When no hook exists but both this page and the trigger sub-page are current,
                    // the first field only decides whether the program view model shows its tip.
                    // The tip is shown for "IXSWL" and hidden for any other value.
                    if (data[0] == "IXSWL")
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

        private Helpers.RelayCommand _KeyCmd;
        public Helpers.RelayCommand KeyCmd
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
        public void KeyCmd_Execute(object parameter)
        {
            // Records a key only while no sub-page is open, which is the opposite of
            // KeyUpDown_Execute. The parameter must be a ProgKeyboardButton; with any other type,
            // key is null and reading CurStyle throws.
            if (CurPage == null)
            {
                var key = parameter as ProgKeyboardButton;
                if (key.CurStyle == KeyStyle.Normal && key.IsSelected)
                {
                    this.curKey = parameter as ProgKeyboardButton;
                }
            }
        }

        private Helpers.RelayCommand _SourceChanged;
        public Helpers.RelayCommand SourceChanged
        {
            get
            {
                return _SourceChanged;
            }
            set
            {
                _SourceChanged = value;
            }
        }
        /// <summary>
        /// The handler does nothing, so running SourceChanged has no effect.
        /// </summary>
        public void SourceChanged_Execute(object parameter)
        {
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Clears the list and leaves sub-page mode. The pkb grid and the page thread remain in
            // place for the next load.
            CBKList.Clear();
            CurPage = null;
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // The grid is sized 6 by 20. Every child of the Grid must be a ProgKeyboardButton,
            // because foreach casts each one. Each button's AppRow must be within 0 to 5 and its
            // AppCol within 0 to 19, or the indexing throws.
            pkb = new ProgKeyboardButton[6, 20];
            foreach (ProgKeyboardButton key in (parameter as Grid).Children)
            {
                pkb[key.AppRow, key.AppCol] = key;
            }
            // Shows the editor before OPEN rebuilds the list, so the page starts in list mode.
            FromArea();
            PageCmd.Execute("OPEN");
        }
        //2.根据每个页面预设的模式进行功能设定
        public override bool PageCmd_CanExecute(object parameter) 
        { 
            return true; 
        }
        public override void PageCmd_Execute(object parameter) 
        {
            // Matches the enum name without regard to case, so "open" works too. The parameter
            // must be a string, and a name that is not in the enum makes Enum.Parse throw.
            ComboKeyProgPageCmd cmd = (ComboKeyProgPageCmd)(Enum.Parse(typeof(ComboKeyProgPageCmd), (string)parameter, true));
            switch(cmd)
            {
                case ComboKeyProgPageCmd.OPEN:
                    // Resets new_cbk_index on the shared Instance, then rebuilds CBKList from the
                    // stored keys.
                    Instance.new_cbk_index = -1;
                    UpdateCBKList();

                    // Creates the page thread only on the first OPEN, passing 30. Later opens
                    // reuse it: mre.Set releases it and newTaskID is incremented.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();
                    newTaskID++;

                    IsEnabled = true;
                    break;

                case ComboKeyProgPageCmd.ADD:
                    // Clears the trigger sub-page first, so KeyUpDown_Execute does not take the
                    // tip branch from an earlier page. Setting CurPage enters sub-page mode, and
                    // OnArea hides the list editor.
                    CBKTrigViewModel.Instance.CurPage = null;
                    CurPage = new Uri("/RenraDex;component/Keyboard/M75F/ComboKeyProg.xaml", UriKind.Relative);
                    OnArea();
                    break;

                case ComboKeyProgPageCmd.DEL:
                    if (CBKList.Count > 0 && CBKListSelectIndex >= 0)
                    {
                        // The selected row is captured before CBK_Remove rebuilds CBKList, so the
                        // index sent to the device is the row the user picked.
                        byte del_index = (byte)CBKListSelectIndex;
                        if (CBKListSelectIndex == (CBKList.Count - 1))
                        {
                            CBK_Remove((byte)CBKListSelectIndex);
                        }
                        else
                        {
                            // Treats row i as slot i, which holds when the used entries fill slots
                            // 0 to key_cnt-1 with no gaps. Example: with 4 rows and row 1
                            // selected, slot 1 gets a clone of slot 2 and slot 2 gets a clone of
                            // slot 3. Slot 3 is then reset by CBK_Remove(3). If the last row is
                            // selected, only that slot is reset.
                            for (int i = 0; i < CBKList.Count; i++)
                            {
                                if (i >= CBKListSelectIndex&&i<CBKList.Count-1)
                                {
                                    NavigationViewModel.Instance.cbkProg.key[i] = NavigationViewModel.Instance.cbkProg.key[i + 1].Clone();
                                }
                            }
                            CBK_Remove((byte)(CBKList.Count-1));
                        }
                        // The remove report is sent only after the local list and counts are
                        // updated, because cbk_remove_cmd recounts and sends the new totals.
                        cbk_remove_cmd(del_index);
                    }
                    break;

                case ComboKeyProgPageCmd.CHANGE:
                    if (CBKList.Count > 0 && CBKListSelectIndex >= 0)
                    {
                        // The selected row is cast to byte and stored as new_cbk_index. The
                        // sub-page then opens exactly as it does for ADD.
                        new_cbk_index = (byte)CBKListSelectIndex;
                        CBKTrigViewModel.Instance.CurPage = null;
                        CurPage = new Uri("/RenraDex;component/Keyboard/M75F/ComboKeyProg.xaml", UriKind.Relative);
                        OnArea();
                    }
                    break;

                case ComboKeyProgPageCmd.IMPORT:
                    // EnabledLevel is lowered before the dialog opens. On cancel or a failed load
                    // it is raised back, but only while it is below 0. On success it stays
                    // lowered, and import_cmd either sends a report or restores it.
                    --MainWindowViewModel.Instance.EnabledLevel;
                    OpenFileDialog open = new OpenFileDialog();
                    open.Filter = "Bin文件(*.bin)|*.bin";
                    if (open.ShowDialog() == true)
                    {
                        // Loads the chosen file into the CBK_M1 block. If that succeeds,
                        // MemToBinFile runs on the same block with false and no file name, and the
                        // list is rebuilt from the stored keys.
                        if (NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.CBK_M1, open.FileName))
                        {
                            NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, false, null);
                            UpdateCBKList();

                            import_cmd();
                        }
                        else
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                ++MainWindowViewModel.Instance.EnabledLevel;
                            }
                        }
                    }
                    else
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            ++MainWindowViewModel.Instance.EnabledLevel;
                        }
                    }
                    break;

                case ComboKeyProgPageCmd.EXPORT:
                    SaveFileDialog save = new SaveFileDialog();
                    save.Filter = "Bin文件(*.bin)|*.bin";
                    if (save.ShowDialog() == true)
                    {
                        // Export writes the CBK_M1 block to the chosen file with true. It does not
                        // change EnabledLevel.
                        NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, true, save.FileName); 
                    }
                    break;

                case ComboKeyProgPageCmd.CLEAR:
                    // Resets all 32 slots, then recounts and rebuilds the list so both match the
                    // cleared storage. raf_cmd then sends one report to the device.
                    for (byte key_index = 0; key_index < 32; key_index++)
                    {
                        CBK_Reset(key_index);
                    }
                    UpdateCntStep();
                    UpdateCBKList();
                    raf_cmd();
                    break;

                case ComboKeyProgPageCmd.CLOSE:
                    // Resetting mre holds the page thread at its wait until the next OPEN sets it
                    // again.
                    mre.Reset();
                    IsEnabled = false;
                    break;

                case ComboKeyProgPageCmd.SUB_CLOSE_OVER:
                    // Leaves sub-page mode, which stops KeyUpDown_Execute and lets KeyCmd_Execute
                    // record keys again, and shows the list editor.
                    CurPage = null;
                    FromArea();
                    break;

                case ComboKeyProgPageCmd.SAVE:

                    // SAVE, SELECTOR_OPEN, SELECTOR_RETURN and SUB_CLOSE do nothing on this page.
                    break;

                case ComboKeyProgPageCmd.SELECTOR_OPEN:

                    break;

                case ComboKeyProgPageCmd.SELECTOR_RETURN:

                    break;

                case ComboKeyProgPageCmd.SUB_CLOSE:
                    break;

                default:
                    break;
            }
        }

        private void CBKList_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to IsActived reach the device. The row's Index and its new flag are
            // sent through SendTimCmd.
            if (e.PropertyName == "IsActived")
            {
                SendTimCmd((byte)(sender as ComboKey).Index, (sender as ComboKey).IsActived);
            }
        }

        private void OnArea()
        {
            // Hides the editor only when it is Visible. FromArea does the reverse, so calling
            // either one twice in a row changes nothing.
            if (EditorVisible == Visibility.Visible)
            {
                EditorVisible = Visibility.Hidden;
            }

        }
        private void FromArea()
        {
            if(EditorVisible!=Visibility.Visible)
            {
                EditorVisible = Visibility.Visible;
            }
        }

        //键盘信息更新函数
        public ProgKeyboardButton[,] pkb;
        public void KeyDownClear()
        {
            // Walks the full 6 by 20 grid and skips positions that have no button. The grid must
            // already be filled by LoadedCmd_Execute.
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 20; j++)
                {
                    if (pkb[i, j] != null)
                    {
                        pkb[i, j].IsKeyDown = false;
                    }
                }
            }
        }
        public void TrigFlagClear()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 20; j++)
                {
                    if (pkb[i, j] != null)
                    {
                        pkb[i, j].ProgFlagVisible = false;
                    }
                }
            }
        }
        /// <summary>
        /// Shows a flag on each button whose physical key is in cbk.trig_key. It only sets flags
        /// and never clears them, so TrigFlagClear should run first when another entry is shown.
        /// </summary>
        public void TrigFlagInit(ComboKey cbk)
        {
            byte app_row = 0;
            byte app_col = 0;
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 15; j++)
                {
                    // A key counts only when every bit of its scan value is set in that row's
                    // mask. It checks rows 0 to 5 and the first 15 entries of ScanValueList.
                    // Example: if trig_key[2] holds all the bits of ScanValueList[4], physical
                    // (2,4) is flagged.
                    if ((cbk.trig_key[i] & (KeyList.ScanValueList[j])) == KeyList.ScanValueList[j])
                    {
                        app_row = (byte)i;
                        app_col = (byte)j;
                        // Converts the physical row and column in place into the app coordinates
                        // that pkb uses.
                        KeyList.PhyToAppIndex(ref app_row, ref app_col);
                        if (pkb[app_row, app_col] != null)
                        {
                            pkb[app_row, app_col].ProgFlagVisible = true;
                        }
                    }
                }
            }
        }

        //复合键复位函数
        public void CBK_TrigReset(byte index)
        {
            // Clears all six trigger row masks, so the entry matches no key.
            for (int j = 0; j < 6; j++)
            {
                NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] = 0;
            }
        }
        public void CBK_ModReset(byte index)
        {
            // Zeroes every modifier field of the entry.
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
        public void CBK_ProgReset(byte index)
        {
            // Skipped when the entry or its prog part is null. Otherwise the counters return to 0,
            // rollDelay to 30, and each step array is dropped to null.
            if (NavigationViewModel.Instance.cbkProg.key[index] != null && NavigationViewModel.Instance.cbkProg.key[index].prog != null)
            {
                NavigationViewModel.Instance.cbkProg.key[index].prog.isRoll = 0;
                NavigationViewModel.Instance.cbkProg.key[index].prog.rollDelay = 30;
                NavigationViewModel.Instance.cbkProg.key[index].prog.step = 0;
                NavigationViewModel.Instance.cbkProg.key[index].prog.isComboMode = 0;
                NavigationViewModel.Instance.cbkProg.key[index].prog.interval = null;
                NavigationViewModel.Instance.cbkProg.key[index].prog.keyCol = null;
                NavigationViewModel.Instance.cbkProg.key[index].prog.keyRow = null;
                NavigationViewModel.Instance.cbkProg.key[index].prog.mouseButton = null;
                NavigationViewModel.Instance.cbkProg.key[index].prog.status = null;
                NavigationViewModel.Instance.cbkProg.key[index].prog.type = null;
            }
        }
        public void CBK_MediaReset(byte index)
        {
            // Restores the media part to index 1 and data 0.
            NavigationViewModel.Instance.cbkProg.key[index].media.index = 1;
            NavigationViewModel.Instance.cbkProg.key[index].media.data = 0;
        }
        public void CBK_Reset( byte index)
        {
            // Returns the entry to modifier mode and then resets each part. DEL and CLEAR rely on
            // this to empty a slot.
            NavigationViewModel.Instance.cbkProg.key[index].mode = KEY_MODE.MOD;

            CBK_TrigReset(index);
            CBK_ModReset(index);
            CBK_ProgReset(index);
            CBK_MediaReset(index);
        }//复位指定复合键
        public void CBK_Remove(byte index)
        {
            // Only slots below key_cnt can be removed. Otherwise a message box is shown and
            // nothing changes.
            if (index < NavigationViewModel.Instance.cbkProg.key_cnt)
            {
                CBK_Reset(index);
                UpdateCntStep();
                UpdateCBKList();
            }
            else
            {
                MessageBox.Show("未被使用的复合键不能被删除！");
            }
        }
        //更新复合键步数
        public ushort UpdateCntStep()
        {
            // Counts the used slots among all 32 and adds up the steps of those in PROG mode.
            // Example: used slots in PROG with step 5, in MOD, and in PROG with step 7 give
            // key_cnt 3 and allStep 12. Both totals are stored back and the step total is
            // returned.
            ushort cntOFStep = 0;
            byte key_cnt = 0;
            for (int i = 0; i < 32; i++)
            {
                if (NavigationViewModel.Instance.cbkProg.key[i].IsUsed)
                {
                    key_cnt += 1;
                    if (NavigationViewModel.Instance.cbkProg.key[i].mode == KEY_MODE.PROG)
                    {
                        cntOFStep += NavigationViewModel.Instance.cbkProg.key[i].prog.step;
                    }
                }
            }
            NavigationViewModel.Instance.cbkProg.key_cnt = key_cnt;
            NavigationViewModel.Instance.cbkProg.allStep = cntOFStep;
            return cntOFStep;
        }

        //更新复合键列表览
        public void UpdateCBKList()
        {
            if (CBKList != null)
            {
                CBKList.Clear();
                // Reads only slots below key_cnt, so a used entry beyond that count is not listed.
                // Each row gets its list position as the second argument, which SendTimCmd later
                // uses as the index.
                for (int index = 0; index < NavigationViewModel.Instance.cbkProg.key_cnt; index++)
                {
                    if (NavigationViewModel.Instance.cbkProg.key[index].IsUsed)
                    {
                        CBKList.Add(new ComboKey(NavigationViewModel.Instance.cbkProg.key[index].trig_key,
                            CBKList.Count, NavigationViewModel.Instance.cbkProg.key[index].mode,
                            NavigationViewModel.Instance.cbkProg.key[index].mod,
                            NavigationViewModel.Instance.cbkProg.key[index].prog,
                            NavigationViewModel.Instance.cbkProg.key[index].media));
                        // A handler is attached to each new row so that IsActived changes reach
                        // the device. Rows removed by Clear are replaced by new objects, so
                        // handlers are not added twice to the same row.
                        CBKList[CBKList.Count - 1].PropertyChanged += new PropertyChangedEventHandler(CBKList_PropertyChanged);
                    }
                }
            }
        }

        //指定复合键激活失能函数
        private void SendTimCmd(byte index,bool b)
        {
            // Lowers EnabledLevel, then writes one report at the buffer's write position. Bytes 0
            // to 2 are 8, 13 and 3, byte 6 is the row index, and byte 7 is 1 when active or 0
            // otherwise.
            MainWindowViewModel.Instance.EnabledLevel--;
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                if (b)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 1;
                }
                else
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 0; 
                }
                // The send buffer holds 512 reports, so writeAddr 511 wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        //按绝对索引删除
        public void cbk_remove_cmd(byte index)
        {
            // Sends nothing without a connection. The recount runs first, so the report carries
            // the current allStep and key_cnt.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                --MainWindowViewModel.Instance.EnabledLevel;
                ushort allstep = UpdateCntStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
                // allStep is split into its low byte then its high byte: 300 (0x012C) puts 44 in
                // byte 3 and 1 in byte 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allstep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allstep >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x04;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        //导入命令
        void import_cmd()
        {
            // Without a connection there is nothing to send, so the EnabledLevel drop made by
            // IMPORT is undone, but only while the level is below 0.
            if (NavigationViewModel.Instance.conn_index == -1)
            {
                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    ++MainWindowViewModel.Instance.EnabledLevel;
                }
                return;
            }
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            // This report carries only the header and the value 0x06 in byte 2. EnabledLevel stays
            // lowered after IMPORT.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x06;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        void raf_cmd()
        {
            // Lowers EnabledLevel and sends a header-only report with 0x08 in byte 2 on the
            // current connection.
            --MainWindowViewModel.Instance.EnabledLevel;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }


        /// <summary>
        /// This class gives the page thread no work of its own. OPEN and CLOSE still set and reset
        /// mre.
        /// </summary>
        public override void PageThread_Proc()
        {
        }
    }

}
