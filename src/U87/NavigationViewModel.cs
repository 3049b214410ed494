using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.Windows;
using Helpers;
using System.Runtime.InteropServices;
using QuareNoEntityFramework.Sign;

namespace RenraDex.Keyboard.U87
{
    public partial class NavigationViewModel : ViewModelBase
    {
        public enum MEM_NUM
        {
            KEY_M1 = 0,
            KEY_M2 = 1,
            ME_M1 = 16,
            MT_M1 = 32,
            MB_ASSOCIATE_M1 = 48,
            CBK_M1 = 64,
            EQ_GAIN = 128,
        }
        [DllImport("msvcrt.dll", EntryPoint = "memcpy", CallingConvention = CallingConvention.Cdecl, SetLastError = false)]
        public unsafe static extern void memcpy(void* dst, void* src, int count);               
        
        private static NavigationViewModel instance;
        public G24_Config g24;
        public DevCfg devCfg;
        public LightCfg lightCfg;
        private FullKeyProgStruct _FullKeyProgStruct;
        public FullKeyProg fullKeyProg;
        public FullKeyProg fullKeyProgM1;
        public FullKeyProg fullKeyProgM2;
        private CBKProgStruct _CBKProgStruct;
        public ComboKeyProg cbkProg;
        private MixEnterStruct _MixEnterStruct;
        public MixEnter mixEnter;  
        public FullKeyProg importKeyprog;
        public ComboKeyProg importCBKProg;
        public MixEnter importMixEnter;
        public MixButtom mixButtom;
        public MixCircle mixCircle;
        public MixTop mixTop;
        public indicator_t indicator;
        private CBKProgStruct111 _CBKProgStruct111;
        
        private string programUrl;      
        private string dirPath;

        private bool _isFnPressed;
        private bool _isLoading;
        private bool _isFirstLoad;
        private bool _isHitTestVisible;
        private string _romVer;
        private bool _fn_ctrl_swap;
        private bool _num_led_reverse;
        private bool _auto_light_off;
        private bool _power_limit;
        public layer_key_t[] layer_key = new layer_key_t[4];
        
        private byte[] mem_buf = new byte[0x6000];
        private MixTopIO yMixTopIO = new MixTopIO();
        
        public EqGainData eqGainData = new EqGainData();
        #region 公共访问层属性
        public static NavigationViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new NavigationViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        public List<FastConn> fastConnList = new List<FastConn>();
        public int conn_index = -1;
        #endregion
        #region 构造
        uint[,] def_color = new uint[3, 3]{
        {
            0x70004A,
            0x34375110,
            0x31393434
        },
        {
            0x65004B,
            0x34375110,
            0x31393434
        },
        {
            0x6A004B,
            0x34375110,
            0x31393434
        }
    };
        private byte[] rcvBuf = new byte[10];
        public NavigationViewModel()
        {

        }
        #endregion
        #region 逻辑值与显示值转换属性
        public bool IsFnPressed
        {
            get { return this._isFnPressed; }
            set
            {
                this._isFnPressed = value;
                this.OnPropertyChanged(StringResource.s011);
            }
        }

        public bool IsLoading
        {
            get { return this._isLoading; }
            set
            {
                this._isLoading = value;
                this.OnPropertyChanged(StringResource.s012);
            }
        }

        public bool IsFirstLoad
        {
            get { return this._isFirstLoad; }
            set
            {
                this._isFirstLoad = value;
                this.OnPropertyChanged(StringResource.s013);
            }
        }

        public bool IsHitTestVisible
        {
            get { return this._isHitTestVisible; }
            set
            {
                this._isHitTestVisible = value;
                this.OnPropertyChanged(StringResource.s014);
            }
        }

        public byte KeyDelay
        { 
            get { return this.devCfg.keyDelay; }
            set 
            { 
                if(this.devCfg.keyDelay != value)
                {
                    this.devCfg.keyDelay = value;
                    this.OnPropertyChanged(StringResource.s015);
                    this.newTaskID++;
                }
            }
        }
        public byte DevPlexConfig
        {
            get { return this.devCfg.devPlexConfig; }
            set 
            {
                this.devCfg.devPlexConfig = value;
                this.OnPropertyChanged(StringResource.s016);
            }
        }
        public bool IsUsbMode
        {
            get
            {
                if((devCfg.devPlexConfig & 0b00000111) == 0b00000101)
                {
                    return true;
                }
                return false;
            }
        }
        public bool IsLowPower
        {
            get
            {
                if(IsUsbMode == false && (devCfg.devPlexConfig & 0b00001000) == 0b00001000)
                {
                    return true;
                }
                return false;
            }
        }        
        public int MB_Mode
        {
            get
            { return Instance.mixButtom.mode; }
            set
            {
                Instance.mixButtom.mode = (byte)value;
                if (conn_index != -1)
                {
                    fastConnList[conn_index].mb_mode = (byte)value;
                }
                this.OnPropertyChanged(StringResource.s017);
            }
        }
        public int MC_Mode
        {
            get
            { return Instance.mixCircle.mode; }
            set
            {
                if(Instance.mixCircle.mode != value)
                {
                    Instance.mixCircle.mode = (byte)value;
                    this.OnPropertyChanged(StringResource.s018);
                }
            }
        }
        public bool MC_Sync
        {
            get
            { return Convert.ToBoolean(Instance.devCfg.circleSync); }
            set
            { 
                if(Instance.devCfg.circleSync != Convert.ToByte(value))
                {
                    Instance.devCfg.circleSync = Convert.ToByte(value);
                    this.OnPropertyChanged(StringResource.s019);
                    this.newTaskID++;
                    if(Instance.devCfg.circleSync == 1)
                    {
                        MixCircleViewModel.Instance.PageCmd.Execute("SUB_CLOSE");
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
                if(Instance.devCfg.bright != value)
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
                    devCfg.multiPlexConfig |= (1 << 0);
                    if(conn_index != -1)
                    {
                        fastConnList[conn_index].is_mb_actived = 0x01;
                    }                    
                }
                else
                {
                    devCfg.multiPlexConfig &= 0b11111110;
                    if (conn_index != -1)
                    {
                        fastConnList[conn_index].is_mb_actived = 0x00;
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
                return false;
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig |= (1 << 1);
                }
                else
                {
                    devCfg.multiPlexConfig &= 0b11111101;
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
                return false;
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig |= (1 << 2);
                }
                else
                {
                    devCfg.multiPlexConfig &= 0b11111011;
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
                return false;
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig |= (1 << 4);
                }
                else
                {
                    devCfg.multiPlexConfig &= 0b11101111;
                }
                this.OnPropertyChanged(StringResource.s020);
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
                return false;
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig |= (1 << 3);
                }
                else
                {
                    devCfg.multiPlexConfig &= 0b11110111;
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
                return false;
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig |= (1 << 5);
                }
                else
                {
                    devCfg.multiPlexConfig &= 0b11011111;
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
                return (byte)(devCfg.multiPlexConfig2 & 0x0F);
            }
            set
            {
                if((byte)(devCfg.multiPlexConfig2 & 0x0F) != value)
                {
                    devCfg.multiPlexConfig2 = (byte)(devCfg.multiPlexConfig2 & 0xF0);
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
                return false;
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig2 |= (1 << 4);
                }
                else
                {
                    devCfg.multiPlexConfig2 &= 0b11101111;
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
                return false;
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig2 |= (1 << 5);
                }
                else
                {
                    devCfg.multiPlexConfig2 &= 0b11011111;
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
                return false;
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig2 |= (1 << 6);
                }
                else
                {
                    devCfg.multiPlexConfig2 &= 0b10111111;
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
                return false;
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig2 |= (1 << 7);
                }
                else
                {
                    devCfg.multiPlexConfig2 &= 0b01111111;
                }
                newTaskID++;
            }
        }
        public bool FnCtrlSwap
        {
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
                    devCfg.multiPlexConfig3 |= (1 << 0);
                }
                else
                {
                    devCfg.multiPlexConfig3 &= 0b11111110;
                }
                newTaskID++;
            }
        }
        public bool NumLedReverse
        {
            get
            {
                if ((devCfg.multiPlexConfig3 & 0x02) != 0)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig3 |= (1 << 1);
                }
                else
                {
                    devCfg.multiPlexConfig3 &= 0b11111101;
                }
                newTaskID++;
            }
        }
        public bool AutoLightOff
        {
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
                    devCfg.multiPlexConfig3 |= (1 << 2);
                }
                else
                {
                    devCfg.multiPlexConfig3 &= 0b11111011;
                }
                newTaskID++;
            }
        }
        public bool PowerLimit
        {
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
                    devCfg.multiPlexConfig |= (1 << 7);
                }
                else
                {
                    devCfg.multiPlexConfig &= 0b01111111;
                }
                newTaskID++;
            }
        }
        public string RomVer
        {
            get { return "U" + this._romVer; }
            set
            {
                this._romVer = value;
                this.OnPropertyChanged(StringResource.s021);
            }
        }
        #endregion
        #region 页面流程
        public override bool LoadedCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (conn_index != -1)
            {
                if(conn_index > fastConnList.Count - 1)
                {
                    MainWindowViewModel.Restart(StringResource.s022);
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
            MainWindowViewModel.Instance.PageCmd.Execute("CLOSE");
        }
        public void Hid_Disconnected(Object sender, EventArgs e)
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
            if (index != -1)
            {
#if LightSync
                LightSync.SyncDeviceViewModel.Instance.SyncList_Remove(fastConnList[index].dev_path);
#endif
                CommonMusic.Instance.DisConnect(fastConnList[index]);
                fastConnList.RemoveAt(index);
            }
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
                MainWindowViewModel.Restart(StringResource.s023);
            }
            if(fastConnList[conn_index].hidDev == null)
            {
                bool _result = false;
                fastConnList[conn_index].hidDev = new USBLib.UsbDevice(MainWindowViewModel.Instance.mainHandle, MainWindowViewModel.Instance.newDevPath, MainWindowViewModel.Instance.CalvaTecSeries[(int)MainWindowViewModel.DEV_PID_INDEX.U87, 3], new USBLib.UsbDevice.DataRcvHandler(this.HidRcvProc), new EventHandler(this.Hid_Disconnected), out _result);
                CommonMusic.Instance.Connect(fastConnList[conn_index]);                
            }
            MainWindowViewModel.Instance.curUsbDev = fastConnList[conn_index].hidDev;
            this.PageCmd.Execute("OPEN");
            this.PageCmd.Execute("KEY_PROG");
        }
        public override bool PageCmd_CanExecute(object parameter) { return true; }
        private NaviPageCMD PageToCmd(Uri page)
        {
            if (page == null)
            {
                return NaviPageCMD.NULL;
            }
            switch (page.ToString())
            {
                case "U87/FullKeyProg.xaml":
                    return NaviPageCMD.KEY_PROG;
                case "U87/ComboKeyProg.xaml":
                    return NaviPageCMD.COMBO_KEY_PROG;
                case "U87/MixButtom.xaml":
                    return NaviPageCMD.MIX_BUTTOM;
                case "U87/MixCircle.xaml":
                    return NaviPageCMD.MIX_CIRCLE;
                case "U87/MixEnter.xaml":
                    return NaviPageCMD.MIX_ENTER;
                case "U87/MixTop.xaml":
                    return NaviPageCMD.MIX_TOP;
                case "U87/Settings.xaml":
                    return NaviPageCMD.SETTING;
                case "U87/About.xaml":
                    return NaviPageCMD.ABOUT;
                default:
                    return NaviPageCMD.NULL;
            }
        }
        public override void PageCmd_Execute(object parameter)
        {
            NaviPageCMD cmd = (NaviPageCMD)Enum.Parse(typeof(NaviPageCMD), (String)parameter, true);            
            if (cmd == PageToCmd(this.CurPage))
            {
                return;
            }
            switch (cmd)
            {
                case NaviPageCMD.OPEN:
                    this.fullKeyProgM1 = new FullKeyProg();
                    this.fullKeyProgM2 = new FullKeyProg();
                    this.cbkProg = new ComboKeyProg();
                    this.mixEnter = new MixEnter();
                    if (tPage == null)
                    {
                        this.PageThreadInit(30);
                    }
                    mre.Set();
                    this.IsEnabled = true;
                    this.IsHitTestVisible = true;
                    if (conn_index != -1)
                    {
                        fastConnList[conn_index].hidDev.ConnMode = USBLib.UsbDevice.Mode.INIT;
                    }
                    else
                    {
                        MainWindowViewModel.Restart(StringResource.s024);
                    }
                    INIT_CMD_sEND(INIT_CMD.INIT_START);
                    break;

                case NaviPageCMD.KEY_PROG:
                    FullKeyProgViewModel.Instance.CurPage = null;
                    this.CurPage = new Uri("U87/FullKeyProg.xaml", UriKind.Relative);
                    break;

                case NaviPageCMD.COMBO_KEY_PROG:
                    FullKeyProgViewModel.Instance.CurPage = null;
                    this.CurPage = new Uri("U87/ComboKeyProg.xaml", UriKind.Relative);
                    break;

                case NaviPageCMD.MIX_BUTTOM:
                    fastConnList[conn_index].light_sync_state = 0;
                    MixButtomViewModel.Instance.CurPage = null;
                    this.CurPage = new Uri("U87/MixButtom.xaml", UriKind.Relative);
                    break;
                case NaviPageCMD.MIX_ATTACH:
                    break;
                case NaviPageCMD.MIX_TOP:
                    this.CurPage = new Uri("U87/MixTop.xaml", UriKind.Relative);
                    break;

                case NaviPageCMD.MIX_ENTER:
                    MixEnterViewModel.Instance.CurPage = null;
                    this.CurPage = new Uri("U87/MixEnter.xaml", UriKind.Relative);
                    break;

                case NaviPageCMD.MIX_CIRCLE:
                    MixCircleViewModel.Instance.CurPage = null;
                    this.CurPage = new Uri("U87/MixCircle.xaml", UriKind.Relative);
                    break;

                case NaviPageCMD.CLOSE:
                    if (this.CurPage == null)
                    {
                        this.IsEnabled = false;
                        MainWindowViewModel.Instance.IsPageShow = true;
                    }
                    else
                    {
                        if (this.CurPage.ToString() == "U87/MixButtom.xaml")
                        {
                            if (MixButtomViewModel.Instance.CurPage != null)
                            {
                                MixButtomViewModel.Instance.PageCmd.Execute("SUB_CLOSE");
                            }
                            else
                            {
                                this.IsEnabled = false;
                                MainWindowViewModel.Instance.IsPageShow = true;
                            }
                        }
                        else if (this.CurPage.ToString() == "U87/MixCircle.xaml")
                        {
                            if (MixCircleViewModel.Instance.CurPage != null)
                            {
                                MixCircleViewModel.Instance.PageCmd.Execute("SUB_CLOSE");
                            }
                            else
                            {
                                this.IsEnabled = false;
                                MainWindowViewModel.Instance.IsPageShow = true;
                            }
                        }
                        else
                        {
                            this.IsEnabled = false;
                            MainWindowViewModel.Instance.IsPageShow = true;
                        }                        
                    }
                    break;

                case NaviPageCMD.SETTING:
                    this.CurPage = new Uri("U87/Settings.xaml", UriKind.Relative);
                    break;

                case NaviPageCMD.ABOUT:
                    this.CurPage = new Uri("U87/About.xaml", UriKind.Relative);
                    break;

                case NaviPageCMD.FACTORY_RESET:
                    DEV_RESET_SEND();
                    IsHitTestVisible = false;
                    break;

                case NaviPageCMD.IAP_MODE:
                    DEV_IAP_CMD();
                    IsHitTestVisible = false;
                    break;

                case NaviPageCMD.TEST:
                    IsEnabled = true;
                    break;
            }
        }
        #endregion

        #region 指令下发
        private void INIT_CMD_sEND(INIT_CMD cmd)
        {
            if (conn_index != -1)
            {
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = 0x00;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
        #region 档案读取写入
        private bool BinFileReadOut(MEM_NUM num, UInt32 uid)
        {
            if (programUrl == null)
            {
                MessageBox.Show(StringResource.s025);
                Environment.Exit(0);
            }
            String file_url = null;
            switch(num)
            {
                case MEM_NUM.KEY_M1:
                    file_url = programUrl + StringResource.s026;
                    break;
                case MEM_NUM.KEY_M2:
                    file_url = programUrl + StringResource.s027; ;
                    break;
                case MEM_NUM.ME_M1:
                    file_url = programUrl + StringResource.s028;
                    break;
                case MEM_NUM.CBK_M1:
                    file_url = programUrl + StringResource.s029;
                    break;
                default:
                    MessageBox.Show(StringResource.s030);
                    Environment.Exit(0);
                    break;
            }
            bool is_default = true;
            
            if (!Directory.Exists(programUrl))
            {
                is_default = false;
                Directory.CreateDirectory(programUrl);
            }
            uint stringToHash = 0;
            IFormatter formatter = new BinaryFormatter();
            if (!File.Exists(file_url))
            {
                is_default = false;
            }
            else
            {
                stringToHash = ChecksumTools.Crc32.BinCrcToOCrc(file_url);
            }
            if(stringToHash != uid)
            {
                is_default = false;
            }
            if (is_default == false)
            {
                return true;
            }
            using (Stream streamRead = new FileStream(file_url, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                switch(num)
                {
                    case MEM_NUM.KEY_M1:
                        this.fullKeyProgM1 = (FullKeyProg)formatter.Deserialize(streamRead);
                        break;
                    case MEM_NUM.KEY_M2:
                        this.fullKeyProgM2 = (FullKeyProg)formatter.Deserialize(streamRead);
                        break;
                    case MEM_NUM.ME_M1:
                        this.mixEnter = (MixEnter)formatter.Deserialize(streamRead);
                        break;
                    case MEM_NUM.CBK_M1:
                        this.cbkProg = (ComboKeyProg)formatter.Deserialize(streamRead);
                        break;
                } 
            }
            return false;
        }
        public void MemToBinFile(MEM_NUM num, bool is_export, string full_name)
        {
            String file_url = null;
            if (is_export)
            {
                if (full_name == null)
                {
                    MessageBox.Show(StringResource.s031);
                    return;
                }
                file_url = full_name;
            }
            else
            {
                if (programUrl == null)
                {
                    MessageBox.Show(StringResource.s032);
                    Environment.Exit(0);
                }
                if (!Directory.Exists(programUrl))
                {
                    Directory.CreateDirectory(programUrl);
                }
                switch (num)
                {
                    case MEM_NUM.KEY_M1:
                        file_url = programUrl + StringResource.s026;
                        break;
                    case MEM_NUM.KEY_M2:
                        file_url = programUrl + StringResource.s027;
                        break;
                    case MEM_NUM.CBK_M1:
                        file_url = programUrl + StringResource.s029;
                        break;
                    case MEM_NUM.ME_M1:
                        file_url = programUrl + StringResource.s028;
                        break;
                    case MEM_NUM.MB_ASSOCIATE_M1:
                        file_url = programUrl + StringResource.s033;
                        break;
                    default:
                        MessageBox.Show(StringResource.s030);
                        Environment.Exit(0);
                        break;
                }                
            }
            if (file_url == null)
            {
                MessageBox.Show(StringResource.s034);
                return;
            }
            IFormatter formatter = new BinaryFormatter();
            Stream streamWrite = new FileStream(file_url, FileMode.Create, FileAccess.Write, FileShare.None);
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    fullKeyProgM1.uid = 0x20AD0001;
                    formatter.Serialize(streamWrite, fullKeyProgM1);
                    break;
                case MEM_NUM.KEY_M2:
                    fullKeyProgM2.uid = 0x20AD0001;
                    formatter.Serialize(streamWrite, fullKeyProgM2);
                    break;
                case MEM_NUM.CBK_M1:
                    cbkProg.uid = 0x20AD0005;
                    formatter.Serialize(streamWrite, cbkProg);
                    break;
                case MEM_NUM.ME_M1:
                    mixEnter.uid = 0x20AD0002;
                    formatter.Serialize(streamWrite, mixEnter);
                    break;
                case MEM_NUM.MT_M1:
                    yMixTopIO.uid = 0x20AD0003;
                    if(yMixTopIO.led == null)
                    {
                        yMixTopIO.led = new MT_Led[17, 6];
                    }
                    for (uint j = 0; j < 17; j++)
                    {
                        for (uint i = 0; i < 6; i++)
                        {
                            yMixTopIO.led[j,i] = mixTop.led[j,i];
                        }
                    }
                    formatter.Serialize(streamWrite, yMixTopIO);
                    break;
                case MEM_NUM.MB_ASSOCIATE_M1:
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
                    fastConnList[conn_index].associateIO.uid = 0x20AD0004;
                    formatter.Serialize(streamWrite, fastConnList[conn_index].associateIO);
                    break;
            }
            streamWrite.Close();
        }
        public bool BinFileToMem(MEM_NUM num, string full_name)
        {
            if (full_name == null)
            {
                MessageBox.Show(StringResource.s035);
                return false;
            }
            IFormatter formatter = new BinaryFormatter { Binder = new ImportBinder() };
            if (!File.Exists(full_name))
            {
                return false;
            }
            
            Stream streamRead = new FileStream(full_name, FileMode.Open, FileAccess.Read, FileShare.None);
            
            if(num == MEM_NUM.KEY_M1 || num == MEM_NUM.KEY_M2)
            {
                try
                {
                    importKeyprog = (FullKeyProg)formatter.Deserialize(streamRead);
                }
                catch
                {
                    MessageBox.Show(StringResource.s036);
                    return false;
                }
                if (importKeyprog.uid != 0x20AD0001)
                {
                    MessageBox.Show(StringResource.s037);
                    return false;
                }
            }           
            else if (num == MEM_NUM.CBK_M1)
            {
                try
                {
                    importCBKProg = (ComboKeyProg)formatter.Deserialize(streamRead);
                }
                catch
                {
                    MessageBox.Show(StringResource.s036);
                    return false;
                }
                if (importCBKProg.uid != 0x20AD0005)
                {
                    MessageBox.Show(StringResource.s037);
                    return false;
                }
            }
            else if (num == MEM_NUM.ME_M1)
            {
                try
                {
                    importMixEnter = (MixEnter)formatter.Deserialize(streamRead);
                }
                catch
                {
                    MessageBox.Show(StringResource.s038);
                    return false;
                }
                if (importMixEnter.uid != 0x20AD0002)
                {
                    MessageBox.Show(StringResource.s039);
                    return false;
                }
            }
            else if (num == MEM_NUM.MT_M1)
            {
                try
                {
                    yMixTopIO = (MixTopIO)formatter.Deserialize(streamRead);
                }
                catch
                {
                    MessageBox.Show(StringResource.s040);
                    return false;
                }
                if (yMixTopIO.uid != 0x20AD0003)
                {
                    MessageBox.Show(StringResource.s041);
                    return false;
                }
            }
            streamRead.Close();

            streamRead = new FileStream(full_name, FileMode.Open, FileAccess.Read, FileShare.None);
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    this.fullKeyProgM1 = (FullKeyProg)formatter.Deserialize(streamRead);
                    fullKeyProg = fullKeyProgM1;
                    break;
                case MEM_NUM.KEY_M2:
                    this.fullKeyProgM2 = (FullKeyProg)formatter.Deserialize(streamRead);
                    fullKeyProg = fullKeyProgM2;
                    break;
                case MEM_NUM.CBK_M1:
                    this.cbkProg = (ComboKeyProg)formatter.Deserialize(streamRead);
                    break;
                case MEM_NUM.ME_M1:
                    this.mixEnter = (MixEnter)formatter.Deserialize(streamRead);
                    break;
                case MEM_NUM.MT_M1:
                    yMixTopIO = (MixTopIO)formatter.Deserialize(streamRead);
                    for (uint j = 0; j < 17; j++)
                    {
                        for (uint i = 0; i < 6; i++)
                        {
                            mixTop.led[j,i] = yMixTopIO.led[j,i];
                        }
                    }
                    break;
            }
            streamRead.Close();
            return true;
        }

        public bool BinFileToAssociate(string fullPath, int _conn_index)
        {
            if (fullPath == null)
            {
                MessageBox.Show(StringResource.s042);
                return false;
            }
            IFormatter formatter = new BinaryFormatter { Binder = new ImportBinder() };
            if (!File.Exists(fullPath))
            {
                return false;
            }


            using (Stream streamRead = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                if(_conn_index < fastConnList.Count)
                {
                    fastConnList[_conn_index].associateIO = (FastConn.AssociateIO)formatter.Deserialize(streamRead);
                }                
            }
            if (fastConnList[_conn_index].associateIO.list == null)
            {
                fastConnList[_conn_index].associateIO.list = new ObservableCollection<MixButtomAssociate>();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(delegate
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

        #region 灯效拟合档案储存
        public void EqGainToBinFile(MEM_NUM num, bool is_export, string path, string full_name)
        {
            String file_url = null;
            if (is_export)
            {
                if (full_name == null)
                {
                    MessageBox.Show(StringResource.s031);
                    return;
                }
                file_url = full_name;
            }
            else
            {
                if (path == null)
                {
                    MessageBox.Show(StringResource.s032);
                    Environment.Exit(0);
                }
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                if (num == MEM_NUM.EQ_GAIN)
                {
                    file_url = path + StringResource.s043;
                }
                else
                {
                    MessageBox.Show(StringResource.s030);
                    Environment.Exit(0);
                }
            }
            if (file_url == null)
            {
                MessageBox.Show(StringResource.s034);
                return;
            }
            IFormatter formatter = new BinaryFormatter();
            Stream streamWrite = new FileStream(file_url, FileMode.Create, FileAccess.Write, FileShare.None);
            if (num == MEM_NUM.EQ_GAIN)
            {
                eqGainData.uid = 0x20AD0007;
                if(eqGainData.gain == null)
                {
                    eqGainData.gain = new sbyte[2, 6];
                    for (uint i = 0; i < 2; i++)
                    {
                        for (uint j = 0; j < 6; j++)
                        {
                            eqGainData.gain[i, j] = 0;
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

                formatter.Serialize(streamWrite, eqGainData);
            }
            streamWrite.Close();
        }
        public bool BinFileToEqGain(string fullPath)
        {
            if (fullPath == null)
            {
                MessageBox.Show(StringResource.s045);
                return false;
            }
            IFormatter formatter = new BinaryFormatter();
            if (!File.Exists(fullPath))
            {
                return false;
            }
            Stream streamRead = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.None);
            eqGainData = (EqGainData)formatter.Deserialize(streamRead);
            streamRead.Close();
            if(eqGainData.gain == null)
            {
                eqGainData.gain = new sbyte[2, 6];
                eqGainData.uid = 0x20AD0007;
                for (uint i = 0; i < 2; i++)
                {
                    for (uint j = 0; j < 6; j++)
                    {
                        eqGainData.gain[i, j] = 0;
                    }
                }
            }
            if(eqGainData.main_gain == null)
            {
                eqGainData.main_gain = new sbyte[2];
                for (uint j = 0; j < 2; j++)
                {
                    eqGainData.main_gain[j] = 12;
                }
            }
            return true;
        }
        #endregion

        #region 灯效拟合档案储存
        public void EqGainSave()
        {
            if(programUrl != null)
            {
                EqGainToBinFile(MEM_NUM.EQ_GAIN, false, programUrl, null);
            }
        }
        #endregion

        #region 时基线程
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
        #endregion
        #region 恢复出厂设置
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
        private void DEV_RESET_SEND()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xCC;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }
        void DEV_IAP_CMD()
        {
            if(conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xDD;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
            else
            {
                Instance.fastConnList[0].hidDev.naviSendBuf.data[Instance.fastConnList[0].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[0].hidDev.naviSendBuf.data[Instance.fastConnList[0].hidDev.naviSendBuf.writeAddr, 1] = 0xDD;
                Instance.fastConnList[0].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[0].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }
        #endregion
        
        public void LAG_TEST_CMD()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xDE;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }            
        }
        private void SEND_CMD(MASTER_CMD cmd, byte set_num, uint color)
        {
            if (conn_index != -1)
            {
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)cmd;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = set_num;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(color);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(color >> 8);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(color >> 16);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(color >> 24);
                fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
            }            
        }

        private void KEY_MEM_CMD_SEND()
        {
            FullKeyProgViewModel.Instance.MemCmd_Execute(devCfg.keyMemNum.ToString());
        }

    }
}
