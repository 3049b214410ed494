using RenraDex.Helpers;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using USBLib;
using System.Collections.Specialized;
using RenraDex.LightSync;
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.SK75
{
    public partial class NavigationViewModel : ViewModelBase
    {
        /// <summary>
        /// Selects which saved block G24Bin2Mem, MemToBinFile and BinFileToMem handle. The groups
        /// step by 16 (1 &lt;&lt; 4), so KEY_M1 is 0, KEY_M2 takes the next value 1, and ME_M1,
        /// MT_M1, MB_ASSOCIATE_M1 and CBK_M1 are 16, 32, 48 and 64.
        /// </summary>
        public enum MEM_NUM
        {
            KEY_M1 = 0 << 4,
            /// <summary>
            /// Has no explicit value, so it is KEY_M1 + 1 = 1 and stays inside the first group of
            /// 16.
            /// </summary>
            KEY_M2,
            ME_M1 = 1 << 4,
            MT_M1 = 2 << 4,
            MB_ASSOCIATE_M1 = 3 << 4,
            CBK_M1 = 4 << 4,
        }
        /// <summary>
        /// Backing field for the shared view model. Many setters and all the send helpers reach
        /// device state through Instance rather than through this.
        /// </summary>
        private static NavigationViewModel instance = null;
        /// <summary>
        /// Creates the view model on first read. The setter can replace it, after which every
        /// property that goes through Instance reads and writes the new object's fields. Creation
        /// takes no lock, so the first read should happen on a single thread.
        /// </summary>
        public static NavigationViewModel Instance
        {
            get
            {
                if (NavigationViewModel.instance == null)
                {
                    NavigationViewModel.instance = new NavigationViewModel();
                }
                return NavigationViewModel.instance;
            }
            set { NavigationViewModel.instance = value; }
        }

        /// <summary>
        /// Binds the C runtime memcpy from msvcrt.dll with the cdecl calling convention. It copies
        /// count bytes from src to dst with no bounds check, so both pointers must cover at least
        /// count bytes.
        /// </summary>
        [DllImport("msvcrt.dll", EntryPoint = "memcpy", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void memcpy(void* dst, void* src, int count);
        public G24_Config g24;
        /// <summary>
        /// Device settings behind most properties below and the source of the config report that
        /// PageThread_Proc builds. Its flag bytes are changed one bit or one nibble at a time, so
        /// setters must keep the other bits as they are.
        /// </summary>
        public DevCfg devCfg;
        public LightCfg lightCfg;
        /// <summary>
        /// Fixed buffer of 0x6000 = 24576 bytes.
        /// </summary>
        byte[] buf_g24_layer = new byte[0x6000];
        FullKeyProgStruct fullKeyProgStruct;
        /// <summary>
        /// Points at whichever of fullKeyProgM1 or fullKeyProgM2 BinFileToMem last loaded.
        /// </summary>
        public FullKeyProg fullKeyProg;
        /// <summary>
        /// Both memories are replaced with new empty objects on every OPEN, before any file or
        /// device data is loaded into them.
        /// </summary>
        public FullKeyProg fullKeyProgM1;
        public FullKeyProg fullKeyProgM2;
        CBKProgStruct cbkProgStruct;
        public ComboKeyProg cbkProg;

        MixEnterStruct mixEnterStruct;
        public MixEnter mixEnter;

        /// <summary>
        /// Holds what BinFileToMem reads from a key file during its first, checking pass, so a file
        /// with the wrong uid leaves fullKeyProgM1 and fullKeyProgM2 as they were.
        /// </summary>
        public FullKeyProg importKeyprog;
        /// <summary>
        /// Holds a combo file's contents during BinFileToMem's checking pass.
        /// </summary>
        public ComboKeyProg importCBKProg;
        /// <summary>
        /// Holds an enter file's contents during BinFileToMem's checking pass.
        /// </summary>
        public MixEnter importMixEnter;

        public layer_key_t[] layer_key = new layer_key_t[4];
        public MixButtom mixButtom;
        public MixCircle mixCircle;
        public MixWheel mixWheel;
        public MixTop mixTop; 
        public indicator_t indicator;
        /// <summary>
        /// Holds the 15 by 6 top-LED grid while it is written to or read from a file. MemToBinFile
        /// copies into it from mixTop.led, and BinFileToMem copies out of it into mixTop.led.
        /// </summary>
        MixTopIO mixTopIO = new MixTopIO();
        /// <summary>
        /// Holds one entry per connected device, and conn_index indexes into it. Removing an entry
        /// shifts every later index, which is why Hid_Disconnected adjusts conn_index.
        /// </summary>
        public List<FastConn> fastConnList = new List<FastConn>();
        // 当前设备索引，-1表示未选择设备
        public int conn_index = -1;

        CBKProgStruct111 cbkProgStruct111;

        uint[,] PIDVID = new uint[,]
        {
            {0x0070004A,0x34375110,0x31393434},
            {0x0065004B,0x34375110,0x31393434 },
            {0x006A004B,0x34375110,0x31393434 }
        };

        string filePath;
        string oldPath;
        bool is_fn_pressed;
        bool is_loading;
        bool is_first_loading;
        bool is_hittest_visible;
        string rom_ver;
        bool is_usb_mode;
        bool is_harmony_all;
        bool is_OpenJudge;
        bool is_Nifty;
        bool is_begin;
        byte[] pText = new byte[10];

        public NavigationViewModel()
        {

        }

        /// <summary>
        /// Plain notifying flags. These setters raise the change notice even when the value does
        /// not change.
        /// </summary>
        public bool IsFnPressed
        {
            get { return is_fn_pressed; }
            set
            {
                is_fn_pressed = value;
                OnPropertyChanged("IsFnPressed");
            }
        }
        public bool IsLoading
        {
            get { return is_loading; }
            set
            {
                is_loading = value;
                OnPropertyChanged("IsLoading");
            }
        }
        public bool IsFirstLoad
        {
            get { return is_first_loading; }
            set
            {
                is_first_loading = value;
                OnPropertyChanged("IsFirstLoad");
            }
        }
        public bool IsHitTestVisible
        {
            get { return is_hittest_visible; }
            set
            {
                is_hittest_visible = value;
                OnPropertyChanged("IsHitTestVisible");
            }
        }
        /// <summary>
        /// Notifies and raises newTaskID only when the value really changes. PageThread_Proc puts
        /// the value in byte 10 of the config report.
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
        /// Writes the raw byte, bits 3 to 5 included, which IsLowPower and LightMode read. Unlike
        /// LightMode, this setter does not raise newTaskID.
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
        /// Raises no change notice. IsLowPower reads it each time it is read.
        /// </summary>
        public bool IsUsbMode
        {
            get { return is_usb_mode; }
            set { is_usb_mode = value; }
        }

        /// <summary>
        /// True only when not in USB mode and bit 3 of devPlexConfig is set. For example, 0x08
        /// reads true off USB and false in USB mode, whatever bit 3 holds.
        /// </summary>
        public bool IsLowPower
        {
            get
            {
                if (IsUsbMode == false)
                {
                    if ((devCfg.devPlexConfig & (1 << 3)) == (1 << 3))
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Has no change check, so every set notifies and also copies the mode into the selected
        /// FastConn entry's mb_mode. That entry keeps the device's own copy. The int is cast to
        /// byte, so 300 is stored as 44.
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

                if (conn_index != -1)
                {
                    fastConnList[conn_index].mb_mode = (byte)value;
                }

                OnPropertyChanged("MB_Mode");
            }
        }

        /// <summary>
        /// Notifies only when the mode changes. It does not raise newTaskID, unlike the sync and
        /// brightness setters.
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
        /// Any nonzero circleSync reads as true. When sync is turned on, the circle page's sub-page
        /// is closed through SUB_CLOSE; turning it off closes nothing.
        /// </summary>
        public bool MC_Sync
        {
            get
            {
                return Convert.ToBoolean(Instance.devCfg.circleSync);
            }
            set
            {
                if (Instance.devCfg.circleSync != Convert.ToByte(value))
                {
                    Instance.devCfg.circleSync = Convert.ToByte(value);
                    OnPropertyChanged("MC_Sync");
                    newTaskID++;
                    if (Instance.devCfg.circleSync == 1)
                        MixCircleViewModel.Instance.PageCmd.Execute("SUB_CLOSE");
                }
            }
        }

        /// <summary>
        /// Low nibble of mixWheel.multi_mode. For example, multi_mode 0x23 reads as 3, and setting
        /// 5 clears it to 0x20 and then ORs in 0x05, giving 0x25. Only the value's low four bits
        /// are kept, so 0x12 stores 2.
        /// </summary>
        public int MW_Light_Mode
        {
            get
            {
                return Instance.mixWheel.multi_mode & 0x0F;
            }
            set
            {
                if ((Instance.mixWheel.multi_mode & 0x0F) != value)
                {
                    Instance.mixWheel.multi_mode &= 0xF0;
                    Instance.mixWheel.multi_mode |= (byte)(value & 0x0F);
                    // Raises the same notice name as MW_Encoder_Mode, so bindings to MW_Mode
                    // refresh for either nibble.
                    OnPropertyChanged("MW_Mode");
                }
            }
        }

        /// <summary>
        /// High nibble of mixWheel.multi_mode. For example, multi_mode 0x21 reads as 2, and setting
        /// 3 keeps 0x01 and then ORs in 0x30, giving 0x31.
        /// </summary>
        public int MW_Encoder_Mode
        {
            get
            {
                return (Instance.mixWheel.multi_mode & 0xF0) >> 4;
            }
            set
            {
                if (((Instance.mixWheel.multi_mode & 0xF0) >> 4) != value)
                {
                    Instance.mixWheel.multi_mode &= 0x0F;
                    Instance.mixWheel.multi_mode |= (byte)((value & 0x0F) << 4);
                    OnPropertyChanged("MW_Mode");
                }
            }
        }

        /// <summary>
        /// Works like MC_Sync but on wheelSync: nonzero reads true, and turning it on closes the
        /// wheel page's sub-page.
        /// </summary>
        public bool MW_Sync
        {
            get
            {
                return Convert.ToBoolean(Instance.devCfg.wheelSync);
            }
            set
            {
                if (Instance.devCfg.wheelSync != Convert.ToByte(value))
                {
                    Instance.devCfg.wheelSync = Convert.ToByte(value);
                    OnPropertyChanged("MW_Sync");
                    newTaskID++;
                    if (Instance.devCfg.wheelSync == 1)
                        MixWheelViewModel.Instance.PageCmd.Execute("SUB_CLOSE");
                }
            }
        }

        /// <summary>
        /// Stores the value cast to byte and raises newTaskID, but raises no change notice.
        /// PageThread_Proc sends it in byte 4.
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
        /// Two-bit field in bits 4 and 5 of devPlexConfig. For example, 0x3A shifted right by 4 is
        /// 0x03, which masked with 0x03 reads as 3.
        /// </summary>
        public byte LightMode
        {
            get
            {
                byte temp = (byte)((devCfg.devPlexConfig >> 4) & 0x03);
                return temp;
            }
            set
            {
                if ((byte)((devCfg.devPlexConfig >> 4) & 0x03) != value)
                {
                    // Clears only bits 4 and 5. Setting 1 on 0x3A gives 0x0A, then ORing in 0x10
                    // gives 0x1A.
                    devCfg.devPlexConfig &= 0xCF;   //1100 1111
                    // The value is shifted without a mask, so only values 0 to 3 stay inside bits
                    // 4 and 5.
                    devCfg.devPlexConfig |= (byte)(value << 4);
                    Instance.newTaskID++;
                }
            }
        }

        /// <summary>
        /// Bit 0 of multiPlexConfig. Like the other flag setters, it raises newTaskID on every set,
        /// even when the bit is already in that state.
        /// </summary>
        public bool MixButtomActived
        {
            get
            {
                if ((devCfg.multiPlexConfig & (byte)(1 << 0)) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig |= (byte)(1 << 0);
                    if (conn_index != -1)
                    {
                        fastConnList[conn_index].is_mb_actived = 1;
                    }
                }
                else
                {
                    // Clearing the flag also resets the selected device's light_sync_state, so
                    // switching the bottom area off also ends its light sync for that device.
                    devCfg.multiPlexConfig &= (byte)(0xFE);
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
        /// Bit 1 of multiPlexConfig. The 0xFD mask clears only that bit.
        /// </summary>
        public bool MixTopActived
        {
            get
            {
                if ((devCfg.multiPlexConfig & (byte)(1 << 1)) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig |= (byte)(1 << 1);
                }
                else
                {
                    devCfg.multiPlexConfig &= (byte)(0xFD);
                }
                newTaskID++;
            }
        }
        /// <summary>
        /// Bit 2 of multiPlexConfig, cleared with 0xFB.
        /// </summary>
        public bool MixEnterActived
        {
            get
            {
                if ((devCfg.multiPlexConfig & (byte)(1 << 2)) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig |= (byte)(1 << 2);
                }
                else
                {
                    devCfg.multiPlexConfig &= (byte)(0xFB);
                }
                newTaskID++;
            }
        }
        /// <summary>
        /// Bit 4 of multiPlexConfig. Unlike its neighbours, it also raises a change notice.
        /// </summary>
        public bool MixEnterEntire
        {
            get
            {
                if ((devCfg.multiPlexConfig & (byte)(1 << 4)) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig |= (byte)(1 << 4);
                }
                else
                {
                    devCfg.multiPlexConfig &= (byte)(0xEF);
                }
                OnPropertyChanged("MixEnterEntire");
                newTaskID++;
            }
        }
        /// <summary>
        /// Bit 3 of multiPlexConfig, cleared with 0xF7.
        /// </summary>
        public bool MixCircleActived
        {
            get
            {
                if ((devCfg.multiPlexConfig & (byte)(1 << 3)) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig |= (byte)(1 << 3);
                }
                else
                {
                    devCfg.multiPlexConfig &= (byte)(0xF7);
                }
                newTaskID++;
            }
        }

        /// <summary>
        /// Bit 7 of multiPlexConfig, cleared with 0x7F. No property in this class reads or writes
        /// bit 6 of this byte.
        /// </summary>
        public bool MixWheelActived
        {
            get
            {
                if ((devCfg.multiPlexConfig & (byte)(1 << 7)) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig |= (byte)(1 << 7);
                }
                else
                {
                    devCfg.multiPlexConfig &= (byte)(0x7F);
                }
                newTaskID++;
            }
        }

        /// <summary>
        /// Bit 5 of multiPlexConfig, cleared with 0xDF.
        /// </summary>
        public bool WirelessSleep
        {
            get
            {
                if ((devCfg.multiPlexConfig & (byte)(1 << 5)) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig |= (byte)(1 << 5);
                }
                else
                {
                    devCfg.multiPlexConfig &= (byte)(0xDF);
                }
                newTaskID++;
            }
        }

        /// <summary>
        /// Bit 4 of multiPlexConfig3, cleared with 0xEF.
        /// </summary>
        public bool PowerLimit
        {
            get
            {
                if ((devCfg.multiPlexConfig3 & (byte)(1 << 4)) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig3 |= (byte)(1 << 4);
                }
                else
                {
                    devCfg.multiPlexConfig3 &= (byte)(0xEF);
                }
                newTaskID++;
            }
        }
        /// <summary>
        /// Raises newTaskID only on a real change. PageThread_Proc sends it in byte 5.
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
        /// Same pattern as MixCircleBright. PageThread_Proc sends it in byte 7.
        /// </summary>
        public byte MixWheelBright
        {
            get
            {
                return Instance.devCfg.wheelBright;
            }
            set
            {
                if (Instance.devCfg.wheelBright != value)
                {
                    Instance.devCfg.wheelBright = value;
                    Instance.newTaskID++;
                }
            }
        }
        /// <summary>
        /// Low nibble of multiPlexConfig2; the high nibble holds the IsHighFPS, ComboWakeUp,
        /// IsWinLock and CBKActived flags. For example, 0xA3 reads as 3, and setting 5 gives 0xA0
        /// OR 0x05 = 0xA5.
        /// </summary>
        public byte SleepTime
        {
            get
            {
                return (byte)(devCfg.multiPlexConfig2 & 0x0F);
            }
            set
            {
                if (((byte)(devCfg.multiPlexConfig2 & 0x0F)) != value)
                {
                    devCfg.multiPlexConfig2 &= 0xF0;
                    // The value is ORed in without a mask, so only 0 to 15 leave the flag bits in
                    // the high nibble untouched.
                    devCfg.multiPlexConfig2 |= value;
                    Instance.newTaskID++;
                }
            }
        }
        /// <summary>
        /// Bit 4 of multiPlexConfig2, cleared with 0xEF.
        /// </summary>
        public bool IsHighFPS
        {
            get
            {
                if ((devCfg.multiPlexConfig2 & (0x01 << 4)) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig2 |= (0x01 << 4);
                }
                else
                {
                    devCfg.multiPlexConfig2 &= 0xEF;
                }
                newTaskID++;
            }
        }

        /// <summary>
        /// Bit 5 of multiPlexConfig2, cleared with 0xDF.
        /// </summary>
        public bool ComboWakeUp
        {
            get
            {
                if ((devCfg.multiPlexConfig2 & (0x01 << 5)) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig2 |= (0x01 << 5);
                }
                else
                {
                    devCfg.multiPlexConfig2 &= 0xDF;
                }
                newTaskID++;
            }
        }

        /// <summary>
        /// Bit 6 of multiPlexConfig2, cleared with 0xBF.
        /// </summary>
        public bool IsWinLock
        {
            get
            {
                if ((devCfg.multiPlexConfig2 & (0x01 << 6)) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig2 |= (0x01 << 6);
                }
                else
                {
                    devCfg.multiPlexConfig2 &= 0xBF;
                }
                newTaskID++;
            }
        }

        /// <summary>
        /// Bit 7 of multiPlexConfig2, cleared with 0x7F.
        /// </summary>
        public bool CBKActived
        {
            get
            {
                if ((devCfg.multiPlexConfig2 & (0x01 << 7)) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig2 |= (0x01 << 7);
                }
                else
                {
                    devCfg.multiPlexConfig2 &= 0x7F;
                }
                newTaskID++;
            }
        }



        /// <summary>
        /// Bit 0 of multiPlexConfig3. Together with AutoLightOff on bit 2 and PowerLimit on bit 4,
        /// these are the only bits of that byte this class touches.
        /// </summary>
        public bool FnCtrlSwap
        {
            get
            {
                if ((devCfg.multiPlexConfig3 & (byte)(1 << 0)) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig3 |= (byte)(1 << 0);
                }
                else
                {
                    devCfg.multiPlexConfig3 &= (byte)(0xFE);
                }
                newTaskID++;
            }
        }
        /// <summary>
        /// Bit 2 of multiPlexConfig3, cleared with 0xFB.
        /// </summary>
        public bool AutoLightOff
        {
            get
            {
                if ((devCfg.multiPlexConfig3 & (byte)(1 << 2)) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig3 |= (byte)(1 << 2);
                }
                else
                {
                    devCfg.multiPlexConfig3 &= (byte)(0xFB);
                }
                newTaskID++;
            }
        }

        /// <summary>
        /// The getter adds a fixed firmware-version label in front of the stored text. The setter
        /// stores the text without the label.
        /// </summary>
        public string RomVer
        {
            get
            {
                return "固件版本: " + rom_ver;
            }
            set
            {
                rom_ver = value;
                OnPropertyChanged("RomVer");
            }
        }

        public override bool LoadedCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Leaves the device page. If a device is selected and its handle is open, it queues the
        /// save-on-exit command, then lines up the task counters, clears the selection and asks the
        /// main window to close.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (conn_index != -1)
            {
                // An index past the end of the list means the selection no longer matches the
                // device list, so the app is restarted instead of sending anything.
                if (conn_index > (fastConnList.Count - 1))
                {
                    MainWindowViewModel.Restart("unload device is out of range");
                }
                else
                {
                    // A handle is only created in LoadedCmd_Execute, so a null one means nothing
                    // was ever opened and there is nothing to save.
                    if (fastConnList[conn_index].hidDev != null)
                    {
                        NAVI_OFF_SAVE_CMD();
                    }
                }
            }
            // tPage is only set once PageThreadInit has run. Before OPEN there is no mre state to
            // reset.
            if (tPage != null)
            {
                mre.Reset();
                // Sets oldTaskID equal to newTaskID, so the two counters match again when the page
                // is next opened.
                oldTaskID = newTaskID;
            }

            // With conn_index at -1, every send helper in this class does nothing until
            // LoadedCmd_Execute selects a device again.
            conn_index = -1;
            MainWindowViewModel.Instance.PageCmd.Execute("CLOSE");
        }

        /// <summary>
        /// Handles the UsbDevice's disconnect callback. It removes the matching entry from the sync
        /// list, the music link and fastConnList, then repairs conn_index.
        /// </summary>
        public void Hid_Disconnected(object sender, EventArgs e)
        {
            int index = -1;
            for (int i = 0; i < fastConnList.Count; i++)
            {
                // Entries are matched by device path. The sender is cast to UsbDevice, so this
                // handler only works for UsbDevice senders.
                if ((sender as UsbDevice).DevPath == fastConnList[i].dev_path)
                {
                    index = i;
                    break;
                }
            }
            if (index != -1)
            {
                // The sync list and the music link are released before RemoveAt, while the entry
                // and its path can still be reached through index.
                SyncDeviceViewModel.Instance.SyncList_Remove(fastConnList[index].dev_path);
                CommonMusic.Instance.DisConnect(fastConnList[index]);
                fastConnList.RemoveAt(index);
            }
            // If the selected device went away, the page is cleared and disabled and the main page
            // list is shown again.
            if (index == conn_index)
            {
                conn_index = -1;
                CurPage = null;
                IsEnabled = false;
                MainWindowViewModel.Instance.IsPageShow = true;
            }
            else
            {
                // Removing an earlier entry shifts the list down by one. For example, with [A, B,
                // C] and C selected at 2, removing B at 1 leaves [A, C], and conn_index becomes 1,
                // which is still C.
                if (index < conn_index)
                    conn_index--;
            }
        }

        /// <summary>
        /// Selects the device the main window just chose, opens its handle if needed, makes it the
        /// main window's current device and runs OPEN.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsLoading = true;
            // Looks for the entry whose path matches newDevPath. If none matches, conn_index keeps
            // whatever value it already had.
            for (int i = 0; i < fastConnList.Count; i++)
            {
                if (fastConnList[i].dev_path == MainWindowViewModel.Instance.newDevPath)
                {
                    conn_index = i;
                    break;
                }
            }
            // A negative or too-large index restarts the app before the list is indexed.
            if (conn_index < 0 || conn_index > (fastConnList.Count - 1))
            {
                MainWindowViewModel.Restart("index wrong unexcepted");
            }
            // The handle is created only once per entry, and later loads reuse it. CommonMusic is
            // connected at the same moment, so each entry is connected once.
            if (fastConnList[conn_index].hidDev == null)
            {
                bool is_exist = false;
                // Passes HidRcvProc for incoming reports and Hid_Disconnected for removal, plus
                // the column 3 value of the SK75 row of CalvaTecSeries. The is_exist output is not
                // read.
                fastConnList[conn_index].hidDev = new UsbDevice(MainWindowViewModel.Instance.mainHandle, MainWindowViewModel.Instance.newDevPath, MainWindowViewModel.Instance.CalvaTecSeries[(int)MainWindowViewModel.DEV_PID_INDEX.SK75, 3],
                                                                HidRcvProc, Hid_Disconnected, out is_exist);

                CommonMusic.Instance.Connect(fastConnList[conn_index]);
            }
            MainWindowViewModel.Instance.curUsbDev = fastConnList[conn_index].hidDev;

            // Runs OPEN through the command so the same guard and initial steps apply as for any
            // other page command.
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Maps the current page URI back to its menu command, so PageCmd_Execute can skip a
        /// request for the page already shown. A null URI or any path not listed gives NULL.
        /// </summary>
        private NaviPageCMD GetNaviPageCMD(Uri temp)
        {
            if (temp == null)
                return NaviPageCMD.NULL;
            string str = temp.ToString();
            switch (str)
            {
                case "Pages/Key/SK75/key_prog.xaml":
                    return NaviPageCMD.KEY_PROG;
                case "Pages/Comb_Key/SK75/Comb_Key_Prog.xaml":
                    return NaviPageCMD.COMBO_KEY_PROG;
                case "Pages/Mix/SK75/Buttom/MB_Page.xaml":
                    return NaviPageCMD.MIX_BUTTOM;
                case "Pages/Mix/SK75/Circle/Circle_Page.xaml":
                    return NaviPageCMD.MIX_CIRCLE;
                case "Pages/Mix/SK75/Wheel/MC_Page.xaml":
                    return NaviPageCMD.MIX_WHEEL;
                case "Pages/Mix/SK75/Enter/Enter_Page.xaml":
                    return NaviPageCMD.MIX_ENTER;
                case "Pages/Mix/SK75/Top/Top_Page.xaml":
                    return NaviPageCMD.MIX_TOP;
                case "Pages/Setting/SK75/setting.xaml":
                    return NaviPageCMD.SETTING;
                case "Pages/about/sk85/about.xaml":
                    return NaviPageCMD.ABOUT;
                default:
                    break;
            }
            return NaviPageCMD.NULL;

        }
        /// <summary>
        /// Parses the parameter as a NaviPageCMD name, ignoring case, and acts on it unless it
        /// names the page already shown. A name that matches no member makes Enum.Parse throw, and
        /// a parameter that is not a string fails the cast.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            NaviPageCMD temp = (NaviPageCMD)Enum.Parse(typeof(NaviPageCMD), (string)parameter, true);
            // For example, asking for SETTING while setting.xaml is shown does nothing. OPEN,
            // CLOSE, FACTORY_RESET, IAP_MODE and TEST never map to a page, so they always run.
            if (temp != GetNaviPageCMD(CurPage))
            {
                switch (temp)
                {
                    // 整体页面开关
                    case NaviPageCMD.OPEN:
                        // Fresh, empty objects replace any data from a previously opened device
                        // before init loads new data.
                        fullKeyProgM1 = new FullKeyProg();
                        fullKeyProgM2 = new FullKeyProg();
                        cbkProg = new ComboKeyProg();
                        mixEnter = new MixEnter();
                        // The page thread is created once, on the first OPEN. Later OPENs only set
                        // mre again after UnloadedCmd_Execute reset it.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        IsEnabled = true;
                        IsHitTestVisible = true;
                        if (conn_index != -1)
                        {
                            // The handle is put into INIT mode before INIT_START is queued, so the
                            // device's replies arrive while the handle is in that mode.
                            fastConnList[conn_index].hidDev.ConnMode = UsbDevice.Mode.INIT;
                        }
                        else
                        {
                            MainWindowViewModel.Restart("why index wrong ??????");
                        }
                        INIT_CMD_SEND(INIT_CMD.INIT_START);
                        break;
                    // 全键菜单
                    case NaviPageCMD.KEY_PROG:
                        // Clearing the sub view model's page before switching makes the key menu
                        // open at its top level instead of at a sub-page left over from a previous
                        // visit.
                        FullKeyProgViewModel.Instance.CurPage = null;
                        CurPage = new System.Uri("Pages/Key/SK75/key_prog.xaml", UriKind.Relative);
                        break;
                    // 组合键菜单
                    case NaviPageCMD.COMBO_KEY_PROG:

                        // The combo menu also clears FullKeyProgViewModel's page, not a
                        // combo-specific one.
                        FullKeyProgViewModel.Instance.CurPage = null;
                        CurPage = new System.Uri("Pages/Comb_Key/SK75/Comb_Key_Prog.xaml", UriKind.Relative);
                        break;
                    // 混合底部菜单
                    case NaviPageCMD.MIX_BUTTOM:

                        // Entering the bottom menu resets the selected device's light sync state.
                        // It indexes fastConnList with conn_index without a -1 check.
                        fastConnList[conn_index].light_sync_state = 0;
                        MixButtomViewModel.Instance.CurPage = null;
                        CurPage = new System.Uri("Pages/Mix/SK75/Buttom/MB_Page.xaml", UriKind.Relative);
                        break;
                    // 混合顶部菜单
                    case NaviPageCMD.MIX_TOP:
                        CurPage = new System.Uri("Pages/Mix/SK75/Top/Top_Page.xaml", UriKind.Relative);
                        break;
                    // 混合回车菜单
                    case NaviPageCMD.MIX_ENTER:
                        MixEnterViewModel.Instance.CurPage = null;
                        CurPage = new System.Uri("Pages/Mix/SK75/Enter/Enter_Page.xaml", UriKind.Relative);
                        break;
                    // 混合旋钮菜单
                    case NaviPageCMD.MIX_CIRCLE:
                        MixCircleViewModel.Instance.CurPage = null;
                        CurPage = new System.Uri("Pages/Mix/SK75/Circle/Circle_Page.xaml", UriKind.Relative);
                        break;
                    // 混合滚轮菜单
                    case NaviPageCMD.MIX_WHEEL:
                        MixWheelViewModel.Instance.CurPage = null;
                        CurPage = new System.Uri("Pages/Mix/SK75/Wheel/MC_Page.xaml", UriKind.Relative);
                        break;
                    // Acts as a back step: on the bottom, circle and wheel pages an open sub-page
                    // is closed first, and only a second CLOSE disables this page and shows the
                    // main list.
                    case NaviPageCMD.CLOSE:
                        if (CurPage == null)
                        {
                            IsEnabled = false;
                            MainWindowViewModel.Instance.IsPageShow = true;
                        }
                        else
                        {
                            // The current page is matched by its relative URI string, so these
                            // cases must use exactly the strings passed to new Uri above.
                            string tempstr = CurPage.ToString();
                            switch (tempstr)
                            {
                                case "Pages/Mix/SK75/Buttom/MB_Page.xaml":
                                    if (MixButtomViewModel.Instance.CurPage != null)
                                        MixButtomViewModel.Instance.PageCmd.Execute("SUB_CLOSE");
                                    else
                                    {
                                        IsEnabled = false;
                                        MainWindowViewModel.Instance.IsPageShow = true;
                                    }
                                    break;
                                case "Pages/Mix/SK75/Circle/Circle_Page.xaml":
                                    if (MixCircleViewModel.Instance.CurPage != null)
                                    {
                                        MixCircleViewModel.Instance.PageCmd.Execute("SUB_CLOSE");
                                    }
                                    else
                                    {
                                        IsEnabled = false;
                                        MainWindowViewModel.Instance.IsPageShow = true;
                                    }
                                    break;
                                case "Pages/Mix/SK75/Wheel/MC_Page.xaml":
                                    if (MixWheelViewModel.Instance.CurPage != null)
                                    {
                                        MixWheelViewModel.Instance.PageCmd.Execute("SUB_CLOSE");
                                    }
                                    else
                                    {
                                        IsEnabled = false;
                                        MainWindowViewModel.Instance.IsPageShow = true;
                                    }
                                    break;
                                default:
                                    IsEnabled = false;
                                    MainWindowViewModel.Instance.IsPageShow = true;
                                    break;
                            }
                        }
                        break;
                    // 设置菜单
                    case NaviPageCMD.SETTING:
                        CurPage = new System.Uri("Pages/Setting/SK75/setting.xaml", UriKind.Relative);
                        break;
                    // 硬件复位
                    case NaviPageCMD.FACTORY_RESET:
                        // Queues the reset command, then turns off hit testing so the page accepts
                        // no further input while the device resets.
                        FACTORY_RESET();
                        IsHitTestVisible = false;
                        break;
                    // about菜单
                    case NaviPageCMD.ABOUT:
                        CurPage = new System.Uri("Pages/about/sk85/about.xaml", UriKind.Relative);
                        break;
                    // 进入IAP
                    case NaviPageCMD.IAP_MODE:
                        // Queues the IAP command and turns off hit testing in the same way as
                        // FACTORY_RESET.
                        IAP_MODE();
                        IsHitTestVisible = false;
                        break;
                    // 测试菜单
                    case NaviPageCMD.TEST:
                        // Only enables the page. No device command is sent.
                        IsEnabled = true;
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Queues a three-byte command, 0x08, 0x00 and the INIT_CMD value, in the sendBuf slot at
        /// writeAddr. It does nothing when no device is selected.
        /// </summary>
        private void INIT_CMD_SEND(INIT_CMD cmd)
        {
            if (conn_index != -1)
            {
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = 0x00;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
                // Advances the write slot around a ring of 512 slots. For example, 511 becomes 512
                // and then 0 after the modulo, so a full ring overwrites the oldest slot.
                fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #region 整体数据读写测试
        // 从本地读取数据到内存中，读取成功返回false
        // 全键映射读操作
        private bool G24Bin2Mem(MEM_NUM num, uint uid)
        {
            // Returns true when the caller must build the data itself and false once it has been
            // loaded from the device folder under filePath. Without a known folder the app shows a
            // message and exits.
            if(filePath == null)
            {
                MessageBox.Show("File path is unknown? pls choose G24fullConfig.bin first!");
                System.Environment.Exit(0);
            }
            string path = null;
            // Only KEY_M1, KEY_M2, ME_M1 and CBK_M1 have files here. MT_M1 and MB_ASSOCIATE_M1
            // reach the default case and exit the app.
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    path = filePath + @"\FullKeyProgM1.bin";
                    break;
                case MEM_NUM.KEY_M2:
                    path = filePath + @"\FullKeyProgM2.bin";
                    break;
                case MEM_NUM.ME_M1:
                    path = filePath + @"\MixEnterM1.bin";
                    break;
                case MEM_NUM.CBK_M1:
                    path = filePath + @"\CBKProgM1.bin";
                    break;
                default:
                    MessageBox.Show("g24Bin2Mem num err?");
                    System.Environment.Exit(0);
                    break;
            }
            bool ret = true;    // 返回用，ret为true，表示从本地读到数据，不用重新初始化,优先本地
                                // 文件目录检查
            if (!Directory.Exists(filePath))
            {
                ret = false;
                Directory.CreateDirectory(filePath);
            }
            uint dev_id = 0;
            IFormatter formatter = new BinaryFormatter();
            // 文件检查
            if (!File.Exists(path))
            {
                // A missing file also marks the load as failed. dev_id then stays 0, and the uid
                // check below adds nothing more.
                ret = false;
            }
            else
            {
                // Reads the uid stored in the file before it is deserialized, so a wrong file is
                // rejected without loading it.
                dev_id = BinFileUid.Read(path);
            }
            // A file whose uid differs from the expected one is ignored as if it were absent.
            if (dev_id != uid)
            {
                ret = false;
            }
            if (!ret)
            {
                // Any failed check returns true, the result that tells the caller to build default
                // data.
                return true;
            }
            // 反序列化及读取
            Stream stream2 = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None);
            // Deserializes straight into the live field for the chosen block, replacing the object
            // OPEN created.
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    fullKeyProgM1 = (FullKeyProg)formatter.Deserialize(stream2);
                    break;
                case MEM_NUM.KEY_M2:
                    fullKeyProgM2 = (FullKeyProg)formatter.Deserialize(stream2);
                    break;
                case MEM_NUM.ME_M1:
                    mixEnter = (MixEnter)formatter.Deserialize(stream2);
                    break;
                case MEM_NUM.CBK_M1:
                    cbkProg = (ComboKeyProg)formatter.Deserialize(stream2);
                    break;
            }
            stream2.Close();
            // False here means the data came from the file.
            return false;
        }
        // 数据导出至文件，复制路径file_name，可以选择默认路径
        public void MemToBinFile(MEM_NUM num, bool is_export, string full_name)
        {
            // Writes one block to a file, either to a chosen full_name for export or to the fixed
            // file name for that block under filePath.
            string path = null;
            if (is_export)
            {
                // A null export name shows a message and returns without writing.
                if (full_name == null)
                {
                    MessageBox.Show("full_name == null?");
                    return;
                }
                path = full_name;
            }
            else
            {
                // With no folder known, the default save shows a message and exits the app.
                if (filePath == null)
                {
                    MessageBox.Show("File path is unknown? pls choose G24fullConfig.bin first!");
                    System.Environment.Exit(0);
                }
                // 文件目录检查
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }

                // MT_M1 has no default file name, so top-LED data can only be exported with
                // is_export set. Any other block without a file name exits the app.
                switch (num)
                {
                    case MEM_NUM.KEY_M1:
                        path = filePath + @"\FullKeyProgM1.bin";
                        break;
                    case MEM_NUM.KEY_M2:
                        path = filePath + @"\FullKeyProgM2.bin";
                        break;
                    case MEM_NUM.CBK_M1:
                        path = filePath + @"\CBKProgM1.bin";
                        break;
                    case MEM_NUM.ME_M1:
                        path = filePath + @"\MixEnterM1.bin";
                        break;
                    case MEM_NUM.MB_ASSOCIATE_M1:
                        path = filePath + @"\MB_AssociateM1.bin";
                        break;
                    default:
                        MessageBox.Show("g24Bin2Mem num err?");
                        System.Environment.Exit(0);
                        break;
                }
            }
            if (path == null)
            {
                MessageBox.Show("path is null?");
                return;
            }
            IFormatter formatter = new BinaryFormatter();
            // FileMode.Create truncates an existing file, so an export over an old file replaces
            // it completely.
            Stream stream2 = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    // Each block is stamped with its own uid before serializing. BinFileToMem
                    // accepts a key file only if it carries 0x20A70001, and uses 0x20A70005,
                    // 0x20A70002 and 0x20A70003 for combo, enter and top-LED files.
                    fullKeyProgM1.uid = 0x20A70001;
                    formatter.Serialize(stream2, fullKeyProgM1);
                    break;
                case MEM_NUM.KEY_M2:
                    fullKeyProgM2.uid = 0x20A70001;
                    formatter.Serialize(stream2, fullKeyProgM2);
                    break;
                case MEM_NUM.CBK_M1:
                    cbkProg.uid = 0x20A70005;
                    formatter.Serialize(stream2, cbkProg);
                    break;
                case MEM_NUM.ME_M1:
                    mixEnter.uid = 0x20A70002;
                    formatter.Serialize(stream2, mixEnter);
                    break;
                // Copies every cell of the 15 by 6 grid from mixTop.led into mixTopIO, creating
                // the array on first use, so the saved grid matches the current top LEDs.
                case MEM_NUM.MT_M1:
                    mixTopIO.uid = 0x20A70003;
                    if (mixTopIO.led == null)
                        mixTopIO.led = new MT_Led[0x0F, 0x06];
                    for (int i = 0; i < 0x0F; i++)
                        for (int j = 0; j < 0x06; j++)
                            mixTopIO.led[i, j] = mixTop.led[i, j];
                    formatter.Serialize(stream2, mixTopIO);
                    break;
                // Rebuilds the selected device's association list from the UI list, then
                // serializes the device's associateIO with uid 0x20A70004.
                case MEM_NUM.MB_ASSOCIATE_M1:
                    // Clearing and refilling the existing list, instead of replacing it, keeps the
                    // same collection object on the FastConn entry.
                    if (fastConnList[conn_index].associateIO.list == null)
                    {
                        fastConnList[conn_index].associateIO.list = new ObservableCollection<MixButtomAssociate>();
                    }
                    else
                    {
                        fastConnList[conn_index].associateIO.list.Clear();
                    }
                    foreach (MixButtomAssociate item in MB_AssociateViewModel.Instance.AssociateList)
                    {
                        fastConnList[conn_index].associateIO.list.Add(item);
                    }
                    fastConnList[conn_index].associateIO.uid = 0x20A70004;
                    formatter.Serialize(stream2, fastConnList[conn_index].associateIO);
                    break;
                default:
                    break;
            }
            stream2.Close();
        }
        // 指定目录读取数据
        public bool BinFileToMem(MEM_NUM num, string full_name)
        {
            // Loads one block from full_name in two passes: the first deserializes into a scratch
            // field and checks the uid, and the second reopens the file and loads it into the live
            // field. It returns false on a missing file, a failed read or a wrong uid.
            if (full_name == null)
            {
                MessageBox.Show("full_name == null?");
                return false;
            }
            // 反序列化及读取
            IFormatter formatter = new BinaryFormatter();
            // Sets ImportBinder, which the formatter uses to resolve the serialized type names.
            formatter.Binder = new ImportBinder();
            // A missing file returns false with no message.
            if (!File.Exists(full_name))
            {
                return false;
            }
            Stream stream = new FileStream(full_name, FileMode.Open, FileAccess.Read, FileShare.None);
            // First pass. For key, combo and enter data the result goes into the import fields, so
            // a file that fails here leaves the live data unchanged.
            if (num == MEM_NUM.KEY_M1 || num == MEM_NUM.KEY_M2)
            {
                try
                {
                    importKeyprog = (FullKeyProg)formatter.Deserialize(stream);
                }
                catch (Exception)
                {
                    MessageBox.Show("Key Mem get error?");
                    return false;
                }
                // Both key memories share uid 0x20A70001, so a key file from either memory loads
                // into whichever memory num names.
                if (importKeyprog.uid != 0x20A70001)
                {
                    MessageBox.Show("Key Mem dev uid doesn't match?");
                    return false;
                }
            }
            else if (num == MEM_NUM.CBK_M1)
            {
                try
                {
                    importCBKProg = (ComboKeyProg)formatter.Deserialize(stream);
                }
                catch (Exception)
                {
                    MessageBox.Show("Key Mem get error?");
                    return false;
                }
                if (importCBKProg.uid != 0x20A70005)
                {
                    MessageBox.Show("Key Mem dev uid doesn't match?");
                    return false;
                }
            }
            else if (num == MEM_NUM.ME_M1)
            {
                try
                {
                    importMixEnter = (MixEnter)formatter.Deserialize(stream);
                }
                catch (Exception)
                {
                    MessageBox.Show("Mixed Mem get error?");
                    return false;
                }
                if (importMixEnter.uid != 0x20A70002)
                {
                    MessageBox.Show("Mixed Mem dev uid doesn't match?");
                    return false;
                }
            }
            else if (num == MEM_NUM.MT_M1)
            {
                try
                {
                    // For top-LED data the checking pass deserializes straight into mixTopIO,
                    // which the second pass then reads again.
                    mixTopIO = (MixTopIO)formatter.Deserialize(stream);
                }
                catch (Exception)
                {
                    MessageBox.Show("MT Mem get error?");
                    return false;
                }
                // 判断uid
                if (mixTopIO.uid != 0x20A70003)
                {
                    MessageBox.Show("MT Mem dev uid doesn't match?");
                    return false;
                }
            }
            stream.Close();
            // Reopens the file from the start, because the first pass has already read to the end
            // of the stream.
            stream = new FileStream(full_name, FileMode.Open, FileAccess.Read, FileShare.None);
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    fullKeyProgM1 = (FullKeyProg)formatter.Deserialize(stream);
                    // After a key load, fullKeyProg points at the memory just loaded, so later
                    // edits go to that memory.
                    fullKeyProg = fullKeyProgM1;
                    break;
                case MEM_NUM.KEY_M2:
                    fullKeyProgM2 = (FullKeyProg)formatter.Deserialize(stream);
                    fullKeyProg = fullKeyProgM2;
                    break;
                case MEM_NUM.CBK_M1:
                    cbkProg = (ComboKeyProg)formatter.Deserialize(stream);
                    break;
                case MEM_NUM.ME_M1:
                    mixEnter = (MixEnter)formatter.Deserialize(stream);
                    break;
                // Copies the loaded 15 by 6 grid cell by cell into mixTop.led, which the top page
                // works with.
                case MEM_NUM.MT_M1:
                    mixTopIO = (MixTopIO)formatter.Deserialize(stream);
                    for (int i = 0; i < 0x0F; i++)
                        for (int j = 0; j < 0x06; j++)
                            mixTop.led[i, j] = mixTopIO.led[i, j];
                    break;
                // MB_ASSOCIATE_M1 has no check or load case here, so it returns true without
                // changing anything.
                default:
                    break;
            }
            stream.Close();
            return true;
        }

        /// <summary>
        /// Loads an association file into the FastConn entry at _conn_index and mirrors its list
        /// into the UI's AssociateList.
        /// </summary>
        public bool BinFileToAssociate(string fullPath, int _conn_index)
        {
            if (fullPath == null)
            {
                MessageBox.Show("full_name == null?");
                return false;
            }
            // 反序列化及读取
            IFormatter formatter = new BinaryFormatter();
            formatter.Binder = new ImportBinder();
            if (!File.Exists(fullPath))
            {
                return false;
            }
            Stream stream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.None);
            // The file is deserialized only when _conn_index is inside the list.
            if (_conn_index < fastConnList.Count)
            {
                fastConnList[_conn_index].associateIO = (FastConn.AssociateIO)formatter.Deserialize(stream);
            }
            stream.Close();
            // A file holding no list gets an empty one, and in that case AssociateList is left as
            // it was.
            if (fastConnList[_conn_index].associateIO.list == null)
            {
                fastConnList[_conn_index].associateIO.list = new ObservableCollection<MixButtomAssociate>();
            }
            else
            {
                // AssociateList is refilled through Dispatcher.Invoke, which runs the lambda on
                // the UI thread and waits for it to finish, so the bound collection is changed on
                // the thread that owns it.
                System.Windows.Application.Current.Dispatcher.Invoke((System.Action)(() =>
                {
                    MB_AssociateViewModel.Instance.AssociateList.Clear();
                    foreach (MixButtomAssociate item in fastConnList[_conn_index].associateIO.list)
                    {
                        MB_AssociateViewModel.Instance.AssociateList.Add(item);
                    }
                }));
            }

            return true;
        }

        void List_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// Each call writes one full config report with command byte 0x02 into the naviSendBuf slot
        /// at writeAddr. It puts devPlexConfig in byte 2, keyMemNum in 3, bright in 4, circle and
        /// wheel brightness and sync in 5 to 8, multiPlexConfig in 9, keyDelay in 10,
        /// mtGradientSpeed in 14, and multiPlexConfig2 and multiPlexConfig3 in 15 and 16.
        /// </summary>
        public override void PageThread_Proc()
        {
            // With no device selected the call does nothing, so the page thread can keep running
            // after unload without touching a device.
            if (conn_index != -1)
            {
                // 设备管理项目数据同步
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0x02;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 2] = devCfg.devPlexConfig;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 10] = devCfg.keyDelay;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 3] = devCfg.keyMemNum;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 4] = devCfg.bright;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 9] = devCfg.multiPlexConfig;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 15] = devCfg.multiPlexConfig2;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 16] = devCfg.multiPlexConfig3;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 11] = devCfg.meArgbSpeed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 12] = (byte)(devCfg.meArgbSpeed >> 8);
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 12] = devCfg.meSpreadSpeed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 13] = (byte)(devCfg.meSpreadSpeed >> 8);
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 13] = devCfg.mtBreathSpeed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 14] = devCfg.mtGradientSpeed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 5] = devCfg.circleBright;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 6] = devCfg.circleSync;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 7] = devCfg.wheelBright;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 8] = devCfg.wheelSync;
                // naviSendBuf is a ring of only 8 slots. For example, writeAddr 7 becomes 0, and a
                // ninth unsent report overwrites the first.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        /// <summary>
        /// Queues a two-byte report, 0x08 then 0xF2, in the navi ring. UnloadedCmd_Execute calls it
        /// when leaving the page with an open device.
        /// </summary>
        public void NAVI_OFF_SAVE_CMD()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xF2;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        /// <summary>
        /// Queues 0x08 then 0xCC in the navi ring. PageCmd_Execute then turns off hit testing.
        /// </summary>
        private void FACTORY_RESET()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xCC;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }
        /// <summary>
        /// Queues 0x08 then 0xDD in the navi ring, using the same slot handling as FACTORY_RESET.
        /// </summary>
        private void IAP_MODE()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xDD;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        /// <summary>
        /// Queues a command in sendBuf: 0x08, the master command, the op byte, then the 32-bit
        /// param in little-endian order in bytes 3 to 6.
        /// </summary>
        private void newTaskIdAdd(MASTER_CMD master_cmd, byte op,uint param)
        {
            if (conn_index != -1)
            {
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)master_cmd;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = op;
                // For example, param 0x12345678 fills bytes 3 to 6 with 0x78, 0x56, 0x34 and 0x12.
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)param;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(param >> 8);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(param >> 16);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(param >> 24);
                // Uses the same 512-slot wrap as INIT_CMD_SEND, so both helpers share one write
                // pointer.
                fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Forwards the current keyMemNum, as its decimal text, to FullKeyProgViewModel's memory
        /// command.
        /// </summary>
        void MemCmd()
        {
            FullKeyProgViewModel.Instance.MemCmd_Execute(devCfg.keyMemNum.ToString());
        }
    }
}
