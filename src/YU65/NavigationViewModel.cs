/*
 * Holds the settings and stored programs for one keyboard chosen from fastConnList, and turns them
 * into HID command reports. Most properties read or flip single bits of the devCfg bytes and
 * increment newTaskID when set. PageThread_Proc copies the whole devCfg into a DEV report on the
 * selected connection's eight-row naviSendBuf, while SendCmd and SendInitCmd write to the separate
 * 512-row sendBuf. LoadedCmd_Execute runs first: it sets conn_index from the main window's
 * newDevPath, opens the USB device if needed and issues OPEN, which starts the page thread and
 * queues INIT_START. Key programs, combo programs and EQ gains are saved as BinaryFormatter .bin
 * files tagged with uid values, which BinFileToMem checks on import.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using RenraDex.Helpers;
using USBLib;
using RenraDex.LightSync;

namespace RenraDex.Keyboard.YU65
{
    public partial class NavigationViewModel : ViewModelBase
    {
        /// <summary>
        /// Binds the C runtime memcpy with the cdecl convention; it copies count bytes from src to
        /// dst through raw pointers, so a caller needs an unsafe context and must make sure both
        /// regions hold at least count bytes.
        /// </summary>
        [DllImport("msvcrt.dll", EntryPoint = "memcpy", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void memcpy(void* dst, void* src, int count);
        /// <summary>
        /// Creates the object on the first get while the field is null; the setter can replace it.
        /// Bright, LightMode, MB_Mode, MC_Mode and MixCircleBright read and write through Instance
        /// rather than this, so they always act on the singleton.
        /// </summary>
        public static NavigationViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new NavigationViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        private static NavigationViewModel _Instance;

        public G24_Config g24 = new G24_Config();
        /// <summary>
        /// Device settings mirrored by most properties below; PageThread_Proc copies its fields
        /// byte by byte into the DEV report, and DecideMemSelOrRefresh reads keyMemNum from it.
        /// </summary>
        public DevCfg devCfg = new DevCfg();

        //全键盘
        public layer_key_t[] layer_key = new layer_key_t[4];
        FullKeyProgStruct fullKeyProgStruct = new FullKeyProgStruct();
        public FullKeyProg fullKeyProg = new FullKeyProg();     //编程数据

        /// <summary>
        /// Key programs for memories KEY_M1 and KEY_M2. OPEN replaces both with fresh objects,
        /// CheckMemBinFile and BinFileToMem fill them from files, and BinFileToMem also points
        /// fullKeyProg at whichever one it loaded.
        /// </summary>
        public FullKeyProg fullKeyProgM1 = new FullKeyProg();
        public FullKeyProg fullKeyProgM2 = new FullKeyProg();
        byte[] Page_Buf = new byte[24 * 1024];

        CBKProgStruct cbkProgStruct = new CBKProgStruct();
        /// <summary>
        /// Combo-key program. OPEN replaces it, MemToBinFile writes it as cbkprog_m1.bin, and the
        /// file loaders can replace it with a deserialized copy.
        /// </summary>
        public ComboKeyProg cbkProg = new ComboKeyProg();

        //混光
        public MixButtom mixButtom;
        /// <summary>
        /// Its mode field backs MC_Mode; mixButtom's mode backs MB_Mode in the same way.
        /// </summary>
        public MixCircle mixCircle;
        public MixTop mixTop;
        MixTopIO MT_IO = new MixTopIO();
        MixEnterStruct mixEnterStruct = new MixEnterStruct();

        /// <summary>
        /// EQ gain set persisted as eqgain.bin. The EQ file routines fill a null gain array with 2
        /// x 6 zeros and a null main_gain with two entries of 12 before use.
        /// </summary>
        public EqGainData eqGainData = new EqGainData();

        //导入编程
        public FullKeyProg importKeyprog = new FullKeyProg();
        /// <summary>
        /// Together with importKeyprog, receives the object that BinFileToMem deserializes in its
        /// first pass, only to check the type and uid. The live fields are filled by a second read
        /// of the same file.
        /// </summary>
        public ComboKeyProg importCBKProg = new ComboKeyProg();
        CBKProgStruct111 cbkProgStruct111 = new CBKProgStruct111();

        /// <summary>
        /// Holds one entry per connected device; conn_index selects the entry this view works on,
        /// with -1 meaning none. Hid_Disconnected removes entries and lowers conn_index so it keeps
        /// selecting the same device.
        /// </summary>
        public List<FastConn> fastConnList = new List<FastConn>();
        public int conn_index = -1;

        string devName;
        /// <summary>
        /// Folder for the .bin files. When it is null, CheckMemBinFile and non-export MemToBinFile
        /// show a message and end the process, while EqGainSave does nothing.
        /// </summary>
        string SaveConfigPath;
        bool isFnPressed;
        bool isLoading;
        bool isFirstLoad;
        bool isHitTestVisible;
        string romVer;

        bool isSaved;
        bool isMainFormClose;

        bool isDevInitOver;
        bool isMemLoaded;

        uint[,] devPresetConfig = new uint[,]
        {
            {
                7340106u,
                876040464u,
                825832500u
            },
            {
                6619211u,
                876040464u,
                825832500u
            },
            {
                6946891u,
                876040464u,
                825832500u
            }
        };

        private byte[] LightSync_Buf = new byte[10];

        /// <summary>
        /// Selects which stored data set a file routine handles: KEY_M1 0, KEY_M2 1, then ME_M1 16,
        /// MT_M1 32, MB_ASSOCIATE_M1 48, CBK_M1 64 and EQ_GAIN 128. CheckMemBinFile and
        /// MemToBinFile end the process on values they have no file name for, such as MT_M1.
        /// </summary>
        public enum MEM_NUM
        {
            KEY_M1 = 0,
            KEY_M2 = 1,
            ME_M1 = 16,
            MT_M1 = 32,
            MB_ASSOCIATE_M1 = 48,
            CBK_M1 = 64,
            EQ_GAIN = 128
        }

        public NavigationViewModel()
        {

        }

        #region Props

        public bool IsFnPressed
        {
            get { return isFnPressed; }
            set
            {
                isFnPressed = value;
                OnPropertyChanged("IsFnPressed");
            }
        }

        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }

        public bool IsFirstLoad
        {
            get { return isFirstLoad; }
            set
            {
                isFirstLoad = value;
                OnPropertyChanged("IsFirstLoad");
            }
        }

        /// <summary>
        /// Set to true by OPEN and to false after the factory-reset and IAP commands are queued, so
        /// the view stops taking input while the device handles them.
        /// </summary>
        public bool IsHitTestVisible
        {
            get { return isHitTestVisible; }
            set
            {
                isHitTestVisible = value;
                OnPropertyChanged("IsHitTestVisible");
            }
        }

        /// <summary>
        /// Changes only when the value differs from the stored byte; it then notifies and
        /// increments newTaskID. PageThread_Proc sends the value in byte 9 of the DEV report.
        /// </summary>
        public byte KeyDelay
        {
            get { return devCfg.keyDelay; }
            set
            {
                if (devCfg.keyDelay != value)
                {
                    devCfg.keyDelay = value;
                    OnPropertyChanged("KeyDelay");
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Stores the value and notifies on every set, without incrementing newTaskID. IsUsbMode
        /// and IsLowPower are both derived from this byte.
        /// </summary>
        public byte DevPlexConfig
        {
            get { return devCfg.devPlexConfig; }
            set
            {
                devCfg.devPlexConfig = value;
                OnPropertyChanged("DevPlexConfig");
            }
        }

        /// <summary>
        /// True when the low three bits equal 5. For example, 0x0D &amp; 7 = 5 gives true, and 0x06
        /// &amp; 7 = 6 gives false.
        /// </summary>
        public bool IsUsbMode
        {
            get
            {
                if ((devCfg.devPlexConfig & 7) == 5)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Needs bit 3 (value 8) set and USB mode off. For example, 0x0A has low bits 2 and bit 3
        /// set, so it gives true; 0x0D has bit 3 set but counts as USB mode, so it gives false.
        /// </summary>
        public bool IsLowPower
        {
            get
            {
                if ((!IsUsbMode) && ((devCfg.devPlexConfig & 8) == 8))
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Stores the value cut to a byte (300 becomes 44) in the singleton's mixButtom. It copies
        /// the value to the selected connection's mb_mode when one is selected, then notifies;
        /// newTaskID is left unchanged.
        /// </summary>
        public int MB_Mode
        {
            get
            {
                return Instance.mixButtom.mode;
            }
            set
            {
                Instance.mixButtom.mode = (byte)value;
                if (conn_index != -1) fastConnList[conn_index].mb_mode = (byte)value;
                OnPropertyChanged("MB_Mode");
            }
        }

        /// <summary>
        /// Compares the full int with the stored byte before cutting it down. With mode 0, a value
        /// of 256 counts as a change, stores (byte)256 = 0 and still notifies.
        /// </summary>
        public int MC_Mode
        {
            get
            {
                return Instance.mixCircle.mode;
            }
            set
            {
                if (Instance.mixCircle.mode != value)
                {
                    Instance.mixCircle.mode = (byte)value;
                    OnPropertyChanged("MC_Mode");
                }
            }
        }

        /// <summary>
        /// Sends no change notification. It only increments newTaskID when the value differs, so an
        /// unchanged brightness causes no new task.
        /// </summary>
        public int Bright
        {
            get
            {
                return Instance.devCfg.bright;
            }
            set
            {
                if (Instance.devCfg.bright != value)
                {
                    Instance.devCfg.bright = (byte)value;
                    Instance.newTaskID++;
                }
            }
        }

        /// <summary>
        /// Works like Bright, but on devCfg.light_mode, which PageThread_Proc sends in byte 5.
        /// </summary>
        public byte LightMode
        {
            get
            {
                return Instance.devCfg.light_mode;
            }
            set
            {
                if (Instance.devCfg.light_mode != value)
                {
                    Instance.devCfg.light_mode = value;
                    Instance.newTaskID++;
                }
            }
        }

        /// <summary>
        /// Bit 0 of multiPlexConfig; clearing ANDs with 254 (0xFE), so the other seven bits are
        /// kept. Turning it off also clears is_mb_actived and light_sync_state on the selected
        /// connection. newTaskID is incremented even when the bit is already in the requested
        /// state.
        /// </summary>
        public bool MixButtomActived
        {
            get
            {
                if ((devCfg.multiPlexConfig & 1) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig |= 1;
                    if (conn_index != -1) fastConnList[conn_index].is_mb_actived = 1;
                }
                else
                {
                    devCfg.multiPlexConfig &= 254;
                    if (conn_index != -1)
                    {
                        fastConnList[conn_index].is_mb_actived = 0;
                        fastConnList[conn_index].light_sync_state = 0;
                    }
                }
                newTaskID++;
            }
        }

        /// <summary>
        /// Bit 1 of multiPlexConfig, cleared with mask 253 (0xFD). It follows the same pattern as
        /// the other flags: set or clear, then increment newTaskID without notifying.
        /// </summary>
        public bool MixTopActived
        {
            get
            {
                if ((devCfg.multiPlexConfig & 2) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                    devCfg.multiPlexConfig |= 2;
                else
                    devCfg.multiPlexConfig &= 253;
                newTaskID++;
            }
        }

        /// <summary>
        /// Bit 2 of multiPlexConfig, cleared with mask 251 (0xFB).
        /// </summary>
        public bool MixEnterActived
        {
            get
            {
                if ((devCfg.multiPlexConfig & 4) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                    devCfg.multiPlexConfig |= 4;
                else
                    devCfg.multiPlexConfig &= 251;
                newTaskID++;
            }
        }

        /// <summary>
        /// Bit 4 of multiPlexConfig, cleared with mask 239 (0xEF). Unlike its neighbours, it also
        /// raises a change notification.
        /// </summary>
        public bool MixEnterEntire
        {
            get
            {
                if ((devCfg.multiPlexConfig & 16) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                    devCfg.multiPlexConfig |= 16;
                else
                    devCfg.multiPlexConfig &= 239;
                OnPropertyChanged("MixEnterEntire");
                newTaskID++;
            }
        }

        /// <summary>
        /// Bit 3 of multiPlexConfig, cleared with mask 247 (0xF7).
        /// </summary>
        public bool MixCircleActived
        {
            get
            {
                if ((devCfg.multiPlexConfig & 8) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                    devCfg.multiPlexConfig |= 8;
                else
                    devCfg.multiPlexConfig &= 247;
                newTaskID++;
            }
        }

        /// <summary>
        /// Bit 5 of multiPlexConfig, cleared with mask 223 (0xDF).
        /// </summary>
        public bool WirelessSleep
        {
            get
            {
                if ((devCfg.multiPlexConfig & 32) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                    devCfg.multiPlexConfig |= 32;
                else
                    devCfg.multiPlexConfig &= 223;
                newTaskID++;
            }
        }

        /// <summary>
        /// Bit 7 of multiPlexConfig, cleared with mask 127 (0x7F).
        /// </summary>
        public bool PowerLimit
        {
            get
            {
                if ((devCfg.multiPlexConfig & 128) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                    devCfg.multiPlexConfig |= 128;
                else
                    devCfg.multiPlexConfig &= 127;
                newTaskID++;
            }
        }

        /// <summary>
        /// Stored in devCfg.circleBright and sent in byte 6 of the DEV report; newTaskID increments
        /// only when the value changes.
        /// </summary>
        public byte MixCircleBright
        {
            get
            {
                return Instance.devCfg.circleBright;
            }
            set
            {
                if (Instance.devCfg.circleBright != value)
                {
                    Instance.devCfg.circleBright = value;
                    Instance.newTaskID++;
                }
            }
        }

        /// <summary>
        /// Uses the low nibble of multiPlexConfig2. The setter keeps the high nibble and ORs the
        /// value in: stored 0x95 with value 3 becomes 0x90 | 3 = 0x93. Values above 15 would also
        /// set flag bits such as IsHighFPS, so callers must keep the value within 0–15.
        /// </summary>
        public byte SleepTime
        {
            get
            {
                return (byte)(devCfg.multiPlexConfig2 & 0x0F);
            }
            set
            {
                if ((byte)(devCfg.multiPlexConfig2 & 0x0F) != value)
                {
                    devCfg.multiPlexConfig2 = (byte)(devCfg.multiPlexConfig2 & 0xF0);
                    devCfg.multiPlexConfig2 |= value;
                    Instance.newTaskID++;
                }
            }
        }

        /// <summary>
        /// Bit 4 of multiPlexConfig2, just above the SleepTime nibble, cleared with mask 239
        /// (0xEF).
        /// </summary>
        public bool IsHighFPS
        {
            get
            {
                if ((devCfg.multiPlexConfig2 & 16) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                    devCfg.multiPlexConfig2 |= 16;
                else
                    devCfg.multiPlexConfig2 &= 239;
                newTaskID++;
            }
        }

        /// <summary>
        /// Bit 5 of multiPlexConfig2, cleared with mask 223 (0xDF).
        /// </summary>
        public bool ComboWakeUp
        {
            get
            {
                if ((devCfg.multiPlexConfig2 & 32) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                    devCfg.multiPlexConfig2 |= 32;
                else
                    devCfg.multiPlexConfig2 &= 223;
                newTaskID++;
            }
        }

        /// <summary>
        /// Bit 6 of multiPlexConfig2, cleared with mask 191 (0xBF).
        /// </summary>
        public bool IsWinLock
        {
            get
            {
                if ((devCfg.multiPlexConfig2 & 64) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                    devCfg.multiPlexConfig2 |= 64;
                else
                    devCfg.multiPlexConfig2 &= 191;
                newTaskID++;
            }
        }

        /// <summary>
        /// Bit 7 of multiPlexConfig2, cleared with mask 127 (0x7F).
        /// </summary>
        public bool CBKActived
        {
            get
            {
                if ((devCfg.multiPlexConfig2 & 128) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                    devCfg.multiPlexConfig2 |= 128;
                else
                    devCfg.multiPlexConfig2 &= 127;
                newTaskID++;
            }
        }

        /// <summary>
        /// Bit 0 of multiPlexConfig3, cleared with mask 254 (0xFE). PageThread_Proc sends this byte
        /// as byte 17.
        /// </summary>
        public bool FnAltSwap
        {
            get
            {
                if ((devCfg.multiPlexConfig3 & 1) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                    devCfg.multiPlexConfig3 |= 1;
                else
                    devCfg.multiPlexConfig3 &= 254;
                newTaskID++;
            }
        }

        /// <summary>
        /// Bit 2 of multiPlexConfig3, cleared with mask 251 (0xFB).
        /// </summary>
        public bool AutoLightOff
        {
            get
            {
                if ((devCfg.multiPlexConfig3 & 4) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                    devCfg.multiPlexConfig3 |= 4;
                else
                    devCfg.multiPlexConfig3 &= 251;
                newTaskID++;
            }
        }

        /// <summary>
        /// Bit 3 of multiPlexConfig3, cleared with mask 247 (0xF7).
        /// </summary>
        public bool DynBright
        {
            get
            {
                if ((devCfg.multiPlexConfig3 & 8) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                    devCfg.multiPlexConfig3 |= 8;
                else
                    devCfg.multiPlexConfig3 &= 247;
                newTaskID++;
            }
        }

        /// <summary>
        /// The setter stores the raw version and the getter adds the display prefix, so setting
        /// "1.2" reads back as "ROM：V1.2".
        /// </summary>
        public string RomVer
        {
            get
            {
                return "ROM：V" + romVer;
            }
            set
            {
                this.romVer = value;
                OnPropertyChanged("RomVer");
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Writes bytes 0–2 of the row at writeAddr in the selected connection's 512-row sendBuf,
        /// then moves writeAddr on modulo 512, so 511 wraps to 0. Bytes 3 onward of that row keep
        /// whatever they held before. It does nothing while no connection is selected.
        /// </summary>
        private void SendInitCmd(INIT_CMD cmd)
        {
            if (conn_index != -1)
            {
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.DRIVER_INIT;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Writes the same header as SendInitCmd, then data in little-endian order in bytes 3–6:
        /// 0x12345678 becomes 78 56 34 12. It wraps modulo 512 like SendInitCmd.
        /// </summary>
        private void SendCmd(MASTER_CMD cmd, byte req, uint data)
        {
            if (conn_index != -1)
            {
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)cmd;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = req;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(data);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(data >> 8);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(data >> 16);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(data >> 24);
                fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        public override bool LoadedCmd_CanExecute(object parameter) { return true; }

        /// <summary>
        /// Queues DRIVER_ED only while conn_index is in range and the device is open. If the page
        /// thread exists, it resets mre and sets oldTaskID equal to newTaskID, so the counters
        /// match. It then clears the selection and sends the main window back to NullPage.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if(conn_index != -1)
            {
                if (conn_index > fastConnList.Count - 1)
                {
                    MainWindowViewModel.Restart("Unloaded-conn_index err");
                }
                else if (fastConnList[conn_index].hidDev != null)
                {
                    NAVI_OFF_SAVE_CMD();
                }
            }

            if (tPage != null)
            {
                mre.Reset();
                oldTaskID = newTaskID;
            }
            conn_index = -1;
            MainWindowViewModel.Instance.PageCmd.Execute("NullPage"); //返回mainwindow
        }

        /// <summary>
        /// Finds the list entry whose dev_path matches the sender's DevPath, then removes it from
        /// the sync list, the music handler and fastConnList, in that order. If the removed entry
        /// was the selected one, the page is hidden. If it sat before the selection, conn_index
        /// moves down by one, for example from 2 to 1 when entry 0 goes.
        /// </summary>
        public void Hid_Disconnected(object sender, EventArgs e)
        {
            int index = -1;
            for (int i = 0; i < fastConnList.Count; i++)
            {
                if ((sender as UsbDevice).DevPath == fastConnList[i].dev_path)
                {
                    index = i;
                    break;
                }
            }
            if(index != -1)
            {
                SyncDeviceViewModel.Instance.SyncList_Remove(fastConnList[index].dev_path);
                CommonMusic.Instance.DisConnect(fastConnList[index]);
                fastConnList.RemoveAt(index);

            }
            if(index == conn_index)
            {
                conn_index = -1;
                CurPage = null;
                IsEnabled = false;
                MainWindowViewModel.Instance.IsPageShow = true;
            }
            else if(index < conn_index)
            {
                conn_index--;
            }
        }

        /// <summary>
        /// Selects the fastConnList entry whose dev_path equals the main window's newDevPath.
        /// Without a match, conn_index keeps its earlier value and Restart is called.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsLoading = true;
            for (int i = 0; i < fastConnList.Count; i++)
            {
                if(fastConnList[i].dev_path == MainWindowViewModel.Instance.newDevPath)
                {
                    conn_index = i;
                    break;
                }
            }
            if (conn_index < 0 || conn_index > fastConnList.Count - 1)
            {
                MainWindowViewModel.Restart("ViewLoaded-conn_index err");
            }
            // Opens the device only on first use, passing the main window handle, the path, column
            // 3 of the LT64 row of CalvaTecSeries and the receive and disconnect callbacks. It
            // registers the connection with CommonMusic at that time only. OPEN then always runs,
            // because GetCurrentPage never returns OPEN.
            if(fastConnList[conn_index].hidDev == null)
            {
                bool is_ok = false;
                fastConnList[conn_index].hidDev = new UsbDevice(MainWindowViewModel.Instance.mainHandle, MainWindowViewModel.Instance.newDevPath, MainWindowViewModel.Instance.CalvaTecSeries[(int)MainWindowViewModel.DEV_PID_INDEX.LT64, 3], HidRcvProc, Hid_Disconnected, out is_ok);
                CommonMusic.Instance.Connect(fastConnList[conn_index]);
            }
            MainWindowViewModel.Instance.curUsbDev = fastConnList[conn_index].hidDev;
            PageCmd.Execute(NaviPageCMD.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Compares the whole URI string exactly, so an absolute URI or different letter case maps
        /// to NULL. A null page also gives NULL.
        /// </summary>
        NaviPageCMD GetCurrentPage(Uri uri)
        {
            if (uri == null)
                return NaviPageCMD.NULL;
            string strUri = uri.ToString();
            switch (strUri)
            {
                case @"YU65/KeyProgPage.xaml": return NaviPageCMD.KEY_PROG;
                case @"YU65/ComboKeyProgPage.xaml": return NaviPageCMD.COMBO_KEY_PROG;
                case @"YU65/MixButtomPage.xaml": return NaviPageCMD.MIX_BUTTOM;
                case @"YU65/MixCirclePage.xaml": return NaviPageCMD.MIX_CIRCLE;
                case @"YU65/MixEnterPage.xaml": return NaviPageCMD.MIX_ENTER;
                case @"YU65/MixTopPage.xaml": return NaviPageCMD.MIX_TOP;
                case @"YU65/FullKeyProg.xaml": return NaviPageCMD.SETTING;
                case @"YU65/AboutPage.xaml": return NaviPageCMD.ABOUT;
            }
            return NaviPageCMD.NULL;
        }

        /// <summary>
        /// Parses the command name without regard to case, so "open" gives OPEN; a name not in the
        /// enum makes Enum.Parse throw. A command equal to the page already shown does nothing, for
        /// example KEY_PROG while KeyProgPage is current.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            NaviPageCMD pageCmd = (NaviPageCMD)Enum.Parse(typeof(NaviPageCMD), (string)parameter, true);
            if (pageCmd != GetCurrentPage(CurPage))
            {
                switch (pageCmd)
                {
                    // Discards the previous device's programs before the init handshake. The page
                    // thread is created with argument 30 only on the first OPEN, and later opens
                    // only Set mre. The device is put in INIT mode before INIT_START is queued on
                    // sendBuf.
                    case NaviPageCMD.OPEN:
                        {
                            fullKeyProgM1 = new FullKeyProg();
                            fullKeyProgM2 = new FullKeyProg();
                            cbkProg = new ComboKeyProg();
                            if (tPage == null)
                            {
                                PageThreadInit(30);
                            }
                            mre.Set();
                            IsEnabled = true;
                            IsHitTestVisible = true;
                            if(conn_index != -1)
                            {
                                fastConnList[conn_index].hidDev.ConnMode = UsbDevice.Mode.INIT;
                            }
                            else
                            {
                                MainWindowViewModel.Restart("openpage err");
                            }
                            SendInitCmd(INIT_CMD.INIT_START);
                            break;
                        }
                    case NaviPageCMD.KEY_PROG:
                        {
                            // Clears FullKeyProgViewModel's own page before navigating, so the
                            // key-program view starts without a sub-page.
                            FullKeyProgViewModel.Instance.CurPage = null;
                            CurPage = new Uri(@"YU65/KeyProgPage.xaml", UriKind.Relative);
                            break;
                        }
                    case NaviPageCMD.COMBO_KEY_PROG:
                        {
                            FullKeyProgViewModel.Instance.CurPage = null;
                            CurPage = new Uri(@"YU65/ComboKeyProgPage.xaml", UriKind.Relative);
                            break;
                        }
                    case NaviPageCMD.CLOSE:
                        {
                            // Both branches disable this view and show the main window's pages;
                            // the current URI does not change the result.
                            if (CurPage == null)
                            {
                                IsEnabled = false;
                                MainWindowViewModel.Instance.IsPageShow = true;
                            }
                            else
                            {
                                string curPageUri = CurPage.ToString();
                                IsEnabled = false;
                                MainWindowViewModel.Instance.IsPageShow = true;
                            }
                            break;
                        }
                    case NaviPageCMD.SETTING:
                        {
                            CurPage = new Uri(@"YU65/FullKeyProg.xaml", UriKind.Relative);
                            break;
                        }
                    case NaviPageCMD.FACTORY_RESET:
                        {
                            // Queues FACTORY_RESET on naviSendBuf and then blocks input until the
                            // view is shown again.
                            DevFactoryRest_CMD();
                            IsHitTestVisible = false;
                            break;
                        }
                    case NaviPageCMD.ABOUT:
                        {
                            CurPage = new Uri(@"YU65/AboutPage.xaml", UriKind.Relative);
                            break;
                        }
                    case NaviPageCMD.IAP_MODE:
                        {
                            // Queues IAP_MODE on naviSendBuf and blocks input in the same way as
                            // FACTORY_RESET.
                            IAP_MODE_CMD();
                            IsHitTestVisible = false;
                            break;
                        }
                    case NaviPageCMD.TEST:
                        {
                            IsEnabled = true;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Returns true when the local copy cannot be used, so the caller must fetch fresh data. It
        /// returns false after loading the file into the matching in-memory program. A null
        /// SaveConfigPath or an unlisted num ends the process.
        /// </summary>
        bool CheckMemBinFile(MEM_NUM num, uint crc)
        {
            if (SaveConfigPath == null)
            {
                MessageBox.Show("配置文件位置错误!");
                Environment.Exit(0);
            }
            string fileName = null;
            switch (num)
            {
                case MEM_NUM.KEY_M1: fileName = SaveConfigPath + @"\keyprog_m1.bin"; break;
                case MEM_NUM.KEY_M2: fileName = SaveConfigPath + @"\keyprog_m2.bin"; break;
                case MEM_NUM.ME_M1: fileName = SaveConfigPath + @"\mixenter_m1.bin"; break;
                case MEM_NUM.CBK_M1: fileName = SaveConfigPath + @"\cbkprog_m1.bin"; break;
                default:
                    {
                        MessageBox.Show("程序位置错误!");
                        Environment.Exit(0);
                        break;
                    }
            }
            // Any of three conditions marks the local copy unusable: a missing folder (which is
            // then created), a missing file, or a CRC mismatch. With no file, fileCrc stays 0, yet
            // the result is still true even when crc is 0, because isValid is already false.
            bool isValid = true;
            if (!Directory.Exists(SaveConfigPath))    //下位目录不存在则创建
            {
                isValid = false;
                Directory.CreateDirectory(SaveConfigPath);
            }
            uint fileCrc = 0;
            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            if (!File.Exists(fileName))
                isValid = false;
            else
                fileCrc = ChecksumTools.Crc32.BinCrcToOCrc(fileName);
            if (fileCrc != crc)
                isValid = false;
            if (!isValid)
                return true;
            // Opened with FileShare.None, so any other open of the same file fails until Close
            // runs below.
            Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    {
                        fullKeyProgM1 = (FullKeyProg)formatter.Deserialize(stream);
                        break;
                    }
                case MEM_NUM.KEY_M2:
                    {
                        fullKeyProgM2 = (FullKeyProg)formatter.Deserialize(stream);
                        break;
                    }
                case MEM_NUM.CBK_M1:
                    {
                        cbkProg = (ComboKeyProg)formatter.Deserialize(stream);
                        break;
                    }
            }
            stream.Close();
            return false;
        }

        /// <summary>
        /// Writes to full_name when exporting; otherwise it writes a fixed file name in
        /// SaveConfigPath and creates the folder if needed. FileMode.Create truncates an existing
        /// file. Only KEY_M1, KEY_M2 and CBK_M1 get content; for ME_M1, MB_ASSOCIATE_M1 and EQ_GAIN
        /// the file is left empty.
        /// </summary>
        public void MemToBinFile(MEM_NUM num, bool is_export, string full_name)
        {
            string fileName = null;
            if (is_export)
            {
                if (full_name == null)
                {
                    MessageBox.Show("请设置导出的文件名!");
                    return;
                }
                fileName = full_name;
            }
            else
            {
                if (SaveConfigPath == null)
                {
                    MessageBox.Show("未知配置文件位置!");
                    Environment.Exit(0);
                }
                if (!Directory.Exists(SaveConfigPath))    //下位目录不存在则创建
                {
                    Directory.CreateDirectory(SaveConfigPath);
                }
                switch (num)
                {
                    case MEM_NUM.KEY_M1: fileName = SaveConfigPath + @"\keyprog_m1.bin"; break;
                    case MEM_NUM.KEY_M2: fileName = SaveConfigPath + @"\keyprog_m2.bin"; break;
                    case MEM_NUM.CBK_M1: fileName = SaveConfigPath + @"\cbkprog_m1.bin"; break;
                    case MEM_NUM.ME_M1: fileName = SaveConfigPath + @"\mixenter_m1.bin"; break;
                    case MEM_NUM.MB_ASSOCIATE_M1: fileName = SaveConfigPath + @"\mb_associate_m1.bin"; break;
                    case MEM_NUM.EQ_GAIN: fileName = SaveConfigPath + @"\eqgain.bin"; break;
                    default:
                        {
                            MessageBox.Show("程序位置错误!");
                            Environment.Exit(0);
                            break;
                        }
                }
            }
            if (fileName == null)
            {
                MessageBox.Show("没有可保存的配置文件!");
                return;
            }
            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None);
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    {
                        // Stamps the key-program uid before saving; BinFileToMem rejects key
                        // imports whose uid differs from this constant.
                        fullKeyProgM1.uid = 550699009u;
                        formatter.Serialize(stream, fullKeyProgM1);
                        break;
                    }
                case MEM_NUM.KEY_M2:
                    {
                        fullKeyProgM2.uid = 550699009u;
                        formatter.Serialize(stream, fullKeyProgM2);
                        break;
                    }
                case MEM_NUM.CBK_M1:
                    {
                        // The combo program has its own uid, so a key-program file fails a CBK_M1
                        // import and the reverse also fails.
                        cbkProg.uid = 550699013u;
                        formatter.Serialize(stream, cbkProg);
                        break;
                    }
            }
            stream.Close();
        }

        /// <summary>
        /// Reads the file twice. The first pass deserializes into the import holders and checks the
        /// type and uid; on any failure it closes the stream, shows a message and returns false,
        /// leaving the live programs untouched. For nums other than KEY_M1, KEY_M2 and CBK_M1,
        /// nothing is checked or loaded and the result is true.
        /// </summary>
        public bool BinFileToMem(MEM_NUM num, string full_name)
        {
            if (full_name == null)
            {
                MessageBox.Show("请选择配置文件!");
                return false;
            }
            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // ImportBinder is installed as the formatter's SerializationBinder, so it decides
            // which types the stored names resolve to in both passes.
            formatter.Binder = new ImportBinder();
            if (!File.Exists(full_name)) return false;
            Stream stream = new FileStream(full_name, FileMode.Open, FileAccess.Read, FileShare.None);
            if ((num == MEM_NUM.KEY_M1) || (num == MEM_NUM.KEY_M2))
            {
                try
                {
                    importKeyprog = (FullKeyProg)formatter.Deserialize(stream);
                }
                catch
                {
                    stream.Close();
                    MessageBox.Show("不可用的配置文件!");
                    return false;
                }
                if (importKeyprog.uid != 550699009u)
                {
                    stream.Close();
                    MessageBox.Show("不可用的配置文件!");
                    return false;
                }
            }
            else
            if (num == MEM_NUM.CBK_M1)
            {
                try
                {
                    importCBKProg = (ComboKeyProg)formatter.Deserialize(stream);
                }
                catch
                {
                    stream.Close();
                    MessageBox.Show("不可用的配置文件!");
                    return false;
                }
                if (importCBKProg.uid != 550699013u)
                {
                    stream.Close();
                    MessageBox.Show("不可用的配置文件!");
                    return false;
                }
            }
            stream.Close();
            // Reopens the file from the start, because the first Deserialize has already consumed
            // the stream.
            stream = new FileStream(full_name, FileMode.Open, FileAccess.Read, FileShare.None);
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    {
                        fullKeyProgM1 = (FullKeyProg)formatter.Deserialize(stream);
                        // fullKeyProg now refers to the same object as fullKeyProgM1, so edits
                        // made through either name show in both.
                        fullKeyProg = fullKeyProgM1;
                        break;
                    }
                case MEM_NUM.KEY_M2:
                    {
                        fullKeyProgM2 = (FullKeyProg)formatter.Deserialize(stream);
                        fullKeyProg = fullKeyProgM2;
                        break;
                    }
                case MEM_NUM.CBK_M1:
                    {
                        cbkProg = (ComboKeyProg)formatter.Deserialize(stream);
                        break;
                    }
            }
            stream.Close();
            return true;
        }

        /// <summary>
        /// Replaces the associateIO of the connection at _conn_index with the deserialized object.
        /// It returns true whenever the file exists, including when _conn_index is at or past the
        /// list end and nothing is stored.
        /// </summary>
        public bool BinFileToAssociate(string fullPath, int _conn_index)
        {
            if (fullPath == null)
            {
                MessageBox.Show("请选择配置文件!");
                return false;
            }
            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            formatter.Binder = new ImportBinder();
            if (!File.Exists(fullPath)) return false;
            Stream stream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.None);
            if(_conn_index < fastConnList.Count)
            {
                fastConnList[_conn_index].associateIO = (FastConn.AssociateIO)formatter.Deserialize(stream);
            }
            stream.Close();
            return true;
        }

        private void FastConnList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Takes the folder as a parameter rather than reading SaveConfigPath, and accepts only
        /// EQ_GAIN when not exporting. Missing arrays are filled with defaults before serializing,
        /// so a saved file always holds a 2 x 6 gain table and two main gains.
        /// </summary>
        public void EqGainToBinFile(MEM_NUM num, bool is_export, string path, string full_name)
        {
            string fileName = null;
            if (is_export)
            {
                if (full_name == null)
                {
                    MessageBox.Show("请设置导出的文件名!");
                    return;
                }
                fileName = full_name;
            }
            else
            {
                if (path == null)
                {
                    MessageBox.Show("未知配置文件位置!");
                    Environment.Exit(0);
                }
                if (!Directory.Exists(path))    //下位目录不存在则创建
                {
                    Directory.CreateDirectory(path);
                }
                if (num == MEM_NUM.EQ_GAIN) fileName = path + @"\eqgain.bin";
                else
                {
                    MessageBox.Show("程序位置错误!");
                    Environment.Exit(0);
                }
            }
            if (fileName == null)
            {
                MessageBox.Show("没有可保存的配置文件!");
                return;
            }
            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None);
            if (num == MEM_NUM.EQ_GAIN)
            {
                eqGainData.uid = 550699015u;
                if (eqGainData.gain == null)
                {
                    eqGainData.gain = new sbyte[2, 6];
                    for (int m = 0; m < 2; m++)
                    {
                        for (int n = 0; n < 6; n++)
                        {
                            eqGainData.gain[m, n] = 0;
                        }
                    }
                }
                if (eqGainData.main_gain == null)
                {
                    eqGainData.main_gain = new sbyte[2];
                    for (uint m = 0; m < 2; m++)
                    {
                        eqGainData.main_gain[m] = 12;
                    }
                }
                formatter.Serialize(stream, eqGainData);
            }
            stream.Close();
        }

        /// <summary>
        /// Replaces eqGainData with whatever the file holds, without the uid check used for key
        /// programs. It then fills missing arrays: gain with zeros, and the uid is set at the same
        /// time, and main_gain with two entries of 12.
        /// </summary>
        public bool BinFileToEqGain(string fullPath)
        {
            if (fullPath == null)
            {
                MessageBox.Show("No available eqGainFile");
                return false;
            }
            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            formatter.Binder = new ImportBinder();
            if (!File.Exists(fullPath)) return false;
            Stream stream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.None);
            eqGainData = (EqGainData)formatter.Deserialize(stream);
            stream.Close();
            if (eqGainData.gain == null)
            {
                eqGainData.gain = new sbyte[2, 6];
                eqGainData.uid = 550699015u;
                for (uint m = 0; m < 2; m++)
                {
                    for (uint n = 0; n < 6; n++)
                    {
                        eqGainData.gain[m, n] = 0;
                    }
                }
            }
            if (eqGainData.main_gain == null)
            {
                eqGainData.main_gain = new sbyte[2];
                for (uint m = 0; m < 2; m++)
                {
                    eqGainData.main_gain[m] = 12;
                }
            }
            return true;
        }

        /// <summary>
        /// Saves to the fixed eqgain.bin in SaveConfigPath, and does nothing when no folder is
        /// known.
        /// </summary>
        public void EqGainSave()
        {
            if (SaveConfigPath != null)
            {
                EqGainToBinFile(MEM_NUM.EQ_GAIN, false, SaveConfigPath, null);
            }
        }

        /// <summary>
        /// Passes the device's current memory number as a decimal string, so keyMemNum 1 becomes
        /// "1", to the key-program view's memory command.
        /// </summary>
        void DecideMemSelOrRefresh()
        {
            FullKeyProgViewModel.Instance.MemCmd_Execute(devCfg.keyMemNum.ToString());
        }

        #endregion

        #region Misc

        /// <summary>
        /// Builds one DEV report in the row at writeAddr of the eight-row naviSendBuf, wrapping 7
        /// to 0. The byte layout is: 2 devPlexConfig, 3 keyMemNum, 4 bright, 5 light_mode, 6
        /// circleBright, 7 circleSync, 8–9 multiPlexConfig and keyDelay, 10–13 two little-endian
        /// 16-bit speeds, 14–15 the top-light speeds, and 16–17 the second and third flag bytes.
        /// </summary>
        public unsafe override void PageThread_Proc()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = (byte)MASTER_CMD.DEV;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 2] = devCfg.devPlexConfig;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 9] = devCfg.keyDelay;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 3] = devCfg.keyMemNum;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 4] = devCfg.bright;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 5] = devCfg.light_mode;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 8] = devCfg.multiPlexConfig;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 16] = devCfg.multiPlexConfig2;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 17] = devCfg.multiPlexConfig3;
                // Splits the speed into a low and a high byte: meArgbSpeed 300 = 0x012C is sent as
                // 0x2C in byte 10 and 0x01 in byte 11.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 10] = (byte)(devCfg.meArgbSpeed);
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 11] = (byte)(devCfg.meArgbSpeed >> 8);
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 12] = (byte)(devCfg.meSpreadSpeed);
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 13] = (byte)(devCfg.meSpreadSpeed >> 8);
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 14] = (devCfg.mtBreathSpeed);
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 15] = (devCfg.mtGradientSpeed);
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 6] = devCfg.circleBright;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 7] = devCfg.circleSync;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        /// <summary>
        /// Queues a two-byte DRIVER_ED report on naviSendBuf; UnloadedCmd_Execute calls it before
        /// dropping the selection. Bytes after byte 1 of the row are left as they were.
        /// </summary>
        public unsafe void NAVI_OFF_SAVE_CMD()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = (byte)MASTER_CMD.DRIVER_ED;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        /// <summary>
        /// Same two-byte form on naviSendBuf with FACTORY_RESET; it is reached through the
        /// FACTORY_RESET page command.
        /// </summary>
        private unsafe void DevFactoryRest_CMD()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = (byte)MASTER_CMD.FACTORY_RESET;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        /// <summary>
        /// Same form with IAP_MODE; the IAP_MODE page command calls it and then blocks input.
        /// </summary>
        public unsafe void IAP_MODE_CMD()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = (byte)MASTER_CMD.IAP_MODE;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }
        /// <summary>
        /// Same form with LAG_TEST, written to the shared eight-row naviSendBuf like the other
        /// control reports.
        /// </summary>
        public unsafe void LAG_TEST_CMD()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = (byte)MASTER_CMD.LAG_TEST;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }
        #endregion
    }
}
