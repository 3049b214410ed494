/*
 * Turns captured keyboard and mouse input into steps of the ProgKey buffer p, and packs a saved
 * macro into HID packets. MonitorHook starts a thread that waits on hook_Signal and then polls
 * three ring buffers on the current Hook. It passes each entry to KeyboardHook_Action,
 * MouseKeyHook_Action or MouseHook_Action, which append press and release steps up to 600 and
 * update the on-screen highlights through the dispatcher. ProgSave chooses between the new capture
 * and the loaded macro, checks the step total across combo keys, then stores the result with
 * SaveToAD and sends it with SendProgData. SendProgData fills the device's 512-slot send ring with
 * two trigger packets, a header packet and one sequence packet per step.
 */
using RenraDex.UserControl;
using Microsoft.Win32;
using System;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.ID68
{
    public partial class CBKProgViewModel
    {
        /// <summary>
        /// These are the three on-screen mouse buttons, filled by LoadedCmd_Execute at each
        /// button's AppCol. MouseHook_Action picks one by index &gt;&gt; 1.
        /// </summary>
        private ProgKeyboardButton[] pkb;
        /// <summary>
        /// Assigned and cleared by the IsRecording setter. The monitor thread copies it into a
        /// local at the start of each pass.
        /// </summary>
        public Hook hook;

        #region 按键监听
        /// <summary>
        /// np is the macro loaded on OPEN, either a clone of the stored one or an empty ProgKey. It
        /// is the fallback when the new capture cannot be used.
        /// </summary>
        private ProgKey np;
        /// <summary>
        /// p is the capture in progress, and it is null after OPEN until recording starts. Its
        /// intervals are raw timestamps until Delay_AD turns them into gaps.
        /// </summary>
        private ProgKey p;
        /// <summary>
        /// Set by CLOSE so that the next stop of recording discards the capture instead of showing
        /// it.
        /// </summary>
        private bool is_back;

        /// <summary>
        /// The thread is created once by MonitorHook. hook_Signal gates it: set while recording,
        /// reset on stop.
        /// </summary>
        Thread hook_Thread;
        ManualResetEvent hook_Signal;

        #region Action
        void KeyboardHook_Action(uint delay, int wParam, int hwnd, bool isMouseDown)
        {
            // The low byte of hwnd is used as a virtual-key code and looked up in VK_TO_INDEX for
            // row and column. Codes past the table, or mapped to 255, are dropped.
            if ((hwnd & 0xFF) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                byte row = KeyList.VK_TO_INDEX[hwnd & 0xFF, 0];
                byte col = KeyList.VK_TO_INDEX[hwnd & 0xFF, 1];
                if (row != 255 && col != 255)
                {
                    // The rest runs on the UI thread through Invoke, so p and the highlight flags
                    // change on one thread, and the monitor thread waits until each event is
                    // applied.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                        {
                            // row and col are passed by reference, so EnterDetected can replace
                            // them using the full hwnd.
                            KeyList.EnterDetected(hwnd, ref row, ref col);
                            // A press adds a step only when the key is not already held by the
                            // keyboard or by an on-screen click, so repeated down messages for a
                            // held key add nothing. downCnt still counts the press when the buffer
                            // is full.
                            if (!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                            {
                                p.downCnt++;
                                if (p.step < 600)
                                {
                                    p.interval[p.step] = delay;
                                    p.type[p.step] = 0;
                                    p.keyRow[p.step] = row;
                                    p.keyCol[p.step] = col;
                                    p.status[p.step] = 1;
                                    p.step++;
                                }
                                else
                                {
                                    ProgFullTipShow = true;
                                }
                            }
                            // The monitor thread always passes false, so this path marks the key
                            // as held by the keyboard.
                            if (isMouseDown)
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                            }
                            else
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                            }
                        }
                        else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
                        {
                            // Row and col are mapped again because the down-path mapping happened
                            // inside a separate event.
                            KeyList.EnterDetected(hwnd, ref row, ref col);
                            // The release clears only its own source's flag. If the other source
                            // still holds the key, it returns without a step, so the release is
                            // recorded once, when both sources have let go.
                            if (isMouseDown)
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                                if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == true)
                                {
                                    return;
                                }
                            }
                            else
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                                if (ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == true)
                                {
                                    return;
                                }
                            }
                            // upCnt counts before the cap check, matching downCnt, so the balance
                            // test in IsRecording stays meaningful even when the buffer is full.
                            p.upCnt++;
                            if (p.step < 600)
                            {
                                p.interval[p.step] = delay;
                                p.type[p.step] = 0;
                                p.keyRow[p.step] = row;
                                p.keyCol[p.step] = col;
                                p.status[p.step] = 0;
                                p.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                    });
                }
            }
        }
        /// <summary>
        /// Applies the same press and release pairing as KeyboardHook_Action to keys clicked on the
        /// on-screen keyboard. Row and column come directly from the click entry, and the mouse
        /// flag marks the holding source.
        /// </summary>
        void MouseKeyHook_Action(uint delay, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (state == 1)
                {
                    if (!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                    {
                        p.downCnt++;
                        if (p.step < 600)
                        {
                            p.interval[p.step] = delay;
                            p.keyRow[p.step] = row;
                            p.keyCol[p.step] = col;
                            p.status[p.step] = 1;
                            p.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                }
                else
                {
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                    if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == true)
                    {
                        return;
                    }
                    p.upCnt++;
                    if (p.step < 600)
                    {
                        p.interval[p.step] = delay;
                        p.keyRow[p.step] = row;
                        p.keyCol[p.step] = col;
                        p.status[p.step] = 0;
                        p.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }
        /// <summary>
        /// Appends a mouse-button step (type 1) with the button index and state. There is no
        /// pairing, and neither counter changes, so mouse steps do not affect the downCnt &lt;=
        /// upCnt test. The append runs on the monitor thread; only the highlight goes through the
        /// dispatcher. index &gt;&gt; 1 maps indexes 0 and 1 to button 0, 2 and 3 to button 1, and
        /// 4 and 5 to button 2.
        /// </summary>
        void MouseHook_Action(uint delay, int state, int index)
        {
            if (p.step < 600)
            {
                p.interval[p.step] = delay;
                p.type[p.step] = 1;
                p.mouseButton[p.step] = (byte)index;
                p.status[p.step] = (byte)state;
                p.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                pkb[(byte)index >> 1].IsMouseDown = (byte)state == 1 ? true : false;
            });
        }
        #endregion

        private void DrawProgList(ProgKey key)
        {
            // Rebuilds the list with one ProgStep per step. A key with no steps throws, so the
            // callers check step > 0 before calling.
            if (key.step > 0)
            {
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for (int i = 0; i < key.step; i++)
                {
                    ProgList.Add(new ProgStep(key, i));
                }
            }
            else
            {
                throw new Exception("The prog_key is valid!");
            }
        }

        /// <summary>
        /// This turns the timestamps from step 1 onward into gaps from the step before. The loop
        /// runs backward so each subtraction still sees the raw earlier value. For example, [0, 50,
        /// 120, 300] becomes [0, 50, 70, 180].
        /// </summary>
        private void Delay_AD()//预处理
        {
            // p must be set here. Step 0 keeps its raw value because the loop stops before index
            // 0.
            for (int i = p.step - 1; i > 0; i--)
            {
                p.interval[i] = p.interval[i] - p.interval[i - 1];
            }
        }

        public void SendProgData(ProgKey prog_key, byte index, CBK_CMD cbk_cmd)
        {
            // This relies on conn_index pointing at a connection with a HID device. pDelay is the
            // total step count from UpdateCntStep, written into bytes 3 and 4 of the first three
            // packets, low byte first.
            ushort pDelay = ComboKeyProgViewModel.Instance.UpdateCntStep();
            // Two trigger packets are sent. Pass 0 carries trig_key 0 to 2 with byte 2 set to 1.
            // Pass 1 carries trig_key 3 and 4 with byte 2 set to 2, because index 5 is skipped.
            // Each value takes four bytes, low first, at 8 + slot*4. For example, with i=1 and
            // j=4, the slot is 1 and the bytes are 12 to 15.
            for (int i = 0; i < 2; i++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.CBK;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)pDelay;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(pDelay >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(i + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                for (int j = i * 3; j < (i * 3 + 3); j++)
                {
                    if (j != 5)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (j - i * 3) * 4] = (byte)NavigationViewModel.Instance.cbkProg.key[index].trig_key[j];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 24);
                    }
                }
                // WaitSendBufRoom is called before writeAddr advances, so a finished slot is
                // published only after that call returns. The address then wraps at 512.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
            // The header packet has byte 2 set to 3. It carries the combo key count, key index,
            // active flag and mode. When the macro has steps, it also carries the step count, roll
            // flag, combo mode and roll delay.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.CBK;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)pDelay;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(pDelay >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;
            #region prog
            if (prog_key.step > 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(prog_key.step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = prog_key.isRoll;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = prog_key.isComboMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)prog_key.rollDelay;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(prog_key.rollDelay >> 8);
            }
            #endregion
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            int pagesOfData, remainingBytes;
            // step % 1 is always 0, so the first branch runs: pagesOfData equals step and
            // remainingBytes is 1. Every packet then carries exactly one step. For example, 5
            // steps give 5 packets with page indexes 0 to 4.
            if (prog_key.step % 1 == 0)
            {
                pagesOfData = prog_key.step / 1;
                remainingBytes = 1;
            }
            else
            {
                pagesOfData = prog_key.step / 1 + 1;
                remainingBytes = prog_key.step % 1;
            }
            for (int i = 0; i < pagesOfData; i++)
            {
                // Each sequence packet repeats the command, the page count and index (two bytes
                // each, low first), remainingBytes, the key index and the step total, so each one
                // can be placed on its own.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.CBK_SEQ;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cbk_cmd;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)pagesOfData;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(pagesOfData >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)remainingBytes;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);
                int times;
                if (i != pagesOfData - 1)
                {
                    times = 1;
                }
                else
                {
                    times = remainingBytes;
                }
                for (int j = 0; j < times; j++)
                {
                    // With one step per packet, j is 0, x equals the page index and y is 0. Only
                    // the low 16 bits of interval are written, to bytes 12 and 13.
                    int x = i * 1 + j;
                    int y = j * 8;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + y] = (byte)prog_key.interval[x];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + y] = (byte)(prog_key.interval[x] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + y] = prog_key.type[x];
                    // Key steps put column then row in bytes 17 and 18. Mouse steps put the button
                    // in byte 17 and leave byte 18 alone. Status goes in byte 19 for both.
                    if (prog_key.type[x] == 0)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + y] = prog_key.keyCol[x];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + y] = prog_key.keyRow[x];
                    }
                    else if (prog_key.type[x] == 1)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + y] = prog_key.mouseButton[x];
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + y] = prog_key.status[x];
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        private void SaveToAD()
        {
            // The trigger keys are copied as a new array, and the key is marked active. The mode
            // comes from CBKTrigViewModel.cur_cbk, which replaces the PROG mode that ProgSave set
            // just before this call.
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (uint[])(CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone());
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = 1;
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;
            // The stored macro becomes a clone of p only for a new capture. When np was chosen,
            // the prog that ProgSave assigned stays in place.
            if (p != null && p.step > 0)
            {
                NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = p.Clone();
            }
        }

        private void ProgSave()
        {
            // Nothing happens without a selected connection. EnabledLevel is lowered here and
            // raised again in this method only when the save does not go through.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                ProgKey prog = null;
                // A new capture wins if it has steps and is balanced. Its intervals were already
                // turned into gaps when recording stopped under the same test. Its roll delay is
                // raised to at least 1 whether roll is on or off.
                if (p != null && p.step > 0 && p.downCnt <= p.upCnt)
                {
                    p.isRoll = IsRoll;
                    p.isComboMode = IsComboMode;
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    p.rollDelay = RollDelay;
                    prog = p;
                }
                else if (np != null && np.step > 0)
                {
                    // For the loaded macro, the roll delay is clamped to at least 1 and copied
                    // only when roll is on. Otherwise its stored delay is kept.
                    np.isRoll = IsRoll;
                    np.isComboMode = IsComboMode;
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        np.rollDelay = RollDelay;
                    }
                    prog = np;
                }
                bool falsePush = false;
                if (prog != null && prog.step > 0)
                {
                    // The old mode and macro are kept so the key can be put back if the new total
                    // is too large.
                    KEY_MODE oldMode = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode;
                    ProgKey oldProg = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog;
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.PROG;
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = prog;
                    // This count includes the macro just assigned. When the total across all combo
                    // keys goes over 600, the key gets its previous mode and macro back instead of
                    // being sent.
                    if (ComboKeyProgViewModel.Instance.UpdateCntStep() > 600)
                    {
                        falsePush = true;
                        NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = oldMode;
                        NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = oldProg;
                        // Recounting after the restore brings the step total back in line with the
                        // restored macro.
                        ComboKeyProgViewModel.Instance.UpdateCntStep();
                        MessageBox.Show("The CBK_ProgKeyCnt is full!", "Hint");
                    }
                    else
                    {
                        // On success, the modifier and media settings of this combo key are reset.
                        // Then the key is stored, sent with CBK_SET, and the visible combo list is
                        // refreshed.
                        ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                        ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                        SaveToAD();
                        SendProgData(prog, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                        ComboKeyProgViewModel.Instance.UpdateCBKList();
                    }
                }
                else
                {
                    falsePush = true;
                }
                // EnabledLevel is raised back only when the save failed, and only while it is
                // below 0.
                if (falsePush && MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }
            }
        }

        private void MonitorHook()
        {
            // The signal starts unset, so the thread stays blocked until recording sets it.
            hook_Signal = new ManualResetEvent(false);
            hook_Thread = new Thread(() =>
            {
                // Each pass handles at most one entry from each FIFO, in the order keyboard hook,
                // on-screen key click, mouse click. Read addresses wrap at MAX_PROG_STEP.
                while (true)
                {
                    // While the signal is set, WaitOne returns at once, so the loop polls
                    // continuously during recording.
                    this.hook_Signal.WaitOne();
                    Hook hook = this.hook;
                    if (hook != null)
                    {
                        if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                        {
                            // Entries of type 0 are keyboard messages, passed on with isMouseDown
                            // false.
                            if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                            {
                                KeyboardHook_Action(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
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
                            MouseKeyHook_Action(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                            hook.clickKeyboardFIFO.readAddr++;
                            hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                        }
                        if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                        {
                            MouseHook_Action(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                            hook.clickMouseFIFO.readAddr++;
                            hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                        }
                        // The thread sleeps 1 ms only when all three FIFOs are empty, so backlogs
                        // drain without pausing.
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
            });
            // The polling thread runs at the highest priority.
            hook_Thread.Priority = ThreadPriority.Highest;
            hook_Thread.Start();
        }
        #endregion
    }
}
