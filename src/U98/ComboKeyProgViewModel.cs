/*
 * Runs the U98 keyboard's combo-key list page as a singleton view model. Its observable list
 * mirrors the used entries of the shared NavigationViewModel.Instance.cbkProg.key table, and its
 * page commands add, change, delete, clear, import and export those entries. Edits go into cbkProg
 * first. UpdateCntStep then recounts key_cnt and allStep, UpdateCBKList rebuilds the list, and
 * short records are queued into the connected device's 512-row sendBuf ring. Key presses from the
 * on-screen keyboard either feed a Hook FIFO while another editor records or toggle a tip.
 * LoadedCmd_Execute must run before the pkb helpers, which index that array.
 */
using RenraDex.UserControl;
using Helpers;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.U98 {

    public class ComboKeyProgViewModel : ViewModelBase {

        private static ComboKeyProgViewModel instance;
        /// <summary>
        /// The getter creates the instance on first read. The setter replaces it, so later reads
        /// return whatever was last assigned, or a fresh instance if null was assigned.
        /// </summary>
        public static ComboKeyProgViewModel Instance {

            get {
                if (instance == null) {
                    instance = new ComboKeyProgViewModel();
                }
                return instance;
            }

            set { instance = value; }
        }

        #region 变量定义与初始化
        /// <summary>
        /// Holds ComboKey wrappers built by UpdateCBKList. Each wrapper's Index is its position in
        /// this list, not its slot number in cbkProg.key.
        /// </summary>
        private ObservableCollection<ComboKey> cbkList = new ObservableCollection<ComboKey>();
        private OpenFileDialog openFileDialog = new OpenFileDialog();
        /// <summary>
        /// -1 means nothing is selected. DEL and CHANGE act only when this is 0 or more and the
        /// list is not empty.
        /// </summary>
        private int cbkListSelectIndex = -1;
        private Visibility editorVisible;
        /// <summary>
        /// Set by KeyCmd_Execute to the last selected Normal-style button clicked while no editor
        /// page is open.
        /// </summary>
        public ProgKeyboardButton curKey;
        /// <summary>
        /// Reset to -1 by OPEN and set to the selected list position by CHANGE. ADD leaves it
        /// unchanged.
        /// </summary>
        public int new_cbk_index = -1;
        /// <summary>
        /// Filled by LoadedCmd_Execute at each button's AppRow and AppCol. Cells without a button
        /// stay null, which is why every loop over it checks for null.
        /// </summary>
        public ProgKeyboardButton[,] pkb = null;//自定义键盘按键

        public ComboKeyProgViewModel() {
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
        }
        #endregion

        #region 属性变量定义
        /// <summary>
        /// UpdateCBKList changes this collection in place with Clear and Add, so bound views follow
        /// through collection events. The setter's notification is only needed when a whole new
        /// collection is assigned.
        /// </summary>
        public ObservableCollection<ComboKey> CBKList {
            get {
                return cbkList;
            }

            set {
                cbkList = value;
                OnPropertyChanged("CBKList");
            }
        }

        public int CBKListSelectIndex {
            get {
                return cbkListSelectIndex;
            }

            set {
                cbkListSelectIndex = value;
                OnPropertyChanged("CBKListSelectIndex");
            }
        }

        public Visibility EditorVisible {
            get {
                return editorVisible;
            }

            set {
                editorVisible = value;
                OnPropertyChanged("EditorVisible");
            }
        }
        #endregion
        #region 命令绑定
        private RelayCommand keyUpDown;
        public RelayCommand KeyUpDown {
            get {
                return keyUpDown;
            }

            set {
                keyUpDown = value;
            }
        }
        /// <summary>
        /// Does anything only while an editor page is open (CurPage not null). The hook is the
        /// first non-null one among the trigger, mod and program view models, checked in that
        /// order.
        /// </summary>
        public void KeyUpDown_Execute(object parameter) {
            if (CurPage != null) {
                Hook hook = null;
                if (CBKTrigViewModel.Instance.hook != null) {
                    hook = CBKTrigViewModel.Instance.hook;
                }
                else if (CBKModViewModel.Instance.hook != null) {
                    hook = CBKModViewModel.Instance.hook;
                }
                else if (CBKProgViewModel.Instance.hook != null) {
                    hook = CBKProgViewModel.Instance.hook;
                }
                // The parameter is a comma-separated string read as state, row and column. For
                // example, "1,2,5" gives state 1, row 2, col 5. Convert.ToByte parses each field
                // as decimal and throws on a non-numeric field or a value above 255.
                string[] array = parameter.ToString().Split(',');
                if (hook != null) {
                    byte b = Convert.ToByte(array[0]);
                    byte b2 = Convert.ToByte(array[1]);
                    byte b3 = Convert.ToByte(array[2]);
                    // Fills the FIFO record at the current write position with type 0, the
                    // recording timer's delay, then the three parsed bytes.
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = b;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = b2;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = b3;
                    // The write position advances and wraps modulo MAX_PROG_STEP, so the record
                    // after slot MAX_PROG_STEP-1 lands in slot 0.
                    hook.clickKeyboardFIFO.writeAddr++;
                    hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
                }
                else {
                    // With no hook recording, the tip flag changes only when this page's editor is
                    // open and the trigger view model shows its trigger page. The flag becomes
                    // true only for an exact, case-sensitive match of the first field, and false
                    // for any other value.
                    if (CurPage == new Uri("/Keyboard/U98/ComboKeyProgPage.xaml", UriKind.Relative) && CBKTrigViewModel.Instance.CurPage == new Uri("/Keyboard/U98/ComboKeyTrigPage.xaml", UriKind.Relative)) {
                        if (array[0] == "0X1D") {
                            CBKProgViewModel.Instance.IsTipShow = true;
                        }
                        else {
                            CBKProgViewModel.Instance.IsTipShow = false;
                        }
                    }
                }
            }
        }
        private RelayCommand keyCmd;
        public RelayCommand KeyCmd {
            get {
                return keyCmd;
            }

            set {
                keyCmd = value;
            }
        }
        public void KeyCmd_Execute(object parameter) {
            // 进入编辑界面，设置选中按键
            // 用来标识哪个按键需要绘制标志
            if (CurPage == null) {
                // Only a selected Normal-style button becomes curKey, and only when no editor
                // page is open. A null parameter throws at the cast result.
                if ((parameter as ProgKeyboardButton).CurStyle == KeyStyle.Normal) {
                    if ((parameter as ProgKeyboardButton).IsSelected == true) {
                        // curKey keeps the last button that passed both checks. Clicks that fail
                        // them leave the previous button in place.
                        curKey = (parameter as ProgKeyboardButton);
                    }
                }
            }
        }
        private RelayCommand sourceChanged;
        public RelayCommand SourceChanged {
            get {
                return sourceChanged;
            }

            set {
                sourceChanged = value;
            }
        }
        public void SourceChanged_Execute(object parameter) {
        }
        #endregion
        #region 窗口管理
        /// <summary>
        /// Clearing the list and CurPage means the next load starts with the editor closed and the
        /// list rebuilt by OPEN.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter) {
            CBKList.Clear();
            CurPage = null;
        }
        /// <summary>
        /// The parameter must be the Grid of keyboard buttons. The foreach casts every child to
        /// ProgKeyboardButton, so any other child type throws, and AppRow and AppCol must fall
        /// within 0-5 and 0-18.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter) {
            // 初始化控件数组
            pkb = new ProgKeyboardButton[6, 19];
            Grid grid = (parameter as Grid);
            foreach (ProgKeyboardButton a in grid.Children) {
                pkb[a.AppRow, a.AppCol] = a;
            }

            // Shows the list first, then runs OPEN to reset the edit index, rebuild the list and
            // start the page thread.
            AppendItemSourceEditorVisibleToUi();
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter) {
            return true;
        }
        public override void PageCmd_Execute(object parameter) {
            // Parsing ignores case, so "open" selects OPEN. An unknown name throws
            // ArgumentException, and a non-string parameter throws at the cast.
            ComboKeyProgPageCmd comboKeyProgPageCmd = (ComboKeyProgPageCmd)Enum.Parse(typeof(ComboKeyProgPageCmd), (string)parameter, true);
            switch (comboKeyProgPageCmd) {
                case ComboKeyProgPageCmd.OPEN:
                    // Resets the field on the singleton, which is this object when the page is
                    // bound to Instance.
                    Instance.new_cbk_index = -1;
                    UpdateCBKList();
                    // The page thread is created only while tPage is null, so repeated OPENs reuse
                    // it. Each OPEN then sets mre, increments newTaskID and enables the page.
                    // CLOSE resets mre and disables it again.
                    if (tPage == null) {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case ComboKeyProgPageCmd.ADD:
                    // Clearing the trigger view model's page before pointing CurPage at the editor
                    // leaves that editor in the state the tip check in KeyUpDown_Execute reads as
                    // entering through this page.
                    CBKTrigViewModel.Instance.CurPage = null;
                    CurPage = new Uri("/Keyboard/U98/ComboKeyProgPage.xaml", UriKind.Relative);
                    AppendItemSourceEditorVisibleToDefault();
                    break;
                case ComboKeyProgPageCmd.DEL:
                    // Deletion keeps the used entries packed at the front of cbkProg.key and
                    // treats the list position as the slot number. For example, with 4 entries and
                    // position 1 selected, slot 1 takes a clone of slot 2, slot 2 takes a clone of
                    // slot 3, and slot 3 is reset. If the last position is selected, that slot is
                    // reset directly.
                    if (CBKList.Count > 0 && CBKListSelectIndex >= 0) {
                        // The selected position is saved before any removal because the device
                        // record sent afterwards must carry the position that was deleted.
                        byte index = (byte)CBKListSelectIndex;
                        if (CBKListSelectIndex == CBKList.Count - 1) {
                            CBK_Remove((byte)CBKListSelectIndex);
                        }
                        else {
                            for (int i = 0; i < CBKList.Count; i++) {
                                if (i >= CBKListSelectIndex && i < CBKList.Count - 1) {
                                    // Cloning instead of assigning keeps slot i from being the
                                    // same object as slot i+1, which is mutated when the last slot
                                    // is reset.
                                    NavigationViewModel.Instance.cbkProg.key[i] = NavigationViewModel.Instance.cbkProg.key[i + 1].Clone();
                                }
                            }
                            CBK_Remove((byte)(CBKList.Count - 1));
                        }
                        // Sent after CBK_Remove has recounted, so the record carries the new step
                        // total and entry count. Nothing is queued when no device is connected.
                        cbk_remove_cmd(index);
                    }
                    break;
                case ComboKeyProgPageCmd.CHANGE:
                    // Only an existing selection opens the editor. The selected list position is
                    // stored for the editor before the page switch, and the list is hidden.
                    if (CBKList.Count > 0 && CBKListSelectIndex >= 0) {
                        // 设置选中的宏index
                        new_cbk_index = (byte)CBKListSelectIndex;

                        CBKTrigViewModel.Instance.CurPage = null;
                        CurPage = new Uri("/Keyboard/U98/ComboKeyProgPage.xaml", UriKind.Relative);
                        AppendItemSourceEditorVisibleToDefault();
                    }
                    break;
                case ComboKeyProgPageCmd.IMPORT: {
                        // The window's enabled level is lowered while the dialog and file load
                        // run. It is raised again here only on cancel, a failed load or with no
                        // device, and only when it is negative. After a successful import it stays
                        // lowered in this method.
                        MainWindowViewModel.Instance.EnabledLevel--;
                        // This local dialog is separate from the openFileDialog field and is
                        // limited to .bin files.
                        OpenFileDialog openFileDialog = new OpenFileDialog();
                        openFileDialog.Filter = "bin文件|*.bin";
                        bool? flag = openFileDialog.ShowDialog();
                        if (flag == true) {
                            // 向CBKM1内存文件中写入数据
                            if (!NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.CBK_M1, openFileDialog.FileName)) {
                                if (MainWindowViewModel.Instance.EnabledLevel < 0) {
                                    MainWindowViewModel.Instance.EnabledLevel++;
                                }
                            }
                            else {
                                // 加载CBKM1生成的bin文件
                                NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, false, null);
                                // 更新宏列表至UI界面
                                UpdateCBKList();
                                // With a device connected, the import record is queued and the
                                // enabled level stays lowered here. Without one, the level is
                                // restored if negative.
                                if (NavigationViewModel.Instance.conn_index != -1) {
                                    cbk_file_import();
                                }
                                else if (MainWindowViewModel.Instance.EnabledLevel < 0) {
                                    MainWindowViewModel.Instance.EnabledLevel++;
                                }
                            }
                        }
                        else {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0) {
                                MainWindowViewModel.Instance.EnabledLevel++;
                            }
                        }
                    }
                    break;
                case ComboKeyProgPageCmd.EXPORT: {
                        // Export only writes CBK_M1 to the chosen file. It neither changes the
                        // enabled level nor queues a device record.
                        SaveFileDialog saveFileDialog = new SaveFileDialog();
                        saveFileDialog.Filter = "bin文件|*.bin";
                        bool? flag = saveFileDialog.ShowDialog();
                        if (flag == true) {
                            NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, true, saveFileDialog.FileName);
                        }
                    }
                    break;
                case ComboKeyProgPageCmd.CLEAR:
                    // Resets all 32 slots before recounting, so key_cnt and allStep are rebuilt
                    // from the reset table before the list refresh and the device record.
                    for (byte i = 0; i < 32; i++) {
                        CBK_Reset(i);
                    }
                    UpdateCntStep();
                    UpdateCBKList();
                    cbk_file_export();
                    break;
                case ComboKeyProgPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                case ComboKeyProgPageCmd.SUB_CLOSE_OVER: {
                        // Closing the editor clears CurPage and makes the list visible again, the
                        // reverse of ADD and CHANGE.
                        CurPage = null;
                        AppendItemSourceEditorVisibleToUi();
                    }
                    break;
            }
        }
        #endregion

        #region ComboKeyProgViewModel
        /// <summary>
        /// Forwards an entry's IsActived toggle to the device with that entry's list position. The
        /// handler is attached to each wrapper in UpdateCBKList.
        /// </summary>
        private void ComboKey_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            if (e.PropertyName == "IsActived") {
                cbk_onoff((byte)((ComboKey)sender).Index, ((ComboKey)sender).IsActived);
            }
        }
        /// <summary>
        /// EditorVisible is Visible while the list page is showing and Hidden while the editor page
        /// is open. Each helper assigns it only when the value differs, so no redundant change
        /// notification is raised.
        /// </summary>
        private void AppendItemSourceEditorVisibleToUi() {
            if (EditorVisible != Visibility.Visible) {
                EditorVisible = Visibility.Visible;
            }
        }
        private void AppendItemSourceEditorVisibleToDefault() {
            if (EditorVisible == Visibility.Visible) {
                EditorVisible = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Walks the whole 6 by 19 button grid. pkb must already be filled by LoadedCmd_Execute.
        /// </summary>
        public void KeyDownClear() {
            for (int i = 0; i < 6; i++) {
                for (int j = 0; j < 19; j++) {
                    if (pkb[i, j] != null) {
                        pkb[i, j].IsKeyDown = false;
                    }
                }
            }
        }
        public void TrigFlagClear() {
            for (int i = 0; i < 6; i++) {
                for (int j = 0; j < 19; j++) {
                    if (pkb[i, j] != null) {
                        pkb[i, j].ProgFlagVisible = false;
                    }
                }
            }
        }
        /*
        根据宏按键，初始化自定义键盘绘制标记
        */
        public void TrigFlagInit(ComboKey cbk) {
            // Marks every button whose physical position appears in the entry's trigger masks.
            // Each of the 6 rows has a bitmask, and only the first 18 scan values are tested per
            // row.
            byte raw = 0;
            byte col = 0;
            for (int i = 0; i < 6; i++) {
                for (int j = 0; j < 18; j++) {
                    // A position counts only when all bits of its scan value are set in that row's
                    // mask. The physical row and column are then converted in place to grid
                    // indices by PhyToAppIndex before the lookup.
                    if ((cbk.trig_key[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j]) {
                        raw = (byte)i;
                        col = (byte)j;
                        KeyList.PhyToAppIndex(ref raw, ref col);
                        if (pkb[raw, col] != null) {
                            pkb[raw, col].ProgFlagVisible = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Zeroes the six per-row trigger masks, so TrigFlagInit then marks no key for this slot.
        /// </summary>
        public void CBK_TrigReset(byte index) {
            for (int i = 0; i < 6; i++) {
                NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] = 0;
            }
        }
        public void CBK_ModReset(byte index) {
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
        /// A null slot or program is skipped. Otherwise the step count drops to 0, so UpdateCntStep
        /// adds nothing for this slot, the roll delay returns to 30, and all step arrays are
        /// dropped.
        /// </summary>
        public void CBK_ProgReset(byte index) {
            if (NavigationViewModel.Instance.cbkProg.key[index] != null) {
                if (NavigationViewModel.Instance.cbkProg.key[index].prog != null) {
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
        public void CBK_MediaReset(byte index) {
            NavigationViewModel.Instance.cbkProg.key[index].media.index = 1;
            NavigationViewModel.Instance.cbkProg.key[index].media.data = 0;
        }
        /*
        修改为新的恢复出厂设置
         */
        public void CBK_Reset(byte index) {
            // Every reset slot returns to MOD mode with its trigger, mod, program and media parts
            // cleared in that order.
            NavigationViewModel.Instance.cbkProg.key[index].mode = KEY_MODE.MOD;
            CBK_TrigReset(index);
            CBK_ModReset(index);
            CBK_ProgReset(index);
            CBK_MediaReset(index);
        }
        public void CBK_Remove(byte index) {
            // Only slots below key_cnt can be removed. Any other index shows a message and changes
            // nothing.
            if (index < NavigationViewModel.Instance.cbkProg.key_cnt) {
                CBK_Reset(index);
                UpdateCntStep();
                UpdateCBKList();
            }
            else {
                System.Windows.MessageBox.Show("该宏不存在!");
            }
        }
        /*
        更新总步数，并返回总步数
        */
        public ushort UpdateCntStep() {
            // Counts used slots and sums program steps only for used PROG slots. For example, used
            // slots PROG with 10 steps, MOD, and PROG with 5 steps give key_cnt 3 and allStep 15.
            // Both totals are written back into cbkProg as well as returned.
            ushort allStep = 0;
            byte key_cnt = 0;
            for (int i = 0; i < 32; i++) {
                if (NavigationViewModel.Instance.cbkProg.key[i].IsUsed) {
                    key_cnt++;
                    if (NavigationViewModel.Instance.cbkProg.key[i].mode == KEY_MODE.PROG) {
                        allStep += NavigationViewModel.Instance.cbkProg.key[i].prog.step;
                    }
                }
            }
            NavigationViewModel.Instance.cbkProg.key_cnt = key_cnt;
            NavigationViewModel.Instance.cbkProg.allStep = allStep;
            return allStep;
        }
        /*
        更新转换CBK列表至UI界面显示
        */
        public void UpdateCBKList() {
            if (CBKList != null) {
                CBKList.Clear();
                // Only the first key_cnt slots are scanned and unused ones are skipped, so a used
                // slot at or beyond key_cnt is not listed.
                for (int i = 0; i < NavigationViewModel.Instance.cbkProg.key_cnt; i++) {
                    if (NavigationViewModel.Instance.cbkProg.key[i].IsUsed) {
                        CBKList.Add(new ComboKey(
                            NavigationViewModel.Instance.cbkProg.key[i].trig_key,
                            CBKList.Count,
                            NavigationViewModel.Instance.cbkProg.key[i].mode,
                            NavigationViewModel.Instance.cbkProg.key[i].mod,
                            NavigationViewModel.Instance.cbkProg.key[i].prog,
                            NavigationViewModel.Instance.cbkProg.key[i].media
                        ));
                        // Hooks the newest wrapper so its IsActived changes reach the device
                        // through ComboKey_PropertyChanged.
                        CBKList[CBKList.Count - 1].PropertyChanged += ComboKey_PropertyChanged;
                    }
                }
            }
        }
        /// <summary>
        /// Queues a toggle record in the current connection's send ring. Bytes 0-2 are the fixed
        /// command header, byte 6 is the list position and byte 7 is 1 for active or 0 for
        /// inactive. The enabled level is lowered first.
        /// </summary>
        void cbk_onoff(byte a, bool b) {
            MainWindowViewModel.Instance.EnabledLevel--;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0D;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x03;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = a;
            if (b) {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 1;
            }
            else {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 0;
            }
            // Advances the ring's write position, wrapping from 511 back to 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        /// <summary>
        /// Queues a removal record only while a device is connected. Totals are recounted first so
        /// the record matches the table.
        /// </summary>
        public void cbk_remove_cmd(byte index) {
            if (NavigationViewModel.Instance.conn_index != -1) {
                MainWindowViewModel.Instance.EnabledLevel--;
                ushort allStep = UpdateCntStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0D;
                // The step total is split low byte first. For example, 300 gives 44 in byte 3 and
                // 1 in byte 4. Byte 5 holds the recounted entry count and byte 6 the removed
                // position.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x04;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Queues a header-only record after an import. It does not lower the enabled level,
        /// because IMPORT already did.
        /// </summary>
        void cbk_file_import() {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0D;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x06;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        /// <summary>
        /// Queues a header-only record after CLEAR and lowers the enabled level like the other
        /// senders.
        /// </summary>
        void cbk_file_export() {
            MainWindowViewModel.Instance.EnabledLevel--;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0D;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        #endregion

        public override void PageThread_Proc() {
            var conn_index = NavigationViewModel.Instance.conn_index;
        }
    }
}
