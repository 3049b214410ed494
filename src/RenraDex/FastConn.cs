using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices; // 用于引用dll文件
using System.Threading; // 线程的头文件

namespace RenraDex
{
    public class FastConn
    {
        public string dev_path = null;
        public USBLib.UsbDevice hidDev = null;
        public USBLib.UsbPicDevice picDev = null;   // 马甲灯专用
        /// <summary>
        /// Set from outside. The connection type derived from the path is exposed separately by
        /// ConnMode.
        /// </summary>
        public bool is_3mode = false;
        public byte mini_rom_ver = 0;
        public byte is_low_power = 0;   // 低电量状态
        public byte light_sync_state = 0;   // 灯光同步状态
        public byte light_sync_old_state = 0;   // 旧状态
        //----------
        #region // 马甲灯
        /// <summary>
        /// 马甲灯联动模式
        /// </summary>
        private byte curAssoMode = 0;   // 当前模式，不是最后一个
        public byte CurAssoMode
        {
            get
            {
                return curAssoMode;
            }
            set
            {
                // The setter stores the value only when it changes and raises no PropertyChanged.
                // Bindings to CurAssoMode are not notified of updates from the polling thread.
                if (curAssoMode != value)
                {
                    curAssoMode = value;
                }
            }
        }
        public byte is_mb_actived = 0;
        public byte mb_mode = 0;    
        public byte spec_count = 0;
        public ushort eq_stream_speed;
        public ushort eq_spec_style;
        public sbyte main_gain;
        public sbyte[] spec_gain;
        #endregion

        #region // 监控
        public byte monitor_actived = 0;
        public byte monitor_mode = 0;
        public byte monitor_spec_count = 0;
        public sbyte monitor_eq_main_gain;
        public sbyte[] monitor_spec_gain;
        #endregion

        private Thread myThread = null;
        /// <summary>
        /// Only the path is stored here. The device handles stay null until assigned, and the
        /// polling thread does not start until AssociateDetectInit is called.
        /// </summary>
        public FastConn(string path)
        {
            this.dev_path = path;
            // Starts with the old sync state at 0.
            this.light_sync_old_state = 0;
        }
        /// <summary>
        /// 线程函数定义
        /// </summary>
        public void AssociateDetectInit(int _index)
        {
            myThread = new Thread(delegate ()
            {
                const int detect_t = 1000;
                // This must not exceed the number of rows in associateBuf.data, because writeAddr
                // is wrapped with this value and used directly as the row index.
                const int assoMaxNum = 4; // 每一帧的最大指令数
                uint i = 0;
                // The loop has no exit condition, so the thread keeps polling for as long as it is
                // running.
                while (true)
                {
                    // The pass runs when the counter hits a multiple of detect_t / 100 (1000 / 100
                    // = 10), so with the 100 ms sleep below it runs about once a second. A raised
                    // is_asso_mode_trig skips the wait and runs it on the next 100 ms tick.
                    if (i % (detect_t / 100) == 0 || is_asso_mode_trig)
                    {
                        // Resetting here restarts the one-second count after a triggered pass, so
                        // a trigger never causes a second pass a few ticks later.
                        i = 0;
                        // 马甲灯
                        if (is_mb_actived == 1)
                        {
                            // 外部不是灯光同步模式
                            if (light_sync_state != 1)
                            {
                                // Programs are matched only while the vest light is active, sync
                                // is not 1 and the mode is association (13). A null or empty list
                                // queues nothing, not even the fallback mode 0.
                                if (mb_mode == MixButtomAssociate.MODE && associateIO.list != null)
                                {
                                    if (associateIO.list.Count > 0)
                                    {
                                        // A fresh snapshot of all processes is taken on every
                                        // pass. A program that starts or exits is noticed within
                                        // about a second.
                                        Process[] processList = Process.GetProcesses();
                                        bool is_find = false;
                                        // A value of -1 means no listed program is running. Byte 3
                                        // then falls back to mode 0 instead of an entry's Mode.
                                        int list_num = -1;
                                        // The list is walked in its own order, and only the first
                                        // entry whose program is running is used. Entry order
                                        // therefore sets priority when several listed programs run
                                        // at once.
                                        for (int processIdx = 0; processIdx < associateIO.list.Count; processIdx++)
                                        {
                                            if (is_find)
                                            {
                                                break;
                                            }
                                            foreach (Process process in processList)
                                            {
                                                // 检查程序是否存在
                                                if (process.ProcessName == associateIO.list[processIdx].FileName)
                                                {
                                                    is_find = true;
                                                    list_num = processIdx;
                                                    break;
                                                }
                                            }
                                        }
                                        // A command is queued only for a non-negative index and an
                                        // open hidDev. Otherwise the pass still runs and clears
                                        // the trigger, but nothing is queued.
                                        if (_index >= 0)
                                        {
                                            if (hidDev != null)
                                            {
                                                // 插入指令
                                                {
                                                    {
                                                        // Each queued row is the model's ASSOCIATE_CMD_INDEX row:
                                                        // 0x08, ASSOCIATE_CMD (0xAB), the force flag, then the mode. Columns 0 to 3 are
                                                        // filled before writeAddr advances, so the row is
                                                        // complete when the index moves.
                                                        hidDev.associateBuf.data[hidDev.associateBuf.writeAddr, 0] = 0x08;
                                                        hidDev.associateBuf.data[hidDev.associateBuf.writeAddr, 1] = 0xAB;
                                                        // Byte 2 (IS_FORCE_SET) is 1 only on a triggered pass.
                                                        // Every routine one-second pass writes 0.
                                                        if (is_asso_mode_trig)
                                                        {
                                                            hidDev.associateBuf.data[hidDev.associateBuf.writeAddr, 2] = 1;
                                                        }
                                                        else
                                                        {
                                                            hidDev.associateBuf.data[hidDev.associateBuf.writeAddr, 2] = 0;
                                                        }
                                                        if (list_num != -1)
                                                        {
                                                            hidDev.associateBuf.data[hidDev.associateBuf.writeAddr, 3] = associateIO.list[list_num].Mode;
                                                        }
                                                        else
                                                        {
                                                            hidDev.associateBuf.data[hidDev.associateBuf.writeAddr, 3] = 0;
                                                        }
                                                        // CurAssoMode mirrors byte 3 of the row just
                                                        // written, before writeAddr moves on. It therefore
                                                        // always shows the latest queued mode, not the mode
                                                        // the device has applied.
                                                        CurAssoMode = hidDev.associateBuf.data[hidDev.associateBuf.writeAddr, 3];

                                                        hidDev.associateBuf.writeAddr++;
                                                        // The queue is a ring of assoMaxNum (4) rows. For
                                                        // example, writeAddr 3 becomes 4 and then wraps to
                                                        // 0. If more than four commands are queued before
                                                        // the reader drains them, the oldest rows are
                                                        // overwritten.
                                                        hidDev.associateBuf.writeAddr %= assoMaxNum;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // The trigger is cleared after every pass, even when the checks above
                        // skipped the queueing. A trigger raised while the light is off, synced or
                        // in another mode is dropped and not held for later.
                        is_asso_mode_trig = false;  // 直接清除
                    }
                    ++i; 
                    Thread.Sleep(100);
                }
            });
            // Lowest priority keeps the once-a-second process scan from competing with the UI
            // thread.
            myThread.Priority = ThreadPriority.Lowest;
            myThread.Start();
        }
        /// <summary>
        /// Set by other code to request an immediate forced pass. The polling thread clears it after
        /// every pass, whether or not a command was queued.
        /// </summary>
        public bool is_asso_mode_trig = false;
        public AssociateIO associateIO = new AssociateIO();
        /// <summary>
        /// Marked serializable, so uid and list can be saved and restored with the binary
        /// serializer.
        /// </summary>
        [System.Serializable]
        public class AssociateIO
        {
            public uint uid;
            /// <summary>
            /// Null means no program list is set. The polling thread checks for null before reading
            /// Count.
            /// </summary>
            public System.Collections.ObjectModel.ObservableCollection<MixButtomAssociate> list = null;
        }

        /// <summary>
        /// Exposes light_sync_state. The polling thread reads it, and a value of 1 stops any
        /// commands from being queued.
        /// </summary>
        public byte IsSync
        {
            get
            {
                return this.light_sync_state; ;
            }
            set
            {
                // PropertyChanged is raised only on an actual change, so writing the same value
                // again notifies no one.
                if (this.light_sync_state != value)
                {
                    this.light_sync_state = value;
                    this.OnPropertyChanged("IsSync");
                }
            }
        }
#if false // Name and ConnMode are code of another product (its EType/EColaboType rows of the device table); nothing reads them
        /// <summary>
        /// Derives the product name from substrings of dev_path on every read, and nothing is
        /// cached. dev_path must not be null, because Contains on a null string throws. Paths that
        /// match no branch, and several matched groups, return "".
        /// </summary>
        public string Name
        {
            get
            {
                // Branches are tested top to bottom and the first match wins. Where both the SPE
                // and the XD string of a type are required, both must appear in the path.
                // Reordering branches changes which name a path gets whenever several series
                // strings are substrings of it.
                if (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S1, (int)EColaboType.SPE]) ||
                    (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S1G2, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S1G2, (int)EColaboType.XD])) ||
                    dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S1PA, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S1PB, (int)EColaboType.SPE]) ||
                    (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S1PAMIX, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S1PAMIX, (int)EColaboType.XD])) ||
                    (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S1PBMIX, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S1PBMIX, (int)EColaboType.XD])) ||
                    (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S1PCMIX, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S1PCMIX, (int)EColaboType.XD])))  // pubg安卓
                {
                    return "狗蛋pubg安卓";
                }
                else if (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F1, (int)EColaboType.SPE]) ||
                         dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F1PC, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F1PD, (int)EColaboType.SPE]) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F1PA, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F1PA, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F1PAPC, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F1PAPC, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F1PAPD, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F1PAPD, (int)EColaboType.XD])))	// pubg安卓1代机械
                {
                    return "狗蛋pubg安卓1代机械";
                }
                else if (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1P1, (int)EColaboType.SPE]) ||
                         dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1P1PC, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1P1PD, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1P1PAMIX, (int)EColaboType.SPE])) // pubg苹果
                {
                    return "狗蛋pubg苹果";
                }
                else if (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S2, (int)EColaboType.SPE]) ||
                    dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S2PC, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S2PD, (int)EColaboType.SPE]))  // 竞赛安卓
                {
                    return "狗蛋竞赛安卓";
                }
                else if (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F2, (int)EColaboType.SPE]) ||
                         dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F2PC, (int)EColaboType.SPE]) ||
                         dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F2PD, (int)EColaboType.SPE]))	// 竞赛安卓2代机械
                {
                    return "狗蛋竞赛安卓2代机械";
                }
                else if (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1P2, (int)EColaboType.SPE]) ||
                         dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1P2PC, (int)EColaboType.SPE]) ||
                         dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1P2PD, (int)EColaboType.SPE]))	// 竞赛苹果
                {
                    return "狗蛋竞赛苹果";
                }
                else if ((dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5SCROLL, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5SCROLL, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5PASCROLL, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5PASCROLL, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5PB, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5PB, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5PC, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5PC, (int)EColaboType.XD])))	// LOL安卓
                {
                    return "狗蛋LOL安卓";
                }
                else if ((dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5SCROLL, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5SCROLL, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5PASCROLL, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5PASCROLL, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5PB, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5PB, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5VB, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5VB, (int)EColaboType.XD])))	// 幽狼LOL安卓
                {
                     return "幽狼LOL安卓";
                }
                else if ((dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S6SCROLL, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S6SCROLL, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S6PC, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S6PC, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S6PD, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S6PD, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S6PE, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S6PE, (int)EColaboType.XD])))	// 王者安卓
                {
                    return "狗蛋王者安卓";
                }
                else if ((dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F6SCROLL, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F6SCROLL, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F6PC, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F6PC, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F6PD, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F6PD, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F6PE, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F6PE, (int)EColaboType.XD])))	// 幽狼王者安卓
                {
                    return "幽狼王者安卓";
                }
                else if ((dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S7SCROLL, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S7SCROLL, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S7PASCROLL, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S7PASCROLL, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S7PB, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S7PB, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S7PC, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S7PC, (int)EColaboType.XD])))	// CF安卓
                {
                    return "狗蛋CF安卓";
                }
                else if ((dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F7SCROLL, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F7SCROLL, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F7PASCROLL, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F7PASCROLL, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F7PB, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F7PB, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F7PC, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F7PC, (int)EColaboType.XD])))
                {
                    return "";
                }
                else if ((dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1FJ, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1FJ, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1FJPC, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1FJPC, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1FJPD, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1FJPD, (int)EColaboType.XD])))
                {
                    return "";
                }
                else if (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV3T2, (int)EColaboType.SPE]))
                {
                    return "";
                }
                else if (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1FJ, (int)EColaboType.SPE]) ||
                         dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1FJPC, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1FJPD, (int)EColaboType.SPE]))	// 战舰马甲
                {
                    return "狗蛋战舰马甲";
                }
                else if (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1FJG2, (int)EColaboType.SPE]) ||
                         dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1FJG2PC, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1FJG2PD, (int)EColaboType.SPE]))	// 战舰马甲
                {
                    return "狗蛋战舰马甲";
                }
                else if (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV3T1, (int)EColaboType.SPE]) ||
                        dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV3T1PC, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV3T1PD, (int)EColaboType.SPE]))	// 马甲
                {
                    return "狗蛋马甲";
                }
                else if (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S3, (int)EColaboType.SPE]) ||
                         dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S3PC, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S3PD, (int)EColaboType.SPE]) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S3MIX, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S3MIX, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S3PCMIX, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S3PCMIX, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S3PDMIX, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S3PDMIX, (int)EColaboType.XD])))
                {
                    return "";
                }
                else if (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV3T4, (int)EColaboType.SPE]) ||
                         dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV3T4PC, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV3T4PD, (int)EColaboType.SPE]))	// 4k马甲
                {
                    return "狗蛋4k马甲";
                }
                else if (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV3T3, (int)EColaboType.SPE]) ||
                         dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV3T3PC, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV3T3PD, (int)EColaboType.SPE]))	// 凌霄马甲
                {
                    return "狗蛋凌霄马甲";
                }
                else if (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S4, (int)EColaboType.SPE]) ||
                         dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S4PC, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S4PD, (int)EColaboType.SPE]))
                {
                    return "";
                }
                else if ((dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5PBSCROLLA40, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5PBSCROLLA40, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5PBSCROLLPASA40, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5PBSCROLLPASA40, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5PBSCROLLA40, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5PBSCROLLA40, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5PBSCROLLPASA40, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5PBSCROLLPASA40, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S6PDSCROLLA40, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S6PDSCROLLA40, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F6PDSCROLLA40, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F6PDSCROLLA40, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S7PBSCROLLA40, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S7PBSCROLLA40, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5PBA40, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5PBA40, (int)EColaboType.XD])))
                {
                    return "";
                }
                else if ((dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5PASCROLLPASA40, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5PASCROLLPASA40, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S6PEPASA40, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S6PEPASA40, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F6PEPASA40, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F6PEPASA40, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5SCROLLA50, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5SCROLLA50, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F6SCROLLA50, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F6SCROLLA50, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S7SCROLLA50, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S7SCROLLA50, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5SCROLLA50, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5SCROLLA50, (int)EColaboType.XD])) ||
                         (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S6SCROLLA50, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S6SCROLLA50, (int)EColaboType.XD])))
                {
                    return "";
                }
                // Fallback when no series string matches.
                return "";
            }
        }
        /// <summary>
        /// Classifies the connection by path substrings, first match wins: "3mode", "" for the
        /// listed XD-paired types, or "2d有线". Like Name, it needs a non-null dev_path and
        /// MainWindowViewModel.Instance.
        /// </summary>
        public string ConnMode
        {
            get
            {
                // Here most types need only their SPE string, and the A40 and A50 types need SPE
                // and XD together. Because this group is tested first, a path containing one of
                // these SPE strings returns "3mode" even if it would also match a later group.
                if (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S1, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S1PAMIX, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F1, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F1PA, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1P1, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1P1PAMIX, (int)EColaboType.SPE])
                || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S2, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV3T3, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F2, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5SCROLL, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5SCROLL, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S6SCROLL, (int)EColaboType.SPE])
                || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F6SCROLL, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S7SCROLL, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F7SCROLL, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1P2, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV3T2, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1FJG2, (int)EColaboType.SPE])
                || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1FJ, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV3T1, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S3, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S3MIX, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV3T4, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S4, (int)EColaboType.SPE])
                || (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5PBSCROLLA40, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5PBSCROLLA40, (int)EColaboType.XD])) || (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5PBSCROLLPASA40, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5PBSCROLLPASA40, (int)EColaboType.XD])) || (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S6PDSCROLLA40, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S6PDSCROLLA40, (int)EColaboType.XD])) || (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F6PDSCROLLA40, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F6PDSCROLLA40, (int)EColaboType.XD]))
                || (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5PBSCROLLA40, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5PBSCROLLA40, (int)EColaboType.XD])) || (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5PBSCROLLPASA40, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5PBSCROLLPASA40, (int)EColaboType.XD])) || (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S7PBSCROLLA40, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S7PBSCROLLA40, (int)EColaboType.XD])) || (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5PBA40, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5PBA40, (int)EColaboType.XD]))
                || (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S6SCROLLA50, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S6SCROLLA50, (int)EColaboType.XD])) || (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5PASCROLLPASA40, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5PASCROLLPASA40, (int)EColaboType.XD])) || (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S7SCROLLA50, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S7SCROLLA50, (int)EColaboType.XD])) || (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S6PEPASA40, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S6PEPASA40, (int)EColaboType.XD]))
                || (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F6PEPASA40, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F6PEPASA40, (int)EColaboType.XD])) || (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5SCROLLA50, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5SCROLLA50, (int)EColaboType.XD])) || (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F6SCROLLA50, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F6SCROLLA50, (int)EColaboType.XD])) || (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5SCROLLA50, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5SCROLLA50, (int)EColaboType.XD])))
                {
                    return "3mode";
                }
                else if ((dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5PASCROLL, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5PASCROLL, (int)EColaboType.XD])) || (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S6PC, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S6PC, (int)EColaboType.XD])) || (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F6PC, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F6PC, (int)EColaboType.XD]))
                || (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S7PASCROLL, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S7PASCROLL, (int)EColaboType.XD])) || (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F7PASCROLL, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F7PASCROLL, (int)EColaboType.XD])) || (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5PASCROLL, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5PASCROLL, (int)EColaboType.XD]))
                || (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S1G2, (int)EColaboType.SPE]) && dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S1G2, (int)EColaboType.XD])))
                {
                    return "";
                }
                else if (dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S1PA, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S1PB, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S1PBMIX, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S1PCMIX, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F1PC, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F1PD, (int)EColaboType.SPE])
                || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F1PAPC, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F1PAPD, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1P1PC, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1P1PD, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S2PC, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S2PD, (int)EColaboType.SPE])
                || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F2PC, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F2PD, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5PB, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S5PC, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5PB, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F5VB, (int)EColaboType.SPE])
                || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S6PD, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S6PE, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F6PD, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F6PE, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S7PB, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S7PC, (int)EColaboType.SPE])
                || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F7PB, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1F7PC, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1P2PC, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1P2PD, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1FJG2PC, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1FJG2PD, (int)EColaboType.SPE])
                || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV3T1PC, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV3T1PD, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S3PC, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S3PD, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S3PCMIX, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S3PDMIX, (int)EColaboType.SPE])
                || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV3T4PC, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV3T4PD, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV3T3PC, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV3T3PD, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S4PC, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1S4PD, (int)EColaboType.SPE])
                || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1FJPC, (int)EColaboType.SPE]) || dev_path.Contains(MainWindowViewModel.Instance.CalvaTecSeries[(int)EType.CV1FJPD, (int)EColaboType.SPE]))	// 2d有线
                {
                    return "2d有线";
                }

                // Paths matching no group return "".
                return "";
            }
        }
#endif
        public event PropertyChangedEventHandler PropertyChanged;
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first keeps a handler removed on another thread from leaving
            // null between the check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
