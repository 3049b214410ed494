/*
 * A singleton WPF view model captures the trigger keys of a combo key. The OPEN page command
 * either starts a capture or loads an existing entry. A capture creates a keyboard hook, sends the
 * open command to the connected device and signals a worker thread. The worker drains the hook's
 * ring buffers and marshals each event to the UI thread, where a press sets a bit in
 * cur_cbk.trig_key and appends a label to TrigList. NEXT, leaving recording or unloading the page
 * tears the hook down, sends the end command and clears key-down state held by
 * ComboKeyProgViewModel.
 */
using System;
using System.Threading; 
using System.Windows;
using System.Collections.ObjectModel;

namespace RenraDex.Keyboard.M75F
{
    public class CBKTrigViewModel : RenraDex.Helpers.ViewModelBase
    {
        /// <summary>
        /// Created lazily by the Instance getter on first read, without locking; the setter can
        /// replace it.
        /// </summary>
        private static CBKTrigViewModel instance;

        public static CBKTrigViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CBKTrigViewModel();
                }
                return instance;
            }
            set => instance = value;
        }
         
        /// <summary>
        /// Combo key being edited: a new one for a fresh capture, or a clone of a stored entry.
        /// CLEAR and the hook handlers dereference it, so OPEN must run first.
        /// </summary>
        public ComboKey cur_cbk;

        private ObservableCollection<TrigText> _TrigList;
        public ObservableCollection<TrigText> TrigList
        {
            get
            {
                return this._TrigList;
            }
            set
            {
                this._TrigList = value;
                this.OnPropertyChanged(System.StringRes.trig_StringRes);
            }
        } 

        public CBKTrigViewModel()   
        {
            TrigList = new ObservableCollection<TrigText>();
        }
          
        /// <summary>
        /// Bound tip flag; LoadedCmd_Execute resets it to false on each page load.
        /// </summary>
        private bool _IsTipShow = false;
        public bool IsTipShow
        {
            get
            {
                return this._IsTipShow;
            }
            set
            {
                this._IsTipShow = value;
                this.OnPropertyChanged(System.StringRes.showAd_StringRes);
            }
        }  
         
        /// <summary>
        /// Raised by OnHookKey on a press of a key not already marked down; cleared whenever
        /// capture is torn down.
        /// </summary>
        private bool _ProgFullTipShow = false;
        public bool ProgFullTipShow
        {
            get
            {
                return this._ProgFullTipShow;
            }
            set
            {
                this._ProgFullTipShow = value;
                this.OnPropertyChanged(System.StringRes.tFTS_StringRes);
            }
        }

        /// <summary>
        /// Hidden rather than Collapsed, so in WPF the selector keeps its layout space while
        /// invisible.
        /// </summary>
        private Visibility _SelectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get
            {
                return this._SelectorVisible;
            }
            set
            {
                this._SelectorVisible = value;
                this.OnPropertyChanged(System.StringRes.sV_StringRes);
            }
        }

        private bool _IsRecording = false;
        public bool IsRecording
        {
            get
            {
                return this._IsRecording;
            }
            set
            {
                // Runs only on an actual change, so repeated writes of the same value do no
                // teardown and raise no notification.
                if (this._IsRecording != value)
                {
                    this._IsRecording = value;
                    if (this._IsRecording == false)
                    {
                        if (hook != null)
                        {
                            // The event is reset before the hook is cleared so the worker parks at
                            // WaitOne on its next pass. The worker keeps a local copy of the hook,
                            // so it may finish the current pass on the old instance.
                            TrigWaitEvt.Reset();
                            hook.HookClear();
                            hook = null;
                        }

                        // conn_index of -1 means no device is selected; the end command is sent
                        // only to a selected device that has a HID handle.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }

                        if (this._isSelectingCombinationKey == true)
                        {
                            this._isSelectingCombinationKey = false;
                        }

                        ComboKeyProgViewModel.Instance.KeyDownClear();

                        ProgFullTipShow = false;
                    }
                    this.OnPropertyChanged(System.StringRes.recordChange_StringRes);
                }
            }
        }

        /// <summary>
        /// Active keyboard hook whose FIFOs TrigWaitLoop polls; null whenever no capture is
        /// running.
        /// </summary>
        public Hook hook;

        /// <summary>
        /// Copy of the stored trigger array taken when OPEN edits an existing entry; a fresh
        /// capture resets it to null.
        /// </summary>
        private UInt32[] rsm_trig_key;

        /// <summary>
        /// Each load hides the tip and dispatches a navigation command through PageCmd.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsTipShow = false;
            this.PageCmd.Execute(System.StringRes.gotomod_StringRes);
        }

        /// <summary>
        /// Same teardown as IsRecording going false, plus deselecting the current key and clearing
        /// the trigger list. new_cbk_index is reset to -1 so the next OPEN starts a fresh capture
        /// instead of editing.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                TrigWaitEvt.Reset();
                hook.HookClear();
                hook = null;
            }

            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }

            ComboKeyProgViewModel.Instance.KeyDownClear();

            ProgFullTipShow = false;

            if (ComboKeyProgViewModel.Instance.curKey != null)
            {
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            }

            if (TrigList.Count > 0)
            {
                TrigList.Clear();
            }

            ComboKeyProgViewModel.Instance.new_cbk_index = -1;
            HideSelector();
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case; a name that matches no CBKTrigPageCmd member makes Enum.Parse
            // throw, and a non-string parameter fails the cast.
            CBKTrigPageCmd cmd = (CBKTrigPageCmd)Enum.Parse(typeof(CBKTrigPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case CBKTrigPageCmd.OPEN:
                    {
                        _isSelectingCombinationKey = false;

                        if (TrigList.Count > 0)
                        {
                            TrigList.Clear();
                        }

                        ComboKeyProgViewModel.Instance.TrigFlagClear();
                        rsm_trig_key = null;

                        // -1 means no stored entry is selected, so a new combo key is captured;
                        // any other value indexes cbkProg.key for editing.
                        if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
                        {
                            cur_cbk = new ComboKey();

                            // The worker thread is started once and never restarted; later
                            // captures only signal its event again.
                            if (TrigWaitThread == null)
                            {
                                StartTrigWaitThread();
                            }

                            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                            }

                            // Any previous hook is cleared before being replaced so two hooks
                            // never feed events at once.
                            if (hook != null)
                            {
                                hook.HookClear();
                            }
                            hook = new Hook(HookMode.KB);

                            // Setting the event last lets the worker start polling only after the
                            // hook exists.
                            TrigWaitEvt.Set();
                        }
                        else
                        {
                            cur_cbk = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].Clone();
                            // Cloning the array gives rsm_trig_key its own copy, so later bit
                            // changes on cur_cbk.trig_key do not alter it.
                            rsm_trig_key = (UInt32[])cur_cbk.trig_key.Clone();

                            ShowTrigKeys(rsm_trig_key);
                            ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);

                            // Re-enters this method with a second command, so the page navigation
                            // happens within the same OPEN call.
                            PageCmd_Execute(System.StringRes.mod_StringRes);
                        }

                        IsEnabled = true;
                        break;
                    }
                case CBKTrigPageCmd.CLEAR:
                    {
                        // Six zeroed words, one per physical row, matching the six rows
                        // ShowTrigKeys scans.
                        cur_cbk.trig_key = new UInt32[6];

                        TrigList.Clear();
                        break;
                    }
                case CBKTrigPageCmd.NEXT:
                    {
                        if (hook != null)
                        {
                            TrigWaitEvt.Reset();
                            hook.HookClear();
                            hook = null;
                        }

                        // For a new key the next free slot is reserved. With key_cnt of 3,
                        // new_cbk_index becomes 3, so a later OPEN on the page takes the edit
                        // branch until unload resets it.
                        if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
                        {
                            ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);
                            ComboKeyProgViewModel.Instance.new_cbk_index = NavigationViewModel.Instance.cbkProg.key_cnt;
                        }

                        ShowSelector();
                        break;
                    }
                case CBKTrigPageCmd.MOD:
                    {
                        cur_cbk.mode = KEY_MODE.MOD;
                        CurPage = new Uri(System.StringRes.modPage_StringRes, UriKind.Relative);
                        HideSelector();
                        break;
                    }
                case CBKTrigPageCmd.PROG:
                    {
                        cur_cbk.mode = KEY_MODE.PROG;
                        CurPage = new Uri(System.StringRes.gotoprog_StringRes, UriKind.Relative);
                        HideSelector();
                        break;
                    }
                case CBKTrigPageCmd.MEDIA:
                    {
                        cur_cbk.mode = KEY_MODE.MEDIA;
                        CurPage = new Uri(System.StringRes.gotomedia_StringRes, UriKind.Relative);
                        HideSelector();
                        break;
                    }
                case CBKTrigPageCmd.SAVE:
                    {
                        SaveTrig();
                        break;
                    }
                case CBKTrigPageCmd.SELECTOR_RETURN:
                // Both commands disable the page and mark that a combination key is being
                // selected; OPEN and stopping recording clear that mark.
                case CBKTrigPageCmd.CLOSE:
                    {
                        IsEnabled = false;
                        _isSelectingCombinationKey = true;
                        break;
                    }
            }
        }

        private bool _isSelectingCombinationKey = false;

        /// <summary>
        /// Runs on the worker thread. The low byte of vkCode indexes VK_TO_INDEX; codes beyond its
        /// rows are ignored, and a row or column of 0xff marks an unmapped key.
        /// </summary>
        private void OnHookKey(UInt32 timestamp, int wParam/* key value */, int vkCode/* key code */, bool is_mouse)
        {
            if ((vkCode & 0xff) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                byte row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                byte col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];

                if (KeyList.IsPhyKey(row, col))
                {
                    if (row != 0xff && col != 0xff)
                    {
                        // Invoke blocks the worker until the UI thread has applied the change,
                        // because TrigList and pkb are bound to the view.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                            { 
                                // EnterDetected may adjust row and col from vkCode before pkb is
                                // read.
                                KeyList.EnterDetected(vkCode, ref row, ref col);
                                if (!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                                {
                                    // Checked before the down flag is set below, so the tip is
                                    // raised only by the press that first marks the key down.
                                    ProgFullTipShow = true;
                                }

                                if (is_mouse == true)
                                {
                                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                                }
                                else
                                {
                                    ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                                }


                                // trig_key is indexed by physical row and scan bit. Converting to
                                // physical and back lets the bit test use hardware layout while
                                // the label uses keyStr's app layout.
                                KeyList.AppToPhyIndex(ref row, ref col);
                                // The bit test keeps each key from being added twice. Holding a
                                // key down adds one label however many key-down messages arrive.
                                if ((cur_cbk.trig_key[row] & KeyList.ScanValueList[col]) == 0)
                                {
                                    cur_cbk.trig_key[row] |= KeyList.ScanValueList[col];

                                    KeyList.PhyToAppIndex(ref row, ref col); /* 应用索引转换 */
                                    TrigList.Add(new TrigText(KeyList.keyStr[row, col]));
                                }
                            }
                            else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
                            {
                                /* 检测按键 */
                                KeyList.EnterDetected(vkCode, ref row, ref col);

                                if (is_mouse == true)
                                {
                                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                                }
                                else
                                {
                                    ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                                }
                            }
                        });
                    } 
                }
            }
        }

        /// <summary>
        /// Handles clicks on the on-screen keyboard from the worker thread. row and col arrive in
        /// app indices.
        /// </summary>
        private void OnClickKeyboard(UInt32 timestamp, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (state == 1) // 0松开 1按下
                {
                    // A press counts only if the key is not already held through the hook or a
                    // mouse press and is a physical key.
                    if (!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown && KeyList.IsPhyKey(row, col))
                    {
                        KeyList.AppToPhyIndex(ref row, ref col);
                        if ((cur_cbk.trig_key[row] & KeyList.ScanValueList[col]) == 0)
                        {
                            cur_cbk.trig_key[row] |= KeyList.ScanValueList[col];

                            KeyList.PhyToAppIndex(ref row, ref col); /* 应用索引转换 */
                            TrigList.Add(new TrigText(KeyList.keyStr[row, col]));
                        }
                    }
                }
                else
                {
                    // Any non-press state clears only the mouse flag; the keyboard flag is left to
                    // the hook's key-up handling.
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                }
            });
        }

        /// <summary>
        /// The guard avoids raising a change notification when the value would not change.
        /// </summary>
        private void ShowSelector()
        {
            if (this.SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        private void HideSelector()
        {
            if (this.SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }
        private void LoadProgKey(ProgKey progKey)
        {
            // A step count of zero or below makes the method throw; otherwise the trigger list is
            // emptied.
            if (progKey.step > 0)
            {
                if (TrigList.Count > 0)
                {
                    TrigList.Clear();
                }

                for (int i = 0; i < progKey.step; i++)
                {
                }
            }
            else
            {
                throw new Exception(" 故意的花费不菲");
            }
        }

        /// <summary>
        /// Scans all 6 rows by 15 columns and adds one label for each scan bit fully set in the row
        /// word. If trig_key[2] held the bits of ScanValueList[0] and ScanValueList[3], labels for
        /// physical (2,0) then (2,3) would be added in that order.
        /// </summary>
        private void ShowTrigKeys(UInt32[] trig_key)
        {
            string str = "";
            byte row = 0;
            byte col = 0;
            for (byte j = 0; j < 6; j++)
            {
                for (byte k = 0; k < 15; k++)
                {
                    if ((trig_key[j] & KeyList.ScanValueList[k]) == KeyList.ScanValueList[k])
                    {
                        if (str != "")
                        {
                            str += "、";
                        }
                        row = j;
                        col = k;
                        // Converted from physical to app indices because keyStr is laid out by app
                        // position.
                        KeyList.PhyToAppIndex(ref row, ref col);
                        TrigList.Add(new TrigText(KeyList.keyStr[row, col]));
                    }
                }
            }
        }

        public void SendProgData(ProgKey prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {

        }

        
        
        
        private void SaveTrig()
        {
        }
        
        /// <summary>
        /// Gates TrigWaitLoop: set while a hook is capturing, reset on every teardown.
        /// </summary>
        private ManualResetEvent TrigWaitEvt;
        private Thread TrigWaitThread;
        private void StartTrigWaitThread()
        {
            TrigWaitEvt = new ManualResetEvent(false);
            TrigWaitThread = new Thread(TrigWaitLoop);
            // Highest priority keeps hook events moving promptly while a capture is running.
            TrigWaitThread.Priority = ThreadPriority.Highest;
            TrigWaitThread.Start();
        }
        
        /// <summary>
        /// Loops for the life of the thread, blocking on TrigWaitEvt whenever capture is stopped.
        /// </summary>
        private void TrigWaitLoop()
        {
            while (true)
            {
                TrigWaitEvt.WaitOne();

                // A local copy keeps this pass on one hook even if another thread sets the field
                // to null meanwhile.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Type 0 entries are key events; their delay field becomes the timestamp
                        // and hwnd the key code passed to OnHookKey.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            OnHookKey(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }
                        // Ring-buffer advance: when readAddr is MAX_PROG_STEP - 1 it wraps to 0.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // At most one entry from each drained FIFO is handled per pass, so hook keys
                    // and on-screen clicks interleave.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        OnClickKeyboard(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // The 1 ms sleep happens only when every read index equals its write index;
                    // otherwise the loop polls again at once.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr && 
                        hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr && 
                        hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }
    }
}
