/*
 * Drives the page where a combo key's trigger keys are captured and its action mode is then
 * picked. On OPEN, when ComboKeyProgViewModel.Instance.new_cbk_index is -1, it starts a fresh
 * ComboKey, a keyboard Hook and a background thread that drains the hook's FIFOs. Otherwise it
 * clones the stored entry at that index, lists its trigger keys and goes straight to the MOD page.
 * Each captured press sets one bit in cur_cbk.trig_key, a six-entry array of per-row bitmasks, and
 * appends the key's label to TrigList on the UI thread. NEXT, turning IsRecording off and
 * unloading each stop capture the same way: reset the thread event, clear the hook and drop it.
 */
#region using

using RenraDex.Helpers;
using System;
using System.Windows.Input;
using System.Windows;
using System.Threading;
using Microsoft.Win32.SafeHandles;
using System.Collections.ObjectModel;

#endregion using

namespace RenraDex.Keyboard.SK75
{
    public class CBKTrigViewModel : ViewModelBase
    {
        private static CBKTrigViewModel _CBKTrigViewModel = null;
        /// <summary>
        /// Lazily builds the instance on the first read. The setter can replace it, and setting
        /// null makes the next read build a new one.
        /// </summary>
        public static CBKTrigViewModel Instance
        {
            set { _CBKTrigViewModel = value; }
            get
            {
                if (_CBKTrigViewModel == null)
                    _CBKTrigViewModel = new CBKTrigViewModel();
                return _CBKTrigViewModel;
            }
        }
        /// <summary>
        /// Set by OPEN: either a new ComboKey for a new entry, or the result of Clone() on the
        /// stored entry being edited.
        /// </summary>
        public ComboKey cur_cbk;
        ObservableCollection<TrigText> _trigText;

        private Visibility _selectorVisible = Visibility.Hidden;

        /// <summary>
        /// Set by CLOSE and SELECTOR_RETURN, and cleared by OPEN and when recording stops.
        /// </summary>
        private bool TrigFlagJustSet = false;
        public Hook hook;
        /// <summary>
        /// Null for a new key. When editing, it holds a copy of the stored trigger array taken by
        /// OPEN.
        /// </summary>
        private uint[] last_trig_key;
        /// <summary>
        /// Created once by InitHook and reused by every later OPEN.
        /// </summary>
        private Thread _hookThread;
        /// <summary>
        /// Gates HookThread: Set lets its loop run, and Reset parks it at WaitOne on its next pass.
        /// </summary>
        private ManualResetEvent _hookThreadEvent;


        public CBKTrigViewModel()
        {
            TrigList = new ObservableCollection<TrigText>();
        }

        public ObservableCollection<TrigText> TrigList
        {
            set
            {
                _trigText = value;
                OnPropertyChanged("TrigList");
            }
            get
            {
                return _trigText;
            }
        }

        private bool _isTipShow = false;
        public bool IsTipShow
        {
            set
            {
                _isTipShow = value;
                OnPropertyChanged("IsTipShow");
              
            }
            get
            {
                return _isTipShow;
            }
        }

        private bool _progFullTipShow = false;
        public bool ProgFullTipShow
        {
            set
            {
                _progFullTipShow = value;
                OnPropertyChanged("ProgFullTipShow");
            }
            get
            {
                return _progFullTipShow;
            }
        }

        public Visibility SelectorVisible
        {
            set
            {
                _selectorVisible = value;
                OnPropertyChanged("SelectorVisible");
            }
            get
            {
                return _selectorVisible;
            }
        }


        private bool _isRecording = false;
        /// <summary>
        /// Acts only on a real change. Turning recording off tears down the hook and device hook
        /// mode like UnloadedCmd_Execute does. Turning it on only raises the notification.
        /// </summary>
        public bool IsRecording
        {
            set
            {
                if (_isRecording != value)
                {
                    _isRecording = value;
                    if (!_isRecording)
                    {
                        if (hook != null)
                        {
                            // Resets before the field is nulled, so the thread stops at WaitOne
                            // instead of polling with no hook.
                            _hookThreadEvent.Reset();
                            hook.HookClear();
                            hook = null;
                        }

                        // conn_index of -1 means no connection is selected, and hidDev is checked
                        // too before the stop command is sent.
                        if (NavigationViewModel.Instance.conn_index != -1 &&
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();

                        if (TrigFlagJustSet)
                        {
                            TrigFlagJustSet = false;
                        }

                        ComboKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }
                    OnPropertyChanged("IsRecording");
                }
            }
            get
            {
                return _isRecording;
            }
        }

        #region Implement


        public override void LoadedCmd_Execute(object parameter)
        {
            IsTipShow = false;
            // Each page load re-runs OPEN, so the trigger list and flags start fresh every time.
            PageCmd.Execute("OPEN");

        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                _hookThreadEvent.Reset();
                hook.HookClear();
                hook = null;
            }

            if (NavigationViewModel.Instance.conn_index != -1 &&
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            ComboKeyProgViewModel.Instance.KeyDownClear();
            ProgFullTipShow = false;
            if (ComboKeyProgViewModel.Instance.curKey != null)
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            if (TrigList.Count > 0)
                TrigList.Clear();
            // Putting the index back to -1 makes the next OPEN treat the page as creating a new
            // key.
            ComboKeyProgViewModel.Instance.new_cbk_index = -1;
            // Unloading also hides the mode selector, so the next visit starts with it hidden.
            SelectorHide();
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a CBKTrigPageCmd, matched case-insensitively.
            // An unknown name makes Enum.Parse throw.
            switch ((CBKTrigPageCmd)Enum.Parse(typeof(CBKTrigPageCmd), (string)parameter, true))
            {
                case CBKTrigPageCmd.OPEN:
                    {
                        TrigFlagJustSet = false;

                        if (TrigList.Count > 0)
                            TrigList.Clear();
                        ComboKeyProgViewModel.Instance.TrigFlagClear();
                        last_trig_key = null;
                        if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
                        {
                            cur_cbk = new ComboKey();

                            // The thread is started only on the first new-key OPEN. Later ones
                            // just re-signal the existing thread.
                            if (_hookThread == null)
                                InitHook();

                            if (NavigationViewModel.Instance.conn_index != -1 &&
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();

                            // The hook is created before the event is Set, so the woken thread
                            // finds a hook to read.
                            hook = new Hook(HookMode.KB);
                            _hookThreadEvent.Set();
                        }
                        else
                        {
                            // Editing branch: the trigger bits are copied, shown as labels and
                            // marked in the key flags, and capture is not started.
                            cur_cbk = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].Clone();
                            last_trig_key = (uint[])cur_cbk.trig_key.Clone();
                            TrigKeyToList(last_trig_key);
                            ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);
                            // Re-enters this method with MOD, so an edited key opens on the MOD
                            // page with cur_cbk.mode set to MOD.
                            PageCmd_Execute("MOD");
                        }
                        IsEnabled = true;
                        break;
                    }
                case CBKTrigPageCmd.CLEAR:
                    {
                        // Six rows, matching the six entries that TrigKeyToList scans. The pressed
                        // flags in pkb are left as they are.
                        cur_cbk.trig_key = new uint[6];
                        TrigList.Clear();

                        break;
                    }
                case CBKTrigPageCmd.NEXT:
                    {
                        if (hook != null)
                        {
                            _hookThreadEvent.Reset();
                            hook.HookClear();
                            hook = null;
                        }
                        if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
                        {
                            ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);
                            // For a new key, key_cnt becomes its index, the slot just after the
                            // existing keys. Because of this, a later OPEN takes the editing
                            // branch.
                            ComboKeyProgViewModel.Instance.new_cbk_index = NavigationViewModel.Instance.cbkProg.key_cnt;
                        }
                        SelectorShow();
                        break;
                    }

                case CBKTrigPageCmd.MOD:
                    {
                        cur_cbk.mode = KEY_MODE.MOD;
                        CurPage = new Uri("View/SK75/CBK_Trigger_MOD.xaml", UriKind.Relative);
                        SelectorHide();
                        break;
                    }
                case CBKTrigPageCmd.PROG:
                    {
                        cur_cbk.mode = KEY_MODE.PROG;
                        CurPage = new Uri("View/SK75/CBK_Trigger_PROG.xaml", UriKind.Relative);
                        SelectorHide();
                        break;
                    }
                case CBKTrigPageCmd.MEDIA:
                    {
                        cur_cbk.mode = KEY_MODE.MEDIA;
                        CurPage = new Uri("View/SK75/CBK_Trigger_MEDIA.xaml", UriKind.Relative);
                        SelectorHide();
                        break;
                    }
                case CBKTrigPageCmd.SAVE:
                    {
                        Save();
                        break;
                    }

                case CBKTrigPageCmd.SELECTOR_RETURN:
                case CBKTrigPageCmd.CLOSE:
                    {
                        // CLOSE and SELECTOR_RETURN share this branch: the page is disabled and
                        // capture is not stopped here.
                        IsEnabled = false;
                        TrigFlagJustSet = true;
                        break;
                    }

                case CBKTrigPageCmd.RECORD:
                    {

                        break;
                    }

                case CBKTrigPageCmd.COMPLETE:
                    {

                        break;
                    }

                default:
                    {
                        break;
                    }
            }
        }

        #endregion Implement

        #region Method

        /// <summary>
        /// Handles one hook event on the hook thread. delay is accepted but not used. Only keys
        /// whose low byte maps to a physical key reach the UI-thread work.
        /// </summary>
        private void TrigHookSend(uint delay, int wParam, int vkCode, bool isMouse)
        {
            // Only the low byte of vkCode indexes VK_TO_INDEX, and it is checked against the
            // table's row count first.
            if ((vkCode & 0xFF) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                byte row = KeyList.VK_TO_INDEX[vkCode & 0xFF, 0],
                    col = KeyList.VK_TO_INDEX[vkCode & 0xFF, 1];
                // A table entry of 255 in either column is rejected, as is any position IsPhyKey
                // refuses.
                if (KeyList.IsPhyKey(row, col) && row != 255 && col != 255)
                {
                    // Invoke is synchronous, so the hook thread waits until the UI thread has
                    // handled this event. Events are therefore applied one at a time, in FIFO
                    // order.
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        if ((wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN))
                        {
                            // The tip runs only on the first down edge. Auto-repeat KEYDOWNs find
                            // IsKeyDown already set and skip it.
                            KeyList.EnterDetected(vkCode, ref row, ref col);
                            if (!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown &&
                                !ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                            {
                                ProgFullTipShow = true;
                            }

                            if (isMouse)
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                            }
                            else
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                            }


                            // trig_key and ScanValueList use physical indexes, while pkb and
                            // keyStr use app indexes. That is why the index is converted here and
                            // converted back before the label lookup. For example, if the physical
                            // position is row 2, column 4, the first press ORs ScanValueList[4]
                            // into trig_key[2] and adds one label. A repeat finds the bit already
                            // set and adds nothing, so each key is listed once.
                            KeyList.AppToPhyIndex(ref row, ref col);
                            if ((cur_cbk.trig_key[row] & KeyList.ScanValueList[col]) == 0)   // Ignore if key is down
                            {
                                cur_cbk.trig_key[row] |= KeyList.ScanValueList[col];
                                KeyList.PhyToAppIndex(ref row, ref col);
                                TrigList.Add(new TrigText(KeyList.keyStr[row, col]));
                            }
                        }
                        else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
                        {

                            KeyList.EnterDetected(vkCode, ref row, ref col);

                            if (isMouse)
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

        /// <summary>
        /// Handles one clickKeyboardFIFO entry, whose row and col are already app indexes. state 1
        /// adds the key if it is not marked pressed and is physical. Any other state only clears
        /// IsMouseDown. delay is not used.
        /// </summary>
        private void ClickKeyboardSend(uint delay, Byte state, Byte row, Byte col)
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                if (state == 1)
                {
                    if (!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown &&
                                                !ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown &&
                                                KeyList.IsPhyKey(row, col))
                    {
                      
                        KeyList.AppToPhyIndex(ref row, ref col);
                        if ((cur_cbk.trig_key[row] & KeyList.ScanValueList[col]) == 0)   // Ignore if key is down
                        {                          
                            cur_cbk.trig_key[row] |= KeyList.ScanValueList[col];
                            KeyList.PhyToAppIndex(ref row, ref col);
                            TrigList.Add(new TrigText(KeyList.keyStr[row, col]));
                        }
                    }
                }
                else
                {
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                }
            });
        }

        /// <summary>
        /// The checks in SelectorShow and SelectorHide skip the property setter when nothing
        /// changes, so no needless change notification is raised.
        /// </summary>
        private void SelectorShow()
        {
            if (SelectorVisible != Visibility.Visible)
                SelectorVisible = Visibility.Visible;

        }

        private void SelectorHide()
        {
            if (SelectorVisible == Visibility.Visible)
                SelectorVisible = Visibility.Hidden;

        }

        /// <summary>
        /// Clears the trigger list when key.step is positive. Otherwise it throws, so a ProgKey
        /// with step zero or less is rejected.
        /// </summary>
        private void EditBuildProg(ProgKey key)
        {
            if (key.step > 0)
            {
                if (TrigList.Count > 0)
                    TrigList.Clear();
            }
            else
                throw new Exception("PROG_KEY_DATA_ERR");   // Invalid
        }

        /// <summary>
        /// Rebuilds TrigList from a stored trigger array in row-major order: rows 0 to 5, columns 0
        /// to 14. A bit counts only if every bit of ScanValueList[j] is set, and each hit is
        /// converted to an app index to get its keyStr label. trigKey must have at least six
        /// entries.
        /// </summary>
        private void TrigKeyToList(uint[] trigKey)
        {
            string strB = "";
            byte row = 0, col = 0;
            for (int i = 0; i < 6; i++)
            {
                for (uint j = 0; j < 15; j++)
                {
                    if ((trigKey[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
                    {
                        if (strB != "")
                            strB += " + ";
                        row = (byte)i;
                        col = (byte)j;
                        KeyList.PhyToAppIndex(ref row, ref col);
                        TrigList.Add(new TrigText(KeyList.keyStr[row, col]));
                    }
                }
            }
        }



        void Save()
        {

        }

        /// <summary>
        /// The event starts unsignaled, so the new thread blocks at WaitOne until OPEN sets it.
        /// </summary>
        void InitHook()
        {
            _hookThreadEvent = new ManualResetEvent(false);
            _hookThread = new Thread(HookThread);
            _hookThread.Priority = ThreadPriority.Highest;
            _hookThread.Start();
        }
        /// <summary>
        /// Consumer loop for the hook's ring buffers. Each pass takes at most one entry from
        /// hookFIFO and one from clickKeyboardFIFO. A read index wraps at MAX_PROG_STEP, so a value
        /// of MAX_PROG_STEP minus 1 goes back to 0. While the event stays set, the loop keeps
        /// polling.
        /// </summary>
        void HookThread()
        {
            while (true)
            {
                _hookThreadEvent.WaitOne();
                // Reads the field once, so the UI thread nulling this.hook during a pass does not
                // change the object used for the rest of that pass.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // The FIFO is empty when its read and write indexes are equal.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Entries with type 0 are treated as keyboard events, and the entry's hwnd
                        // field is passed in as the key code.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                            TrigHookSend(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay,
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        else
                            while (true)
                            {
                                ;
                            }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        ClickKeyboardSend(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // The thread sleeps only when all three FIFOs are empty, which keeps an idle
                    // but signaled thread from spinning at Highest priority.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr &&
                        hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr &&
                        hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        Thread.Sleep(1);
                    }
                }
                
            }
        }

        public void SendProgData(ProgKey prog_key, Byte phy_row, Byte phy_col, PROG_CMD prog_cmd)
        {

        }
        #endregion Method
    }
}
