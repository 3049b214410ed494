/*
 * Keeps an observable list of combo keys in step with the 32-slot table in
 * NavigationViewModel.Instance.cbkProg, and turns page commands into edits of that table plus
 * one-row packets queued in the connected device's HID send buffer. LoadedCmd_Execute fills a 6 by
 * 20 grid of keyboard buttons, shows the editor and issues OPEN, which rebuilds the list and
 * starts or wakes the page thread. Key events from the keyboard control go into the circular FIFO
 * of whichever of three sub-page hooks is set. Every table edit is recounted with UpdateCntStep
 * before UpdateCBKList, because the list loop stops at key_cnt. Each packet-queuing method lowers
 * MainWindowViewModel.Instance.EnabledLevel, and some failure paths raise it again.
 */
using RenraDex.UserControl;
using RenraDex.Helpers;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.MC65
{
    public class ComboKeyProgViewModel:ViewModelBase
    {
        /// <summary>
        /// Backing field for the singleton; it stays null until the first read of Instance.
        /// </summary>
        private static ComboKeyProgViewModel _instance = null;
        /// <summary>
        /// The getter creates the instance on first read. The setter can replace it, and later
        /// reads return the replacement.
        /// </summary>
        public static ComboKeyProgViewModel Instance
        {
            get
            {
                if (ComboKeyProgViewModel._instance == null)
                {
                    ComboKeyProgViewModel._instance = new ComboKeyProgViewModel();
                }
                return ComboKeyProgViewModel._instance;
            }
            set
            {
                ComboKeyProgViewModel._instance = value;
            }
        }
        /// <summary>
        /// Rebuilt from the table by UpdateCBKList, which also subscribes
        /// CBKListItem_PropertyChanged on each item it adds. The setter swaps the whole collection
        /// and raises the change notification.
        /// </summary>
        private ObservableCollection<ComboKey> _CBKList = new ObservableCollection<ComboKey>();
        public ObservableCollection<ComboKey> CBKList
        {
            get { return _CBKList; }
            set
            {
                _CBKList = value;
                OnPropertyChanged("CBKList");
            }
        }
        private OpenFileDialog _CBKFileSelector = new OpenFileDialog();
        /// <summary>
        /// -1 means no row is selected; DEL and CHANGE act only when the value is 0 or more.
        /// </summary>
        private int _CBKListSelectIndex = -1;
        public int CBKListSelectIndex
        {
            get { return _CBKListSelectIndex; }
            set
            {
                _CBKListSelectIndex = value;
                OnPropertyChanged("CBKListSelectIndex");
            }
        }
        /// <summary>
        /// In this file it is changed only through ShowEditor and HideEditor.
        /// </summary>
        private Visibility _EditorVisible;
        public Visibility EditorVisible
        {
            get { return _EditorVisible; }
            set
            {
                _EditorVisible = value;
                OnPropertyChanged("EditorVisible");
            }
        }
        /// <summary>
        /// These two positions are handed out crosswise by FnMargin and AltMargin. When FnAltSwap
        /// is true, FnMargin returns (481, 237, 0, 0) and AltMargin returns (528, 237, 0, 0).
        /// </summary>
        Thickness FnMarginNormal = new Thickness(528, 237, 0, 0);
        Thickness AltMarginNormal = new Thickness(481, 237, 0, 0);
        /// <summary>
        /// OPEN sets this to -1, and CHANGE stores the selected row here before opening the editor
        /// page.
        /// </summary>
        public int new_cbk_index = -1;
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap)
                {
                    return AltMarginNormal;
                }
                else
                {
                    return FnMarginNormal;
                }
            }
        }
        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap)
                {
                    return FnMarginNormal;
                }
                else
                {
                    return AltMarginNormal;
                }
            }
        }
        RelayCommand _keyUpDown;
        /// <summary>
        /// Created in the constructor with KeyUpDown_Execute as its handler.
        /// </summary>
        public RelayCommand KeyUpDown
        {
            get { return _keyUpDown; }
            set
            {
                _keyUpDown = value;
            }
        }
        /// <param name="parameter">state, row, col</param>
        public void KeyUpDown_Execute(object parameter)
        {
            // Key events are handled only while a sub page is open. The hooks are checked in order
            // (trigger, mod, prog), and the first non-null one receives the event.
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
                // The parameter is read as "state,row,col", so "1,2,5" gives state 1, row 2, col
                // 5. The split happens before the hook check because the no-hook branch also reads
                // param[0]. A null parameter throws here.
                string[] param = parameter.ToString().Split(',');
                if (hook != null)
                {
                    // Convert.ToByte throws on text that is not a number or is above 255.
                    byte state = Convert.ToByte(param[0]);
                    byte row = Convert.ToByte(param[1]);
                    byte col = Convert.ToByte(param[2]);
                    // Every field is written to the same slot at writeAddr, and only then does the
                    // address advance. The delay comes from hook.progTim, so each step keeps its
                    // own timing.
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0x0;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;
                    hook.clickKeyboardFIFO.writeAddr++;
                    // The write position wraps at MAX_PROG_STEP. For example, if the limit is 100,
                    // slot 99 is followed by slot 0.
                    hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
                }
                else if ((CurPage == new Uri("/RenraDex;component/Page/CBKEditorPage.xaml", UriKind.Relative))
                    && (CBKTrigViewModel.Instance.CurPage == new Uri("/LSComboKeyEdit;component/Page/CBK_KEY_TRIG_KEY.xaml", UriKind.Relative)))
                {
                    // With no hook, this runs only when the editor page and the trigger-key sub
                    // page are both current. A state of "2" shows the tip, and any other state
                    // hides it.
                    if (param[0] == "2")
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
        RelayCommand _keyCmd;
        /// <summary>
        /// Created in the constructor with KeyCmd_Execute as its handler.
        /// </summary>
        public RelayCommand KeyCmd
        {
            get { return _keyCmd; }
            set
            {
                _keyCmd = value;
            }
        }
        /// <summary>
        /// Holds the last button that KeyCmd_Execute accepted, and stays null until one is
        /// accepted.
        /// </summary>
        public ProgKeyboardButton curKey = null;
        public void KeyCmd_Execute(object parameter)
        {
            // A key becomes current only while no sub page is open and the button is both styled
            // Normal and flagged selected; a parameter that is not a ProgKeyboardButton throws
            // here.
            if ((CurPage == null)
                && ((parameter as ProgKeyboardButton).CurStyle == KeyStyle.Normal)
                && ((parameter as ProgKeyboardButton).IsSelected == true))
            {
                curKey = (parameter as ProgKeyboardButton);
            }
        }
        RelayCommand _sourceChanged;
        public RelayCommand SourceChanged
        {
            get
            {
                return this._sourceChanged;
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
        /// Empties the list and closes any sub page. The pkb grid and the page thread are left as
        /// they are.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            CBKList.Clear();
            CurPage = null;
        }
        /// <summary>
        /// Only KeyUpDown and KeyCmd are created here.
        /// </summary>
        public ComboKeyProgViewModel()
            : base()
        {
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
            KeyCmd = new RelayCommand(KeyCmd_Execute);
        }
        /// <summary>
        /// Buttons indexed by [AppRow, AppCol] over 6 rows and 20 columns; a slot with no button
        /// stays null. It remains null until LoadedCmd_Execute runs, and KeyDownClear,
        /// TrigFlagClear and TrigFlagInit need it filled.
        /// </summary>
        public ProgKeyboardButton[,] pkb = null;
        /// <summary>
        /// Each child of the Grid must be a ProgKeyboardButton with AppRow below 6 and AppCol below
        /// 20, or the loop throws. A button with AppRow 2 and AppCol 5 lands in pkb[2,5]. If two
        /// buttons share a position, the later one wins.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.pkb = new ProgKeyboardButton[6, 20];
            foreach (ProgKeyboardButton c in (parameter as Grid).Children)
            {
                this.pkb[c.AppRow, c.AppCol] = c;
            }
            ShowEditor();
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Every page command is always allowed.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a ComboKeyProgPageCmd. Case is ignored, so
            // "open" maps to OPEN, and an unknown name makes Enum.Parse throw.
            ComboKeyProgPageCmd cmd = (ComboKeyProgPageCmd)Enum.Parse(typeof(ComboKeyProgPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case ComboKeyProgPageCmd.OPEN:
                    // new_cbk_index is reset through Instance, so it lands on the singleton even
                    // when this object is a different one.
                    Instance.new_cbk_index = -1;
                    UpdateCBKList();
                    // The page thread is created only once. Later OPENs just set mre again, and
                    // CLOSE resets it.
                    if (this.tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    this.mre.Set();
                    this.newTaskID++;
                    IsEnabled = true;
                    break;
                case ComboKeyProgPageCmd.ADD:
                    // Clears the trigger sub page's current page, opens the editor page and hides
                    // this editor. SUB_CLOSE_OVER reverses this.
                    CBKTrigViewModel.Instance.CurPage = null;
                    CurPage = new Uri("/RenraDex;component/Page/CBKEditorPage.xaml", UriKind.Relative);
                    HideEditor();
                    break;
                case ComboKeyProgPageCmd.DEL:
                    {
                        if (CBKList.Count > 0)
                        {
                            if (CBKListSelectIndex >= 0)
                            {
                                // The removed position is kept before CBK_Remove rebuilds the
                                // list, because the device is told the original index afterwards.
                                byte remove_place_index = (byte)(CBKListSelectIndex);
                                if (CBKListSelectIndex == (CBKList.Count - 1))
                                {
                                    CBK_Remove((byte)CBKListSelectIndex);
                                }
                                else
                                {
                                    // Assumes list row i is table slot i. For example, with 4
                                    // entries and row 1 selected, slot 1 gets a clone of slot 2,
                                    // slot 2 gets a clone of slot 3, and CBK_Remove(3) resets slot
                                    // 3, leaving 3 entries.
                                    for (int i = 0; i < CBKList.Count; i++)
                                    {
                                        if ((i >= CBKListSelectIndex) && (i < (CBKList.Count - 1)))
                                        {
                                            NavigationViewModel.Instance.cbkProg.key[i] = NavigationViewModel.Instance.cbkProg.key[i + 1].Clone();
                                        }
                                    }
                                    CBK_Remove((byte)(CBKList.Count - 1));
                                }
                                cbk_remove_cmd(remove_place_index);
                            }
                        }
                        break;
                    }
                case ComboKeyProgPageCmd.CHANGE:
                    if (CBKList.Count > 0)
                    {
                        if (CBKListSelectIndex >= 0)
                        {
                            // Stores the selected row, then opens the editor page the same way ADD
                            // does.
                            new_cbk_index = (byte)CBKListSelectIndex;
                            CBKTrigViewModel.Instance.CurPage = null;
                            CurPage = new Uri("/RenraDex;component/Page/CBKEditorPage.xaml", UriKind.Relative);
                            HideEditor();
                        }
                    }
                    break;
                case ComboKeyProgPageCmd.IMPORT:
                    {
                        // EnabledLevel is lowered before the dialog opens. Cancelling or a failed
                        // load raises it again, but only while it is below 0.
                        MainWindowViewModel.Instance.EnabledLevel--;
                        OpenFileDialog opf = new OpenFileDialog();
                        opf.Filter = "combo key setting file(.bkf)|*.bkf";
                        bool? result = opf.ShowDialog();
                        if (result == true)
                        {
                            if (NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.CBK_M1, opf.FileName) == true)
                            {
                                // After a successful load into CBK_M1, MemToBinFile is called with
                                // false and no file name, and the list is rebuilt.
                                // cbk_file_exp_set then either queues a CBK_SET packet or, with no
                                // connection, restores EnabledLevel.
                                NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, false, null);
                                UpdateCBKList();
                                cbk_file_exp_set();
                            }
                            else
                            {
                                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                {
                                    MainWindowViewModel.Instance.EnabledLevel++;
                                }
                            }
                        }
                        else
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                MainWindowViewModel.Instance.EnabledLevel++;
                            }
                        }
                        break;
                    }
                case ComboKeyProgPageCmd.EXPORT:
                    {
                        // Export leaves EnabledLevel untouched and writes CBK_M1 to the chosen
                        // file only if the dialog returns true.
                        SaveFileDialog opf = new SaveFileDialog();
                        opf.Filter = "combo key setting file(.bkf)|*.bkf";
                        bool? result = opf.ShowDialog();
                        if (result == true)
                        {
                            NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, true, opf.FileName);
                        }
                        break;
                    }
                case ComboKeyProgPageCmd.CLEAR:
                    {
                        // Resets all 32 slots, recounts, rebuilds the list and then queues
                        // CBK_CLEAR. device_buf_clear indexes fastConnList with conn_index, so a
                        // connection index must be set.
                        for (byte i = 0; i < 32; i++)
                        {
                            CBK_Reset(i);
                        }
                        UpdateCntStep();
                        UpdateCBKList();
                        device_buf_clear();
                    }
                    break;
                case ComboKeyProgPageCmd.CLOSE:
                    // Resets mre so that it no longer signals, and disables the page.
                    this.mre.Reset();
                    IsEnabled = false;
                    break;
                case ComboKeyProgPageCmd.SUB_CLOSE_OVER:
                    // Called when a sub page finishes. It drops the sub page and shows this editor
                    // again.
                    CurPage = null;
                    ShowEditor();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Only changes to IsActived are sent to the device, using the item's Index, which is its
        /// list position at the time UpdateCBKList created it.
        /// </summary>
        private void CBKListItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsActived")
            {
                cbk_change_cmd((byte)(sender as ComboKey).Index, (sender as ComboKey).IsActived);
            }
        }
        /// <summary>
        /// The value is assigned only when it would change, so no change notification is raised for
        /// a no-op.
        /// </summary>
        private void ShowEditor()
        {
            if (EditorVisible != Visibility.Visible)
            {
                EditorVisible = Visibility.Visible;
            }
        }
        private void HideEditor()
        {
            if (EditorVisible == Visibility.Visible)
            {
                // Hidden, unlike Collapsed, keeps the editor's layout space in WPF.
                EditorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Walks the whole 6 by 20 grid and skips slots with no button. pkb must already be filled
        /// by LoadedCmd_Execute.
        /// </summary>
        public void KeyDownClear()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 20; j++)
                {
                    if (this.pkb[i, j] != null)
                    {
                        this.pkb[i, j].IsKeyDown = false;
                    }
                }
            }
        }
        /// <summary>
        /// The only method here that turns trigger flags off; TrigFlagInit only turns them on.
        /// </summary>
        public void TrigFlagClear()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 20; j++)
                {
                    if (this.pkb[i, j] != null)
                    {
                        this.pkb[i, j].ProgFlagVisible = false;
                    }
                }
            }
        }
        /// <summary>
        /// trig_key holds one mask per physical row for 5 rows, tested against the first 16
        /// columns. Column j counts as a trigger when every bit of KeyList.ScanValueList[j] is set.
        /// For example, if trig_key[1] contains all bits of ScanValueList[3], physical (1,3) is
        /// converted in place by PhyToAppIndex and that button's flag is shown.
        /// </summary>
        public void TrigFlagInit(ComboKey cbk)
        {
            byte row = 0;
            byte col = 0;
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 16; j++)
                {
                    if ((cbk.trig_key[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
                    {
                        row = (byte)i;
                        col = (byte)j;
                        KeyList.PhyToAppIndex(ref row, ref col);
                        // The grid is indexed with the converted coordinates, so PhyToAppIndex
                        // must map into the 6 by 20 range.
                        if (this.pkb[row, col] != null)
                        {
                            this.pkb[row, col].ProgFlagVisible = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Zeroes all five trigger row masks for the slot.
        /// </summary>
        public void CBK_TrigReset(byte index)
        {
            for (int i = 0; i < 5; i++)
            {
                NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] = 0;
            }
        }
        /// <summary>
        /// Zeroes every mod field of the slot.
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
        /// Unlike the other reset methods, this one skips a null slot or a null prog. rollDelay
        /// goes back to 30 rather than 0, and the step arrays are set to null so that they agree
        /// with step 0.
        /// </summary>
        public void CBK_ProgReset(byte index)
        {
            if ((NavigationViewModel.Instance.cbkProg.key[index] != null)
                && NavigationViewModel.Instance.cbkProg.key[index].prog != null)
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
        /// <summary>
        /// The media index resets to 1 and its data to 0.
        /// </summary>
        public void CBK_MediaReset(byte index)
        {
            NavigationViewModel.Instance.cbkProg.key[index].media.index = 1;
            NavigationViewModel.Instance.cbkProg.key[index].media.data = 0;
        }
        public void CBK_Reset(byte index)
        {
            // Returns the slot to MOD mode and resets each part. CBK_Remove and the CLEAR command
            // use this.
            NavigationViewModel.Instance.cbkProg.key[index].mode = KEY_MODE.MOD;
            CBK_TrigReset(index);
            CBK_ModReset(index);
            CBK_ProgReset(index);
            CBK_MediaReset(index);
        }
        public void CBK_Remove(byte index)
        {
            // The index is checked against key_cnt as it stands before the removal. An index at or
            // beyond it only shows a message box and changes nothing.
            if (index < NavigationViewModel.Instance.cbkProg.key_cnt)
            {
                CBK_Reset(index);
                // Recounts before rebuilding, because UpdateCBKList stops at key_cnt.
                UpdateCntStep();
                UpdateCBKList();
            }
            else
            {
                MessageBox.Show("Remove CBK function can't work!");
            }
        }
        /// <summary>
        /// Scans all 32 slots, counts the used ones and adds up prog.step for those in PROG mode.
        /// For example, 3 used slots, two of them PROG with 10 and 5 steps, give key_cnt 3 and
        /// allStep 15. The total is stored and also returned.
        /// </summary>
        public ushort UpdateCntStep()
        {
            ushort tempStep = 0;
            byte tempCnt = 0;
            for (int i = 0; i < 32; i++)
            {
                if (NavigationViewModel.Instance.cbkProg.key[i].IsUsed)
                {
                    tempCnt++;
                    if (NavigationViewModel.Instance.cbkProg.key[i].mode == KEY_MODE.PROG)
                    {
                        tempStep += NavigationViewModel.Instance.cbkProg.key[i].prog.step;
                    }
                }
            }
            NavigationViewModel.Instance.cbkProg.key_cnt = tempCnt;
            NavigationViewModel.Instance.cbkProg.allStep = tempStep;
            return tempStep;
        }
        /// <summary>
        /// Stops at key_cnt, so a used entry at or beyond that slot is not listed. Each item's
        /// Index is the list count before it is added, so it matches its table slot only while used
        /// entries are packed from slot 0.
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
                        CBKList.Add(new ComboKey(
                            NavigationViewModel.Instance.cbkProg.key[i].trig_key,
                            (byte)this.CBKList.Count,
                            NavigationViewModel.Instance.cbkProg.key[i].mode,
                            NavigationViewModel.Instance.cbkProg.key[i].mod,
                            NavigationViewModel.Instance.cbkProg.key[i].prog,
                            NavigationViewModel.Instance.cbkProg.key[i].media));
                        CBKList[CBKList.Count - 1].PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(CBKListItem_PropertyChanged);
                    }
                }
            }
        }
        /// <summary>
        /// Writes one row of the send buffer at writeAddr. Byte 0 is the head, byte 1 is CBK, byte
        /// 2 is CBK_TRIG1_SET, byte 6 is the entry index, and byte 7 is 1 for active or 0
        /// otherwise. Bytes it does not write keep whatever the row held before. A connection index
        /// must be set.
        /// </summary>
        private void cbk_change_cmd(byte index, bool isActived)
        {
            MainWindowViewModel.Instance.EnabledLevel--;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)(HEAD_CMD.MASTER_PROC);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)(MASTER_CMD.CBK);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(CBK_CMD.CBK_TRIG1_SET);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            if (isActived == true)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 1;
            }
            else
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 0;
            }
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            // The row position wraps at 512, so after row 511 the next write goes to row 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        /// <summary>
        /// Does nothing without a connection; when connected, it lowers EnabledLevel. The step
        /// total is recounted first and sent low byte first in bytes 3 and 4, so 300 becomes 0x2C
        /// then 0x01. Byte 5 carries the new key_cnt, and byte 6 the removed position.
        /// </summary>
        public void cbk_remove_cmd(byte index)
        {
            if(NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                ushort step = UpdateCntStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)(HEAD_CMD.MASTER_PROC);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)(MASTER_CMD.CBK);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(step);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(CBK_CMD.CBK_REMOVE);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Finishes IMPORT. With no connection, it undoes IMPORT's EnabledLevel decrement while the
        /// level is below 0 and returns. Otherwise it queues a CBK_SET row and leaves the level
        /// lowered.
        /// </summary>
        private void cbk_file_exp_set()
        {
            if (NavigationViewModel.Instance.conn_index == -1)
            {
                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }
                return;
            }
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)(HEAD_CMD.MASTER_PROC);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)(MASTER_CMD.CBK);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(CBK_CMD.CBK_SET);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        /// <summary>
        /// Lowers EnabledLevel and queues one CBK_CLEAR row. It indexes fastConnList without
        /// checking conn_index, so a connection index must be set before it runs.
        /// </summary>
        private void device_buf_clear()
        {
            MainWindowViewModel.Instance.EnabledLevel--;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)(HEAD_CMD.MASTER_PROC);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)(MASTER_CMD.CBK);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(CBK_CMD.CBK_CLEAR);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        public override void PageThread_Proc()
        {
            switch (NavigationViewModel.Instance.conn_index)
            {
                default:
                    break;
            }
        }
    }
}
