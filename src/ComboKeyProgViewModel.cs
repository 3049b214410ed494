/*
 * Keeps an observable list of combo-key slots for the page, copied from the shared
 * NavigationViewModel.Instance.cbkProg slots, and turns page commands into edits of those slots
 * plus records queued in the connected device's send ring buffer. PageCmd_Execute is the hub: OPEN
 * rebuilds the list and wakes the page thread, ADD and CHANGE move to the trigger sub-page and
 * hide the editor, DEL and CLEAR reset slots, recount them and queue a device record, and IMPORT
 * and EXPORT move the slot memory to or from a binary file. While a sub-page's hook exists,
 * KeyUpDown_Execute logs key presses into that hook's FIFO instead. The pkb button grid filled by
 * LoadedCmd_Execute must exist before KeyDownClear, TrigFlagClear or TrigFlagInit run.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using RenraDex.UserControl;
using RenraDex.Helpers;

namespace RenraDex.Keyboard
{
    namespace XKL68
    {
        /// <summary>
        /// Other view models reach the shared instance through Instance. The public constructor can
        /// still create separate instances, which Instance returns only if one is assigned to it.
        /// </summary>
        public class ComboKeyProgViewModel : ViewModelBase
        {
            /// <summary>
            /// The backing field stays null until the first read of Instance or an explicit
            /// assignment.
            /// </summary>
            private static ComboKeyProgViewModel _Instance;
            public static ComboKeyProgViewModel Instance
            {
                get
                {
                    // Lazy creation on first read; there is no locking, so the first read is
                    // expected on the UI thread.
                    if (_Instance == null)
                        _Instance = new ComboKeyProgViewModel();
                    return _Instance;
                }
                set { _Instance = value; }
            }

            /// <summary>
            ///  综合按键列表
            /// </summary>
            private ObservableCollection<ComboKey> cbkList = new ObservableCollection<ComboKey>();
            /// <summary>
            /// UpdateCBKList clears and refills this same collection rather than replacing it, so
            /// bound views keep their reference. Only the setter raises a change notification for
            /// the property itself.
            /// </summary>
            public ObservableCollection<ComboKey> CBKList
            {
                get
                {
                    return this.cbkList;
                }
                set
                {
                    this.cbkList = value;
                    base.NotifyPropertyChanged("CBKList");
                }
            }

            private Microsoft.Win32.OpenFileDialog fileSelector = new Microsoft.Win32.OpenFileDialog();

            /// <summary>
            /// 综合按键列表当前选中项索引
            /// </summary>
            private int cbkListSelectIndex = -1;
            /// <summary>
            /// A value of -1 means nothing is selected. DEL and CHANGE do nothing while the value
            /// is negative or the list is empty.
            /// </summary>
            public int CBKListSelectIndex
            {
                get
                {
                    return this.cbkListSelectIndex;
                }
                set
                {
                    this.cbkListSelectIndex = value;
                    base.NotifyPropertyChanged("CBKListSelectIndex");
                }
            }

            /// <summary>
            /// 编辑器可见性
            /// </summary>
            private Visibility editorVisible = Visibility.Visible;
            /// <summary>
            /// Show and Hide toggle this between Visible and Hidden. Hidden, unlike Collapsed,
            /// keeps the editor's layout space while a sub-page is open.
            /// </summary>
            public Visibility EditorVisible
            {
                get
                {
                    return this.editorVisible;
                }
                set
                {
                    this.editorVisible = value;
                    base.NotifyPropertyChanged("EditorVisible");
                }
            }

            /// <summary>
            /// OPEN sets this to -1. CHANGE stores the selected slot index here before opening the
            /// trigger sub-page. ADD leaves it unchanged.
            /// </summary>
            public int new_cbk_index = -1;    // New Comb Keyboard Index

            /// <summary>
            /// The two margins trade places through FnMargin and AltMargin when
            /// NavigationViewModel.Instance.FnAltSwap is true.
            /// </summary>
            private Thickness fnMargin = new Thickness(528, 237, 0, 0);
            private Thickness altMargin = new Thickness(481, 237, 0, 0);

            /// <summary>
            /// Only KeyUpDown and KeyCmd are wired here. SourceChanged keeps its null default
            /// unless assigned from outside.
            /// </summary>
            public ComboKeyProgViewModel()
            {
                KeyUpDown = new RelayCommand(new Action<object>(KeyUpDown_Execute));
                KeyCmd = new RelayCommand(new Action<object>(KeyCmd_Execute));
            }

            /// <summary>
            /// Computed on every read and not notified from this class, so a binding sees a swap
            /// only when it reads the property again. With FnAltSwap true this returns the (481,
            /// 237, 0, 0) margin.
            /// </summary>
            public Thickness FnMargin
            {
                get
                {
                    if (NavigationViewModel.Instance.FnAltSwap == true)
                        return altMargin;
                    return fnMargin;
                }
            }
            /// <summary>
            /// Mirror of FnMargin. With FnAltSwap true it returns the (528, 237, 0, 0) margin.
            /// </summary>
            public Thickness AltMargin
            {
                get
                {
                    if (NavigationViewModel.Instance.FnAltSwap == true)
                        return fnMargin;
                    return altMargin;
                }
            }

            /// <summary>
            /// 按键按下抬起命令
            /// </summary>
            private RelayCommand keyUpDown;
            public RelayCommand KeyUpDown
            {
                get
                {
                    return keyUpDown;
                }
                set
                {
                    keyUpDown = value;
                }
            }
            /// <summary>
            /// Acts only while a sub-page is shown, that is, while CurPage is not null. If any
            /// sub-page view model holds a hook, the press is recorded there; the trigger hook wins
            /// over the mod hook, and the mod hook wins over the program hook.
            /// </summary>
            public void KeyUpDown_Execute(object parameter)
            {
                if (this.CurPage != null)
                {
                    Hook hook = null;

                    if (CBKTrigViewModel.Instance.hook != null)
                        hook = CBKTrigViewModel.Instance.hook;
                    else if (CBKModViewModel.Instance.hook != null)
                        hook = CBKModViewModel.Instance.hook;
                    else if (CBKProgViewModel.Instance.hook != null)
                        hook = CBKProgViewModel.Instance.hook;

                    // The parameter is a comma-separated string. The no-hook branch reads only the
                    // first token, so a single token such as 主页 is enough there.
                    string[] s = parameter.ToString().Split(new char[] { ',' });

                    if (hook != null)   // Trigger/Mod/Program 子显示界面
                    {
                        // The hook branch needs at least three numeric tokens, in the form
                        // "state,row,col". For example, "1,2,5" gives state 1, row 2 and col 5.
                        // Non-numeric tokens, values above 255 or fewer tokens make this throw.
                        byte state = Convert.ToByte(s[0]);
                        byte physic_row = Convert.ToByte(s[1]);
                        byte physic_col = Convert.ToByte(s[2]);

                        // 记录按键到FIFO
                        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                        // The type field is written as 0 on each recorded press.
                        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();// 计算延时
                        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = physic_row;
                        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = physic_col;
                        // The write index wraps modulo hook.MAX_PROG_STEP. A write at the last
                        // position MAX_PROG_STEP - 1 is followed by one at 0, which overwrites the
                        // oldest entry.
                        hook.clickKeyboardFIFO.writeAddr++;
                        hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
                    }
                    else
                    {
                        // Uri equality compares values, so freshly built relative Uris match what
                        // was stored. The tip flag changes only when this page and the trigger
                        // view model both show the trigger page.
                        if (this.CurPage == new Uri("UserControl/ComboKeyProg.xaml", UriKind.Relative))
                        {
                            if (CBKTrigViewModel.Instance.CurPage == new Uri("UserControl/ComboKeyProgTrig.xaml", UriKind.Relative))
                            {
                                // Pressing 主页 turns the tip on. Any other key turns it off.
                                if (s[0] == "主页")     // 主页对触发界面没有作用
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
            }

            /// <summary>
            /// 按键单击命令
            /// </summary>
            private RelayCommand keyCmd;
            public RelayCommand KeyCmd
            {
                get
                {
                    return keyCmd;
                }
                set
                {
                    keyCmd = value;
                }
            }

            public ProgKeyboardButton curKey; // 当前按键位置

            /// <summary>
            /// Reacts only on the main page, when CurPage is null. The parameter is expected to be
            /// the clicked ProgKeyboardButton. Clicks that fail the style and selection test leave
            /// curKey unchanged.
            /// </summary>
            public void KeyCmd_Execute(object parameter)
            {
                if (this.CurPage == null)
                {
                    ProgKeyboardButton tmp = parameter as ProgKeyboardButton;

                    // Only a selected key in the Normal style becomes the current key.
                    if (tmp.CurStyle == KeyStyle.Normal && tmp.IsSelected)
                    {
                        curKey = parameter as ProgKeyboardButton;
                    }
                }
            }

            private RelayCommand sourceChanged;
            public RelayCommand SourceChanged
            {
                get
                {
                    return sourceChanged;
                }
                set
                {
                    sourceChanged = value;
                }
            }

            public void SourceChanged_Execute(object parameter)
            {
            }

            /// <summary>
            /// 离开页面时执行的命令
            /// </summary> 
            public override void UnloadedCmd_Execute(object parameter)
            {
                // Clearing CurPage re-enables KeyCmd_Execute and silences KeyUpDown_Execute. The
                // list is rebuilt the next time OPEN runs.
                CBKList.Clear();
                this.CurPage = null;
            }

            /// <summary>
            /// 进入子页面时执行的命令
            /// </summary>
            public override void LoadedCmd_Execute(object parameter)
            {
                // The grid is reallocated on every load. Each Grid child must be a
                // ProgKeyboardButton, because the foreach casts it, and its AppRow and AppCol must
                // be below 6 and 21. Cells with no button stay null, and the grid-walking methods
                // skip them.
                pkb = new ProgKeyboardButton[6, 21];

                foreach (ProgKeyboardButton b in (parameter as Grid).Children)
                {
                    pkb[b.AppRow, b.AppCol] = b;
                }

                // 只有进入综合按键页面才会重新显示。否则按键编辑区将隐藏
                Show();

                // Runs the OPEN case of PageCmd_Execute after the editor is made visible.
                PageCmd.Execute("OPEN");
            }

            /// <summary>
            /// 子功能执行过程中判断是否继续执行给按钮用的，如果可以执行按钮会是Enable状态，不能执行
            /// ，按钮会是Disable状态。
            /// PageCmd的Can_execut方法永远返回true就可以让按钮永远可用。
            /// </summary>
            public override bool PageCmd_CanExecute(object parameter)
            {
                return true;
            }

            /// <summary>
            /// 子页面切换命令，参数为ComboKeyProgPageCmd名称
            /// </summary>
            public override void PageCmd_Execute(object parameter)
            {
                ComboKeyProgPageCmd pcmd;
                bool b;
                MainWindowViewModel m;
                int e;

                // Parsing ignores case, so "open" works too. A non-string parameter fails the
                // cast, and an unknown name makes Enum.Parse throw ArgumentException.
                pcmd = (ComboKeyProgPageCmd)Enum.Parse(typeof(ComboKeyProgPageCmd), (string)parameter, true);

                switch (pcmd)
                {
                    case ComboKeyProgPageCmd.OPEN:
                        // Resetting the pending-edit index here means a following ADD starts
                        // without a slot chosen by an earlier CHANGE.
                        new_cbk_index = -1;
                        UpdateCBKList();
                        // The page thread is created only on the first OPEN. Later opens reuse
                        // tPage and only signal it again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        // Setting mre lets any thread waiting on it continue. CLOSE resets it.
                        this.mre.Set(); // active page thread
                        newTaskID++;
                        IsEnabled = true;

                        break;
                    case ComboKeyProgPageCmd.ADD: // 添加综合按键

                        // 关闭综合按键触发界面
                        CBKTrigViewModel.Instance.CurPage = null;
                        // Setting CurPage switches key handling: KeyUpDown_Execute becomes active
                        // and KeyCmd_Execute stops reacting until SUB_CLOSE_OVER or an unload
                        // clears CurPage.
                        this.CurPage = new Uri("UserControl/ComboKeyProgTrig.xaml", UriKind.Relative);
                        Hide();
                        break;
                    case ComboKeyProgPageCmd.DEL: // 删除综合按键
                        // Deletion keeps the used slots packed at the front, which UpdateCBKList
                        // needs because it scans only the first key_cnt slots. For example, with 4
                        // entries and entry 1 selected, slot 1 takes a clone of slot 2 and slot 2
                        // takes a clone of slot 3. Slot 3 is then reset.
                        if (CBKList.Count > 0 && CBKListSelectIndex >= 0)
                        {
                            // Captured before CBK_Remove rebuilds the list. This way the device
                            // record carries the position the user selected, even if the selection
                            // changes during the rebuild.
                            byte index = (byte)CBKListSelectIndex;

                            if (CBKListSelectIndex == CBKList.Count - 1)    // 选中最后一项
                            {
                                CBK_Remove((byte)(CBKListSelectIndex));
                            }
                            else  // 选中中间项
                            {
                                // Only indexes from the selection up to Count - 2 are shifted.
                                // Cloning keeps neighbouring slots from sharing one object.
                                for (int i = 0; i < CBKList.Count; i++)
                                {
                                    if ((i >= CBKListSelectIndex) && (i < CBKList.Count - 1))   // 进行左移操作
                                    {
                                        NavigationViewModel.Instance.cbkProg.key[i] = NavigationViewModel.Instance.cbkProg.key[i + 1].Clone();
                                    }
                                }

                                // After the shift the last slot holds a duplicate of its
                                // neighbour, so resetting it finishes the removal.
                                CBK_Remove((byte)(CBKList.Count - 1));
                            }

                            // Queues the removal record only when a device is connected.
                            cbk_remove_cmd(index);

                        }

                        break;
                    case ComboKeyProgPageCmd.CHANGE: // 修改综合按键
                        if (CBKList.Count > 0 && CBKListSelectIndex >= 0)
                        {
                            // The selected slot is remembered before the trigger sub-page opens,
                            // so the edit targets that slot.
                            new_cbk_index = (byte)CBKListSelectIndex;

                            // 关闭综合按键触发界面
                            CBKTrigViewModel.Instance.CurPage = null;
                            this.CurPage = new Uri("UserControl/ComboKeyProgTrig.xaml", UriKind.Relative);
                            Hide();
                        }
                        break;
                    case ComboKeyProgPageCmd.IMPORT: // 导入数据
                        {
                            m = MainWindowViewModel.Instance;
                            // For example, a level of 0 drops to -1 while the dialog is open. A
                            // cancel or a failed load brings it back to 0. A starting level of 2
                            // drops to 1 and stays there on cancel, because each restore requires
                            // a negative level.
                            e = m.EnabledLevel;
                            // The level is lowered for the duration of the dialog. It is raised
                            // again only when the import fails, is cancelled or no keyboard is
                            // connected. On success with a keyboard it stays lowered.
                            m.EnabledLevel = e - 1;

                            Microsoft.Win32.OpenFileDialog fileOpener = new Microsoft.Win32.OpenFileDialog();
                            // The filter string comes from the language resources under the
                            // BinFileType key.
                            fileOpener.Filter = LanguageControl.Instance.Resources["BinFileType"] as String;

                            if (fileOpener.ShowDialog() == true)
                            {
                                // On a failed load the method returns at once, so the list and the
                                // device are left as they were.
                                if (NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.CBK_M1, fileOpener.FileName) == false)
                                {
                                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                    {
                                        m = MainWindowViewModel.Instance;
                                        e = m.EnabledLevel;
                                        m.EnabledLevel = e + 1;
                                    }
                                    return;
                                }

                                NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, false, null);

                                // The list is rebuilt from the freshly loaded slot memory.
                                UpdateCBKList();

                                // With a device connected, fifo_reset queues a record and the
                                // level stays lowered. Without one, the level is restored under
                                // the same negative-level rule.
                                if (NavigationViewModel.Instance.conn_index != -1)
                                {
                                    fifo_reset();
                                }
                                else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                {
                                    m = MainWindowViewModel.Instance;
                                    e = m.EnabledLevel;
                                    m.EnabledLevel = e + 1;
                                }
                            }
                            else
                            {
                                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                {
                                    m = MainWindowViewModel.Instance;
                                    e = m.EnabledLevel;
                                    m.EnabledLevel = e + 1;
                                }
                            }
                        }
                        break;
                    case ComboKeyProgPageCmd.EXPORT: // 导出数据
                        {
                            // Export changes no state. It does not touch EnabledLevel and writes
                            // only when the dialog is confirmed.
                            Microsoft.Win32.SaveFileDialog fileCreator = new Microsoft.Win32.SaveFileDialog();
                            fileCreator.Filter = LanguageControl.Instance.Resources["BinFileType"] as String;

                            b = fileCreator.ShowDialog() == true;

                            if (b == true)
                            {
                                NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, true, fileCreator.FileName);
                            }
                        }
                        break;
                    case ComboKeyProgPageCmd.CLEAR: // 清空数据
                        // All 32 slots are reset, the same fixed count that UpdateCntStep scans.
                        // The totals are recomputed before the list is rebuilt, so UpdateCBKList
                        // reads the new key_cnt.
                        for (byte i = 0; i < 32; i++)
                        {
                            CBK_Reset(i);
                        }

                        UpdateCntStep();
                        UpdateCBKList();

                        // Queues the clear record and lowers EnabledLevel, with no check of
                        // conn_index here.
                        cbk_clear_cmd();

                        break;
                    case ComboKeyProgPageCmd.CLOSE:
                        // Resetting mre makes a thread that waits on it block until the next OPEN.
                        this.mre.Reset();  // inactive page thread
                        IsEnabled = false;
                        break;
                    case ComboKeyProgPageCmd.SUB_CLOSE_OVER:
                        // Returning from a sub-page clears CurPage so main-page clicks work again,
                        // and shows the editor. The list is not rebuilt here.
                        this.CurPage = null;
                        Show();
                        break;
                    default:
                        break;
                }
            }

            /// <summary>
            /// 更新界面修改
            /// </summary>
            private void CBKList_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Only IsActived changes are forwarded. The item's Index, which is its position in
                // the list, is sent as the slot byte together with the new flag.
                if (e.PropertyName == "IsActived")
                {
                    CBK_cmd((byte)((ComboKey)sender).Index, ((ComboKey)sender).IsActived);
                }
            }

            // 显示编辑器
            private void Show()
            {
                // Show and Hide assign only when the state differs, which avoids redundant change
                // notifications.
                if (EditorVisible != Visibility.Visible)
                {
                    EditorVisible = Visibility.Visible;
                }
            }
            // 隐藏编辑器
            private void Hide()
            {
                if (EditorVisible == Visibility.Visible)
                {
                    EditorVisible = Visibility.Hidden;
                }
            }

            /// <summary>
            /// 键盘按键控件表
            /// </summary>
            public ProgKeyboardButton[,] pkb;

            /// <summary>
            /// Walks the whole 6 by 21 grid. It needs pkb to have been filled by LoadedCmd_Execute,
            /// or the grid is null.
            /// </summary>
            public void KeyDownClear()
            {
                for (int row = 0; row < 6; row++)
                {
                    for (int col = 0; col < 21; col++)
                    {
                        if (pkb[row, col] != null)
                            pkb[row, col].IsKeyDown = false;
                    }
                }
            }

            /// <summary>
            /// Hides every trigger flag. Call it before TrigFlagInit, because TrigFlagInit only
            /// sets flags and never clears old ones.
            /// </summary>
            public void TrigFlagClear()
            {
                for (int row = 0; row < 6; row++)
                {
                    for (int col = 0; col < 21; col++)
                    {
                        if (pkb[row, col] != null)
                            pkb[row, col].ProgFlagVisible = false;
                    }
                }
            }

            /// <summary>
            /// trig_key holds five row bitmasks. Each of the 16 columns is tested against
            /// KeyList.ScanValueList[j], and a column counts as set only when all of that mask's
            /// bits are present. A match is mapped in place from physical to app coordinates before
            /// the flag is shown. For example, a hit in row 2, column 4 flags the button at the
            /// mapped position of (2, 4).
            /// </summary>
            public void TrigFlagInit(ComboKey cbk)
            {
                byte phy_row = 0, phy_col = 0;

                for (int i = 0; i < 5; i++)
                {
                    for (int j = 0; j < 16; j++)
                    {
                        if ((cbk.trig_key[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
                        {
                            phy_row = (byte)i;
                            phy_col = (byte)j;
                            KeyList.PhyToAppIndex(ref phy_row, ref phy_col);

                            if (pkb[phy_row, phy_col] != null)
                                pkb[phy_row, phy_col].ProgFlagVisible = true;
                        }
                    }
                }
            }

            /// <summary>
            /// 综合按键数据初始化函数
            /// </summary>

            ////////////////////////////////////// 复位单个符合按键 /////////////////////////////////////// 
            public void CBK_TrigReset(byte index)
            {
                // Zeroes all five trigger row masks of the slot.
                for (int i = 0; i < 5; i++)
                    NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] = 0;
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
            /// This is the only reset that checks the slot and its prog part for null. The step
            /// count becomes 0, so UpdateCntStep adds nothing for this slot, and rollDelay is set
            /// back to 30.
            /// </summary>
            public void CBK_ProgReset(byte index)
            {
                if ((NavigationViewModel.Instance.cbkProg.key[index] != null) && (NavigationViewModel.Instance.cbkProg.key[index].prog != null))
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
                // The media part is set to index 1 and data 0.
                NavigationViewModel.Instance.cbkProg.key[index].media.index = 1;
                NavigationViewModel.Instance.cbkProg.key[index].media.data = 0;
            }

            public void CBK_Reset(byte index)
            {
                // A reset slot falls back to MOD mode, so UpdateCntStep no longer counts its
                // program steps.
                NavigationViewModel.Instance.cbkProg.key[index].mode = KEY_MODE.MOD;
                CBK_TrigReset(index);
                CBK_ModReset(index);
                CBK_ProgReset(index);
                CBK_MediaReset(index);
            }

            public void CBK_Remove(byte index)
            {
                // Only indexes below the current key_cnt are reset. After a reset the counts and
                // the list are rebuilt in that order. Any other index shows the localized
                // CBK_DelErrStr message.
                if (index < NavigationViewModel.Instance.cbkProg.key_cnt)
                {
                    CBK_Reset(index);
                    UpdateCntStep();
                    UpdateCBKList();
                }
                else
                {
                    MessageBox.Show((String)LanguageControl.Instance.Resources["CBK_DelErrStr"]);
                }
            }

            /// <summary>
            /// Total Key
            /// </summary>
            public ushort UpdateCntStep()
            {
                // Scans all 32 slots, counts the used ones and adds up prog.step only for slots in
                // PROG mode. For example, with slot 0 in PROG mode at 5 steps and slot 1 in MOD
                // mode, key_cnt becomes 2 and allStep becomes 5. Both totals are written back to
                // cbkProg, and allStep is returned.
                ushort allStep = 0;
                byte key_cnt = 0;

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
            /// Scans slots 0 to key_cnt - 1 and gives each listed item its list position as Index.
            /// For example, with key_cnt 3 and slot 1 unused, slots 0 and 2 are listed with Index 0
            /// and 1. Each new item is subscribed to CBKList_PropertyChanged.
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
                            CBKList[CBKList.Count - 1].PropertyChanged += CBKList_PropertyChanged;
                        }
                    }
                }
            }

            /// <summary>
            /// Writes one record into the connected device's send ring at writeAddr, with three
            /// fixed header bytes, byte 6 as the slot and byte 7 as 1 for active or 0 for inactive.
            /// EnabledLevel is lowered first. The method indexes fastConnList by conn_index
            /// directly.
            /// </summary>
            private void CBK_cmd(byte a, bool b)
            {
                MainWindowViewModel m = MainWindowViewModel.Instance;
                int e = m.EnabledLevel;
                m.EnabledLevel = e - 1;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0xD;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = a;

                if (b == true)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 0x1;
                }
                else
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 0x0;
                }
                // The ring index wraps modulo 512. A record written at 511 is followed by one at
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

            /// <summary>
            /// Does nothing while conn_index is -1. Otherwise it recounts the slots and queues a
            /// record. Bytes 3 and 4 hold the step total low byte first; for example, 300 (0x012C)
            /// becomes 0x2C and then 0x01. Byte 5 holds the new key count and byte 6 the removed
            /// position.
            /// </summary>
            public void cbk_remove_cmd(byte a)
            {
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    MainWindowViewModel m = MainWindowViewModel.Instance;
                    int e = m.EnabledLevel;
                    m.EnabledLevel = e - 1;

                    ushort sendStep = UpdateCntStep();  // 统计总步骤数

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0xD;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)sendStep;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(sendStep >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 4;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = a;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                }
            }

            /// <summary>
            /// Queues a record made of three header bytes only. EnabledLevel is left alone, because
            /// the import path has already lowered it.
            /// </summary>
            private void fifo_reset()
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0xD;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 6;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

            /// <summary>
            /// Like fifo_reset, but with a different third byte. It also lowers EnabledLevel before
            /// writing.
            /// </summary>
            private void cbk_clear_cmd()
            {
                MainWindowViewModel m = MainWindowViewModel.Instance;
                int e = m.EnabledLevel;
                m.EnabledLevel = e - 1;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0xD;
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
}
