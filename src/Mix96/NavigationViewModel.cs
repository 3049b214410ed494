/*
 * Acts as the shared view model for the navigation area of one connected Mix96-series keyboard. It
 * tracks which entry of fastConnList is active through conn_index, which is -1 when none is.
 * Properties expose the bytes and bit flags of devCfg for binding, and most setters increment
 * newTaskID after editing devCfg in place. PageThread_Proc packs the whole devCfg into one report
 * of the device's naviSendBuf ring, and the other command helpers queue short reports on
 * naviSendBuf or sendBuf. Loading picks the device by path, opens it on first use and then runs
 * "open", which starts the init handshake. Keymaps, combo keys and mix settings are saved to and
 * loaded from BinaryFormatter files, and a uid check runs on import.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using USBLib;
using RenraDex.LightSync;

namespace RenraDex.Keyboard.Mix96
{
    public partial class NavigationViewModel : Helpers.ViewModelBase
    {

        /// <summary>
        /// Backing field for the lazily created shared instance. The Instance setter can replace
        /// it.
        /// </summary>
        private static NavigationViewModel _instance;
        /// <summary>
        /// P/Invoke to the C runtime's memcpy, which copies count raw bytes from src to dst. Both
        /// pointers must stay valid for count bytes, because nothing here checks the bounds.
        /// </summary>
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static unsafe extern void memcpy(void* dst, void* src, int count);





        // Below: properties

        #region AppProperties
        public static NavigationViewModel Instance
        {
            get
            {
                // Created on the first read. Later reads return the same object, so setters that
                // go through Instance all reach one shared state.
                if (_instance == null)
                {
                    _instance = new NavigationViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Byte buffer of 24576 bytes (1024 * 24), sized at construction.
        /// </summary>
        private byte[] ComFifoBuf = new byte[1024 * 24];
        public G24_Config g24 = new G24_Config();
        public DevCfg devCfg = new DevCfg();
        /// <summary>
        /// Private struct form of the full key program. The public FullKeyProg objects below are
        /// what get serialized to files.
        /// </summary>
        private FullKeyProgStruct fullKeyProgStruct = new FullKeyProgStruct();
        /// <summary>
        /// After BinFileToMem imports a key slot, this refers to the same object as fullKeyProgM1
        /// or fullKeyProgM2. Edits made through it therefore change that slot.
        /// </summary>
        public FullKeyProg fullKeyProg = new FullKeyProg();
        public FullKeyProg fullKeyProgM1 = new FullKeyProg();
        public FullKeyProg fullKeyProgM2 = new FullKeyProg();
        private CBKProgStruct cbkProgStruct = new CBKProgStruct();
        public ComboKeyProg cbkProg = new ComboKeyProg();

        private MixEnterStruct meProgStruct = new MixEnterStruct();
        public MixEnter mixEnter = new MixEnter();
        /// <summary>
        /// Four layer_key_t entries, indexed 0 to 3, each created up front so that no element is
        /// null.
        /// </summary>
        public layer_key_t[] layer_key = new layer_key_t[4] { new layer_key_t(), new layer_key_t(), new layer_key_t(), new layer_key_t() };


        /// <summary>
        /// BinFileToMem deserializes into these import fields only to check the file's type and
        /// uid. On success the file is read a second time into the live fields.
        /// </summary>
        public FullKeyProg importKeyprog = new FullKeyProg();
        public ComboKeyProg importCBKProg = new ComboKeyProg();
        public MixEnter importMixEnter = new MixEnter();
        /// <summary>
        /// Carrier used to serialize and deserialize mixTop.led. MemToBinFile and BinFileToMem copy
        /// its 18 x 6 led grid to and from mixTop element by element.
        /// </summary>
        private MixTopIO mtIO = new MixTopIO();

        public MixButtom mixButtom = new MixButtom();
        public MixCircle mixCircle = new MixCircle();
        public MixTop mixTop = new MixTop();
        private CBKProgStruct111 _2ProgStruct = new CBKProgStruct111();
       
        /// <summary>
        /// Holds one FastConn per attached device. Hid_Disconnected removes entries and shifts
        /// conn_index so that it keeps pointing at the same device.
        /// </summary>
        public List<FastConn> fastConnList = new List<FastConn>();
        /// <summary>
        /// Index into fastConnList of the device this page is working on, or -1 when no device is
        /// selected. Every helper that queues a report checks for -1 first.
        /// </summary>
        public int conn_index = -1;

        private string RomPath;
        /// <summary>
        /// Directory for the cached .bin files. Patch and MemToBinFile show a message and exit the
        /// process when it is null.
        /// </summary>
        private string DevDataPath;
        private bool _isFnPressed;
        public bool IsFnPressed
        {
            get { return _isFnPressed; }
            set { _isFnPressed = value; OnPropertyChanged("IsFnPressed"); }
        }
        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set { _isLoading = value; OnPropertyChanged("IsLoading"); }
        }
        private bool _isFirstLoad;
        public bool IsFirstLoad
        {
            get { return _isFirstLoad; }
            set { _isFirstLoad = value; OnPropertyChanged("IsFirstLoad"); }
        }
        private bool _isHitTestVisible;
        public bool IsHitTestVisible
        {
            get { return _isHitTestVisible; }
            set { _isHitTestVisible = value; OnPropertyChanged("IsHitTestVisible"); }
        }
        public byte KeyDelay
        {
            get { return devCfg.keyDelay; }
            set
            {
                // Stores and raises a notification only when the value actually changes, so
                // setting the same delay twice does not bump newTaskID.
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
            // Unlike the flag setters, this one does not increment newTaskID. It also raises a
            // notification only for DevPlexConfig, not for IsUsbMode or IsLowPower, which are
            // derived from it.
            set
            {
                devCfg.devPlexConfig = value;
                OnPropertyChanged("DevPlexConfig");
            }
        }
        public bool IsUsbMode
        {
            get
            {
                // Checks the low three bits of devPlexConfig against 5. For example, 0x0D masks to
                // 0x5 and gives true, while 0x0E masks to 0x6 and gives false.
                if ((devCfg.devPlexConfig & 0x7) == 0x5)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        public bool IsLowPower
        {
            get
            {
                // Bit 3 counts only outside USB mode. For example, 0x0D has bit 3 set but is USB
                // mode, so the result is false; 0x0A gives true.
                if (IsUsbMode == false && (devCfg.devPlexConfig & 0x8) == 0x8)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        public bool PowerLimit
        {
            get
            {
                // Bit 2 of multiPlexConfig3. Bit 0 there is FnCtrlSwap and bit 1 is NumLedReverse.
                if ((devCfg.multiPlexConfig3 & 0x4) != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig3 |= 0x4;
                }
                else
                {
                    // 0xFB clears only bit 2 and keeps the other bits. newTaskID is incremented
                    // even when the flag was already in the requested state.
                    devCfg.multiPlexConfig3 &= 0xFB;
                }
                newTaskID++;
            }
        }
        public int MB_Mode
        {
            get
            {
                // Reads through Instance rather than this, so any object other than the singleton
                // would show the singleton's mixButtom.
                return Instance.mixButtom.mode;
            }
            set
            {
                // The cast keeps only the low byte, so 300 would be stored as 44. The mode is also
                // mirrored into the active FastConn, so the per-device record stays in step.
                Instance.mixButtom.mode = (byte)value;
                if (conn_index != -1)
                {
                    fastConnList[conn_index].mb_mode = (byte)value;
                }
                OnPropertyChanged("MB_Mode");
            }
        }
        public int MC_Mode
        {
            get
            {
                return Instance.mixCircle.mode;
            }
            set
            {
                // Compares the int with the stored byte before casting. This setter does not
                // increment newTaskID.
                if (Instance.mixCircle.mode != value)
                {
                    Instance.mixCircle.mode = (byte)value;
                    OnPropertyChanged("MC_Mode");
                }
            }
        }
        public bool MC_Sync
        {
            get
            {
                return Convert.ToBoolean(Instance.devCfg.circleSync);
            }
            set
            {
                // circleSync is kept as 0 or 1. Convert.ToByte(true) is 1 and
                // Convert.ToByte(false) is 0, so the comparison is exact.
                if (Instance.devCfg.circleSync != Convert.ToByte(value))
                {
                    Instance.devCfg.circleSync = Convert.ToByte(value);
                    OnPropertyChanged("MC_Sync");
                    newTaskID++;
                    // When sync is turned on, any open sub page of the circle view is closed
                    // through its "sub_close" command.
                    if (Instance.devCfg.circleSync == 1)
                    {
                        MixCircleViewModel.Instance.PageCmd.Execute("sub_close");
                    }
                }
            }
        }
        public int Bright
        {
            get
            {
                return Instance.devCfg.bright;
            }
            set
            {
                // The comparison is done on the int before the byte cast. For example, 256 against
                // a stored 0 counts as a change and stores 0.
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
        public bool MixButtomActived
        {
            get
            {
                // multiPlexConfig bit layout used by the properties below: bit 0 MixButtom, bit 1
                // MixTop, bit 2 MixEnter, bit 3 MixCircle, bit 4 MixEnterEntire, bit 5
                // WirelessSleep, bit 7 UsbSleep. None of them touches bit 6.
                if ((devCfg.multiPlexConfig & 0x01) != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig |= 0x01;
                    // The active flag is mirrored into the selected FastConn as 1 or 0, so the
                    // device record matches devCfg.
                    if (conn_index != -1)
                    {
                        fastConnList[conn_index].is_mb_actived = 1;
                    }
                }
                else
                {
                    devCfg.multiPlexConfig &= 0xFE;

                    if (conn_index != -1)
                    {
                        fastConnList[conn_index].is_mb_actived = 0;
                        // Turning the bottom section off also resets the device's light_sync_state
                        // to 0.
                        fastConnList[conn_index].light_sync_state = 0;
                    }
                }
                newTaskID++;
            }
        }
        public bool MixTopActived
        {
            get
            {
                if ((devCfg.multiPlexConfig & 0x02) != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig |= 0x02;
                }
                else
                {
                    devCfg.multiPlexConfig &= 0xFD;
                }
                newTaskID++;
            }
        }
        public bool MixEnterActived
        {
            get
            {
                if ((devCfg.multiPlexConfig & 0x04) != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig |= 0x04;
                }
                else
                {
                    devCfg.multiPlexConfig &= 0xFB;
                }
                newTaskID++;
            }
        }
        public bool MixEnterEntire
        {
            get
            {
                if ((devCfg.multiPlexConfig & 0x10) != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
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
                // Of the multiPlexConfig flags, only this one raises a property change. The others
                // only bump newTaskID.
                OnPropertyChanged("MixEnterEntire");
                newTaskID++;
            }
        }
        public bool MixCircleActived
        {
            get
            {
                if ((devCfg.multiPlexConfig & 0x08) != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig |= 0x08;
                }
                else
                {
                    devCfg.multiPlexConfig &= 0xF7;
                }
                newTaskID++;
            }
        }
        public bool WirelessSleep
        {
            get
            {
                if ((devCfg.multiPlexConfig & 0x20) != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig |= 0x20;
                }
                else
                {
                    devCfg.multiPlexConfig &= 0xDF;
                }
                newTaskID++;
            }
        }
        public bool UsbSleep
        {
            get
            {
                if ((devCfg.multiPlexConfig & 0x80) != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig |= 0x80;
                }
                else
                {
                    devCfg.multiPlexConfig &= 0x7F;
                }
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
        public byte SleepTime
        {
            get
            {
                // multiPlexConfig2 layout: low nibble SleepTime, bit 4 IsHighFPS, bit 5
                // ComboWakeUp, bit 6 IsWinLock, bit 7 CBKActived.
                return (byte)(devCfg.multiPlexConfig2 & 0x0F);
            }
            set
            {
                if ((byte)(devCfg.multiPlexConfig2 & 0x0F) != value)
                {
                    // Clears the low nibble, then ORs in the new value. Callers must keep value
                    // within 0 to 15, because 0x12, for example, would also set bit 4, which
                    // IsHighFPS reads.
                    devCfg.multiPlexConfig2 &= 0xF0;
                    devCfg.multiPlexConfig2 |= value;
                    Instance.newTaskID++;
                }
            }
        }
        public bool IsHighFPS
        {
            get
            {
                if ((devCfg.multiPlexConfig2 & 0x10) != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig2 |= 0x10;
                }
                else
                {
                    devCfg.multiPlexConfig2 &= 0xEF;
                }
                newTaskID++;
            }
        }
        public bool ComboWakeUp
        {
            get
            {
                if ((devCfg.multiPlexConfig2 & 0x20) != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig2 |= 0x20;
                }
                else
                {
                    devCfg.multiPlexConfig2 &= 0xDF;
                }
                newTaskID++;
            }
        }
        public bool IsWinLock
        {
            get
            {
                if ((devCfg.multiPlexConfig2 & 0x40) != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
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
                if ((devCfg.multiPlexConfig2 & 0x80) != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig2 |= 0x80;
                }
                else
                {
                    devCfg.multiPlexConfig2 &= 0x7F;
                }
                newTaskID++;
            }
        }
        public bool FnCtrlSwap
        {
            get
            {
                if ((devCfg.multiPlexConfig3 & 0x1) != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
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
        public bool NumLedReverse
        {
            get
            {
                if ((devCfg.multiPlexConfig3 & 0x2) != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (value)
                {
                    devCfg.multiPlexConfig3 |= 0x2;
                }
                else
                {
                    devCfg.multiPlexConfig3 &= 0xFD;
                }
                newTaskID++;
            }
        }
        private string _romVer;
        public string RomVer
        {
            get
            {
                // The getter prepends a fixed label to the stored text. The setter stores the raw
                // version string without the label.
                return "游戏版本:" + _romVer;
            }
            set
            {
                _romVer = value;
                OnPropertyChanged("RomVer");
            }
        }
        #endregion


        // Below: Funcs.


        #region Hid_Com

        public override bool LoadedCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Runs only when a device is selected. A stale index past the end of the list restarts
            // the application with a message.
            if (conn_index != -1)
            {
                if (conn_index > fastConnList.Count - 1)
                {
                    MainWindowViewModel.Restart("Attempt to read a non exist device in fastConnList!");
                }
                else if (fastConnList[conn_index].hidDev != null)
                {
                    // If the device is open, a save command is queued on its naviSendBuf before
                    // the page leaves.
                    NAVI_OFF_SAVE_CMD();
                }
            }
            if (tPage != null)
            {
                // Pairs with mre.Set in the OPEN command. oldTaskID is brought level with
                // newTaskID at the same time.
                mre.Reset();
                oldTaskID = newTaskID;
            }

            // Clears the selection and sends the main window back to its "connect" page.
            conn_index = -1;
            MainWindowViewModel.Instance.PageCmd.Execute("connect");
        }
        public void Hid_Disconnected(object sender, EventArgs e)
        {
            int i = -1;
            for (int index = 0; index < fastConnList.Count; index++)
            {
                // Matches the disconnecting UsbDevice to its entry by device path. The search
                // stops at the first match.
                if ((sender as USBLib.UsbDevice).DevPath == fastConnList[index].dev_path)
                {
                    i = index;
                    break;
                }
            }
            if (i != -1)
            {
                // Before the entry is removed, the device is dropped from the sync list and from
                // CommonMusic.
                SyncDeviceViewModel.Instance.SyncList_Remove(fastConnList[i].dev_path);
                CommonMusic.Instance.DisConnect(fastConnList[i]);
                fastConnList.RemoveAt(i);
            }
            // Keeps conn_index on the same device after removal. For example, with list [A, B, C]
            // and conn_index 2 (C), removing A at index 0 leaves conn_index at 1, which is still
            // C. Removing the selected device clears the page and shows the main page list.
            if (i == conn_index)
            {
                conn_index = -1;
                CurPage = null;
                IsEnabled = false;
                MainWindowViewModel.Instance.IsPageShow = true;
            }
            else if (i < conn_index)
            {
                conn_index--;
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            IsLoading = true;
            // Selects the entry whose path equals the path the main window just chose. If none
            // matches, conn_index keeps its previous value.
            for (int index = 0; index < fastConnList.Count; index++)
            {
                if (fastConnList[index].dev_path == MainWindowViewModel.Instance.newDevPath)
                {
                    conn_index = index;
                    break;
                }
            }
            // An index still at -1 or past the end restarts the application instead of indexing
            // the list.
            if (conn_index < 0 || conn_index > fastConnList.Count - 1)
            {
                MainWindowViewModel.Restart("Attempt to read a non exist device in fastConnList!");
            }
            // The UsbDevice is created only the first time this device is loaded. It takes the
            // window handle, the path and a value from column 3 of the Mix96 row of the main
            // window's device table. Received data goes to HidRcvProc and removal goes to
            // Hid_Disconnected.
            if (fastConnList[conn_index].hidDev == null)
            {
                bool isSuccess = false;
                fastConnList[conn_index].hidDev = new UsbDevice(MainWindowViewModel.Instance.mainHandle, MainWindowViewModel.Instance.newDevPath, MainWindowViewModel.Instance.CalvaTecSeries[(int)MainWindowViewModel.DEV_PID_INDEX.Mix96, 3],
                    new UsbDevice.DataRcvHandler(HidRcvProc), new EventHandler(Hid_Disconnected), out isSuccess);
                CommonMusic.Instance.Connect(fastConnList[conn_index]);
            }
            // Publishes the selected device to the main window before "open" queues the init
            // command on it.
            MainWindowViewModel.Instance.curUsbDev = fastConnList[conn_index].hidDev;
            this.PageCmd.Execute("open");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Maps the current page URI back to its command, so PageCmd_Execute can ignore a request
        /// for the page already shown. These strings must match the URIs created in PageCmd_Execute
        /// exactly.
        /// </summary>
        private NaviPageCMD StrToCmd(Uri uri)
        {
            if (uri == null)
            {
                return NaviPageCMD.NULL;
            }
            string s = uri.ToString();
            switch (s)
            {
                case "Pages/Keyboard[键盘]/FullKeyProg[按键编程].xaml":
                    return NaviPageCMD.KEY_PROG;
                case "Pages/Keyboard[键盘]/ComboKeyProg[组合键编程].xaml":
                    return NaviPageCMD.COMBO_KEY_PROG;
                case "Pages/MixButtom[漏断]/MixButtom[漏断].xaml":
                    return NaviPageCMD.MIX_BUTTOM;
                case "Pages/MixCircle[光圈]/MixCircle[光圈].xaml":
                    return NaviPageCMD.MIX_CIRCLE;
                case "Pages/MixEnter[全局]/MixEnter[全局].xaml":
                    return NaviPageCMD.MIX_ENTER;
                case "Pages/MixMove[动感灯条]/MixMove[动感灯条].xaml":
                    return NaviPageCMD.MIX_TOP;
                case "Pages/Settings/Settings.xaml":
                    return NaviPageCMD.SETTING;
                case "Pages/About.xaml":
                    return NaviPageCMD.ABOUT;
            }
            return NaviPageCMD.NULL;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parses the parameter case-insensitively, so "open" gives OPEN. An unknown name makes
            // Enum.Parse throw ArgumentException.
            NaviPageCMD cmd = (NaviPageCMD)Enum.Parse(typeof(NaviPageCMD), parameter as string, true);
            // A command equal to the page already shown does nothing. For example, a second
            // KEY_PROG while the key page is open is ignored.
            if (cmd != StrToCmd(CurPage))
            {
                switch (cmd)
                {
                    case NaviPageCMD.OPEN:
                        // Replaces the slot objects with fresh ones before the init handshake, so
                        // data from a previously opened device does not remain.
                        fullKeyProgM1 = new FullKeyProg();
                        fullKeyProgM2 = new FullKeyProg();
                        cbkProg = new ComboKeyProg();
                        mixEnter = new MixEnter();
                        // The page thread is created only on the first open. Later opens just
                        // resume it with mre.Set.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }

                        mre.Set();
                        IsEnabled = true;
                        IsHitTestVisible = true;

                        if (conn_index != -1)
                        {
                            // The device is put into INIT mode before INIT_START is queued.
                            fastConnList[conn_index].hidDev.ConnMode = UsbDevice.Mode.INIT;
                        }
                        else
                        {
                            MainWindowViewModel.Restart("Attempt to read a non exist device in fastConnList!");
                        }
                        INIT_SEND_CMD(INIT_CMD.INIT_START);//最后处理INIT_SEND_CMD，以免没有初始化好KeyProgStructs内容
                        break;
                    case NaviPageCMD.KEY_PROG:
                        // The sub view model's CurPage is nulled so that the section opens at its
                        // root page instead of a sub page left open earlier.
                        FullKeyProgViewModel.Instance.CurPage = null;
                        CurPage = new Uri("Pages/Keyboard[键盘]/FullKeyProg[按键编程].xaml", UriKind.Relative);
                        break;
                    case NaviPageCMD.COMBO_KEY_PROG:
                        FullKeyProgViewModel.Instance.CurPage = null;
                        CurPage = new Uri("Pages/Keyboard[键盘]/ComboKeyProg[组合键编程].xaml", UriKind.Relative);
                        break;
                    case NaviPageCMD.MIX_BUTTOM:
                        // Entering the bottom section resets the device's light_sync_state to 0.
                        fastConnList[conn_index].light_sync_state = 0;
                        MixButtomViewModel.Instance.CurPage = null;
                        CurPage = new Uri("Pages/MixButtom[漏断]/MixButtom[漏断].xaml", UriKind.Relative);
                        break;
                    case NaviPageCMD.MIX_TOP:
                        CurPage = new Uri("Pages/MixMove[动感灯条]/MixMove[动感灯条].xaml", UriKind.Relative);
                        break;
                    case NaviPageCMD.MIX_ENTER:
                        MixEnterViewModel.Instance.CurPage = null;
                        CurPage = new Uri("Pages/MixEnter[全局]/MixEnter[全局].xaml", UriKind.Relative);
                        break;
                    case NaviPageCMD.MIX_CIRCLE:
                        MixCircleViewModel.Instance.CurPage = null;
                        CurPage = new Uri("Pages/MixCircle[光圈]/MixCircle[光圈].xaml", UriKind.Relative);
                        break;
                    case NaviPageCMD.MIX_ATTACH:
                        break;
                    case NaviPageCMD.CLOSE:
                        // With no page shown, CLOSE leaves the navigation area and shows the main
                        // page list.
                        if (this.CurPage == null)
                        {
                            IsEnabled = false;
                            MainWindowViewModel.Instance.IsPageShow = true;
                            break;
                        }
                        string s = this.CurPage.ToString();
                        if (s == "Pages/MixButtom[漏断]/MixButtom[漏断].xaml")
                        {
                            // If a sub page is open in the bottom or circle section, CLOSE closes
                            // only that sub page and stays in the section. A second CLOSE then
                            // leaves.
                            if (MixButtomViewModel.Instance.CurPage != null)
                            {
                                MixButtomViewModel.Instance.PageCmd.Execute("sub_close");
                                break;
                            }
                            else
                            {
                                IsEnabled = false;
                                MainWindowViewModel.Instance.IsPageShow = true;
                                break;
                            }
                        }
                        else if (s == "Pages/MixCircle[光圈]/MixCircle[光圈].xaml")
                        {
                            if (MixCircleViewModel.Instance.CurPage != null)
                            {
                                MixCircleViewModel.Instance.PageCmd.Execute("sub_close");
                                break;
                            }
                            else
                            {
                                IsEnabled = false;
                                MainWindowViewModel.Instance.IsPageShow = true;
                                break;
                            }
                        }
                        else
                        {
                            IsEnabled = false;
                            MainWindowViewModel.Instance.IsPageShow = true;
                            break;
                        }
                    case NaviPageCMD.SETTING:
                        CurPage = new Uri("Pages/Settings/Settings.xaml", UriKind.Relative);
                        break;
                    case NaviPageCMD.ABOUT:
                        CurPage = new Uri("Pages/About.xaml", UriKind.Relative);
                        break;
                    case NaviPageCMD.FACTORY_RESET:
                        // After a factory reset or IAP command is queued, hit testing is turned
                        // off so the page ignores further clicks.
                        FactoryReset();
                        IsHitTestVisible = false;
                        break;
                    case NaviPageCMD.IAP_MODE:
                        Enter_IAP();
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
        #endregion








        #region Utils

        /// <summary>
        /// Fills three bytes of the current sendBuf slot: report id 8, a zero byte and the init
        /// command. The write index then wraps modulo 512, so slot 511 is followed by slot 0. The
        /// other bytes in the slot keep whatever they held before.
        /// </summary>
        private void INIT_SEND_CMD(INIT_CMD cmd)
        {
            if (conn_index != -1)
            {
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = 0;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Slot identifiers for the saved files. Patch and MemToBinFile map only some of them to
        /// cache file names.
        /// </summary>
        public enum MEM_NUM : int
        {
            //0-15 key M1-M16
            KEY_M1 = 0x00,
            KEY_M2 = 0x01,
            ME_M1 = 0x10,
            MT_M1 = 0x20,
            MB_ASSOCIATE_M1 = 0x30,
            CBK_M1 = 0x40,
        }
        /// <summary>
        /// Returns true when the local cache cannot be used and the data must be fetched. It
        /// returns false after loading the cached file into the matching field. Only KEY_M1,
        /// KEY_M2, ME_M1 and CBK_M1 are accepted; any other slot shows a message and exits.
        /// </summary>
        private bool Patch(MEM_NUM num, uint v)
        {
            if (DevDataPath == null)
            {
                MessageBox.Show("Invalid CalvatecSeries Device Path!");
                Environment.Exit(0);
            }
            string full = null;
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    full = DevDataPath + @"\KeyM1.bin";
                    break;
                case MEM_NUM.KEY_M2:
                    full = DevDataPath + @"\KeyM2.bin";
                    break;
                case MEM_NUM.ME_M1:
                    full = DevDataPath + @"\MeM1.bin";
                    break;
                case MEM_NUM.CBK_M1:
                    full = DevDataPath + @"\CbkM1.bin";
                    break;
                default:
                    MessageBox.Show("Invalid Patch!");
                    Environment.Exit(0);
                    break;
            }
            bool ret = true;


            // A missing cache directory is created, and the result counts as a miss.
            if (!Directory.Exists(DevDataPath))
            {
                ret = false;
                Directory.CreateDirectory(DevDataPath);
            }

            uint bufUid = 0;
            IFormatter formatter = new BinaryFormatter();
            if (!File.Exists(full))
            {
                ret = false;
            }
            else
            {
                // The file's value from Adler32_R is compared with v. When the file is absent,
                // bufUid stays 0 and the result is already a miss.
                bufUid = Adler32_R.GetAlder32_ValueFromProgFile(full);
            }
            if (bufUid != v)
            {
                ret = false;
            }
            if (ret == false)
            {
                return true;//true must patch
            }

            

            // FileShare.None keeps other readers and writers off the file while it is being
            // deserialized.
            Stream stream = new FileStream(full, FileMode.Open, FileAccess.Read, FileShare.None);
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    fullKeyProgM1 = (FullKeyProg)formatter.Deserialize(stream);
                    break;
                case MEM_NUM.KEY_M2:
                    fullKeyProgM2 = (FullKeyProg)formatter.Deserialize(stream);
                    break;
                case MEM_NUM.ME_M1:
                    mixEnter = (MixEnter)formatter.Deserialize(stream);
                    break;
                case MEM_NUM.CBK_M1:
                    cbkProg = (ComboKeyProg)formatter.Deserialize(stream);
                    break;
                default:
                    break;
            }
            
            stream.Close();
            return false;

        }

        public void MemToBinFile(MEM_NUM num, bool is_export, string full_name)
        {
            string full = null;
            // In export mode the caller's path is used for any slot. Otherwise the slot picks a
            // file under DevDataPath, and MT_M1 has no cache name, so it reaches the exit branch.
            if (is_export == true)
            {
                if (full_name == null)
                {
                    MessageBox.Show("MemToBinFile : Invalid export full name!");
                    return;
                }
                full = full_name;
            }
            else
            {
                if (DevDataPath == null)
                {
                    MessageBox.Show("MemToBinFile : Invalid CalvatecSeries Device Path!");
                    Environment.Exit(0);
                }
                if (!Directory.Exists(DevDataPath))
                {
                    Directory.CreateDirectory(DevDataPath);
                }

                switch (num)
                {
                    case MEM_NUM.KEY_M1:
                        full = DevDataPath + @"\KeyM1.bin";
                        break;
                    case MEM_NUM.KEY_M2:
                        full = DevDataPath + @"\KeyM2.bin";
                        break;
                    case MEM_NUM.CBK_M1:
                        full = DevDataPath + @"\CbkM1.bin";
                        break;
                    case MEM_NUM.ME_M1:
                        full = DevDataPath + @"\MeM1.bin";
                        break;
                    case MEM_NUM.MB_ASSOCIATE_M1:
                        full = DevDataPath + @"\Mc_Asso_M1.bin";
                        break;
                    default:
                        MessageBox.Show("MemToBinFile : Invalid Mem num!");
                        Environment.Exit(0);
                        break;
                }
            }
            if (full == null)
            {
                MessageBox.Show("找不到路径，配置保存失败！");
                return;
            }
            IFormatter formatter = new BinaryFormatter();
            // FileMode.Create truncates an existing file before writing.
            Stream stream = new FileStream(full, FileMode.Create, FileAccess.Write, FileShare.None);
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    // Each slot is stamped with a fixed uid before it is serialized. BinFileToMem
                    // rejects files whose uid differs from the constant for that slot.
                    fullKeyProgM1.uid = (uint)0x20610001;
                    formatter.Serialize(stream, fullKeyProgM1);
                    break;
                case MEM_NUM.KEY_M2:
                    fullKeyProgM2.uid = (uint)0x20610001;
                    formatter.Serialize(stream, fullKeyProgM2);
                    break;
                case MEM_NUM.CBK_M1:
                    cbkProg.uid = (uint)0x20610005;
                    formatter.Serialize(stream, cbkProg);
                    break;
                case MEM_NUM.ME_M1:
                    mixEnter.uid = (uint)0x20610002;
                    formatter.Serialize(stream, mixEnter);
                    break;
                case MEM_NUM.MT_M1:
                    mtIO.uid = (uint)0x20610003;
                    // The led grid is allocated on first use and then filled from mixTop: 18 rows
                    // of 6 entries, 108 elements in total.
                    if (mtIO.led == null)
                    {
                        mtIO.led = new MT_Led[18, 6];
                    }
                    for (int i = 0; i < 18; i++)
                    {
                        for (int j = 0; j < 6; j++)
                        {
                            mtIO.led[i, j] = mixTop.led[i, j];
                        }
                    }
                    formatter.Serialize(stream, mtIO);
                    break;
                case MEM_NUM.MB_ASSOCIATE_M1:
                    // The association list of the selected FastConn is rebuilt from
                    // MB_AssociateViewModel's AssociateList before serializing. This requires
                    // conn_index to refer to a valid entry.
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
                    fastConnList[conn_index].associateIO.uid = (uint)0x20610004;
                    formatter.Serialize(stream, fastConnList[conn_index].associateIO);
                    break;
                default:
                    break;
            }
            stream.Close();
            return;
        }

        public bool BinFileToMem(MEM_NUM num, string full_name)
        {
            if (full_name == null)
            {
                MessageBox.Show("请选择导入目录！");
                return false;
            }
            IFormatter formatter = new BinaryFormatter();
            // Type resolution during import goes through ImportBinder.
            formatter.Binder = new ImportBinder();
            if (!File.Exists(full_name))
            {
                return false;
            }
            Stream stream = new FileStream(full_name, FileMode.Open, FileAccess.Read, FileShare.None);

            // First pass: deserializes into a scratch field and checks the uid, so a wrong or
            // foreign file leaves the live fields unchanged. Slots not listed here skip validation
            // and loading, and the method returns true.
            if (num == MEM_NUM.KEY_M1 || num == MEM_NUM.KEY_M2)
            {
                try { importKeyprog = (FullKeyProg)formatter.Deserialize(stream); }
                catch { MessageBox.Show("导入失败, 文件格式不正确！"); return false; }
                if (importKeyprog.uid != 0x20610001)
                {
                    MessageBox.Show("导入失败, 文件格式不正确或与本设备不匹配！");
                    return false;
                }
            }
            else if (num == MEM_NUM.CBK_M1)
            {
                try { importCBKProg = (ComboKeyProg)formatter.Deserialize(stream); }
                catch { MessageBox.Show("导入失败, 文件格式不正确！"); return false; }
                if (importCBKProg.uid != 0x20610005)
                {
                    MessageBox.Show("导入失败, 文件格式不正确或与本设备不匹配！");
                    return false;
                }
            }
            else if (num == MEM_NUM.ME_M1)
            {
                try { importMixEnter = (MixEnter)formatter.Deserialize(stream); }
                catch { MessageBox.Show("导入失败, 文件格式不正确！"); return false; }
                if (importMixEnter.uid != 0x20610002)
                {
                    MessageBox.Show("导入失败, 文件格式不正确或与本设备不匹配！");
                    return false;
                }
            }
            else if (num == MEM_NUM.MT_M1)
            {
                try { mtIO = (MixTopIO)formatter.Deserialize(stream); }
                catch { MessageBox.Show("导入失败, 文件格式不正确！"); return false; }
                if (mtIO.uid != 0x20610003)
                {
                    MessageBox.Show("导入失败, 文件格式不正确或与本设备不匹配！");
                    return false;
                }
            }


            stream.Close();
            // Second pass: the file is reopened from the start and deserialized into the live
            // field. This gives a separate object from the one checked in the first pass.
            stream = new FileStream(full_name, FileMode.Open, FileAccess.Read, FileShare.None);
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    fullKeyProgM1 = (FullKeyProg)formatter.Deserialize(stream);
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
                case MEM_NUM.MT_M1:
                    mtIO = (MixTopIO)formatter.Deserialize(stream);
                    // Copies the imported 18 x 6 grid back into mixTop.led element by element.
                    for(int i=0;i<18;i++)
                    {
                        for (int j = 0; j < 6; j++)
                        {
                            mixTop.led[i, j] = mtIO.led[i, j];
                        }
                    }
                    break;
                default:
                    break;
            }
            stream.Close();
            return true;
        }

        public bool BinFileToAssociate(string fullPath, int _conn_index)
        {
            if (fullPath == null)
            {
                MessageBox.Show("请选择导入目录！");
                return false;
            }
            IFormatter formatter = new BinaryFormatter();
            formatter.Binder = new ImportBinder();
            if (!File.Exists(fullPath))
            {
                return false;
            }
            Stream stream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.None);

            // The file is deserialized into the FastConn at the given index only when that index
            // is within the list.
            if (_conn_index < fastConnList.Count)
            {
                fastConnList[_conn_index].associateIO = (FastConn.AssociateIO)formatter.Deserialize(stream);
            }
            stream.Close();
            // A file without a list gets an empty one, and AssociateList is then left as it was.
            if (fastConnList[_conn_index].associateIO.list == null)
            {
                fastConnList[_conn_index].associateIO.list = new ObservableCollection<MixButtomAssociate>();
            }
            else
            {
                // AssociateList is replaced on the UI thread through the dispatcher, so the change
                // to the bound collection happens where the UI reads it.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MB_AssociateViewModel.Instance.AssociateList.Clear();
                    foreach (MixButtomAssociate item in fastConnList[_conn_index].associateIO.list)
                    {
                        MB_AssociateViewModel.Instance.AssociateList.Add(item);
                    }
                });
            }
            return true;
        }
        private void AssociateList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }
        #endregion
        #region SystemCmd

        public override void PageThread_Proc()
        {
            if (conn_index != -1)
            {
                // Fills one slot of the 8-slot naviSendBuf ring with the full configuration. The
                // bytes are written out of index order, but all of them are set before writeAddr
                // advances.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;//reportID
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 2;//cmd naviSendBuf with multi-fastConns
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 2] = devCfg.devPlexConfig;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 9] = devCfg.keyDelay;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 3] = devCfg.keyMemNum;//return current mem num for consume indication.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 4] = devCfg.bright;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 5] = devCfg.light_mode;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 8] = devCfg.multiPlexConfig;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 16] = devCfg.multiPlexConfig2;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 17] = devCfg.multiPlexConfig3;
                // 16-bit speeds are split low byte first. For example, meArgbSpeed 0x0123 gives
                // byte 10 = 0x23 and byte 11 = 0x01.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 10] = (byte)devCfg.meArgbSpeed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 11] = (byte)(devCfg.meArgbSpeed >> 8);
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 12] = (byte)devCfg.meSpreadSpeed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 13] = (byte)(devCfg.meSpreadSpeed >> 8);
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 14] = devCfg.mtBreathSpeed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 15] = devCfg.mtGradientSpeed;

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 6] = devCfg.circleBright;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 7] = devCfg.circleSync;
                // The index must advance only after the slot is complete. Advancing earlier would
                // send the later bytes to the next slot. The index wraps modulo 8, so slot 7 is
                // followed by slot 0.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }
        public void NAVI_OFF_SAVE_CMD()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;//reportID
                // Header-only report with command byte 0xf2 on naviSendBuf. The remaining bytes of
                // the slot are not rewritten.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xf2;//cmd naviSendBuf with multi-fastConns     
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }
        private void FactoryReset()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;//reportID
                // Header-only report with command byte 0xcc, queued on the same 8-slot ring.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xcc;//cmd naviSendBuf with multi-fastConns
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }
        private void Enter_IAP()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;//reportID
                // Header-only report with command byte 0xdd, queued on the same 8-slot ring.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xdd;//cmd naviSendBuf with multi-fastConns
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }
        /// <summary>
        /// Queues a report on the 512-slot sendBuf ring, which is separate from naviSendBuf. It
        /// carries the command, the si byte and a 32-bit value low byte first; for example, data
        /// 0x11223344 gives bytes 3 to 6 = 44 33 22 11.
        /// </summary>
        private void MASTER_CMD_SEND(MASTER_CMD cmd, byte si, uint data)
        {
            if (conn_index != -1)
            {
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 8;//reportID
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)cmd;//cmd
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = si;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)data;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(data >> 8);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(data >> 16);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(data >> 24);

                fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        private void C_FKPBtn_Click()
        {
            // Passes the current key memory number to the key page as decimal text. For example,
            // keyMemNum 1 becomes "1".
            FullKeyProgViewModel.Instance.MemCmd_Execute(devCfg.keyMemNum.ToString());
        }

        #endregion

    }
}
