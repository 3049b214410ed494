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
using ObfuscatorRuntime;

namespace RenraDex.Keyboard.U98
{
    public partial class NavigationViewModel : Helpers.ViewModelBase
    {
        private static NavigationViewModel _instance;
        
        public G24_Config g24;
        public DevCfg devCfg;
        public LightCfg lightCfg;
        private FullKeyProgStruct _fullKeyProgStruct;
        public FullKeyProg fullKeyProg;
        public FullKeyProg fullKeyProgM1;
        public FullKeyProg fullKeyProgM2;
        private CBKProgStruct _cBKProgStruct;
        public ComboKeyProg cbkProg;
        private MixEnterStruct _mixEnterStruct;
        public MixEnter mixEnter;
        public FullKeyProg importKeyprog;
        public ComboKeyProg importCBKProg;
        public MixEnter importMixEnter;
        public MixButtom mixButtom;
        public MixCircle mixCircle;
        public MixTop mixTop;
        public indicator_t indicator;
        private CBKProgStruct111 _cBKProgStruct111;
        private string _path_AppFolder;
        private string _selectIni;
        private bool _fnDisplay;
        private bool _loading;
        private bool _firstLoad;
        private bool _canClick;
        private string _photoName;
        private bool _lightSetting;
        private bool _macroAllSetting;
        private bool _mainDeviceSetting;
        private bool _overclockDeviceSetting;

        [DllImport("msvcrt.dll", EntryPoint = "memcpy", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void memcpy(void* dst, void* src, int count);

        #region 变量：FullKeyProgStruct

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
            set { _instance = value; }
        }

        private byte[] macro_all_data = new byte[24576];

        /// <summary>
        /// 层切换
        /// </summary>
        public layer_key_t[] layer_key = new layer_key_t[4];

        private MixTopIO _mt_map_io = new MixTopIO();

        public EqGainData eqGainData = new EqGainData();

        public List<FastConn> fastConnList = new List<FastConn>();
        public int conn_index = -1;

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

        #endregion

        #region 播放速度设置
        uint[,] speed = new uint[3, 3] { { 0x0070004A, 0x34375110, 0x31393434 }, { 0x0065004B, 0x34375110, 0x31393434 }, { 0x006A004B, 0x34375110, 0x31393434 } };
        #endregion

        private byte[] _cmdData = new byte[10];

        public bool IsFnPressed
        {
            get => _fnDisplay;
            set { _fnDisplay = value; OnPropertyChanged(HiddenStrings.Get(16698)); }
        }

        public bool IsLoading
        {
            get => _loading;
            set { _loading = value; OnPropertyChanged(HiddenStrings.Get(16724)); }
        }

        public bool IsFirstLoad
        {
            get => _firstLoad;
            set { _firstLoad = value; OnPropertyChanged(HiddenStrings.Get(16746)); }
        }

        public bool IsHitTestVisible
        {
            get => _canClick;
            set { _canClick = value; OnPropertyChanged(HiddenStrings.Get(21428)); }
        }

        public byte KeyDelay
        {
            get => devCfg.keyDelay;
            set
            {
                if (devCfg.keyDelay != value)
                {
                    devCfg.keyDelay = value;
                    OnPropertyChanged(HiddenStrings.Get(27480));
                    newTaskID++;
                }
            }
        }


        #region 主键盘设置

        public byte DevPlexConfig
        {
            get => devCfg.devPlexConfig;
            set
            {
                devCfg.devPlexConfig = value;
                OnPropertyChanged(HiddenStrings.Get(27500));
            }
        }

        /// <summary>
        /// USB模式切换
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
        /// 低功耗开关
        /// </summary>
        public bool IsLowPower
        {
            get
            {
                if (!IsUsbMode && (devCfg.devPlexConfig & 8) == 8)
                    return true;
                return false;
            }
        }

        #endregion

        #region 按键组设置

        /// <summary>
        /// 混合底部模式
        /// </summary>
        public int MB_Mode
        {
            get => Instance.mixButtom.mode;
            set
            {
                Instance.mixButtom.mode = (byte)value;
                if (conn_index != -1)
                {
                    fastConnList[conn_index].mb_mode = (byte)value;
                }
                OnPropertyChanged(HiddenStrings.Get(21498));
            }
        }

        /// <summary>
        /// 混合中控模式
        /// </summary>
        public int MC_Mode
        {
            get => Instance.mixCircle.mode;
            set
            {
                if (Instance.mixCircle.mode != value)
                {
                    Instance.mixCircle.mode = (byte)value;
                    OnPropertyChanged(HiddenStrings.Get(27530));
                }
            }
        }

        /// <summary>
        /// 混合中控灯光同步开关
        /// </summary>
        public bool MC_Sync
        {
            get => Convert.ToBoolean(Instance.devCfg.circleSync);
            set
            {
                if (Instance.devCfg.circleSync != Convert.ToByte(value))
                {
                    Instance.devCfg.circleSync = Convert.ToByte(value);
                    OnPropertyChanged(HiddenStrings.Get(27548));
                    newTaskID++;
                    if (Instance.devCfg.circleSync == 1)
                    {
                        MixCircleViewModel.Instance.PageCmd.Execute(HiddenStrings.Get(12286));
                    }
                }
            }
        }

        /// <summary>
        /// 按键机械灯亮度
        /// </summary>
        public int Bright
        {
            get => Instance.devCfg.bright;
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
        /// 按键机械灯模式
        /// </summary>
        public byte LightMode
        {
            get => Instance.devCfg.light_mode;
            set
            {
                if (Instance.devCfg.light_mode != value)
                {
                    Instance.devCfg.light_mode = value;
                    Instance.newTaskID++;
                }
            }
        }

        #endregion

        #region 设置
        #region 00 Work Setting
        /// <summary>
        /// 混合底部启用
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
                if (value == true)
                {
                    devCfg.multiPlexConfig |= 1;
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
                        fastConnList[conn_index].light_sync_state = 0;
                    }
                }
                newTaskID++;
            }
        }

        /// <summary>
        /// 混合顶部启用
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
                if (value == true)
                {
                    devCfg.multiPlexConfig |= 2;
                }
                else
                {
                    devCfg.multiPlexConfig &= 0xFD;
                }
                newTaskID++;
            }
        }

        /// <summary>
        /// 混合回车启用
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
                if (value == true)
                {
                    devCfg.multiPlexConfig |= 4;
                }
                else
                {
                    devCfg.multiPlexConfig &= 0xFB;
                }
                newTaskID++;
            }
        }

        /// <summary>
        /// 混合回车整体模式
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
                if (value == true)
                {
                    devCfg.multiPlexConfig |= 16;
                }
                else
                {
                    devCfg.multiPlexConfig &= 0xEF;
                }
                OnPropertyChanged(HiddenStrings.Get(27566));
                newTaskID++;
            }
        }

        /// <summary>
        /// 混合中控启用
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
                if (value == true)
                {
                    devCfg.multiPlexConfig |= 8;
                }
                else
                {
                    devCfg.multiPlexConfig &= 0xF7;
                }
                newTaskID++;
            }
        }

        /// <summary>
        /// 无线休眠开关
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
                if (value == true)
                {
                    devCfg.multiPlexConfig |= 32;
                }
                else
                {
                    devCfg.multiPlexConfig &= 0xDF;
                }
                newTaskID++;
            }
        }

        #endregion

        #region 01 Light Setting

        /// <summary>
        /// 亮度数值
        /// </summary>
        public byte MixCircleBright
        {
            get => Instance.devCfg.circleBright;
            set
            {
                if (Instance.devCfg.circleBright != value)
                {
                    Instance.devCfg.circleBright = value;
                    Instance.newTaskID++;
                }
            }
        }

        #endregion
        #region 02 Performance Setting
        /// <summary>
        /// 休眠时间
        /// </summary>
        public byte SleepTime
        {
            get => (byte)(devCfg.multiPlexConfig2 & 0x0F);
            set
            {
                if ((byte)(devCfg.multiPlexConfig2 & 0x0F) != value)
                {
                    devCfg.multiPlexConfig2 &= 0xF0;
                    devCfg.multiPlexConfig2 |= value;
                    Instance.newTaskID++;
                }
            }
        }

        /// <summary>
        /// 报告率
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
                if (value == true)
                {
                    devCfg.multiPlexConfig2 |= 16;
                }
                else
                {
                    devCfg.multiPlexConfig2 &= 0xEF;
                }
                newTaskID++;
            }
        }

        /// <summary>
        /// 组合键开关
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
                if (value == true)
                {
                    devCfg.multiPlexConfig2 |= 32;
                }
                else
                {
                    devCfg.multiPlexConfig2 &= 0xDF;
                }
                newTaskID++;
            }
        }

        /// <summary>
        /// WINDOWS锁定按键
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
                if (value == true)
                {
                    devCfg.multiPlexConfig2 |= 64;
                }
                else
                {
                    devCfg.multiPlexConfig2 &= 0xBF;
                }
                newTaskID++;
            }
        }

        /// <summary>
        /// 组合键开关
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
                if (value == true)
                {
                    devCfg.multiPlexConfig2 |= 128;
                }
                else
                {
                    devCfg.multiPlexConfig2 &= 0x7F;
                }
                newTaskID++;
            }
        }

        /// <summary>
        /// FN键开关
        /// </summary>
        public bool FnCtrlSwap
        {
            get
            {
                if ((devCfg.multiPlexConfig3 & 1) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig3 |= 1;
                }
                else
                {
                    devCfg.multiPlexConfig3 &= 0xFE;
                }
                newTaskID++;
            }
        }

        /// <summary>
        /// NUM灯开关
        /// </summary>
        public bool NumLedReverse
        {
            get
            {
                if ((devCfg.multiPlexConfig3 & 2) != 0)
                    return true;
                return false;
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig3 |= 2;
                }
                else
                {
                    devCfg.multiPlexConfig3 &= 0xFD;
                }
                newTaskID++;
            }
        }

        /// <summary>
        /// 自动灯光关闭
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
                if (value == true)
                {
                    devCfg.multiPlexConfig3 |= 4;
                }
                else
                {
                    devCfg.multiPlexConfig3 &= 0xFB;
                }
                newTaskID++;
            }
        }

        /// <summary>
        /// 大功率单灯限制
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
                if (value == true)
                {
                    devCfg.multiPlexConfig |= 128;
                }
                else
                {
                    devCfg.multiPlexConfig &= 0x7F;
                }
                newTaskID++;
            }
        }

        #endregion
        #endregion

        #region 版本信息
        /// <summary>
        /// Rom版本
        /// </summary>
        public string RomVer
        {
            get => HiddenStrings.Get(110464) + _photoName;
            set
            {
                _photoName = value;
                OnPropertyChanged(HiddenStrings.Get(21564));
            }
        }

        #endregion

        #region PageCmd

        public override bool LoadedCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// 关闭时关闭线程读写，发送保存命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (conn_index != -1)
            {
                if (conn_index > fastConnList.Count - 1)
                {
                    MainWindowViewModel.Restart(HiddenStrings.Get(27614));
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

            MainWindowViewModel.Instance.PageCmd.Execute(HiddenStrings.Get(110480));
        }

        /// <summary>
        /// 设备断开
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
            if (index != -1)
            {
                SyncDeviceViewModel.Instance.SyncList_Remove(fastConnList[index].dev_path);
                CommonMusic.Instance.DisConnect(fastConnList[index]);
                fastConnList.RemoveAt(index);
            }
            if (index != -1 && index == conn_index)
            {
                conn_index = -1;
                CurPage = null;
                IsEnabled = false;
                MainWindowViewModel.Instance.IsPageShow = true;
                return;
            }
            if (index != -1 && index < conn_index)
            {
                conn_index--;
            }
        }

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
            if (conn_index < 0 || conn_index > fastConnList.Count - 1)
            {
                MainWindowViewModel.Restart(HiddenStrings.Get(110500));
            }

            if (fastConnList[conn_index].hidDev == null)
            {
                bool isOpened = false;
                fastConnList[conn_index].hidDev = new USBLib.UsbDevice(MainWindowViewModel.Instance.mainHandle, MainWindowViewModel.Instance.newDevPath, MainWindowViewModel.Instance.CalvaTecSeries[(int)MainWindowViewModel.DEV_PID_INDEX.U98, 3], new USBLib.UsbDevice.DataRcvHandler(HidRcvProc), new EventHandler(Hid_Disconnected), out isOpened);
                CommonMusic.Instance.Connect(fastConnList[conn_index]);
            }

            MainWindowViewModel.Instance.curUsbDev = fastConnList[conn_index].hidDev;
            PageCmd.Execute(HiddenStrings.Get(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// 当前页面对应的命令
        /// </summary>
        private NaviPageCMD GetNaviPageCmd(Uri page)
        {
            if (page == null)
                return NaviPageCMD.NULL;

            string name = page.ToString();
            if (name == HiddenStrings.Get(27690))
                return NaviPageCMD.KEY_PROG;
            if (name == HiddenStrings.Get(27758))
                return NaviPageCMD.COMBO_KEY_PROG;
            if (name == HiddenStrings.Get(21696))
                return NaviPageCMD.MIX_BUTTOM;
            if (name == HiddenStrings.Get(27830))
                return NaviPageCMD.MIX_CIRCLE;
            if (name == HiddenStrings.Get(21886))
                return NaviPageCMD.MIX_ENTER;
            if (name == HiddenStrings.Get(21838))
                return NaviPageCMD.MIX_TOP;
            if (name == HiddenStrings.Get(27890))
                return NaviPageCMD.SETTING;
            if (name == HiddenStrings.Get(21942))
                return NaviPageCMD.ABOUT;
            return NaviPageCMD.NULL;
        }

        /// <summary>
        /// 页面切换事件
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            NaviPageCMD navigateState = (NaviPageCMD)Enum.Parse(typeof(NaviPageCMD), (string)parameter, true);//将String转换为Enum
            if (navigateState != GetNaviPageCmd(CurPage))
            {
                switch (navigateState)
                {
                    #region 打开窗口

                    case NaviPageCMD.OPEN:
                        fullKeyProgM1 = new FullKeyProg();
                        fullKeyProgM2 = new FullKeyProg();
                        cbkProg = new ComboKeyProg();
                        mixEnter = new MixEnter();

                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        IsEnabled = true;
                        IsHitTestVisible = true;
                        if (conn_index != -1)
                        {
                            fastConnList[conn_index].hidDev.ConnMode = USBLib.UsbDevice.Mode.INIT;
                        }
                        else
                        {
                            MainWindowViewModel.Restart(HiddenStrings.Get(27926));
                        }
                        SendInitCmd(INIT_CMD.INIT_START);
                        break;

                    #endregion

                    #region 页面跳转

                    case NaviPageCMD.KEY_PROG:
                        FullKeyProgViewModel.Instance.CurPage = null;
                        CurPage = new Uri(HiddenStrings.Get(27690), UriKind.Relative);
                        break;

                    case NaviPageCMD.COMBO_KEY_PROG:
                        FullKeyProgViewModel.Instance.CurPage = null;
                        CurPage = new Uri(HiddenStrings.Get(27758), UriKind.Relative);
                        break;

                    case NaviPageCMD.MIX_BUTTOM:
                        fastConnList[conn_index].light_sync_state = 0;
                        MixButtomViewModel.Instance.CurPage = null;
                        CurPage = new Uri(HiddenStrings.Get(21696), UriKind.Relative);
                        break;

                    case NaviPageCMD.MIX_ATTACH:
                        break;

                    case NaviPageCMD.MIX_TOP:
                        CurPage = new Uri(HiddenStrings.Get(21838), UriKind.Relative);
                        break;

                    case NaviPageCMD.MIX_ENTER:
                        MixEnterViewModel.Instance.CurPage = null;
                        CurPage = new Uri(HiddenStrings.Get(21886), UriKind.Relative);
                        break;

                    case NaviPageCMD.MIX_CIRCLE:
                        MixCircleViewModel.Instance.CurPage = null;
                        CurPage = new Uri(HiddenStrings.Get(27830), UriKind.Relative);
                        break;

                    #endregion

                    #region 页面关闭

                    case NaviPageCMD.CLOSE:
                        if (CurPage == null)
                        {
                            IsEnabled = false;
                            MainWindowViewModel.Instance.IsPageShow = true;
                            return;
                        }

                        string curPageName = CurPage.ToString();
                        if (curPageName == HiddenStrings.Get(21696))
                        {
                            if (MixButtomViewModel.Instance.CurPage != null)
                            {
                                MixButtomViewModel.Instance.PageCmd.Execute(HiddenStrings.Get(12286));
                                return;
                            }
                        }
                        else if (curPageName == HiddenStrings.Get(27830))
                        {
                            if (MixCircleViewModel.Instance.CurPage != null)
                            {
                                MixCircleViewModel.Instance.PageCmd.Execute(HiddenStrings.Get(12286));
                                return;
                            }
                        }
                        IsEnabled = false;
                        MainWindowViewModel.Instance.IsPageShow = true;
                        break;

                    #endregion

                    #region 设置
                    case NaviPageCMD.SETTING:
                        CurPage = new Uri(HiddenStrings.Get(27890), UriKind.Relative);
                        break;

                    #endregion

                    #region 厂测工装恢复出厂设置

                    case NaviPageCMD.FACTORY_RESET:
                        SendFactoryResetCmd();
                        IsHitTestVisible = false;
                        break;

                    #endregion

                    #region 关于
                    case NaviPageCMD.ABOUT:
                        CurPage = new Uri(HiddenStrings.Get(21942), UriKind.Relative);
                        break;

                    #endregion

                    #region IAP页面跳转

                    case NaviPageCMD.IAP_MODE:
                        SendIapModeCmd();
                        IsHitTestVisible = false;
                        break;

                    #endregion

                    case NaviPageCMD.TEST:
                        IsEnabled = true;
                        break;
                }
            }
        }
        #endregion

        #region 线程相关

        private void SendInitCmd(INIT_CMD cmd)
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
        #endregion

        #region 文件操作

        private bool CheckLocalBinFile(MEM_NUM a, uint b)
        {
            if (_selectIni == null)
            {
                MessageBox.Show(HiddenStrings.Get(28602));
                Environment.Exit(0);
            }

            string fullname = null;
            switch (a)
            {
                case MEM_NUM.KEY_M1:
                    fullname = _selectIni + HiddenStrings.Get(28066);
                    break;
                case MEM_NUM.KEY_M2:
                    fullname = _selectIni + HiddenStrings.Get(28090);
                    break;
                case MEM_NUM.ME_M1:
                    fullname = _selectIni + HiddenStrings.Get(28138);
                    break;
                case MEM_NUM.CBK_M1:
                    fullname = _selectIni + HiddenStrings.Get(28114);
                    break;
                default:
                    MessageBox.Show(HiddenStrings.Get(28620));
                    Environment.Exit(0);
                    break;
            }

            // 是否采用本地BIN文件
            bool flag = true;

            // 目录不存在
            if (!Directory.Exists(_selectIni))
            {
                flag = false;
                Directory.CreateDirectory(_selectIni);
            }

            // 本地BIN文件校验值
            uint crcValue = 0;
            IFormatter formatter = new BinaryFormatter();

            // 本地BIN文件不存在
            if (!File.Exists(fullname))
            {
                flag = false;
            }
            else
            {
                crcValue = ChecksumTools.Crc32.BinCrcToOCrc(fullname);
            }

            // 校验值不一致
            if (crcValue != b)
            {
                flag = false;
            }

            if (!flag)
            {
                return true;
            }

            Stream stream = new FileStream(fullname, FileMode.Open, FileAccess.Read, FileShare.None);
            switch (a)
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
        /// 内存数据保存到本地BIN文件
        /// </summary>
        /// <param name="num"></param>
        public void MemToBinFile(MEM_NUM num, bool is_export, string full_name)
        {
            #region 获取文件名

            string fullname = null;
            if (is_export)
            {
                if (full_name == null)
                {
                    MessageBox.Show(HiddenStrings.Get(28634));
                    return;
                }
                fullname = full_name;
            }
            else
            {
                if (_selectIni == null)
                {
                    MessageBox.Show(HiddenStrings.Get(28652));
                    Environment.Exit(0);
                }

                if (!Directory.Exists(_selectIni))
                {
                    Directory.CreateDirectory(_selectIni);
                }

                switch (num)
                {
                    case MEM_NUM.KEY_M1:
                        fullname = _selectIni + HiddenStrings.Get(28066);
                        break;
                    case MEM_NUM.KEY_M2:
                        fullname = _selectIni + HiddenStrings.Get(28090);
                        break;
                    case MEM_NUM.CBK_M1:
                        fullname = _selectIni + HiddenStrings.Get(28114);
                        break;
                    case MEM_NUM.ME_M1:
                        fullname = _selectIni + HiddenStrings.Get(28138);
                        break;
                    case MEM_NUM.MB_ASSOCIATE_M1:
                        fullname = _selectIni + HiddenStrings.Get(28024);
                        break;
                    default:
                        MessageBox.Show(HiddenStrings.Get(28620));
                        Environment.Exit(0);
                        break;
                }
            }
            if (fullname == null)
            {
                MessageBox.Show(HiddenStrings.Get(28670));
                return;
            }

            #endregion

            IFormatter formatter = new BinaryFormatter();
            Stream stream = new FileStream(fullname, FileMode.Create, FileAccess.Write, FileShare.None);

            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    fullKeyProgM1.uid = 0x20B30001;
                    formatter.Serialize(stream, fullKeyProgM1);
                    break;

                case MEM_NUM.KEY_M2:
                    fullKeyProgM2.uid = 0x20B30001;
                    formatter.Serialize(stream, fullKeyProgM2);
                    break;

                case MEM_NUM.CBK_M1:
                    cbkProg.uid = 0x20B30005;
                    formatter.Serialize(stream, cbkProg);
                    break;

                case MEM_NUM.ME_M1:
                    mixEnter.uid = 0x20B30002;
                    formatter.Serialize(stream, mixEnter);
                    break;

                case MEM_NUM.MT_M1:
                    _mt_map_io.uid = 0x20B30003;
                    if (_mt_map_io.led == null)
                    {
                        _mt_map_io.led = new MT_Led[18, 6];
                    }
                    for (int y = 0; y < 18; y++)
                    {
                        for (int x = 0; x < 6; x++)
                        {
                            _mt_map_io.led[y, x] = mixTop.led[y, x];
                        }
                    }
                    formatter.Serialize(stream, _mt_map_io);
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

                    fastConnList[conn_index].associateIO.uid = 0x20B30004;
                    formatter.Serialize(stream, fastConnList[conn_index].associateIO);
                    break;
            }
            stream.Close();
        }

        /// <summary>
        /// 本地BIN文件复制到内存
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public bool BinFileToMem(MEM_NUM num, string full_name)
        {
            if (full_name == null)
            {
                MessageBox.Show(HiddenStrings.Get(28688));
                return false;
            }
            IFormatter formatter = new BinaryFormatter();
            formatter.Binder = new ImportBinder();
            if (!File.Exists(full_name))
            {
                return false;
            }
            Stream stream = new FileStream(full_name, FileMode.Open, FileAccess.Read, FileShare.None);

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
                        stream.Close();
                        MessageBox.Show(HiddenStrings.Get(28706));
                        return false;
                    }
                    if (importKeyprog.uid != 0x20B30001)
                    {
                        stream.Close();
                        MessageBox.Show(HiddenStrings.Get(28734));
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
                        stream.Close();
                        MessageBox.Show(HiddenStrings.Get(28706));
                        return false;
                    }
                    if (importCBKProg.uid != 0x20B30005)
                    {
                        stream.Close();
                        MessageBox.Show(HiddenStrings.Get(28734));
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
                        stream.Close();
                        MessageBox.Show(HiddenStrings.Get(28762));
                        return false;
                    }
                    if (importMixEnter.uid != 0x20B30002)
                    {
                        stream.Close();
                        MessageBox.Show(HiddenStrings.Get(28790));
                        return false;
                    }
                    break;

                case MEM_NUM.MT_M1:
                    try
                    {
                        _mt_map_io = (MixTopIO)formatter.Deserialize(stream);
                    }
                    catch
                    {
                        stream.Close();
                        MessageBox.Show(HiddenStrings.Get(28818));
                        return false;
                    }
                    if (_mt_map_io.uid != 0x20B30003)
                    {
                        stream.Close();
                        MessageBox.Show(HiddenStrings.Get(28846));
                        return false;
                    }
                    break;
            }
            stream.Close();
            stream = new FileStream(full_name, FileMode.Open, FileAccess.Read, FileShare.None);
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    fullKeyProgM1 = (FullKeyProg)formatter.Deserialize(stream);
                    this.fullKeyProg = this.fullKeyProgM1;
                    break;

                case MEM_NUM.KEY_M2:
                    fullKeyProgM2 = (FullKeyProg)formatter.Deserialize(stream);
                    this.fullKeyProg = this.fullKeyProgM2;
                    break;

                case MEM_NUM.CBK_M1:
                    cbkProg = (ComboKeyProg)formatter.Deserialize(stream);
                    break;

                case MEM_NUM.ME_M1:
                    mixEnter = (MixEnter)formatter.Deserialize(stream);
                    break;

                case MEM_NUM.MT_M1:
                    _mt_map_io = (MixTopIO)formatter.Deserialize(stream);

                    for (int y = 0; y < 18; y++)
                    {
                        for (int x = 0; x < 6; x++)
                        {
                            mixTop.led[y, x] = _mt_map_io.led[y, x];
                        }
                    }
                    break;
            }
            stream.Close();
            return true;
        }

        public bool BinFileToAssociate(string fullPath, int _conn_index)
        {
            if (fullPath == null)
            {
                MessageBox.Show(HiddenStrings.Get(28874));
                return false;
            }
            IFormatter formatter = new BinaryFormatter();
            formatter.Binder = new ImportBinder();
            if (!File.Exists(fullPath))
            {
                return false;
            }
            Stream stream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.None);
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
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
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

        private void OnAssociateListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        //EQ-GAIN
        /// <summary>
        /// 内存数据保存到本地BIN文件
        /// </summary>
        /// <param name="num"></param>
        public void EqGainToBinFile(MEM_NUM num, bool is_export, string path, string full_name)
        {
            #region 获取文件名

            string fullname = null;
            if (is_export)
            {
                if (full_name == null)
                {
                    MessageBox.Show(HiddenStrings.Get(28634));
                    return;
                }
                fullname = full_name;
            }
            else
            {
                if (path == null)
                {
                    MessageBox.Show(HiddenStrings.Get(28652));
                    Environment.Exit(0);
                }

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                if (num == MEM_NUM.EQ_GAIN)
                {
                    fullname = path + HiddenStrings.Get(105836);
                }
                else
                {
                    MessageBox.Show(HiddenStrings.Get(28620));
                    Environment.Exit(0);
                }
            }
            if (fullname == null)
            {
                MessageBox.Show(HiddenStrings.Get(28670));
                return;
            }

            #endregion

            IFormatter formatter = new BinaryFormatter();
            Stream stream = new FileStream(fullname, FileMode.Create, FileAccess.Write, FileShare.None);

            if (num == MEM_NUM.EQ_GAIN)
            {
                eqGainData.uid = 0x20B30007;
                if (eqGainData.gain == null)
                {
                    eqGainData.gain = new sbyte[2, 6];
                    for (int i = 0; i < 2; i++)
                    {
                        for (int j = 0; j < 6; j++)
                        {
                            eqGainData.gain[i, j] = 0;
                        }
                    }
                }
                if (eqGainData.main_gain == null)
                {
                    eqGainData.main_gain = new sbyte[2];
                    for (uint i = 0; i < 2; i++)
                    {
                        eqGainData.main_gain[i] = 12;
                    }
                }
                formatter.Serialize(stream, eqGainData);
            }
            stream.Close();
        }

        /// <summary>
        /// 本地BIN文件复制到内存
        /// </summary>
        /// <returns></returns>
        public bool BinFileToEqGain(string fullPath)
        {
            if (fullPath == null)
            {
                MessageBox.Show(HiddenStrings.Get(105906));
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
            if (eqGainData.gain == null)
            {
                eqGainData.gain = new sbyte[2, 6];
                eqGainData.uid = 0x20B30007;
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
                for (uint i = 0; i < 2; i++)
                {
                    eqGainData.main_gain[i] = 12;
                }
            }
            return true;
        }

        public void EqGainSave()
        {
            if (_selectIni != null)
            {
                EqGainToBinFile(MEM_NUM.EQ_GAIN, false, _selectIni, null);
            }
        }
        #endregion
        #region 线程处理

        public override void PageThread_Proc()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 2;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 2] = devCfg.devPlexConfig;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 9] = devCfg.keyDelay;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 3] = devCfg.keyMemNum;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 4] = devCfg.bright;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 5] = devCfg.light_mode;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 8] = devCfg.multiPlexConfig;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 16] = devCfg.multiPlexConfig2;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 17] = devCfg.multiPlexConfig3;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 7] = devCfg.circleSync;
                //混合回车选项
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 10] = (byte)devCfg.meArgbSpeed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 11] = (byte)(devCfg.meArgbSpeed >> 8);
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 12] = (byte)devCfg.meSpreadSpeed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 13] = (byte)(devCfg.meSpreadSpeed >> 8);
                //混合顶部选项
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 14] = devCfg.mtBreathSpeed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 15] = devCfg.mtGradientSpeed;

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 6] = devCfg.circleBright;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        public void NAVI_OFF_SAVE_CMD()
        {
            if (conn_index != -1)
            {
                //保存参数
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 242;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        private void SendFactoryResetCmd()
        {
            if (conn_index != -1)
            {
                //恢复出厂
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 204;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        private void SendIapModeCmd()
        {
            if (conn_index != -1)
            {
                //IAP模式
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 221;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
            else
            {
                Instance.fastConnList[0].hidDev.naviSendBuf.data[Instance.fastConnList[0].hidDev.naviSendBuf.writeAddr, 0] = 8;
                Instance.fastConnList[0].hidDev.naviSendBuf.data[Instance.fastConnList[0].hidDev.naviSendBuf.writeAddr, 1] = 221;
                Instance.fastConnList[0].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[0].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }
        /// <summary>
        /// 工装测试专用
        /// </summary>
        public void LAG_TEST_CMD()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 222;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }
        private void SendMasterCmd(MASTER_CMD a, byte b, uint d)
        {
            if (conn_index != -1)
            { 
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)a;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = b;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)d;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(d >> 8);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(d >> 16);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(d >> 24);
                fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        private void ApplyKeyMem()
        {
            FullKeyProgViewModel.Instance.MemCmd_Execute(devCfg.keyMemNum.ToString());
        }
        #endregion
    }
}
