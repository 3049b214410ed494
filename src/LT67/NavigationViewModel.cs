using RenraDex.Keyboard.Class;
#if LightSync
using RenraDex.LightSync;
#endif
using Helpers;
using RenraDex.Keyboard.LT67;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using USBLib;
using System.Threading;
using System.Collections.Generic;
using System.Timers;
using System.Windows.Threading;

namespace RenraDex.Keyboard.LT67
{
    public partial class NavigationViewModel : ViewModelBase
    {
        public void InvokePropertyChanged(string name) => OnPropertyChanged(name);

        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static unsafe extern void memcpy(void* dst, void* src, int count);

        public enum MEM_NUM
        {
            KEY_M1 = 0x00,
            KEY_M2 = 0x01,
            ME_M1 = 0x10,
            MT_M1 = 0x20,
            MB_ASSOCIATE_M1 = 0x30,
            CBK_M1 = 0x40,
            EQ_GAIN = 0x80,
        }
        #region Singleton
        private static NavigationViewModel instance = null;
        public static  NavigationViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new  NavigationViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }
        #endregion

        #region "Config Info"

        public G24_Config g24;

        public DevCfg devCfg;

        private byte[] argsBuf = new byte[24 * 1024];

        public layer_key_t[] layer_key = new layer_key_t[4];

        FullKeyProgStruct fullKeyProgStruct;
        public FullKeyProg fullKeyProg = null;
        public FullKeyProg fullKeyProgM1 = null;
        public FullKeyProg fullKeyProgM2 = null;
        
        CBKProgStruct cbkProgStruct;
        public ComboKeyProg cbkProg = null;

        MixEnterStruct mixEnterStruct;
        public MixEnter mixEnter = null;
        public FullKeyProg importKeyprog = null;
        public ComboKeyProg importCBKProg = null;
        public MixEnter importMixEnter = null;

        private MixTopIO mixTopIO = new MixTopIO();
        public MixButtom mixButtom;
        public MixCircle mixCircle;
        public MixTop mixTop;

        CBKProgStruct111 cbkprogStruct111;

        public EqGainData eqGainData = new EqGainData();


        #region "Fast Connect"
        public List<FastConn> fastConnList = new List<FastConn>();

        public int conn_index = -1;

        private uint[,] devIdTable = new uint[,]
        {
            { 7340106u, 876040464u, 825832500u },
            { 6619211u, 876040464u, 825832500u },
            { 6946891u, 876040464u, 825832500u }
        };

        private byte[] idBuf = new byte[10];
        #endregion

        #region Navigation

        public NavigationViewModel(){
        }

        private bool isFnPressed = false;
        public bool IsFnPressed
        {
            get { return isFnPressed; }
            set
            {
                isFnPressed = value;
                InvokePropertyChanged("IsFnPressed");
            }
        }

        private bool isLoading = false;
        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                isLoading = value;
                InvokePropertyChanged("IsLoading");
            }
        }

        private bool isFirstLoad = false;
        public bool IsFirstLoad
        {
            get { return isFirstLoad; }
            set
            {
                isFirstLoad = value;
                InvokePropertyChanged("IsFirstLoad");
            }
        }

        private bool isHitTestVisible = false;
        public bool IsHitTestVisible
        {
            get { return isHitTestVisible; }
            set
            {
                isHitTestVisible = value;
                InvokePropertyChanged("IsHitTestVisible");
            }
        }

        #endregion


        #region Device
        public byte KeyDelay
        {
            get { return devCfg.keyDelay; }
            set
            {
                if (devCfg.keyDelay != value)
                {
                    devCfg.keyDelay = value;
                    InvokePropertyChanged("KeyDelay");
                    newTaskID++;
                }
            }
        }

        public byte DevPlexConfig
        {
            get { return devCfg.devPlexConfig; }
            set
            {
                devCfg.devPlexConfig = value;
                InvokePropertyChanged("DevPlexConfig");
            }
        }

        public bool IsUsbMode
        {
            get
            {
                if ((devCfg.devPlexConfig & 0x7) == 0x5)
                    return true;
                else return false;
            }
        }

        public bool IsLowPower
        {
            get
            {
                if(!IsUsbMode && (devCfg.devPlexConfig & 0x8) == 0x8)
                    return true;
                else return false;
            }
        }

        public int MB_Mode
        {
            get { return Instance.mixButtom.mode; }
            set
            {
                Instance.mixButtom.mode = (byte)value;
                if (conn_index != -1)
                {
                    fastConnList[conn_index].mb_mode = (byte)value;
                }
                InvokePropertyChanged("MB_Mode");
            }
        }

        public int MC_Mode
        {
            get { return Instance.mixCircle.mode; }
            set
            {
                if (Instance.mixCircle.mode != value)
                {
                    Instance.mixCircle.mode = (byte)value;
                    InvokePropertyChanged("MC_Mode");
                }
            }
        }

        public bool MC_Sync
        {
            get { return Convert.ToBoolean(Instance.devCfg.circleSync); }
            set
            {
                if (Instance.devCfg.circleSync != Convert.ToByte(value))
                {
                    Instance.devCfg.circleSync = Convert.ToByte(value);
                    InvokePropertyChanged("MC_Sync");
                    newTaskID++;
                    if (Instance.devCfg.circleSync == 1)
                    {
                        MixCircleViewModel.Instance.PageCmd.Execute("SUB_CLOSE");
                    }

                }
            }
        }

        public int Bright
        {
            get { return Instance.devCfg.bright; }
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
            get { return Instance.devCfg.light_mode; }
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
        #region "Multiplex Config"
        public bool MixButtomActived
        {
            get
            {
                if ((devCfg.multiPlexConfig & 0x01) != 0)
                    return true;
                else return false;
            }
            set
            {
                if (value) {
                    devCfg.multiPlexConfig |= 0x01;
                    if (conn_index != -1)
                    {
                        fastConnList[conn_index].is_mb_actived = 1;
                    }
                }
                else {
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

        public bool MixTopActived
        {
            get
            {
                if ((devCfg.multiPlexConfig & 0x02) != 0)
                    return true;
                else return false;
            }
            set
            {
                if (value)
                    devCfg.multiPlexConfig |= 0x02;
                else
                    devCfg.multiPlexConfig &= 0xFD;
                newTaskID++;
            }
        }

        public bool MixEnterActived
        {
            get
            {
                if ((devCfg.multiPlexConfig & 0x04) != 0)
                    return true;
                else return false;
            }
            set
            {
                if (value)
                    devCfg.multiPlexConfig |= 0x04;
                else
                    devCfg.multiPlexConfig &= 0xFB;
                newTaskID++;
            }
        }

        public bool MixEnterEntire
        {
            get
            {
                if ((devCfg.multiPlexConfig & 0x10) != 0)
                    return true;
                else return false;
            }
            set
            {
                if (value)
                    devCfg.multiPlexConfig |= 0x10;
                else
                    devCfg.multiPlexConfig &= 0xEF;
                InvokePropertyChanged("MixEnterEntire");
                newTaskID++;
            }
        }

        public bool MixCircleActived
        {
            get
            {
                if ((devCfg.multiPlexConfig & 0x08) != 0)
                    return true;
                else return false;
            }
            set
            {
                if (value)
                    devCfg.multiPlexConfig |= 0x08;
                else
                    devCfg.multiPlexConfig &= 0xF7;
                newTaskID++;
            }
        }

        public bool WirelessSleep
        {
            get
            {
                if ((devCfg.multiPlexConfig & 0x20) != 0)
                    return true;
                else return false;
            }
            set
            {
                if (value)
                    devCfg.multiPlexConfig |= 0x20;
                else
                    devCfg.multiPlexConfig &= 0xDF;
                newTaskID++;
            }
        }

        public bool PowerLimit
        {
            get
            {
                if ((devCfg.multiPlexConfig & 0x80) != 0)
                    return true;
                else return false;
            }
            set
            {
                if (value)
                    devCfg.multiPlexConfig |= 0x80;
                else
                    devCfg.multiPlexConfig &= 0x7F;
                newTaskID++;
            }
        }
        #endregion
        #region "Multiplex Config2"
        public byte MixCircleBright
        {
            get { return Instance.devCfg.circleBright; }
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
                if ((devCfg.multiPlexConfig2 & 0x0F) != value)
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
                    return true;
                else return false;
            }
            set
            {
                if (value)
                    devCfg.multiPlexConfig2 |= 0x10;
                else
                    devCfg.multiPlexConfig2 &= 0xEF;
                newTaskID++;
            }
        }

        public bool ComboWakeUp
        {
            get
            {
                if ((devCfg.multiPlexConfig2 & 0x20) != 0)
                    return true;
                else return false;
            }
            set
            {
                if (value)
                    devCfg.multiPlexConfig2 |= 0x20;
                else
                    devCfg.multiPlexConfig2 &= 0xDF;
                newTaskID++;
            }
        }



        public bool IsWinLock
        {
            get
            {
                if ((devCfg.multiPlexConfig2 & 0x40) != 0)
                    return true;
                else return false;
            }
            set
            {
                if (value)
                    devCfg.multiPlexConfig2 |= 0x40;
                else
                    devCfg.multiPlexConfig2 &= 0xBF;
                newTaskID++;
            }
        }

        public bool CBKActived
        {
            get
            {
                if ((devCfg.multiPlexConfig2 & 0x80) != 0)
                    return true;
                else return false;
            }
            set
            {
                if (value)
                    devCfg.multiPlexConfig2 |= 0x80;
                else
                    devCfg.multiPlexConfig2 &= 0x7F;
                newTaskID++;
            }
        }
        #endregion
        #region "Multiplex Config3"
        public bool FnAltSwap
        {
            get
            {
                if ((devCfg.multiPlexConfig3 & 0x01) != 0)
                    return true;
                else return false;
            }
            set
            {
                if (value)
                    devCfg.multiPlexConfig3 |= 0x01;
                else
                    devCfg.multiPlexConfig3 &= 0xFE;
                newTaskID++;
            }
        }

        public bool AutoLightOff
        {
            get
            {
                if ((devCfg.multiPlexConfig3 & 0x04) != 0)
                    return true;
                else return false;
            }
            set
            {
                if (value)
                    devCfg.multiPlexConfig3 |= 0x04;
                else
                    devCfg.multiPlexConfig3 &= 0xFB;
                newTaskID++;
            }
        }

        public bool DynBright
        {
            get
            {
                if ((devCfg.multiPlexConfig3 & 0x08) != 0)
                    return true;
                else return false;
            }
            set
            {
                if (value)
                    devCfg.multiPlexConfig3 |= 0x08;
                else
                    devCfg.multiPlexConfig3 &= 0xF7;
                newTaskID++;
            }
        }


        #endregion
        private String romVer = null;
        private bool stateFlag1;
        private bool stateFlag2;
        private bool stateFlag3;
        private bool stateFlag4;
        public String RomVer
        {
            get 
            {
                return "Version: " + romVer;
            }
            set
            {
                romVer = value;
                InvokePropertyChanged("RomVer");
            }
        }

        #endregion
        #region PageProc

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
                    MainWindowViewModel.Restart("LY_MXY");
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
        /// <summary>
        /// USB移除回调函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Hid_Disconnected(object sender, EventArgs e)
        {
            int index = -1;
            //查找设备队列中是否缓存了该wParam设备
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
#if LightSync
                LightSync.SyncDeviceViewModel.Instance.SyncList_Remove(fastConnList[index].dev_path);
#endif
                CommonMusic.Instance.DisConnect(fastConnList[index]);
                fastConnList.RemoveAt(index);

            }

            if (index == conn_index)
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
                if (fastConnList[i].dev_path == MainWindowViewModel.Instance.newDevPath)
                {
                    conn_index = i;
                    break;
                }
            }
            if (conn_index < 0 || conn_index > fastConnList.Count - 1)
            {
                MainWindowViewModel.Restart("LY_MZY");
            }
            if (fastConnList[conn_index].hidDev == null)
            {
                var result = false;
                fastConnList[conn_index].hidDev = new UsbDevice(MainWindowViewModel.Instance.mainHandle,
                        MainWindowViewModel.Instance.newDevPath,
                        MainWindowViewModel.Instance.CalvaTecSeries[(int)MainWindowViewModel.DEV_PID_INDEX.LT67, 3],
                        new UsbDevice.DataRcvHandler(HidRcvProc),
                        Hid_Disconnected,
                        out result);
                CommonMusic.Instance.Connect( fastConnList[conn_index]);
            }
            MainWindowViewModel.Instance.curUsbDev = fastConnList[conn_index].hidDev;
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        #endregion

        #region "Imp"
        private NaviPageCMD ConvertNaviPage(Uri navi)
        {
            if (navi == null)
            {
                return NaviPageCMD.NULL;
            }
            else
            {
                string page = navi.ToString();
                switch (page)
                {
                    case "Keyboard/LT67/FullKeyProg.xaml":
                        return NaviPageCMD.KEY_PROG;
                    case "Keyboard/LT67/ComboKeyProg.xaml":
                        return NaviPageCMD.COMBO_KEY_PROG;
                    case "Keyboard/LT67/MixBottom.xaml":
                        return NaviPageCMD.MIX_BUTTOM;
                    case "Keyboard/LT67/MixCircleSetting.xaml":
                        return NaviPageCMD.MIX_CIRCLE;
                    case "Keyboard/LT67/LightSyncPage.xaml":
                        return NaviPageCMD.MIX_ENTER;
                    case "Keyboard/LT67/RgbCloudLeaf.xaml":
                        return NaviPageCMD.MIX_TOP;
                    case "Keyboard/LT67/SettingPage.xaml":
                        return NaviPageCMD.SETTING;
                    case "Keyboard/LT67/AboutPage.xaml":
                        return NaviPageCMD.ABOUT;
                    default:
                        break;
                }
                return NaviPageCMD.NULL;
            }
        }
        #endregion
        /// <summary>
        /// Navigation Control
        /// </summary>
        /// <param name="parameter"></param>
        /// <example>
        /// Navi to: Keyboard/LT67/FullKeyProg.xaml
        /// Navi cmd: KEY_PROG
        /// </example>
        public override void PageCmd_Execute(object parameter)
        {
            NaviPageCMD page = (NaviPageCMD)Enum.Parse(typeof(NaviPageCMD), (string)parameter, true);
            if (page == ConvertNaviPage(CurPage)) return;
            else
            {
                switch (page)
                {
                    case NaviPageCMD.OPEN:
                        {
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
                                fastConnList[conn_index].hidDev.ConnMode = UsbDevice.Mode.INIT;
                            }
                            else
                            {
                                MainWindowViewModel.Restart("LY_MYZY");
                            }
                            SendInitCmd(INIT_CMD.INIT_START);
                        }
                        break;
                    case NaviPageCMD.KEY_PROG:
                        {
                            FullKeyProgViewModel.Instance.CurPage = null;
                            CurPage = new Uri(@"Keyboard/LT67/FullKeyProg.xaml", UriKind.Relative);
                            break;
                        }
                    case NaviPageCMD.COMBO_KEY_PROG:
                        {
                            FullKeyProgViewModel.Instance.CurPage = null;
                            CurPage = new Uri(@"Keyboard/LT67/ComboKeyProg.xaml", UriKind.Relative);
                            break;
                        }
                    case NaviPageCMD.MIX_BUTTOM:
                        {
                            fastConnList[conn_index].light_sync_state = 0;
                            MixButtomViewModel.Instance.CurPage = null;
                            CurPage = new Uri(@"Keyboard/LT67/MixBottom.xaml", UriKind.Relative);
                            break;
                        }
                    case NaviPageCMD.MIX_TOP:
                        {
                            CurPage = new System.Uri(@"Keyboard/LT67/RgbCloudLeaf.xaml", UriKind.Relative);
                            break;
                        }
                    case NaviPageCMD.MIX_ENTER:
                        {
                            MixEnterViewModel.Instance.CurPage = null;
                            CurPage = new Uri(@"Keyboard/LT67/LightSyncPage.xaml", UriKind.Relative);
                            break;
                        }
                    case NaviPageCMD.MIX_CIRCLE:
                        {
                            MixCircleViewModel.Instance.CurPage = null;
                            CurPage = new Uri(@"Keyboard/LT67/MixCircleSetting.xaml", UriKind.Relative);
                            break;
                        }
                    case NaviPageCMD.MIX_ATTACH:
                        {
                            break;
                        }
                    case NaviPageCMD.CLOSE:
                        {
                            if (CurPage == null)
                            {
                                IsEnabled = false;
                                MainWindowViewModel.Instance.IsPageShow = true;
                            }
                            else
                            {
                                string pathVal = CurPage.ToString();
                                switch (pathVal)
                                {
                                    case "Keyboard/LT67/MixBottom.xaml":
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
                                    case "Keyboard/LT67/MixCircleSetting.xaml":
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
                            }
                            break;

                        }
                    case NaviPageCMD.SETTING:
                        {
                            CurPage = new Uri(@"Keyboard/LT67/SettingPage.xaml", UriKind.Relative);
                            break;
                        }
                    case NaviPageCMD.FACTORY_RESET:
                        {
                            FACTORY_RESET_CMD();
                            IsHitTestVisible = false;
                            break;
                        }
                    case NaviPageCMD.ABOUT:
                        {
                            CurPage = new Uri(@"Keyboard/LT67/AboutPage.xaml", UriKind.Relative);
                            break;
                        }
                    case NaviPageCMD.IAP_MODE:
                        {
                            IAP_MODE_CMD();
                            IsHitTestVisible = false;
                            break;
                        }
                    case NaviPageCMD.TEST:
                        {
                            IsEnabled = true;
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        #region "Cmd Proc"
        private void SendInitCmd(INIT_CMD cmdVal)
        {
            if (conn_index != -1)
            {
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = 0x00;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmdVal;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion

        #region "Page Manage"

        private string FactoryPath_FY = null;
        string FactoryPath_LT67 = null;

        #endregion

        private bool LoadFactoryBin(MEM_NUM num, uint checksum)
        {
            if (FactoryPath_LT67 == null)
            {
                System.Windows.MessageBox.Show("工厂路径未设置!");
                Environment.Exit(0);
            }
            String binPath = null;
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    binPath = FactoryPath_LT67 + @"\KeyM1.bin";
                    break;
                case MEM_NUM.KEY_M2:
                    binPath = FactoryPath_LT67 + @"\KeyM2.bin";
                    break;
                case MEM_NUM.ME_M1:
                    binPath = FactoryPath_LT67 + @"\MeM1.bin";
                    break;
                case MEM_NUM.CBK_M1:
                    binPath = FactoryPath_LT67 + @"\KeyCbkM1.bin";
                    break;
                default:
                    System.Windows.MessageBox.Show(CarveOn.LY_MY());
                    Environment.Exit(0);
                    break;
            }

            bool isValid = true;
            if (!Directory.Exists(FactoryPath_LT67))
            {
                isValid = false;
                Directory.CreateDirectory(FactoryPath_LT67);
            }

            uint fileChecksum = 0;
            IFormatter formatter = new BinaryFormatter();
            if (!File.Exists(binPath))
            {
                isValid = false;
            }
            else
            {
                fileChecksum = ChecksumTools.Crc32.BinCrcToOCrc(binPath);
            }
            if (fileChecksum != checksum)
            {
                isValid = false;
            }
            if (!isValid)
            {
                return true;
            }

            Stream stream = new FileStream(binPath, FileMode.Open, FileAccess.Read, FileShare.None);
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
            }
            stream.Close();
            return false;
        }

        public void MemToBinFile(MEM_NUM num, bool is_export, String full_name)
        {
            String binPath = null;


            if (is_export)
            {
                if (full_name == null)
                {
                    System.Windows.MessageBox.Show("请选择导出文件路径!");
                    return;
                }
                binPath = full_name;
            }
            else
            {
                if (FactoryPath_LT67 == null)
                {
                    System.Windows.MessageBox.Show(CarveOn.LY_Z());
                    Environment.Exit(0);
                }
                if (!Directory.Exists(FactoryPath_LT67))
                {
                    Directory.CreateDirectory(FactoryPath_LT67);
                }
                switch (num)
                {
                    case MEM_NUM.KEY_M1:
                        binPath = FactoryPath_LT67 + @"\KeyM1.bin";
                        break;
                    case MEM_NUM.KEY_M2:
                        binPath = FactoryPath_LT67 + @"\KeyM2.bin";
                        break;
                    case MEM_NUM.CBK_M1:
                        binPath = FactoryPath_LT67 + @"\KeyCbkM1.bin";
                        break;
                    case MEM_NUM.ME_M1:
                        binPath = FactoryPath_LT67 + @"\MeM1.bin";
                        break;
                    case MEM_NUM.MB_ASSOCIATE_M1:
                        binPath = FactoryPath_LT67 + @"\MB_AssociateM1.bin";
                        break;
                    case MEM_NUM.EQ_GAIN:
                        binPath = FactoryPath_LT67 + @"\EqGain.bin";
                        break;
                    default:
                        System.Windows.MessageBox.Show(CarveOn.LY_MY());
                        Environment.Exit(0);
                        break;
                }
            }

            if (binPath == null)
            {
                System.Windows.MessageBox.Show(CarveOn.LY_L());
                return;
            }


            IFormatter formatter = new BinaryFormatter();
            Stream stream = new FileStream(binPath, FileMode.Create, FileAccess.Write, FileShare.None);
            
           
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    fullKeyProgM1.uid = 0x209D0001u;
                    formatter.Serialize(stream, fullKeyProgM1);
                    break;
                case MEM_NUM.KEY_M2:
                    fullKeyProgM2.uid = 0x209D0001u;
                    formatter.Serialize(stream, fullKeyProgM2);
                    break;
                case MEM_NUM.CBK_M1:
                    cbkProg.uid = 0x209D0005u;
                    formatter.Serialize(stream, cbkProg);
                    break;
                case MEM_NUM.ME_M1:
                    mixEnter.uid = 0x209D0002u;
                    formatter.Serialize(stream, mixEnter);
                    break;
                case MEM_NUM.MT_M1:
                    mixTopIO.uid = 0x209D0003u;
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
                    formatter.Serialize(stream, mixTopIO);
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
                    foreach (var item in MB_AssociateViewModel.Instance.AssociateList)
                    {
                        fastConnList[conn_index].associateIO.list.Add(item);
                    }
                    fastConnList[conn_index].associateIO.uid = 0x209D0004u;
                    formatter.Serialize(stream, fastConnList[conn_index].associateIO);
                    break;
            }
            stream.Close();
        }

        public void EqGainToBinFile(MEM_NUM num, bool is_export, String path,String full_name)
        {
            String binPath = null;

            if (is_export)
            {
                if (full_name == null)
                {
                    System.Windows.MessageBox.Show("请选择导出文件路径!");
                    return;
                }
                binPath = full_name;
            }
            else
            {
                if (path == null)
                {
                    System.Windows.MessageBox.Show(CarveOn.LY_Z());
                    Environment.Exit(0);
                }
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                switch (num)
                {
                    case MEM_NUM.EQ_GAIN:
                        binPath = path + @"\EqGain.bin";
                        break;
                    default:
                        System.Windows.MessageBox.Show(CarveOn.LY_MY());
                        Environment.Exit(0);
                        break;
                }
            }

            if (binPath == null)
            {
                System.Windows.MessageBox.Show(CarveOn.LY_L());
                return;
            }


            IFormatter formatter = new BinaryFormatter();
            Stream stream = new FileStream(binPath, FileMode.Create, FileAccess.Write, FileShare.None);


            switch (num)
            {
                case MEM_NUM.EQ_GAIN:
                    eqGainData.uid = 0x209D0007u;
                    if(eqGainData.gain == null)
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
                    break;

            }
            stream.Close();
        }

        /// <summary>
        /// 成功返回true
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public bool BinFileToMem(MEM_NUM num,String full_name)
        {
            String binPath = null;

            if (full_name == null)
            {
                System.Windows.MessageBox.Show("请选择导入文件路径!");
                return false;
            }
            else
            {
                binPath = full_name;
            }

            IFormatter formatter = new BinaryFormatter();
            formatter.Binder = new ImportBinder();
            if (!File.Exists(binPath))
                return false;
            Stream stream = new FileStream(binPath, FileMode.Open, FileAccess.Read, FileShare.None);
            if (num == MEM_NUM.KEY_M1 || num == MEM_NUM.KEY_M2)
            {
                try
                {
                    importKeyprog = (FullKeyProg)formatter.Deserialize(stream);
                }
                catch
                {
                    System.Windows.MessageBox.Show("工厂路径导入错误，请核对路径是否选择正确,工厂路径为CalvaTec_\\Factory\\PID\\...！");
                    return false;
                }
                if (importKeyprog.uid != 0x209D0001u)
                {
                    System.Windows.MessageBox.Show("导入失败：该工厂文件可能不是在IJK脚本中生成！");
                    return false;
                }
            }
            else if (num == MEM_NUM.CBK_M1)
            {
                try
                {
                    importCBKProg = (ComboKeyProg)formatter.Deserialize(stream);
                }
                catch
                {
                    System.Windows.MessageBox.Show("工厂路径导入错误，请核对路径是否选择正确,工厂路径为CalvaTec_\\Factory\\PID\\...！");
                    return false;
                }
                if (importCBKProg.uid != 0x209D0005u)
                {
                    System.Windows.MessageBox.Show("导入失败：该工厂文件可能不是在IJK脚本中生成！");
                    return false;
                }
            }
            else if (num == MEM_NUM.ME_M1) {
                try
                {
                    importMixEnter = (MixEnter)formatter.Deserialize(stream);
                }
                catch
                {
                    System.Windows.MessageBox.Show("工厂路径导入错误（无法打开），请核对路径是否选择正确,工厂路径为CalvaTec_\\Factory\\PID\\...！");
                    return false;
                }
                if (importMixEnter.uid != 0x209D0002u) {
                    System.Windows.MessageBox.Show("导入失败：该工厂文件可能不是在IJK脚本中生成！");
                    return false;
                }
            }
            else if (num == MEM_NUM.MT_M1)
            {
                try
                {
                    mixTopIO = (MixTopIO)formatter.Deserialize(stream);
                }
                catch
                {
                    System.Windows.MessageBox.Show("工厂路径导入错误（无法打开），请核对路径是否选择正确,工厂路径为CalvaTec_\\Factory\\PID\\...！");
                    return false;
                }
                if (mixTopIO.uid != 0x209D0003u)
                {
                    System.Windows.MessageBox.Show("导入失败：该工厂文件可能不是在IJK脚本中生成！");
                    return false;
                }
            }

            stream.Close();
            stream = new FileStream(binPath, FileMode.Open, FileAccess.Read, FileShare.None);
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
                    mixTopIO = (MixTopIO)formatter.Deserialize(stream);
                    for (int i = 0; i < 15; i++)
                    {
                        for (int j = 0; j < 5; j++)
                        {
                            mixTop.led[i, j] = mixTopIO.led[i, j];
                        }
                    }
                    break;
            }
            stream.Close();
            return true;
        }

        //导入发现通道配置文件:
        public bool BinFileToAssociate(String fullPath,int _conn_index)
        {
            if (fullPath == null)
            {
                System.Windows.MessageBox.Show("请选择导入文件路径!");
                return false;
            }
            IFormatter formatter = new BinaryFormatter();
            formatter.Binder = new ImportBinder();
            if (!File.Exists(fullPath))
                return false;
            Stream stream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.None);
            //当前运行状态
            if (_conn_index< fastConnList.Count)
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
                /***
                 * 体现在UI界面
                 * 
                 ***/
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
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

        private void DCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

        }

        public bool BinFileToEqGain(String fullPath)
        {
            if (fullPath == null)
            {
                System.Windows.MessageBox.Show("请选择导入文件路径!");
                return false;
            }


            IFormatter formatter = new BinaryFormatter();
            if (!File.Exists(fullPath))
                return false;
            Stream stream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.None);

            eqGainData = (EqGainData)formatter.Deserialize(stream);
            stream.Close();

            if (eqGainData.gain == null)
            {
                eqGainData.gain = new sbyte[2, 6];
                eqGainData.uid = 0x209D0007u;
                for (uint i = 0; i < 2; i++)
                {
                    for(uint j = 0; j < 6; j++)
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
            if (FactoryPath_LT67 != null)
            {
                EqGainToBinFile(MEM_NUM.EQ_GAIN,false, FactoryPath_LT67,null);
            }
        }

        #region "Thread Proc"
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
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 14] = devCfg.mtBreathSpeed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 15] = devCfg.mtGradientSpeed;

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 6 ] = devCfg.circleBright;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 7 ] = devCfg.circleSync;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }
        #endregion


        private void VerificationSyncDev()
        {
            int devNbr = 0;
            for (int i = 0; i < fastConnList.Count; i++)
            {
                if (fastConnList[i].hidDev != null)
                    devNbr++;
            }
            if (devNbr < 1000) {
                System.Windows.MessageBox.Show(CarveOn.sx(), CarveOn.sh());
            }
            else if(devNbr > 1200)
            {
                System.Windows.MessageBox.Show(CarveOn.cs(), CarveOn.sh());
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
        }
        #region "TEST"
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


        private void FACTORY_RESET_CMD()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xcc;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        public void IAP_MODE_CMD()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xdd;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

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

        private void SendMasterCmd(MASTER_CMD cmdVal, byte memNum, uint argsVal)
        {
            if (conn_index != -1)
            {
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)cmdVal;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = memNum;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)argsVal;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(argsVal >> 8);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(argsVal >> 16);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(argsVal >> 24);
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
