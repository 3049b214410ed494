/*
 * Keeps one shared view model for this keyboard's navigation screen. It tracks the connected
 * devices in fastConnList, with conn_index selecting the one being worked on, and exposes that
 * device's settings as bound properties over the devCfg structure. Setters mostly flip bits in
 * devCfg and bump newTaskID, and PageThread_Proc packs all of devCfg into a fixed-offset frame in
 * the selected device's naviSendBuf ring; one-shot commands are queued the same way through
 * naviSendBuf or sendBuf. LoadedCmd_Execute opens the HID device and issues OPEN, which resets the
 * edit buffers, starts or resumes the page thread and queues the init command, while
 * UnloadedCmd_Execute queues a save, pauses the thread and navigates back. Key banks, combo keys,
 * Mix Enter, Mix Top LEDs, button associations and EQ gains are saved and loaded with
 * BinaryFormatter, each stamped with a uid that imports check before the live data is replaced.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Collections.Specialized;

namespace RenraDex.Keyboard.M64F
{
    public partial class NavigationViewModel:Helpers.ViewModelBase
    {
        private static NavigationViewModel _instance;

        public G24_Config g24;

        /// <summary>
        /// Device configuration that the bound properties read and write, partly as whole bytes and
        /// partly as single bit flags; PageThread_Proc copies every field into the outgoing config
        /// frame.
        /// </summary>
        public DevCfg devCfg;
        public LightCfg lightCfg;

        private FullKeyProgStruct fullkeyProg;
        /// <summary>
        /// Working key layout; BinFileToMem points it at whichever of the M1 or M2 banks was just
        /// imported.
        /// </summary>
        public FullKeyProg fullKeyProg;
        public FullKeyProg fullKeyProgM1;
        public FullKeyProg fullKeyProgM2;

        private CBKProgStruct cbkprog;
        public ComboKeyProg cbkProg;

        private MixEnterStruct mixenter;
        public MixEnter mixEnter;

        /// <summary>
        /// Holders used only by the first, validating pass of BinFileToMem, so a file with the
        /// wrong uid never reaches the live fields.
        /// </summary>
        public FullKeyProg importKeyprog;
        public ComboKeyProg importCBKProg;
        public MixEnter importMixEnter;

        public MixButtom mixButtom;
        public MixCircle mixCircle;
        
        public MixTop mixTop;

        private CBKProgStruct111 cbkprog111;

        private string devInfo;
        /// <summary>
        /// Folder that the internal save and load methods join with each type's M1_Path or M2_Path;
        /// while it is null those methods show a message and exit the process.
        /// </summary>
        private string mem_path;

        private bool stateFlag1;
        private bool stateFlag2;
        private bool stateFlag3;
        private bool stateFlag4;

        /// <summary>
        /// Selects which structure and file a save or load method handles; each method supports
        /// only some of these values and sends the rest to its default branch.
        /// </summary>
        public enum MEM_NUM
        {
            KEY_M1 = 0,
            KEY_M2 = 1,
            ME_M1 = 16,
            MT_M1 = 0x20,
            MB_ASSOCIATE_M1 = 0x30,
            CBK_M1 = 0x40,
            EQ_GAIN = 0x80,
        }

        /// <summary>
        /// Raw memory copy from the C runtime for unsafe pointer use; count is a byte count.
        /// </summary>
        [DllImport("msvcrt.dll", EntryPoint = "memcpy", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void memcpy(void* dst, void* src, Int32 count);

        /// <summary>
        /// Creates the shared instance lazily on the first read; the setter can replace it, after
        /// which every read returns the stored object.
        /// </summary>
        public static NavigationViewModel Instance
        {
            get
            {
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
        /// Scratch buffer of 16 * 1024 + 0x2000 = 24576 bytes.
        /// </summary>
        private byte[] mem_buff = new byte[16 * 1024 + 0x2000];
        public layer_key_t[] layer_key = new layer_key_t[4];

        /// <summary>
        /// Serializable carrier for the Mix Top LED grid: MemToBinFile copies mixTop.led into it
        /// before writing and BinFileToMem copies it back after reading, always over 14 by 5
        /// entries.
        /// </summary>
        private MixTopIO MtTmpIO = new MixTopIO();

        /// <summary>
        /// EQ gains written by EqGainToBinFile and read by BinFileToEqGain; both fill in default
        /// arrays when the gain table or main gains are missing.
        /// </summary>
        public EqGainData eqGainData = new EqGainData();

        /// <summary>
        /// Connected devices, each carrying its HID handle, path and per-device state; conn_index
        /// picks the entry this page works on and -1 means none is selected.
        /// </summary>
        public List <FastConn> fastConnList = new List<FastConn>();
        public int conn_index = -1;

        private uint[,] gundam_id_str ={ 
                                         {0x0070004a, 0x34375110, 0x31393434 },
                                         {0x0065004b, 0x34375110, 0x31393434 },
                                         {0x006a004b, 0x34375110, 0x31393434 }
                                      };

        private byte[] recvTemp = new byte[10];

        public NavigationViewModel()
        {
        }

        /// <summary>
        /// With several devices the answer comes from the selected one, or false when none is
        /// selected; with exactly one device that device answers even while conn_index is -1; with
        /// no devices the result is false.
        /// </summary>
        public bool IsBG64M
        {
            get
            {
                if(fastConnList.Count>1)
                {
                    if(conn_index!=-1)
                    {
                        return fastConnList[conn_index].is_3mode;
                    }
                }
                else if(fastConnList.Count==1)
                {
                    return fastConnList[0].is_3mode;
                }
                return false;
            }
        }

        private bool _isFnPressed = false;
        public bool IsFnPressed
        {
            get { return _isFnPressed; }
            set
            {
                _isFnPressed = value;
                OnPropertyChanged("IsFnPressed");
            }
        }

        private bool _isLoading = false;
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                _isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }

        private bool _isFirstLoad = true;
        public bool IsFirstLoad
        {
            get
            {
                return _isFirstLoad;
            }

            set
            {
                _isFirstLoad = value;
                OnPropertyChanged("IsFirstLoad");
            }
        }

        /// <summary>
        /// Cleared after the factory reset and IAP mode commands so the page stops taking mouse
        /// input, and set again by OPEN.
        /// </summary>
        private bool _isHitTestVisible;
        public bool IsHitTestVisible
        {
            get { return _isHitTestVisible; }
            set
            {
                _isHitTestVisible = value;
                OnPropertyChanged("IsHitTestVisible");
            }
        }

        /// <summary>
        /// 按键延时
        /// </summary>
        public byte KeyDelay
        {
            // Stores only a real change, then notifies the view and bumps newTaskID, leaving it
            // different from the oldTaskID that UnloadedCmd_Execute later syncs it to.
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

        /// <summary>
        /// Unlike most settings here, this setter does not bump newTaskID and notifies even when
        /// the value is unchanged.
        /// </summary>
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
        /// USB mode is the low three bits equal to 5: 0x0D &amp; 0x07 = 5 gives true, while 0x0E
        /// &amp; 0x07 = 6 gives false.
        /// </summary>
        public bool IsUsbMode
        {
            get
            {
                if((devCfg.devPlexConfig & 0x07)==0x05)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Bit 0x08 counts only outside USB mode: 0x0D is USB mode, so the result is false although
        /// bit 3 is set, while 0x0C has low bits 4 and bit 3 set, so true.
        /// </summary>
        public bool IsLowPower
        {
            get
            {
                if(IsUsbMode==false)
                {
                    if((devCfg.devPlexConfig & 0x08)==0x08)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// MB_Mode
        /// </summary>
        public int MB_Mode
        {
            // Stores the mode in the shared mixButtom structure and, when a device is selected,
            // also in that device's mb_mode, so each connection keeps its own value; it notifies
            // on every write and does not bump newTaskID.
            get
            {
                return Instance.mixButtom.mode;
            }
            set
            {
                Instance.mixButtom.mode = (byte)value;
                if(conn_index!=-1)
                {
                    fastConnList[conn_index].mb_mode = (byte)value;
                }
                OnPropertyChanged("MB_Mode");
            }
        }

        /// <summary>
        /// MC_Mode
        /// </summary>
        public int MC_Mode
        {
            // Stores and notifies only on a change; the int is cast to a byte when stored.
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

        public Boolean MC_Sync
        {
            // circleSync is a byte read as true for any nonzero value; switching sync on also
            // closes any open Mix Circle sub-page by sending SUB_CLOSE to that view model.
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
                        MixCircleViewModel.Instance.PageCmd.Execute("SUB_CLOSE");
                    }
                }
            }
        }

        /// <summary>
        /// 亮度
        /// </summary>
        public int Bright
        {
            // A change is stored as a byte and bumps newTaskID but raises no change notification,
            // so views bound to Bright are not told by this setter.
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
        /// 光效
        /// </summary>
        public byte LightMode
        {
            // Same pattern as Bright: stored and counted in newTaskID only when it differs, with
            // no change notification.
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

        public Boolean MixButtomActived
        {
            // Bit 0x01 of multiPlexConfig. Enabling records is_mb_actived on the selected device;
            // disabling clears it and also resets that device's light_sync_state. Every write
            // bumps newTaskID, even one that leaves the bit as it was.
            get
            {
                if ((devCfg.multiPlexConfig & 0x01) != 0)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig = (byte)(devCfg.multiPlexConfig | 0x01);
                    if(conn_index!=-1)
                    {
                        fastConnList[conn_index].is_mb_actived = 1;
                    }
                }
                else
                {
                    devCfg.multiPlexConfig = (byte)(devCfg.multiPlexConfig & 0xfe);
                    if (conn_index != -1)
                    {
                        fastConnList[conn_index].is_mb_actived = 0;
                        fastConnList[conn_index].light_sync_state = 0;
                    }
                }
                newTaskID++;
            }
        }

        public Boolean MixTopActived
        {
            // Bit 0x02 of multiPlexConfig, set with OR and cleared with the mask 0xfd so the other
            // bits survive, for example 0x07 becomes 0x05.
            get
            {
                if ((devCfg.multiPlexConfig & 0x02) != 0)
                {
                    return true;
                }
                return false;                
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig = (byte)(devCfg.multiPlexConfig | 0x02);
                }
                else
                {
                    devCfg.multiPlexConfig = (byte)(devCfg.multiPlexConfig & 0xfd);
                }
                newTaskID++;
            }
        }

        public Boolean MixEnterActived
        {
            // Bit 0x04 of multiPlexConfig, cleared with 0xfb.
            get
            {
                if ((devCfg.multiPlexConfig & 0x04) != 0)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig = (byte)(devCfg.multiPlexConfig | 0x04);
                }
                else
                {
                    devCfg.multiPlexConfig = (byte)(devCfg.multiPlexConfig & 0xfb);
                }
                newTaskID++;
            }
        }

        public Boolean MixEnterEntire
        {
            // Bit 0x10 of multiPlexConfig; unlike the neighbouring flags, its setter also raises a
            // change notification.
            get
            {
                if ((devCfg.multiPlexConfig & 0x10) != 0)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig = (byte)(devCfg.multiPlexConfig | 0x10);
                }
                else
                {
                    devCfg.multiPlexConfig = (byte)(devCfg.multiPlexConfig & 0xef);
                }
                OnPropertyChanged("MixEnterEntire");
                newTaskID++;
            }
        }

        public Boolean MixCircleActived
        {
            // Bit 0x08 of multiPlexConfig, cleared with 0xf7.
            get
            {
                if ((devCfg.multiPlexConfig & 0x08) != 0)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig = (byte)(devCfg.multiPlexConfig | 0x08);
                }
                else
                {
                    devCfg.multiPlexConfig = (byte)(devCfg.multiPlexConfig & 0xf7);
                }
                newTaskID++;
            }
        }

        #region MyRegion

        public Boolean WirelessSleep
        {
            // Bit 0x20 of multiPlexConfig, cleared with 0xdf.
            get
            {
                if ((devCfg.multiPlexConfig & 0x20) != 0)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig = (byte)(devCfg.multiPlexConfig | 0x20);
                }
                else
                {
                    devCfg.multiPlexConfig = (byte)(devCfg.multiPlexConfig & 0xdf);
                }
                newTaskID++;
            }
        }

        /// <summary>
        /// 不亮灯时电量限制
        /// </summary>
        public Boolean PowerLimit
        {
            // Bit 0x80 of multiPlexConfig, cleared with 0x7f.
            get
            {
                if ((devCfg.multiPlexConfig & 0x80) != 0)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig = (byte)(devCfg.multiPlexConfig | 0x80);
                }
                else
                {
                    devCfg.multiPlexConfig = (byte)(devCfg.multiPlexConfig & 0x07f);
                }
                newTaskID++;
            }
        }
        #endregion

        public byte MixCircleBright
        {
            // Stored and counted in newTaskID only on a change; PageThread_Proc sends it at offset
            // 6 of the config frame.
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
        /// 休眠时间
        /// </summary>
        public byte SleepTime
        {
            get
            {
                // Sleep time is the low nibble of multiPlexConfig2, 0 to 15, with flag bits above
                // it. The setter clears the nibble and ORs the value in: 0x35 with value 7 becomes
                // 0x30 and then 0x37. Bits of value above the nibble would be ORed into the flag
                // bits, so only 0 to 15 leaves the flags unchanged.
                return (byte)(devCfg.multiPlexConfig2 & 0x0f);
            }
            set
            {
                if ((byte)(devCfg.multiPlexConfig2 & 0x0f) != value)
                {
                    devCfg.multiPlexConfig2 = (byte)(devCfg.multiPlexConfig2 & 0xf0);
                    devCfg.multiPlexConfig2 = (byte)(devCfg.multiPlexConfig2 | value);
                    Instance.newTaskID++;
                }
            }
        }

        public Boolean IsHighFPS
        {
            // Bit 0x10 of multiPlexConfig2, just above the sleep-time nibble, cleared with 0xef.
            get
            {
                if ((devCfg.multiPlexConfig2 & 0x10) != 0)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig2 = (byte)(devCfg.multiPlexConfig2 | 0x10);
                }
                else
                {
                    devCfg.multiPlexConfig2 = (byte)(devCfg.multiPlexConfig2 & 0xef);
                }
                newTaskID++;
            }
        }

        public Boolean ComboWakeUp
        {
            // Bit 0x20 of multiPlexConfig2, cleared with 0xdf.
            get
            {
                if ((devCfg.multiPlexConfig2 & 0x20) != 0)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig2 = (byte)(devCfg.multiPlexConfig2 | 0x20);
                }
                else
                {
                    devCfg.multiPlexConfig2 = (byte)(devCfg.multiPlexConfig2 & 0xdf);
                }
                newTaskID++;
            }
        }

        public Boolean IsWinLock
        {
            // Bit 0x40 of multiPlexConfig2, cleared with 0xbf.
            get
            {
                if ((devCfg.multiPlexConfig2 & 0x40) != 0)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig2 = (byte)(devCfg.multiPlexConfig2 | 0x40);
                }
                else
                {
                    devCfg.multiPlexConfig2 = (byte)(devCfg.multiPlexConfig2 & 0xbf);
                }
                newTaskID++;
            }
        }

        public Boolean CBKActived
        {
            // Bit 0x80 of multiPlexConfig2, cleared with 0x7f, so the sleep nibble and the other
            // flags survive.
            get
            {
                if ((devCfg.multiPlexConfig2 & 0x80) != 0)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig2 = (byte)(devCfg.multiPlexConfig2 | 0x80);
                }
                else
                {
                    devCfg.multiPlexConfig2 = (byte)(devCfg.multiPlexConfig2 & 0x7f);
                }
                newTaskID++;
            }
        }

        public Boolean FnAltSwap
        {
            // Bit 0x01 of multiPlexConfig3, cleared with 0xfe.
            get
            {
                if ((devCfg.multiPlexConfig3 & 0x01) != 0)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig3 = (byte)(devCfg.multiPlexConfig3 | 0x01);
                }
                else
                {
                    devCfg.multiPlexConfig3 = (byte)(devCfg.multiPlexConfig3 & 0xfe);
                }
                newTaskID++;
            }
        }

        public Boolean AutoLightOff
        {
            // Bit 0x04 of multiPlexConfig3, cleared with 0xfb.
            get
            {
                if ((devCfg.multiPlexConfig3 & 0x04) != 0)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig3 = (byte)(devCfg.multiPlexConfig3 | 0x04);
                }
                else
                {
                    devCfg.multiPlexConfig3 = (byte)(devCfg.multiPlexConfig3 & 0xfb);
                }
                newTaskID++;
            }
        }
      

        private string _romVer;
        public string RomVer
        {
            // The model label is chosen by IsBG64M on every read and only the bare version is
            // stored, so the shown text follows whichever device is selected.
            get
            {
                if (IsBG64M)
                {
                    return "BG64MF 版本：V" + _romVer;
                }
                return "BG64F 版本：V" + _romVer;
            }
            set
            {
                _romVer = value;
                OnPropertyChanged("RomVer");
            }
        }

        public override bool LoadedCmd_CanExecute(Object parameter)
        {
            return true;
        }

        public override void UnloadedCmd_Execute(Object parameter)
        {
            // A stale index past the end of the list restarts the application; otherwise a device
            // with an open HID handle gets a save command queued before the page goes away.
            if (conn_index != -1)
            {
                if (conn_index > fastConnList.Count - 1)
                {
                    MainWindowViewModel.Restart("NAV1");
                }
                else if (fastConnList[conn_index].hidDev != null)
                {
                    NAVI_OFF_SAVE_CMD();
                }
            }

            // When the page thread exists, it is paused by resetting mre and the two task counters
            // are made equal again.
            if (tPage != null)
            {
                mre.Reset();
                oldTaskID = newTaskID;
            }

            // The selection is cleared only after the save above, so that command still reaches
            // the device that was open.
            conn_index = -1;
            MainWindowViewModel.Instance.PageCmd.Execute("BACK");
        }

        public void Hid_Disconnected(object sender, EventArgs e)
        {

            int index = -1;

            // Finds the entry whose dev_path equals the sender's DevPath; the sender is cast to
            // USBLib.UsbDevice.
            for(int i=0;i<fastConnList.Count;i++)
            {
                if((sender as USBLib.UsbDevice).DevPath==fastConnList[i].dev_path)
                {
                    index = i;
                    break;
                }
            }

            // Before the entry leaves the list, its device is dropped from the light sync list and
            // disconnected from CommonMusic, both of which are handed the entry itself.
            if(index!=-1)
            {
                LightSync.SyncDeviceViewModel.Instance.SyncList_Remove(fastConnList[index].dev_path);

                CommonMusic.Instance.DisConnect(fastConnList[index]);

                fastConnList.RemoveAt(index);
            }

            // Keeps conn_index on the same device. If the selected one left, the selection and
            // page are cleared and the main page is shown; if an earlier entry left, the index
            // moves down by one, so selection 2 becomes 1 after entry 0 is removed. When nothing
            // matched and nothing was selected, both values are -1 and the clearing branch runs.
            if (index == conn_index)
            {                
                conn_index = -1;
                CurPage = null;
                IsEnabled = false;
                MainWindowViewModel.Instance.IsPageShow = true;
            }
            else if (index < conn_index)
            {
                conn_index--;
            }
        }

        public override void LoadedCmd_Execute(Object parameter)
        {
            // Sets IsLoading at the start of the load.
            IsLoading = true;

            // Selects the device whose path the main window put in newDevPath; if none matches,
            // conn_index keeps its previous value.
            for (int i = 0; i < fastConnList.Count; i++)
            {
                if (fastConnList[i].dev_path == MainWindowViewModel.Instance.newDevPath)
                {
                    conn_index = i;
                    break;
                }
            }

            // An index outside the list restarts the application.
            if (conn_index < 0 || conn_index > fastConnList.Count - 1)
            {
                MainWindowViewModel.Restart("NAV2");
            }

            // The HID connection is opened once per device and reused on later visits; received
            // data goes to HidRcvProc and removal to Hid_Disconnected.
            if (fastConnList[conn_index].hidDev == null)
            {
                Boolean opened = false;

                fastConnList[conn_index].hidDev = new USBLib.UsbDevice(MainWindowViewModel.Instance.mainHandle,
                                                                   MainWindowViewModel.Instance.newDevPath,
                                                                   MainWindowViewModel.Instance.CalvaTecSeries[(int)MainWindowViewModel.DEV_PID_INDEX.M64F, 3],
                                                                   new USBLib.UsbDevice.DataRcvHandler(HidRcvProc),
                                                                   new System.EventHandler(Hid_Disconnected),
                                                                   out opened);
                // CommonMusic is connected only when the HID device is first created, the
                // counterpart of the DisConnect call in Hid_Disconnected.
                CommonMusic.Instance.Connect(fastConnList[conn_index]);
            }

            // Makes the selected device the main window's current USB device before OPEN runs.
            MainWindowViewModel.Instance.curUsbDev = fastConnList[conn_index].hidDev;

            PageCmd.Execute("OPEN");
        }

        public override Boolean PageCmd_CanExecute(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Maps the current page URI back to its command by exact relative-path text. A null URI or
        /// any other path gives NULL, so OPEN, CLOSE and the other commands without a page are
        /// never treated as already shown.
        /// </summary>
        private NaviPageCMD GetCurrentNaviPageCMD(Uri url)
        {
            if(url==null)
            {
                return NaviPageCMD.NULL;
            }
            string cmd = url.ToString();

            switch(cmd)
            {
                case "Page/NaviKeyProg/NavigationPage.xaml":
                    return NaviPageCMD.KEY_PROG;
                case "Page/NaviCBKProg/CBKPage.xaml":
                    return NaviPageCMD.COMBO_KEY_PROG;
                case "Page/NaviMB/MBPage.xaml":
                    return NaviPageCMD.MIX_BUTTOM;
                case "Page/NaviMC/MCPage.xaml":
                    return NaviPageCMD.MIX_CIRCLE;
                case "Page/NaviME/MEPage.xaml":
                    return NaviPageCMD.MIX_ENTER;
                case "Page/NaviMT/MTPage.xaml":
                    return NaviPageCMD.MIX_TOP;
                case "Page/NaviSetting/SettingPage.xaml":
                    return NaviPageCMD.SETTING;
                case "Page/NaviAbout/AboutPage.xaml":
                    return NaviPageCMD.ABOUT;
            }

            return NaviPageCMD.NULL;
        }

        public override void PageCmd_Execute(Object parameter)
        {

            // Parses the command name ignoring case, so "open" and "OPEN" both work; a name with
            // no matching member makes Enum.Parse throw.
            NaviPageCMD page = (NaviPageCMD)Enum.Parse(typeof(NaviPageCMD), (string)parameter, true);

            // Asking for the page already shown does nothing, which keeps that page's sub-page
            // state as it is.
            if (page == GetCurrentNaviPageCMD(CurPage))
            {
                return;
            }

            switch (page)
            {
                case NaviPageCMD.OPEN:
                    {
                        // OPEN replaces both key banks, the combo keys and Mix Enter with fresh
                        // objects before the device is read again.
                        fullKeyProgM1 = new FullKeyProg();
                        fullKeyProgM2 = new FullKeyProg();
                        cbkProg = new ComboKeyProg();
                        mixEnter = new MixEnter();
                        // The page thread is created once, with 30 passed to PageThreadInit, and
                        // later opens only resume it through mre.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();

                        IsEnabled = true;
                        IsHitTestVisible = true;

                        // Puts the selected connection into INIT mode before queuing INIT_START;
                        // with no selection the application restarts instead.
                        if (conn_index != -1)
                        {
                            fastConnList[conn_index].hidDev.ConnMode = USBLib.UsbDevice.Mode.INIT;
                        }
                        else
                        {
                            MainWindowViewModel.Restart("NAV3");
                        }

                        SendInitCmd(INIT_CMD.INIT_START);
                    }
                    break;
                case NaviPageCMD.KEY_PROG:
                    // Clears the key programming view model's own sub-page so this page opens at
                    // its top level; the Mix Enter and Mix Circle cases below do the same for
                    // their view models.
                    FullKeyProgViewModel.Instance.CurPage = null;
                    CurPage = new Uri("Page/NaviKeyProg/NavigationPage.xaml", UriKind.Relative);
                    break;
                case NaviPageCMD.COMBO_KEY_PROG:
                    FullKeyProgViewModel.Instance.CurPage = null;
                    CurPage = new Uri("Page/NaviCBKProg/CBKPage.xaml", UriKind.Relative);
                    break;               
                case NaviPageCMD.MIX_BUTTOM:
                    // Opening the Mix Buttom page also resets the selected device's
                    // light_sync_state.
                    fastConnList[conn_index].light_sync_state = 0;
                    MixButtomViewModel.Instance.CurPage = null;
                    CurPage = new Uri("Page/NaviMB/MBPage.xaml", UriKind.Relative);
                    break;
                case NaviPageCMD.MIX_TOP:
                    CurPage = new Uri("Page/NaviMT/MTPage.xaml", UriKind.Relative);
                    break;
                case NaviPageCMD.MIX_ENTER:
                    MixEnterViewModel.Instance.CurPage = null;
                    CurPage = new Uri("Page/NaviME/MEPage.xaml", UriKind.Relative);
                    break;
                case NaviPageCMD.MIX_CIRCLE:
                    MixCircleViewModel.Instance.CurPage = null;
                    CurPage = new Uri("Page/NaviMC/MCPage.xaml", UriKind.Relative);
                    break;
                case NaviPageCMD.CLOSE:
                    {
                        // Closes in layers: on the Mix Buttom or Mix Circle page an open sub-page
                        // is closed first, and only a later CLOSE hides this view and shows the
                        // main page; on any other page, or with none, the view is hidden at once.
                        if (CurPage == null)
                        {
                            IsEnabled = false;
                            MainWindowViewModel.Instance.IsPageShow = true;
                        }
                        else
                        {
                            switch (CurPage.ToString())
                            {
                                case "Page/NaviMB/MBPage.xaml":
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
                                case "Page/NaviMC/MCPage.xaml":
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
                                default:
                                    IsEnabled = false;
                                    MainWindowViewModel.Instance.IsPageShow = true;
                                    break;
                            }
                        }
                    }
                    break;
                case NaviPageCMD.SETTING:
                    CurPage = new Uri("Page/NaviSetting/SettingPage.xaml", UriKind.Relative);
                    break;
                case NaviPageCMD.ABOUT:
                    CurPage = new Uri("Page/NaviAbout/AboutPage.xaml", UriKind.Relative);
                    break;
                case NaviPageCMD.FACTORY_RESET:
                    // Factory reset and IAP mode queue their command first and then stop mouse
                    // input to the page.
                    FactoryReset();
                    IsHitTestVisible = false;  
                    break;
                case NaviPageCMD.IAP_MODE:
                    IAP_MODE_CMD();
                    IsHitTestVisible = false;
                    break;
                case NaviPageCMD.TEST:
                    IsEnabled = true;
                    break;
            }
        }

        private void SendInitCmd(INIT_CMD cmd)
        {
            // Writes a three-byte init frame into the next slot of the selected device's sendBuf
            // ring and advances the write index, which wraps after 512 slots so 511 becomes 0;
            // nothing is queued without a selection.
            if (conn_index != -1)
            {
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = 0x00;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Loads one saved structure from the internal folder into its live field. It returns true
        /// when nothing was loaded (the folder had to be created, the file was missing, or its CRC
        /// value did not equal str_len) and false after deserializing. It supports only KEY_M1,
        /// KEY_M2, ME_M1 and CBK_M1; a null folder or any other selector shows a message and exits
        /// the process.
        /// </summary>
        private Boolean BinFileToBuff(MEM_NUM num, uint str_len)
        {
            if (mem_path == null)
            {
                MessageBox.Show("设备文件路径为空");
                Environment.Exit(0);
            }

            string mem_path_name = null;

            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    mem_path_name = mem_path + FullKeyProg.M1_Path;
                    break;
                case MEM_NUM.KEY_M2:
                    mem_path_name = mem_path + FullKeyProg.M2_Path;
                    break;
                case MEM_NUM.ME_M1:
                    mem_path_name = mem_path + MixEnter.M1_Path;
                    break;
                case MEM_NUM.CBK_M1:
                    mem_path_name = mem_path + ComboKeyProg.M1_Path;
                    break;
                default:
                    MessageBox.Show("未定义的路径");
                    Environment.Exit(0);
                    break;
            }

            Boolean file_is_right = true;

            // A missing folder is created so later saves can write into it, and the load is
            // skipped.
            if (!Directory.Exists(mem_path))
            {
                file_is_right = false;
                Directory.CreateDirectory(mem_path);
            }

            uint file_kv_code = 0;

            IFormatter formatter = new BinaryFormatter();

            if (!File.Exists(mem_path_name))
            {
                file_is_right = false;
            }
            else
            {
                // file_kv_code stays 0 when the file is absent; otherwise it holds the CRC that
                // ChecksumTools computes for the file, compared with str_len below.
                file_kv_code = ChecksumTools.Crc32.BinCrcToOCrc(mem_path_name);
            }

            if(file_kv_code!=str_len)
            {
                file_is_right = false;
            }

            if(file_is_right==false)
            {
                return true;
            }

            // FileShare.None keeps other processes from opening the file while it is read.
            Stream stream = new FileStream(mem_path_name, FileMode.Open, FileAccess.Read,FileShare.None);
            switch(num)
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
            }
            stream.Close();

            return false;
        }

        /// <summary>
        /// Serializes one structure with BinaryFormatter, stamping its uid first so imports can
        /// recognise the file type. With is_export the caller's full path is used as given;
        /// otherwise the name is mem_path plus the type's file name, and a missing folder is
        /// created. FileMode.Create replaces any existing file.
        /// </summary>
        public void MemToBinFile(MEM_NUM num, Boolean is_export,string full_name)
        {
            string mem_path_name = null;

            if (is_export == true)
            {
                if (full_name == null)
                {
                    MessageBox.Show("备份文件路径为空");
                    return;
                }
                mem_path_name = full_name;
            }
            else
            {
                if (mem_path == null)
                {
                    MessageBox.Show("备份文件夹路径为空");
                    Environment.Exit(0);
                }

                if (!Directory.Exists(mem_path))
                {
                    Directory.CreateDirectory(mem_path);
                }

                switch(num)
                {
                    case MEM_NUM.KEY_M1:
                        mem_path_name = mem_path + FullKeyProg.M1_Path;
                        break;
                    case MEM_NUM.KEY_M2:
                        mem_path_name = mem_path + FullKeyProg.M2_Path;
                        break;

                    case MEM_NUM.CBK_M1:
                        mem_path_name = mem_path + ComboKeyProg.M1_Path;
                        break;

                    case MEM_NUM.ME_M1:
                        mem_path_name = mem_path + MixEnter.M1_Path;
                        break;

                    case MEM_NUM.MB_ASSOCIATE_M1:
                        mem_path_name = mem_path + MB_Associate.M1_Path;
                        break;

                    case MEM_NUM.EQ_GAIN:
                        mem_path_name = mem_path + EqGainData.M1_Path;
                        break;

                    default:
                        MessageBox.Show("未定义的路径");
                        Environment.Exit(0);
                        break;
                }
            }

            if (mem_path_name == null)
            {
                MessageBox.Show("文件路径名超长");
                return;
            }

            IFormatter formatter = new BinaryFormatter();
            Stream stream = new FileStream(mem_path_name, FileMode.Create, FileAccess.Write,FileShare.None);

            switch (num)
            {
                // Each case stamps the uid that the matching import check expects; KEY_M1 and
                // KEY_M2 share one value, so a file saved from either bank can be imported into
                // either.
                case MEM_NUM.KEY_M1:
                    fullKeyProgM1.uid = 0x207A0001;
                    formatter.Serialize(stream, fullKeyProgM1);
                    break;
                case MEM_NUM.KEY_M2:
                    fullKeyProgM2.uid = 0x207A0001;
                    formatter.Serialize(stream, fullKeyProgM2);
                    break;
                case MEM_NUM.CBK_M1:
                    cbkProg.uid = 0x207A0005;
                    formatter.Serialize(stream, cbkProg);
                    break;
                case MEM_NUM.ME_M1:
                    mixEnter.uid = 0x207A0002;
                    formatter.Serialize(stream, mixEnter);
                    break;
                // Mix Top is saved by copying the 14 by 5 LED grid into MtTmpIO, allocating the
                // grid on first use; the internal-path branch above has no name for MT_M1, so this
                // case runs through export.
                case MEM_NUM.MT_M1:
                    MtTmpIO.uid = 0x207A0003;
                    if (MtTmpIO.led == null)
                    {
                        MtTmpIO.led = new MT_Led[14, 5];
                    }
                    for (int i = 0; i < 14; i++)
                    {
                        for (int j = 0; j < 5; j++)
                        {
                            MtTmpIO.led[i, j] = mixTop.led[i, j];
                        }
                    }
                    formatter.Serialize(stream, MtTmpIO);
                    break;
                case MEM_NUM.MB_ASSOCIATE_M1:
                    // The association list is rebuilt from the view model's AssociateList into the
                    // selected device's associateIO, so the file and the device entry hold the
                    // same items.
                    if (fastConnList[conn_index].associateIO.list == null)
                    {
                        fastConnList[conn_index].associateIO.list = new ObservableCollection<MixButtomAssociate>();
                    }
                    else
                    {
                        fastConnList[conn_index].associateIO.list.Clear();
                    }
                    foreach (MixButtomAssociate temp in MB_AssociateViewModel.Instance.AssociateList)
                    {
                        fastConnList[conn_index].associateIO.list.Add(temp);
                    }
                    fastConnList[conn_index].associateIO.uid = 0x207A0004;
                    formatter.Serialize(stream, fastConnList[conn_index].associateIO);
                    break;
            }
            stream.Close();
        }

        /// <summary>
        /// Same flow as MemToBinFile for EQ_GAIN alone, with the folder passed in as path. Before
        /// writing it fills any missing arrays with defaults, a 2 by 6 gain table of 0 and two main
        /// gains of 12, so a file written from a fresh EqGainData loads back complete.
        /// </summary>
        public void EqGainToBinFile(MEM_NUM num, Boolean is_export,string path, string full_name)
        {
            string mem_path_name = null;

            if (is_export == true)
            {
                if (full_name == null)
                {
                    MessageBox.Show("备份文件路径为空");
                    return;
                }
                mem_path_name = full_name;
            }
            else
            {
                if (path == null)
                {
                    MessageBox.Show("备份文件夹路径为空");
                    Environment.Exit(0);
                }

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                if(num== MEM_NUM.EQ_GAIN)
                {
                    mem_path_name = path + EqGainData.M1_Path;
                }
                else
                {
                    MessageBox.Show("未定义的路径");
                    Environment.Exit(0);
                }

            }

            if (mem_path_name == null)
            {
                MessageBox.Show("文件路径名超长");
                return;
            }

            IFormatter formatter = new BinaryFormatter();
            Stream stream = new FileStream(mem_path_name, FileMode.Create, FileAccess.Write, FileShare.None);
            if (num == MEM_NUM.EQ_GAIN)
            {
                eqGainData.uid = 0x207A0007;

                if(eqGainData.gain == null)
                {
                    eqGainData.gain = new sbyte[2,6];
                    for (int j = 0; j < 2; j++)
                    {
                        for (int k = 0; k < 6; k++)
                        {
                            eqGainData.gain[j,k] = 0;
                        }
                    }
                }

                if(eqGainData.main_gain==null)
                {
                    eqGainData.main_gain = new sbyte[2];
                    for(uint j=0;j<2;j++)
                    {
                        eqGainData.main_gain[j] = 12;
                    }
                }

                formatter.Serialize(stream, eqGainData);
            }
            stream.Close();
        }

        /// <summary>
        /// Imports a file in two passes. The first deserializes into a separate holder and checks
        /// its uid, showing a message and returning false on a read error or wrong type; only then
        /// is the file reopened and deserialized into the live fields, so a rejected file leaves
        /// the key banks, combo keys and Mix Enter as they were. Both passes resolve types through
        /// ImportBinder, and a missing file returns false without a message.
        /// </summary>
        public Boolean BinFileToMem(MEM_NUM num, string full_name)
        {
            if (full_name == null)
            {
                MessageBox.Show("文件路径错误");
                return false;
            }

            IFormatter formatter = new BinaryFormatter();
            formatter.Binder = new ImportBinder();
            if (!File.Exists(full_name))
            {
                return false;
            }
            Stream stream = new FileStream(full_name, FileMode.Open, FileAccess.Read,FileShare.None);
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                case MEM_NUM.KEY_M2:
                    try
                    {
                        importKeyprog = (FullKeyProg)formatter.Deserialize(stream);
                    }
                    catch
                    {
                        MessageBox.Show("导入按键文件错误");
                        return false;
                    }

                    // KEY_M1 and KEY_M2 accept the same uid, so num alone decides which bank
                    // receives the file.
                    if (importKeyprog.uid != 0x207A0001)
                    {
                        MessageBox.Show("该文件非当前设备合法按键文");
                        return false;
                    }
                    break;
                case MEM_NUM.CBK_M1:
                    try
                    {
                        importCBKProg = (ComboKeyProg)formatter.Deserialize(stream);
                    }
                    catch
                    {
                        MessageBox.Show("导入按键文件错误");
                        return false;
                    }
                    if (importCBKProg.uid != 0x207A0005)
                    {
                        MessageBox.Show("该文件非当前设备合法按键文");
                        return false;
                    }
                    break;
                case MEM_NUM.ME_M1:
                    try
                    {
                        importMixEnter = (MixEnter)formatter.Deserialize(stream);
                    }
                    catch
                    {
                        MessageBox.Show("导入MIX ENTER错误");
                        return false;
                    }
                    if (importMixEnter.uid != 0x207A0002)
                    {
                        MessageBox.Show("该文件非当前设备合法MIX ENTER");
                        return false;
                    }
                    break;
                case MEM_NUM.MT_M1:
                    try
                    {
                        MtTmpIO = (MixTopIO)formatter.Deserialize(stream);
                    }
                    catch
                    {
                        MessageBox.Show("导入MIX ENTER");
                        return false;
                    }
                    if (MtTmpIO.uid != 0x207A0003)
                    {
                        MessageBox.Show("该文件非当前设备合法MIX TOP文件");
                        return false;
                    }
                    break;
            }
            stream.Close();

            stream = new FileStream(full_name, FileMode.Open, FileAccess.Read, FileShare.None);


            switch (num)
            {
                // Importing a key bank also makes it the working fullKeyProg.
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
                    MtTmpIO = (MixTopIO)formatter.Deserialize(stream);
                    // The imported LEDs are copied element by element into the existing mixTop.led
                    // array rather than replacing it, so any other reference to that array sees
                    // the new values.
                    for (int i = 0; i < 14; i++)
                    {
                        for (int j = 0; j < 5; j++)
                        {
                            mixTop.led[i, j] = MtTmpIO.led[i, j];
                        }
                    }
                    break;              
            }
            stream.Close();

            return true;
        }

        /// <summary>
        /// Loads a saved association file into the device entry at _conn_index and then guarantees
        /// a non-null list. When the file carried a list, its items replace the contents of the
        /// shared AssociateList through the dispatcher's Invoke, which runs the update on the UI
        /// thread and waits for it to finish.
        /// </summary>
        public Boolean BinFileToAssociate(string fullPath, int _conn_index)
        {
            if(fullPath == null)
            {
                MessageBox.Show("文件路径错误");
                return false;
            }

            IFormatter formatter = new BinaryFormatter();
            formatter.Binder = new ImportBinder();
            if (!File.Exists(fullPath))
            {
                return false;
            }

            Stream stream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.None);

            // The entry's associateIO is replaced only when _conn_index lies within the list.
            if (_conn_index < fastConnList.Count)
            {
                fastConnList[_conn_index].associateIO = (FastConn.AssociateIO)formatter.Deserialize(stream);
            }
            stream.Close();

            if (fastConnList[_conn_index].associateIO.list == null)
            {
                fastConnList[_conn_index].associateIO.list = new ObservableCollection<MixButtomAssociate>();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(
                delegate
                {
                    MB_AssociateViewModel.Instance.AssociateList.Clear();

                    foreach (MixButtomAssociate temp in fastConnList[_conn_index].associateIO.list)
                    {
                        MB_AssociateViewModel.Instance.AssociateList.Add(temp);
                    }
                });                
            }

            return true;
        }

        private void associateIO_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// Replaces eqGainData with the file's contents, then fills defaults for any missing
        /// arrays; the uid is stamped only when the gain table was missing. A missing file returns
        /// false without a message.
        /// </summary>
        public Boolean BinFileToEqGain(string fullPath)
        {
            if (fullPath == null)
            {
                MessageBox.Show("文件路径错误");
                return false;
            }

            IFormatter formatter = new BinaryFormatter();
            if (!File.Exists(fullPath))
            {
                return false;
            }
            Stream stream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.None);
            eqGainData = (EqGainData)formatter.Deserialize(stream);
            stream.Close();

            // A file with gain null but main_gain present keeps its main gains and gets an
            // all-zero 2 by 6 table.
            if(eqGainData.gain==null)
            {
                eqGainData.gain = new sbyte[2, 6];
                eqGainData.uid = 0x207A0007;
                for (uint j = 0; j < 2; j++)
                {
                    for (uint k = 0; k < 6; k++)
                    {
                        eqGainData.gain[j, k] = 0;
                    }
                }
            }

            if (eqGainData.main_gain == null)
            {
                eqGainData.main_gain = new sbyte[2];
                for (uint j = 0; j < 2; j++)
                {
                    eqGainData.main_gain[j] = 12;
                }
            }

            return true;
        }

        public void EqGainSave()
        {
            // Writes the EQ gains to the internal folder; while mem_path is null nothing happens,
            // so the exit path inside EqGainToBinFile is not reached from here.
            if (mem_path != null)
            {
                EqGainToBinFile(MEM_NUM.EQ_GAIN, false, mem_path, null);
            }
        }

        /// <summary>
        /// Packs the whole device configuration into one frame in the selected device's
        /// naviSendBuf, with 0x02 at offset 1. Fields sit at fixed offsets: 2 devPlexConfig, 3
        /// keyMemNum, 4 bright, 5 light_mode, 6 circleBright, 7 circleSync, 8 multiPlexConfig, 9
        /// keyDelay, 10 to 15 the effect speeds, and 16 and 17 the second and third flag bytes. The
        /// ring has 8 slots, so writeAddr wraps from 7 to 0.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0x02;

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 2] = devCfg.devPlexConfig;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 9] = devCfg.keyDelay;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 3] = devCfg.keyMemNum;

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 4] = devCfg.bright;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 5] = devCfg.light_mode;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 8] = devCfg.multiPlexConfig;

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 16] = devCfg.multiPlexConfig2;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 17] = devCfg.multiPlexConfig3;

               
                //UINT        ME
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 10] = (byte)(devCfg.meArgbSpeed);
                // The 16-bit Mix Enter speeds go out low byte first: a meArgbSpeed of 0x0123 puts
                // 0x23 at offset 10 and 0x01 at offset 11, and meSpreadSpeed uses offsets 12 and
                // 13 the same way.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 11] = (byte)(devCfg.meArgbSpeed >> 8);

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 12] = (byte)(devCfg.meSpreadSpeed);
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 13] = (byte)(devCfg.meSpreadSpeed >> 8);
                

                //UINT        MT
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 14] = devCfg.mtBreathSpeed;
                // The Mix Top speeds are single bytes at offsets 14 and 15.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 15] = devCfg.mtGradientSpeed;


                //UINT        MC
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 6] = devCfg.circleBright;
                // Mix Circle brightness and sync flag fill offsets 6 and 7.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 7] = devCfg.circleSync;


                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }

        }

        /// <summary>
        /// Queues the 0xf2 command in naviSendBuf; UnloadedCmd_Execute calls this when leaving the
        /// page with an open device.
        /// </summary>
        public void NAVI_OFF_SAVE_CMD()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xf2;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        /// <summary>
        /// Queues 0xcc in the same 8-slot ring; only the first two bytes of the slot are written,
        /// and the rest of the slot is not rewritten.
        /// </summary>
        private void FactoryReset()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xcc;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

         /// <summary>
         /// Queues 0xdd; with no selection it uses the first entry of fastConnList, so the list
         /// must hold a device in that case.
         /// </summary>
         public void IAP_MODE_CMD()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xdd;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
            else
            {
                Instance.fastConnList[0].hidDev.naviSendBuf.data[Instance.fastConnList[0].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[0].hidDev.naviSendBuf.data[Instance.fastConnList[0].hidDev.naviSendBuf.writeAddr, 1] = 0xdd;
                Instance.fastConnList[0].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[0].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        /// <summary>
        /// Queues 0xde, for the selected device only.
        /// </summary>
        public void LAG_TEST_CMD()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xde;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        /// <summary>
        /// Queues a status frame in the 512-slot sendBuf, with the command at offset 1, the state
        /// at 2 and _str_len as four bytes, low byte first, at 3 to 6. For example 0x00012345 is
        /// written as 0x45, 0x23, 0x01, 0x00.
        /// </summary>
        private void SendStatusCMD(MASTER_CMD cmd, Byte _state, uint _str_len)
        {
            if (conn_index != -1)
            {
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)cmd;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = _state;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)_str_len;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(_str_len >> 8);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(_str_len >> 16);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(_str_len >> 24);
                fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Asks the key programming view model to switch to the bank numbered by devCfg.keyMemNum,
        /// passed as decimal text, so 1 becomes "1".
        /// </summary>
        private void RefreshFullKeyProg()
        {
            FullKeyProgViewModel.Instance.MemCmd_Execute(devCfg.keyMemNum.ToString());
        }
    }
}
