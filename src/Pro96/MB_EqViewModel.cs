/*
 * Exposes the equalizer lighting settings held in the shared mixButtom state to a view, and queues
 * them for the connected device. Each setter writes NavigationViewModel.Instance.mixButtom.eq and
 * increments newTaskID only when that stored value changes. When a connection is selected, the
 * speed and gain setters also mirror the value into the active fastConnList entry. OPEN creates
 * the page thread if there is none yet, sets mre, selects the EQ mode and enables the page.
 * PageThread_Proc packs the mode, both speeds and all gains into a send row, and EqRestore resets
 * the speeds and spectrum gains in both stores and notifies the view.
 */
using Microsoft.Win32;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;

namespace RenraDex.Keyboard.Pro96
{
    public class MB_EqViewModel : Helpers.ViewModelBase
    {
        public MB_EqViewModel()
        {

        }
        /// <summary>
        /// Backing field for Instance; it stays null until the first read or an explicit
        /// assignment.
        /// </summary>
        static MB_EqViewModel MB_Eq_0;
        /// <summary>
        /// Lazily created singleton. The getter builds an instance when none exists, and the setter
        /// can replace it; after null is assigned, the next read builds a fresh one.
        /// </summary>
        public static MB_EqViewModel Instance
        {
            get
            {
                if (MB_Eq_0 == null)
                {
                    MB_Eq_0 = new MB_EqViewModel();
                }
                return MB_Eq_0;
            }
            set
            {
                MB_Eq_0 = value;
            }
        }

        #region View Data

        /// <summary>
        /// Stored and sent unchanged as byte 7 of the row. It has no per-connection mirror, and
        /// only a changed value bumps newTaskID.
        /// </summary>
        public byte EqMode
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.mode;
            }
            set
            {
                if(NavigationViewModel.Instance.mixButtom.eq.mode != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.mode = value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Same pattern as EqMode, sent as byte 8 of the row.
        /// </summary>
        public byte EqButtomMode
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.buttomMode;
            }
            set
            {
                if(NavigationViewModel.Instance.mixButtom.eq.buttomMode != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.buttomMode = value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Two stores are kept in step. Changing the mixButtom copy bumps newTaskID. The active
        /// connection's eq_stream_speed is written whenever a connection is selected, even if
        /// mixButtom already matched, and that write does not bump newTaskID.
        /// </summary>
        public ushort StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.stream_speed;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.stream_speed != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.stream_speed = value;
                    newTaskID++;
                }
                // Skipped when conn_index is -1, so with no device selected only mixButtom holds
                // the new value.
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = value;
                    }
                }
            }
        }
        /// <summary>
        /// Follows the StreamSpeed pattern, but the per-connection copy is stored in eq_spec_style.
        /// </summary>
        public ushort SpecSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.spec_speed;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_speed = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = value;
                    }
                }
            }
        }
        /// <summary>
        /// A signed gain whose connection copy is main_gain. EqRestore leaves this value untouched.
        /// </summary>
        public sbyte MainGain
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.main_gain;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.main_gain != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.main_gain = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain = value;
                    }
                }
            }
        }
        /// <summary>
        /// SpecGain1 to SpecGain6 map in order onto spec_gain[0] to spec_gain[5] of the active
        /// connection, so index n-1 holds band n.
        /// </summary>
        public sbyte SpecGain1
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.spec_gain1;
            }
            set
            {
                if(NavigationViewModel.Instance.mixButtom.eq.spec_gain1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain1 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index !=-1)
                {
                    if(NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = value;
                    }
                }
            }
        }
        public sbyte SpecGain2
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.spec_gain2;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain2 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain2 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = value;
                    }
                }
            }
        }
        public sbyte SpecGain3
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.spec_gain3;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain3 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain3 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = value;
                    }
                }
            }
        }
        public sbyte SpecGain4
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.spec_gain4;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain4 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain4 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = value;
                    }
                }
            }
        }
        public sbyte SpecGain5
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.spec_gain5;
            }
            set
            {
                if(NavigationViewModel.Instance.mixButtom.eq.spec_gain5 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain5 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = value;
                    }
                }
            }
        }
        /// <summary>
        /// The last band; its mirror is spec_gain[5], the highest index written by these setters
        /// and by EqRestore.
        /// </summary>
        public sbyte SpecGain6
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.spec_gain6;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain6 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain6 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = value;
                    }
                }
            }
        }


        #endregion


        /// <summary>
        /// Loading goes through PageCmd, so a load runs the same OPEN path as an explicit command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Unloading resets mre but leaves IsEnabled as it was, while CLOSE does the reverse: it
        /// clears IsEnabled and leaves mre alone.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            mre.Reset();
        }
        /// <summary>
        /// The parameter must be a string naming an MB_EqPageCmd member, matched without case;
        /// Enum.Parse throws for any other text.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((MB_EqPageCmd)Enum.Parse(typeof(MB_EqPageCmd), (string)parameter, true))
            {
                case MB_EqPageCmd.OPEN:
                    // The page thread is set up only while tPage is null, so later OPEN commands
                    // reuse it; mre is set on every OPEN.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // Records EQ as the active mode on the shared navigation view model and bumps
                    // newTaskID.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.EQ;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                // Opens the Windows Sound control panel through rundll32, with mmsys.cpl and page
                // index 1. If starting the process throws, the exception is caught and a message
                // box is shown, so the failure does not leave this command.
                case MB_EqPageCmd.SET_RECORD_DEVICE:
                    try
                    {
                        Process.Start(new ProcessStartInfo("rundll32", "shell32.dll,Control_RunDLL mmsys.cpl,,1"));
                    }
                    catch
                    {
                        MessageBox.Show("抱歉, <normal smart key 1>打开声音录制设备窗口失败, 有可能最近接触过WIN8.1系统的声音录制设备功能");
                    }
                    break;
                case MB_EqPageCmd.CLOSE:
                    IsEnabled = false;
                    break;
                // Restores the default speeds and spectrum gains; EqRestore does nothing when no
                // device is selected.
                case MB_EqPageCmd.EQ_EXT_RESET:
                    EqRestore();
                    break;
            }
        }
        /// <summary>
        /// Does nothing unless a connection is selected. Row layout: byte 0 MASTER_PROC, 1 MB, 2
        /// the current mixButtom.mode rather than a fixed EQ value, 3-4 StreamSpeed, 5-6 SpecSpeed,
        /// 7 EqMode, 8 EqButtomMode, 9 MainGain, 10-15 SpecGain1 to 6. Bytes 7-8 are written before
        /// 3-6, which does not matter because writeAddr only moves after the whole row is filled.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.MB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = EqMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = EqButtomMode;
                // Low byte first: a StreamSpeed of 12000 (0x2EE0) gives byte 3 = 0xE0 (224) and
                // byte 4 = 0x2E (46).
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed >> 8);
                // SpecSpeed uses the same split: 1500 (0x05DC) gives byte 5 = 0xDC and byte 6 =
                // 0x05.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)SpecSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(SpecSpeed >> 8);
                // Casting a signed gain to byte keeps its two's-complement bits: -11 becomes 245
                // (0xF5), and 0 stays 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)MainGain;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)SpecGain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)SpecGain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)SpecGain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)SpecGain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)SpecGain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)SpecGain6;

                // Moves to the next row and wraps at 512, so a writeAddr of 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Runs only when a connection is selected. It sets stream speed 12000, spec speed 1500,
        /// band 1 gain -11 and bands 2-6 to 0 in mixButtom. It then copies the speeds into the
        /// connection as literals, and reads the gains back from mixButtom so both stores match.
        /// MainGain, EqMode and EqButtomMode keep their values. The fields are written directly
        /// rather than through the setters, so newTaskID is bumped once for the whole reset.
        /// </summary>
        private void EqRestore()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.mixButtom.eq.stream_speed = 12000;
                NavigationViewModel.Instance.mixButtom.eq.spec_speed = 1500;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain1 = -11;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain2 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain3 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain4 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain5 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain6 = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = 12000;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = 1500;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = NavigationViewModel.Instance.mixButtom.eq.spec_gain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = NavigationViewModel.Instance.mixButtom.eq.spec_gain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = NavigationViewModel.Instance.mixButtom.eq.spec_gain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = NavigationViewModel.Instance.mixButtom.eq.spec_gain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = NavigationViewModel.Instance.mixButtom.eq.spec_gain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = NavigationViewModel.Instance.mixButtom.eq.spec_gain6;
                newTaskID++;
                // The setters were bypassed, so these notifications make bound controls reread the
                // eight restored properties. MainGain is left out because it did not change.
                NotifyPropertyChanged("StreamSpeed");
                NotifyPropertyChanged("SpecSpeed");
                NotifyPropertyChanged("SpecGain1");
                NotifyPropertyChanged("SpecGain2");
                NotifyPropertyChanged("SpecGain3");
                NotifyPropertyChanged("SpecGain4");
                NotifyPropertyChanged("SpecGain5");
                NotifyPropertyChanged("SpecGain6");
            }
        }

        #region 显频线程
        string test;
        /// <summary>
        /// The setter raises a change notification on every write, even when the text is unchanged.
        /// </summary>
        public string TTTT
        {
            get
            {
                return test;
            }
            set
            {
                test = value;
                NotifyPropertyChanged("TTTT");
            }
        }

        /// <summary>
        /// Starts a new thread running xianpin_demo; each call starts another such thread.
        /// </summary>
        void testDoSomething()
        {
            Thread thread = new Thread(new ThreadStart(xianpin_demo));
            thread.Start();
        }
        /// <summary>
        /// Loops with no exit condition, copying CommonMusic.Instance.TestValue into TTTT with
        /// Thread.Sleep(1) between copies, so a change notification is raised on each pass.
        /// </summary>
        void xianpin_demo()
        {
            while (true)
            {
                TTTT = CommonMusic.Instance.TestValue;
                Thread.Sleep(1);
            }
        }
        #endregion
    }
}
