using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using RenraDex;
using Helpers;


namespace RenraDex.Keyboard.Mon65
{
    public partial class NavigationViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily by Instance. The setter can swap the instance, and several properties
        /// below read through Instance rather than this.
        /// </summary>
        private static NavigationViewModel instance;

        public DevCfg devCfg;

        private FullKeyProgStruct keyProgStruct;

        public FullKeyProg fullKeyProg;

        public FullKeyProg fullKeyProgM1;

        public FullKeyProg fullKeyProgM2;

        private MixEnter mixEnterStruct;

        public MixEnter mixEnter;

        public MixButtom mixButtom;

        public MixCircle mixCircle;

        public MixTop mixTop;

        private string infoText;

        private string PMPath;

        private bool __IsFnPressed;

        private bool __IsLoading;

        private bool __IsFirstLoad;

        private bool __IsHitTestVisible;

        private string __RomVer;

        private bool isDataReady;

        private bool isMemLoaded;

        private bool isCfgLoaded;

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
            set
            {
                NavigationViewModel.instance = value;
            }
        }

        /// <summary>
        /// Copies count bytes without any bounds check, so both pointers must cover at least count
        /// bytes.
        /// </summary>
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static unsafe extern void memcpy(void* dst, void* src, int count);

        /// <summary>
        /// 64 * 384 = 24576 bytes.
        /// </summary>
        private byte[] tempbuf = new byte[64 * 384];

        public layer_key_t[] layer_key = new layer_key_t[4];

        /// <summary>
        /// The page command that closes a sub-page and returns to its parent.
        /// </summary>
        public const string NAV_PARENT = nameof(FullKeyProgPageCmd.SUB_CLOSE_OVER);

        public List<FastConn> fastConnList = new List<FastConn>();
        /// <summary>
        /// Index into fastConnList of the device this page drives, where -1 means none. Every
        /// queued report and connection side effect below checks it first.
        /// </summary>
        public int conn_index = -1;

        private uint[,] idTable = new uint[,]
        {
            { 7340106u, 876040464u, 825832500u },
            { 6619211u, 876040464u, 825832500u },
            { 6946891u, 876040464u, 825832500u }
        };

        public NavigationViewModel()
        {
        }

        public bool IsFnPressed
        {
            get
            {
                return this.__IsFnPressed;
            }
            set
            {
                this.__IsFnPressed = value;
                base.OnPropertyChanged("IsFnPressed");
            }
        }

        public bool IsLoading
        {
            get
            {
                return this.__IsLoading;
            }
            set
            {
                this.__IsLoading = value;
                base.OnPropertyChanged("IsLoading");
            }
        }

        public bool IsFirstLoad
        {
            get
            {
                return this.__IsFirstLoad;
            }
            set
            {
                this.__IsFirstLoad = value;
                base.OnPropertyChanged("IsFirstLoad");
            }
        }

        public bool IsHitTestVisible
        {
            get
            {
                return this.__IsHitTestVisible;
            }
            set
            {
                this.__IsHitTestVisible = value;
                base.OnPropertyChanged("IsHitTestVisible");
            }
        }

        /// <summary>
        /// Only a real change notifies and bumps newTaskID. Setting the same delay again does
        /// nothing.
        /// </summary>
        public byte KeyDelay
        {
            get
            {
                return this.devCfg.keyDelay;
            }
            set
            {
                if (this.devCfg.keyDelay != value)
                {
                    this.devCfg.keyDelay = value;
                    base.OnPropertyChanged("KeyDelay");
                    this.newTaskID++;
                }
            }
        }

        /// <summary>
        /// Unlike the other settings, this neither compares values nor bumps newTaskID. IsUsbMode
        /// and IsLowPower are derived from this byte but get no change notification here.
        /// </summary>
        public byte DevMode
        {
            get
            {
                return this.devCfg.devMode;
            }
            set
            {
                this.devCfg.devMode = value;
                base.OnPropertyChanged("DevMode");
            }
        }

        /// <summary>
        /// USB mode means all four low bits are set. For example, 0x0F and 0x1F give true, while
        /// 0x0E gives false.
        /// </summary>
        public bool IsUsbMode
        {
            get
            {
                if ((this.devCfg.devMode & 0xf) == 0xf)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Bit 4 counts only outside USB mode. For example, 0x10 gives true, but 0x1F gives false
        /// because its low nibble is 0x0F.
        /// </summary>
        public bool IsLowPower
        {
            get
            {
                if (!this.IsUsbMode && (this.devCfg.devMode & 16) != 0)
                {
                    return true;
                }
                return false;
            }
        }

        public int MB_Mode
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.mode;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.mode = (byte)value;
                base.OnPropertyChanged("MB_Mode");
            }
        }

        /// <summary>
        /// The active connection entry keeps a copy of this value in mb_mode.
        /// </summary>
        public int MC_Mode
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.mode;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.mode != value)
                {
                    NavigationViewModel.Instance.mixCircle.mode = (byte)value;
                    if(conn_index != -1)
                    {
                        fastConnList[conn_index].mb_mode = (byte)value;
                    }
                    base.OnPropertyChanged("MC_Mode");
                }
            }
        }

        /// <summary>
        /// The bool is stored in circleSync as 1 or 0.
        /// </summary>
        public bool MC_Sync
        {
            get
            {
                return Convert.ToBoolean(NavigationViewModel.Instance.devCfg.circleSync);
            }
            set
            {
                if (NavigationViewModel.Instance.devCfg.circleSync != Convert.ToByte(value))
                {
                    NavigationViewModel.Instance.devCfg.circleSync = Convert.ToByte(value);
                    base.OnPropertyChanged("MC_Sync");
                    this.newTaskID++;
                    // Turning sync on makes the circle sub-page step back.
                    if (NavigationViewModel.Instance.devCfg.circleSync == 1)
                    {
                        MixCircleViewModel.Instance.PageCmd.Execute("SUB_CLOSE");
                    }
                }
            }
        }

        /// <summary>
        /// Raises no change notification; only newTaskID moves, and only on a real change. The byte
        /// cast keeps the low 8 bits, so 300 is stored as 44.
        /// </summary>
        public int Bright
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.bright;
            }
            set
            {
                if (NavigationViewModel.Instance.devCfg.bright != value)
                {
                    NavigationViewModel.Instance.devCfg.bright = (byte)value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }

        /// <summary>
        /// Works like Bright: no notification, and newTaskID moves only on a real change.
        /// </summary>
        public byte LightMode
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.light_mode;
            }
            set
            {
                if (NavigationViewModel.Instance.devCfg.light_mode != value)
                {
                    NavigationViewModel.Instance.devCfg.light_mode = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }

        /// <summary>
        /// multiPlexConfig bits are: 0 bottom, 1 top, 2 enter, 3 circle, 4 enter entire, 5 auto
        /// sleep. Each setter ORs in its bit or ANDs with the inverse mask, e.g. 0xFE clears bit 0
        /// and 247 (0xF7) clears bit 3.
        /// </summary>
        public bool MixButtomActived
        {
            get
            {
                if ((this.devCfg.multiPlexConfig & 1) != 0)
                {
                    return true;
                }
                return false;
            }
            // Every set bumps newTaskID, even when the bit already has that state. Clearing the
            // bit also resets the connection's light sync state.
            set
            {
                if (value)
                {
                    this.devCfg.multiPlexConfig |= (byte)(1);
                    if(conn_index != -1)
                    {
                        fastConnList[conn_index].is_mb_actived = 1;
                    }
                }
                else
                {
                    this.devCfg.multiPlexConfig &= 0xfe;
                    if (conn_index != -1)
                    {
                        fastConnList[conn_index].is_mb_actived = 0;
                        fastConnList[conn_index].light_sync_state = 0;
                    }
                }
                this.newTaskID++;
            }

        }

        public bool MixTopActived
        {
            get
            {
                if ((this.devCfg.multiPlexConfig & 2) != 0)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    this.devCfg.multiPlexConfig |= (byte)(2);
                }
                else
                {
                    this.devCfg.multiPlexConfig &= 0xfd;
                }
                this.newTaskID++;
            }
        }

        public bool MixEnterActived
        {
            get
            {
                if ((this.devCfg.multiPlexConfig & 4) != 0)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    this.devCfg.multiPlexConfig |= (byte)(4);
                }
                else
                {
                    this.devCfg.multiPlexConfig &= 251;
                }
                this.newTaskID++;
            }
        }

        /// <summary>
        /// This is the only multiplex toggle here that raises a change notification.
        /// </summary>
        public bool MixEnterEntire
        {
            get
            {
                if ((this.devCfg.multiPlexConfig & 0x10) != 0)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    this.devCfg.multiPlexConfig |= 16;
                }
                else
                {
                    this.devCfg.multiPlexConfig &= 0xef;
                }
                base.OnPropertyChanged("MixEnterEntire");
                this.newTaskID++;
            }
        }

        /// <summary>
        /// The getter has side effects. Each read writes is_mb_actived on the connection, and a
        /// read with bit 3 clear also zeroes light_sync_state.
        /// </summary>
        public bool MixCircleActived
        {
            get
            {
                if ((this.devCfg.multiPlexConfig & 8) != 0)
                {
                    if(conn_index != -1)
                    {
                        fastConnList[conn_index].is_mb_actived = 1;
                    }
                    return true;
                }
                if (conn_index != -1)
                {
                    fastConnList[conn_index].is_mb_actived = 0;
                    fastConnList[conn_index].light_sync_state = 0;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    this.devCfg.multiPlexConfig |= 8;
                }
                else
                {
                    this.devCfg.multiPlexConfig &= 247;
                }
                this.newTaskID++;
            }
        }

        public bool AutoSleep
        {
            get
            {
                if ((this.devCfg.multiPlexConfig & 32) != 0)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    this.devCfg.multiPlexConfig |= 32;
                }
                else
                {
                    this.devCfg.multiPlexConfig &= 223;
                }
                this.newTaskID++;
            }
        }

        public byte MixCircleBright
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.circleBright;
            }
            set
            {
                if (NavigationViewModel.Instance.devCfg.circleBright != value)
                {
                    NavigationViewModel.Instance.devCfg.circleBright = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }

        /// <summary>
        /// The getter prepends a fixed model label; the setter stores only the version part.
        /// </summary>
        public string RomVer
        {
            get
            {
                return "RenrivoMon65 " + this.__RomVer;
            }
            set
            {
                this.__RomVer = value;
                base.OnPropertyChanged("RomVer");
            }
        }

        public override bool LoadedCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The range check covers a list that shrank while the page was open. The save report is
        /// queued only if the device was opened.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (conn_index != -1)
            {
                if (conn_index > fastConnList.Count - 1)
                {
                    MainWindowViewModel.Restart("键盘数据丢失，无法进入该菜单");
                }
                else if (fastConnList[conn_index].hidDev != null)
                {
                    this.NAVI_OFF_SAVE_CMD();
                }
            }
            // Sets oldTaskID equal to newTaskID, so the two counters match when the page leaves.
            if (tPage != null)
            {
                PageSignal.Reset(); //信号置为0（非、不受信号状态），阻塞标志
                oldTaskID = newTaskID;
            }
            // Cleared last so the save report above still targets the right device.
            conn_index = -1;
            MainWindowViewModel.Instance.PageCmd.Execute("SHOW");
        }

        /// <summary>
        /// sender must be a USBLib.UsbDevice. Otherwise the cast yields null and reading DevPath
        /// throws.
        /// </summary>
        public void Hid_Disconnected(object sender, EventArgs e)
        {
            int index = -1;

            for (int i = 0; i < fastConnList.Count; i++)
            {
                if ((sender as USBLib.UsbDevice).DevPath == fastConnList[i].dev_path)
                {
                    index = i;
                    break;
                }
            }
            // The entry leaves the sync list and the audio link first, while fastConnList[index]
            // still names it.
            if (index != -1)
            {
#if LightSync
                LightSync.SyncDeviceViewModel.Instance.SyncList_Remove(fastConnList[index].dev_path);
#endif
                CommonMusic.Instance.DisConnect(fastConnList[index]);
                fastConnList.RemoveAt(index);
            }

            // If the device was not found and nothing was selected, both values are -1 and the
            // page is still closed. Removing an entry before the selected one shifts the selection
            // down, e.g. removing 0 while conn_index is 2 gives 1.
            if (index == conn_index)
            {
                conn_index = -1;

                base.CurPage = null;
                IsEnabled = false;
                MainWindowViewModel.Instance.IsPageShow = true;
            }
            else if (index != -1 && index < conn_index)
            {
                conn_index--;
            }
        }

        /// <summary>
        /// If newDevPath is not found, conn_index keeps its old value. After UnloadedCmd that value
        /// is -1, so the range check triggers a restart.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.IsLoading = true;

            for (int i = 0; i < fastConnList.Count; i++)
            {
                if (fastConnList[i].dev_path == MainWindowViewModel.Instance.newDevPath)
                {
                    conn_index = i;
                    break;
                }
            }
            if (conn_index < 0 || conn_index > fastConnList.Count - 1)
            {
                MainWindowViewModel.Restart("键盘数据丢失，无法进入该菜单");
                return;
            }

            // The device is opened once per connection entry and kept across page visits.
            if (fastConnList[conn_index].hidDev == null)
            {
                bool ret = false;
                fastConnList[conn_index].hidDev = new USBLib.UsbDevice(MainWindowViewModel.Instance.mainHandle, MainWindowViewModel.Instance.newDevPath, MainWindowViewModel.Instance.CalvaTecSeries[(int)MainWindowViewModel.DEV_PID_INDEX.Mon65, 3], new USBLib.UsbDevice.DataRcvHandler(HidRcvProc), Hid_Disconnected, out ret);
                CommonMusic.Instance.Connect(fastConnList[conn_index]);
            }


            MainWindowViewModel.Instance.curUsbDev = fastConnList[conn_index].hidDev;

            base.PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Only the three sub-page URIs map to commands. Any other page, or no page, yields NULL.
        /// </summary>
        NaviPageCMD Navigate(Uri uri)
        {
            if (uri == null)
            {
                return NaviPageCMD.NULL;
            }
            switch (uri.ToString())
            {
                case "RenraDex/Keyboard/Mon65/MixButtom.xaml":
                    return NaviPageCMD.MIX_BUTTOM;
                case "RenraDex/Keyboard/Mon65/MixCircle.xaml":
                    return NaviPageCMD.MIX_CIRCLE;
                case "RenraDex/Keyboard/Mon65/MixAttached.xaml":
                    return NaviPageCMD.MIX_ATTACH;
            }
            return NaviPageCMD.NULL;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, and an unknown name throws. A command equal to the current
            // sub-page is ignored.
            NaviPageCMD cmd = (NaviPageCMD)Enum.Parse(typeof(NaviPageCMD), (string)parameter, true);
            if (cmd == Navigate(base.CurPage))
            {
                return;
            }
            switch (cmd)
            {
                case NaviPageCMD.OPEN:
                    {
                        // Fresh key and enter buffers, so data from an earlier device is not
                        // carried over.
                        this.fullKeyProgM1 = new FullKeyProg();
                        this.fullKeyProgM2 = new FullKeyProg();
                        this.mixEnter = new MixEnter();

                        // The page thread is created once and then reused; later opens only set
                        // the signal.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        PageSignal.Set();

                        IsEnabled = true;
                        IsHitTestVisible = true;

                        // ConnMode is set to INIT before the init report is queued.
                        if (conn_index != -1)
                        {
                            fastConnList[conn_index].hidDev.ConnMode = USBLib.UsbDevice.Mode.INIT;
                        }
                        else
                        {
                            MainWindowViewModel.Restart("键盘连接错误 - 无法进入该菜单");
                            return;
                        }
                        this.SendInitCmd(INIT_CMD.INIT_START);
                        break;
                    }
                case NaviPageCMD.KEY_PROG:
                    FullKeyProgViewModel.Instance.CurPage = null;
                    base.CurPage = new Uri("RenraDex/Keyboard/Mon65/FullKeyProg.xaml", UriKind.Relative);
                    break;
                // Indexes fastConnList without checking conn_index, so a device must already be
                // selected.
                case NaviPageCMD.MIX_BUTTOM:
                    fastConnList[conn_index].light_sync_state = 0;
                    MixButtomViewModel.Instance.CurPage = null;
                    base.CurPage = new Uri("RenraDex/Keyboard/Mon65/MixButtom.xaml", UriKind.Relative);
                    break;
                case NaviPageCMD.MIX_TOP:
                    base.CurPage = new Uri("RenraDex/Keyboard/Mon65/MixTop.xaml", UriKind.Relative);
                    break;
                case NaviPageCMD.MIX_ENTER:
                    MixEnterViewModel.Instance.CurPage = null;
                    base.CurPage = new Uri("RenraDex/Keyboard/Mon65/MixEnter.xaml", UriKind.Relative);
                    break;
                case NaviPageCMD.MIX_CIRCLE:
                    MixCircleViewModel.Instance.CurPage = null;
                    base.CurPage = new Uri("RenraDex/Keyboard/Mon65/MixCircle.xaml", UriKind.Relative);
                    break;
                case NaviPageCMD.MIX_ATTACH:
                    break;
                case NaviPageCMD.CLOSE:
                    if (base.CurPage == null)
                    {
                        IsEnabled = false;
                        MainWindowViewModel.Instance.IsPageShow = true;
                        return;
                    }
                    // Inside MixButtom or MixCircle, CLOSE first steps back within the sub-page.
                    // It hides this page only from the sub-page's top level.
                    string curPath;
                    if ((curPath = this.CurPage.ToString()) != null)
                    {
                        switch (curPath)
                        {
                            case "RenraDex/Keyboard/Mon65/MixButtom.xaml":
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
                            case "RenraDex/Keyboard/Mon65/MixCircle.xaml":
                                {
                                    if (MixCircleViewModel.Instance.CurPage != null)
                                    {
                                        MixCircleViewModel.Instance.PageCmd.Execute("SUB_CLOSE");
                                    }
                                    else
                                    {
                                        IsEnabled = false;
                                        MainWindowViewModel.Instance.IsPageShow = true;
                                    }
                                }
                                break;
                            default:
                                {
                                    IsEnabled = false;
                                    MainWindowViewModel.Instance.IsPageShow = true;
                                }
                                break;
                        }
                    }
                    break;
                // Hit testing stays off after a reset or IAP request until OPEN turns it back on.
                case NaviPageCMD.FACTORY_RESET:
                    this.Factory_Reset_CMD();
                    IsHitTestVisible = false;
                    break;
                case NaviPageCMD.ABOUT:
                    base.CurPage = new Uri("RenraDex/Keyboard/Mon65/About.xaml", UriKind.Relative);
                    break;
                case NaviPageCMD.IAP_MODE:
                    this.IAP_CMD();
                    IsHitTestVisible = false;
                    break;
                case NaviPageCMD.TEST:
                    IsEnabled = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Queues into sendBuf, a 512-slot ring. writeAddr advances after the slot is filled and
        /// wraps, so slot 511 is followed by slot 0.
        /// </summary>
        private void SendInitCmd(INIT_CMD cmd)
        {
            if (conn_index != -1)
            {
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = 0;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
                (fastConnList[conn_index].hidDev.sendBuf.writeAddr)++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr = fastConnList[conn_index].hidDev.sendBuf.writeAddr % 512;
            }
        }

        /// <summary>
        /// Loads one saved program into memory. file_len is compared with the file's CRC32, not its
        /// length. Returns true when nothing was loaded (no folder, no file, or a mismatch),
        /// leaving the current object in place; returns false after a successful load.
        /// </summary>
        private bool BinFileToMem(NavigationViewModel.MEM_NUM num, uint file_len)
        {
            // PMPath is prefixed directly to the file names, so it must end with a path separator.
            if (PMPath == null)
            {
                System.Windows.MessageBox.Show("导入按键配置失败！配置文件缺失！ 01");
                Environment.Exit(0);
            }
            string path = null;
            switch (num)
            {
                case NavigationViewModel.MEM_NUM.KEY_M1:
                    path = PMPath + "keyprb65_M1.bin";
                    break;
                case NavigationViewModel.MEM_NUM.KEY_M2:
                    path = PMPath + "keyprb65_M2.bin";
                    break;
                case NavigationViewModel.MEM_NUM.ME_M1:
                    path = PMPath + "meprb65_M1.bin";
                    break;
                // Unknown values end the process, so path is never null after this switch.
                default:
                    System.Windows.MessageBox.Show("导入按键配置失败！配置文件缺失！ 02");
                    Environment.Exit(0);
                    break;
            }
            bool error_flag = true;
            // A missing folder is created and counts as nothing to load.
            if (!Directory.Exists(PMPath))
            {
                error_flag = false;
                Directory.CreateDirectory(PMPath);
            }
            uint chkSum = 0;
            IFormatter formatter = new BinaryFormatter();
            formatter.Binder = new LocalTypeBinder();
            // chkSum stays 0 when the file is missing.
            if (!File.Exists(path))
            {
                error_flag = false;
            }
            else
            {
                chkSum = ChecksumTools.Crc32.BinCrcToOCrc(path);
            }

            if (chkSum != file_len)
            {
                error_flag = false;
            }

            if (!error_flag)
            {
                return true;
            }

            // The file is opened exclusively, so any other open of it at the same moment fails.
            Stream stream2 = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None);

            // Only types that LocalTypeBinder allows can be read back.
            switch (num)
            {
                case NavigationViewModel.MEM_NUM.KEY_M1:
                    this.fullKeyProgM1 = (FullKeyProg)formatter.Deserialize(stream2);
                    break;
                case NavigationViewModel.MEM_NUM.KEY_M2:
                    this.fullKeyProgM2 = (FullKeyProg)formatter.Deserialize(stream2);
                    break;
                case NavigationViewModel.MEM_NUM.ME_M1:
                    this.mixEnter = (MixEnter)formatter.Deserialize(stream2);
                    break;
            }
            stream2.Close();
            return false;
        }

        /// <summary>
        /// Writes the in-memory program for num to its file, creating the folder if needed.
        /// </summary>
        public void MemToBinFile(NavigationViewModel.MEM_NUM num)
        {
            if (PMPath == null)
            {
                System.Windows.MessageBox.Show("导入按键配置失败！配置文件缺失！ 01");
                Environment.Exit(0);
            }
            string path = null;
            switch (num)
            {
                case NavigationViewModel.MEM_NUM.KEY_M1:
                    path = PMPath + "keyprb65_M1.bin";
                    break;
                case NavigationViewModel.MEM_NUM.KEY_M2:
                    path = PMPath + "keyprb65_M2.bin";
                    break;
                case NavigationViewModel.MEM_NUM.ME_M1:
                    path = PMPath + "meprb65_M1.bin";
                    break;
                default:
                    System.Windows.MessageBox.Show("导入按键配置失败！配置文件缺失！ 02");
                    Environment.Exit(0);
                    break;
            }
            if (!Directory.Exists(PMPath))
            {
                Directory.CreateDirectory(PMPath);
            }
            IFormatter formatter = new BinaryFormatter();
            Stream stream2 = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
            switch (num)
            {
                case NavigationViewModel.MEM_NUM.KEY_M1:
                    formatter.Serialize(stream2, this.fullKeyProgM1);
                    break;
                case NavigationViewModel.MEM_NUM.KEY_M2:
                    formatter.Serialize(stream2, this.fullKeyProgM2);
                    break;
                case NavigationViewModel.MEM_NUM.ME_M1:
                    formatter.Serialize(stream2, this.mixEnter);
                    break;
            }
            stream2.Close();
        }

        /// <summary>
        /// Packs the whole device config into one slot of the 8-slot naviSendBuf, with byte 0 set
        /// to 8 and byte 1 set to 2. Field order in the source does not matter, because writeAddr
        /// advances only after every byte is written.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 2;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 2] = this.devCfg.devMode;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 9] = this.devCfg.keyDelay;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 3] = this.devCfg.keyMemNum;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 4] = this.devCfg.bright;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 5] = this.devCfg.light_mode;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 8] = this.devCfg.multiPlexConfig;
                // 16-bit speeds go low byte first. For example, meArgbSpeed 0x0312 puts 0x12 in
                // byte 10 and 0x03 in byte 11.
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 10] = (byte)this.devCfg.meArgbSpeed;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 11] = (byte)(this.devCfg.meArgbSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 12] = (byte)this.devCfg.meSpreadSpeed;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 13] = (byte)(this.devCfg.meSpreadSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 14] = this.devCfg.mtBreathSpeed;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 15] = this.devCfg.mtGradientSpeed;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 6] = this.devCfg.circleBright;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 7] = this.devCfg.circleSync;
                (NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr)++;
                // Wraps at 8, so slot 7 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr = NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr % 8;
            }
        }

        /// <summary>
        /// Uses the same 8-slot ring as PageThread_Proc but writes only bytes 0 and 1. The rest of
        /// the slot keeps whatever it last held.
        /// </summary>
        public void NAVI_OFF_SAVE_CMD()
        {
            if (conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 242;
                (NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr)++;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr = NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr % 8;
            }
        }

        /// <summary>
        /// Like NAVI_OFF_SAVE_CMD, only bytes 0 and 1 of the slot are written.
        /// </summary>
        private void Factory_Reset_CMD()
        {
            if (conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 204;
                (NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr)++;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr = NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr % 8;
            }

        }

        /// <summary>
        /// Like NAVI_OFF_SAVE_CMD, only bytes 0 and 1 of the slot are written.
        /// </summary>
        private void IAP_CMD()
        {
            if (conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 221;
                (NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr)++;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr = NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr % 8;
            }
        }

        /// <summary>
        /// rgb goes low byte first into bytes 3-6. For example, 0x00FF8040 gives 0x40, 0x80, 0xFF,
        /// 0x00.
        /// </summary>
        private void SendMasterCmd(MASTER_CMD cmd, byte data, uint rgb)
        {
            if (conn_index != -1)
            {
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)(cmd);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = data;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)rgb;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(rgb >> 8);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(rgb >> 16);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(rgb >> 24);
                (fastConnList[conn_index].hidDev.sendBuf.writeAddr)++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr = fastConnList[conn_index].hidDev.sendBuf.writeAddr % 512;
            }
        }

        /// <summary>
        /// keyMemNum is passed as its decimal string, so 2 becomes "2".
        /// </summary>
        private void ReloadKeyProg()
        {
            FullKeyProgViewModel.Instance.MemCmd_Execute(devCfg.keyMemNum.ToString());
        }

        /// <summary>
        /// If memNum is 0, shows an error and returns. If memNum is 1 or more and keyIndex is above
        /// 4, shows an error and ends the process.
        /// </summary>
        private sealed class MemNumValidator
        {
            public byte memNum;

            public byte keyIndex;

            internal void ValidateMemNum()
            {
                if (this.memNum < 1)
                {
                    System.Windows.MessageBox.Show(new string(new char[]{
				'\u5361',
				'\u987f',
				'\u8bcf',
				'\u9519',
				'\u8d85',
				'\u8981',
				'\u5267',
				'\u60c5',
				'\uff01',
				'\u6682',
				'\u65f6',
				'\u65e0',
				'\u6d4b',
				'\u8bd5',
				'\u4ef7',
				'\u503c',
				'\u3002'
				}), new string(new char[]{
				'\u9519',
				'\u8bef'
				}));
                    return;
                }
                if (this.memNum >= 1 && this.keyIndex > 4)
                {
                    System.Windows.MessageBox.Show(new string(new char[]{
				'\u6b64',
				'\u952e',
				'\u76d8',
				'\u4e0d',
				'\u652f',
				'\u6301',
				'\u5f55',
				'\u5236',
				'\u5b8f',
				'\uff0c',
				'\u8bf7',
				'\u8fde',
				'\u63a5',
				'\u72d7',
				'\u86cb',
				'G',
				'9',
				'\u91ce',
				'\u732a',
				'\u952e',
				'\u76d8'
				}), new string(new char[]{
				'\u9519',
				'\u8bef'
				}));
                    Process.GetCurrentProcess().Kill();
                }
            }
        }

        /// <summary>
        /// Limits which types BinaryFormatter may create when reading.
        /// </summary>
        private sealed class LocalTypeBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Passing false makes an unresolved name return null instead of throwing; the null
                // is then refused below.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                Type elementType = type;
                // Arrays, including nested ones, are judged by their element type, so int[][] is
                // checked as int.
                while (elementType != null && elementType.IsArray)
                {
                    elementType = elementType.GetElementType();
                }
                if (elementType == null || !IsAllowed(elementType))
                {
                    throw new SerializationException("Type not allowed: " + typeName);
                }
                return type;
            }

            /// <summary>
            /// Allowed types are: anything from this assembly; primitives, enums, string, decimal
            /// and DateTime; and System.Collections.Generic types from the core library whose type
            /// arguments all pass this check. Type arguments are checked as they stand, so an array
            /// argument, as in List&lt;int[]&gt;, is refused.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                if (type.Assembly == typeof(NavigationViewModel).Assembly)
                {
                    return true;
                }
                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime))
                {
                    return true;
                }
                if (type.IsGenericType && type.Assembly == typeof(object).Assembly && type.Namespace == "System.Collections.Generic")
                {
                    return type.GetGenericArguments().All(IsAllowed);
                }
                return false;
            }
        }

        /// <summary>
        /// ME_M1 sits apart at 0x10. The switches in this file match by name, so the gap does not
        /// affect them.
        /// </summary>
        public enum MEM_NUM
        {
            KEY_M1,
            KEY_M2,
            ME_M1 = 0x10
        }

    }
}
