/*
 * View model for the SK75 combo-key programming page. It keeps a list of ComboKey rows rebuilt
 * from the 32-slot array NavigationViewModel.Instance.cbkProg.key, and edits that shared array for
 * delete, clear and import. After an edit it queues a command row into the connected device's HID
 * send ring (512 rows). Loading collects the on-screen keys into a 6x20 grid and runs OPEN, which
 * refreshes the list and wakes the page thread. ADD and CHANGE switch to the trigger sub-page and
 * hide the editor, and SUB_CLOSE_OVER switches back. Key clicks are recorded into the FIFO of
 * whichever CBK sub-view model holds a hook.
 */
using RenraDex.UserControl;
using Helpers;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.SK75
{
    public class ComboKeyProgViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance unless a setter call has already stored one.
        /// </summary>
        private static ComboKeyProgViewModel instance;

        /// <summary>
        /// The getter builds the object on first use. After a call to the setter, later reads
        /// return the object that was stored.
        /// </summary>
        public static ComboKeyProgViewModel Instance
        {
            get
            {
                if(instance == null)
                {
                    instance = new ComboKeyProgViewModel();
                }

                return instance;
            }
            set => instance = value;
        }

        private ObservableCollection<ComboKey> cbkList = new ObservableCollection<ComboKey>();
        private Microsoft.Win32.OpenFileDialog openDlg = new Microsoft.Win32.OpenFileDialog();
        private int curListIndex = -1;
        private Visibility editorVisible = Visibility.Visible;
        /// <summary>
        /// CHANGE sets this to the selected row. OPEN, through Instance, puts it back to -1.
        /// </summary>
        public int new_cbk_index = -1;  // change机制使用，-1代表新增cbk
        /// <summary>
        /// Updated only by KeyCmd_Execute, under the conditions checked there.
        /// </summary>
        public ProgKeyboardButton curKey;

        // FN CTRL 互换的margin设置
        private Thickness fnMargin = new Thickness(513, 237, 0, 0);
        /// <summary>
        /// FnMargin and CtrlMargin hand these two positions out crosswise when the Fn/Ctrl swap is
        /// on.
        /// </summary>
        private Thickness ctrlMargin = new Thickness(566, 237, 0, 0);


        /// <summary>
        /// Only the two key commands are created here. The page commands come from ViewModelBase.
        /// </summary>
        public ComboKeyProgViewModel()
        {
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
            KeyCmd = new RelayCommand(KeyCmd_Execute);
        }

        public ObservableCollection<ComboKey> CBKList
        {
            get => cbkList;
            set
            {
                cbkList = value;
                RaisePropertyChangedEvent("CBKList");
            }
        }

        /// <summary>
        /// Uses -1 for no selection. DEL and CHANGE act only when this is 0 or more.
        /// </summary>
        public int CBKListSelectIndex
        {
            get => curListIndex;
            set
            {
                curListIndex = value;
                RaisePropertyChangedEvent("CBKListSelectIndex");
            }
        }

        /// <summary>
        /// Changed only through EditorVisibleUpdate and EditorVisibleHide, which skip the write
        /// when the value would not change.
        /// </summary>
        public Visibility EditorVisible
        {
            get => editorVisible;
            set
            {
                editorVisible = value;
                RaisePropertyChangedEvent("EditorVisible");
            }
        }

        /// <summary>
        /// With FnCtrlSwap set, the Fn key takes the Ctrl position (566, 237) and CtrlMargin
        /// returns (513, 237). With it clear, each keeps its own.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnCtrlSwap)
                    return ctrlMargin;
                else
                    return fnMargin;
            }
        }

        public Thickness CtrlMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnCtrlSwap)
                    return fnMargin;
                else
                    return ctrlMargin;
            }
        }


        private RelayCommand keyUpDown;

        public RelayCommand KeyUpDown
        {
            get => keyUpDown;
            set => keyUpDown = value;
        }

        /// <summary>
        /// Filled by LoadedCmd_Execute at each button's AppRow and AppCol. Cells with no button
        /// stay null, so every loop over it checks for null.
        /// </summary>
        public ProgKeyboardButton[,] pkb;   // 按键数组（6行20列）

        /// <summary>
        /// The parameter is a comma-separated string. When a hook is active, its first three fields
        /// are parsed as state, row and column bytes. For example, "1,3,5" stores state 1, row 3
        /// and col 5 in the FIFO entry at writeAddr.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            Hook hook = null;

            // Clicks are handled only while a sub-page is shown in this page.
            if (CurPage == null)
                return;

            // When more than one sub-view model holds a hook, the trigger one wins, then the mod
            // one, then the prog one.
            if (CBKTrigViewModel.Instance.hook != null)
                hook = CBKTrigViewModel.Instance.hook;
            else if (CBKModViewModel.Instance.hook != null)
                hook = CBKModViewModel.Instance.hook;
            else if (CBKProgViewModel.Instance.hook != null)
                hook = CBKProgViewModel.Instance.hook;

            string[] arr = parameter.ToString().Split(',');

            if (hook != null)
            {

                byte state = Convert.ToByte(arr[0]);
                byte row = Convert.ToByte(arr[1]);
                byte col = Convert.ToByte(arr[2]);

                // The entry is filled in place at writeAddr before the address moves on. The delay
                // comes from the hook's timer at the time of the click.
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;

                // Wraps at MAX_PROG_STEP, so writing at the last slot sends the next write to slot
                // 0.
                hook.clickKeyboardFIFO.writeAddr++;
                hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
            else
            {
                // Uri's == compares the address values, so new Uri instances match. The tip logic
                // runs only when this page shows the trigger page and that page in turn shows the
                // prog page.
                if (CurPage == new Uri("./10.Keyboard/SK75/ComboKeyTrig.xaml", UriKind.Relative) && CBKTrigViewModel.Instance.CurPage == new Uri("./10.Keyboard/SK75/ComboKeyProg.xaml", UriKind.Relative))
                {
                    // A first field of "Fn" shows the prog page's tip. Any other key hides it
                    // again.
                    if(arr[0] == "Fn")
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

        private RelayCommand keyCmd;

        public RelayCommand KeyCmd
        {
            get => keyCmd;
            set => keyCmd = value;
        }

        /// <summary>
        /// The cast gives null when the parameter is not a ProgKeyboardButton. The current key is
        /// taken only on the main view (no sub-page), for a Normal-style button that is selected.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            ProgKeyboardButton pkb = parameter as ProgKeyboardButton;

            if(CurPage == null && (pkb.CurStyle == KeyStyle.Normal) && pkb.IsSelected)
            {
                curKey = parameter as ProgKeyboardButton;
            }
        }

        private RelayCommand sourceChanged;

        public RelayCommand SourceChanged
        {
            get => sourceChanged;
            set => sourceChanged = value;
        }

        public void SourceChanged_Execute(object parameter)
        {
        }

        /// <summary>
        /// Empties the list and drops any sub-page, so the next load starts from the main list
        /// view.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            CBKList.Clear();
            CurPage = null;
        }

        /// <summary>
        /// The parameter must be a Grid whose children are all ProgKeyboardButton with AppRow below
        /// 6 and AppCol below 20. Otherwise the cast or the array index throws. A fresh array is
        /// built on each load.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            pkb = new ProgKeyboardButton[6, 20];

            // 获取所有按钮
            foreach (var child in (parameter as Grid).Children)
            {
                this.pkb[(child as ProgKeyboardButton).AppRow, (child as ProgKeyboardButton).AppCol] = (child as ProgKeyboardButton);
            }

            EditorVisibleUpdate();
            // Ends loading by running OPEN through the same PageCmd path a button would use.
            PageCmd.Execute(ComboKeyProgPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The name is matched to the enum ignoring case. Enum.Parse throws on a name that is
            // not in ComboKeyProgPageCmd.
            ComboKeyProgPageCmd cmd = (ComboKeyProgPageCmd)Enum.Parse(typeof(ComboKeyProgPageCmd), (String)parameter, true);

            switch (cmd)
            {
                case ComboKeyProgPageCmd.OPEN:
                    {
                        // Resets the edit target so the next trip through the editor adds a new
                        // combo key.
                        Instance.new_cbk_index = -1;

                        UpdateCBKList();

                        // The page thread is created on the first OPEN only. Later opens just wake
                        // the existing thread.
                        if (tPage == null)
                        {
                            PageThreadInit(30);     // 页面线程的执行时间设为30ms
                        }

                        mre.Set();           // 激活页面线程
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case ComboKeyProgPageCmd.ADD:
                    {
                        // Clearing the trigger page's own sub-page first makes it open on its top
                        // view.
                        CBKTrigViewModel.Instance.CurPage = null;
                        CurPage = new Uri("./10.Keyboard/SK75/ComboKeyTrig.xaml", UriKind.Relative);
                        EditorVisibleHide();
                    }
                    break;
                case ComboKeyProgPageCmd.DEL:
                    {
                        byte index;

                        // Needs a non-empty list and a selected row. Otherwise DEL does nothing
                        // and sends nothing.
                        if (CBKList.Count > 0 && CBKListSelectIndex >= 0)
                        {
                            // Kept before CBK_Remove rebuilds the list, so the device command
                            // names the row the user picked.
                            index = (byte)CBKListSelectIndex;

                            // Removing the last row needs no shifting. Only that slot is reset.
                            if (CBKListSelectIndex == CBKList.Count - 1)
                            {
                                // 删除的是最后一个
                                CBK_Remove((byte)CBKListSelectIndex);
                            }
                            else
                            {
                                // 删除的是中间部分
                                for (int i = 0; i < CBKList.Count; i++)
                                {
                                    // Shifts every slot after the selection down by one. For 4
                                    // rows with row 1 deleted, slot 1 takes a copy of slot 2 and
                                    // slot 2 a copy of slot 3, and then slot 3 is reset below.
                                    if (i >= CBKListSelectIndex && i < CBKList.Count - 1)
                                    {
                                        // Clone gives each slot its own object, so resetting the
                                        // old last slot does not also wipe its copy.
                                        NavigationViewModel.Instance.cbkProg.key[i] = NavigationViewModel.Instance.cbkProg.key[i + 1].Clone();
                                    }
                                }

                                // The last slot now duplicates the one before it, so it is the one
                                // reset and counted out.
                                CBK_Remove((byte)(CBKList.Count - 1));
                            }

                            // Sent after the array is compacted, so the count and step total that
                            // cbk_remove_cmd recomputes match the new layout.
                            cbk_remove_cmd(index);
                        }
                    }
                    break;
                case ComboKeyProgPageCmd.CHANGE:
                    {
                        if (CBKList.Count > 0 && CBKListSelectIndex >= 0)
                        {
                            // Records which slot the editor pages will overwrite instead of adding
                            // a new one.
                            new_cbk_index = (byte)CBKListSelectIndex;
                            CBKTrigViewModel.Instance.CurPage = null;
                            CurPage = new Uri("./10.Keyboard/SK75/ComboKeyTrig.xaml", UriKind.Relative);
                            EditorVisibleHide();
                        }
                    }
                    break;
                case ComboKeyProgPageCmd.IMPORT:
                    {
                        // Lowers the enabled level before the dialog opens. A failed load, a
                        // cancelled dialog, and an import with no device each raise it again, but
                        // only while it is below zero. A connected import leaves it lowered after
                        // queuing.
                        MainWindowViewModel.Instance.EnabledLevel--;

                        // 导入bin文件
                        Microsoft.Win32.OpenFileDialog openFileDlg = new Microsoft.Win32.OpenFileDialog();
                        openFileDlg.Filter = "Binary Files (*.bin)|*.bin|All Files (*.*)|*.*";
                        bool? result = openFileDlg.ShowDialog();

                        if (result == true)
                        {
                            // A failed load returns at once, with no list refresh and nothing
                            // sent.
                            if (NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.CBK_M1, openFileDlg.FileName) == false)
                            {
                                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                {
                                    MainWindowViewModel.Instance.EnabledLevel++;
                                }

                                return;
                            }
                            else
                                NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, false, null);

                            UpdateCBKList();

                            // The import command goes out after the list is refreshed; like
                            // cbk_remove_cmd, it sends nothing while conn_index is -1.
                            cbk_import_cmd();
                        }
                        else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            MainWindowViewModel.Instance.EnabledLevel++;
                        }
                    }
                    break;
                case ComboKeyProgPageCmd.EXPORT:
                    {
                        // Export only writes the CBK_M1 memory to the chosen file. It changes
                        // neither the enabled level nor the device.
                        Microsoft.Win32.SaveFileDialog saveFileDlg = new Microsoft.Win32.SaveFileDialog();
                        saveFileDlg.Filter = "Binary Files (*.bin)|*.bin|All Files (*.*)|*.*";
                        bool? result = saveFileDlg.ShowDialog();

                        if (result == true)
                        {
                            NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, true, saveFileDlg.FileName);
                        }
                    }
                    break;
                case ComboKeyProgPageCmd.CLEAR:
                    {
                        // Resets all 32 slots, not just the used ones. The recount then leaves
                        // key_cnt and allStep at 0, and the list empties.
                        for (byte j = 0; j < 32; j++)
                        {
                            CBK_Reset(j);
                        }

                        UpdateCntStep();
                        UpdateCBKList();

                        cbk_clear_cmd();
                        // CBK修改发送到键盘
                    }
                    break;
                case ComboKeyProgPageCmd.CLOSE:
                    {
                        // Pauses the page thread by resetting its event. The thread itself stays
                        // alive for the next OPEN.
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
                case ComboKeyProgPageCmd.SUB_CLOSE_OVER:
                    {
                        // Returns from the editor sub-pages to the list and shows the editor panel
                        // again.
                        CurPage = null;
                        EditorVisibleUpdate();
                    }
                    break;
            }
        }

        /// <summary>
        /// Attached to each row in UpdateCBKList. Only changes to IsActived are passed on, as an
        /// enable or disable command for that row's Index.
        /// </summary>
        private void CBKList_Changed(object a, PropertyChangedEventArgs b)
        {
            if (b.PropertyName == @"IsActived")
            {
                // 修改CBK列表项中的checkbox时触发
                order_actived((byte)(a as ComboKey).Index, (a as ComboKey).IsActived);
            }
        }

        // 编辑器面板可见性更新
        private void EditorVisibleUpdate()
        {
            if (EditorVisible != Visibility.Visible)
            {
                EditorVisible = Visibility.Visible;
            }
        }

        // 编辑器面板可见性更新
        private void EditorVisibleHide()
        {
            // Hidden, unlike Collapsed, keeps the panel's layout space while it is invisible.
            if (EditorVisible == Visibility.Visible)
            {
                EditorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Needs pkb from LoadedCmd_Execute. Clears the pressed state on every button present in
        /// the grid.
        /// </summary>
        public void KeyDownClear()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 20; j++)
                {
                    if (pkb[i, j] != null)
                        pkb[i, j].IsKeyDown = false;
                }
            }
        }

        /// <summary>
        /// Hides the trigger flag on every button. TrigFlagInit only sets flags, so call this first
        /// to drop the flags of a previous combo key.
        /// </summary>
        public void TrigFlagClear()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 20; j++)
                {
                    if (pkb[i, j] != null)
                        pkb[i, j].ProgFlagVisible = false;
                }
            }
        }

        /// <summary>
        /// trig_key holds one bit-mask word per scan row (6 rows). Each row is tested against the
        /// first 15 masks of KeyList.ScanValueList. Every matching scan position is mapped to the
        /// app grid by PhyToAppIndex, and that button's flag is shown. For example, if trig_key[2]
        /// contains ScanValueList[4], scan position (2,4) is mapped and flagged.
        /// </summary>
        public void TrigFlagInit(ComboKey cbk)
        {
            byte row = 0;
            byte col = 0;

            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 15; j++)
                {
                    // All bits of the mask must be set, not just any one of them.
                    if ((cbk.trig_key[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
                    {
                        row = (byte)i;
                        col = (byte)j;

                        // 扫描码转物理处理
                        KeyList.PhyToAppIndex(ref row, ref col);

                        if (pkb[row, col] != null)
                            pkb[row, col].ProgFlagVisible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Zeroes all six trigger row masks, so the slot matches no key.
        /// </summary>
        public void CBK_TrigReset(byte index)
        {
            for (int i = 0; i < 6; i++)
            {
                NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] = (UInt32)0;
            }
        }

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
        /// Puts the program data back to defaults: step 0, no combo or roll mode, roll delay 30,
        /// and step arrays set to null. The slot and its prog object are each checked for null
        /// first.
        /// </summary>
        public void CBK_ProgReset(byte index)
        {
            if (NavigationViewModel.Instance.cbkProg.key[index] != null)
            {
                if (NavigationViewModel.Instance.cbkProg.key[index].prog != null)
                {
                    NavigationViewModel.Instance.cbkProg.key[index].prog.isComboMode = 0;
                    NavigationViewModel.Instance.cbkProg.key[index].prog.isRoll = 0;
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

        public void CBK_MediaReset(byte index)
        {
            NavigationViewModel.Instance.cbkProg.key[index].media.index = 1;
            NavigationViewModel.Instance.cbkProg.key[index].media.data = 0;
        }

        /// <summary>
        /// Returns the slot to MOD mode with trigger, mod, prog and media data all reset.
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
        /// Only indexes below key_cnt are reset. After the reset, the count and the list are
        /// recomputed. Larger indexes show an error box and change nothing.
        /// </summary>
        public void CBK_Remove(byte index)
        {
            if(index < NavigationViewModel.Instance.cbkProg.key_cnt)
            {
                CBK_Reset(index);
                UpdateCntStep();
                UpdateCBKList();
            }
            else
            {
                MessageBox.Show("删除失败，序号大于组合键总数");
            }
        }

        // 更新组合键数量 和 所有step
        public UInt16 UpdateCntStep()
        {
            UInt16 allstep = 0;
            byte cnt = 0;

            for (int j = 0; j < 32; j++)
            {
                if (NavigationViewModel.Instance.cbkProg.key[j].IsUsed)
                {
                    cnt++;

                    if (NavigationViewModel.Instance.cbkProg.key[j].mode == KEY_MODE.PROG)
                    {
                        allstep += NavigationViewModel.Instance.cbkProg.key[j].prog.step;
                    }
                }
            }

            NavigationViewModel.Instance.cbkProg.key_cnt = cnt;
            NavigationViewModel.Instance.cbkProg.allStep = allstep;

            return allstep;
        }

        /// <summary>
        /// Scans only slots 0 through key_cnt-1, which relies on used slots being packed at the
        /// front, as DEL keeps them. Each row's Index is its position in the list. Each row gets
        /// the slot's trigger, mod, prog and media data.
        /// </summary>
        public void UpdateCBKList()
        {
            if (CBKList != null)
            {
                CBKList.Clear();

                for (int i = 0; i < NavigationViewModel.Instance.cbkProg.key_cnt; i++)
                {
                    if (NavigationViewModel.Instance.cbkProg.key[i].IsUsed)
                    {
                        CBKList.Add(new ComboKey(NavigationViewModel.Instance.cbkProg.key[i].trig_key,
                            CBKList.Count, NavigationViewModel.Instance.cbkProg.key[i].mode,
                            NavigationViewModel.Instance.cbkProg.key[i].mod,
                            NavigationViewModel.Instance.cbkProg.key[i].prog,
                            NavigationViewModel.Instance.cbkProg.key[i].media));

                        // Subscribes the new row so that checkbox changes reach the device through
                        // CBKList_Changed.
                        CBKList[CBKList.Count - 1].PropertyChanged += CBKList_Changed;
                    }
                }
            }
        }

        /// <summary>
        /// Fills the row at writeAddr with header 0x8, 0xD and command 0x3. Byte 6 holds the combo
        /// index and byte 7 holds 1 or 0 for the active state. Then writeAddr advances and wraps at
        /// 512.
        /// </summary>
        private void order_actived(byte index, bool actived)
        {
            MainWindowViewModel.Instance.EnabledLevel--;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0xD;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x3;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;

            if (actived)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 1;
            }
            else
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 0;
            }

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Uses command 0x4 in byte 2. Byte 5 carries the new key count, byte 6 the removed index,
        /// and bytes 3 and 4 the step total low byte first.
        /// </summary>
        public void cbk_remove_cmd(byte index)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Unlike order_actived and cbk_clear_cmd, this one runs only when a device is
                // connected (conn_index is not -1), and only then is the enabled level lowered.
                MainWindowViewModel.Instance.EnabledLevel--;
                // Recounts first so the count and the step total in the row reflect the removal.
                ushort i = UpdateCntStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0xD;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;

                // Splits the 16-bit step total little-endian. For example, 300 (0x012C) gives byte
                // 3 = 0x2C and byte 4 = 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)i;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(i >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        private void cbk_import_cmd()
        {
            // With no device, this is the end of the IMPORT flow, so it gives back the enabled
            // level lowered when the import began.
            if (NavigationViewModel.Instance.conn_index == -1)
            {
                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }
                return;
            }
            // The import row carries only the header and command 0x6 in byte 2.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0xD;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x6;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Lowers the enabled level, then queues a row with only the header and command 0x8 in byte
        /// 2.
        /// </summary>
        private void cbk_clear_cmd()
        {
            MainWindowViewModel.Instance.EnabledLevel--;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0xD;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        public override void PageThread_Proc()
        {
            int i = NavigationViewModel.Instance.conn_index;
        }
    }
}
