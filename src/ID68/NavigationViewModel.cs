/*
 * Drives the settings pages for one selected ID68 device out of a list of connected ones, through
 * a single shared instance. fastConnList holds one FastConn per device, and conn_index selects the
 * one the pages act on. LoadedCmd_Execute picks that entry from MainWindowViewModel.newDevPath,
 * opens its UsbDevice once and runs OPEN then KEY_PROG, while Hid_Disconnected drops entries and
 * keeps conn_index on the same device. The bool and byte properties read and write bit fields of
 * devCfg and increment newTaskID, and PageThread_Proc packs all of devCfg into one DEV frame on
 * the device's naviSendBuf ring. Key banks, combo keys, MixEnter, MixTop LEDs, associations and EQ
 * gains are written and read as BinaryFormatter files stamped with a uid that imports check.
 */
using USBLib;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RenraDex.LightSync;

namespace RenraDex.Keyboard.ID68
{
    public partial class NavigationViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance. It is created on first read, and the setter can replace it.
        /// </summary>
        private static NavigationViewModel _instance;
        public G24_Config g24;
        /// <summary>
        /// Device configuration mirror. Every setting property below reads or writes one of its
        /// fields, and PageThread_Proc copies all of it, field by field, into a DEV frame.
        /// </summary>
        public DevCfg devCfg;
        private FullKeyProgStruct fullKeyProgStruct;
        /// <summary>
        /// Serializable carrier for the 15-by-5 MixTop LED grid. MemToBinFile fills it from mixTop
        /// before writing, and BinFileToMem copies it back into mixTop after reading.
        /// </summary>
        private MixTopIO mixTopIO = new MixTopIO();
        /// <summary>
        /// BinFileToMem sets this to the same object as fullKeyProgM1 or fullKeyProgM2, whichever
        /// bank it imported last, not to a copy.
        /// </summary>
        public FullKeyProg fullKeyProg;
        /// <summary>
        /// Key banks saved locally as PRO1.bin and PRO2.bin. OPEN replaces both with new objects
        /// each time the page opens, so nothing from a previously shown device remains in them.
        /// </summary>
        public FullKeyProg fullKeyProgM1;
        public FullKeyProg fullKeyProgM2;
        public EqGainData eqGainData = new EqGainData();
        private CBKProgStruct cbkProgStruct;
        public ComboKeyProg cbkProg;
        private MixEnterStruct mixEnterStruct;
        public MixEnter mixEnter;
        /// <summary>
        /// Scratch buffer of 12*1024 + 12*1024 = 24576 bytes.
        /// </summary>
        private byte[] buf = new byte[12 * 1024 + 12 * 1024];
        /// <summary>
        /// Staging targets for the first, validating read in BinFileToMem. The live fields are only
        /// replaced after a file deserializes into these and passes the uid check.
        /// </summary>
        public FullKeyProg importKeyprog;
        public ComboKeyProg importCBKProg;
        public MixEnter importMixEnter;
        /// <summary>
        /// One layer_key_t entry for each LAYER_NUM value below MAX_NUM.
        /// </summary>
        public layer_key_t[] layer_key = new layer_key_t[(int)LAYER_NUM.MAX_NUM];
        public MixButtom mixButtom;

        public MixCircle mixCircle;
        public MixTop mixTop;
        private CBKProgStruct111 cbkProgStruct111;
        /// <summary>
        /// One FastConn per connected device. Hid_Disconnected removes entries, so indices shift
        /// and conn_index has to follow them.
        /// </summary>
        public List<FastConn> fastConnList = new List<FastConn>();
        /// <summary>
        /// Index into fastConnList of the device the pages act on, or -1 when none is selected.
        /// Every frame-queuing method below does nothing while it is -1.
        /// </summary>
        public int conn_index = -1;
        private uint[,] devIdTable = new uint[,] { { 7340106u, 876040464u, 825832500u }, { 6619211u, 876040464u, 825832500u }, { 6946891u, 876040464u, 825832500u } };
        /// <summary>
        /// P/Invoke binding to the C runtime memcpy with the cdecl calling convention. It copies
        /// count bytes from src to dst, so callers need an unsafe context and buffers of at least
        /// count bytes.
        /// </summary>
        [DllImport("msvcrt.dll", EntryPoint = "memcpy", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void memcpy(void* dst, void* src, int count);

        /// <summary>
        /// Lazily created shared instance. Other view models reach this class through it, and many
        /// setters here write through Instance rather than this.
        /// </summary>
        public static NavigationViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new NavigationViewModel();
                }
                return NavigationViewModel._instance;
            }
            set
            {
                NavigationViewModel._instance = value;
            }
        }

        public NavigationViewModel()
        {
        }

        private string _usbDevPath;

        /// <summary>
        /// Folder for the local .bin cache. The methods that need it show MessageBox_I1 and end the
        /// process when it is null; EqGainSave is the exception and simply skips.
        /// </summary>
        private string _exeDir;
        private string new_ver;
        private bool isFnPressed;
        private bool isFlag1;
        private bool isFlag2;
        private bool isFlag3;
        private bool isFlag4;

        public bool IsFnPressed
        {
            get
            {
                return isFnPressed;
            }
            set
            {
                isFnPressed = value;
                OnPropertyChanged("IsFnPressed");
            }
        }

        /// <summary>
        /// LoadedCmd_Execute sets this to true as its first step.
        /// </summary>
        private bool isLoading;

        public bool IsLoading
        {
            get
            {
                return isLoading;
            }
            set
            {
                isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }

        private bool isFirstLoad;

        public bool IsFirstLoad
        {
            get
            {
                return isFirstLoad;
            }
            set
            {
                isFirstLoad = value;
                OnPropertyChanged("IsFirstLoad");
            }
        }

        /// <summary>
        /// FACTORY_RESET and IAP_MODE turn this off after queuing their frame, and OPEN turns it
        /// back on.
        /// </summary>
        private bool isHitTestVisible;

        public bool IsHitTestVisible
        {
            get
            {
                return isHitTestVisible;
            }
            set
            {
                isHitTestVisible = value;
                OnPropertyChanged("IsHitTestVisible");
            }
        }

        private byte[] pb = new byte[10];

        /// <summary>
        /// The setter raises KeyDelay and increments newTaskID only on a real change, so assigning
        /// the same value again does neither.
        /// </summary>
        public byte KeyDelay
        {
            get
            {
                return devCfg.keyDelay;
            }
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

        public byte DevPlexConfig
        {
            get
            {
                return devCfg.devPlexConfig;
            }
            set
            {
                devCfg.devPlexConfig = value;
                OnPropertyChanged("DevPlexConfig");
            }
        }

        /// <summary>
        /// USB mode means the low three bits of devPlexConfig equal 5. For example, 0x0D &amp; 0x7
        /// = 5 gives true, while 0x0C &amp; 0x7 = 4 gives false. The property is read-only, so
        /// setting DevPlexConfig raises no change for it.
        /// </summary>
        public bool IsUsbMode
        {
            get
            {
                if ((devCfg.devPlexConfig & 0x7) == 5) return true;
                else return false;
            }
        }

        /// <summary>
        /// Bit 0x08 of devPlexConfig counts only outside USB mode. 0x0D is USB mode, so it reads
        /// false even with bit 3 set, while 0x0B (low bits 3) reads true.
        /// </summary>
        public bool IsLowPower
        {
            get
            {
                if (!IsUsbMode && (devCfg.devPlexConfig & 0x8) == 0x8) return true;
                else return false;
            }
        }

        /// <summary>
        /// The setter writes the mode to mixButtom and, when a device is selected, also to that
        /// device's FastConn entry so the per-device copy follows. It raises the change on every
        /// assignment and does not increment newTaskID.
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
        /// The setter raises MC_Mode only on a real change. It does not increment newTaskID.
        /// </summary>
        public int MC_Mode
        {
            get
            {
                return Instance.mixCircle.mode ;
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
        /// circleSync is stored as a byte, 0 or 1, through Convert. Turning sync on also sends
        /// CLOSE to MixCircleViewModel, so that view model's open page is dismissed.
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
                    {
                        MixCircleViewModel.Instance.PageCmd.Execute("CLOSE");
                    }
                }
            }
        }

        /// <summary>
        /// Bright, LightMode and MixCircleBright only increment newTaskID on a real change. They
        /// raise no change notification, so bound views are not told about updates made from code.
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
        /// multiPlexConfig packs on/off flags: 0x01 MixButtom, 0x02 MixTop, 0x04 MixEnter, 0x08
        /// MixCircle, 0x10 MixEnterEntire, 0x20 WirelessSleep and 0x80 PowerLimit. Each setter ORs
        /// its bit in or ANDs with the inverse mask, leaving the other bits as they were.
        /// </summary>
        public bool MixButtomActived
        {

            get
            {
                if ((devCfg.multiPlexConfig & 0x1) != 0) return true;
                else return false;
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig |= 0x1;

                    if (conn_index != -1)
                    {
                        fastConnList[conn_index].is_mb_actived = 1;
                    }
                }
                else
                {
                    // 0xFE clears only bit 0. Turning MixButtom off also resets the selected
                    // device's is_mb_actived and light_sync_state, while turning it on sets
                    // is_mb_actived only.
                    devCfg.multiPlexConfig &= 0xFE;

                    if (conn_index != -1)
                    {
                        fastConnList[conn_index].is_mb_actived = 0;
                        fastConnList[conn_index].light_sync_state = 0;
                    }
                }
                // Unlike KeyDelay and the brightness properties, the flag setters increment
                // newTaskID on every assignment, even when the bit already had that value.
                newTaskID++;
            }
        }

        public bool MixTopActived
        {

            get
            {
                if ((devCfg.multiPlexConfig & 0x2) != 0) return true;
                else return false;
            }
            set
            {
                if (value) devCfg.multiPlexConfig |= 0x2;
                else devCfg.multiPlexConfig &= 0xFD;
                newTaskID++;
            }
        }

        public bool MixEnterActived
        {

            get
            {
                if ((devCfg.multiPlexConfig & 0x4) != 0) return true;
                else return false;
            }
            set
            {
                if (value) devCfg.multiPlexConfig |= 0x4;
                else devCfg.multiPlexConfig &= 0xFB;
                newTaskID++;
            }
        }

        public bool MixEnterEntire
        {

            get
            {
                if ((devCfg.multiPlexConfig & 0x10) != 0) return true;
                else return false;
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig |= 0x10;
                }
                else
                {
                    devCfg.multiPlexConfig &= 0xEF;
                }
                // Of the multiPlexConfig flags, only MixEnterEntire raises a change notification.
                OnPropertyChanged("MixEnterEntire");
                newTaskID++;
            }
        }

        public bool MixCircleActived
        {

            get
            {
                if ((devCfg.multiPlexConfig & 0x8) != 0) return true;
                else return false;
            }
            set
            {
                if (value) devCfg.multiPlexConfig |= 0x8;
                else devCfg.multiPlexConfig &= 0xF7;
                newTaskID++;
            }
        }

        public bool WirelessSleep
        {

            get
            {
                if ((devCfg.multiPlexConfig & 0x20) != 0) return true;
                else return false;
            }
            set
            {
                if (value) devCfg.multiPlexConfig |= 0x20;
                else devCfg.multiPlexConfig &= 0xDF;
                newTaskID++;
            }
        }

        public bool PowerLimit
        {

            get
            {
                if ((devCfg.multiPlexConfig & 0x80) != 0) return true;
                else return false;
            }
            set
            {
                if (value) devCfg.multiPlexConfig |= 0x80;
                else devCfg.multiPlexConfig &= 0x7F;
                newTaskID++;
            }
        }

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
        /// The low nibble of multiPlexConfig2 holds the sleep time, 0 to 15, and the high nibble
        /// holds four flags read by the properties below.
        /// </summary>
        public byte SleepTime
        {
            get
            {
                return (byte)(devCfg.multiPlexConfig2 & 0xF);
            }
            set
            {
                if ((byte)(devCfg.multiPlexConfig2 & 0xF) != value)
                {
                    // The setter keeps the high nibble and clears the old time before ORing in the
                    // new one. For example, 0xB3 with value 7 becomes 0xB0 and then 0xB7. The
                    // value is ORed unmasked, so it must stay within 0..15; 0x12 would also set
                    // bit 0x10, which IsHighFPS reads.
                    devCfg.multiPlexConfig2 = (byte)(devCfg.multiPlexConfig2 & 0xF0);
                    devCfg.multiPlexConfig2 |= value;

                    Instance.newTaskID++;
                }
            }
        }

        /// <summary>
        /// High-nibble flags of multiPlexConfig2 are 0x10 IsHighFPS, 0x20 ComboWakeUp, 0x40
        /// IsWinLock and 0x80 CBKActived. Each setter changes only its own bit and increments
        /// newTaskID on every assignment.
        /// </summary>
        public bool IsHighFPS
        {

            get
            {
                if ((devCfg.multiPlexConfig2 & 0x10) != 0) return true;
                else return false;
            }
            set
            {
                if (value) devCfg.multiPlexConfig2 |= 0x10;
                else devCfg.multiPlexConfig2 &= 0xEF;
                newTaskID++;
            }
        }

        public bool ComboWakeUp
        {

            get
            {
                if ((devCfg.multiPlexConfig2 & 0x20) != 0) return true;
                else return false;
            }
            set
            {
                if (value) devCfg.multiPlexConfig2 |= 0x20;
                else devCfg.multiPlexConfig2 &= 0xDF;
                newTaskID++;
            }
        }

        public bool IsWinLock
        {

            get
            {
                if ((devCfg.multiPlexConfig2 & 0x40) != 0) return true;
                else return false;
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig2 |= 0x40;
                }
                else
                {
                    devCfg.multiPlexConfig2 &= 0xBF;
                }
                newTaskID++;
            }
        }

        public bool CBKActived
        {

            get
            {
                if ((devCfg.multiPlexConfig2 & 0x80) != 0) return true;
                else return false;
            }
            set
            {
                if (value) devCfg.multiPlexConfig2 |= 0x80;
                else devCfg.multiPlexConfig2 &= 0x7F;
                newTaskID++;
            }
        }

        /// <summary>
        /// multiPlexConfig3 flags used here are 0x01 FnAltSwap, 0x04 AutoLightOff and 0x08
        /// DynBright. Bit 0x02 and the upper nibble are left untouched by these setters.
        /// </summary>
        public bool FnAltSwap
        {
            get
            {
                if ((devCfg.multiPlexConfig3 & 0x1) != 0) return true;
                else return false;
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig3 |= 0x1;
                }
                else
                {
                    devCfg.multiPlexConfig3 &= 0xFE;
                }
                newTaskID++;
            }
        }

        public bool AutoLightOff
        {
            get
            {
                if ((devCfg.multiPlexConfig3 & 0x4) != 0) return true;
                else return false;
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig3 |= 0x4;
                }
                else
                {
                    devCfg.multiPlexConfig3 &= 0xFB;
                }
                newTaskID++;
            }
        }

        public bool DynBright
        {

            get
            {
                if ((devCfg.multiPlexConfig3 & 0x8) != 0) return true;
                else return false;
            }
            set
            {
                if (value) devCfg.multiPlexConfig3 |= 0x8;
                else devCfg.multiPlexConfig3 &= 0xF7;
                newTaskID++;
            }
        }

        /// <summary>
        /// The getter puts the localized Nav_RomVer label in front of the stored version text. The
        /// setter stores only the version part.
        /// </summary>
        public string RomVer
        {
            get
            {
                return Strings.Nav_RomVer + new_ver ;
            }
            set
            {
                new_ver = value;
                OnPropertyChanged("RomVer");
            }
        }
        public override bool LoadedCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Runs when the page unloads, and always ends by clearing the selection and sending
        /// Dev_Back to the main window.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (conn_index != -1)
            {
                if (conn_index > (fastConnList.Count - 1))
                {
                    // An out-of-range conn_index leads to an application restart tagged
                    // Nav_Unload_Exception. An in-range index whose device is still open gets a
                    // SAVE_END frame queued before leaving.
                    MainWindowViewModel.Restart("Nav_Unload_Exception");
                }
                else if (fastConnList[conn_index].hidDev != null)
                {
                    NAVI_OFF_SAVE_CMD();
                }
            }

            // When the page thread exists, mre is reset and oldTaskID is made equal to newTaskID,
            // so increments made before leaving no longer differ from it.
            if (tPage != null)
            {
                mre.Reset();
                oldTaskID = newTaskID;
            }

            // The selection is cleared before returning to the device list, so later calls that
            // check conn_index queue nothing.
            conn_index = -1;
            MainWindowViewModel.Instance.PageCmd.Execute("Dev_Back");
        }

        /// <summary>
        /// Matches the sender's DevPath against each FastConn.dev_path. The first match is removed
        /// from the sync list and disconnected from CommonMusic before its entry leaves
        /// fastConnList.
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

            if (index != -1)
            {
                SyncDeviceViewModel.Instance.SyncList_Remove(fastConnList[index].dev_path);

                CommonMusic.Instance.DisConnect(fastConnList[index]);

                fastConnList.RemoveAt(index);
            }

            // Keeps conn_index on the same device. With entries A, B, C and conn_index 2, losing B
            // at index 1 shifts C to 1, so conn_index drops to 1. Losing the selected device
            // clears the selection and the page and shows the main page. Losing a later entry
            // leaves conn_index alone.
            if (index != -1 && index == conn_index)
            {
                conn_index = -1;
                CurPage = null;
                IsEnabled = false;
                MainWindowViewModel.Instance.IsPageShow = true;
            }
            else if (index != -1 && index < conn_index)
            {
                conn_index--;
            }
        }

        /// <summary>
        /// Selects the connection whose dev_path equals MainWindowViewModel.newDevPath. If none
        /// matches, conn_index keeps its value, which UnloadedCmd_Execute leaves at -1, and the
        /// range check then asks for a restart.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsLoading = true;
            for (int i = 0; i < fastConnList.Count; i++)
            {
                if (fastConnList[i].dev_path == MainWindowViewModel.Instance.newDevPath)
                {
                    conn_index = i;
                    break;
                }
            }

            if ((conn_index < 0) || (conn_index > (fastConnList.Count - 1)))
            {
                MainWindowViewModel.Restart("Nav_Load_Exception");
            }

            // The UsbDevice is created only the first time a connection is shown, and later visits
            // reuse it. It routes received data to HidRcvProc and device removal to
            // Hid_Disconnected, and CommonMusic is connected at the same moment.
            if (fastConnList[conn_index].hidDev == null)
            {
                bool is_opened;
                fastConnList[conn_index].hidDev = new UsbDevice(MainWindowViewModel.Instance.mainHandle, MainWindowViewModel.Instance.newDevPath, MainWindowViewModel.Instance.CalvaTecSeries[(int)MainWindowViewModel.DEV_PID_INDEX.ID68, 0x3], new UsbDevice.DataRcvHandler(this.HidRcvProc), new EventHandler(this.Hid_Disconnected), out is_opened);
                CommonMusic.Instance.Connect(fastConnList[conn_index]);
            }

            MainWindowViewModel.Instance.curUsbDev = fastConnList[conn_index].hidDev;
            
            // OPEN must run before KEY_PROG. It creates the key, combo and MixEnter containers,
            // starts the page thread or signals mre, and queues INIT_START before the first page
            // is shown.
            PageCmd.Execute("OPEN");
            PageCmd.Execute("KEY_PROG");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Selects which data set a bin file holds. KEY_M1 and KEY_M2 are the two key banks, and
        /// every value is used only as a switch selector in this class.
        /// </summary>
        public enum MEM_NUM : int
        {
            KEY_M1 = 0,
            KEY_M2 = 1,
            ME_M1 = 0x10,
            MT_M1 = 0x20,
            MB_ASSOCIATE_M1 = 0x30,
            CBK_M1 = 0x40,
            EQ_GAIN = 0x80,
        }

        /// <summary>
        /// Reverse of the URIs that PageCmd_Execute assigns. The comparison is exact string
        /// equality on the relative URI, so a null page or any other spelling maps to NULL.
        /// </summary>
        private NaviPageCMD GetPageCmdFromUri(Uri uri)
        {
            if (uri == null) return NaviPageCMD.NULL;

            string uriStr = uri.ToString();

            switch (uriStr)
            {
                case "/Keyboard/ID68/FullKeyProg.xaml":
                    return NaviPageCMD.KEY_PROG;
                case "/Keyboard/ID68/ComboKeyProg.xaml":
                    return NaviPageCMD.COMBO_KEY_PROG;
                case "/Keyboard/ID68/MixButtom.xaml":
                    return NaviPageCMD.MIX_BUTTOM;
                case "/Keyboard/ID68/MixCircle.xaml":
                    return NaviPageCMD.MIX_CIRCLE;
                case "/Keyboard/ID68/MixEnter.xaml":
                    return NaviPageCMD.MIX_ENTER;
                case "/Keyboard/ID68/MixTop.xaml":
                    return NaviPageCMD.MIX_TOP;
                case "/Keyboard/ID68/DevCfg.xaml":
                    return NaviPageCMD.SETTING;
                case "/Keyboard/ID68/NavigationAbout.xaml":
                    return NaviPageCMD.ABOUT;
                default:
                    return NaviPageCMD.NULL;
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so key_prog and KEY_PROG are the same command. An unknown name
            // makes Enum.Parse throw.
            NaviPageCMD cmd = (NaviPageCMD)Enum.Parse(typeof(NaviPageCMD), (string)parameter, true);

            // Asking for the page already shown does nothing, so its sub page is not reset.
            // Non-page commands such as OPEN and CLOSE never match a URI and always run, except
            // NULL, which matches when no listed page is shown.
            if (cmd != GetPageCmdFromUri(CurPage))
            {
                switch (cmd)
                {
                    case NaviPageCMD.OPEN:
                        // Fresh containers replace whatever the previously shown device left in
                        // these fields.
                        fullKeyProgM1 = new FullKeyProg();
                        fullKeyProgM2 = new FullKeyProg();
                        cbkProg = new ComboKeyProg();
                        mixEnter = new MixEnter();

                        // The page thread is created once with argument 30 and survives later
                        // unloads. mre.Set undoes the Reset performed in UnloadedCmd_Execute.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }

                        mre.Set();

                        IsEnabled = true;
                        IsHitTestVisible = true;

                        // The device link is put into INIT mode before INIT_START is queued. With
                        // no selection, the app restarts with Nav_Open_Exception instead.
                        if (conn_index != -1)
                        {
                            fastConnList[conn_index].hidDev.ConnMode = UsbDevice.Mode.INIT;
                        }
                        else
                        {
                            MainWindowViewModel.Restart("Nav_Open_Exception");
                        }

                        SendInitCmd(INIT_CMD.INIT_START);
                        break;

                    case NaviPageCMD.KEY_PROG:
                        // Each page switch first clears the target view model's CurPage, so that
                        // page starts with no sub page selected.
                        FullKeyProgViewModel.Instance.CurPage = null;
                        CurPage = new Uri("/Keyboard/ID68/FullKeyProg.xaml", UriKind.Relative);
                        break;

                    case NaviPageCMD.COMBO_KEY_PROG:
                        FullKeyProgViewModel.Instance.CurPage = null;
                        CurPage = new Uri("/Keyboard/ID68/ComboKeyProg.xaml", UriKind.Relative);
                        break;

                    case NaviPageCMD.MIX_BUTTOM:
                        // Entering MixButtom resets the selected device's light_sync_state to 0,
                        // the same field that turning MixButtomActived off clears.
                        fastConnList[conn_index].light_sync_state = 0;
                        MixButtomViewModel.Instance.CurPage = null;
                        CurPage = new Uri("/Keyboard/ID68/MixButtom.xaml", UriKind.Relative);
                        break;

                    case NaviPageCMD.MIX_TOP:
                        CurPage = new Uri("/Keyboard/ID68/MixTop.xaml", UriKind.Relative);
                        break;

                    case NaviPageCMD.MIX_ENTER:
                        MixEnterViewModel.Instance.CurPage = null;
                        CurPage = new Uri("/Keyboard/ID68/MixEnter.xaml", UriKind.Relative);
                        break;

                    case NaviPageCMD.MIX_CIRCLE:
                        MixCircleViewModel.Instance.CurPage = null;
                        CurPage = new Uri("/Keyboard/ID68/MixCircle.xaml", UriKind.Relative);
                        break;

                    // CLOSE works as a back step. If MixButtom or MixCircle has a sub page open,
                    // only that sub page is closed through its own command. Otherwise, and for any
                    // other page or no page, navigation is disabled and the main window page is
                    // shown.
                    case NaviPageCMD.CLOSE:
                        if (CurPage == null)
                        {
                            IsEnabled = false;
                            MainWindowViewModel.Instance.IsPageShow = true;
                        }
                        else
                        {
                            switch (CurPage.ToString())
                            {
                                case "/Keyboard/ID68/MixButtom.xaml":
                                    if (MixButtomViewModel.Instance.CurPage != null)
                                    {
                                        MixButtomViewModel.Instance.PageCmd.Execute("SUB_CLOSE");
                                    }
                                    else
                                    {
                                        IsEnabled = false;
                                        MainWindowViewModel.Instance.IsPageShow = true;
                                    }
                                    break;
                                case "/Keyboard/ID68/MixCircle.xaml":
                                    if (MixCircleViewModel.Instance.CurPage != null)
                                    {
                                        MixCircleViewModel.Instance.PageCmd.Execute("CLOSE");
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

                    case NaviPageCMD.SETTING:
                        CurPage = new Uri("/Keyboard/ID68/DevCfg.xaml", UriKind.Relative);
                        break;

                    case NaviPageCMD.ABOUT:
                        CurPage = new Uri("/Keyboard/ID68/NavigationAbout.xaml", UriKind.Relative);
                        break;

                    // Factory reset and IAP mode queue their frame and then turn off hit testing,
                    // so the pages ignore clicks from then on; only OPEN turns it back on.
                    case NaviPageCMD.FACTORY_RESET:
                        FACTORY_RESET_CMD();
                        IsHitTestVisible = false;
                        break;

                    case NaviPageCMD.IAP_MODE:
                        IAP_MODE_CMD();
                        IsHitTestVisible = false;
                        break;

                    case NaviPageCMD.TEST:
                        IsEnabled = true;
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Writes one frame into the 512-slot sendBuf ring at writeAddr. Byte 0 is 8, as in every
        /// frame built in this class, byte 1 is DRIVER_INIT and byte 2 is the INIT_CMD. writeAddr
        /// then advances and wraps, so 511 becomes 0.
        /// </summary>
        private void SendInitCmd(INIT_CMD cmd)
        {
            if (conn_index != -1)
            {
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.DRIVER_INIT;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Loads a cached bin file only when its CRC matches the crc argument. It returns false
        /// after deserializing into the matching field, and true when nothing was read because the
        /// folder or file is missing or the CRC differs. A null _exeDir or an unlisted MEM_NUM ends
        /// the process.
        /// </summary>
        private bool CheckAndLoadBinFile(MEM_NUM num, uint crc) 
        {
            if (_exeDir == null)
            {
                MessageBox.Show(Strings.MessageBox_I1);
                System.Environment.Exit(0);
            }

            string bin_path = null;

            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    bin_path = _exeDir + @"\PRO1.bin";
                    break;
                case MEM_NUM.KEY_M2:
                    bin_path = _exeDir + @"\PRO2.bin";
                    break;
                case MEM_NUM.ME_M1:
                    bin_path = _exeDir + @"\Enter.bin";
                    break;
                case MEM_NUM.CBK_M1:
                    bin_path = _exeDir + @"\COMBO.bin";
                    break;
                default:
                    MessageBox.Show(Strings.MessageBox_I3);
                    System.Environment.Exit(0);
                    break;
            }

            bool needSave = true;

            // A missing folder is created, but then there is no cache to read.
            if (Directory.Exists(_exeDir) == false)
            {
                needSave = false;
                Directory.CreateDirectory(_exeDir);
            }

            uint file_crc = 0;

            IFormatter formatter = new BinaryFormatter();

            if (File.Exists(bin_path) == false)
            {
                needSave = false;
            }
            else
            {
                // BinCrcToOCrc computes the CRC from the file at bin_path. It is compared only
                // when the file exists.
                file_crc = ChecksumTools.Crc32.BinCrcToOCrc(bin_path);
            }

            if (file_crc != crc) needSave = false;

            if (needSave == false)
            {
                return true;
            }

            // FileShare.None keeps other openers out while the file is read. The stream is closed
            // after a single Deserialize call.
            Stream readStream = new FileStream(bin_path, FileMode.Open, FileAccess.Read, FileShare.None);

            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    fullKeyProgM1 = (FullKeyProg)formatter.Deserialize(readStream);
                    break;
                case MEM_NUM.KEY_M2:
                    fullKeyProgM2 = (FullKeyProg)formatter.Deserialize(readStream);
                    break;
                case MEM_NUM.ME_M1:
                    mixEnter = (MixEnter)formatter.Deserialize(readStream);
                    break;
                case MEM_NUM.CBK_M1:
                    cbkProg = (ComboKeyProg)formatter.Deserialize(readStream);
                    break;
            }

            readStream.Close();

            return false;
        }

        /// <summary>
        /// Serializes one data set with BinaryFormatter. With is_export, the caller's full_name is
        /// the target. Otherwise the path is fixed under _exeDir by MEM_NUM, and a missing folder
        /// is created first. FileMode.Create replaces any existing file.
        /// </summary>
        public void MemToBinFile(MEM_NUM num, bool is_export, string full_name)
        {
            string bin_path = null;

            if (is_export)
            {
                if (full_name == null)
                {
                    MessageBox.Show(Strings.MessageBox_I17);
                    return;
                }
                else
                {
                    bin_path = full_name;
                }
            }
            else
            {
                if (_exeDir == null)
                {
                    MessageBox.Show(Strings.MessageBox_I1);
                    System.Environment.Exit(0);
                }

                if (Directory.Exists(_exeDir) == false)
                {
                    Directory.CreateDirectory(_exeDir);
                }

                // Local file names per set are PRO1, PRO2, COMBO, Enter, ASSOCIATE and EQ_GAIN.
                // MT_M1 has no local name, so in local mode it reaches the default branch, which
                // ends the process; it can only be exported.
                switch (num)
                {
                    case MEM_NUM.KEY_M1:
                        bin_path = _exeDir + @"\PRO1.bin";
                        break;
                    case MEM_NUM.KEY_M2:
                        bin_path = _exeDir + @"\PRO2.bin";
                        break;
                    case MEM_NUM.CBK_M1:
                        bin_path = _exeDir + @"\COMBO.bin";
                        break;
                    case MEM_NUM.ME_M1:
                        bin_path = _exeDir + @"\Enter.bin";
                        break;
                    case MEM_NUM.MB_ASSOCIATE_M1:
                        bin_path = _exeDir + @"\ASSOCIATE.bin";
                        break;
                    case MEM_NUM.EQ_GAIN:
                        bin_path = _exeDir + @"\EQ_GAIN.bin";
                        break;
                    default:
                        MessageBox.Show(Strings.MessageBox_I3);
                        System.Environment.Exit(0);
                        break;
                }
            }

            if (bin_path == null)
            {
                MessageBox.Show(Strings.MessageBox_I16);
                return;
            }

            IFormatter formatter = new BinaryFormatter();

            {
                Stream writeStream = new FileStream(bin_path, FileMode.Create, FileAccess.Write, FileShare.None);

                switch (num)
                {
                    case MEM_NUM.KEY_M1:
                        // Each set is stamped with its own uid before writing, and both key banks
                        // share one value. BinFileToMem rejects an import whose uid differs from
                        // the one written here for that set.
                        fullKeyProgM1.uid = 549453825;
                        formatter.Serialize(writeStream, fullKeyProgM1);
                        break;
                    case MEM_NUM.KEY_M2:
                        fullKeyProgM2.uid = 549453825;
                        formatter.Serialize(writeStream, fullKeyProgM2);
                        break;
                    case MEM_NUM.CBK_M1:
                        cbkProg.uid = 549453829;
                        formatter.Serialize(writeStream, cbkProg);
                        break;
                    case MEM_NUM.ME_M1:
                        mixEnter.uid = 549453826;
                        formatter.Serialize(writeStream, mixEnter);
                        break;
                    case MEM_NUM.MT_M1:
                        mixTopIO.uid = 549453827;

                        // The LED grid is 15 by 5. mixTopIO.led is allocated on first use and then
                        // overwritten cell by cell from mixTop.led.
                        if (mixTopIO.led == null)
                        {
                            mixTopIO.led = new MT_Led[15, 5];
                        }

                        for (int i = 0; i < 15; i++)
                        {
                            for (int j = 0; j < 5; j++)
                            {
                                mixTopIO.led[i, j] = mixTop.led[i, j];
                            }
                        }

                        formatter.Serialize(writeStream, mixTopIO);
                        break;
                    case MEM_NUM.MB_ASSOCIATE_M1:
                        // The selected device's association list is rebuilt from
                        // MB_AssociateViewModel's list, so the file holds what the view shows.
                        // That device's whole associateIO object is what gets written.
                        if (fastConnList[conn_index].associateIO.list == null)
                        {
                            fastConnList[conn_index].associateIO.list = new ObservableCollection<MixButtomAssociate>();
                        }
                        else
                        {
                            fastConnList[conn_index].associateIO.list.Clear();
                        }

                        foreach (var item in MB_AssociateViewModel.Instance.AssociateList)
                        {
                            fastConnList[conn_index].associateIO.list.Add(item);
                        }

                        fastConnList[conn_index].associateIO.uid = 549453828;
                        formatter.Serialize(writeStream, fastConnList[conn_index].associateIO);
                        break;
                }

                writeStream.Close();
            }
        }

        /// <summary>
        /// Follows the same pattern as MemToBinFile for EQ gains, but the local folder comes from
        /// path rather than _exeDir. Only EQ_GAIN is accepted, and in local mode any other MEM_NUM
        /// ends the process.
        /// </summary>
        public void EqGainToBinFile(MEM_NUM num, bool is_export, string path, string full_name)
        {
            string bin_path = null;

            if (is_export)
            {
                if (full_name == null)
                {
                    MessageBox.Show(Strings.MessageBox_I17);
                    return;
                }
                else
                {
                    bin_path = full_name;
                }
            }
            else
            {
                if (path == null)
                {
                    MessageBox.Show(Strings.MessageBox_I1);
                    System.Environment.Exit(0);
                }

                if (Directory.Exists(path) == false)
                {
                    Directory.CreateDirectory(path);
                }

                if (num == MEM_NUM.EQ_GAIN)
                {
                    bin_path = path + @"\EQ_GAIN.bin";
                }
                else
                {
                    MessageBox.Show(Strings.MessageBox_I3);
                    System.Environment.Exit(0);
                }
            }

            if (bin_path == null)
            {
                MessageBox.Show(Strings.MessageBox_I16);
                return;
            }

            IFormatter formatter = new BinaryFormatter();

            {
                Stream writeStream = new FileStream(bin_path, FileMode.Create, FileAccess.Write, FileShare.None);

                if (num == MEM_NUM.EQ_GAIN)
                {
                    eqGainData.uid = 549453831;

                    // Missing gain tables are filled with defaults before writing, so the saved
                    // file carries both arrays. gain is sized SAMPLE_SET.MAX_NUM by IIS_IN.MAX_NUM
                    // + IIS_OUT.MAX_NUM with every entry 0, and each main_gain entry is
                    // DEV_INIT.MAIN_GAIN.
                    if (eqGainData.gain == null)
                    {
                        eqGainData.gain = new sbyte[(int)SAMPLE_SET.MAX_NUM, (int)IIS_IN.MAX_NUM + (int)IIS_OUT.MAX_NUM];

                        for (int i = 0; i < (int)SAMPLE_SET.MAX_NUM; i++)
                        {
                            for (int ii = 0; ii < (int)IIS_IN.MAX_NUM + (int)IIS_OUT.MAX_NUM; ii++)
                            {
                                eqGainData.gain[i, ii] = 0;
                            }
                        }
                    }

                    if (eqGainData.main_gain == null)
                    {
                        eqGainData.main_gain = new sbyte[(int)SAMPLE_SET.MAX_NUM];

                        for (uint i = 0; i < (uint)SAMPLE_SET.MAX_NUM; i++)
                        {
                            eqGainData.main_gain[i] = (int)DEV_INIT.MAIN_GAIN;
                        }
                    }

                    formatter.Serialize(writeStream, eqGainData);
                }

                writeStream.Close();
            }
        }

        /// <summary>
        /// Imports a user file in two passes. The first deserializes into a staging field and
        /// checks the uid, so a broken or foreign file shows a message and returns false before the
        /// second pass. The second pass reopens the file and deserializes again into the live
        /// field. A missing file returns false without a message, and a MEM_NUM not handled here
        /// returns true with nothing changed.
        /// </summary>
        public bool BinFileToMem(MEM_NUM num, string full_name)
        {
            if (full_name == null)
            {
                MessageBox.Show(Strings.MessageBox_I15);
                return false;
            }

            IFormatter formatter = new BinaryFormatter();
            // Type lookups during these reads go through ImportBinder.
            formatter.Binder = new ImportBinder();

            if (File.Exists(full_name) == false)
            {
                return false;
            }

            Stream readStream_test = new FileStream(full_name, FileMode.Open, FileAccess.Read, FileShare.None);

            if ((num == MEM_NUM.KEY_M1) || (num == MEM_NUM.KEY_M2))
            {
                try
                {
                    importKeyprog = (FullKeyProg)formatter.Deserialize(readStream_test);
                }
                catch
                {
                    MessageBox.Show(Strings.MessageBox_I13);
                    readStream_test.Close();
                    return false;
                }

                if (importKeyprog.uid != 549453825)
                {
                    MessageBox.Show(Strings.MessageBox_I14);
                    readStream_test.Close();
                    return false;
                }
            }
            else if (num == MEM_NUM.CBK_M1)
            {
                try
                {
                    importCBKProg = (ComboKeyProg)formatter.Deserialize(readStream_test);
                }
                catch
                {
                    MessageBox.Show(Strings.MessageBox_I13);
                    readStream_test.Close();
                    return false;
                }

                if (importCBKProg.uid != 549453829)
                {
                    MessageBox.Show(Strings.MessageBox_I14);
                    readStream_test.Close();
                    return false;
                }
            }
            else if (num == MEM_NUM.ME_M1)
            {
                try
                {
                    importMixEnter = (MixEnter)formatter.Deserialize(readStream_test);
                }
                catch
                {
                    MessageBox.Show(Strings.MessageBox_I12);
                    readStream_test.Close();
                    return false;
                }

                if (importMixEnter.uid != 549453826)
                {
                    MessageBox.Show(Strings.MessageBox_I11);
                    readStream_test.Close();
                    return false;
                }
            }
            else if (num == MEM_NUM.MT_M1)
            {
                try
                {
                    // For MT_M1 the first pass already writes into mixTopIO itself, so after a
                    // failed uid check mixTopIO has been replaced while mixTop is unchanged.
                    mixTopIO = (MixTopIO)formatter.Deserialize(readStream_test);
                }
                catch
                {
                    MessageBox.Show(Strings.MessageBox_I10);
                    readStream_test.Close();
                    return false;
                }

                if (mixTopIO.uid != 549453827)
                {
                    MessageBox.Show(Strings.MessageBox_I9);
                    readStream_test.Close();
                    return false;
                }
            }


            readStream_test.Close();

            Stream readStream = new FileStream(full_name, FileMode.Open, FileAccess.Read, FileShare.None);

            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    // After a key bank import, fullKeyProg refers to the imported bank, the same
                    // object as fullKeyProgM1 or fullKeyProgM2.
                    fullKeyProgM1 = (FullKeyProg)formatter.Deserialize(readStream);
                    fullKeyProg = fullKeyProgM1;
                    break;
                case MEM_NUM.KEY_M2:
                    fullKeyProgM2 = (FullKeyProg)formatter.Deserialize(readStream);
                    fullKeyProg = fullKeyProgM2;
                    break;
                case MEM_NUM.CBK_M1:
                    cbkProg = (ComboKeyProg)formatter.Deserialize(readStream);
                    break;
                case MEM_NUM.ME_M1:
                    mixEnter = (MixEnter)formatter.Deserialize(readStream);
                    break;
                case MEM_NUM.MT_M1:

                    mixTopIO = (MixTopIO)formatter.Deserialize(readStream);

                    // Copies the 15-by-5 grid back into mixTop.led, so mixTop must already exist
                    // with its led array.
                    for (int i = 0; i < 15; i++)
                    {
                        for (int j = 0; j < 5; j++)
                        {
                            mixTop.led[i, j] = mixTopIO.led[i, j];
                        }
                    }
                    break;


            }

            readStream.Close();

            return true;
        }

        /// <summary>
        /// Loads an association file into the FastConn at _conn_index, which can be any connected
        /// device, not only the selected one. It returns false for a null or missing path and true
        /// otherwise.
        /// </summary>
        public bool BinFileToAssociate(string fullPath, int _conn_index)
        {
            if (fullPath == null)
            {
                MessageBox.Show(Strings.MessageBox_I15);
                return false;
            }

            IFormatter formatter = new BinaryFormatter();
            formatter.Binder = new ImportBinder();

            if (File.Exists(fullPath) == false)
            {
                return false;
            }

            Stream readStream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.None);

            if (_conn_index < fastConnList.Count)
            {
                fastConnList[_conn_index].associateIO = (FastConn.AssociateIO)formatter.Deserialize(readStream);
            }

            readStream.Close();

            // A file without a list gets an empty one and leaves the view's list as it is. A file
            // with a list replaces AssociateList's contents through the WPF Dispatcher, because a
            // UI-bound ObservableCollection is changed on the UI thread, and Invoke waits until
            // that is done.
            if (fastConnList[_conn_index].associateIO.list == null)
            {
                fastConnList[_conn_index].associateIO.list = new ObservableCollection<MixButtomAssociate>();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {    
                    MB_AssociateViewModel.Instance.AssociateList.Clear();

                    foreach (var item in fastConnList[_conn_index].associateIO.list)
                    {
                        MB_AssociateViewModel.Instance.AssociateList.Add(item);
                    }

                }));  
            }

            return true;
        }

        private void AssociateList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Replaces eqGainData from a file, without ImportBinder, then fills any missing array with
        /// the same defaults EqGainToBinFile uses. The uid is set only when gain had to be created.
        /// </summary>
        public bool BinFileToEqGain(string fullPath)
        {
            if (fullPath == null)
            {
                MessageBox.Show(Strings.Message_EqGain_I1);
                return false;
            }

            IFormatter formatter = new BinaryFormatter();

            if (File.Exists(fullPath) == false)
            {
                return false;
            }

            Stream readStream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.None);

            eqGainData = (EqGainData)formatter.Deserialize(readStream);

            readStream.Close();

            if (eqGainData.gain == null)
            {
                eqGainData.gain = new sbyte[(int)SAMPLE_SET.MAX_NUM, (int)IIS_IN.MAX_NUM + (int)IIS_OUT.MAX_NUM];

                eqGainData.uid = 549453831;

                for (uint i = 0; i < (uint)SAMPLE_SET.MAX_NUM; i++)
                {
                    for (uint j = 0; j < (uint)((int)IIS_IN.MAX_NUM + (int)IIS_OUT.MAX_NUM); j++)
                    {
                        eqGainData.gain[i, j] = 0;
                    }
                }
            }

            if (eqGainData.main_gain == null)
            {
                eqGainData.main_gain = new sbyte[(int)SAMPLE_SET.MAX_NUM];

                for (uint i = 0; i < (uint)SAMPLE_SET.MAX_NUM; i++)
                {
                    eqGainData.main_gain[i] = (int)DEV_INIT.MAIN_GAIN;
                }
            }

            return true;
        }

        /// <summary>
        /// Saves the EQ gains to the local EQ_GAIN.bin. With no _exeDir it does nothing, unlike the
        /// methods above, which end the process.
        /// </summary>
        public void EqGainSave()
        {
            if (_exeDir != null)
            {
                EqGainToBinFile(MEM_NUM.EQ_GAIN, false, _exeDir, null);
            }
        }

        /// <summary>
        /// Packs all of devCfg into one DEV frame on the 8-slot naviSendBuf ring, so every setting
        /// goes out together whichever property changed.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = (byte)MASTER_CMD.DEV;

                // The frame layout is 2 devPlexConfig, 3 keyMemNum, 4 bright, 5 light_mode, 6
                // circleBright, 7 circleSync, 8 multiPlexConfig, 9 keyDelay, 10-11 meArgbSpeed,
                // 12-13 meSpreadSpeed, 14 mtBreathSpeed, 15 mtGradientSpeed, 16 multiPlexConfig2
                // and 17 multiPlexConfig3. The bytes are written in a different order from their
                // positions.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 2] = devCfg.devPlexConfig;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 9] = devCfg.keyDelay;

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 3] = devCfg.keyMemNum;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 4] = devCfg.bright;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 5] = devCfg.light_mode;

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 8] = devCfg.multiPlexConfig;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 16] = devCfg.multiPlexConfig2;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 17] = devCfg.multiPlexConfig3;

                // 16-bit speeds go low byte first. For example, a meArgbSpeed of 0x0312 puts 0x12
                // at byte 10 and 0x03 at byte 11.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 10] = (byte)devCfg.meArgbSpeed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 11] = (byte)(devCfg.meArgbSpeed >> 8);
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 12] = (byte)devCfg.meSpreadSpeed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 13] = (byte)(devCfg.meSpreadSpeed >> 8);

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 14] = devCfg.mtBreathSpeed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 15] = devCfg.mtGradientSpeed;

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 6] = devCfg.circleBright;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 7] = devCfg.circleSync;

                // naviSendBuf wraps after 8 slots, so 7 becomes 0, unlike the 512 slots of
                // sendBuf.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        /// <summary>
        /// Queues a two-byte SAVE_END frame on naviSendBuf. UnloadedCmd_Execute sends it when
        /// leaving a device that is still open.
        /// </summary>
        public void NAVI_OFF_SAVE_CMD()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = (byte)MASTER_CMD.SAVE_END;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        /// <summary>
        /// Uses the same two-byte frame shape as NAVI_OFF_SAVE_CMD with FACTORY_RESET.
        /// PageCmd_Execute disables hit testing right after calling it.
        /// </summary>
        private void FACTORY_RESET_CMD()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = (byte)MASTER_CMD.FACTORY_RESET;

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        /// <summary>
        /// Uses the same two-byte frame shape with IAP_MODE, and hit testing is again disabled by
        /// PageCmd_Execute afterwards.
        /// </summary>
        public void IAP_MODE_CMD()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = (byte)MASTER_CMD.IAP_MODE;

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        /// <summary>
        /// Uses the same two-byte frame shape with LAG_TEST on naviSendBuf.
        /// </summary>
        public void LAG_TEST_CMD()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = (byte)MASTER_CMD.LAG_TEST;

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        /// <summary>
        /// Queues a memory frame on sendBuf with cmd in byte 1, keyNum in byte 2 and MemNum in
        /// bytes 3 to 6, low byte first. For example, 0x00010203 becomes 03, 02, 01, 00.
        /// </summary>
        private void SendMemCmd(MASTER_CMD cmd, byte keyNum, uint MemNum)
        {
            if (conn_index != -1)
            {
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)cmd;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = keyNum;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(MemNum);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(MemNum >> 8);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(MemNum >> 0x10);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(MemNum >> 0x18);
                fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Passes devCfg.keyMemNum to FullKeyProgViewModel's memory command as text, so a value of
        /// 1 becomes the string "1".
        /// </summary>
        private void RefreshKeyMem()
        {
            FullKeyProgViewModel.Instance.MemCmd_Execute(devCfg.keyMemNum.ToString());         
        }
    }
}
