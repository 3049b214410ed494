/*
 * Records the trigger keys of a combo key. Each pressed key is stored as a bit in a per-row mask
 * in cur_cbk.trig_key and shown as a label in TrigList. OPEN either starts a new combo key or
 * loads an existing one by index. For a new key it tells the connected device to start hooking and
 * releases a background thread that polls a keyboard Hook's ring buffers. That thread passes each
 * event to a handler, which switches to the UI thread through the dispatcher before it touches
 * TrigList or the pressed-key flags kept in ComboKeyProgViewModel. NEXT stops the hook and shows
 * the mode selector; stopping recording or unloading the page tears everything down again.
 */
using RenraDex.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.Mix64
{
    public class CBKTrigViewModel : ViewModelBase
    {
        #region 单例

        /// <summary>
        /// Backing field for the shared instance; it is created lazily on the first get, and the
        /// setter can replace it.
        /// </summary>
        private static CBKTrigViewModel _instance;
        public static CBKTrigViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CBKTrigViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }

        }
        #endregion

        /// <summary>
        /// The combo key being edited. OPEN sets it, either to a fresh ComboKey or to a clone of a
        /// stored key, so edits do not touch cbkProg until it is saved.
        /// </summary>
        public ComboKey cur_cbk;
        public CBKTrigViewModel()
        {
            TrigList = new ObservableCollection<TrigText>();
        }
        ObservableCollection<TrigText> _TrigList;
        public ObservableCollection<TrigText> TrigList
        {
            get { return _TrigList; }
            set { _TrigList = value; NotifyPropertyChanged("TrigList"); }
        }

        bool _IsTipShow;
        public bool IsTipShow
        {
            get { return _IsTipShow; }
            set { _IsTipShow = value; NotifyPropertyChanged("IsTipShow"); }
        }

        bool _ProgFullTipShow;
        public bool ProgFullTipShow
        {
            get { return _ProgFullTipShow; }
            set { _ProgFullTipShow = value; NotifyPropertyChanged("ProgFullTipShow"); }
        }

        Visibility _SelectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get { return _SelectorVisible; }
            set { _SelectorVisible = value; NotifyPropertyChanged("SelectorVisible"); }
        }

        bool _IsRecording;
        public bool IsRecording
        {
            get { return _IsRecording; }
            set
            {
                // Acts only on a real change. Turning recording off stops the hook, tells the
                // connected device to stop hooking, clears the pressed-key flags and hides the
                // full tip.
                if (_IsRecording != value)
                {
                    _IsRecording = value;
                    if (!_IsRecording)
                    {
                        if (hook != null)
                        {
                            // The event is reset before the hook is dropped so the polling thread
                            // blocks at WaitOne on its next pass. A pass already running keeps the
                            // local Hook reference it took, so nulling the field does not pull it
                            // away mid-read.
                            hook_evt.Reset();
                            hook.HookClear();
                            hook = null;
                        }
                        // A conn_index of -1 means no device is connected; the hidDev check also
                        // skips a connected entry that has no device.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        if (is_prog_ed)
                        {
                            is_prog_ed = false;
                        }
                        ComboKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;

                    }
                    NotifyPropertyChanged("IsRecording");
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page always goes through the OPEN command, so the same setup path runs
            // whether a new or an existing key is edited.
            IsTipShow = false;
            PageCmd.Execute(CBKTrigPageCmd.OPEN.ToString());
        }
        /// <summary>
        /// Runs the same teardown as switching IsRecording off. It also deselects the current key,
        /// empties the list and hides the selector.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                hook_evt.Reset();
                hook.HookClear();
                hook = null;
            }
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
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
            // Resetting to -1 makes the next OPEN treat the page as creating a new combo key.
            ComboKeyProgViewModel.Instance.new_cbk_index = -1;

            SelectorVisible_Hidden();

        }
        /// <summary>
        /// Copy of the loaded key's trigger masks taken on OPEN for an existing key. It is null
        /// while a new key is being recorded.
        /// </summary>
        private uint[] old_trig_key;
        /// <summary>
        /// Set on CLOSE or SELECTOR_RETURN, and cleared by OPEN and when recording stops.
        /// </summary>
        bool is_prog_ed = false;
        public override void PageCmd_Execute(object parameter)
        {
            // The string parameter is parsed case-insensitively into the enum, so "open" and
            // "OPEN" both match. Enum.Parse throws on a name that is not in CBKTrigPageCmd.
            switch ((CBKTrigPageCmd)Enum.Parse(typeof(CBKTrigPageCmd), (string)parameter, true))
            {
                case CBKTrigPageCmd.OPEN:
                    {
                        is_prog_ed = false;
                        if (TrigList.Count > 0)
                        {
                            TrigList.Clear();
                        }
                        ComboKeyProgViewModel.Instance.TrigFlagClear();
                        old_trig_key = null;
                        // A new_cbk_index of -1 selects the new-key path; any other value is taken
                        // as the index of a stored key to edit.
                        if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
                        {
                            cur_cbk = new ComboKey();
                            // The polling thread is created once and then reused, since
                            // hook_thread stays set after the first OPEN.
                            if (hook_thread == null)
                            {
                                Init_Thread();
                            }
                            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                            // The hook must exist before the event is set, so the thread finds a
                            // non-null Hook as soon as it wakes.
                            hook = new Hook(HookMode.KB);
                            hook_evt.Set();
                        }
                        else
                        {
                            cur_cbk = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].Clone();

                            // The trigger array is cloned separately so old_trig_key keeps the
                            // loaded values even if cur_cbk.trig_key is changed later.
                            old_trig_key = (uint[])cur_cbk.trig_key.Clone();
                            TrigDisplay(old_trig_key);

                            ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);
                            // An existing key already has its trigger, so OPEN goes straight on to
                            // NEXT, which skips recording and shows the mode selector.
                            PageCmd_Execute(CBKTrigPageCmd.NEXT.ToString());
                        }
                        IsEnabled = true;
                        break;
                    }
                case CBKTrigPageCmd.CLEAR:
                    {
                        // Five rows matches the five rows that TrigDisplay scans.
                        cur_cbk.trig_key = new uint[5];
                        TrigList.Clear();
                        break;
                    }
                case CBKTrigPageCmd.NEXT:
                    {
                        {
                            if (hook != null)
                            {
                                hook_evt.Reset();
                                hook.HookClear();
                                hook = null;
                            }
                            if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
                            {
                                ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);
                                // A new key takes the slot after the last stored one. For example,
                                // with key_cnt at 3 the new key gets index 3.
                                ComboKeyProgViewModel.Instance.new_cbk_index = NavigationViewModel.Instance.cbkProg.key_cnt;
                            }
                            SelectorVisible_Visible();

                        }
                        break;
                    }
                case CBKTrigPageCmd.MOD:
                    {
                        cur_cbk.mode = KEY_MODE.MOD;
                        // Each mode command sets cur_cbk.mode and then navigates CurPage to that
                        // mode's page with a relative URI.
                        CurPage = new Uri("/Keyboard/Mix64/MacroMode.xaml", UriKind.Relative);
                        SelectorVisible_Hidden();
                        break;
                    }
                case CBKTrigPageCmd.PROG:
                    {
                        cur_cbk.mode = KEY_MODE.PROG;
                        CurPage = new Uri("/Keyboard/MixKeyFuncList.xaml", UriKind.Relative);
                        SelectorVisible_Hidden();
                        break;
                    }
                case CBKTrigPageCmd.MEDIA:
                    {
                        cur_cbk.mode = KEY_MODE.MEDIA;
                        CurPage = new Uri("/Keyboard/MediaList.xaml", UriKind.Relative);

                        SelectorVisible_Hidden();
                        break;
                    }
                case CBKTrigPageCmd.SAVE:
                    {
                        ComboKeySave();
                        break;
                    }
                case CBKTrigPageCmd.SELECTOR_RETURN:
                case CBKTrigPageCmd.CLOSE:
                    {
                        IsEnabled = false;
                        is_prog_ed = true;
                        break;
                    }
            }
        }
        #region 回调

        private void HookMsgPackHandler(uint type, int delay, int wParam, bool isMouse)
        {
            // Only the low byte of wParam indexes VK_TO_INDEX, and the bounds check keeps that
            // index inside the table's first dimension. A row or column of 0xff is treated as an
            // unmapped key.
            if (KeyList.VK_TO_INDEX.GetLength(0) > (wParam & 0xff))
            {
                byte srow = KeyList.VK_TO_INDEX[wParam & 0xff, 0];
                byte scol = KeyList.VK_TO_INDEX[wParam & 0xff, 1];
                if (KeyList.IsPhyKey(srow, scol) && srow != 0xff && scol != 0xff)
                {
                    // Invoke runs synchronously on the UI thread. TrigList is an
                    // ObservableCollection bound to the view, and the hook thread waits here until
                    // the UI has handled the event.
                    Application.Current.Dispatcher.Invoke(delegate ()
                    {
                        // The first pair of codes is handled as a press and the second pair as a
                        // release.
                        if (delay == 256 || delay == 260)
                        {
                            // The tip and EnterDetected run only on the first press, while neither
                            // the key flag nor the mouse flag is set. EnterDetected may rewrite
                            // srow and scol by reference.
                            if (ComboKeyProgViewModel.Instance.pkb[srow, scol].IsKeyDown == false && ComboKeyProgViewModel.Instance.pkb[srow, scol].IsMouseDown == false)
                            {
                                KeyList.EnterDetected(wParam, ref srow, ref scol);
                                ProgFullTipShow = true;
                            }
                            if (isMouse == true)
                            {
                                ComboKeyProgViewModel.Instance.pkb[srow, scol].IsMouseDown = true;
                            }
                            else
                            {
                                ComboKeyProgViewModel.Instance.pkb[srow, scol].IsKeyDown = true;
                            }
                            // trig_key is addressed in physical row and column, while keyStr uses
                            // app indexes. The position is converted to physical form for the bit
                            // test and back again for the label.
                            KeyList.AppToPhyIndex(ref srow, ref scol);
                            // The bit test keeps each key in the list only once. If the bit for
                            // this column is already set in trig_key[srow], a repeated press adds
                            // nothing.
                            if ((cur_cbk.trig_key[srow] & KeyList.ScanValueList[scol]) == 0)
                            {
                                cur_cbk.trig_key[srow] |= (KeyList.ScanValueList[scol]);
                                KeyList.PhyToAppIndex(ref srow, ref scol);
                                TrigList.Add(new TrigText(KeyList.keyStr[srow, scol]));

                            }
                        }
                        else if (delay == 257 || delay == 261)
                        {
                            KeyList.EnterDetected(wParam, ref srow, ref scol);
                            if (isMouse == true)
                            {
                                ComboKeyProgViewModel.Instance.pkb[srow, scol].IsMouseDown = false;
                            }
                            else
                            {
                                ComboKeyProgViewModel.Instance.pkb[srow, scol].IsKeyDown = false;
                            }
                        }
                    });
                }
            }


        }
        /// <summary>
        /// Handles row/column click events from the hook's second FIFO. A state of 1 adds the key,
        /// and any other state clears its mouse-down flag.
        /// </summary>
        private void HookMsgPackHandler_Mouse(uint type, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(delegate ()
            {
                if (state == 1)
                {
                    // A key is added only when it is a physical key and is not already held by
                    // keyboard or mouse. It is then deduplicated by the same bit test as the
                    // keyboard handler.
                    if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false && ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false && KeyList.IsPhyKey(row, col))
                    {
                        KeyList.AppToPhyIndex(ref row, ref col);
                        if ((cur_cbk.trig_key[row] & KeyList.ScanValueList[col]) == 0)
                        {
                            cur_cbk.trig_key[row] |= (KeyList.ScanValueList[col]);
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
        #endregion

        #region private
        /// <summary>
        /// The property is set only when it changes, which avoids redundant change notifications.
        /// </summary>
        private void SelectorVisible_Visible()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        private void SelectorVisible_Hidden()
        {
            // Only Visible is switched to Hidden; any other value is left as it is.
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }
        private void ProgKey_Display(ProgKey item)
        {
            // The list is cleared when the step count is positive, and a step count of zero
            // throws.
            if (item.step > 0)
            {
                if (TrigList.Count > 0)
                {
                    TrigList.Clear();
                }
                for (int i = 0; i < item.step; i++)
                {
                }
            }
            else
            {
                throw new Exception("模式异常");
            }
        }
        private void TrigDisplay(uint[] trig)
        {
            string str = "";
            byte r = 0, c = 0;
            // Scans a 5-by-14 grid. A key counts when every bit of ScanValueList[col] is set in
            // trig[row].
            for (byte row = 0; row < 5; row++)
            {
                for (byte col = 0; col < 14; col++)
                {
                    if ((trig[row] & KeyList.ScanValueList[col]) == KeyList.ScanValueList[col])
                    {
                        if (str != "")
                        {
                            str += "+";
                        }
                        // The loop counters are copied into r and c because PhyToAppIndex rewrites
                        // its arguments by reference.
                        r = row;
                        c = col;
                        KeyList.PhyToAppIndex(ref r, ref c);
                        TrigList.Add(new TrigText((KeyList.keyStr[r, c])));
                    }
                }
            }
        }

        public void SendProgData(ProgKey prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {

        }
        private void ComboKeySave()
        {
        }
        #endregion
        #region 监听线程

        private void Init_Thread()
        {
            // The event starts unsignaled, so the thread waits until OPEN creates a hook and calls
            // Set.
            hook_evt = new ManualResetEvent(false);
            hook_thread = new Thread(new ThreadStart(Hook_Thread_Handle));
            // Highest priority keeps the polling thread responsive to hooked input.
            hook_thread.Priority = ThreadPriority.Highest;
            hook_thread.Start();
        }

        /// <summary>
        /// Public hook, which the polling thread reads on every pass. It is null whenever no
        /// recording is in progress.
        /// </summary>
        public Hook hook;
        Thread hook_thread;
        /// <summary>
        /// Manual-reset event that gates the polling thread. It stays open from Set until Reset.
        /// </summary>
        ManualResetEvent hook_evt;

        private void Hook_Thread_Handle()
        {
            while (true)
            {
                // Because the event is manual-reset, the thread passes this wait on every loop
                // while recording and blocks once the event is reset.
                hook_evt.WaitOne();
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Each FIFO is a ring buffer that is empty when readAddr equals writeAddr. At
                    // most one entry is taken from each FIFO per pass.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Entries of type 0 go to the keyboard handler. The entry's wParam field
                        // arrives as the handler's delay argument and its hwnd field as the
                        // handler's wParam.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            //键盘
                            HookMsgPackHandler(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }
                        hook.hookFIFO.readAddr++;
                        // The read index wraps at MAX_PROG_STEP. For example, with a limit of 100,
                        // index 99 advances to 100 and wraps to 0.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        HookMsgPackHandler_Mouse(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // The thread sleeps 1 ms only when all three FIFOs are empty, so it does not
                    // spin while idle but keeps draining without pause when input is queued.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr)
                        {
                            if (hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                            {
                                Thread.Sleep(1);
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
