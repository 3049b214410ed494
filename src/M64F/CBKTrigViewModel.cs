/*
 * Records the trigger keys of a combo key for the M64F keyboard: the user presses keys, and each
 * new key is stored as a bit in the key's trigger-key rows and shown by name in a list. Opening
 * the page either creates a new combo key and starts keyboard capture, or clones an existing one
 * and rebuilds its list. A background thread waits on a manual-reset event and, while it is set,
 * drains the hook's ring buffers, marshalling each event to the UI thread. Stopping, leaving the
 * page or moving to the next step resets the event, clears the hook and sends the device its
 * end-of-hook command.
 */
using RenraDex.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace RenraDex.Keyboard.M64F
{
    /// <summary>
    /// CBKTrigViewModel
    /// </summary>
    public class CBKTrigViewModel : ViewModelBase
    {
        private static CBKTrigViewModel instance = null;
        /// <summary>
        /// Lazily creates the shared instance on first read, with no locking. The setter can
        /// replace it, and the constructor is public, so other instances can exist beside this one.
        /// </summary>
        public static CBKTrigViewModel Instance
        {
            get
            {
                if(instance == null)
                {
                    instance = new CBKTrigViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Starts as Hidden. It is shown by the Next command and hidden again once a mode is picked
        /// or the page unloads.
        /// </summary>
        private Visibility selectorVisible = Visibility.Hidden;

        public CBKTrigViewModel()
        {
            TrigList = new ObservableCollection<TrigText>();
        }

        /// <summary>
        /// The combo key being edited. It is replaced on every Open: by a new key when creating, or
        /// by a clone when editing, so changes do not reach the stored program until it is saved.
        /// </summary>
        public ComboKey cur_cbk;

        private ObservableCollection<TrigText> trigList;
        /// <summary>
        /// Holds the display names of the trigger keys in the order they were added. Each key
        /// appears at most once, because a name is only added when its trigger bit was not already
        /// set.
        /// </summary>
        public ObservableCollection<TrigText> TrigList
        {
            get { return trigList; }
            set { trigList = value; RaisePropertyChanged("TrigList"); }
        }

        private bool isTipShow = false;
        public bool IsTipShow
        {
            get { return isTipShow; }
            set { isTipShow = value; RaisePropertyChanged("IsTipShow"); }
        }

        /// <summary>
        /// Set when a key goes down that is not already marked down, and cleared when recording
        /// stops or the page unloads.
        /// </summary>
        private bool progFullTipShow = false;
        public bool ProgFullTipShow
        {
            get { return progFullTipShow; }
            set { progFullTipShow = value; RaisePropertyChanged("ProgFullTipShow"); }
        }

        public Visibility SelectorVisible
        {
            get { return selectorVisible; }
            set { selectorVisible = value; RaisePropertyChanged("SelectorVisible"); }
        }

        /// <summary>
        /// Set by the Selector Return and Close commands. Open and stopping recording clear it
        /// again.
        /// </summary>
        private bool isCmdNextSend = false;

        private bool isRecording = false;
        public bool IsRecording
        {
            get { return isRecording; }
            set
            {
                // Acts only when the value changes, so setting the same value twice raises no
                // notification and repeats no teardown.
                if(isRecording != value)
                {
                    isRecording = value;

                    if (!isRecording)
                    {
                        if (hook != null)
                        {
                            
                            // Resetting the event first makes the worker block at its next wait
                            // instead of polling the hook that is being cleared.
                            manualResetEvent.Reset();
                            hook.HookClear();
                            hook = null;
                        }
                    
                        // Sends the end-of-hook command only when a device connection is selected
                        // and it has a HID device.
                        if (NavigationViewModel.Instance.conn_index != -1)
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();

                        if (isCmdNextSend == true)
                            isCmdNextSend = false;

                        // Clears the pressed state of the on-screen keys, so no key stays marked
                        // down once capture ends.
                        ComboKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }

                    RaisePropertyChanged("IsRecording");
                }
            }
        }

        /// <summary>
        /// Non-null only while keyboard capture is active. The worker thread reads a local copy of
        /// it, because the UI thread can null it at any time.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// A copy of the trigger keys of the combo key being edited. It stays null when a new key
        /// is being created.
        /// </summary>
        private uint[] trig_key_old;

        public override void LoadedCmd_Execute(object parameter)
        {
            IsTipShow = false;
            // The page command parses its text ignoring case, so "Open" selects the OPEN case.
            PageCmd.Execute("Open");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Runs the same teardown as stopping recording, then also clears the selection, the
            // list and the pending key index, so the next Open starts as a new key.
            if (hook != null)
            {
                manualResetEvent.Reset();
                hook.HookClear();
                hook = null;
            }
          
            if (NavigationViewModel.Instance.conn_index != -1)
                if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();

            ComboKeyProgViewModel.Instance.KeyDownClear();
            ProgFullTipShow = false;
            if (ComboKeyProgViewModel.Instance.curKey != null)
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;

            if(TrigList.Count > 0)
                TrigList.Clear();
            // Minus one marks "no existing key chosen". Open reads this to decide between creating
            // a new key and editing a stored one.
            ComboKeyProgViewModel.Instance.new_cbk_index = -1;
            SelectorVisibleHide();
        }

        private System.Threading.Thread m_thread;
        /// <summary>
        /// Created together with the worker thread. While set, the worker keeps polling the hook
        /// buffers; while reset, it blocks.
        /// </summary>
        private ManualResetEvent manualResetEvent;

        public override void PageCmd_Execute(object parameter)
        {
            // A parameter that is not a string throws InvalidCastException, and text that names no
            // CBKTrigPageCmd value throws ArgumentException from Enum.Parse.
            CBKTrigPageCmd cmd = (CBKTrigPageCmd)Enum.Parse(typeof(CBKTrigPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case CBKTrigPageCmd.OPEN:
                    isCmdNextSend = false;
                    if (TrigList.Count > 0)
                        TrigList.Clear();
                    ComboKeyProgViewModel.Instance.TrigFlagClear();
                    trig_key_old = null;
                    if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
                    {
                        cur_cbk = new ComboKey();

                        // The worker thread is created only once and then reused across later
                        // Opens; only the event and the hook change between sessions.
                        if(m_thread == null)
                        {
                            MannualThreadInit();
                        }

                        if (NavigationViewModel.Instance.conn_index != -1)
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        // The hook must exist before the event is set, so the worker finds a hook
                        // once it wakes.
                        hook = new Hook(HookMode.KB);
                        manualResetEvent.Set();
                    }
                    else
                    {
                        // Editing path: the stored key is cloned and its trigger rows are copied
                        // again, so the list is rebuilt from a separate array. No hook is created
                        // on this path.
                        cur_cbk = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].Clone();

                        trig_key_old = (uint[])cur_cbk.trig_key.Clone();
                       
                        TrigList_Init(trig_key_old);

                        ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);
                        // The RECORD case changes nothing, so this call only re-parses the
                        // command.
                        PageCmd_Execute("Record");
                    }

                    IsEnabled = true;
                    break;
                case CBKTrigPageCmd.CLEAR:
                    // Five zero words clear every trigger bit, one word per matrix row.
                    cur_cbk.trig_key = new uint[5] { 0, 0, 0, 0, 0 };
               
                    TrigList.Clear();
                    break;

                case CBKTrigPageCmd.NEXT:
                    // Capture stops here, so no key pressed while the mode selector is open is
                    // added to the trigger.
                    if (hook != null)
                    {
                        manualResetEvent.Reset();
                        hook.HookClear();
                        hook = null;
                    }

                    if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
                    {
                        ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);
                        // A new key takes the index just past the keys the program already holds;
                        // for example, with 3 stored keys it becomes index 3.
                        ComboKeyProgViewModel.Instance.new_cbk_index = NavigationViewModel.Instance.cbkProg.key_cnt;
                    }

                    SelectorVisibleShow();
                    break;

                case CBKTrigPageCmd.MOD:
                    // Each mode case records the mode on the key, moves to that mode's page and
                    // hides the selector. The page Uri is relative to the application.
                    cur_cbk.mode = KEY_MODE.MOD;
                    CurPage = new Uri("Keyboard/M64F/CBKTrigMod.xaml", UriKind.Relative);
                    SelectorVisibleHide();
                    break;
                case CBKTrigPageCmd.PROG:
                    cur_cbk.mode = KEY_MODE.PROG;
                    CurPage = new Uri("Keyboard/M64F/CBKTrigProg.xaml", UriKind.Relative);
                    SelectorVisibleHide();
                    break;
                case CBKTrigPageCmd.MEDIA:
                    cur_cbk.mode = KEY_MODE.MEDIA;
                    CurPage = new Uri("Keyboard/M64F/CBKTrigMedia.xaml", UriKind.Relative);
                    SelectorVisibleHide();
                    break;

                case CBKTrigPageCmd.SAVE:
                    SAVE_Execute();
                    break;

                case CBKTrigPageCmd.SELECTOR_RETURN:   
                case CBKTrigPageCmd.CLOSE:
                    // Disables the page and marks that a command is pending; neither case stops
                    // the hook.
                    IsEnabled = false;
                    isCmdNextSend = true;
                    break;

                case CBKTrigPageCmd.RECORD:
                case CBKTrigPageCmd.COMPLETE:   
                case CBKTrigPageCmd.ATK_ADD:
                case CBKTrigPageCmd.ATK_ADD_COMPLETE:
                case CBKTrigPageCmd.APPLY_DELAY:
                case CBKTrigPageCmd.CANCEL_DELAY:
                case CBKTrigPageCmd.ERROR:
                    break;
            }
        }

        private void Hook_HookEvent(uint type, int wParam, int vkCode, bool isMouse)
        {
            // Only the low byte of the virtual-key code is used, and codes past the first
            // dimension of the lookup table are dropped before indexing.
            if ((vkCode & 0xFF) >= KeyList.VK_TO_INDEX.GetLength(0))
            {
                return;
            }

            byte row = KeyList.VK_TO_INDEX[vkCode & 0xFF, 0];
            byte clo = KeyList.VK_TO_INDEX[vkCode & 0xFF, 1];

            // Keys that are not physical keys, or whose row or column maps to 0xFF, are ignored.
            if (KeyList.IsPhyKey(row, clo))
            {
                if (row != 0xFF && clo != 0xFF)
                {
                    // Invoke is synchronous, so the worker waits here until the UI thread has
                    // updated the key states and the list.
                    App.Current.Dispatcher.Invoke(delegate {
                        if ((wParam == Hook.WM_KEYDOWN) || (wParam == Hook.WM_SYSKEYDOWN))
                        {
                            // EnterDetected and the tip run only for a key not already marked down
                            // by keyboard or mouse. Auto-repeat key-downs skip them.
                            if (ComboKeyProgViewModel.Instance.pkb[row, clo].IsKeyDown == false &&
                                ComboKeyProgViewModel.Instance.pkb[row, clo].IsMouseDown == false)
                            {
                                KeyList.EnterDetected(vkCode, ref row, ref clo);
                                ProgFullTipShow = true;
                            }
                            if (isMouse)
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, clo].IsMouseDown = true;
                            }
                            else
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, clo].IsKeyDown = true;
                            }

       
                            // The trigger bits are kept in physical row and column order, so the
                            // index is converted here, and converted back before looking up the
                            // display name.
                            KeyList.AppToPhyIndex(ref row, ref clo);
                            // If the key's bit is already set, as on a repeated key-down, nothing
                            // is added. This keeps both the bit mask and the list free of
                            // duplicates.
                            if ((cur_cbk.trig_key[row] & KeyList.ScanValueList[clo]) == 0)
                            {
                                cur_cbk.trig_key[row] |= KeyList.ScanValueList[clo];
                    
                                KeyList.PhyToAppIndex(ref row, ref clo);
     
                                TrigList.Add(new TrigText(KeyList.keyStr[row, clo]));
                            }
                        }
                        else if ((wParam == Hook.WM_KEYUP) || (wParam == Hook.WM_SYSKEYUP))
                        {
                            // Key-up applies the same EnterDetected adjustment before clearing the
                            // down flag, so it clears the same cell that key-down set.
                            KeyList.EnterDetected(vkCode, ref row, ref clo);
                            if (isMouse)
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, clo].IsMouseDown = false;
                            }
                            else
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, clo].IsKeyDown = false;
                            }
                        }


                    });

                    
                }


            }

            return;
        }

   
        /// <summary>
        /// Handles presses on the on-screen keyboard. The row and column arrive in application
        /// order and are converted the same way as hook events.
        /// </summary>
        void Hook_ClickKeyboardEvent(uint type, byte state, byte row, byte col)
        {
            App.Current.Dispatcher.Invoke(delegate {
                // State 0x01 is treated as a press. Any other state only clears the mouse-down
                // flag of that cell.
                if (state == 0x01)
                {
                    if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false &&
                        ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false)
                    {
                        if (KeyList.IsPhyKey(row, col))
                        {

                            KeyList.AppToPhyIndex(ref row, ref col);
                            if ((cur_cbk.trig_key[row] & KeyList.ScanValueList[col]) == 0)
                            {
                                cur_cbk.trig_key[row] |= KeyList.ScanValueList[col];

                                KeyList.PhyToAppIndex(ref row, ref col);                  
                                TrigList.Add(new TrigText(KeyList.keyStr[row, col]));
                            }
                        }



                    }
                }
                else
                {
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                }
            });
        }

        /* common */
        void SelectorVisibleShow()
        {
            // Assigns only on change, so an already visible selector raises no extra
            // PropertyChanged.
            if (SelectorVisible != Visibility.Visible)
                SelectorVisible = Visibility.Visible;
        }

        void SelectorVisibleHide()
        {
            if (SelectorVisible == Visibility.Visible)
                SelectorVisible = Visibility.Hidden;
        }

        /// <summary>
        /// Throws when the step count is not positive; otherwise it only empties the list.
        /// </summary>
        void TrigList_Init(ProgKey prog_key)
        {
            if (prog_key.step > 0)
            {
                if (TrigList.Count > 0)
                    TrigList.Clear();
            }
            else
                throw new Exception("Prog step is non exist");
        }

        void TrigList_Init(uint[] key_mk)
        {
            string str = "";
            byte r = 0;
            byte c = 0;
   
            // Scans a fixed 5 by 14 matrix, so the mask needs at least five rows and the scan
            // table at least fourteen entries. It appends to the list without clearing it; Open
            // clears the list first.
            for (int row = 0; row < 5; row++)
            {
                for (int col = 0; col < 14; col++)
                {
                    // A key counts only when every bit of its scan value is set in that row.
                    if ((key_mk[row] & KeyList.ScanValueList[col]) == KeyList.ScanValueList[col])
                    {
                        if (str != "")
                            str += " + ";
                        r = (byte)row;
                        c = (byte)col;
                        // Converts the physical matrix position to application order before the
                        // name lookup, matching the key-down path.
                        KeyList.PhyToAppIndex(ref r, ref c);

                        TrigList.Add(new TrigText(KeyList.keyStr[r, c]));
                    }
                }
            }
        }


        /* M64F 无发送 */
        public void SendProgData(ProgKey prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {

        }
        

        private void SAVE_Execute()
        {
 
        }

        /* M64F Task */
        private void MannualThreadInit()
        {
            // The event starts unsignaled, so the new thread blocks until Open sets it after
            // creating the hook.
            manualResetEvent = new ManualResetEvent(false);
            m_thread = new System.Threading.Thread(ManualThread);
            // Runs at highest priority so that hook events are drained with little delay.
            m_thread.Priority = ThreadPriority.Highest;
            m_thread.Start();
        }

        private void ManualThread()
        {
            while (true)
            {
                // Blocks while the event is reset, so the thread uses no CPU between recording
                // sessions.
                manualResetEvent.WaitOne();

                // The hook field can be cleared from the UI thread at any time, so each pass
                // works on a local copy taken once here.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Each buffer is a ring: it is empty when the read and write positions are
                    // equal, and each pass takes at most one entry from it.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Only keyboard-type entries are handled. The entry's delay, wParam and
                        // hwnd fields carry the type, message and key code, and the event is
                        // marked as not from a mouse.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == (byte)Hook.TYPE.KB_TYPE)
                        {
                            Hook_HookEvent(
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].delay,
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd,
                                false);
                        }

                        // The read position wraps modulo MAX_PROG_STEP; reading slot MAX_PROG_STEP
                        // minus one moves it back to 0.
                        hook.hookFIFO.readAddr += 1;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

 

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        Hook_ClickKeyboardEvent(
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);


                        hook.clickKeyboardFIFO.readAddr += 1;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }


                    
                    // Sleeps one millisecond only when all three buffers are empty, so the loop
                    // does not spin at full speed while waiting for input.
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
