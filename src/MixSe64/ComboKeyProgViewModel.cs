/*
 * A WPF view model that lists and edits the combo keys held in the 32 slots of
 * NavigationViewModel.Instance.cbkProg. LoadedCmd_Execute builds a 6 by 21 grid of on-screen key
 * buttons and then runs PageCmd "OPEN", which rebuilds CBKList from the used slots and starts the
 * page thread. ADD and CHANGE leave the editor by setting CurPage to the trigger sub-view, and
 * SUB_CLOSE_OVER brings it back. While a sub-view is shown, on-screen key presses are recorded
 * into the FIFO of whichever sub-view model holds a hook. Deletions, activation toggles, imports
 * and clears are passed to the connected device: each one writes a row into the sendBuf ring of
 * fastConnList[conn_index] and advances writeAddr modulo 512. Several of these paths lower
 * MainWindowViewModel.Instance.EnabledLevel, and IMPORT raises it again on some outcomes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Ink;
using RenraDex.UserControl;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.MixSe64
{
    public class ComboKeyProgViewModel : ViewModelBase
    {
        static ComboKeyProgViewModel instance;
        /// <summary>
        /// Created lazily on the first get. The setter can replace it. OPEN resets new_cbk_index
        /// through Instance rather than this, so after a replacement that reset goes to the
        /// replacing object.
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
        /// Holds only the used slots, in slot order. Each entry is a new ComboKey built by
        /// UpdateCBKList, and that method replaces every entry on each rebuild.
        /// </summary>
        ObservableCollection<ComboKey> cbkList = new ObservableCollection<ComboKey>();
        public ObservableCollection<ComboKey> CBKList
        {
            get
            {
                return cbkList;
            }
            set
            {
                cbkList = value;
                RaisePropertyChanged("CBKList");
            }
        }
        OpenFileDialog init_open_dialog = new OpenFileDialog();
        /// <summary>
        /// A value of -1 means no selection. DEL and CHANGE act only when this is at least 0 and
        /// the list is not empty. DEL also uses it directly as a slot index into cbkProg.key, which
        /// matches the list position only while the used slots run without gaps from slot 0.
        /// </summary>
        int cbkListSelectIndex = -1;
        public int CBKListSelectIndex
        {
            get
            {
                return cbkListSelectIndex;
            }
            set
            {
                cbkListSelectIndex = value;
                RaisePropertyChanged("CBKListSelectIndex");
            }
        }
        /// <summary>
        /// OPEN sets this to -1 and CHANGE sets it to the selected position. ADD leaves it
        /// unchanged, so the value tells whether the trigger sub-view was entered to change an
        /// existing entry.
        /// </summary>
        public int new_cbk_index = -1;
        Visibility editorVisible = Visibility.Visible;
        public Visibility EditorVisible
        {
            get
            {
                return editorVisible;
            }
            set
            {
                editorVisible = value;
                RaisePropertyChanged("EditorVisible");
            }
        }
        Thickness fnMargin = new Thickness(528, 237, 0, 0);
        /// <summary>
        /// Worked out again on every read from FnAltSwap. When the swap is on, Fn takes the x
        /// offset 481 that Alt normally uses. This class raises no change notice for it, so a
        /// binding sees a new FnAltSwap value only when it reads the property again.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap == true)
                {
                    return new Thickness(481, 237, 0, 0);
                }
                else
                {
                    return new Thickness(528, 237, 0, 0);
                }
            }
        }
        Thickness altMargin = new Thickness(481, 237, 0, 0);
        /// <summary>
        /// Mirror of FnMargin: with FnAltSwap on, Alt moves to 528 and Fn moves to 481, so the two
        /// keys trade places.
        /// </summary>
        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap == true)
                {
                    return new Thickness(528, 237, 0, 0);
                }
                else
                {
                    return new Thickness(481, 237, 0, 0);
                }
            }
        }

        RelayCommand keyUpDown;
        public RelayCommand KeyUpDown
        {
            get { return keyUpDown; }
            set
            {
                keyUpDown = value;
            }
        }

        /// <summary>
        /// Only the two key commands are created here. Page, loaded and unloaded handling come
        /// through the overrides of ViewModelBase below.
        /// </summary>
        public ComboKeyProgViewModel()
        {
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
            KeyCmd = new RelayCommand(KeyCmd_Execute);
        }

        /// <summary>
        /// The parameter's string form must be "state,row,col" with each part a number from 0 to
        /// 255, because Convert.ToByte throws on anything else. For example "1,3,5" gives state 1,
        /// row 3 and col 5. The method does nothing while the editor itself is shown (CurPage
        /// null). When a hook exists, the trigger, modifier and program view models are checked in
        /// that order and the first non-null hook is used.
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
                string[] pra = parameter.ToString().Split(',');
                if (hook != null)
                {
                    byte state = System.Convert.ToByte(pra[0]);
                    byte row = System.Convert.ToByte(pra[1]);
                    byte col = System.Convert.ToByte(pra[2]);
                    // Fills the FIFO entry at writeAddr field by field. The delay comes from the
                    // hook's progTim at the moment of the press. Type is always 0 on this path.
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;
                    // Advances and wraps the write position. With MAX_PROG_STEP of N, a writeAddr
                    // of N-1 becomes 0, so the oldest entries are overwritten once the ring is
                    // full.
                    hook.clickKeyboardFIFO.writeAddr++;
                    hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
                }
                else
                {
                    // Uri equality compares the relative strings. The tip is handled only when
                    // both this view model and CBKTrigViewModel are on the trigger view and no
                    // hook is active.
                    if ((CurPage == new Uri("/MixSe64/CBKTrigView.xaml", UriKind.Relative))
                    && (CBKTrigViewModel.Instance.CurPage == new Uri("/MixSe64/CBKTrigView.xaml", UriKind.Relative)))
                    {

                        // Only pra[0] is used here. The tip shows when that state string equals
                        // the numeric code of FN, and is hidden for any other key.
                        if (pra[0] == ((byte)KeyList.ProgValueList.FN).ToString())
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

        RelayCommand keyCmd;
        public RelayCommand KeyCmd
        {
            get { return keyCmd; }
            set
            {
                keyCmd = value;
            }
        }

        public ProgKeyboardButton curKey;
        /// <summary>
        /// Acts only while the editor itself is shown. The parameter must be a ProgKeyboardButton.
        /// A button that is not Normal style or not selected leaves curKey holding the previously
        /// remembered button.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (CurPage == null)
            {
                if (((parameter as ProgKeyboardButton).CurStyle == KeyStyle.Normal)
                    && ((parameter as ProgKeyboardButton).IsSelected == true))
                {
                    curKey = parameter as ProgKeyboardButton;
                }
            }
        }

        RelayCommand sourceChanged;
        public RelayCommand SourceChanged
        {
            get { return sourceChanged; }
            set
            {
                sourceChanged = value;
            }
        }

        public void SourceChanged_Execute(object parameter)
        {

        }

        /// <summary>
        /// Clearing CurPage makes the next load start on the editor. The list is emptied here and
        /// filled again by OPEN during LoadedCmd_Execute.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            CBKList.Clear();
            CurPage = null;
        }


        public ProgKeyboardButton[,] pkb;
        /// <summary>
        /// The parameter must be a Grid whose children are all ProgKeyboardButtons, because the
        /// foreach casts each child and throws on any other element. AppRow must fall in 0 to 5 and
        /// AppCol in 0 to 20. Cells with no button stay null, which is why the grid loops below
        /// skip nulls.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            pkb = new ProgKeyboardButton[6, 21];
            foreach (ProgKeyboardButton pkbtn in (parameter as Grid).Children)
            {
                pkb[pkbtn.AppRow, pkbtn.AppCol] = pkbtn;
            }
            ShowEditor();
            PageCmd.Execute("OPEN");
        }


        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse with ignoreCase true accepts "open" as well as "OPEN". A string that
            // names no member throws ArgumentException.
            ComboKeyProgPageCmd cmd = ((ComboKeyProgPageCmd)Enum.Parse(typeof(ComboKeyProgPageCmd), parameter as string, true));
            switch (cmd)
            {
                case ComboKeyProgPageCmd.OPEN:
                    Instance.new_cbk_index = -1;
                    UpdateCBKList();
                    // The page thread is created once, with the argument 30, on the first OPEN.
                    // Later OPENs only call mre.Set again, which CLOSE undoes with mre.Reset, and
                    // bump newTaskID.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case ComboKeyProgPageCmd.ADD:
                    // Clears the trigger view model's own page first, then points this view model
                    // at the trigger view and hides the editor. SUB_CLOSE_OVER reverses the last
                    // two steps.
                    CBKTrigViewModel.Instance.CurPage = null;
                    CurPage = new Uri("/MixSe64/CBKTrigView.xaml", UriKind.Relative);
                    HideEditor();
                    break;
                case ComboKeyProgPageCmd.DEL:
                    // Example with four used slots 0 to 3 and slot 1 selected: the loop clones
                    // key[2] into key[1] and key[3] into key[2]. CBK_Remove(3) then resets the
                    // last slot and rebuilds the list, leaving three entries. If the last entry is
                    // selected, it is removed directly with no shifting.
                    if ((CBKList.Count > 0) && (CBKListSelectIndex >= 0))
                    {
                        // Captured before removal, because CBK_Remove rebuilds CBKList and the
                        // selection may change after that. The device is told the original
                        // position.
                        byte del_index = (byte)CBKListSelectIndex;
                        if (CBKListSelectIndex == (CBKList.Count - 1))
                        {
                            CBK_Remove((byte)CBKListSelectIndex);
                        }
                        else
                        {
                            for (int i = 0; i < CBKList.Count; i++)
                            {
                                if ((i >= CBKListSelectIndex) && (i < (CBKList.Count - 1)))
                                {
                                    NavigationViewModel.Instance.cbkProg.key[i] = NavigationViewModel.Instance.cbkProg.key[i + 1].Clone();
                                }
                            }
                            CBK_Remove((byte)(CBKList.Count - 1));
                        }
                        cbk_remove_cmd(del_index);
                    }
                    break;
                case ComboKeyProgPageCmd.CHANGE:
                    // Same navigation as ADD, but it records the selected position first so the
                    // sub-views can tell an edit from a new entry.
                    if ((CBKList.Count > 0) && (CBKListSelectIndex >= 0))
                    {
                        new_cbk_index = (byte)CBKListSelectIndex;
                        CBKTrigViewModel.Instance.CurPage = null;
                        CurPage = new Uri("/MixSe64/CBKTrigView.xaml", UriKind.Relative);
                        HideEditor();
                    }
                    break;
                case ComboKeyProgPageCmd.IMPORT:
                    // EnabledLevel is lowered before the dialog opens. Every path below raises it
                    // again by one when it is below zero, except a successful load while
                    // connected. On that path it stays lowered and fast_cmd_succeed queues a row
                    // instead.
                    MainWindowViewModel.Instance.EnabledLevel--;
                    OpenFileDialog open_dialog = new OpenFileDialog();
                    open_dialog.Filter = Lang.openFileFilterBin;
                    if (open_dialog.ShowDialog() == true)
                    {
                        if (NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.CBK_M1, open_dialog.FileName) == true)
                        {
                            // After the file is read into CBK_M1, the memory is written back
                            // through MemToBinFile with false and no file name, and only then is
                            // the list rebuilt from the loaded slots.
                            NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, false, null);
                            UpdateCBKList();
                            if (NavigationViewModel.Instance.conn_index != -1)
                            {
                                fast_cmd_succeed();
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
                    // Unlike IMPORT, exporting leaves EnabledLevel untouched and sends nothing to
                    // the device. Cancelling the dialog does nothing.
                    SaveFileDialog save_dialog = new SaveFileDialog();
                    save_dialog.Filter = Lang.openFileFilterBin;
                    if (save_dialog.ShowDialog() == true)
                    {
                        NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, true, save_dialog.FileName);
                    }
                    break;
                case ComboKeyProgPageCmd.CLEAR:
                    {
                        // Resets all 32 slots, not just the used ones. UpdateCntStep then sets
                        // key_cnt and allStep from the reset slots before the list is rebuilt and
                        // the clear is queued for the device.
                        for (byte i = 0; i < 32; i++)
                        {
                            CBK_Reset(i);
                        }
                        UpdateCntStep();
                        UpdateCBKList();
                        fast_cmd_free_succeed();
                    }
                    break;
                case ComboKeyProgPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                case ComboKeyProgPageCmd.SUB_CLOSE_OVER:
                        // Return path from the sub-views: clearing CurPage makes KeyUpDown and
                        // KeyCmd act on the editor again, and the editor is shown.
                        CurPage = null;
                        ShowEditor();
                    break;
            }
        }

        #region PRIVATE基本方法
        /// <summary>
        /// Forwards only changes to IsActived. The ComboKey's Index, its position in CBKList, is
        /// sent as the device index, not the slot number.
        /// </summary>
        void cbk_changed(object a, PropertyChangedEventArgs b)
        {
            if (b.PropertyName == "IsActived")
            {
                cbk_actived_cmd((byte)(a as ComboKey).Index, (a as ComboKey).IsActived);
            }
        }
        /// <summary>
        /// Assigns only on a real change, so no redundant EditorVisible notification is raised.
        /// </summary>
        void ShowEditor()
        {
            if (EditorVisible != Visibility.Visible)
            {
                EditorVisible = Visibility.Visible;
            }
        }
        /// <summary>
        /// Uses Hidden rather than Collapsed, so the editor keeps its layout space while a sub-view
        /// is shown.
        /// </summary>
        void HideEditor()
        {
            if (EditorVisible == Visibility.Visible)
            {
                EditorVisible = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Walks the full 6 by 21 grid built in LoadedCmd_Execute. It must run after that method,
        /// since pkb is null before it.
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
        /// Each of the 5 trig_key entries is a physical row, and each of the 14 ScanValueList masks
        /// marks a physical column. A cell counts as a trigger only when all bits of its mask are
        /// set. For example, if trig_key[2] contains ScanValueList[4], physical (2,4) is mapped by
        /// PhyToAppIndex to a grid cell, and that button's flag is shown.
        /// </summary>
        public void TrigFlagInit(ComboKey cbk)
        {
            byte row = 0, col = 0;
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 14; j++)
                {
                    if ((cbk.trig_key[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
                    {
                        row = (byte)i;
                        col = (byte)j;
                        // row and col are reset from i and j before each call, because
                        // PhyToAppIndex rewrites them in place.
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
        /// Zeroes the 5 trigger entries of the slot and touches no other part of it.
        /// </summary>
        public void CBK_TrigReset(byte index)
        {
            for (int i = 0; i < 5; i++)
            {
                NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] = 0;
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
        /// Skipped when the slot or its prog is null. The step arrays are dropped to null, step
        /// becomes 0 and rollDelay returns to 30.
        /// </summary>
        public void CBK_ProgReset(byte index)
        {
            if ((NavigationViewModel.Instance.cbkProg.key[index] != null) && (NavigationViewModel.Instance.cbkProg.key[index].prog != null))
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
        /// Media resets to index 1 with data 0, not to zero.
        /// </summary>
        public void CBK_MediaReset(byte index)
        {
            NavigationViewModel.Instance.cbkProg.key[index].media.index = 1;
            NavigationViewModel.Instance.cbkProg.key[index].media.data = 0;
        }
        /// <summary>
        /// Sets the mode to MOD and then resets the trigger, modifier, program and media parts in
        /// turn. Totals and the list are not updated here, so callers must run UpdateCntStep and
        /// UpdateCBKList afterwards.
        /// </summary>
        public void CBK_Reset(byte index)
        {
            NavigationViewModel.Instance.cbkProg.key[index].mode = KEY_MODE.MOD;
            CBK_TrigReset(index);
            CBK_ModReset(index);
            CBK_ProgReset(index);
            CBK_MediaReset(index);
        }
        public void CBK_Remove(byte index)
        {
            // key_cnt is only as current as the last UpdateCntStep call. An index at or past it
            // shows the notInCBK message and changes nothing.
            if (index < NavigationViewModel.Instance.cbkProg.key_cnt)
            {
                CBK_Reset(index);
                UpdateCntStep();
                UpdateCBKList();
                return;
            }

            MessageBox.Show(Lang.notInCBK);
        }
        /// <summary>
        /// Counts every used slot into key_cnt, but adds prog.step only for used slots in PROG
        /// mode. Example: slot 0 in PROG with 10 steps, slot 1 in MOD and slot 2 in PROG with 5
        /// steps give key_cnt 3 and allStep 15. The ushort sum wraps above 65535.
        /// </summary>
        public ushort UpdateCntStep()
        {
            ushort allStep = 0;
            byte used_cbk_cnt = 0;
            for (int i = 0; i < 32; i++)
            {
                if (NavigationViewModel.Instance.cbkProg.key[i].IsUsed)
                {
                    used_cbk_cnt++;
                    if (NavigationViewModel.Instance.cbkProg.key[i].mode == KEY_MODE.PROG)
                    {
                        allStep = (ushort)(allStep + NavigationViewModel.Instance.cbkProg.key[i].prog.step);
                    }
                }
            }

            NavigationViewModel.Instance.cbkProg.key_cnt = used_cbk_cnt;
            NavigationViewModel.Instance.cbkProg.allStep = allStep;

            return allStep;
        }
        /// <summary>
        /// Rebuilds the displayed list from the used slots among all 32. Each ComboKey gets its
        /// position in CBKList as its Index, so indices stay contiguous even if a slot before a
        /// used one is unused. A handler is attached to each item so that toggling IsActived is sent
        /// to the device.
        /// </summary>
        public void UpdateCBKList()
        {
            if (CBKList != null)
            {
                CBKList.Clear();
                for (int i = 0; i < 32; i++)
                {
                    if (NavigationViewModel.Instance.cbkProg.key[i].IsUsed)
                    {
                        CBKList.Add(new ComboKey(NavigationViewModel.Instance.cbkProg.key[i].trig_key,
                                                    (byte)CBKList.Count,
                                                    NavigationViewModel.Instance.cbkProg.key[i].mode,
                                                    NavigationViewModel.Instance.cbkProg.key[i].mod,
                                                    NavigationViewModel.Instance.cbkProg.key[i].prog,
                                                    NavigationViewModel.Instance.cbkProg.key[i].media));
                        CBKList[CBKList.Count - 1].PropertyChanged += new PropertyChangedEventHandler(cbk_changed);
                    }
                }
            }

        }
        #endregion
        #region FAST CONN 函数
        /// <summary>
        /// Lowers EnabledLevel, then writes one row at writeAddr: the fixed bytes 0x08 and 0x0D,
        /// command byte 0x03, the list index in byte 6 and 1 or 0 in byte 7. Bytes not written keep
        /// what the row held before. The write position then wraps modulo 512.
        /// </summary>
        private void cbk_actived_cmd(byte index, bool isActived)
        {
            MainWindowViewModel.Instance.EnabledLevel--;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0D;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x03;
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
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Does nothing when disconnected (conn_index -1). It recounts first so the row carries
        /// current totals: allstep splits into a low byte and a high byte, for example 300 (0x012C)
        /// gives byte 3 = 0x2C and byte 4 = 0x01. Byte 5 carries key_cnt and byte 6 the deleted
        /// position.
        /// </summary>
        public void cbk_remove_cmd(byte index)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                ushort allstep = UpdateCntStep();

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0D;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(allstep & 0x00FF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((allstep & 0xFF00) >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)0x04;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Queues a row with command byte 0x06. EnabledLevel is not changed here, so the decrement
        /// made by IMPORT stays in place.
        /// </summary>
        private void fast_cmd_succeed()
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0D;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x06;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Queues a row with command byte 0x08 after lowering EnabledLevel by one. It writes to
        /// fastConnList[conn_index] without checking conn_index itself.
        /// </summary>
        private void fast_cmd_free_succeed()
        {
            MainWindowViewModel.Instance.EnabledLevel--;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0D;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        #endregion
        #region PRIVATE子线程

        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {

            }
        }
        #endregion
    }
}
