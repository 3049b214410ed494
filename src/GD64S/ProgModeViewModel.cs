/*
 * Records a macro of key and mouse steps for the selected physical key, shows it as a list and
 * writes it to the connected device. A worker thread waits on a ManualResetEvent and drains three
 * circular FIFOs held by a Hook: the keyboard hook, on-screen keyboard clicks and on-screen mouse
 * clicks. It appends steps to the recording buffer Sc_PK, mostly on the UI dispatcher. Setting
 * IsRecording true makes a fresh buffer and Hook and releases the thread; setting it false pauses
 * the thread, turns timestamps into gaps and fills ProgList. The OPEN page command must run first,
 * since it loads key_PK and creates the thread and event, and SAVE then sends one header report
 * and one report per step.
 */
using RenraDex.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows;
using System.Threading;
using RenraDex.UserControl;
using System.Windows.Input;

namespace RenraDex.Keyboard.GD64S
{
    /// <summary>
    /// Page view model with a shared instance; the getter creates one on first use without locking,
    /// and the setter can replace it.
    /// </summary>
    public class ProgModeViewModel : ViewModelBase
    {
        /// <summary>
        /// Caps the steps in one recording, sizes the recording buffer, and is also the limit for
        /// the total steps across all keys in SaveProg.
        /// </summary>
        private const ushort MAX_PROG_STEP = 800;
        /// <summary>
        /// Steps packed into one step report in SaveProg; each step takes 8 bytes from offset 12,
        /// and with a value of 1 every report carries exactly one step.
        /// </summary>
        private const int CAT_STEP_NUM = 1;
        /// <summary>
        /// Windows message ids that arrive as the wParam of keyboard hook entries; RecordKeyDown
        /// compares against them to tell a press from a release, and the SYS variants are the ones
        /// Windows sends while Alt is held.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;

        private static ProgModeViewModel _instance;
        public static ProgModeViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ProgModeViewModel();
                }

                return _instance;
            }

            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Starting repeat delay; the IsRoll setter puts the same 30 back when repeat is switched
        /// on while the delay is 0.
        /// </summary>
        private ushort _rollDelay = 30;

        private ObservableCollection<ProgStep> _progList;
        private bool _isMouseHookStop;
        /// <summary>
        /// Repeat flag as a byte, where 1 switches repeat on; it is copied into the macro on save
        /// and sent in byte 8 of the header report.
        /// </summary>
        private byte _isRoll;
        private bool _IsRightOpen;
        private string _TotalDelay = string.Empty;
        private bool _IsTipShow;
        private bool _ProgFullTipShow;
        /// <summary>
        /// Set by the CLOSE command so that the next stop of recording skips rebuilding the list;
        /// the IsRecording setter clears it again.
        /// </summary>
        private bool _isStopProg;
        private bool _IsRecording;
        private RelayCommand _rightMenuOpen;
        private RelayCommand _progMouseCmd;

        /// <summary>
        /// The three on-screen mouse buttons, indexed by their AppCol in LoadedCmd_Execute and by
        /// the button id shifted right by one in RecordMouseClick.
        /// </summary>
        private ProgKeyboardButton[] buttons;

        /// <summary>
        /// Non-null only while recording; the worker thread and ProgMouseCmd_Execute both test it
        /// before touching its FIFOs.
        /// </summary>
        public Hook hook;

        /// <summary>
        /// Copy of the macro already stored for the current key, loaded by OPEN and used whenever
        /// no usable recording exists.
        /// </summary>
        private ProgKey key_PK;
        /// <summary>
        /// Recording buffer, null after OPEN and replaced by a new empty buffer each time recording
        /// starts.
        /// </summary>
        private ProgKey Sc_PK;
        /// <summary>
        /// Worker thread, created once per instance by the first OPEN; ks gates it and is signalled
        /// only while recording.
        /// </summary>
        private System.Threading.Thread th;
        private ManualResetEvent ks;

        /// <summary>
        /// Starts with an empty step list; the thread, event and buffers are made later by OPEN and
        /// by starting a recording.
        /// </summary>
        public ProgModeViewModel()
        {
            this.ProgList = new ObservableCollection<ProgStep>();

            this.RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
            this.ProgMouseCmd = new RelayCommand(ProgMouseCmd_Execute);
        }

        /// <summary>
        /// Turns one keyboard hook entry into a step in Sc_PK. The low byte of hwd is looked up in
        /// KeyList.VK_TO_INDEX to get a row and column, and an entry where either is 255 is
        /// dropped. The rest runs through Dispatcher.Invoke, which blocks the worker until the UI
        /// thread is done, so steps keep FIFO order and the held flags in
        /// FullKeyProgViewModel.Instance.pkb are only touched on the UI thread. isMouse picks which
        /// of the two held flags this source owns.
        /// </summary>
        private void RecordKeyDown(uint et, int vkey, int hwd, bool isMouse)
        {
            // Masking with 255 keeps the table index in 0..255 whatever the upper bits of hwd
            // hold.
            byte row = KeyList.VK_TO_INDEX[hwd & 255, 0];
            byte col = KeyList.VK_TO_INDEX[hwd & 255, 1];
            if (row != 255 && col != 255)
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    if (vkey == WM_KEYDOWN || vkey == WM_SYSKEYDOWN)
                    {
                        // A down step is recorded only if the key is held neither by the physical
                        // keyboard nor by an on-screen click. Auto-repeat and a second source
                        // pressing the same key therefore add no extra down steps.
                        // EnterDetected may change row and col in place, so it runs before the
                        // held check and before they are stored in the step.
                        KeyList.EnterDetected(hwd, ref row, ref col);
                        if (!FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                        {
                            // The down count grows even when the buffer is full. The stop and save
                            // paths require downCnt <= upCnt, so a recording with, for example, 3
                            // downs and 2 ups counts as unfinished and is not used.
                            Sc_PK.downCnt++;

                            // Past the cap the step is dropped and only the full tip is shown;
                            // recording itself goes on.
                            if (Sc_PK.step < MAX_PROG_STEP)
                            {
                                Sc_PK.interval[Sc_PK.step] = et;
                                // Type 0 marks a key step, for which SaveProg sends keyCol and
                                // keyRow; status 1 is a press and 0 a release.
                                Sc_PK.type[Sc_PK.step] = 0;
                                Sc_PK.keyRow[Sc_PK.step] = row;
                                Sc_PK.keyCol[Sc_PK.step] = col;
                                Sc_PK.status[Sc_PK.step] = 1;
                                Sc_PK.step++;
                            }
                            else
                            {
                                this.ProgFullTipShow = true;
                            }
                        }
                        // The held flag is set even when no step was written, so auto-repeat downs
                        // are ignored until this key is released.
                        if (isMouse)
                            FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                        else
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                    }

                    else if (vkey == WM_KEYUP || vkey == WM_SYSKEYUP)
                    {
                        // The same mapping is applied on release so the flags cleared are the ones
                        // the press set.
                        KeyList.EnterDetected(hwd, ref row, ref col);
                        // A release clears only this source's flag. If the other source still
                        // holds the key, no up step is written. Example: the key is held
                        // physically and also clicked on screen, so only one down and one up are
                        // recorded, the up coming when both are released.
                        if (isMouse)
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                            if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                            {
                                return;
                            }
                        }
                        else
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                            if (FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                            {
                                return;
                            }
                        }
                        // Counted before the cap check for the same reason as downCnt.
                        Sc_PK.upCnt++;
                        if (Sc_PK.step < MAX_PROG_STEP)
                        {
                            Sc_PK.interval[Sc_PK.step] = et;
                            Sc_PK.type[Sc_PK.step] = 0;
                            Sc_PK.keyRow[Sc_PK.step] = row;
                            Sc_PK.keyCol[Sc_PK.step] = col;
                            Sc_PK.status[Sc_PK.step] = 0;
                            Sc_PK.step++;
                        }
                        else
                        {
                            this.ProgFullTipShow = true;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Records a press or release of an on-screen key, where row and col come straight from the
        /// click FIFO and the source is always the mouse flag. A state of 1 is a press and anything
        /// else a release. The same held-flag rules as RecordKeyDown apply, so clicking a key
        /// already held on the keyboard adds no step.
        /// </summary>
        private void RecordKeyClick(uint et, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                if (state == 1)
                {
                    if (!FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                    {
                        Sc_PK.downCnt++;
                        if (Sc_PK.step < MAX_PROG_STEP)
                        {
                            Sc_PK.interval[Sc_PK.step] = et;
                            Sc_PK.keyRow[Sc_PK.step] = row;
                            Sc_PK.keyCol[Sc_PK.step] = col;
                            Sc_PK.status[Sc_PK.step] = 1;
                            Sc_PK.step++;
                        }
                        else
                        {
                            this.ProgFullTipShow = true;
                        }
                    }
                    // Set after the check so the check sees the state from before this click.
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                }
                else
                {
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                    {
                        return;
                    }
                    Sc_PK.upCnt++;
                    if (Sc_PK.step < MAX_PROG_STEP)
                    {
                        Sc_PK.interval[Sc_PK.step] = et;
                        Sc_PK.keyRow[Sc_PK.step] = row;
                        Sc_PK.keyCol[Sc_PK.step] = col;
                        Sc_PK.status[Sc_PK.step] = 0;
                        Sc_PK.step++;
                    }
                    else
                    {
                        this.ProgFullTipShow = true;
                    }
                }
            });
        }

        /// <summary>
        /// Records a mouse button step straight into Sc_PK on the worker thread, with type 1 and
        /// the button id in mouseButton. These steps do not change downCnt or upCnt, so they never
        /// make a recording unbalanced. Only the button visual is updated through the dispatcher,
        /// and the button id 0..5 is mapped to buttons 0..2 by a right shift, so 0 and 1 give
        /// button 0 and 4 and 5 give button 2.
        /// </summary>
        private void RecordMouseClick(uint et, int state, int wParam)
        {
            if (Sc_PK.step < MAX_PROG_STEP)
            {
                Sc_PK.interval[Sc_PK.step] = et;
                Sc_PK.type[Sc_PK.step] = 1;
                Sc_PK.mouseButton[Sc_PK.step] = (byte)wParam;
                Sc_PK.status[Sc_PK.step] = (byte)state;
                Sc_PK.step++;
            }
            else
            {
                this.ProgFullTipShow = true;
            }

            Application.Current.Dispatcher.Invoke(delegate
            {
                if ((byte)state == 1)
                {
                    this.buttons[(byte)wParam >> 1].IsMouseDown = true;
                }
                else
                {
                    this.buttons[(byte)wParam >> 1].IsMouseDown = false;
                }
            });
        }

        /// <summary>
        /// Worker loop that never returns. WaitOne blocks whenever ks is reset, that is, when not
        /// recording. Each pass takes at most one entry from each FIFO, in the order keyboard hook,
        /// on-screen keyboard, then on-screen mouse. It sleeps 1 ms only when all three are empty.
        /// </summary>
        private void Thread_Click()
        {
            while (true)
            {
                ks.WaitOne();
                // A local copy of the hook, so the IsRecording setter nulling the field mid-pass
                // does not change the object being drained.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // A ring is empty when its read and write indices are equal.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Type 0 entries are keyboard messages; their wParam carries the message
                        // id and hwnd the key code that RecordKeyDown maps.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            RecordKeyDown(
                               hook.hookFIFO.data[hook.hookFIFO.readAddr].delay,
                               hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                               hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd,
                               false);
                        }
                        else
                        {
                            while (true)
                            {

                            }
                        }
                        // The read index wraps at the hook's own MAX_PROG_STEP, matching how the
                        // writer wraps its write index.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        RecordKeyClick(
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // The row field of a mouse FIFO entry carries the button id written by
                    // ProgMouseCmd_Execute.
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        RecordMouseClick(
                            hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay,
                            hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state,
                            hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr &&
                        hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr &&
                        hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        System.Threading.Thread.Sleep(1);
                    }
                }
            }
        }

        /// <summary>
        /// The event starts unsignalled, so the new thread blocks at WaitOne until a recording
        /// starts. It runs at the highest priority so queued input is drained with little delay.
        /// </summary>
        private void Thread_Create()
        {
            ks = new ManualResetEvent(false); //事件对象信号设置成无
            th = new System.Threading.Thread(Thread_Click);
            th.Priority = ThreadPriority.Highest;
            th.Start();
        }

        /// <summary>
        /// Rebuilds the visible list with one ProgStep per recorded index of pk. An empty macro
        /// throws with a localized message, so callers check step &gt; 0 first.
        /// </summary>
        private void ProgActionToProgList(ProgKey pk)
        {
            if (pk.step > 0)
            {
                if (this.ProgList.Count > 0)
                {
                    this.ProgList.Clear();
                }

                for (int i = 0; i < pk.step; i++)
                {
                    ProgList.Add(new ProgStep(pk, i));
                }
            }
            else
            {
                throw new Exception(LocalText.CommonText.键值执行);
            }
        }

        /// <summary>
        /// Turns stored timestamps into gaps between steps. Going from the last index down means
        /// each subtraction still sees the unchanged value before it. The loop stops above index 0,
        /// so step 0 keeps its stored value. Example: 100, 150, 400, 450 becomes 100, 50,
        /// 250, 50.
        /// </summary>
        private void ProgListToProgKeyAction()
        {
            for (int i = Sc_PK.step - 1; i > 0; i--)
            {
                Sc_PK.interval[i] -= Sc_PK.interval[i - 1];
            }
        }

        /// <summary>
        /// Saves the macro for the current physical key, but only when a device connection is
        /// selected. EnabledLevel is lowered at the start. On failure it is raised again if it is
        /// below 0; on success this method leaves it lowered. A successful save updates the key
        /// table, checks the total step count, and queues one header report and then the step
        /// reports in the device send buffer.
        /// </summary>
        private void SaveProg()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                ProgKey pk = null;

                // 保存数据
                if (Sc_PK != null && Sc_PK.step > 0 && Sc_PK.downCnt <= Sc_PK.upCnt)
                {
                    Sc_PK.isRoll = IsRoll;
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    Sc_PK.rollDelay = RollDelay;
                    pk = Sc_PK;
                }
                else if (key_PK != null && key_PK.step > 0)
                {
                    key_PK.isRoll = IsRoll;
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        key_PK.rollDelay = RollDelay;
                    }
                    pk = key_PK;
                }

                bool isFail = false;

                if (pk != null && pk.step > 0)
                {
                    // The old mode and macro are kept so the key can be put back if the total
                    // check fails.
                    byte oldMode = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode;
                    ProgKey oldProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog;
                    // Mode 1 marks the key as a macro key before UpdateAllStep counts it.
                    NavigationViewModel.Instance.fullKeyProg.key[
                        FullKeyProgViewModel.Instance.curPhyRow,
                        FullKeyProgViewModel.Instance.curPhyCol].mode = 1;
                    NavigationViewModel.Instance.fullKeyProg.key[
                        FullKeyProgViewModel.Instance.curPhyRow,
                        FullKeyProgViewModel.Instance.curPhyCol].prog = pk;


                    // The step count is checked across all keys after this key is assigned. If the
                    // total exceeds 800, the key gets its previous mode and macro back and the save
                    // fails.
                    ushort totalStep = FullKeyProgViewModel.Instance.UpdateAllStep();                   
                    if (totalStep > MAX_PROG_STEP)
                    {
                        isFail = true;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = oldMode;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = oldProg;
                        FullKeyProgViewModel.Instance.UpdateAllStep();
                        MessageBox.Show(LocalText.CommonText.键值编程步数过多, LocalText.CommonText.提示);
                    }
                    else
                    {
                        // Clears the key's modifier and media settings in FullKeyProgViewModel
                        // before the macro reports are queued.
                        FullKeyProgViewModel.Instance.Key_ModReset(
                        FullKeyProgViewModel.Instance.curPhyRow,
                        FullKeyProgViewModel.Instance.curPhyCol);
                        FullKeyProgViewModel.Instance.Key_MediaReset(
                            FullKeyProgViewModel.Instance.curPhyRow,
                            FullKeyProgViewModel.Instance.curPhyCol);

                        // Header report: byte 0 is 8 and byte 1 is 3, bytes 18 and 19 hold the
                        // total step count low byte first, bytes 3 and 4 the row and column, and
                        // byte 5 is locked shifted left 4 bits ORed with 1. Example: a total of
                        // 300 gives 44 and 1, and locked 1 gives 17.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)totalStep;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(totalStep >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;//FLASH地址低8bit
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;//列号
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;//行号
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4 | 1);
                        if (pk.step > 0)
                        {
                            // Bytes 6 and 7 hold this macro's step count, byte 8 the repeat flag,
                            // and bytes 10 and 11 the repeat delay, all low byte first.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)pk.step;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)((int)pk.step >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = pk.isRoll;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)pk.rollDelay;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(pk.rollDelay >> 8);
                        }
                        // WaitSendBufRoom runs before writeAddr moves on to the next slot; the
                        // index wraps at 512, so the send buffer has 512 report slots.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                        int i1, i2;
                        // i1 is the number of step reports and i2 the steps in the last one. With
                        // CAT_STEP_NUM at 1 the remainder is always 0, so i1 equals the step count
                        // and i2 is 1. With a value of 2 and 5 steps it would be 3 reports, the
                        // last holding 1 step.
                        if (pk.step % CAT_STEP_NUM == 0)
                        {
                            i1 = (int)pk.step / CAT_STEP_NUM;
                            i2 = CAT_STEP_NUM;
                        }
                        else
                        {
                            i1 = (int)pk.step / CAT_STEP_NUM + 1;
                            i2 = pk.step % CAT_STEP_NUM;
                        }

                        for (int i = 0; i < i1; i++)
                        {
                            // Step report: byte 1 is 4, bytes 3 and 4 the report count, bytes 5
                            // and 6 this report's index, byte 7 the steps in the last report,
                            // bytes 8 and 9 the column and row, and bytes 10 and 11 the step
                            // count.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 4;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;//FLASH地址低8bit
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)i1;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(i1 >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)i2;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = FullKeyProgViewModel.Instance.curPhyCol;//列号
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = FullKeyProgViewModel.Instance.curPhyRow;//行号
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)pk.step;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)((int)pk.step >> 8);
                            int i3;
                            // Every report but the last carries CAT_STEP_NUM steps, and the last
                            // carries i2.
                            if (i + 1 != i1)
                            {
                                i3 = CAT_STEP_NUM;
                            }
                            else
                            {
                                i3 = i2;
                            }
                            for (int j = 0; j < i3; j++)
                            {
                                // tt is the step's index in the macro and t its 8-byte offset in
                                // the report. The interval goes low byte first into 12 and 13, so
                                // 250 is sent as 250 and 0.
                                int tt = i * CAT_STEP_NUM + j;
                                int t = j * 8;
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + t] = (byte)(pk.interval[tt]);
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + t] = (byte)(pk.interval[tt] >> 8);
                                // Byte 16 holds the step type. A key step puts its column in 17
                                // and row in 18, a mouse step puts its button in 17, and both put
                                // the press or release status in 19.
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + t] = pk.type[tt];
                                if (pk.type[tt] == 0)
                                {
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + t] = pk.keyCol[tt];
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + t] = pk.keyRow[tt];
                                }
                                else if (pk.type[tt] == 1)
                                {
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + t] = pk.mouseButton[tt];
                                }
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + t] = pk.status[tt];
                            }
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                        }

                        // Refreshes the key's state in FullKeyProgViewModel once all reports are
                        // queued.
                        FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    }
                }
                else
                {
                    // Nothing usable to save counts as a failure, so the lowered EnabledLevel is
                    // restored.
                    isFail = true;
                }

                if (isFail)
                {
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    {
                        MainWindowViewModel.Instance.EnabledLevel++;
                    }
                }
            }
        }

        public ObservableCollection<ProgStep> ProgList
        {
            get
            {
                return this._progList;
            }
            set
            {
                this._progList = value;
                OnPropertyChanged("ProgList");
            }
        }
        /// <summary>
        /// Stores a flag without raising a change notification.
        /// </summary>
        public bool IsMouseHookStop
        {

            get
            {
                return this._isMouseHookStop;
            }

            set
            {
                this._isMouseHookStop = value;
            }
        }

        /// <summary>
        /// Switching repeat on while the delay is 0 restores the default delay of 30 before
        /// notifying.
        /// </summary>
        public byte IsRoll
        {
            get
            {
                return this._isRoll;
            }
            set
            {
                this._isRoll = value;
                if (this._isRoll == 1 && this.RollDelay == 0)
                {
                    this.RollDelay = 30;
                }
                OnPropertyChanged("IsRoll");
            }
        }

        /// <summary>
        /// The setter accepts any ushort, including 0; the floor of 1 is applied only when saving.
        /// </summary>
        public ushort RollDelay
        {
            get
            {
                return this._rollDelay;
            }
            set
            {
                this._rollDelay = Convert.ToUInt16(value);
                OnPropertyChanged("RollDelay");
            }
        }

        public bool IsRightOpen
        {
            get
            {
                return this._IsRightOpen;
            }
            set
            {
                this._IsRightOpen = value;
                OnPropertyChanged("IsRightOpen");
            }
        }

        /// <summary>
        /// Delay text from the right-side menu. It is cleared each time the menu opens, and
        /// APPLY_DELAY copies it to every step but the first.
        /// </summary>
        public string TotalDelay
        {
            get
            {
                return this._TotalDelay;
            }
            set
            {
                this._TotalDelay = value;
                OnPropertyChanged("TotalDelay");
            }
        }

        public bool IsTipShow
        {
            get
            {
                return this._IsTipShow;
            }
            set
            {
                this._IsTipShow = value;
                OnPropertyChanged("IsTipShow");
            }
        }

        /// <summary>
        /// Raised when a step is dropped at the cap and cleared when recording stops.
        /// </summary>
        public bool ProgFullTipShow
        {
            get
            {
                return this._ProgFullTipShow;
            }
            set
            {
                this._ProgFullTipShow = value;
                OnPropertyChanged("ProgFullTipShow");
            }
        }

        /// <summary>
        /// Acts only on a real change. Start clears the list and key flags, makes a fresh buffer,
        /// sends HOOK_OP_CMD to the device, creates the Hook and signals ks last, so the worker
        /// only drains once Sc_PK and the hook exist. Stop resets ks so the worker blocks at its
        /// next wait, clears and drops the hook, sends HOOK_ED_CMD, then builds the list unless
        /// CLOSE asked to skip it.
        /// </summary>
        public bool IsRecording
        {
            get
            {
                return this._IsRecording;
            }
            set
            {
                if (this._IsRecording != value)
                {
                    this._IsRecording = value;

                    if (this._IsRecording)
                    {
                        // 清掉所有按键
                        if (this.ProgList.Count > 0)
                        {
                            this.ProgList.Clear();
                        }

                        FullKeyProgViewModel.Instance.ProgFlagClear();

                        Sc_PK = new ProgKey(MAX_PROG_STEP);

                        // 清掉主键盘FIFO
                        if (NavigationViewModel.Instance.conn_index != -1 &&
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }

                        hook = new Hook(HookMode.KB);
                        ks.Set();
                    }
                    else
                    {
                        // 清掉所有剩余数据
                        if (this.hook != null)
                        {
                            ks.Reset();
                            hook.HookClear();
                            this.hook = null;
                        }
                        if (NavigationViewModel.Instance.conn_index != -1 &&
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }

                        /* 录制完毕 */
                        if (!_isStopProg)
                        {
                            // A balanced recording has its timestamps turned into gaps before it
                            // is listed. Otherwise the list falls back to the stored macro, and if
                            // that is empty too the list stays as it was.
                            if (Sc_PK.step > 0 && Sc_PK.downCnt <= Sc_PK.upCnt)
                            {
                                ProgListToProgKeyAction();
                                ProgActionToProgList(Sc_PK);
                                FullKeyProgViewModel.Instance.ProgFlagInit(Sc_PK);
                            }
                            else if (key_PK.step > 0)
                            {
                                ProgActionToProgList(key_PK);
                                FullKeyProgViewModel.Instance.ProgFlagInit(key_PK);
                            }
                        }
                        else
                        {
                            // Consumes the skip flag set by CLOSE, so only one stop is affected.
                            _isStopProg = false;
                        }

                        // Clears every held flag so the next recording starts with no key counted
                        // as held.
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;

                    }
                    OnPropertyChanged("IsRecording");
                }
            }
        }
        public RelayCommand RightMenuOpen
        {
            get
            {
                return _rightMenuOpen;
            }
            set
            {
                _rightMenuOpen = value;
            }
        }

        /// <summary>
        /// Opens the right-side delay menu only when not recording and there are steps to change,
        /// starting it with blank delay text.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (!this.IsRecording && this.ProgList.Count > 0)
            {
                this.TotalDelay = string.Empty;
                this.IsRightOpen = true;
            }
        }

        public RelayCommand ProgMouseCmd
        {
            get
            {
                return _progMouseCmd;
            }
            set
            {
                _progMouseCmd = value;
            }
        }

        /// <summary>
        /// Queues an on-screen mouse button event while recording. The parameter is text of the
        /// form state,button; for example "1,2" gives state 1 and button 2. The delay comes from
        /// the hook's timer, and the write index wraps at the hook's MAX_PROG_STEP. The worker
        /// thread later reads the entry and records it through RecordMouseClick.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (this.hook != null)
            {
                string[] ttt = parameter.ToString().Split(',');

                byte state = Convert.ToByte(ttt[0]);
                byte row = Convert.ToByte(ttt[1]);

                this.hook.clickMouseFIFO.data[this.hook.clickMouseFIFO.writeAddr].type = 1;
                this.hook.clickMouseFIFO.data[this.hook.clickMouseFIFO.writeAddr].delay = this.hook.progTim.GetDelay();
                this.hook.clickMouseFIFO.data[this.hook.clickMouseFIFO.writeAddr].state = state;
                this.hook.clickMouseFIFO.data[this.hook.clickMouseFIFO.writeAddr].row = row;
                this.hook.clickMouseFIFO.writeAddr++;
                this.hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }

        /// <summary>
        /// Called when the page loads. Every child of the given Grid is cast to ProgKeyboardButton
        /// and stored at its AppCol, which must be 0..2 to fit the array. The page is then opened
        /// with the OPEN command, which also starts the worker thread the first time.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {

            if (this.buttons == null)
            {
                this.buttons = new ProgKeyboardButton[3];
            }

            foreach (ProgKeyboardButton item in (parameter as System.Windows.Controls.Grid).Children)
            {
                this.buttons[item.AppCol] = item;
            }


            IsTipShow = false;
            this.PageCmd.Execute("OPEN");


        }

        /// <summary>
        /// Called when the page unloads. Setting IsRecording to false runs the full stop path if a
        /// recording was going on; the selection, menu, list and repeat flag are then reset.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            this.IsRecording = false;
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            if (this.IsRightOpen)
            {
                this.IsRightOpen = false;
            }
            if (this.ProgList.Count > 0)
            {
                this.ProgList.Clear();
            }
            if (this.IsRoll == 1)
            {
                this.IsRoll = 0;
            }
        }

        /// <summary>
        /// The command text is parsed without regard to case, so an unknown name throws from
        /// Enum.Parse.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true))
            {
                case ProgModePageCmd.OPEN:
                    IsRecording = false;
                    _isStopProg = false;
                    // A clone is edited, so the stored macro is not touched until SAVE writes it
                    // back.
                    key_PK = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();
                    // With no recording buffer, SaveProg uses key_PK unless a recording has been
                    // made since.
                    Sc_PK = null;
                    if (key_PK.step > 0)
                    {
                        ProgActionToProgList(key_PK);
                        this.IsRoll = key_PK.isRoll;
                        this.RollDelay = key_PK.rollDelay;
                        FullKeyProgViewModel.Instance.ProgFlagInit(key_PK);
                    }
                    // The worker thread is created only once per instance, whatever the number of
                    // OPEN commands.
                    if (th == null)
                    {
                        Thread_Create();
                    }
                    this.IsEnabled = true;
                    break;
                case ProgModePageCmd.SAVE:
                    SaveProg();
                    break;
                case ProgModePageCmd.CLOSE:
                    this.IsEnabled = false;
                    // Marks the next stop of recording to skip rebuilding the list, and the page
                    // is disabled.
                    _isStopProg = true;
                    break;
                // Sets the first step's gap to 100 and every other step's gap to the text in
                // TotalDelay, then closes the menu.
                case ProgModePageCmd.APPLY_DELAY:
                    if (this.ProgList.Count > 0)
                    {
                        this.ProgList[0].Interval = "100";
                        for (int i = 1; i < this.ProgList.Count; i++)
                        {
                            this.ProgList[i].Interval = this.TotalDelay;
                        }
                    }
                    this.IsRightOpen = false;
                    break;
                case ProgModePageCmd.CANCEL_DELAY:
                    this.IsRightOpen = false;
                    break;
            }
        }
    }
}
