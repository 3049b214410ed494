/*
 * Backs the combo-key programming page by mirroring the shared 32-slot combo-key table in
 * NavigationViewModel.Instance.cbkProg into an observable list and handling the page's commands.
 * LoadedCmd_Execute maps the on-screen keyboard buttons into a 6 by 21 grid and then runs OPEN,
 * which rebuilds the list and starts the page thread; UnloadedCmd_Execute empties the list again.
 * Deleting, clearing and importing change the shared table, recount used keys and program steps
 * through UpdateCntStep, rebuild CBKList, and queue a report into the connected device's 512-entry
 * HID send ring, with MainWindowViewModel.Instance.EnabledLevel lowered before each queued report.
 * On-screen key presses either go into the active sub-page hook's FIFO or, with no hook, toggle a
 * tip on the trigger sub-page.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.MOON65
{
    /// <summary>
    /// CurPage, PageCmd, mre, tPage, newTaskID, IsEnabled and PageThreadInit are not declared here
    /// and are inherited from Helpers.ViewModelBase; CurPage being non-null means a combo-key
    /// sub-page is open in place of the list.
    /// </summary>
    public class ComboKeyProgViewModel : Helpers.ViewModelBase
    {
        #region WORKING VARIABLE

        /// <summary>
        /// Backing field for Instance; it stays null until the first get creates the object.
        /// </summary>
        private static ComboKeyProgViewModel _instance = null;
        /// <summary>
        /// Rebuilt from cbkProg by UpdateCBKList, holding one combo_key per used slot, with each
        /// item's Index equal to its position in this list.
        /// </summary>
        private ObservableCollection<combo_key> cbkList = new ObservableCollection<combo_key>();   
        Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();       
        /// <summary>
        /// -1 means no row is selected; DEL and CHANGE do nothing while the value is negative.
        /// </summary>
        private int cbkListSelectIndex = -1;       
        /// <summary>
        /// ADD and CHANGE set this to Hidden while a sub-page is shown in CurPage, and
        /// SUB_CLOSE_OVER and LoadedCmd_Execute set it back to Visible.
        /// </summary>
        private Visibility m_EditorVisible = Visibility.Visible;
        /// <summary>
        /// The two margins are swapped between FnMargin and AltMargin when
        /// NavigationViewModel.Instance.FnAltSwap is non-zero.
        /// </summary>
        private Thickness m_fnMargin = new System.Windows.Thickness(528, 237, 0, 0);
        private Thickness m_altMargin = new System.Windows.Thickness(481, 237, 0, 0);
        /// <summary>
        /// CHANGE stores the selected list index here, and OPEN resets it to -1 through the
        /// singleton Instance.
        /// </summary>
        public int new_cbk_index = -1;              //當更改所選組合鍵的時候所記錄下來的index

        #endregion

        #region PUBLIC LIST VARIABLE

        /// <summary>
        /// Set by KeyCmd_Execute only when the clicked button has KeyStyle.Normal and IsSelected is
        /// true; otherwise it keeps the previous key.
        /// </summary>
        public ProgKeyboardButton curKey;
        /// <summary>
        /// Indexed [AppRow, AppCol] and filled by LoadedCmd_Execute; cells without a button stay
        /// null, so every loop over it checks for null.
        /// </summary>
        public ProgKeyboardButton[,] pkb;

        #endregion

        public ComboKeyProgViewModel()
        {
            // SourceChanged is not assigned here, so that property stays null unless set from
            // outside.
            KeyUpDown = new Helpers.RelayCommand(new Action<object>(KeyUpDown_Execute));
            KeyCmd = new Helpers.RelayCommand(new Action<object>(KeyCmd_Execute));
        }

        #region GET SET VARIABLE

        /// <summary>
        /// Returns the object created on first access; the setter replaces it, and later gets
        /// return whatever was set, including null, which makes the next get create a fresh
        /// instance.
        /// </summary>
        public static ComboKeyProgViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ComboKeyProgViewModel();
                }
                return _instance;
            }
            set { _instance = value; }
        }

        public ObservableCollection<combo_key> CBKList
        {
            get { return cbkList; }
            // UpdateCBKList checks for null because this setter accepts a null collection.
            set { cbkList = value; OnPropertyChanged("CBKList"); }
        }

        public int CBKListSelectIndex
        {
            get { return cbkListSelectIndex; }
            set { cbkListSelectIndex = value; OnPropertyChanged("CBKListSelectIndex"); }
        }
              
        public Visibility EditorVisible
        {
            get { return m_EditorVisible; }
            set { m_EditorVisible = value; OnPropertyChanged("EditorVisible"); }
        }

        public Thickness FnMargin
        {
            get
            {
                // With FnAltSwap 0 the Fn key uses left margin 528 and Alt uses 481; with any
                // other value Fn uses 481 and Alt uses 528.
                if (NavigationViewModel.Instance.FnAltSwap == 0)
                {
                    return m_fnMargin;
                }
                else
                {
                    return m_altMargin;
                }
            }               
        }

        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap == 0)
                {
                    return m_altMargin;
                }
                else
                {
                    return m_fnMargin;
                }
            }
        }
        #endregion

        #region COMMAND

        private Helpers.RelayCommand keyUpDown;
        /// <summary>
        /// Gets the KeyUpDown.
        /// </summary>
        public Helpers.RelayCommand KeyUpDown
        {
            get { return keyUpDown; }
            set { keyUpDown = value; }
        }
        /// <summary>
        /// Method that executes the KeyUpDown command.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            // Key events are ignored unless a sub-page opened by ADD or CHANGE is showing.
            if (CurPage == null)
            {
                return;
            }
            
            Hook cbkHook = null;

            if (CBKTrigViewModel.Instance.hook != null)
            {
                cbkHook = CBKTrigViewModel.Instance.hook;
            }
            else if (CBKModViewModel.Instance.hook != null)
            {
                cbkHook = CBKModViewModel.Instance.hook;
            }
            else if (CBKProgViewModel.Instance.hook != null)
            {
                cbkHook = CBKProgViewModel.Instance.hook;
            }

            // The split happens before the hook check because the trigger-page branch below also
            // reads the first field.
            string[] para_list = parameter.ToString().Split(',');

            if (cbkHook != null)
            {
                // Convert.ToByte throws for text that is not a number or lies outside 0 to 255;
                // for example, "1,3,5" yields state 1, row 3 and col 5.
                byte state = Convert.ToByte(para_list[0]);
                byte row = Convert.ToByte(para_list[1]);
                byte col = Convert.ToByte(para_list[2]);

                // Fills the entry at writeAddr with type 0 and the delay measured by progTim, and
                // only then advances writeAddr, so the entry is complete before it moves past it.
                cbkHook.clickKeyboardFIFO.data[cbkHook.clickKeyboardFIFO.writeAddr].type = 0;
                cbkHook.clickKeyboardFIFO.data[cbkHook.clickKeyboardFIFO.writeAddr].delay = cbkHook.progTim.GetDelay();
                cbkHook.clickKeyboardFIFO.data[cbkHook.clickKeyboardFIFO.writeAddr].state = state;
                cbkHook.clickKeyboardFIFO.data[cbkHook.clickKeyboardFIFO.writeAddr].row = row;
                cbkHook.clickKeyboardFIFO.data[cbkHook.clickKeyboardFIFO.writeAddr].col = col;
                cbkHook.clickKeyboardFIFO.writeAddr++;
                // writeAddr wraps at MAX_PROG_STEP, so with a MAX_PROG_STEP of 100 a writeAddr of
                // 99 goes back to 0; the read side is not touched here.
                cbkHook.clickKeyboardFIFO.writeAddr %= cbkHook.MAX_PROG_STEP;

            }
            else if (CurPage == new Uri(@"Control/ComboKeyProg/PG_CBK.xaml", UriKind.Relative))
            {
                if (CBKTrigViewModel.Instance.CurPage == new Uri(@"Control/ComboKeyProg/PG_TRIG.xaml", UriKind.Relative))
                {
                    if (para_list[0] == "12")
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

        private Helpers.RelayCommand keyCmd;
        /// <summary>
        /// Gets the KeyCmd.
        /// </summary>
        public Helpers.RelayCommand KeyCmd
        {
            get { return keyCmd; }
            set { keyCmd = value; }
        }
        /// <summary>
        /// Method that executes the KeyCmd command.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (CurPage != null)
            {
                return;
            }
            
            if ((parameter as ProgKeyboardButton).CurStyle == KeyStyle.Normal
                && (parameter as ProgKeyboardButton).IsSelected == true)
            {
                curKey = (parameter as ProgKeyboardButton);
            }
        }

        private Helpers.RelayCommand sourceChanged;
        /// <summary>
        /// Gets the SourceChanged.
        /// </summary>
        public Helpers.RelayCommand SourceChanged
        {
            get { return sourceChanged; }
            set { sourceChanged = value; }
        }
        /// <summary>
        /// Method that executes the SourceChanged command.
        /// </summary>
        public void SourceChanged_Execute(object parameter)
        {

        }

        /// <summary>
        /// Method that executes the UnloadedCommand command.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter) 
        {
            CBKList.Clear();
            CurPage = null;
        }

        /// <summary>
        /// Method that executes the LoadedCommand command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter) 
        {
            pkb = new ProgKeyboardButton[6, 21];

            foreach (ProgKeyboardButton btn in (parameter as System.Windows.Controls.Grid).Children)
            {
                pkb[btn.AppRow, btn.AppCol] = btn;
            }

            ResetEditorVisible();

            PageCmd.Execute(combo_key_prog_page_cmd.OPEN.ToString());
        }

        /// <summary>
        /// Method to check whether the PageCmd command can be executed.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter) { return true; }
        /// <summary>
        /// Method that executes the PageCmd command.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            combo_key_prog_page_cmd cmd = (combo_key_prog_page_cmd)Enum.Parse(typeof(combo_key_prog_page_cmd), (string)parameter, true);

            switch(cmd)
            {
                case combo_key_prog_page_cmd.OPEN:  //切換至此頁時進行動作          
                    Instance.new_cbk_index = -1;
                    UpdateCBKList();

                    // The page thread is created once, with 30 passed to PageThreadInit, on the
                    // first OPEN; later OPENs reuse it and only set mre, bump newTaskID and enable
                    // the page.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();
                    newTaskID++;
                    IsEnabled = true;

                    break;

                case combo_key_prog_page_cmd.ADD:
                    // The trigger sub-page is cleared first so that the editor opens on its
                    // default view; new_cbk_index keeps the -1 left by OPEN unless CHANGE has set
                    // it since then.
                    CBKTrigViewModel.Instance.CurPage = null;
                    CurPage = new Uri(@"Control/ComboKeyProg/PG_CBK.xaml", UriKind.Relative);
                    SetEditorvisible();
                    break;

                case combo_key_prog_page_cmd.DEL:

                    // List position i is treated as table slot i, which matches UpdateCBKList
                    // scanning slots 0 to key_cnt-1 in order. del_index is captured before the
                    // shift so the device is told which position was removed.
                    if (CBKList.Count > 0 && CBKListSelectIndex >= 0)
                    {
                        byte del_index = (byte)CBKListSelectIndex;

                        if (CBKListSelectIndex == CBKList.Count - 1)     //當所選的是最後一單位
                        {
                            CBK_Remove((byte)CBKListSelectIndex);
                        }
                        else                                             //當所選的不是最後一單位則令後位往前
                        {
                            // For example, with 4 items and index 1 selected, slot 1 takes a clone
                            // of slot 2 and slot 2 takes a clone of slot 3; the loop bound stops
                            // at Count-2, so the last slot is never read past the end.
                            for (int i = 0; i < CBKList.Count; i++)
                            {
                                if (i >= CBKListSelectIndex && i < CBKList.Count - 1)
                                {
                                    NavigationViewModel.Instance.cbkProg.key[i] = (NavigationViewModel.Instance.cbkProg.key[i + 1]).Clone();
                                }
                            }

                            // The last slot now duplicates the one before it and is reset.
                            // CBK_Remove then recounts and rebuilds the list, so Count here is
                            // read before that rebuild.
                            CBK_Remove((byte)(CBKList.Count - 1));
                        }

                        // Queues the removal report with the original selected index;
                        // cbk_remove_cmd does nothing when no device is connected.
                        cbk_remove_cmd(del_index);
                    }
                    break;

                case combo_key_prog_page_cmd.CHANGE:

                    if (CBKList.Count > 0 && CBKListSelectIndex >= 0)
                    {
                        // The selection is at most the list size, which UpdateCntStep keeps at or
                        // below 32, so the byte cast does not change the value.
                        new_cbk_index = (byte)CBKListSelectIndex;
                        CBKTrigViewModel.Instance.CurPage = null;
                        CurPage = new Uri(@"Control/ComboKeyProg/PG_CBK.xaml", UriKind.Relative);
                        SetEditorvisible();
                    }
                    
                    break;

                case combo_key_prog_page_cmd.IMPORT:
                    // The UI level is lowered before the file dialog opens. On success the method
                    // returns with it still lowered. On cancel, a failed load or no device to send
                    // to it is raised again, but only while it is below zero.
                    MainWindowViewModel.Instance.EnabledLevel--;
                    Microsoft.Win32.OpenFileDialog odlg = new Microsoft.Win32.OpenFileDialog();
                    odlg.Filter = "(*.bin)|*.bin";
                    if ((bool)odlg.ShowDialog() == true)
                    {
                        // On a successful load, MemToBinFile is called for the same CBK_M1 memory
                        // that EXPORT uses, but with false and no path; the list is then rebuilt
                        // and the write report is queued, and CBKN_WRITE_send puts EnabledLevel
                        // back when no device is connected.
                        if (NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.CBK_M1, odlg.FileName) == true)
                        {
                            NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, false, null);
                            UpdateCBKList();
                            CBKN_WRITE_send();
                            return;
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

                case combo_key_prog_page_cmd.EXPORT:

                    // Unlike IMPORT, export leaves EnabledLevel, the list and the device
                    // untouched.
                    Microsoft.Win32.SaveFileDialog ddlg = new Microsoft.Win32.SaveFileDialog();

                    ddlg.Filter = "(*.bin)|*.bin";

                    if ((bool)ddlg.ShowDialog() == true)
                    {
                        NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.CBK_M1, true, ddlg.FileName);
                    }

                    break;

                case combo_key_prog_page_cmd.CLEAR:

                    // All 32 slots are reset regardless of key_cnt; UpdateCntStep then recounts
                    // from each slot's IsUsed before the list is rebuilt and the report is queued.
                    for (byte k = 0; k < 32; k++) CBK_Reset(k);

                    UpdateCntStep();

                    UpdateCBKList();

                    CBKN_IND_send();
                    break;

                case combo_key_prog_page_cmd.CLOSE:     //切換離開此頁時進行動作

                    // Resets the event that OPEN set and disables the page; the page thread
                    // created by OPEN is kept for the next OPEN.
                    mre.Reset();
                    IsEnabled = false;

                    break;

                case combo_key_prog_page_cmd.SUB_CLOSE_OVER:
                                        
                    // Closes the sub-page and shows the list again; new_cbk_index keeps its value
                    // until the next OPEN.
                    CurPage = null;

                    ResetEditorVisible();

                    break;
            }
        }

        #endregion

        #region WORKING METHOD

        /// <summary>
        /// UpdateCBKList attaches this handler to each item. Only IsActived changes send a report,
        /// using the item's list position, cast to byte, as the index.
        /// </summary>
        private void CBKItemChange(object source, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "IsActived")
            {
                cbk_state_send((byte)(source as combo_key).Index, (source as combo_key).IsActived);  //cbk_checkbox
            }
        }

        /// <summary>
        /// The property is written only when its value changes, so OnPropertyChanged fires only on
        /// a real change.
        /// </summary>
        private void ResetEditorVisible()
        {
            if (EditorVisible != Visibility.Visible)
            {
                EditorVisible = Visibility.Visible;
            }
        }

        private void SetEditorvisible()
        {
            if (EditorVisible == Visibility.Visible)
            {
                // Hidden, unlike Collapsed, keeps the list's layout space while the sub-page is
                // shown.
                EditorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 將鍵盤圖中的按鍵作全部按下的清除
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

        /// <summary>
        /// 將鍵盤圖中的按鍵進行所有進度條清除動作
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
        /// Each of the 5 trig_key entries is a bit mask for one physical row. Column i is set when
        /// every bit of KeyList.SCAN_VALUE_LIST[i] is present, for i from 0 to 14. phy_to_app_index
        /// rewrites the physical row and column in place into pkb coordinates. Flags are only ever
        /// set here, never cleared, so callers run TrigFlagClear first to drop the flags of a
        /// previous key.
        /// </summary>
        public void TrigFlagInit(combo_key cbk)
        {
            byte row = 0;
            byte col = 0;

            for (int j = 0; j < 5; j++)
            {
                for (int i = 0; i < 15; i++)
                {
                    if ((cbk.trig_key[j] & KeyList.SCAN_VALUE_LIST[i]) == KeyList.SCAN_VALUE_LIST[i])
                    {
                        row = (byte)j;
                        col = (byte)i;
                        KeyList.phy_to_app_index(ref row, ref col);

                        if (pkb[row, col] != null)
                        {
                            pkb[row, col].ProgFlagVisible = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Zeroes all 5 row masks, so TrigFlagInit then marks no key for this slot.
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
            NavigationViewModel.Instance.cbkProg.key[index].mod.key_col = 0;
            NavigationViewModel.Instance.cbkProg.key[index].mod.key_row = 0;
            NavigationViewModel.Instance.cbkProg.key[index].mod.ms_button = 0;
            NavigationViewModel.Instance.cbkProg.key[index].mod.ms_wheel = 0;
            NavigationViewModel.Instance.cbkProg.key[index].mod.ms_x = 0;
            NavigationViewModel.Instance.cbkProg.key[index].mod.ms_y = 0;
            NavigationViewModel.Instance.cbkProg.key[index].mod.type = 0;
        }

        /// <summary>
        /// This is the only reset that checks for a null slot or prog. roll_delay returns to 30,
        /// and step returns to 0, so UpdateCntStep adds nothing for this slot.
        /// </summary>
        public void CBK_ProgReset(byte index)
        {
            if (NavigationViewModel.Instance.cbkProg.key[index] != null && NavigationViewModel.Instance.cbkProg.key[index].prog != null)
            {
                NavigationViewModel.Instance.cbkProg.key[index].prog.is_roll = 0;
                NavigationViewModel.Instance.cbkProg.key[index].prog.is_combo = 0;
                NavigationViewModel.Instance.cbkProg.key[index].prog.roll_delay = 30;
                NavigationViewModel.Instance.cbkProg.key[index].prog.step = 0;
                NavigationViewModel.Instance.cbkProg.key[index].prog.interval = null;
                NavigationViewModel.Instance.cbkProg.key[index].prog.key_col = null;
                NavigationViewModel.Instance.cbkProg.key[index].prog.key_row = null;
                NavigationViewModel.Instance.cbkProg.key[index].prog.ms_button = null;
                NavigationViewModel.Instance.cbkProg.key[index].prog.status = null;
                NavigationViewModel.Instance.cbkProg.key[index].prog.type = null;
            }
        }

        /// <summary>
        /// The media index is reset to 1 rather than 0.
        /// </summary>
        public void CBK_MediaReset(byte index)
        {
            NavigationViewModel.Instance.cbkProg.key[index].media.index = 1;
            NavigationViewModel.Instance.cbkProg.key[index].media.data = 0;
        }

        /// <summary>
        /// Puts the slot back to MOD mode and clears its trigger, mod, program and media parts;
        /// whether the slot still counts as used afterwards is decided by its IsUsed.
        /// </summary>
        public void CBK_Reset(byte index)
        {
            NavigationViewModel.Instance.cbkProg.key[index].mode = key_mode_t.MOD;
            CBK_TrigReset(index);
            CBK_ModReset(index);
            CBK_ProgReset(index);
            CBK_MediaReset(index);
        }  

        /// <summary>
        /// An index at or above key_cnt only shows a message box and changes nothing; otherwise the
        /// slot is reset, the counts are recomputed and the list is rebuilt, in that order, because
        /// UpdateCBKList reads the new key_cnt.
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
                System.Windows.MessageBox.Show("不存在此組合鍵內容");
            }
        }

        /// <summary>
        /// Scans all 32 slots. Every used slot adds 1 to key_cnt, and only PROG-mode slots add
        /// their prog.step. For example, used slots in MOD mode, PROG mode with step 5 and PROG
        /// mode with step 12 give key_cnt 3 and all_step 17. A sum above 65535 wraps through the
        /// ushort cast.
        /// </summary>
        public ushort UpdateCntStep()
        {
            ushort step_sum = 0;
            byte key_cnt = 0;

            for (int i = 0; i < 32; i++)
            {
                if (NavigationViewModel.Instance.cbkProg.key[i].IsUsed == true)
                {
                    key_cnt++;                 
                    if (NavigationViewModel.Instance.cbkProg.key[i].mode == key_mode_t.PROG)
                    {                       
                        step_sum = (ushort)(step_sum + NavigationViewModel.Instance.cbkProg.key[i].prog.step);
                    }
                }
            }
            NavigationViewModel.Instance.cbkProg.key_cnt = key_cnt;
            NavigationViewModel.Instance.cbkProg.all_step = step_sum;

            return step_sum;
        }

        /// <summary>
        /// Only slots 0 to key_cnt-1 are scanned, so a used slot at or past key_cnt is not listed.
        /// Each new item receives the slot's parts and its list position as Index, and
        /// CBKItemChange is subscribed to it.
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
                        CBKList.Add(new combo_key(
                            NavigationViewModel.Instance.cbkProg.key[i].trig_key,
                            CBKList.Count,
                            NavigationViewModel.Instance.cbkProg.key[i].mode,
                            NavigationViewModel.Instance.cbkProg.key[i].mod,
                            NavigationViewModel.Instance.cbkProg.key[i].prog,
                            NavigationViewModel.Instance.cbkProg.key[i].media
                            ));

                        CBKList[CBKList.Count - 1].PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(CBKItemChange);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one report into the connected device's send ring at writeAddr. Bytes 0 and 1 are
        /// the same values that every sender here writes, byte 2 is 3, byte 6 is the list index,
        /// and byte 7 is 1 or 0 for the checkbox state. Bytes not written keep whatever that ring
        /// entry held before. writeAddr then wraps at 512.
        /// </summary>
        private void cbk_state_send(byte index, bool state)
        {
            MainWindowViewModel.Instance.EnabledLevel--;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
          data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
           data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
           data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
            data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            if (state)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 1;
            }
            else
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 0;
            }

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Skips everything, including the EnabledLevel change, when conn_index is -1. The
        /// recomputed step total goes little-endian into bytes 3 and 4, so 300 (0x012C) gives 44
        /// and 1. Byte 2 is 4, byte 5 is the new key_cnt, and byte 6 is the removed index.
        /// </summary>
        public void cbk_remove_cmd(byte index)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                ushort step_sum = UpdateCntStep();

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)step_sum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(step_sum >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 4;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Like cbk_remove_cmd, nothing is queued when no device is connected (conn_index -1);
        /// the UI level IMPORT lowered is then put back.
        /// </summary>
        private void CBKN_WRITE_send()
        {
                if (NavigationViewModel.Instance.conn_index == -1)
                {
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    {
                        MainWindowViewModel.Instance.EnabledLevel++;
                    }
                    return;
                }

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 6;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;           
        }


        /// <summary>
        /// Queues a header-only report with byte 2 set to 8 after lowering EnabledLevel; CLEAR is
        /// its only caller.
        /// </summary>
        private void CBKN_IND_send()
        {
            MainWindowViewModel.Instance.EnabledLevel--;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
              data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
              data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
              data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 8;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            
        }

        #endregion

        #region IMPLEMENT ABSTRACT METHOD

        public override void PageThread_Proc()
        {
        }
        #endregion
    }
}
