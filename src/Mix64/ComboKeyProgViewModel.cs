/*
 * View model behind the combo key programming page, kept as one shared instance through Instance.
 * Its list shows every used slot of the 32-entry NavigationViewModel.Instance.cbkProg.key table,
 * and the DEL, CLEAR and import paths change that table and rebuild the list. Page commands,
 * passed as enum names, open and close the trigger sub page, and the editor is shown only while no
 * sub page is open. While a sub page with a hook is open, key events are written into that hook's
 * FIFO. Device commands are written as rows into the connection's 512-row send ring, and LoadedCmd
 * must run before the per-key helpers because it builds the pkb grid they walk.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Helpers;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Media.Animation;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.Mix64
{
    /// <summary>
    /// 组合按键编程界面 视图模型
    /// </summary>
    public class ComboKeyProgViewModel : ViewModelBase
    {
        /// <summary>
        /// 组合键数据类型列表
        /// </summary>
        public ObservableCollection<ComboKey> CBKList { get => _cbkList; set { _cbkList = value; OnPropertyChanged("CBKList"); } }
        /// <summary>
        /// Emptied and refilled by UpdateCBKList, and emptied again on unload.
        /// </summary>
        private ObservableCollection<ComboKey> _cbkList = new ObservableCollection<ComboKey>();

        /// <summary>
        /// 组合键列表当前项索引
        /// </summary>
        public int CBKListSelectIndex { get { return _cbkListSelectIndex; } set { _cbkListSelectIndex = value; OnPropertyChanged("CBKListSelectIndex"); } }
        /// <summary>
        /// -1 means no row is selected, and DEL and CHANGE do nothing while the value is negative.
        /// </summary>
        private int _cbkListSelectIndex = -1;

        /// <summary>
        /// 当前实例
        /// </summary>
        private static ComboKeyProgViewModel _obj;

        /// <summary>
        /// 实例内存单元
        /// </summary>
        public static ComboKeyProgViewModel Instance
        {
            // Creates an instance on first read if none has been stored, and the setter can
            // replace it, so every caller shares whichever instance is stored in _obj.
            get
            {
                if (_obj == null)
                {
                    _obj = new ComboKeyProgViewModel();
                }
                return _obj;
            }
            set
            {
                _obj = value;
            }
        }

        //组合键光效编辑界面可见性
        public Visibility EditorVisible { get => _EditorVisible; set { _EditorVisible = value; OnPropertyChanged("EditorVisible"); } }
        /// <summary>
        /// Starts Hidden, and OpenEditor and CloseEditor only switch it between Visible and Hidden.
        /// </summary>
        private Visibility _EditorVisible = Visibility.Hidden;

        //Fn坐标
        private Thickness _fnThickness = new Thickness(528, 237, 0, 0);

        //Alt坐标
        private Thickness _altThickness = new Thickness(481, 237, 0, 0);

        /// <summary>
        /// Fn键坐标
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                // When FnAltSwap is set, the two getters trade the positions, so the Fn key sits
                // where Alt normally is and Alt takes the Fn spot, and each position is still used
                // by only one key.
                return NavigationViewModel.Instance.FnAltSwap ? _altThickness : _fnThickness;
            }
        }

        /// <summary>
        /// Alt键坐标
        /// </summary>
        public Thickness AltMargin
        {
            get
            {
                return NavigationViewModel.Instance.FnAltSwap ? _fnThickness : _altThickness;
            }
        }

        /// <summary>
        /// 用于键盘按下或弹起时，将键值传递给客户端进行数据处理
        /// </summary>
        public RelayCommand KeyUpDown { get => _sendKeyUpOrDown; set { _sendKeyUpOrDown = value; } }
        /// <summary>
        /// Created in the constructor and bound to KeyUpDown_Execute.
        /// </summary>
        private RelayCommand _sendKeyUpOrDown;

        /// <summary>
        /// 键盘按下或弹起处理
        /// </summary>
        /// <param name="para"></param>
        public void KeyUpDown_Execute(Object parameter)
        {
            // Key events only matter while a sub page is open (CurPage set), and they are ignored
            // while the editor itself is showing.
            if (CurPage != null)
            {
                // Takes the first hook found, checking the trigger, then the modifier, then the
                // program view model in that order, so only one hook receives the event.
                Hook target_hook = null;
                if (CBKTrigViewModel.Instance.hook != null)
                {
                    target_hook = CBKTrigViewModel.Instance.hook;
                }
                else if (CBKModViewModel.Instance.hook != null)
                {
                    target_hook = CBKModViewModel.Instance.hook;
                }
                else if (CBKProgViewModel.Instance.hook != null)
                {
                    target_hook = CBKProgViewModel.Instance.hook;
                }
                // The parameter is text of the form "state,row,col". For example "1,2,7" gives
                // state 1, row 2, col 7. Convert.ToByte throws on a non-numeric field or one
                // outside 0 to 255, and the array indexes throw if fewer than three fields are
                // given.
                string[] para = parameter.ToString().Split(',');

                if (target_hook != null)
                {
                    byte state = Convert.ToByte(para[0]);
                    byte row = Convert.ToByte(para[1]);
                    byte col = Convert.ToByte(para[2]);

                    // Fills the record at the current write position with type 0, the delay taken
                    // from progTim.GetDelay(), and the key state and position.
                    target_hook.clickKeyboardFIFO.data[target_hook.clickKeyboardFIFO.writeAddr].type = 0;
                    target_hook.clickKeyboardFIFO.data[target_hook.clickKeyboardFIFO.writeAddr].delay = target_hook.progTim.GetDelay();
                    target_hook.clickKeyboardFIFO.data[target_hook.clickKeyboardFIFO.writeAddr].state = state;
                    target_hook.clickKeyboardFIFO.data[target_hook.clickKeyboardFIFO.writeAddr].row = row;
                    target_hook.clickKeyboardFIFO.data[target_hook.clickKeyboardFIFO.writeAddr].col = col;

                    // Advances the write position and wraps it at MAX_PROG_STEP, so writing at
                    // MAX_PROG_STEP - 1 sends the next record to slot 0.
                    target_hook.clickKeyboardFIFO.writeAddr++;
                    target_hook.clickKeyboardFIFO.writeAddr %= target_hook.MAX_PROG_STEP;
                    // Returns early so that the tip logic below runs only when no hook is active.
                    return;
                }
                // Uri equality compares values, so this is true only while this page and the
                // trigger view model both show the trigger page. If the first field is exactly
                // "101", the tip is shown, and any other value hides it.
                if ((CurPage == new Uri("Keyboard/Mix64/ComboKeyProgView.xaml", UriKind.Relative)) && (CBKTrigViewModel.Instance.CurPage == new Uri("Keyboard/Mix64/ComboKeyProgTrigView.xaml", UriKind.Relative)))
                {
                    if (para[0] == "101")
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

        /// <summary>
        /// 当前新增的组合键
        /// </summary>
        public int new_cbk_index = -1;

        /// <summary>
        /// 选择的按键列表
        /// </summary>
        public ProgKeyboardButton[,] pkb;

        /// <summary>
        /// 选择的按键
        /// </summary>
        public ProgKeyboardButton curKey;

        /// <summary>
        /// 选键组合键光效 按键click事件触发
        /// </summary>
        public RelayCommand KeyCmd { get => _keyCmd; set { _keyCmd = value; } }
        /// <summary>
        /// Created in the constructor and bound to KeyCmd_Execute.
        /// </summary>
        private RelayCommand _keyCmd;

        /// <summary>
        /// 键盘按下结束处理
        /// </summary>
        /// <param name="para"></param>
        public void KeyCmd_Execute(Object parameter)
        {
            // Acts only while no sub page is open. The cast throws if the parameter is not a
            // ProgKeyboardButton, and curKey keeps its old value unless the button has Normal
            // style and is selected.
            if (CurPage == null)
            {
                if (((ProgKeyboardButton)parameter).CurStyle == KeyStyle.Normal)
                {
                    if ((parameter as ProgKeyboardButton).IsSelected)
                    {
                        curKey = (ProgKeyboardButton)parameter;
                    }
                }
            }
        }

        /// <summary>
        /// Source选项切换
        /// </summary>
        public RelayCommand SourceChanged { get => _sourceChanged; set { _sourceChanged = value; } }
        private RelayCommand _sourceChanged;

        /// <summary>
        /// 切换源成功时
        /// </summary>
        /// <param name="para"></param>
        public void SourceChanged_Execute(Object parameter)
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ComboKeyProgViewModel()
        {
            // Wires KeyUpDown and KeyCmd to their handlers.
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
            KeyCmd = new RelayCommand(KeyCmd_Execute);
        }

        /// <summary>
        /// 卸载命令
        /// </summary> 
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Clearing CurPage also turns KeyUpDown_Execute back into a no-op and makes
            // KeyCmd_Execute active again for the next load.
            CBKList.Clear();
            CurPage = null;
        }

        /// <summary>
        /// 加载命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Builds a 6 by 21 grid indexed by each button's AppRow and AppCol. Every child of the
            // Grid must be a ProgKeyboardButton inside those bounds, or the loop throws. A later
            // button with the same position replaces an earlier one, and empty cells stay null,
            // which the grid loops below check for.
            pkb = new ProgKeyboardButton[6, 21];
            foreach (ProgKeyboardButton tmp in (parameter as Grid).Children)
            {
                pkb[tmp.AppRow, tmp.AppCol] = tmp;
            }
            // Shows the editor first, then runs OPEN through the command so the list and the page
            // thread are ready.
            OpenEditor();
            PageCmd.Execute(nameof(ComboKeyProgPageCmd.OPEN));//发送打开命令 先修改部分内容
        }

        /// <summary>
        /// 是否可执行命令
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool PageCmd_CanExecute(object parameter)
        {
            // Page commands are always allowed.
            return true;
        }

        /// <summary>
        /// 切换页面命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            byte index;
            // The parameter must be a string naming a ComboKeyProgPageCmd member in any letter
            // case. Enum.Parse throws on an unknown name or a null value.
            ComboKeyProgPageCmd tmp_pcmd = (ComboKeyProgPageCmd)Enum.Parse(typeof(ComboKeyProgPageCmd), (string)parameter, true);
            switch (tmp_pcmd)
            {
                case ComboKeyProgPageCmd.OPEN:
                    // Clears any pending add or change target, then rebuilds the list from the
                    // slot table.
                    Instance.new_cbk_index = -1;
                    UpdateCBKList();

                    // The page thread is created only on the first OPEN. mre is Set here and Reset
                    // in CLOSE, so OPEN and CLOSE switch it, and newTaskID goes up on each OPEN.
                    if (null == tPage)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case ComboKeyProgPageCmd.ADD:
                    // Resets the trigger view model's page before opening the trigger page over
                    // this one. new_cbk_index keeps the -1 set by OPEN, so this path adds a combo
                    // rather than editing one.
                    CBKTrigViewModel.Instance.CurPage = null;
                    CurPage = new Uri("Keyboard/Mix64/ComboKeyProgTrigView.xaml", UriKind.Relative);
                    CloseEditor();
                    break;
                case ComboKeyProgPageCmd.DEL:
                    // Needs a non-empty list and a selected row.
                    if (CBKList.Count > 0 && CBKListSelectIndex >= 0)
                    {
                        // The selected position is saved before removal, because CBK_Remove
                        // rebuilds the list and cbk_remove_cmd still needs the original position.
                        index = (byte)CBKListSelectIndex;
                        // Removing the last row only resets that slot. Any other row is removed by
                        // shifting the later slots down one place and then clearing the last slot.
                        // This treats list position i as slot i, so it relies on the used slots
                        // being packed from slot 0, and the shift keeps them packed.
                        if (CBKListSelectIndex == CBKList.Count - 1)
                        {
                            CBK_Remove((byte)CBKListSelectIndex);
                        }
                        else
                        {
                            // The condition only holds for i from the selected row up to Count -
                            // 2. For example, with 4 rows and row 1 selected, slot 1 takes a clone
                            // of slot 2 and slot 2 takes a clone of slot 3.
                            for (int i = 0; i < CBKList.Count; i++)
                            {
                                if (i >= CBKListSelectIndex && i < CBKList.Count - 1)
                                {
                                    NavigationViewModel.Instance.cbkProg.key[i] = NavigationViewModel.Instance.cbkProg.key[i + 1].Clone();
                                }
                            }
                            // Slot Count - 1 now duplicates the slot before it, so it is reset.
                            // This goes through CBK_Remove, which also recounts and rebuilds the
                            // list.
                            CBK_Remove((byte)(CBKList.Count - 1));
                        }
                        // Sends the removed position to the device, which only happens when a
                        // connection exists.
                        cbk_remove_cmd(index);
                    }
                    break;
                case ComboKeyProgPageCmd.CHANGE:
                    if (CBKList.Count > 0 && CBKListSelectIndex >= 0)
                    {
                        // The selected position becomes the slot the trigger page will edit, and
                        // then the same sub page is opened as for ADD.
                        new_cbk_index = (byte)CBKListSelectIndex;
                        CBKTrigViewModel.Instance.CurPage = null;
                        CurPage = new Uri("Keyboard/Mix64/ComboKeyProgTrigView.xaml", UriKind.Relative);
                        CloseEditor();
                    }
                    break;
                case ComboKeyProgPageCmd.IMPORT:
                    // EnabledLevel is lowered before the dialog opens. Every path that sends
                    // nothing raises it again, but only while it is below zero. When a device is
                    // connected and the import command is queued, it stays lowered.
                    MainWindowViewModel.Instance.EnabledLevel--;
                    OpenFileDialog res_open = new OpenFileDialog();
                    res_open.Filter = "进度文件(*.bin)|*.bin";
                    bool? ret_res = res_open.ShowDialog();
                    if (ret_res == true)
                    {
                        // On a successful load into CBK_M1, the memory is written back with
                        // MemToBinFile(false, null) and the list is rebuilt before anything is
                        // sent.
                        if (NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.CBK_M1, res_open.FileName))
                        {
                            NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, false, null);
                            UpdateCBKList();
                            if (NavigationViewModel.Instance.conn_index != -1)
                            {
                                SendImportCmd();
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
                    else
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            MainWindowViewModel.Instance.EnabledLevel++;
                        }
                    }
                    break;
                case ComboKeyProgPageCmd.EXPORT:
                    // Export leaves EnabledLevel alone and writes CBK_M1 to the chosen file,
                    // passing true and the file name.
                    SaveFileDialog res_save = new SaveFileDialog();
                    res_save.Filter = "进度文件(*.bin)|*.bin";
                    ret_res = res_save.ShowDialog();
                    if (ret_res == true)
                    {
                        NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, true, res_save.FileName);
                    }
                    break;
                case ComboKeyProgPageCmd.CLEAR:
                    // Resets all 32 slots, recomputes key_cnt and allStep, rebuilds the list, and
                    // then queues the clear command.
                    for (byte i = 0; i < 32; i++)
                    {
                        CBK_Reset(i);
                    }
                    UpdateCntStep();
                    UpdateCBKList();
                    SendClearCmd();
                    break;
                case ComboKeyProgPageCmd.CLOSE:
                    // Resets mre and disables the page, the opposite of OPEN.
                    mre.Reset();
                    IsEnabled = false;
                    break;
                case ComboKeyProgPageCmd.SUB_CLOSE_OVER:
                    // A sub page has finished: clearing CurPage sends key events back to
                    // KeyCmd_Execute, and the editor is shown again.
                    CurPage = null;
                    OpenEditor();
                    break;
            }
        }

        /// <summary>
        /// 修改通道激活表
        /// </summary>
        /// <param name="obj"></param>
        private void ComboKey_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to IsActived reach the device. Index is the row's list position, built
            // in UpdateCBKList.
            if (e.PropertyName == "IsActived")
            {
                SendActiveCmd((byte)(sender as ComboKey).Index, (sender as ComboKey).IsActived);
            }
        }

        /// <summary>
        /// 打开编辑界面
        /// </summary>
        private void OpenEditor()
        {
            // The state check means EditorVisible is only set, and a change raised, when the state
            // actually changes. CloseEditor works the same way.
            if (EditorVisible != Visibility.Visible)
            {
                EditorVisible = Visibility.Visible;
            }
        }

        /// <summary>
        /// 关闭编辑界面
        /// </summary>
        private void CloseEditor()
        {
            if (EditorVisible == Visibility.Visible)
            {
                EditorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 清空激活按键
        /// </summary>
        public void KeyDownClear()
        {
            // The 6 by 21 bounds match the pkb grid. pkb is null until LoadedCmd_Execute has run,
            // so calling this earlier throws.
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
        /// 组合键触发标记重置
        /// </summary>
        public void TrigFlagClear()
        {
            // Hides the trigger flag on every button, and cells with no button are skipped.
            for (byte i = 0; i < 6; i++)
            {
                for (byte j = 0; j < 21; j++)
                {
                    if (pkb[i, j] != null)
                    {
                        pkb[i, j].ProgFlagVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// 组合键触发初始化
        /// </summary>
        public void TrigFlagInit(ComboKey cbk)
        {
            // Checks 5 rows against the first 14 entries of KeyList.ScanValueList. A key counts
            // only if all bits of its scan value are set in that row. For example, if trig_key[2]
            // contains ScanValueList[3], physical position (2,3) is changed in place to grid
            // indexes by PhyToAppIndex and that button's flag is shown. Flags are only set here
            // and never cleared, so TrigFlagClear has to run first to remove earlier ones.
            byte row = 0, col = 0;
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 14; j++)
                {
                    if ((cbk.trig_key[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
                    {
                        row = (byte)i;
                        col = (byte)j;
                        KeyList.PhyToAppIndex(ref row, ref col);
                        if (pkb[row, col] != null)
                        {
                            pkb[row, col].ProgFlagVisible = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 触发初始化
        /// </summary>
        public void CBK_TrigReset(byte index)
        {
            // Zeroes all 5 trigger rows of the slot.
            for (int i = 0; i < 5; i++)
            {
                NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] = 0x00;
            }
        }

        /// <summary>
        /// 互动数据初始化
        /// </summary>
        /// <param name="index">序号</param>
        public void CBK_ModReset(byte index)
        {
            // Sets every modifier field of the slot to 0.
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
        /// 触发初始化
        /// </summary>
        public void CBK_ProgReset(byte index)
        {
            // Runs only when the slot and its program exist. It sets rollDelay back to 30 and step
            // to 0, so the slot adds nothing to allStep, and it drops every step array to null.
            if (NavigationViewModel.Instance.cbkProg.key[index] != null && NavigationViewModel.Instance.cbkProg.key[index].prog != null)
            {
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

        /// <summary>
        /// 多媒体数据初始化
        /// </summary>
        /// <param name="index">序号</param>
        public void CBK_MediaReset(byte index)
        {
            // The media index is reset to 1, not 0.
            NavigationViewModel.Instance.cbkProg.key[index].media.index = 1;
            NavigationViewModel.Instance.cbkProg.key[index].media.data = 0;
        }

        /// <summary>
        /// 数据初始化
        /// </summary>
        /// <param name="index">序号</param>
        public void CBK_Reset(byte index)
        {
            // Puts the slot back into MOD mode and then resets its trigger, modifier, program and
            // media parts.
            NavigationViewModel.Instance.cbkProg.key[index].mode = KEY_MODE.MOD;
            CBK_TrigReset(index);
            CBK_ModReset(index);
            CBK_ProgReset(index);
            CBK_MediaReset(index);
        }

        /// <summary>
        /// 组合键删除
        /// </summary>
        /// <param name="index">索引</param>
        public void CBK_Remove(byte index)
        {
            // The index is checked against key_cnt, the number of used slots, not against the
            // table size of 32. A larger index shows a message box and changes nothing.
            if (index < NavigationViewModel.Instance.cbkProg.key_cnt)
            {
                CBK_Reset(index);
                UpdateCntStep();
                UpdateCBKList();
            }
            else
            {
                MessageBox.Show("所选的组合键序号大于当前数量！");
            }
        }

        /// <summary>
        /// 计算组合键条数 每条组合键 议程 之和
        /// </summary>
        public ushort UpdateCntStep()
        {
            // Counts the used slots into key_cnt (at most 32) and adds up the step counts of the
            // used PROG slots into allStep. Slots in other modes add no steps. The total is also
            // returned for callers that send it.
            ushort cnt = 0;
            byte cbk_cnt = 0;
            for (int i = 0; i < 32; i++)
            {
                if (NavigationViewModel.Instance.cbkProg.key[i].IsUsed)
                {
                    cbk_cnt++;
                    if (NavigationViewModel.Instance.cbkProg.key[i].mode == KEY_MODE.PROG)
                    {
                        cnt += NavigationViewModel.Instance.cbkProg.key[i].prog.step;
                    }
                }
            }
            NavigationViewModel.Instance.cbkProg.key_cnt = cbk_cnt;
            NavigationViewModel.Instance.cbkProg.allStep = cnt;
            return cnt;
        }

        /// <summary>
        /// 更新CBK表
        /// </summary>
        public void UpdateCBKList()
        {
            if (CBKList != null)
            {
                CBKList.Clear();
                // All 32 slots are scanned and the used ones listed. Each row's Index is its
                // position in the list, not its slot number.
                for (int i = 0; i < 32; i++)
                {
                    if (NavigationViewModel.Instance.cbkProg.key[i].IsUsed)
                    {
                        CBKList.Add(new ComboKey(NavigationViewModel.Instance.cbkProg.key[i].trig_key, CBKList.Count
                            , NavigationViewModel.Instance.cbkProg.key[i].mode, NavigationViewModel.Instance.cbkProg.key[i].mod, NavigationViewModel.Instance.cbkProg.key[i].prog, NavigationViewModel.Instance.cbkProg.key[i].media));
                        // The list is rebuilt from new ComboKey objects each time, so the handler
                        // is attached to each new row.
                        CBKList[CBKList.Count - 1].PropertyChanged += ComboKey_PropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// CBK通道单元激活指令
        /// </summary>
        /// <param name="index"></param>
        /// <param name="isActived"></param>
        private void SendActiveCmd(byte index, bool isActived)
        {
            // Lowers EnabledLevel and writes one row at the send ring's write position. Bytes 0
            // and 1 are 8 and 13, byte 2 is the command code 3, byte 6 is the list position, and
            // byte 7 is 1 for active or 0 for inactive. conn_index is used as an index without a
            // check here.
            MainWindowViewModel.Instance.EnabledLevel--;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            if (true == isActived)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 0x01;
            }
            else
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 0x00;
            }
            // Advances the write position and wraps it at 512, so after row 511 the next command
            // goes into row 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Sends nothing when conn_index is -1. Otherwise it recounts first, so the step total and
        /// key_cnt sent describe the table after the removal.
        /// </summary>
        public void cbk_remove_cmd(byte index)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                ushort all_lev = UpdateCntStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
                // The 16-bit step total is split low byte first. For example, 300 (0x012C) puts
                // 0x2C in byte 3 and 0x01 in byte 4. Byte 2 is command code 4, byte 5 is key_cnt,
                // and byte 6 is the removed position.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)all_lev;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(all_lev >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// 导入配置文件，下发数据
        /// </summary>
        private void SendImportCmd()
        {
            // The import row carries only the 8, 13 header and command code 6, with no slot data.
            // The caller checks conn_index first and leaves EnabledLevel lowered for this command.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 6;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Lowers EnabledLevel and queues a row with the 8, 13 header and command code 8, wrapping
        /// the write position at 512 like the other senders.
        /// </summary>
        private void SendClearCmd()
        {
            MainWindowViewModel.Instance.EnabledLevel--;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Each pass only reads conn_index and throws the value away.
        /// </summary>
        public override void PageThread_Proc()
        {
            _ = NavigationViewModel.Instance.conn_index;
        }
    }
}
