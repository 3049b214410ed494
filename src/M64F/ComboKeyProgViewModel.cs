/*
 * Runs the combo-key list page by keeping the bindable CBKList in step with the shared 32-slot
 * combo-key table held in NavigationViewModel.Instance.cbkProg, and by handling the page commands.
 * ADD and CHANGE open an editor sub-page by setting CurPage and hiding the right-hand editor, and
 * SUB_CLOSE_OVER brings the editor back. While a sub-page is open, on-screen key presses go into a
 * hook's ring buffer; otherwise, clicks pick the current key. Device updates are queued as rows in
 * the connected HID device's 512-row send ring, with EnabledLevel lowered first. LoadedCmd must
 * run before the key-grid helpers, because it fills the 6x21 pkb grid.
 */
using RenraDex.UserControl;
using Helpers;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.M64F
{
    public class ComboKeyProgViewModel : ViewModelBase
    {
        #region 单列类

        /// <summary>
        /// Created lazily by the Instance getter on first read, and the setter can replace it. OPEN
        /// resets new_cbk_index through Instance, so that reset reaches whichever object is the
        /// singleton at that moment.
        /// </summary>
        private static ComboKeyProgViewModel instance = null;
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

        #endregion

        #region 属性

        /// <summary>
        /// Rebuilt only by UpdateCBKList. Each entry's position is its Index, and under the packing
        /// rule kept by DEL it is also its slot in cbkProg.key.
        /// </summary>
        private ObservableCollection<ComboKey> cbkList = new ObservableCollection<ComboKey> { };
        public ObservableCollection<ComboKey> CBKList
        {
            get
            {
                return cbkList;
            }

            set
            {
                cbkList = value;
                NotifyPropertyChanged("CBKList");
            }
        }

        private OpenFileDialog openFileDialog = new OpenFileDialog();
        /// <summary>
        /// -1 means no row is selected. DEL and CHANGE do nothing unless it is 0 or more, and they
        /// narrow it to a byte, which is enough for 32 slots.
        /// </summary>
        private int cbk_selectIndex = -1;
        public int CBKListSelectIndex
        {
            get
            {
                return cbk_selectIndex;
            }

            set
            {
                cbk_selectIndex = value;
                NotifyPropertyChanged("CBKListSelectIndex");
            }
        }

        private Visibility visible = Visibility.Visible;
        public Visibility EditorVisible
        {
            get
            {
                return visible;
            }

            set
            {
                visible = value;
                NotifyPropertyChanged("EditorVisible");
            }
        }

        /// <summary>
        /// When FnAltSwap is true, FnMargin and AltMargin trade these two values; for example,
        /// FnMargin then has Left 481 instead of 528. Each getter reads the flag again every time
        /// it is called.
        /// </summary>
        private Thickness fnMargin = new Thickness { Left = 528, Top = 237, Right = 0, Bottom = 0 };
        private Thickness altMargin = new Thickness { Left = 481, Top = 237, Right = 0, Bottom = 0 };
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap)
                {
                    return altMargin;
                }
                else
                {
                    return fnMargin;
                }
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
                else
                {
                    return altMargin;
                }
            }
        }

        private RelayCommand keyUpDown;
        public RelayCommand KeyUpDown
        {
            get { return keyUpDown; }
            set { keyUpDown = value; }
        }

        private RelayCommand keyCmd;
        public RelayCommand KeyCmd
        {
            get { return keyCmd; }
            set { keyCmd = value; }
        }

        private RelayCommand sourceChanged;
        public RelayCommand SourceChanged
        {
            get { return sourceChanged; }
            set { sourceChanged = value; }
        }

        #endregion

        #region 构造函数

        /// <summary>
        /// Only KeyUpDown and KeyCmd are given handlers here. The page commands are handled through
        /// the PageCmd_Execute override.
        /// </summary>
        public ComboKeyProgViewModel()
        {
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
            KeyCmd = new RelayCommand(KeyCmd_Execute);
        }

        #endregion

        #region 新的业务

        /// <summary>
        /// Set by KeyCmd_Execute to the last clicked button that is in Normal style and selected.
        /// </summary>
        public ProgKeyboardButton curKey;
        /// <summary>
        /// Indexed [AppRow, AppCol] with bounds 6 by 21. Cells that no button claims stay null, so
        /// every loop over the grid checks for null.
        /// </summary>
        public ProgKeyboardButton[,] pkb;
        /// <summary>
        /// OPEN sets this to -1, and CHANGE sets it to the selected row's position before it opens
        /// the editor sub-page.
        /// </summary>
        public int new_cbk_index = -1;

        /// <summary>
        /// Expects the parameter text to be "flag,row,col". The hook is taken from the trig, mod
        /// and prog view models in that order, and the first one that is not null wins. With a
        /// hook, the press is recorded; without one, and only while the trig sub-page is shown
        /// inside this page, the flag text just toggles the tip.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            // Key events are only processed while a sub-page is open. KeyCmd_Execute uses the
            // opposite test.
            if (CurPage == null)
                return;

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

            // The parameter must be non-null and have at least three fields. Each field must parse
            // to 0-255, or Convert.ToByte throws; for example, "256" raises an overflow.
            string[] st = parameter.ToString().Split(',');
            if (hook != null)
            {
                byte flag = Convert.ToByte(st[0]);
                byte row = Convert.ToByte(st[1]);
                byte col = Convert.ToByte(st[2]);

                // All fields of the slot at writeAddr are filled before writeAddr moves on. The
                // delay comes from the hook's progTim timer.
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = flag;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;
                hook.clickKeyboardFIFO.writeAddr++;
                // Wraps the write position around the ring, so a write at MAX_PROG_STEP - 1 is
                // followed by a write at 0.
                hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;

            }
            else if (CurPage == new Uri("UserControl/ComboKeyProgPage.xaml", UriKind.Relative))
            {
                // Uri overloads ==, so a freshly built Uri compares by value against the stored
                // one.
                if (CBKTrigViewModel.Instance.CurPage == new Uri("UserControl/ComboKeyTrigPage.xaml", UriKind.Relative))
                {
                    // A first field of exactly "30" shows the tip, and any other flag hides it.
                    if (st[0] == "30")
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
        /// Does nothing while a sub-page is open. The parameter must be a ProgKeyboardButton: any
        /// other value makes the as-cast yield null, and reading CurStyle then throws.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (CurPage != null)
                return;

            ProgKeyboardButton tempBtn = parameter as ProgKeyboardButton;
            if (tempBtn.CurStyle == KeyStyle.Normal && tempBtn.IsSelected)
            {
                curKey = tempBtn;
            }
        }

        public void SourceChanged_Execute(object parameter)
        {

        }


        /// <summary>
        /// Clearing CurPage on unload means the next load starts in list mode, with the editor
        /// shown by LoadedCmd.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            CBKList.Clear();
            CurPage = null;
        }

        /// <summary>
        /// The parameter must be a Grid whose children are all ProgKeyboardButton, or the foreach
        /// cast throws. AppRow must be 0-5 and AppCol 0-20. If two buttons share a cell, the later
        /// one replaces the earlier.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            pkb = new ProgKeyboardButton[6, 21];

            foreach (ProgKeyboardButton tempPKB in (parameter as Grid).Children)
            {
                pkb[tempPKB.AppRow, tempPKB.AppCol] = tempPKB;
            }

            EditorShow();

            // "Open" matches ComboKeyProgPageCmd.OPEN because PageCmd_Execute parses without
            // regard to case.
            PageCmd.Execute("Open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {

            // The parse ignores case. An unknown name throws ArgumentException, and a null
            // parameter throws ArgumentNullException.
            ComboKeyProgPageCmd cmd = (ComboKeyProgPageCmd)Enum.Parse(typeof(ComboKeyProgPageCmd),
                                        (string)parameter, true);
            switch (cmd)
            {
                case ComboKeyProgPageCmd.OPEN:
                    {
                        // Resets the index through the singleton, which marks that no existing
                        // entry is being changed.
                        Instance.new_cbk_index = -1;

                        UpdateCBKList();

                        // PageThreadInit runs only on the first OPEN. Later OPENs only call Set on
                        // mre, the counterpart of Reset in CLOSE.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }

                        mre.Set();

                        newTaskID++;

                        IsEnabled = true;
                    }
                    break;
                case ComboKeyProgPageCmd.ADD:
                    {
                        // Clears the trig view model's page before this page opens its own
                        // sub-page, so KeyUpDown does not take the trig-page branch early.
                        CBKTrigViewModel.Instance.CurPage = null;
                        CurPage = new Uri("UserControl/ComboKeyProgPage.xaml", UriKind.Relative);
                        EditorClose();
                    }
                    break;
                // DEL needs the used slots packed at the front, so that a list position equals a
                // slot index. For example, with key_cnt 4 and row 1 selected, key[2] is cloned
                // into key[1] and key[3] into key[2], then slot 3 is reset and the table is
                // counted again. The device is told that index 1 was removed.
                case ComboKeyProgPageCmd.DEL:
                    {
                        if (CBKList.Count > 0 && CBKListSelectIndex >= 0)
                        {
                            // Taken before CBK_Remove rebuilds CBKList, so the message to the
                            // device carries the row that the user picked.
                            byte index = (byte)CBKListSelectIndex;

                            if (CBKListSelectIndex == CBKList.Count - 1)
                            {
                                //最后一个content，直接删除
                                CBK_Remove((byte)CBKListSelectIndex);
                            }
                            else
                            {
                                //不是最后一个，把后面的组合键element向前挪，把最后一个组合键删除
                                for (int i = 0; i < CBKList.Count; i++)
                                {
                                    // The test limits copying to rows from the selected one up to
                                    // the one before last, so each entry moves down by one.
                                    if (i >= CBKListSelectIndex && i < CBKList.Count - 1)
                                    {
                                        NavigationViewModel.Instance.cbkProg.key[i] = NavigationViewModel.Instance.cbkProg.key[i + 1].Clone();
                                    }
                                }
                                CBK_Remove((byte)(CBKList.Count - 1));
                            }

                            cbk_remove_cmd(index);

                        }
                    }
                    break;
                case ComboKeyProgPageCmd.CHANGE:
                    {
                        if (CBKList.Count > 0 && CBKListSelectIndex >= 0)
                        {
                            // Stores the row that the editor sub-page will work on, and then opens
                            // that sub-page the same way ADD does.
                            new_cbk_index = (byte)CBKListSelectIndex;
                            CBKTrigViewModel.Instance.CurPage = null;
                            CurPage = new Uri("UserControl/ComboKeyProgPage.xaml", UriKind.Relative);
                            EditorClose();
                        }
                    }
                    break;
                case ComboKeyProgPageCmd.IMPORT:
                    {
                        //先暂时 禁止 等待 ，

                        MainWindowViewModel.Instance.EnabledLevel--;

                        OpenFileDialog ofd = new OpenFileDialog();
                        ofd.Filter = "bin文件|*.bin";
                        if (ofd.ShowDialog() == true)
                        {
                            // Loads the chosen file into the CBK_M1 memory area. If this returns
                            // false, nothing else happens.
                            if (NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.CBK_M1, ofd.FileName) == false)
                            {
                                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                {
                                    MainWindowViewModel.Instance.EnabledLevel++;
                                }
                                return;
                            }
                            // Called with false and no path before the list is rebuilt from the
                            // table that was just loaded.
                            NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, false, null);

                            UpdateCBKList();

                            if (NavigationViewModel.Instance.conn_index != -1)
                            {
                                cbk_import_cmd();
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
                        SaveFileDialog ofd = new SaveFileDialog();
                        ofd.Filter = "bin文件|*.bin";
                        if (ofd.ShowDialog() == true)
                        {
                            // Writes the CBK_M1 area to the chosen path. EXPORT does not change
                            // EnabledLevel.
                            NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, true, ofd.FileName);
                        }

                    }
                    break;
                case ComboKeyProgPageCmd.CLEAR:
                    {
                        // Resets all 32 slots, which matches the 32 slots scanned by
                        // UpdateCntStep. The count is then taken again before the list is rebuilt,
                        // and the clear message is sent last.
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
                        // Pairs with mre.Set in OPEN and marks the page as disabled.
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
                case ComboKeyProgPageCmd.SUB_CLOSE_OVER:
                    {
                        // Called when the editor sub-page is done. Clearing CurPage turns KeyCmd
                        // back on and makes KeyUpDown ignore events, and the editor panel is shown
                        // again.
                        CurPage = null;
                        EditorShow();
                    }
                    break;
            }
        }


        #endregion

        #region 业务

        #region 右侧编辑框显示和隐藏方法

        /// <summary>
        /// The guard means EditorVisible's change notification fires only on a real change.
        /// </summary>
        private void EditorShow()
        {
            if (EditorVisible != Visibility.Visible)
            {
                EditorVisible = Visibility.Visible;
            }
        }

        private void EditorClose()
        {
            if (EditorVisible == Visibility.Visible)
            {
                // Hidden, not Collapsed, so the editor keeps its layout space while a sub-page is
                // open.
                EditorVisible = Visibility.Hidden;
            }
        }
        #endregion

        #region 按键状态方法

        /// <summary>
        /// pkb must already be built by LoadedCmd. The loop bounds match its 6 by 21 size, and
        /// empty cells are skipped.
        /// </summary>
        public void KeyDownClear()
        {
            for (int row = 0; row < 6; row++)
            {
                for (int col = 0; col < 21; col++)
                {
                    if (pkb[row, col] != null)
                    {
                        pkb[row, col].IsKeyDown = false;
                    }
                }
            }
        }

        public void TrigFlagClear()
        {
            for (int row = 0; row < 6; row++)
            {
                for (int col = 0; col < 21; col++)
                {
                    if (pkb[row, col] != null)
                    {
                        pkb[row, col].ProgFlagVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Each of the five trig_key entries is a bit mask for physical row i. A key at column j
        /// counts as a trigger only when every bit of ScanValueList[j] is set. Each hit is mapped
        /// from physical (i, j) to grid coordinates before its flag is shown; for example, if
        /// trig_key[2] holds ScanValueList[5]'s bits, physical (2,5) is converted.
        /// </summary>
        public void TrigFlagInit(ComboKey cbk)
        {
            byte row = 0;
            byte col = 0;

            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 14; j++)
                {
                    if ((cbk.trig_key[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
                    {
                        // Set again on every hit, because PhyToAppIndex rewrites row and col
                        // through ref.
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


        #endregion

        #region 组合键数据 重置 更新 方法

        /// <summary>
        /// Sets all five trigger entries of the slot to zero. This reset, along with the mod and
        /// media resets, needs key[index] and its parts to be non-null.
        /// </summary>
        public void CBK_TrigReset(byte index)
        {
            for (int i = 0; i < 5; i++)
            {
                NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] = 0x00;
            }
        }

        public void CBK_ModReset(byte index)
        {
            NavigationViewModel.Instance.cbkProg.key[index].mod.interval = 0;
            NavigationViewModel.Instance.cbkProg.key[index].mod.mode = 0;
            NavigationViewModel.Instance.cbkProg.key[index].mod.keyCol = 0x00;
            NavigationViewModel.Instance.cbkProg.key[index].mod.keyRow = 0x00;
            NavigationViewModel.Instance.cbkProg.key[index].mod.mouseButton = 00;
            NavigationViewModel.Instance.cbkProg.key[index].mod.mouseWheel = 0;
            NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX = 0;
            NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY = 0;
            NavigationViewModel.Instance.cbkProg.key[index].mod.type = 0x00;
        }


        /// <summary>
        /// This is the only reset that checks for null. It sets step to 0, so UpdateCntStep counts
        /// nothing for the slot, and it drops the per-step arrays by setting them to null.
        /// </summary>
        public void CBK_ProgReset(byte index)
        {
            if (NavigationViewModel.Instance.cbkProg.key[index] != null && NavigationViewModel.Instance.cbkProg.key[index].prog != null)
            {
                NavigationViewModel.Instance.cbkProg.key[index].prog.isRoll = 0x00;
                NavigationViewModel.Instance.cbkProg.key[index].prog.isComboMode = 0x00;
                NavigationViewModel.Instance.cbkProg.key[index].prog.rollDelay = 30;
                NavigationViewModel.Instance.cbkProg.key[index].prog.step = 0x00;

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
            NavigationViewModel.Instance.cbkProg.key[index].media.index = 0x01;
            NavigationViewModel.Instance.cbkProg.key[index].media.data = 0x00;

        }

        /// <summary>
        /// The slot goes back to MOD mode with every part reset. This is used both by DEL on the
        /// last used slot and by CLEAR on all 32 slots.
        /// </summary>
        public void CBK_Reset(byte index)
        {
            NavigationViewModel.Instance.cbkProg.key[index].mode = KEY_MODE.MOD;

            CBK_TrigReset(index);
            CBK_ModReset(index);
            CBK_ProgReset(index);
            CBK_MediaReset(index);
        }

        #region 组合键数据 增加 减少 方法


        /// <summary>
        /// Only indexes below key_cnt are accepted; anything else shows a message and changes
        /// nothing. After the reset, the count and the list are rebuilt so that they leave out the
        /// slot.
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
                MessageBox.Show("索引无效");
            }

        }

        /// <summary>
        /// Scans all 32 slots. It counts every slot with IsUsed, and it sums step only over the
        /// PROG slots among them. For example, used slots holding PROG with step 5, MOD, and PROG
        /// with step 3 give key_cnt 3 and allStep 8, which is also returned.
        /// </summary>
        public ushort UpdateCntStep()
        {
            ushort stepCnt = 0;
            byte cnt = 0;
            for (int i = 0; i < 32; i++)
            {
                if (NavigationViewModel.Instance.cbkProg.key[i].IsUsed)
                {
                    cnt++;
                    if (NavigationViewModel.Instance.cbkProg.key[i].mode == KEY_MODE.PROG)
                    {
                        stepCnt += NavigationViewModel.Instance.cbkProg.key[i].prog.step;
                    }
                }
            }
            NavigationViewModel.Instance.cbkProg.key_cnt = cnt;
            NavigationViewModel.Instance.cbkProg.allStep = stepCnt;

            return stepCnt;
        }

        #endregion


        #region 更新组合键的ViewModel


        public void UpdateCBKList()
        {
            if (CBKList != null)
            {
                CBKList.Clear();
                // Reads only the first key_cnt slots. This matches every used slot only while the
                // used slots stay packed at the front.
                for (int i = 0; i < NavigationViewModel.Instance.cbkProg.key_cnt; i++)
                {
                    if (NavigationViewModel.Instance.cbkProg.key[i].IsUsed)
                    {
                        // Index is set to the position in the list, which is later sent to the
                        // device as the slot number.
                        CBKList.Add(new ComboKey(
                                            NavigationViewModel.Instance.cbkProg.key[i].trig_key,
                                            CBKList.Count,
                                            NavigationViewModel.Instance.cbkProg.key[i].mode,
                                            NavigationViewModel.Instance.cbkProg.key[i].mod,
                                            NavigationViewModel.Instance.cbkProg.key[i].prog,
                                            NavigationViewModel.Instance.cbkProg.key[i].media
                                            )
                                   );
                        // Subscribes each new entry, so that toggling its IsActived sends a
                        // message to the device.
                        CBKList[CBKList.Count - 1].PropertyChanged += NewCBK_PropertyChanged;
                    }
                }
            }
        }



        #endregion

        #endregion

        #region 定制自定义的属性事件

        /// <summary>
        /// Reacts only to IsActived changes. The sender must be a ComboKey, and its Index is
        /// narrowed to a byte.
        /// </summary>
        private void NewCBK_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsActived")
            {
                IsActived((byte)(sender as ComboKey).Index, (sender as ComboKey).IsActived);
            }
        }


        #endregion

        #endregion

        #region 组合键新的消息协议

        /// <summary>
        /// Writes one row at the send ring's write position. Bytes 0-2 hold fixed values, byte 6
        /// holds the slot index, and byte 7 holds 1 for on or 0 for off. The ring then advances
        /// modulo 512. conn_index must select an entry in fastConnList.
        /// </summary>
        private void IsActived(byte index, bool ison)
        {
            MainWindowViewModel.Instance.EnabledLevel--;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x00] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x01] = 0x0D;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x02] = 0x03;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x06] = index;
            if (ison == true)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x07] = 0x01;
            }
            else
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x07] = 0x00;
            }
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Queues a message only while a device is connected. Its content is the step total
        /// recomputed here, split low byte first, along with the new key_cnt and the removed index.
        /// </summary>
        public void cbk_remove_cmd(byte index)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                ushort step = UpdateCntStep();

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x00] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x01] = 0x0D;
                // Splits the 16-bit total low byte first; for example, 300 (0x012C) gives 0x2C in
                // byte 3 and 0x01 in byte 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x03] = (byte)(step & 0x00ff);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x04] = (byte)((step & 0xff00) >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x02] = 0x04;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x05] = NavigationViewModel.Instance.cbkProg.key_cnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x06] = index;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Queues a single row with only its first three bytes set. conn_index must select a
        /// connected device when CLEAR runs.
        /// </summary>
        private void cbk_clear_cmd()
        {
            MainWindowViewModel.Instance.EnabledLevel--;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x00] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x01] = 0x0D;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x02] = 0x08;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Same row shape as the clear message but with a different value in byte 2. It does not
        /// change EnabledLevel, because IMPORT has already lowered it.
        /// </summary>
        private void cbk_import_cmd()
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x00] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x01] = 0x0D;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x02] = 0x06;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        #endregion

        #region 界面线程

        /// <summary>
        /// Overrides the page-thread procedure that OPEN sets up through PageThreadInit. When
        /// conn_index is -1 (no device), it returns at once.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index == -1)
            {
                return;
            }
        }

        #endregion

    }
}
