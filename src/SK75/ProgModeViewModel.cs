/*
 * Runs the macro editor for the current key: it records keyboard presses, on-screen key clicks and
 * mouse-button clicks into a ProgKey, shows the steps in ProgList and sends the result to the
 * connected device. Starting a recording through IsRecording creates a Hook and opens a gate. The
 * gate lets the ProgListen thread drain three ring buffers, and each entry becomes a press or
 * release step appended to progNew, with flag updates marshalled to the dispatcher. Stopping turns
 * the recorded timestamps into gaps and shows them, or falls back to the macro cloned on OPEN.
 * SAVE writes the chosen macro into the shared full-key table, checks the all-key step limit and
 * sends it as a header report followed by one report per step.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RenraDex.Common;
using RenraDex.Helpers;
using System.Collections.ObjectModel;
using System.Threading;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// 宏编辑器的ViewModel
    /// 包括监听，编辑，按键模式选择等
    /// </summary>
    public class ProgModeViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing store for Instance; the getter creates it on first read and the setter can
        /// replace it, after which every reader of Instance gets the new object.
        /// </summary>
        private static ProgModeViewModel _Instance;
        public static ProgModeViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new ProgModeViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        /// <summary>
        /// Three on-screen buttons indexed by their AppCol, filled in LoadedCmd_Execute.
        /// MouseProgCmdHandle addresses them as btn[row &gt;&gt; 1], so mouse rows 0-1, 2-3 and 4-5
        /// map to entries 0, 1 and 2.
        /// </summary>
        private ProgKeyboardButton[] btn;
        /// <summary>
        /// Non-null only while recording: created when IsRecording turns true and cleared when it
        /// turns false. ProgMouseCmd_Execute writes into its mouse FIFO and ProgListen reads all
        /// three of its FIFOs.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Clone of the current key's stored macro, taken on OPEN. It is shown again when a
        /// recording is discarded, and it is saved when there is no new recording.
        /// </summary>
        private ProgKey progOld;
        /// <summary>
        /// Recording buffer: null after OPEN and replaced with a fresh ProgKey(600) each time
        /// recording starts. The KeyProgListInit overloads and MouseProgCmdHandle fill it one step
        /// at a time.
        /// </summary>
        private ProgKey progNew;
        private uint doCnt;
        /// <summary>
        /// Listener thread running ProgListen; created on the first OPEN and kept for later pages.
        /// </summary>
        private Thread thread;
        /// <summary>
        /// Gate for ProgListen, Set when recording starts and Reset when it stops, so the thread
        /// blocks in WaitOne while nothing is recorded.
        /// </summary>
        private ManualResetEvent hookEnable;
        /// <summary>
        /// Set by CLOSE. When recording is then stopped, the stop path skips loading any macro into
        /// ProgList and clears this flag again; OPEN also clears it.
        /// </summary>
        private bool exitPage;
        /// <summary>
        /// Creates an empty step list and binds both commands; no hook, thread or device work
        /// happens until OPEN and IsRecording.
        /// </summary>
        public ProgModeViewModel()
        {
            this.ProgList = new ObservableCollection<ProgStep>();
            this.RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
            this.ProgMouseCmd = new RelayCommand(ProgMouseCmd_Execute);
        }
        private ObservableCollection<ProgStep> pl;
        public ObservableCollection<ProgStep> ProgList
        {
            get
            {
                return pl;
            }

            set
            {
                pl = value;
                Notify("ProgList");
            }
        }
        private bool mouseHookStop;
        /// <summary>
        /// Plain flag with no change notification, so bindings are not refreshed when it changes.
        /// </summary>
        public bool IsMouseHookStop
        {
            get
            {
                return mouseHookStop;
            }

            set
            {
                mouseHookStop = value;
            }
        }
        private byte roll = 0;
        public byte IsRoll
        {
            get
            {
                return roll;
            }

            set
            {
                roll = value;
                // Turning rolling on with a zero delay gives it the default of 30, the field's
                // initial value; a non-zero delay is kept.
                if ((roll == 1) && (RollDelay == 0))
                {
                    RollDelay = 30;
                }
                Notify("IsRoll");
            }
        }
        /// <summary>
        /// Starts at 1 and is put back to 1 by UnloadedCmd_Execute. OPEN loads the stored macro's
        /// value only when that macro has steps.
        /// </summary>
        private byte isComboMode = 1;
        public byte IsComboMode
        {
            get
            {
                return isComboMode;
            }

            set
            {
                isComboMode = value;
                Notify("IsComboMode");
            }
        }
        private ushort rollDelay = 30;
        /// <summary>
        /// Sent as two bytes by SendProgData and raised to at least 1 by ProgSave before saving.
        /// </summary>
        public ushort RollDelay
        {
            get
            {
                return rollDelay;
            }

            set
            {
                rollDelay = Convert.ToUInt16(value);
                Notify("RollDelay");
            }
        }
        private bool rightOpen = false;
        public bool IsRightOpen
        {
            get
            {
                return rightOpen;
            }

            set
            {
                rightOpen = value;
                Notify("IsRightOpen");
            }
        }
        /// <summary>
        /// Delay text that APPLY_DELAY puts on every step but the first; RightMenuOpen_Execute
        /// resets it to 50 each time the menu opens.
        /// </summary>
        private string totalDelay = "50";
        public string TotalDelay
        {
            get
            {
                return totalDelay;
            }

            set
            {
                totalDelay = value;
                Notify("TotalDelay");
            }
        }
        private bool tipShow = false;
        public bool IsTipShow
        {
            get
            {
                return tipShow;
            }

            set
            {
                tipShow = value;
                Notify("IsTipShow");
            }
        }
        private bool fullTipShow = false;
        /// <summary>
        /// Raised when a recorder tries to add a step beyond 600, and cleared when recording stops.
        /// </summary>
        public bool ProgFullTipShow
        {
            get
            {
                return fullTipShow;
            }

            set
            {
                fullTipShow = value;
                Notify("ProgFullTipShow");
            }
        }
        private bool recording = false;
        public bool IsRecording
        {
            get
            {
                return recording;
            }

            set
            {
                // Only a real change runs the start or stop path. Setting false while idle, as
                // UnloadedCmd_Execute does, has no effect.
                if (recording != value)
                {
                    recording = value;
                    if (recording == true)
                    {
                        // Each recording starts from an empty list, cleared key flags and a new
                        // 600-step buffer; the earlier macro stays in progOld.
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        FullKeyProgViewModel.Instance.ProgFlagClear();
                        progNew = new ProgKey(600);
                        // The device is told only when a connection is selected and has a HID
                        // device; the same check guards the matching HOOK_ED_CMD on stop.
                        if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        // The hook is assigned before the gate opens, so the first pass of
                        // ProgListen already finds it.
                        hook = new Hook(HookMode.KB);
                        hookEnable.Set();
                    }
                    else
                    {
                        // The gate is closed before the hook is cleared. ProgListen works on a
                        // local copy of the field, so a pass already running keeps its reference.
                        if (hook != null)
                        {
                            hookEnable.Reset();
                            hook.HookClear();
                            hook = null;
                        }
                        if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }
                        // After CLOSE the recording is neither shown nor kept in the list;
                        // exitPage is consumed here.
                        if (exitPage == false)
                        {
                            // A recording is accepted only if it has steps and no key was left
                            // held, meaning releases are at least presses. Example: press A, press
                            // B, release A, stop gives downCnt 2 and upCnt 1, so the recording is
                            // dropped and progOld is shown again if it has steps.
                            if ((progNew.step > 0) && (progNew.downCnt <= progNew.upCnt))
                            {
                                // SK75ProgAdjust must run before the list is filled so the rows
                                // show gaps rather than raw timestamps.
                                SK75ProgAdjust();
                                ProgListFill(progNew);
                                FullKeyProgViewModel.Instance.ProgFlagInit(progNew);
                            }
                            else if (progOld.step > 0)
                            {
                                ProgListFill(progOld);
                                FullKeyProgViewModel.Instance.ProgFlagInit(progOld);
                            }
                        }
                        else
                        {
                            exitPage = false;
                        }
                        // The on-screen held flags are cleared on every stop path, so no key stays
                        // drawn as pressed.
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }

                    Notify("IsRecording");
                }

            }
        }

        private RelayCommand rightMenuOpen;
        public RelayCommand RightMenuOpen
        {
            get
            {
                return rightMenuOpen;
            }

            set
            {
                rightMenuOpen = value;
            }
        }
        /// <summary>
        /// Opens the delay menu only while idle and with at least one step, and starts the delay
        /// field at 50 each time.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (!IsRecording)
            {
                if (ProgList.Count > 0)
                {
                    TotalDelay = "50";
                    IsRightOpen = true;
                }
            }
        }

        private RelayCommand progMouseCmd;
        public RelayCommand ProgMouseCmd
        {
            get
            {
                return progMouseCmd;
            }

            set
            {
                progMouseCmd = value;
            }
        }
        /// <summary>
        /// Expects parameter text of the form state,row; for example 1,2 gives state 1 and row 2.
        /// Convert.ToByte throws on text that is not a byte, and a missing comma throws on str[1].
        /// Nothing happens when not recording.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                string[] str = parameter.ToString().Split(',');
                byte state = Convert.ToByte(str[0]);
                byte row = Convert.ToByte(str[1]);
                // Writes a type 1 entry at writeAddr, stamped with the hook timer's delay, then
                // advances writeAddr modulo MAX_PROG_STEP. ProgListen later consumes the entry
                // through MouseProgCmdHandle.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = row;
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }

        /// <summary>
        /// Each child of the Grid is cast to ProgKeyboardButton and stored at its AppCol, which
        /// must be 0 to 2 for the three-slot array. The page then runs OPEN.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            if (btn == null)
            {
                btn = new ProgKeyboardButton[3];
            }
            foreach (ProgKeyboardButton item in (parameter as Grid).Children)
            {
                btn[(int)item.AppCol] = item;
            }
            IsTipShow = false;
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Leaving the page stops recording, deselects the current key, closes the menu and empties
        /// the list. It also restores rolling off and combo mode on, so the next OPEN starts from
        /// these defaults unless the stored macro has steps.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            IsRecording = false;
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            if (IsRightOpen)
            {
                IsRightOpen = false;
            }
            if (ProgList.Count > 0)
            {
                ProgList.Clear();
            }
            if (IsRoll == 1)
            {
                IsRoll = 0;
            }
            if (IsComboMode == 0)
            {
                IsComboMode = 1;
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The command text is matched case-insensitively; text that names no ProgModePageCmd
            // value makes Enum.Parse throw.
            ProgModePageCmd pageCmd = (ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case ProgModePageCmd.OPEN:
                    {
                        exitPage = false;
                        // Works on a Clone of the key's stored macro, so the table entry itself is
                        // replaced only in ProgSave.
                        progOld = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();
                        progNew = null;
                        // Roll and combo settings are loaded only from a non-empty macro;
                        // otherwise they keep the values UnloadedCmd_Execute left.
                        if (progOld.step > 0)
                        {
                            ProgListFill(progOld);
                            IsRoll = progOld.isRoll;
                            RollDelay = progOld.rollDelay;
                            FullKeyProgViewModel.Instance.ProgFlagInit(progOld);
                            IsComboMode = progOld.isComboMode;
                        }
                        // The listener thread is created once and reused by later pages.
                        if (thread == null)
                        {
                            ThreadCreate();
                        }
                        IsEnabled = true;
                        break;
                    }
                case ProgModePageCmd.SAVE:
                    {
                        ProgSave();
                        break;
                    }
                case ProgModePageCmd.CLOSE:
                    {
                        // CLOSE only disables the page and marks exitPage; the recording itself
                        // stops later, when IsRecording is set false.
                        IsEnabled = false;
                        exitPage = true;
                        break;
                    }
                case ProgModePageCmd.APPLY_DELAY:
                    {
                        if (ProgList.Count > 0)
                        {
                            // The first row always gets 4 and every later row gets TotalDelay.
                            // With TotalDelay 50 and three rows, the intervals become 4, 50, 50.
                            ProgList[0].Interval = "4";
                            for (int i = 1; i < ProgList.Count; i++)
                            {
                                ProgList[i].Interval = TotalDelay;
                            }
                        }
                        IsRightOpen = false;
                        break;
                    }
                case ProgModePageCmd.CANCEL_DELAY:
                    {
                        IsRightOpen = false;
                        break;
                    }
                default:
                    break;
            }
        }
        /// <summary>
        /// Handles one keyboard hook event. The low byte of hwnd is the key code looked up in
        /// VK_TO_INDEX, and codes past the table or mapped to row or column 255 are dropped. The
        /// work runs synchronously on the dispatcher because it changes the on-screen key flags.
        /// </summary>
        private void KeyProgListInit(uint delay, int wParam, int hwnd, bool isMouse)
        {
            if ((hwnd & 0xFF) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                byte keyRow = KeyList.VK_TO_INDEX[hwnd & 0xFF, 0];
                byte keyCol = KeyList.VK_TO_INDEX[hwnd & 0xFF, 1];
                if ((keyRow != 255) && (keyCol != 255))
                {
                    Action action = delegate ()
                    {
                        if ((wParam == Hook.WM_KEYDOWN) || (wParam == Hook.WM_SYSKEYDOWN))
                        {
                            // EnterDetected may change keyRow and keyCol through ref before they
                            // are used.
                            KeyList.EnterDetected(hwnd, ref keyRow, ref keyCol);
                            // A step is added only when neither the keyboard nor a click already
                            // holds the key, so repeated key-downs of a held key add nothing.
                            // downCnt still rises after the 600-step limit has been reached.
                            if ((!FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsKeyDown) && (!FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsMouseDown))
                            {
                                progNew.downCnt++;
                                if (progNew.step < 600)
                                {
                                    progNew.interval[progNew.step] = delay;
                                    progNew.type[progNew.step] = 0;
                                    progNew.keyRow[progNew.step] = keyRow;
                                    progNew.keyCol[progNew.step] = keyCol;
                                    progNew.status[progNew.step] = 1;
                                    progNew.step++;
                                }
                                else
                                {
                                    ProgFullTipShow = true;
                                }
                            }
                            // The held flag for this event's source is set after the check, so the
                            // keyboard and click sources are tracked apart.
                            if (isMouse)
                            {
                                FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsMouseDown = true;
                            }
                            else
                            {
                                FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsKeyDown = true;
                            }
                        }
                        else if ((wParam == Hook.WM_KEYUP) || (wParam == Hook.WM_SYSKEYUP))
                        {
                            KeyList.EnterDetected(hwnd, ref keyRow, ref keyCol);
                            // Only this source's flag is cleared. If the other source still holds
                            // the key, no release is recorded, so a key held by both sources gives
                            // one press and one release.
                            if (isMouse)
                            {
                                FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsMouseDown = false;
                                if (FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsKeyDown)
                                {
                                    return;
                                }
                            }
                            else
                            {
                                FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsKeyDown = false;
                                if (FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsMouseDown)
                                {
                                    return;
                                }
                            }
                            // Each accepted release becomes a type 0, status 0 step. Example:
                            // tapping A alone yields a press step and a release step, with downCnt
                            // and upCnt both 1.
                            progNew.upCnt++;
                            if (progNew.step < 600)
                            {
                                progNew.interval[progNew.step] = delay;
                                progNew.type[progNew.step] = 0;
                                progNew.keyRow[progNew.step] = keyRow;
                                progNew.keyCol[progNew.step] = keyCol;
                                progNew.status[progNew.step] = 0;
                                progNew.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                    };
                    Application.Current.Dispatcher.Invoke(action);
                }
            }
        }
        /// <summary>
        /// Same press and release logic for on-screen key clicks. These arrive as a physical row
        /// and column, so no key-code lookup is needed. A state of 1 is a press and any other value
        /// is a release; only the IsMouseDown flag is used for this source.
        /// </summary>
        private void KeyProgListInit(uint delay, byte state, byte phyRow, byte phyCol)
        {
            Action action = delegate ()
            {
                if (state == 1)
                {
                    if ((!FullKeyProgViewModel.Instance.pkb[phyRow, phyCol].IsKeyDown) && (!FullKeyProgViewModel.Instance.pkb[phyRow, phyCol].IsMouseDown))
                    {
                        progNew.downCnt++;
                        if (progNew.step < 600)
                        {
                            progNew.interval[progNew.step] = delay;
                            progNew.keyRow[progNew.step] = phyRow;
                            progNew.keyCol[progNew.step] = phyCol;
                            progNew.status[progNew.step] = 1;
                            progNew.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    FullKeyProgViewModel.Instance.pkb[phyRow, phyCol].IsMouseDown = true;
                }
                else
                {
                    FullKeyProgViewModel.Instance.pkb[phyRow, phyCol].IsMouseDown = false;
                    // A key still held on the keyboard leaves its release to the keyboard event.
                    if (FullKeyProgViewModel.Instance.pkb[phyRow, phyCol].IsKeyDown)
                    {
                        return;
                    }
                    progNew.upCnt++;
                    if (progNew.step < 600)
                    {
                        progNew.interval[progNew.step] = delay;
                        progNew.keyRow[progNew.step] = phyRow;
                        progNew.keyCol[progNew.step] = phyCol;
                        progNew.status[progNew.step] = 0;
                        progNew.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            };
            Application.Current.Dispatcher.Invoke(action);
        }
        /// <summary>
        /// Appends a mouse-button step from the listener thread, then updates the on-screen button
        /// on the dispatcher. phyRow is stored as the button value and halved to pick the btn
        /// entry, so it must be below 6; a state of 1 marks the button held.
        /// </summary>
        private void MouseProgCmdHandle(uint delay, int state, int phyRow)
        {
            if (progNew.step < 600)
            {
                progNew.interval[progNew.step] = delay;
                progNew.type[progNew.step] = 1;
                progNew.mouseButton[progNew.step] = (byte)phyRow;
                progNew.status[progNew.step] = (byte)state;
                progNew.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }
            Action action = delegate ()
            {
                if ((byte)state == 1)
                {
                    btn[((byte)phyRow) >> 1].IsMouseDown = true;
                }
                else
                {
                    btn[((byte)phyRow) >> 1].IsMouseDown = false;
                }
            };
            Application.Current.Dispatcher.Invoke(action);
        }
        /// <summary>
        /// Rebuilds ProgList with one ProgStep per step of p. Callers check step first, because a
        /// macro with no steps throws.
        /// </summary>
        private void ProgListFill(ProgKey p)
        {
            if (p.step > 0)
            {
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for (int i = 0; i < p.step; i++)
                {
                    ProgList.Add(new ProgStep(p, i));
                }
            }
            else
            {
                throw new Exception("Step <= 0");
            }
        }
        private void SK75ProgAdjust()
        {
            // Turns the stored timestamps into gaps between steps by subtracting the previous
            // value. It walks from the end so each subtraction still sees the unadjusted earlier
            // value: 100, 250, 400 gives 400 - 250 = 150 at index 2. Index 0 is left as
            // recorded.
            for (int i = progNew.step - 1; i > 0; i--)
            {
                progNew.interval[i] = progNew.interval[i] - progNew.interval[i - 1];
            }
        }
        /// <summary>
        /// Queues the macro for one key in the device's 512-entry send ring. Callers must have a
        /// valid conn_index with a HID device, as ProgSave checks. A header report goes first,
        /// carrying the all-key step total, the key position and the locked flag. For a non-empty
        /// macro it also carries the step count, roll, combo and roll delay, and step reports
        /// follow.
        /// </summary>
        public void SendProgData(ProgKey prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
        	NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
        	NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
            // UpdateAllStep gives the step total over all keys. It goes out low byte first in
            // bytes 4 and 5, as do the other 16-bit fields here.
            ushort step = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)step;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(step >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // Byte 8 puts the key's locked value in the high nibble and sets bit 0, so locked 1
            // gives 0x11.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4) | 0x01);
            if (prog_key.step > 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(prog_key.step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = prog_key.isRoll;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = prog_key.isComboMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)prog_key.rollDelay;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(prog_key.rollDelay >> 8);
            }
            // WaitSendBufRoom runs before writeAddr moves past the finished report, and the index
            // wraps at 512.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            int quotient;
            int residual;
            int a;
            int b;
            int c;

            // With a divisor of 1, quotient equals the step count and residual is 1, so one report
            // is sent per step. For example, 3 steps give reports with index a = 0, 1, 2.
            if (prog_key.step % 1 == 0)
            {
                quotient = prog_key.step / 1;
                residual = 1;
            }
            else
            {
                quotient = prog_key.step / 1 + 1;
                residual = prog_key.step % 1;
            }

            for (a = 0; a < quotient; a++)
            {
            	NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            	NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x04;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
                // Each step report repeats the report count, its own index, the residual, the key
                // position and the step count before the step data.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)quotient;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(quotient >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)a;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(a >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)residual;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = phy_row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);
                // c is the number of steps in this report: 1 for every report but the last, and
                // residual for the last, which is also 1 here.
                if (a != quotient - 1)
                {
                    c = 1;
                }
                else
                {
                    c = residual;
                }
                for (b = 0; b < c; b++)
                {
                    // tmp1 selects the step and tmp2 the 8-byte slot; with one step per report,
                    // the slot starts at byte 12. Only the low 16 bits of each interval are sent.
                    int tmp1 = a + b;
                    int tmp2 = b * 8;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + tmp2] = (byte)prog_key.interval[tmp1];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + tmp2] = (byte)(prog_key.interval[tmp1] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + tmp2] = prog_key.type[tmp1];
                    // Key steps send column then row in bytes 17 and 18, and mouse steps send the
                    // button value in byte 17. Byte 19 holds the press or release status.
                    if (prog_key.type[tmp1] == 0)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + tmp2] = prog_key.keyCol[tmp1];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + tmp2] = prog_key.keyRow[tmp1];
                    }
                    else if (prog_key.type[tmp1] == 1)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + tmp2] = prog_key.mouseButton[tmp1];
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + tmp2] = prog_key.status[tmp1];
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Saves the edited macro into the current key and sends it, only when a connection is
        /// selected. It lowers MainWindowViewModel.EnabledLevel by one first and raises it again
        /// only when nothing was sent and the level is below zero. After a successful send, the
        /// level stays lowered here.
        /// </summary>
        private void ProgSave()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel instance = MainWindowViewModel.Instance;
                int enabledLevel = instance.EnabledLevel - 1;
                instance.EnabledLevel = enabledLevel;
                ProgKey key = null;
                // A new recording with steps takes priority; otherwise the cloned stored macro is
                // saved with the current roll and combo settings. The roll delay is forced to at
                // least 1 for a new recording, but for the old macro only when rolling is on.
                if ((progNew != null) && (progNew.step > 0))
                {
                    progNew.isRoll = IsRoll;
                    progNew.isComboMode = IsComboMode;
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    progNew.rollDelay = RollDelay;
                    key = progNew;
                }
                else if ((progOld != null) && (progOld.step > 0))
                {
                    progOld.isRoll = IsRoll;
                    progOld.isComboMode = IsComboMode;
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        progOld.rollDelay = RollDelay;
                    }
                    key = progOld;
                }
                bool flag = false;
                if ((key != null) && (key.step > 0))
                {
                    // The previous mode and macro are kept so the change can be reverted.
                    byte oldMode = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode;
                    ProgKey oldProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 1;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = key;
                    // The limit of 600 applies to the total over all keys, not just this one.
                    // Going over puts the key's previous mode and macro back and nothing is sent.
                    if (FullKeyProgViewModel.Instance.UpdateAllStep() > 600)
                    {
                        flag = true;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = oldMode;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = oldProg;
                        // Recomputes the total after the revert so it matches the restored table.
                        FullKeyProgViewModel.Instance.UpdateAllStep();
                        MessageBox.Show("总步骤过多,需精简宏配置！", "错误");
                    }
                    else
                    {
                        // Mode 1 replaces any modifier or media setting on the key; both are reset
                        // before the macro is sent and the key is reloaded.
                        FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        SendProgData(key, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                        FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    }
                }
                else
                {
                    // Nothing to save counts as not sent, so the enabled level can be restored
                    // below.
                    flag = true;
                }
                if (flag && (MainWindowViewModel.Instance.EnabledLevel < 0))
                {
                    MainWindowViewModel local2 = MainWindowViewModel.Instance;
                    enabledLevel = local2.EnabledLevel + 1;
                    local2.EnabledLevel = enabledLevel;
                }
            }
        }
        /// <summary>
        /// Creates the gate closed, so the new thread waits in WaitOne until the first recording
        /// starts; the thread runs at highest priority.
        /// </summary>
        private void ThreadCreate()
        {
            hookEnable = new ManualResetEvent(false);
            thread = new Thread(ProgListen);
            thread.Priority = ThreadPriority.Highest;
            thread.Start();
        }
        /// <summary>
        /// Listener loop on its own thread that never returns. While the gate is open, each pass
        /// takes at most one entry from each of the hook's three FIFOs: keyboard hook, then
        /// on-screen key clicks, then mouse clicks. Each readAddr advances modulo MAX_PROG_STEP.
        /// </summary>
        private void ProgListen()
        {
            while (true)
            {
                hookEnable.WaitOne();
                // A local copy keeps one Hook for the whole pass even if the stop path sets the
                // field to null meanwhile.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            doCnt++;
                            KeyProgListInit(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay,
                                                hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                                                hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        KeyProgListInit(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
                                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);

                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        MouseProgCmdHandle(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay,
                                                hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state,
                                                hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // The thread sleeps 1 ms only when all three FIFOs are empty, so a backlog
                    // drains without pauses.
                    if ((hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr)
                        && (hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr)
                        && (hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr))
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }
    }
}
