using Helpers;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.Pro17
{
    public partial class NavigationViewModel : ViewModelBase
    {
        #region[单例模式]

        private static NavigationViewModel instance = null;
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

        #endregion

        #region[导航页面数据]

        public DevCfg devCfg;
       
        [System.Runtime.InteropServices.DllImport("msvcrt.dll"
            ,EntryPoint="memcpy"
            ,CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl
            ,SetLastError=false
            )]
        public static extern unsafe void memcpy(void* dst , void* src , int count);

        FullKeyProgStruct tmpFullKeyProg;
        public FullKeyProg fullKeyProg;

        #region[Mem0,1,2,3的键盘内容]
        public FullKeyProg fullKeyProgM1;
        public FullKeyProg fullKeyProgM2;
        public FullKeyProg fullKeyProgM3;
        public FullKeyProg fullKeyProgM4;
        #endregion

        MixEnterStruct tmpMixEnterStruct;

        #region[MixEnter 数组]
        public MixEnter mixEnter;
        #endregion

        #region[MixButtom 数组]
        public MixButtom mixButtom;
        #endregion

        #region[MixCircle 数组]
        public MixCircle mixCircle;
        #endregion

        #region[MixTop 数组]
        public MixTop mixTop;
        #endregion

        #endregion

        #region[首页控件属性绑定]

        #region[读写本地配置变量及名称]
        string localDirFullName;
        string localDirName;
        bool isMemSame = false;
        #endregion

        #region[固件版本与序列号]
        string romVer;
        #endregion

        #region[可否编辑的flag]

        bool isFnPressed;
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

        bool isLoading;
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

        bool isFirstLoad;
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

        bool isHitTestVisible;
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
        
        #endregion

        #region[速度下拉列表]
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
        #endregion

        #region[显示模式下拉列表]
        public byte DevMode
        {
            get
            {
                return devCfg.devMode;
            }

            set
            {
                devCfg.devMode = value;
                OnPropertyChanged("DevMode");
            }
        }

        public bool IsUsbMode //上位机独立控制模式
        {
            get
            {
                if ((devCfg.devMode & 0xF) == 0xF)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsLowPower //是否开启了低功耗
        {
            get
            {
                if (IsUsbMode==false && (devCfg.devMode & 0x10) != 0) //usb模式下不允许开启低功耗
                {
                    return true;
                }
                return false;
            }
        }
        #endregion

        #region[MixButtom系列灯控品种下拉列表]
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
        #endregion

        #region[MixCircle系列灯控品种下拉列表]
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

                    if (Instance.devCfg.circleSync == 1) //灯光同步开
                    {
                        MixCircleViewModel.Instance.PageCmd.Execute("SUB_CLOSE");  //立即响应灯效配置
                    }
                }
            }
        }
        #endregion

        #region[商业版显示亮度功能]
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
        #endregion

        #region[同步方式复选框数值]
        public bool MixButtomActived
        {
            get
            {
                if ((devCfg.multiPlexConfig & 0x1) != 0) //第0位
                {
                    return true;
                }
                return false;
            }

            set
            {
                if (value==true)
                {
                    devCfg.multiPlexConfig |= 0x1;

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
                    }
                }

                newTaskID++;
            }
        }

        public bool MixTopActived
        {
            get
            {
                if ((devCfg.multiPlexConfig & 0x2) != 0) //第1位
                {
                    return true;
                }
                return false;
            }

            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig |= 0x2;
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
                if ((devCfg.multiPlexConfig & 0x4) != 0) //第2位
                {
                    return true;
                }
                return false;
            }

            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig |= 0x4;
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
                if ((devCfg.multiPlexConfig & 0x10) != 0) //第4位
                {
                    return true;
                }
                return false;
            }

            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig |= 0x10;
                }
                else
                {
                    devCfg.multiPlexConfig &= 0xEF;
                }
                OnPropertyChanged("MixEnterEntire");
                newTaskID++;
            }
        }

        public bool MixCircleActived
        {
            get
            {
                if ((devCfg.multiPlexConfig & 0x8) != 0) //第3位
                {
                    return true;
                }
                return false;
            }

            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig |= 0x8;
                }
                else
                {
                    devCfg.multiPlexConfig &= 0xF7;
                }

                newTaskID++;
            }
        }

        public bool AutoSleep
        {
            get
            {
                if ((devCfg.multiPlexConfig & 0x20) != 0) //第5位
                {
                    return true;
                }
                return false;
            }

            set
            {
                if (value == true)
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

        #region[进入MixCircle同步菜单测试亮度条()]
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
        #endregion

        public bool IsHighLight
        {
            get
            {
                if (devCfg.brightScale == 1)
                {
                    return true;
                }
                return false;
            }

            set
            {
                if (value == true)
                {
                    devCfg.brightScale = 1;
                }
                else
                {
                    devCfg.brightScale = 3; 
                }

                newTaskID++;
            }
        }
        #endregion

        #region[固件与序列号]
        public string RomVer
        {
            get
            {
                return "Firmware " + romVer;
            }

            set
            {
                romVer = value;
                OnPropertyChanged("RomVer");
            }
        }

        #endregion
        #endregion

        #region[枚举]

        public enum MEM_NUM
        {
            KEY_M1 = 0,
            KEY_M2 = 1,
            KEY_M3 = 2,
            KEY_M4 = 3,
            ME_M1 = 16,
        }

        #endregion

        #region[接口命令]

        byte[] localReadBuf = new byte[24576];

        public layer_key_t[] layer_key = new layer_key_t[4];

        public List<FastConn> fastConnList = new List<FastConn>();
        public int conn_index = -1;

        #region[RCC时钟]
        uint[,] RCC_arr = new uint[,]{
            {
                (7340106),
                (876040464),
                (825832500)
            },
            { 
                (6619211),
                (876040464),
                (825832500)
            },
            {
                (6946891),
                (876040464),
                (825832500)
            }
        };
        #endregion

        #endregion

        #region[初始化]

        public NavigationViewModel()
        {
        }

        public override bool LoadedCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            if (conn_index != -1)
            {
                if (conn_index > fastConnList.Count - 1)
                {
                    MainWindowViewModel.Restart("推出键控首页错误(0x01)");
                }
                else
                {
                    if (fastConnList[conn_index].hidDev != null)
                    {
                        NAVI_OFF_SAVE_CMD();
                    }
                }
            }

            if (tPage !=null)
            {
                PageSignal.Reset();
                oldTaskID = newTaskID;
            }

            conn_index = -1;
            MainWindowViewModel.Instance.PageCmd.Execute("HOME");
        }

        public void Hid_Disconnected(object sender,EventArgs e)
        {
            int i = -1;
            for (int j = 0; j < fastConnList.Count; j++)
            {
                if ((sender as USBLib.UsbDevice).DevPath == fastConnList[j].dev_path)
                {
                    i = j; //找到该devPath对应的index
                    break;
                }
            }
            //SyncDeviceViewModel同步设备页面移除或退出总连接列表
            if (i != -1)
            {
#if LightSync
                LightSync.SyncDeviceViewModel.Instance.SyncList_Remove(fastConnList[i].dev_path);
#endif
                CommonMusic.Instance.DisConnect(fastConnList[i]);
                fastConnList.RemoveAt(i);
            }
            //强制退出当前连接
            if (i == conn_index)
            {
                conn_index = -1;
                CurPage = null;
                IsEnabled = false;
                MainWindowViewModel.Instance.IsPageShow = true;
            }
            else if(i != -1 && i < conn_index)
            {
                conn_index--;//退出当前的连接
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            IsLoading = true;

            #region[hidDev]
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
                MainWindowViewModel.Restart("推出键控首页错误(0x02)");
            }

            //生成新的HID设备连接
            if (fastConnList[conn_index].hidDev == null)  //新设备首次连接，创建connect
            {
                bool bExclusiveAccess = false;
                fastConnList[conn_index].hidDev = new USBLib.UsbDevice(
                    MainWindowViewModel.Instance.mainHandle,
                    MainWindowViewModel.Instance.newDevPath,
                    MainWindowViewModel.Instance.CalvaTecSeries[(int)MainWindowViewModel.DEV_PID_INDEX.Pro17, 3],//Pro17
                    HidRcvProc, //数据接收的处理函数
                    new EventHandler(Hid_Disconnected),//热拔出事件通知
                    out bExclusiveAccess);

                CommonMusic.Instance.Connect(fastConnList[conn_index]);
            }

            //使用新的HID设备连接
            MainWindowViewModel.Instance.curUsbDev = fastConnList[conn_index].hidDev;
            #endregion

            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        NaviPageCMD GetPageCmdByUri(Uri uri)
        {
            if (uri == null)
            {
                return NaviPageCMD.NULL;
            }

            string s = uri.ToString();
            if (s == "/Pages/Pro17/MixButtomPage.xaml") { return NaviPageCMD.MIX_BUTTOM; }
            if (s == "/Pages/Pro17/MixCirclePage.xaml") { return NaviPageCMD.MIX_CIRCLE; }
            if (s == "/Pages/Pro17/AttachPage.xaml") { return NaviPageCMD.MIX_ATTACH; }
            return NaviPageCMD.NULL;
        }

        public override void PageCmd_Execute(object parameter) //graphic page command
        {
            NaviPageCMD cmd = (NaviPageCMD)Enum.Parse(typeof(NaviPageCMD), (string)parameter, true);

            if (cmd == GetPageCmdByUri(CurPage))
            {
                return;
            }

            switch (cmd)
            {
                case NaviPageCMD.OPEN:
                    {
                        fullKeyProgM1 = new FullKeyProg();
                        fullKeyProgM2 = new FullKeyProg();
                        fullKeyProgM3 = new FullKeyProg();
                        fullKeyProgM4 = new FullKeyProg();
                        mixEnter = new MixEnter();
  

                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        PageSignal.Set();
                        IsEnabled = true;
                        IsHitTestVisible = true;

                        #region[绑定USB]

                            if (conn_index != -1)
                            {
                                fastConnList[conn_index].hidDev.ConnMode = USBLib.UsbDevice.Mode.INIT;
                            }
                            else
                            {
                                MainWindowViewModel.Restart("推出键控首页错误(0x08)");
                            }

                        INIT_CMD_LOAD(INIT_CMD.INIT_START);
                        #endregion

                        break;
                    }

                  
                case NaviPageCMD.KEY_PROG:
                            FullKeyProgViewModel.Instance.CurPage = null;
                            CurPage = new Uri("/Pages/Pro17/FullKeyProgPage.xaml", UriKind.Relative);
                    break;

                case NaviPageCMD.MIX_BUTTOM:
                    fastConnList[conn_index].light_sync_state = 0;  //退出当前灯控页面，强制退出轮询灯效的脚本
                    MixButtomViewModel.Instance.CurPage = null;
                    CurPage = new Uri("/Pages/Pro17/MixButtomPage.xaml", UriKind.Relative);
                    break;

                case NaviPageCMD.MIX_TOP:
                    CurPage = new Uri("/Pages/Pro17/MixTopPage.xaml", UriKind.Relative);
                    break;

                case NaviPageCMD.MIX_ENTER:
                    MixEnterViewModel.Instance.CurPage = null;
                    CurPage = new Uri("/Pages/Pro17/MixEnterPage.xaml", UriKind.Relative);
                    break;

                case NaviPageCMD.MIX_CIRCLE:
                    fastConnList[conn_index].light_sync_state = 0;//退出当前灯控页面，强制退出轮询灯效的脚本
                    MixCircleViewModel.Instance.CurPage = null;
                    MixCircleViewModel.Instance.IsNaviEnabled = true;
                    CurPage = new Uri("/Pages/Pro17/MixCirclePage.xaml", UriKind.Relative);
                    break;

                case NaviPageCMD.CLOSE:
                    if (CurPage == null)
                    {
                        IsEnabled = false;
                        MainWindowViewModel.Instance.IsPageShow = true;
                        return;
                    }

                    switch (CurPage.ToString())
                    {
                        case "/Pages/Pro17/MixButtomPage.xaml":
                            {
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
                            }
                        case "/Pages/Pro17/MixCirclePage.xaml":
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
                                break;
                            }
                        default:
                            {
                                IsEnabled = false;
                                MainWindowViewModel.Instance.IsPageShow = true;
                                break;
                            }
                    }

                    break;

                case NaviPageCMD.FACTORY_RESET:
                    factoryResetReport(); //恢复出厂设置
                    IsHitTestVisible = false;
                    break;

                case NaviPageCMD.ABOUT:
                    CurPage = new Uri("/Pages/Pro17/AboutPage.xaml", UriKind.Relative);
                    break;

                case NaviPageCMD.IAP_MODE:
                    unlockIApReport();   //复位解锁IAP
                    IsHitTestVisible = false;
                    break;

                case NaviPageCMD.TEST:
                    IsEnabled = true;
                    break;

                default:
                    break;
            }
        }

        void INIT_CMD_LOAD(INIT_CMD cmd)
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

        #region[读取FullKey配置]

        /******************************

         判断本地是否有文件缓存数据,有则读取，没有则读取HID

         /*****************************/
        bool LocalFile_Read(MEM_NUM num, uint read_num) 
        {

            if (localDirFullName == null)
            {
                MessageBox.Show("读写本地缓存路径错误.");
                Environment.Exit(0);
            }

            string fullCachePath = null;

            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    fullCachePath = localDirFullName + "/FullKeyMem0";
                    break;
                case MEM_NUM.KEY_M2:
                    fullCachePath = localDirFullName + "/FullKeyMem1";
                    break;
                case MEM_NUM.KEY_M3:
                    fullCachePath = localDirFullName + "/FullKeyMem2";
                    break;
                case MEM_NUM.KEY_M4:
                    fullCachePath = localDirFullName + "/FullKeyMem3";
                    break;

                case MEM_NUM.ME_M1:
                    fullCachePath = localDirFullName + "/MixEnterMem0";
                    break;

                default:
                    MessageBox.Show("读写本地缓存数据['KEY_M0','KEY_M1','KEY_M2','KEY_M3','ME_M0'] 都找不到");
                    Environment.Exit(0);
                    break;
            }

            ///************
            ///检测本地
            ///************/
            bool isExistFile = true; //是否存在本地文件
            if (!System.IO.Directory.Exists(localDirFullName))
            {
                isExistFile = false; //如果不存在目录
                System.IO.Directory.CreateDirectory(localDirFullName);
            }
         
            uint read_flash_crc32 = 0;
            System.Runtime.Serialization.IFormatter fmt = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

            if (!System.IO.File.Exists(fullCachePath))  //如果不存在文件
            {
                isExistFile = false;
            }
            else
            {
                read_flash_crc32 = ChecksumTools.Crc32.BinCrcToOCrc(fullCachePath);
            }

            if (read_flash_crc32 != read_num)  //判断缓存口是否等于源数据
            {
                isExistFile = false;
            }

            ///************
            ///文件读取到HID
            ///************/
            if (!isExistFile)
            {
                return true;
            }
            else
            {
               
                /************
                 *写入到显示
                 * **********/
                System.IO.Stream stream = new System.IO.FileStream(fullCachePath, System.IO.FileMode.Open,
                                                             System.IO.FileAccess.Read, System.IO.FileShare.None);
                switch (num)
                {
                    case MEM_NUM.KEY_M1:
                        fullKeyProgM1 = (FullKeyProg)fmt.Deserialize(stream);
                        break;
                    case MEM_NUM.KEY_M2:
                        fullKeyProgM2 = (FullKeyProg)fmt.Deserialize(stream);
               
                        break;
                    case MEM_NUM.KEY_M3:
                        fullKeyProgM3 = (FullKeyProg)fmt.Deserialize(stream);
             
                        break;
                    case MEM_NUM.KEY_M4:
                        fullKeyProgM4 = (FullKeyProg)fmt.Deserialize(stream);
               
                        break;

                    case MEM_NUM.ME_M1:
                        mixEnter = (MixEnter)fmt.Deserialize(stream);
                        break;
                }

                
                stream.Close();
                return false;
            }
        }

        /*****************************

       写入本地二进制文件去缓存


        /****************************/
        public void MemToBinFile(MEM_NUM num)
         {

            if (localDirFullName == null)
            {
                MessageBox.Show("读写本地缓存路径错误.");
                Environment.Exit(0);
            }

            string fullCachePath = null;

            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    fullCachePath = localDirFullName + "/FullKeyMem0";
                    break;
                case MEM_NUM.KEY_M2:
                    fullCachePath = localDirFullName + "/FullKeyMem1";
                    break;
                case MEM_NUM.KEY_M3:
                    fullCachePath = localDirFullName + "/FullKeyMem2";
                    break;
                case MEM_NUM.KEY_M4:
                    fullCachePath = localDirFullName + "/FullKeyMem3";
                    break;

                case MEM_NUM.ME_M1:
                    fullCachePath = localDirFullName + "/MixEnterMem0";
                    break;

                default:
                    MessageBox.Show("读写本地缓存数据['KEY_M0','KEY_M1','KEY_M2','KEY_M3','ME_M0'] 都找不到");
                    Environment.Exit(0);
                    break;
            }

            //检测本地
            if (!System.IO.Directory.Exists(localDirFullName))
            {
                System.IO.Directory.CreateDirectory(localDirFullName);
            }

            System.Runtime.Serialization.IFormatter fmt = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            System.IO.Stream stream = new System.IO.FileStream(fullCachePath, System.IO.FileMode.Create,
                                                             System.IO.FileAccess.Write, System.IO.FileShare.None);

        
            switch (num)
            {

                case MEM_NUM.KEY_M1:
                    fmt.Serialize(stream, fullKeyProgM1);
                    break;
                case MEM_NUM.KEY_M2:
                    fmt.Serialize(stream, fullKeyProgM2);
                    break;
                case MEM_NUM.KEY_M3:
                    fmt.Serialize(stream, fullKeyProgM3);
                    break;    
                case MEM_NUM.KEY_M4:
                    fmt.Serialize(stream, fullKeyProgM4);
                    break;

                case MEM_NUM.ME_M1:
                    fmt.Serialize(stream, mixEnter);
                    break;
            }
            
            stream.Close();
        }

      
        #endregion

        #region[间歇数据发送线程]

        public override void PageThread_Proc()
        {
            if (conn_index != -1)
            {
                //Device ID=8,Func ID=2
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0x02;

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 2] = devCfg.devMode;      //显示模式

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 9] = devCfg.keyDelay;      //响应速度

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 3] = devCfg.keyMemNum;    //按键映射表编号

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 4] = devCfg.bright;        //按键键盘亮度
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 8] = devCfg.multiPlexConfig; //同步灯光设置           

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 5] = devCfg.brightScale; //前100亮度等级

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 10] = (byte)(devCfg.meArgbSpeed);     //多区效应的动画速度
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 11] = (byte)(devCfg.meArgbSpeed >> 8); //多区效应的动画速度
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 12] = (byte)(devCfg.meSpreadSpeed);     //拓展动画速度
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 13] = (byte)(devCfg.meSpreadSpeed >> 8); //拓展动画速度

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 14] = devCfg.mtBreathSpeed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 15] = devCfg.mtGradientSpeed;

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 6] = devCfg.circleBright;//同步灯光的亮度
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 7] = devCfg.circleSync;     //同步灯光的开/关

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        #endregion

        #region[写数据的具体函数]

        public void NAVI_OFF_SAVE_CMD() //正常关闭按键键盘页面,掉电保存
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xF2;

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        void factoryResetReport() //恢复出厂设置
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xCC;

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        void unlockIApReport() //复位解锁IAP
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xDD;

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        void MASTER_CMD_LOAD(MASTER_CMD cmd, uint crc)    //crc校验值命令
        {
            if (conn_index != -1)
            {
                byte id = 0;
                switch (cmd)
                {
                    case MASTER_CMD.KEY_M1_CRC:
                    case MASTER_CMD.ME_CRC:
                        id = 0;
                        break;
                    case MASTER_CMD.KEY_M2_CRC:
                        id = 1;
                        break;
                    case MASTER_CMD.KEY_M3_CRC:
                        id = 2;
                        break;
                    case MASTER_CMD.KEY_M4_CRC:
                        id = 3;
                        break;
                }

                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)cmd;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = id;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(crc);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(crc >> 8);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(crc >> 16);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(crc >> 24);

                fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        void memNumChanged()
        {
            FullKeyProgViewModel.Instance.MemCmd_Execute(devCfg.keyMemNum.ToString()); //记忆包切换
        }
        #endregion
    }
}
