/*
 * Backs the combo-key list page of the M96F keyboard. It mirrors the 32-slot combo table in
 * NavigationViewModel.Instance.cbkProg into the bindable CBKList, and turns page commands into
 * table edits, .Dat import and export, and device commands. Loading the view fills the pkb button
 * grid and then runs OPEN, which rebuilds the list and wakes the page thread. ADD and CHANGE set
 * CurPage to open a sub-page and hide the editor, and SUB_CLOSE_OVER reverses that; while a
 * sub-page is open, key presses go to the first recording hook found on the trigger, mod or prog
 * view models. Device commands are written as slots of the active connection's HID send ring, and
 * sending them or starting an import lowers MainWindowViewModel.Instance.EnabledLevel, which this
 * file raises again only when an import fails, is cancelled or finds no connection.
 */
using System;
using System.Windows;
using System.Windows.Input;
using RenraDex.Helpers;
using RenraDex.UserControl;
using Microsoft.Win32;

namespace RenraDex.Keyboard.M96F
{
    public class ComboKeyProgViewModel : ViewModelBase
    {
        #region 类初始化
        /// <summary>
        /// Lazily created shared instance; the constructor is public and the setter allows
        /// replacement, so Instance is not guaranteed to be the object a view is bound to.
        /// </summary>
        private static ComboKeyProgViewModel _Instance;
        public static ComboKeyProgViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new ComboKeyProgViewModel();
                }

                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Only KeyUpDown and KeyCmd are wired here; SourceChanged is left unassigned.
        /// </summary>
        public ComboKeyProgViewModel()
        {
            KeyUpDown = new RelayCommand(new Action<object>(KeyUpDown_Execute));
            KeyCmd = new RelayCommand(new Action<object>(KeyCmd_Execute));
        }

        #endregion

        #region 属性
        /// <summary>
        /// Rebuilt from the device table by UpdateCBKList. Each item's Index is its position in
        /// this list, and that position is also used as the slot number in cbkProg.key.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ComboKey> _CBKList = new System.Collections.ObjectModel.ObservableCollection<ComboKey>();

        public System.Collections.ObjectModel.ObservableCollection<ComboKey> CBKList
        {
            get { return _CBKList; }
            set {
                _CBKList = value; OnPropertyChanged("CBKList");
            }
        }

        /// <summary>
        /// -1 means nothing is selected. DEL and CHANGE act only when this is at least 0 and the
        /// list is not empty.
        /// </summary>
        private int _CBKListSelectIndex = -1;
        public int CBKListSelectIndex
        {
            get { return _CBKListSelectIndex; }
            set { _CBKListSelectIndex = value; OnPropertyChanged("CBKListSelectIndex"); }
        }

        /// <summary>
        /// Toggled only through ShowEditor and HideEditor, which raise a change only when the state
        /// actually differs.
        /// </summary>
        private Visibility _EditorVisible;
        public Visibility EditorVisible
        {
            get { return _EditorVisible; }
            set { _EditorVisible = value; OnPropertyChanged("EditorVisible"); }
        }
        private RelayCommand _KeyUpDown;
        public RelayCommand KeyUpDown
        {
            get { return _KeyUpDown; }
            set
            {
                _KeyUpDown = value;
            }
        }


        /// <summary>
        /// Expects parameter to be a "state,row,col" string. With a sub-page open (CurPage set) and
        /// a hook active, it records one key event; otherwise it only updates the tip flag.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            if (CurPage != null)
            {
                //更新当前选中项
                Hook hook = null;
                // The trigger hook wins over the mod hook, and the mod hook over the prog hook, so
                // only one recorder receives the event even if several are set.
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

                // Split runs even without a hook, because the tip check below also reads the first
                // field.
                string[] s = parameter.ToString().Split(',');
                if (hook != null)
                {
                    byte state = Convert.ToByte(s[0]);
                    byte row = Convert.ToByte(s[1]);
                    byte col = Convert.ToByte(s[2]);
                    // Fills the FIFO entry at writeAddr field by field. The delay comes from the
                    // hook's program timer, so each step keeps the time since the previous event.
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;
                    // Wraps writeAddr at MAX_PROG_STEP; with 64 steps, writing at 63 moves to 0
                    // and overwrites the oldest entry if it was never read.
                    hook.clickKeyboardFIFO.writeAddr++; hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
                }
                else
                {
                    // Uri overloads ==, so these compare values rather than references: the tip is
                    // updated only when this page hosts the trigger sub-page.
                    if (CurPage == new Uri("RenraDex/Keyboard/M96F/View/Key/ComboKeyProg.xaml", UriKind.Relative) && CBKTrigViewModel.Instance.CurPage == new Uri("RenraDex/Keyboard/M96F/View/Key/CBKTrig.xaml", UriKind.Relative))
                    {
                        if (s[0] == "42")//shift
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
        private RelayCommand _KeyCmd;
        public RelayCommand KeyCmd
        {
            get { return _KeyCmd; }
            set
            {
                _KeyCmd = value;
            }
        }
        public ProgKeyboardButton curKey;
        /// <summary>
        /// Acts only while no sub-page is open. It remembers the clicked button when its style is
        /// Normal and it is selected, and leaves curKey unchanged otherwise.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (CurPage == null)
            {
                if ((parameter as ProgKeyboardButton).CurStyle == KeyStyle.Normal && (parameter as ProgKeyboardButton).IsSelected == true)
                {
                    curKey = parameter as ProgKeyboardButton;
                }
            }

        }


        private RelayCommand _SourceChanged;

        public RelayCommand SourceChanged
        {
            get { return _SourceChanged; }
            set { _SourceChanged = value; }
        }
        public void SourceChanged_Execute(object parameter)
        {
        }

        /// <summary>
        /// Dropping CurPage means the next load starts in editor mode. The list is refilled by
        /// OPEN.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            CBKList.Clear();
            CurPage = null;
        }

        /// <summary>
        /// Buttons indexed by [AppRow, AppCol] in a 6 x 19 grid. Cells with no button stay null,
        /// which is why every loop over it checks for null.
        /// </summary>
        public ProgKeyboardButton[,] pkb;
        public override void LoadedCmd_Execute(object parameter)
        {
            // Assumes every child of the passed Grid is a ProgKeyboardButton, and that each AppRow
            // is below 6 and each AppCol is below 19.
            pkb = new ProgKeyboardButton[6, 19];
            foreach (ProgKeyboardButton item in (parameter as System.Windows.Controls.Grid).Children)
            {
                pkb[item.AppRow, item.AppCol] = item;
            }

            ShowEditor();
            // Runs OPEN only after the grid is built, because flag and key-down helpers read pkb.
            PageCmd.Execute("OPEN");  //进入页面中   
        }
        #endregion

        #region 命令
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// -1 after OPEN. CHANGE stores the selected list position here, while ADD leaves it at -1;
        /// that is the only difference between the two paths in this file.
        /// </summary>
        public int new_cbk_index = -1;
        private OpenFileDialog bin_dialog = new OpenFileDialog();
        public override void PageCmd_Execute(object parameter)
        {
            // The string is matched to ComboKeyProgPageCmd ignoring case. A name that does not
            // match makes Enum.Parse throw.
            ComboKeyProgPageCmd cmd = (ComboKeyProgPageCmd)Enum.Parse(typeof(ComboKeyProgPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case ComboKeyProgPageCmd.OPEN:
                    {
                        // Writes through the shared Instance, not through this object.
                        Instance.new_cbk_index = -1;
                        UpdateCBKList();
                        // The page thread is created once, with 30 as the argument. Later OPENs
                        // only release it through mre.Set, and CLOSE pauses it again with
                        // mre.Reset.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        // Bumps the task counter so work started under an earlier open can be told
                        // apart from work started now.
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case ComboKeyProgPageCmd.ADD:
                    {
                        // Clearing the trigger view model's CurPage makes it load its page afresh
                        // inside the sub-page this opens.
                        CBKTrigViewModel.Instance.CurPage = null;
                        CurPage = new Uri("RenraDex/Keyboard/M96F/View/Key/ComboKeyProg.xaml", UriKind.Relative);
                        HideEditor();
                    }
                    break;
                case ComboKeyProgPageCmd.DEL:
                    {
                        if (CBKList.Count > 0 && CBKListSelectIndex >= 0)
                        {
                            // Captured before the table changes, because the device is told which
                            // position was removed, not the slot that is finally reset.
                            byte del_cbk_index = (byte)CBKListSelectIndex;
                            if (CBKListSelectIndex == CBKList.Count - 1)
                            {
                                CBK_Remove((byte)CBKListSelectIndex);
                            }
                            else
                            {
                                // Closes the gap by shifting later slots down one place, then
                                // resets the last slot. Example: with 4 items and item 1 selected,
                                // key[1] = key[2], key[2] = key[3], and slot 3 is reset. Clone
                                // keeps two slots from sharing one object.
                                for(int i = 0; i < CBKList.Count; i++)
                                {
                                    if(i >= CBKListSelectIndex && i < (CBKList.Count - 1))
                                    {
                                        NavigationViewModel.Instance.cbkProg.key[i] = NavigationViewModel.Instance.cbkProg.key[i + 1].Clone();
                                    }
                                }           
                                CBK_Remove((byte)(CBKList.Count - 1));
                            }

                            // Runs after the local table is compacted, so the count and step total
                            // it sends already reflect the removal.
                            cbk_remove_cmd(del_cbk_index);
                        }
                    }
                    break;
                case ComboKeyProgPageCmd.CHANGE:
                    {
                        if (CBKList.Count > 0 && CBKListSelectIndex >= 0)
                        {
                            new_cbk_index = (byte)CBKListSelectIndex;
                            CBKTrigViewModel.Instance.CurPage = null;
                            CurPage = new Uri("RenraDex/Keyboard/M96F/View/Key/ComboKeyProg.xaml", UriKind.Relative);
                            HideEditor();
                        }
                    }
                    break;
                case ComboKeyProgPageCmd.SAVE:
                    {

                    }
                    break;
                case ComboKeyProgPageCmd.IMPORT:
                    {
                        // Lowered before the dialog opens. Every exit that does not send a command
                        // raises it again, but never above 0.
                        MainWindowViewModel.Instance.EnabledLevel--;
                        OpenFileDialog openFileDialog = new OpenFileDialog();
                        openFileDialog.Filter = "二进制文件(*.DAT)|*.Dat";
                        if (openFileDialog.ShowDialog() == true)
                        {
                            // Loads the chosen file into the CBK_M1 memory image. A false result
                            // aborts before the list or the device is touched.
                            if (NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.CBK_M1, openFileDialog.FileName) == false)
                            {
                                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                {
                                    MainWindowViewModel.Instance.EnabledLevel++;
                                }
                                return;
                            }
                            // Called with false and no file name after a successful load, before
                            // the list is rebuilt and the device is told to import.
                            NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, false, null);
                            UpdateCBKList();
                            cbk_import_cmd();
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
                        SaveFileDialog saveFileDialog = new SaveFileDialog();
                        saveFileDialog.Filter = "二进制文件(*.DAT)|*.Dat";
                        if (saveFileDialog.ShowDialog() == true)
                        {
                            NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, true, saveFileDialog.FileName);
                        }
                    }
                    break;
                case ComboKeyProgPageCmd.CLEAR:
                    {
                        // Resets all 32 slots, not just the used ones, then recounts and rebuilds
                        // so key_cnt and allStep match the empty table before the device is told.
                        for (byte i = 0; i < 32; i++)
                        {
                            CBK_Reset(i);
                        }
                        UpdateCntStep();
                        UpdateCBKList();
                        cbk_clear_cmd();
                    }
                    break;
                case ComboKeyProgPageCmd.CLOSE:
                    {
                        // Pauses the page thread without ending it, so a later OPEN can resume it.
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
                case ComboKeyProgPageCmd.SUB_CLOSE_OVER:
                    {
                        CurPage = null;
                        ShowEditor();
                    }
                    break;
            }
        }
        #endregion

        #region 方法
        /// <summary>
        /// Forwards a list item's IsActived change to the device, using the item's list position as
        /// the combo number.
        /// </summary>
        private void ComboKey_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsActived")
            {
                cbk_activate_deactivate_cmd((byte)(sender as ComboKey).Index, (sender as ComboKey).IsActived);
            }
        }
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
                // Hidden, unlike Collapsed, keeps the editor's layout space reserved while a
                // sub-page is shown.
                EditorVisible = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Requires pkb, so it can only run after LoadedCmd_Execute has built the grid.
        /// </summary>
        public void KeyDownClear()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 19; j++)
                {
                    if (pkb[i, j] != null)
                        pkb[i, j].IsKeyDown = false;
                }
            }
        }
        public void TrigFlagClear()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 19; j++)
                {
                    if (pkb[i, j] != null)
                        pkb[i, j].ProgFlagVisible = false;
                }
            }
        }
        /// <summary>
        /// Sets the flag on each button whose bit is set in the combo's trigger mask. Row i of
        /// trig_key is tested against the 18 scan values; each hit's physical row and column are
        /// converted in place to grid coordinates by KeyList.PhyToAppIndex.
        /// </summary>
        public void TrigFlagInit(ComboKey cbk)
        {
            byte x = 0, y = 0;
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 18; j++)
                {
                    // Requires every bit of the scan value to be set, so a multi-bit value matches
                    // only when all of its bits are present.
                    if ((cbk.trig_key[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
                    {
                        x = (byte)i; y = (byte)j;
                        KeyList.PhyToAppIndex(ref x, ref y);
                        if (pkb[x, y] != null)
                            pkb[x, y].ProgFlagVisible = true;
                    }
                }
            }
        }
        public void CBK_TrigReset(byte index)
        {
            for (int i = 0; i < 6; i++)
            {
                NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] = 0;
            }
        }
        public void CBK_ModReset(byte index)
        {
            NavigationViewModel.Instance.cbkProg.key[index].mod.interval = 0; //间隔时间
            NavigationViewModel.Instance.cbkProg.key[index].mod.mode = 0;//单击
            NavigationViewModel.Instance.cbkProg.key[index].mod.keyCol = 0; //空
            NavigationViewModel.Instance.cbkProg.key[index].mod.keyRow = 0; //空
            NavigationViewModel.Instance.cbkProg.key[index].mod.mouseButton = 0x00; //无操作
            NavigationViewModel.Instance.cbkProg.key[index].mod.mouseWheel = 0;  //无滚轮
            NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX = 0;      //无X没动
            NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY = 0;      //无y没动
            NavigationViewModel.Instance.cbkProg.key[index].mod.type = 0;        //按键模式
        }
        /// <summary>
        /// The null check lets reset run on slots that never had a prog block. Step 0 and null
        /// arrays leave no program data, and rollDelay goes back to 30.
        /// </summary>
        public void CBK_ProgReset(byte index)
        {
            if (NavigationViewModel.Instance.cbkProg.key[index] != null && NavigationViewModel.Instance.cbkProg.key[index].prog != null)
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
        public void CBK_MediaReset(byte index)
        {
            NavigationViewModel.Instance.cbkProg.key[index].media.index = 1;
            NavigationViewModel.Instance.cbkProg.key[index].media.data = 0;
        }

        /// <summary>
        /// The order matters only in that the mode is set to MOD first; each part reset touches its
        /// own sub-block.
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
        /// Indices at or beyond key_cnt are refused with a message box, so the table and list are
        /// left unchanged.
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
                MessageBox.Show("连击序号不存在");
            }
        }


        /// <summary>
        /// Scans all 32 slots. key_cnt counts used slots, and allStep sums prog.step only over used
        /// slots in PROG mode. Example: slots 0 to 2 used, with slot 1 in PROG with 10 steps and
        /// slot 2 in PROG with 5, gives key_cnt 3 and allStep 15. The UInt16 total wraps past
        /// 65535.
        /// </summary>
        public UInt16 UpdateCntStep()
        {
            byte key_cnt = 0;
            UInt16 allStep = 0;
            for (int i = 0; i < 32; i++)
            {
                if (NavigationViewModel.Instance.cbkProg.key[i].IsUsed)
                {
                    key_cnt++;
                    if (NavigationViewModel.Instance.cbkProg.key[i].mode == KEY_MODE.PROG)
                    {
                        allStep += NavigationViewModel.Instance.cbkProg.key[i].prog.step;
                    }
                }
            }
            NavigationViewModel.Instance.cbkProg.key_cnt = key_cnt;
            NavigationViewModel.Instance.cbkProg.allStep = allStep;
            return allStep;
        }

        /// <summary>
        /// Scans only the first key_cnt slots, so it relies on used slots being packed at the
        /// front, which DEL's shifting keeps true. Items get consecutive indices even if a slot is
        /// skipped.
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
                        CBKList.Add(new ComboKey(
                            NavigationViewModel.Instance.cbkProg.key[i].trig_key,
                            CBKList.Count,
                            NavigationViewModel.Instance.cbkProg.key[i].mode,
                            NavigationViewModel.Instance.cbkProg.key[i].mod,
                            NavigationViewModel.Instance.cbkProg.key[i].prog,
                            NavigationViewModel.Instance.cbkProg.key[i].media
                        ));
                        // Subscribed per rebuilt item, so activation toggles on the current list
                        // reach the device.
                        CBKList[CBKList.Count - 1].PropertyChanged += ComboKey_PropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Sends command 0x03 in the next send-ring slot. Byte 6 is the combo index, and byte 7 is
        /// 1 to activate or 0 to deactivate. It uses conn_index without checking it for -1.
        /// </summary>
        private void cbk_activate_deactivate_cmd(byte index, bool isActive)
        {
            MainWindowViewModel.Instance.EnabledLevel--;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0d;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x03;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            if (isActive)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 0x01;
            else
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 0x00;
            // The send ring has 512 slots, so writeAddr 511 wraps to 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++; NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        /// <summary>
        /// Sent only while a connection exists. It recounts first, then sends command 0x04 with the
        /// step total little-endian in bytes 3 and 4, the new key_cnt in byte 5 and the removed
        /// position in byte 6. Example: 300 steps (0x012C) gives byte 3 = 0x2C and byte 4 = 0x01.
        /// </summary>
        public void cbk_remove_cmd(byte index)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                UInt16 step = UpdateCntStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0d;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)step; //低八位
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(step >> 8);  //高八位
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x04;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++; NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Without a connection, it raises back the level that IMPORT lowered, since no reply can
        /// follow. Otherwise it queues command 0x06 with no other data.
        /// </summary>
        private void cbk_import_cmd()
        {
            if (NavigationViewModel.Instance.conn_index == -1)
            {
                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }
                return;
            }
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0d;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x06;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++; NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        /// <summary>
        /// Queues command 0x08 with no other data after CLEAR has wiped the local table; unlike
        /// remove and import, it does not check conn_index.
        /// </summary>
        private void cbk_clear_cmd()
        {
            MainWindowViewModel.Instance.EnabledLevel--;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0d;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++; NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        public override void PageThread_Proc()
        {
        }
        #endregion
    }
}
