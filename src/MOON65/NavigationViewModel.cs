using ChecksumTools;
#if LightSync
using RenraDex.LightSync;
#endif
using Helpers;
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Input;

namespace RenraDex.Keyboard.MOON65
{
    public class NavigationViewModel : ViewModelBase
    {
        private static NavigationViewModel _Instance;

        public static NavigationViewModel Instance
        {
            get
            {
                if (_Instance == null)
                { _Instance = new NavigationViewModel(); }
                return _Instance;
            }
            set { _Instance = value; }
        }

        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void memcpy(void* dst, void* src, int count);

        public g24_config g24Config;
        public dev_cfg_t dev_cfg;
        public light_cfg_t light_cfg;
        public fn_data_t fn_cfg;
        private full_key_prog_t tpKeyProg;
        public full_key_prog fullKeyProg;
        public full_key_prog fullKeyProgM1;
        public full_key_prog fullKeyProgM2;
        private combo_key_prog_t tpCBKProg;
        public combo_key_prog cbkProg;
        private mix_enter_t tpME_Prog;
        public mix_enter mixEnter;
        public full_key_prog importKeyprog;
        public combo_key_prog importCBKProg;
        public mix_enter importMixEnter;
        public mix_buttom mixButtom;
        public MixCircle mixCircle;
        public mix_top mix_top;
        public monitor_cfg_t monitor;
        public frame_list_t frameListIO;

        public layer_key_t[] layer_key = new layer_key_t[4];
        private mix_top_io mixTopIO = new mix_top_io();
        public pic_list_t picListIO = new pic_list_t();
        public eq_spec_gain_t eq_gain = new eq_spec_gain_t();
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
            EQ_GAIN = 128,
            PIC = 256,
        }

        private string binPath;
        private string keyProgPath;
        private int test;

        public int Test
        {
            get { return test; }
            set
            {
                test = value;
                OnPropertyChanged("Test");
            }
        }

        private bool isFnPressed;
        private bool isLoading;
        private bool isFirstLoad;
        private bool isHitTestVisible;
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

        public bool IsHitTestVisible
        {
            get { return isHitTestVisible; }
            set
            {
                isHitTestVisible = value;
                OnPropertyChanged("IsHitTestVisible");
            }
        }

        private string romVer;
        private uint frameReadCount;
        private bool kmp1Ready;
        private bool kmp2Ready;
        private bool meReady;
        private bool cbkp1Ready;
        private bool picReady;
        private uint workid = 0;
        private byte[] txBuf = new byte[24 * 1024];

        public byte KeyDelay
        {
            get { return dev_cfg.key_delay; }
            set
            {
                if (dev_cfg.key_delay != value)
                {
                    dev_cfg.key_delay = value;
                    OnPropertyChanged("KeyDelay");
                    newTaskID++;
                }
            }
        }

        public byte DevMode
        {
            get { return dev_cfg.dev_mode; }
            set
            {
                dev_cfg.dev_mode = value;
                OnPropertyChanged("DevMode");
            }
        }

        public bool IsUsbMode
        {
            get
            {
                if ((dev_cfg.dev_mode & 0x07) == 0x05)
                { return true; }
                return false;
            }
        }

        public bool IsLowPower
        {
            get
            {
                if ((!IsUsbMode) && (dev_cfg.is_low_power == 0x01))
                { return true; }
                return false;
            }
        }

        public int MM_Mode
        {
            get { return Instance.monitor.mode; }
            set
            {
                Instance.monitor.mode = (byte)value;
                if (conn_index != -1)
                {
                    fastConnList[conn_index].monitor_mode = (byte)value;
                }
                OnPropertyChanged("MM_Mode");
            }
        }

        //MB模式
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
                OnPropertyChanged("MB_Mode");
            }
        }

        //MC模式
        public int MC_Mode
        {
            get { return Instance.mixCircle.mode; }
            set
            {
                if (Instance.mixCircle.mode != value)
                {
                    Instance.mixCircle.mode = (byte)value;
                    OnPropertyChanged("MC_Mode");
                }
            }
        }

        //MC随动
        public byte MC_Sync
        {
            get { return Instance.light_cfg.circle_sync; }
            set
            {
                if (Instance.light_cfg.circle_sync != value)
                {
                    Instance.light_cfg.circle_sync = value;
                    OnPropertyChanged("MC_Sync");
                    newTaskID++;
                    if (Instance.light_cfg.circle_sync != 0)
                    { MixCircleViewModel.Instance.PageCmd.Execute("sub_close"); }
                }
            }
        }

        //Bright
        public int Bright
        {
            get { return (int)Instance.light_cfg.sw_bright; }
            set
            {
                if (Instance.light_cfg.sw_bright != value)
                {
                    Instance.light_cfg.sw_bright = (byte)value;
                    Instance.newTaskID++;
                }
            }
        }

        //背部轻音
        public byte MixButtomActived
        {
            get { return light_cfg.buttom_actived; }
            set
            {
                if (light_cfg.buttom_actived != value)
                {
                    light_cfg.buttom_actived = value;

                    if (conn_index != -1)
                    {
                        fastConnList[conn_index].is_mb_actived = value;
                        fastConnList[conn_index].light_sync_state = 0x00;
                    }
                }
                newTaskID++;
            }
        }

        //顶部轻音
        public byte MixTopActived
        {
            get { return light_cfg.top_actived; }
            set
            {
                if (light_cfg.top_actived != value)
                {
                    light_cfg.top_actived = value;
                }
                newTaskID++;
            }
        }

        //元素区轻音
        public byte MixEnterActived
        {
            get { return light_cfg.enter_actived; }
            set
            {
                if (light_cfg.enter_actived != value)
                {
                    light_cfg.enter_actived = value;
                }
                newTaskID++;
            }
        }

        //元素区全键模式
        public byte MixEnterEntire
        {
            get { return light_cfg.enter_entire; }
            set
            {
                if (light_cfg.enter_entire != value)
                {
                    light_cfg.enter_entire = value;
                }
                newTaskID++;
            }
        }

        //MC
        public byte MixCircleActived
        {
            get { return light_cfg.circle_actived; }
            set
            {
                if (light_cfg.circle_actived != value)
                {
                    light_cfg.circle_actived = value;
                }
                newTaskID++;
            }
        }

        //MM
        public byte MonitorActived
        {
            get { return light_cfg.monitor_actived; }
            set
            {
                if (light_cfg.monitor_actived != value)
                {
                    light_cfg.monitor_actived = value;
                }
                newTaskID++;
            }
        }

        public byte WirelessSleep
        {
            get { return dev_cfg.wireless_sleep; }
            set
            {
                if (dev_cfg.wireless_sleep != value)
                {
                    dev_cfg.wireless_sleep = value;
                }
                newTaskID++;
            }
        }

        //MC亮度
        public byte MixCircleBright
        {
            get { return Instance.light_cfg.circle_bright; }
            set
            {
                if (Instance.light_cfg.circle_bright != value)
                {
                    Instance.light_cfg.circle_bright = value;
                    Instance.newTaskID++;
                }
            }
        }

        public byte SleepDelay
        {
            get { return dev_cfg.sleep_delay; }
            set
            {
                if (dev_cfg.sleep_delay != value)
                {
                    dev_cfg.sleep_delay = value;
                }
                newTaskID++;
            }
        }

        public byte IsWinLock
        {
            get { return dev_cfg.is_win_lock; }
            set
            {
                if (dev_cfg.is_win_lock != value)
                {
                    dev_cfg.is_win_lock = value;
                }
                newTaskID++;
            }
        }

        public byte CBKActived
        {
            get { return dev_cfg.cbk_actived; }
            set
            {
                if (dev_cfg.cbk_actived != value)
                {
                    dev_cfg.cbk_actived = value;
                }
                newTaskID++;
            }
        }

        public byte FnAltSwap
        {
            get { return dev_cfg.is_fn_alt_swap; }
            set
            {
                if (dev_cfg.is_fn_alt_swap != value)
                {
                    dev_cfg.is_fn_alt_swap = value;
                }
                newTaskID++;
            }
        }

        public byte AutoLightOff
        {
            get { return dev_cfg.light_sleep; }
            set
            {
                if (dev_cfg.light_sleep != value)
                {
                    dev_cfg.light_sleep = value;
                }
                newTaskID++;
            }
        }

        public byte DynamicBrightness
        {
            get { return light_cfg.dynamic_brightness; }
            set
            {
                if (light_cfg.dynamic_brightness != value)
                {
                    light_cfg.dynamic_brightness = value;
                }
                newTaskID++;
            }
        }

        public string RomVer
        {
            get { return "版本:" + romVer; }
            set
            {
                romVer = value;
                OnPropertyChanged("RomVer");
            }
        }

        public override bool LoadedCmd_CanExecute(object parameter)
        { return true; }

        public override void UnloadedCmd_Execute(object parameter)
        {
            if (conn_index != -1)
            {
                if (conn_index > fastConnList.Count - 1)
                { MainWindowViewModel.Restart("navigation_Unloaded_Execute:conn_index is error"); }
                else if (fastConnList[conn_index].hidDev != null)
                {
                    NAVI_OFF_SAVE_CMD();
                }
            }
            if (tPage != null)
            {
                PageSignal.Reset();
                oldTaskID = newTaskID;
            }
            conn_index = -1;
            MainWindowViewModel.Instance.PageCmd.Execute("close");
        }

        public void Hid_Disconnected(object sender, EventArgs e)
        {
            int i = -1;
            for (int j = 0; j < fastConnList.Count; j++)
            {
                if (((USBLib.UsbDevice)sender).DevPath == fastConnList[j].dev_path)
                {
                    i = j;
                    break;
                }
            }

            if (i != -1)
            {
                //同步列表中把在线的去掉
#if LightSync
                SyncDeviceViewModel.Instance.SyncList_Remove(fastConnList[i].dev_path);
#endif
                //声音通道断开连接 释放声音设备如果没有设备就调用反初始化声卡等等
                CommonMusic.Instance.DisConnect(fastConnList[i]);
                fastConnList.Remove(fastConnList[i]);
            }

            if (i == conn_index)
            {
                conn_index = -1;
                CurPage = null;
                IsEnabled = false;
                MainWindowViewModel.Instance.IsPageShow = true;
            }
            else
            {
                if (i != -1 && i < conn_index)
                { conn_index--; }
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
            { MainWindowViewModel.Restart("Navigation_Execute error"); }

            if (fastConnList[conn_index].hidDev == null)
            {
                bool res = false;
                fastConnList[conn_index].hidDev = new USBLib.UsbDevice(MainWindowViewModel.Instance.mainHandle, MainWindowViewModel.Instance.newDevPath, MainWindowViewModel.Instance.CalvaTecSeries[(int)MainWindowViewModel.DEV_PID_INDEX.MOON65, 3], HidRcvProc, Hid_Disconnected, out res);

                //音效上传信号通道链接
                CommonMusic.Instance.Connect(fastConnList[conn_index]);
            }

            MainWindowViewModel.Instance.curUsbDev = fastConnList[conn_index].hidDev;

            PageCmd.Execute("open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        { return true; }

        private nvai_page_cmd PageCmd_CurPage(Uri _CurPage)
        {
            if (_CurPage == null)
            { return nvai_page_cmd.NULL; }

            switch (_CurPage.ToString())
            {
                case "/KeyProg.xaml":
                    return nvai_page_cmd.KEY_PROG;
                case "/ComboKeyProg.xaml":
                    return nvai_page_cmd.COMBO_KEY_PROG;
                case "/MixButtom.xaml":
                    return nvai_page_cmd.MIX_BUTTOM;
                case "/MixCircle.xaml":
                    return nvai_page_cmd.MIX_CIRCLE;
                case "/MixEnter.xaml":
                    return nvai_page_cmd.MIX_ENTER;
                case "/MixTop.xaml":
                    return nvai_page_cmd.MIX_TOP;
                case "/Setting.xaml":
                    return nvai_page_cmd.SETTING;
                case "/About.xaml":
                    return nvai_page_cmd.ABOUT;
            }
            return nvai_page_cmd.NULL;
        }

        public override void PageCmd_Execute(object parameter)
        {
            nvai_page_cmd cmd = (nvai_page_cmd)Enum.Parse(typeof(nvai_page_cmd), (string)parameter, true);
            if (cmd != PageCmd_CurPage(CurPage))
            {
                switch (cmd)
                {
                    case nvai_page_cmd.OPEN:
                        MM_PicViewModel.Instance.PicList = new ObservableCollection<PicData>();

                        fullKeyProgM1 = new full_key_prog();
                        fullKeyProgM2 = new full_key_prog();
                        cbkProg = new combo_key_prog();
                        mixEnter = new mix_enter();

                        if (tPage == null)
                        { PageThreadInit(30); }

                        PageSignal.Set();
                        IsEnabled = true;
                        IsHitTestVisible = true;
                        if (conn_index != -1)
                        { fastConnList[conn_index].hidDev.ConnMode = USBLib.UsbDevice.Mode.INIT; }
                        else
                        { MainWindowViewModel.Restart("NAVIGATION_Execute_Open_Error:mainHostConn is -1"); }
                        SendInitCmd(INIT_CMD.INIT_START);
                        break;
                    case nvai_page_cmd.KEY_PROG:
                        FullKeyProgViewModel.Instance.CurPage = null;
                        CurPage = new Uri("/KeyProg.xaml", UriKind.Relative);
                        break;
                    case nvai_page_cmd.COMBO_KEY_PROG:
                        FullKeyProgViewModel.Instance.CurPage = null;
                        CurPage = new Uri("/ComboKeyProg.xaml", UriKind.Relative);
                        break;
                    case nvai_page_cmd.MIX_BUTTOM:
                        fastConnList[conn_index].light_sync_state = 0;
                        MixButtomViewModel.Instance.CurPage = null;
                        CurPage = new Uri("/MixButtom.xaml", UriKind.Relative);
                        break;
                    case nvai_page_cmd.MIX_TOP:
                        CurPage = new Uri("/MixTop.xaml", UriKind.Relative);
                        break;
                    case nvai_page_cmd.MIX_ENTER:
                        MixEnterViewModel.Instance.CurPage = null;
                        CurPage = new Uri("/MixEnter.xaml", UriKind.Relative);
                        break;
                    case nvai_page_cmd.MIX_CIRCLE:
                        MixCircleViewModel.Instance.CurPage = null;
                        CurPage = new Uri("/MixCircle.xaml", UriKind.Relative);
                        break;
                    case nvai_page_cmd.MIX_PIC:
                        MM_PicViewModel.Instance.CurPage = null;
                        CurPage = new Uri("/MM_Pic.xaml", UriKind.Relative);
                        break;
                    case nvai_page_cmd.CLOSE:
                        if (CurPage == null)
                        {
                            IsEnabled = false;
                            MainWindowViewModel.Instance.IsPageShow = true;
                        }
                        else
                        {
                            switch (CurPage.ToString())
                            {
                                case "/MixButtom.xaml":
                                    if (MixButtomViewModel.Instance.CurPage != null)
                                    { MixButtomViewModel.Instance.PageCmd.Execute("sub_close"); }
                                    else
                                    {
                                        IsEnabled = false;
                                        MainWindowViewModel.Instance.IsPageShow = true;
                                    }
                                    break;
                                case "/MixCircle.xaml":
                                    if (MixCircleViewModel.Instance.CurPage != null)
                                    { MixCircleViewModel.Instance.PageCmd.Execute("sub_close"); }
                                    else
                                    {
                                        IsEnabled = false;
                                        MainWindowViewModel.Instance.IsPageShow = true;
                                    }
                                    break;
                                case "/MM_Pic.xaml":
                                    if (MixMonitorViewModel.Instance.CurPage != null)
                                    { MixMonitorViewModel.Instance.PageCmd.Execute("sub_close"); }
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
                    case nvai_page_cmd.SETTING:
                        CurPage = new Uri("/Setting.xaml", UriKind.Relative);
                        break;
                    case nvai_page_cmd.FACTORY_RESET:
                        {
                            SYS_CTRL(0xcc);
                            IsHitTestVisible = false;
                        }
                        break;
                    case nvai_page_cmd.ABOUT:
                        CurPage = new Uri("/About.xaml", UriKind.Relative);
                        break;
                    case nvai_page_cmd.IAP_MODE:
                        IAP_MODE_CMD();
                        IsHitTestVisible = false;
                        break;
                    case nvai_page_cmd.TEST:
                        {
                            IsEnabled = true;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        ////(1)处理键盘传上来的数据
        public unsafe void HidRcvProc(string dev_path, ref byte[] data)
        {
            int i;
            fixed (byte* fData = &data[0x01])
            {
                //键盘需要同步的数据地址
                byte* devAddr = &fData[0x08];

                byte[] tmpMac = new byte[6];
                switch (fData[0])
                {
                    case 0x10://usb在线连接
                        {
                            tmpMac[0] = fData[0x02];
                            tmpMac[1] = fData[0x03];
                            tmpMac[2] = fData[0x04];
                            tmpMac[3] = fData[0x05];
                            tmpMac[4] = fData[0x06];
                            tmpMac[5] = fData[0x07];

                            string tmpMacStr = tmpMac[3].ToString() + tmpMac[2].ToString() + tmpMac[1].ToString() + tmpMac[0].ToString();
                            string devBinPath = MainWindowViewModel.Instance.mainFolderPath + "\\" + tmpMacStr + "\\";
                            string devKeyProgPath = devBinPath + "KeyProgMemory\\";
                            if (!Directory.Exists(devBinPath))
                            {
                                Directory.CreateDirectory(devBinPath);
                            }
                            if (!Directory.Exists(devKeyProgPath))
                            {
                                Directory.CreateDirectory(devKeyProgPath);
                            }

                            byte[] verNum = new byte[4];
                            verNum[0] = fData[0x8];
                            verNum[1] = fData[0x9];
                            verNum[2] = fData[0xa];
                            verNum[3] = fData[0xb];

                            int convert_flag = verNum[0] * 1000 + verNum[1] * 100 + verNum[2] * 10 + verNum[3];
                            //提前计算可能需要跟新，可模拟加载界面
                            Thread updateThread = new Thread(() => {
                                if (convert_flag != 0)
                                {
                                    if (convert_flag < 1200)
                                    { IAP_MODE_CMD(); }
                                    else if (convert_flag > 1300)
                                    {
                                        MessageBox.Show("出厂版本异常请联系品牌联系人", "提示");
                                        Process.GetCurrentProcess().Kill();
                                    }
                                }
                            });
                            updateThread.Start();
                            RomVer = "v" + verNum[0].ToString() + "." +
                                verNum[1].ToString() + "." +
                                verNum[2].ToString() + "." +
                                verNum[3].ToString();

                            int index_conn = -1;
                            for (int j = 0; j < fastConnList.Count; j++)
                            {
                                if (fastConnList[j].dev_path == dev_path)
                                {
                                    index_conn = j;
                                    break;
                                }
                            }

                            //读取文件并主动发送关联信号
                            string associateBin = devKeyProgPath + "MixButtomAssociate.bin";
                            BinFileToAssociate(associateBin, index_conn);
                            fastConnList[index_conn].AssociateDetectInit(index_conn);

                            //读取文件并主动发送EQ增益信息
                            string eqGainBin = devKeyProgPath + "EqGain.bin";
                            if (!BinFileToEqGain(eqGainBin))
                            { EqGainToBinFile(MEM_NUM.EQ_GAIN, false, devKeyProgPath, null); }

                            //关联开始检测
                            fastConnList[index_conn].hidDev.FAST_CONN_CMD(0x02);
                        }
                        break;
                    //快连时键盘回连
                    case 0x02:
                        {
                            workid = 0;
                            int index_conn = -1;
                            for (int j = 0; j < fastConnList.Count; j++)
                            {
                                if (fastConnList[j].dev_path == dev_path)
                                {
                                    index_conn = j;
                                    break;
                                }
                            }

                            if ((index_conn >= 0) && (index_conn < fastConnList.Count))
                            {
                                fastConnList[index_conn].is_low_power = fData[0x02];
                                fastConnList[index_conn].light_sync_state = fData[0x03];
                                fastConnList[index_conn].is_mb_actived = fData[0x04];
                                fastConnList[index_conn].mb_mode = fData[0x05];
                                fastConnList[index_conn].spec_count = fData[0x06];
                                fastConnList[index_conn].eq_spec_style = fData[0x07];
                                fastConnList[index_conn].spec_gain = new SByte[6];
                                if (eq_gain.mb_spec_gain == null)
                                { eq_gain.mb_spec_gain = new SByte[2, 6]; }
                                if (eq_gain.mb_main_gain == null)
                                { eq_gain.mb_main_gain = new SByte[2]; }
                                if (fastConnList[index_conn].eq_spec_style == 0x01)
                                {
                                    for (uint m = 0; m < 6; m++)
                                    { fastConnList[index_conn].spec_gain[m] = eq_gain.mb_spec_gain[0, m]; }
                                    fastConnList[index_conn].main_gain = eq_gain.mb_main_gain[0];
                                }
                                else
                                {
                                    for (uint m = 0; m < 6; m++)
                                    { fastConnList[index_conn].spec_gain[m] = eq_gain.mb_spec_gain[1, m]; }
                                    fastConnList[index_conn].main_gain = eq_gain.mb_main_gain[1];
                                }

                                fastConnList[index_conn].monitor_actived = fData[0x08];
                                fastConnList[index_conn].monitor_mode = fData[0x09];
                                fastConnList[index_conn].monitor_spec_count = fData[0x0a];
                                fastConnList[index_conn].monitor_spec_gain = new SByte[8];
                                if (eq_gain.mm_spec_gain == null)
                                { eq_gain.mm_spec_gain = new SByte[1, 8]; }
                                if (eq_gain.mm_main_gain == null)
                                { eq_gain.mm_main_gain = new SByte[1]; }
                                for (uint m = 0; m < 8; m++)
                                { fastConnList[index_conn].monitor_spec_gain[m] = eq_gain.mm_spec_gain[0, m]; }
                                fastConnList[index_conn].monitor_eq_main_gain = eq_gain.mm_main_gain[0];

#if LightSync
                                bool isHadInList = false;
                                for (int j = 0; j < SyncDeviceViewModel.Instance.SyncList.Count; j++)
                                {
                                    if (fastConnList[index_conn].dev_path == SyncDeviceViewModel.Instance.SyncList[j].dev_path)
                                    {
                                        isHadInList = true;
                                        break;
                                    }
                                }
                                if (!isHadInList)
                                { SyncDeviceViewModel.Instance.SyncList_Add(fastConnList[index_conn]); }
                                else
                                { MainWindowViewModel.Restart("HidRcvProc_Error 1"); }
#endif
                            }
                            else
                            { MainWindowViewModel.Restart("HidRcvProc_Error 2"); }
                            //提前关联 及时停止快速连接标志
                            fastConnList[index_conn].hidDev.ConnMode = USBLib.UsbDevice.Mode.FAST_CONN;
                        }
                        break;
                    //PIC上传
                    case 0x20:
                        switch (fData[1])
                        {
                            case 0x14:
                                {
                                    if (MM_PicViewModel.Instance.CurPicCnt < MM_PicViewModel.Instance.PicCnt)
                                    {
                                        for (int j = 0; j < MM_PicViewModel.Instance.PerPicPackCnt; j++)
                                        {
                                            MM_PicViewModel.Instance.Pic_SendData(MM_PicViewModel.Instance.CurPicCnt, j);
                                            Thread.Sleep(1);
                                        }
                                        MM_PicViewModel.Instance.CurPicCnt++;
                                    }
                                }
                                break;
                            case 0x15:
                                MM_PicViewModel.Instance.IsHead = 0;
                                if (MM_PicViewModel.Instance.CurPicCnt == MM_PicViewModel.Instance.PicCnt - 1)
                                {
                                    MM_PicViewModel.Instance.IsEnd = 0x01;
                                }
                                MM_PicViewModel.Instance.newTaskID += 1;
                                break;
                            case 0x19:
                                MM_PicViewModel.Instance.newTaskID += 1;
                                break;
                            case 0x18:
                                MessageBox.Show("内存分配失败，请尝试缩小当前所有图片大小再上传", "提示");
                                break;
                        }
                        break;
                    default:
                        if ((conn_index >= 0) && (conn_index < fastConnList.Count))
                        {
                            switch (fData[0x01])
                            {
                                case 0:
                                    {
                                        workid = 3;

                                        UInt16 updateCount = (UInt16)(fData[0x05] + (fData[0x06] << 8));
                                        UInt16 curUpdate = (UInt16)(fData[0x03] + (fData[0x04] << 8));
                                        int curAddr = (updateCount - 1) * 12;
                                        int copyLen = (curUpdate != updateCount) ? 12 : fData[0x07];
                                        bool srcFits = copyLen <= data.Length - 0x09;
                                        switch (fData[0x02])
                                        {
                                            //info_init
                                            case 0x00:
                                                SendInitCmd(INIT_CMD.INFO_INIT);
                                                break;
                                            //info_r
                                            case 0xf0:
                                                tmpMac = new byte[6];
                                                tmpMac[0] = *(devAddr);
                                                tmpMac[1] = *(devAddr + 1);
                                                tmpMac[2] = *(devAddr + 2);
                                                tmpMac[3] = *(devAddr + 3);
                                                tmpMac[4] = *(devAddr + 4);
                                                tmpMac[5] = *(devAddr + 5);
                                                string tmpMacStr = tmpMac[3].ToString() + tmpMac[2].ToString() + tmpMac[1].ToString() + tmpMac[0].ToString();
                                                binPath = MainWindowViewModel.Instance.mainFolderPath + "\\" + tmpMacStr + "\\";
                                                keyProgPath = binPath + "KeyProgMemory\\";
                                                if (!Directory.Exists(binPath))
                                                {
                                                    Directory.CreateDirectory(binPath);
                                                }
                                                if (!Directory.Exists(keyProgPath))
                                                {
                                                    Directory.CreateDirectory(keyProgPath);
                                                }

                                                byte[] verNum = new byte[4];
                                                verNum[0] = *(devAddr + 6);
                                                verNum[1] = *(devAddr + 7);
                                                verNum[2] = *(devAddr + 8);
                                                verNum[3] = *(devAddr + 9);
                                                RomVer = "v" + verNum[0].ToString() + "." +
                                                    verNum[1].ToString() + "." +
                                                    verNum[2].ToString() + "." +
                                                    verNum[3].ToString();

                                                //g24_config
                                                SendInitCmd(INIT_CMD.G24_INIT);
                                                break;
                                            //g24_config_r
                                            case 0x0f:
                                                workid = 4;

                                                if (!srcFits || !CopyFits(curAddr, copyLen, sizeof(g24_config)))
                                                { break; }
                                                fixed (byte* g24ByteAddr = &g24Config.channel)
                                                {
                                                    byte* g24Addr = g24ByteAddr + curAddr;
                                                    if (curUpdate != updateCount)
                                                    {
                                                        memcpy(g24Addr, devAddr, 12);
                                                    }
                                                    else
                                                    {
                                                        memcpy(g24Addr, devAddr, fData[0x07]);
                                                        SendInitCmd(INIT_CMD.DEV_INIT);
                                                    }
                                                }
                                                break;
                                            //dev_cfg_r
                                            case 0x01:
                                                workid = 5;

                                                if (!srcFits || !CopyFits(curAddr, copyLen, sizeof(dev_cfg_t)))
                                                { break; }
                                                fixed (dev_cfg_t* devCfgPtr = &dev_cfg)
                                                {
                                                    byte* devCfgAddr = (byte*)devCfgPtr + curAddr;

                                                    if (curUpdate != updateCount)
                                                    {
                                                        memcpy(devCfgAddr, devAddr, 12);
                                                    }
                                                    else
                                                    {
                                                        memcpy(devCfgAddr, devAddr, fData[0x07]);

                                                        OnPropertyChanged("DevMode");
                                                        OnPropertyChanged("KeyAlt");
                                                        OnPropertyChanged("WinLock");
                                                        OnPropertyChanged("KeyDelay");
                                                        OnPropertyChanged("WirelessSleep");
                                                        OnPropertyChanged("IsWinLock");
                                                        OnPropertyChanged("AutoLightOff");
                                                        OnPropertyChanged("IAT_Interface");

                                                        fastConnList[conn_index].is_low_power = Convert.ToByte(IsLowPower);
                                                        fastConnList[conn_index].is_mb_actived = Convert.ToByte(MixButtomActived);

                                                        SendInitCmd(INIT_CMD.LIGHT_INIT);
                                                    }
                                                }
                                                break;
                                            //light_cfg_r
                                            case 0x11:
                                                workid = 6;
                                                if (!srcFits || !CopyFits(curAddr, copyLen, sizeof(light_cfg_t)))
                                                { break; }
                                                fixed (light_cfg_t* lightCfgPtr = &light_cfg)
                                                {
                                                    byte* lightCfgAddr = (byte*)lightCfgPtr + curAddr;
                                                    if (curUpdate != updateCount)
                                                    {
                                                        memcpy(lightCfgAddr, devAddr, 12);
                                                    }
                                                    else
                                                    {
                                                        memcpy(lightCfgAddr, devAddr, fData[0x07]);

                                                        SendInitCmd(INIT_CMD.LAYER_KEY_INIT);

                                                        OnPropertyChanged("MixButtomActived");
                                                        OnPropertyChanged("MixTopActived");
                                                        OnPropertyChanged("MixEnterActived");
                                                        OnPropertyChanged("MixCircleActived");
                                                        OnPropertyChanged("MonitorActived");
                                                        OnPropertyChanged("MC_Sync");
                                                    }
                                                }
                                                break;
                                            //layer_key_r
                                            case 0x0c:
                                                workid = 7;
                                                if (!srcFits || !CopyFits(curAddr, copyLen, sizeof(layer_key_t) * layer_key.Length))
                                                { break; }
                                                fixed (layer_key_t* layerKeyPtr = &layer_key[0x00])
                                                {
                                                    byte* layerKeyAddr = (byte*)layerKeyPtr + curAddr;
                                                    if (curUpdate != updateCount)
                                                    {
                                                        memcpy(layerKeyAddr, devAddr, 12);
                                                    }
                                                    else
                                                    {
                                                        memcpy(layerKeyAddr, devAddr, fData[0x07]);
                                                        SendInitCmd(INIT_CMD.KEY_M1_CRC_INIT);
                                                    }
                                                }
                                                break;
                                            //KEY_M1_CRC_H
                                            case 0xc1:
                                                workid = 8;

                                                uint km1_crc = (fData[0x08] + ((uint)fData[0x09] << 8) + ((uint)fData[0x0a] << 16) + ((uint)fData[0x0B] << 24));
                                                kmp1Ready = BinFileValidation(MEM_NUM.KEY_M1, km1_crc);
                                                if (kmp1Ready)
                                                {
                                                    IsFirstLoad = true;
                                                    SendInitCmd(INIT_CMD.KEY_M1_INIT);
                                                }
                                                else
                                                {
                                                    SendInitCmd(INIT_CMD.KEY_M2_CRC_INIT);
                                                }
                                                break;
                                            case 0x02:
                                                workid = 9;

                                                if (tpKeyProg.key == null)
                                                {
                                                    tpKeyProg.key = new key_t[5, 15];
                                                }

                                                fixed (byte* km1ByteAddr = &tpKeyProg.key[0x00, 0].mode)
                                                {
                                                    if (updateCount == 0x01)
                                                    {
                                                        byte* km1SrcAddr = devAddr + 8;
                                                        byte* km1DestAddr = km1ByteAddr;
                                                        memcpy(km1DestAddr, km1SrcAddr, 4);
                                                        tpKeyProg.all_step = (UInt16)(fData[0xc] + (fData[0xd] << 8));
                                                    }
                                                    else
                                                    {
                                                        if (!srcFits || !CopyFits(curAddr - 8, copyLen, sizeof(key_t) * tpKeyProg.key.Length))
                                                        { break; }
                                                        byte* km1Addr = km1ByteAddr + curAddr - 8;
                                                        if (curUpdate != updateCount)
                                                        {
                                                            memcpy(km1Addr, devAddr, 12);
                                                        }
                                                        else
                                                        {
                                                            memcpy(km1Addr, devAddr, fData[0x07]);

                                                            for (i = 0; i < 5; i++)
                                                            {
                                                                for (int j = 0; j < 15; j++)
                                                                {
                                                                    fullKeyProgM1.key[i, j].mod = new mod_key();
                                                                    fullKeyProgM1.key[i, j].prog = new prog_key();
                                                                    fullKeyProgM1.key[i, j].media = new media_key();
                                                                    fullKeyProgM1.all_step = tpKeyProg.all_step;

                                                                    fullKeyProgM1.key[i, j].mode = tpKeyProg.key[i, j].mode;
                                                                    fullKeyProgM1.key[i, j].locked = tpKeyProg.key[i, j].locked;

                                                                    fullKeyProgM1.key[i, j].mod.type = tpKeyProg.key[i, j].mod.type;
                                                                    fullKeyProgM1.key[i, j].mod.key_col = tpKeyProg.key[i, j].mod.key_col;
                                                                    fullKeyProgM1.key[i, j].mod.key_row = tpKeyProg.key[i, j].mod.key_row;
                                                                    fullKeyProgM1.key[i, j].mod.ms_button = tpKeyProg.key[i, j].mod.ms_button;
                                                                    fullKeyProgM1.key[i, j].mod.ms_x = tpKeyProg.key[i, j].mod.ms_x;
                                                                    fullKeyProgM1.key[i, j].mod.ms_y = tpKeyProg.key[i, j].mod.ms_y;
                                                                    fullKeyProgM1.key[i, j].mod.ms_wheel = tpKeyProg.key[i, j].mod.ms_wheel;
                                                                    fullKeyProgM1.key[i, j].mod.mode = tpKeyProg.key[i, j].mod.mode;
                                                                    fullKeyProgM1.key[i, j].mod.interval = tpKeyProg.key[i, j].mod.interval;

                                                                    fullKeyProgM1.key[i, j].prog.step = tpKeyProg.key[i, j].prog.step;
                                                                    fullKeyProgM1.key[i, j].prog.is_roll = tpKeyProg.key[i, j].prog.is_roll;
                                                                    fullKeyProgM1.key[i, j].prog.is_combo = tpKeyProg.key[i, j].prog.is_combo;
                                                                    fullKeyProgM1.key[i, j].prog.roll_delay = tpKeyProg.key[i, j].prog.roll_delay;

                                                                    fullKeyProgM1.key[i, j].media.index = tpKeyProg.key[i, j].media.index;
                                                                    fullKeyProgM1.key[i, j].media.data = tpKeyProg.key[i, j].media.data;
                                                                }
                                                            }
                                                            if (fullKeyProgM1.all_step > 0)
                                                            { SendInitCmd(INIT_CMD.KEY_M1_SEQ_INIT); }
                                                            else
                                                            { SendInitCmd(INIT_CMD.KEY_M2_CRC_INIT); }
                                                        }
                                                    }
                                                }
                                                break;
                                            case 0x03:
                                                workid = 10;
                                                if (!srcFits || !CopyFits(curAddr, copyLen, txBuf.Length))
                                                { break; }
                                                fixed (byte* prog1ByteAddr = &txBuf[0])
                                                {
                                                    byte* prog1Addr = prog1ByteAddr + curAddr;
                                                    if (curUpdate != updateCount)
                                                    {
                                                        memcpy(prog1Addr, devAddr, 12);
                                                    }
                                                    else
                                                    {
                                                        memcpy(prog1Addr, devAddr, fData[0x07]);

                                                        UInt32 crcIDIndex = 0;
                                                        for (i = 0; i < 5; i++)
                                                        {
                                                            for (int j = 0; j < 15; j++)
                                                            {
                                                                if (fullKeyProgM1.key[i, j].mode == 0x01)
                                                                {
                                                                    fullKeyProgM1.key[i, j].prog.interval = new UInt32[fullKeyProgM1.key[i, j].prog.step];
                                                                    fullKeyProgM1.key[i, j].prog.type = new byte[fullKeyProgM1.key[i, j].prog.step];
                                                                    fullKeyProgM1.key[i, j].prog.key_col = new byte[fullKeyProgM1.key[i, j].prog.step];
                                                                    fullKeyProgM1.key[i, j].prog.key_row = new byte[fullKeyProgM1.key[i, j].prog.step];
                                                                    fullKeyProgM1.key[i, j].prog.ms_button = new byte[fullKeyProgM1.key[i, j].prog.step];
                                                                    fullKeyProgM1.key[i, j].prog.status = new byte[fullKeyProgM1.key[i, j].prog.step];

                                                                    for (uint m = 0; m < fullKeyProgM1.key[i, j].prog.step; m++)
                                                                    {
                                                                        fullKeyProgM1.key[i, j].prog.interval[m] = (UInt16)(txBuf[crcIDIndex] + (txBuf[crcIDIndex + 1] << 8));
                                                                        crcIDIndex += 2;
                                                                    }
                                                                    for (uint m = 0; m < fullKeyProgM1.key[i, j].prog.step; m++)
                                                                    {
                                                                        fullKeyProgM1.key[i, j].prog.type[m] = txBuf[crcIDIndex];
                                                                        crcIDIndex++;
                                                                    }
                                                                    for (uint m = 0; m < fullKeyProgM1.key[i, j].prog.step; m++)
                                                                    {
                                                                        fullKeyProgM1.key[i, j].prog.key_col[m] = txBuf[crcIDIndex];
                                                                        crcIDIndex++;
                                                                    }
                                                                    for (uint m = 0; m < fullKeyProgM1.key[i, j].prog.step; m++)
                                                                    {
                                                                        fullKeyProgM1.key[i, j].prog.key_row[m] = txBuf[crcIDIndex];
                                                                        crcIDIndex++;
                                                                    }
                                                                    for (uint m = 0; m < fullKeyProgM1.key[i, j].prog.step; m++)
                                                                    {
                                                                        fullKeyProgM1.key[i, j].prog.ms_button[m] = txBuf[crcIDIndex];
                                                                        crcIDIndex++;
                                                                    }
                                                                    for (uint m = 0; m < fullKeyProgM1.key[i, j].prog.step; m++)
                                                                    {
                                                                        fullKeyProgM1.key[i, j].prog.status[m] = txBuf[crcIDIndex];
                                                                        crcIDIndex++;
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        SendInitCmd(INIT_CMD.KEY_M2_CRC_INIT);
                                                    }
                                                }
                                                break;
                                            //KEY_M2_CRC_H
                                            case 0xc2:
                                                workid = 11;

                                                uint km2_crc = (fData[0x08] + ((uint)fData[0x09] << 8) + ((uint)fData[0x0a] << 16) + ((uint)fData[0x0B] << 24));
                                                kmp2Ready = BinFileValidation(MEM_NUM.KEY_M2, km2_crc);
                                                if (kmp2Ready)
                                                {
                                                    IsFirstLoad = true;
                                                    SendInitCmd(INIT_CMD.KEY_M2_INIT);
                                                }
                                                else
                                                {
                                                    SendInitCmd(INIT_CMD.CBK_M1_CRC_INIT);
                                                }
                                                break;
                                            case 0x04:
                                                workid = 12;

                                                if (tpKeyProg.key == null)
                                                {
                                                    tpKeyProg.key = new key_t[5, 15];
                                                }
                                                fixed (byte* km2ByteAddr = &tpKeyProg.key[0x00, 0].mode)
                                                {
                                                    if (updateCount == 0x01)
                                                    {
                                                        byte* km2SrcAddr = devAddr + 8;
                                                        byte* km2DestAddr = km2ByteAddr;
                                                        memcpy(km2DestAddr, km2SrcAddr, 4);
                                                        tpKeyProg.all_step = (UInt16)(fData[0xc] + (fData[0xd] << 8));
                                                    }
                                                    else
                                                    {
                                                        if (!srcFits || !CopyFits(curAddr - 8, copyLen, sizeof(key_t) * tpKeyProg.key.Length))
                                                        { break; }
                                                        byte* km2Addr = km2ByteAddr + curAddr - 8;
                                                        if (curUpdate != updateCount)
                                                        {
                                                            memcpy(km2Addr, devAddr, 12);
                                                        }
                                                        else
                                                        {
                                                            memcpy(km2Addr, devAddr, fData[0x07]);
                                                            for (i = 0; i < 5; i++)
                                                            {
                                                                for (int j = 0; j < 15; j++)
                                                                {
                                                                    fullKeyProgM2.key[i, j].mod = new mod_key();
                                                                    fullKeyProgM2.key[i, j].prog = new prog_key();
                                                                    fullKeyProgM2.key[i, j].media = new media_key();
                                                                    fullKeyProgM2.all_step = tpKeyProg.all_step;

                                                                    fullKeyProgM2.key[i, j].mode = tpKeyProg.key[i, j].mode;
                                                                    fullKeyProgM2.key[i, j].locked = tpKeyProg.key[i, j].locked;

                                                                    fullKeyProgM2.key[i, j].mod.type = tpKeyProg.key[i, j].mod.type;
                                                                    fullKeyProgM2.key[i, j].mod.key_col = tpKeyProg.key[i, j].mod.key_col;
                                                                    fullKeyProgM2.key[i, j].mod.key_row = tpKeyProg.key[i, j].mod.key_row;
                                                                    fullKeyProgM2.key[i, j].mod.ms_button = tpKeyProg.key[i, j].mod.ms_button;
                                                                    fullKeyProgM2.key[i, j].mod.ms_x = tpKeyProg.key[i, j].mod.ms_x;
                                                                    fullKeyProgM2.key[i, j].mod.ms_y = tpKeyProg.key[i, j].mod.ms_y;
                                                                    fullKeyProgM2.key[i, j].mod.ms_wheel = tpKeyProg.key[i, j].mod.ms_wheel;
                                                                    fullKeyProgM2.key[i, j].mod.mode = tpKeyProg.key[i, j].mod.mode;
                                                                    fullKeyProgM2.key[i, j].mod.interval = tpKeyProg.key[i, j].mod.interval;

                                                                    fullKeyProgM2.key[i, j].prog.step = tpKeyProg.key[i, j].prog.step;
                                                                    fullKeyProgM2.key[i, j].prog.is_roll = tpKeyProg.key[i, j].prog.is_roll;
                                                                    fullKeyProgM2.key[i, j].prog.is_combo = tpKeyProg.key[i, j].prog.is_combo;
                                                                    fullKeyProgM2.key[i, j].prog.roll_delay = tpKeyProg.key[i, j].prog.roll_delay;

                                                                    fullKeyProgM2.key[i, j].media.index = tpKeyProg.key[i, j].media.index;
                                                                    fullKeyProgM2.key[i, j].media.data = tpKeyProg.key[i, j].media.data;
                                                                }
                                                            }
                                                            if (fullKeyProgM2.all_step > 0)
                                                            { SendInitCmd(INIT_CMD.KEY_M2_SEQ_INIT); }
                                                            else
                                                            { SendInitCmd(INIT_CMD.CBK_M1_CRC_INIT); }
                                                        }
                                                    }
                                                }
                                                break;
                                            case 0x05:
                                                workid = 13;
                                                if (!srcFits || !CopyFits(curAddr, copyLen, txBuf.Length))
                                                { break; }
                                                fixed (byte* prog2ByteAddr = &txBuf[0])
                                                {
                                                    byte* prog2Addr = prog2ByteAddr + curAddr;
                                                    if (curUpdate != updateCount)
                                                    {
                                                        memcpy(prog2Addr, devAddr, 12);
                                                    }
                                                    else
                                                    {
                                                        memcpy(prog2Addr, devAddr, fData[0x07]);

                                                        UInt32 crcIDIndex = 0;
                                                        for (i = 0; i < 5; i++)
                                                        {
                                                            for (int j = 0; j < 15; j++)
                                                            {
                                                                if (fullKeyProgM2.key[i, j].mode == 0x01)
                                                                {
                                                                    fullKeyProgM2.key[i, j].prog.interval = new UInt32[fullKeyProgM2.key[i, j].prog.step];
                                                                    fullKeyProgM2.key[i, j].prog.type = new byte[fullKeyProgM2.key[i, j].prog.step];
                                                                    fullKeyProgM2.key[i, j].prog.key_col = new byte[fullKeyProgM2.key[i, j].prog.step];
                                                                    fullKeyProgM2.key[i, j].prog.key_row = new byte[fullKeyProgM2.key[i, j].prog.step];
                                                                    fullKeyProgM2.key[i, j].prog.ms_button = new byte[fullKeyProgM2.key[i, j].prog.step];
                                                                    fullKeyProgM2.key[i, j].prog.status = new byte[fullKeyProgM2.key[i, j].prog.step];

                                                                    for (uint m = 0; m < fullKeyProgM2.key[i, j].prog.step; m++)
                                                                    {
                                                                        fullKeyProgM2.key[i, j].prog.interval[m] = (UInt16)(txBuf[crcIDIndex] + (txBuf[crcIDIndex + 1] << 8));
                                                                        crcIDIndex += 2;
                                                                    }
                                                                    for (uint m = 0; m < fullKeyProgM2.key[i, j].prog.step; m++)
                                                                    {
                                                                        fullKeyProgM2.key[i, j].prog.type[m] = txBuf[crcIDIndex];
                                                                        crcIDIndex++;
                                                                    }
                                                                    for (uint m = 0; m < fullKeyProgM2.key[i, j].prog.step; m++)
                                                                    {
                                                                        fullKeyProgM2.key[i, j].prog.key_col[m] = txBuf[crcIDIndex];
                                                                        crcIDIndex++;
                                                                    }
                                                                    for (uint m = 0; m < fullKeyProgM2.key[i, j].prog.step; m++)
                                                                    {
                                                                        fullKeyProgM2.key[i, j].prog.key_row[m] = txBuf[crcIDIndex];
                                                                        crcIDIndex++;
                                                                    }
                                                                    for (uint m = 0; m < fullKeyProgM2.key[i, j].prog.step; m++)
                                                                    {
                                                                        fullKeyProgM2.key[i, j].prog.ms_button[m] = txBuf[crcIDIndex];
                                                                        crcIDIndex++;
                                                                    }
                                                                    for (uint m = 0; m < fullKeyProgM2.key[i, j].prog.step; m++)
                                                                    {
                                                                        fullKeyProgM2.key[i, j].prog.status[m] = txBuf[crcIDIndex];
                                                                        crcIDIndex++;
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        SendInitCmd(INIT_CMD.CBK_M1_CRC_INIT);
                                                    }
                                                }
                                                break;
                                            //CBK_M1_CRC_H
                                            case 0xc3:
                                                workid = 14;

                                                uint cbk_crc = (fData[0x08] + ((uint)fData[0x09] << 8) + ((uint)fData[0x0a] << 16) + ((uint)fData[0x0B] << 24));
                                                //判断下载在此值是否有效
                                                cbkp1Ready = BinFileValidation(MEM_NUM.CBK_M1, cbk_crc);
                                                if (cbkp1Ready)
                                                {
                                                    IsFirstLoad = true;
                                                    SendInitCmd(INIT_CMD.CBK_M1_INIT);
                                                }
                                                else
                                                {
                                                    SendInitCmd(INIT_CMD.MB_INIT);
                                                }
                                                break;
                                            case 0x0d:
                                                workid = 15;

                                                if (tpCBKProg.key == null)
                                                {
                                                    tpCBKProg.key = new combo_key_t[32];
                                                }

                                                fixed (byte* cbkpByteAddr = &tpCBKProg.key[0x00].is_actived)
                                                {
                                                    if (updateCount == 0x01)
                                                    {
                                                        byte* cbkpSrcAddr = devAddr + 8;
                                                        byte* cbkpDestAddr = cbkpByteAddr;
                                                        memcpy(cbkpDestAddr, cbkpSrcAddr, 4);
                                                        tpCBKProg.all_step = (UInt16)(fData[0xc] + (fData[0xd] << 8));
                                                        tpCBKProg.key_cnt = fData[0xf];
                                                    }
                                                    else
                                                    {
                                                        if (!srcFits || !CopyFits(curAddr - 8, copyLen, sizeof(combo_key_t) * tpCBKProg.key.Length))
                                                        { break; }
                                                        byte* cbkpAddr = cbkpByteAddr + curAddr - 8;
                                                        if (curUpdate != updateCount)
                                                        {
                                                            memcpy(cbkpAddr, devAddr, 12);
                                                        }
                                                        else
                                                        {
                                                            memcpy(cbkpAddr, devAddr, fData[0x07]);
                                                            for (i = 0; i < 32; i++)
                                                            {
                                                                cbkProg.key[i].mod = new mod_key();
                                                                cbkProg.key[i].prog = new prog_key();
                                                                cbkProg.key[i].media = new media_key();
                                                                cbkProg.all_step = tpCBKProg.all_step;
                                                                cbkProg.key_cnt = tpCBKProg.key_cnt;

                                                                cbkProg.key[i].is_actived = tpCBKProg.key[i].is_actived;
                                                                cbkProg.key[i].mode = (key_mode_t)tpCBKProg.key[i].mode;
                                                                cbkProg.key[i].trig_key[0] = tpCBKProg.key[i].trig_key_row0;
                                                                cbkProg.key[i].trig_key[1] = tpCBKProg.key[i].trig_key_row1;
                                                                cbkProg.key[i].trig_key[2] = tpCBKProg.key[i].trig_key_row2;
                                                                cbkProg.key[i].trig_key[3] = tpCBKProg.key[i].trig_key_row3;
                                                                cbkProg.key[i].trig_key[4] = tpCBKProg.key[i].trig_key_row4;

                                                                cbkProg.key[i].mod.type = tpCBKProg.key[i].mod.type;
                                                                cbkProg.key[i].mod.key_col = tpCBKProg.key[i].mod.key_col;
                                                                cbkProg.key[i].mod.key_row = tpCBKProg.key[i].mod.key_row;
                                                                cbkProg.key[i].mod.ms_button = tpCBKProg.key[i].mod.ms_button;
                                                                cbkProg.key[i].mod.ms_x = tpCBKProg.key[i].mod.ms_x;
                                                                cbkProg.key[i].mod.ms_y = tpCBKProg.key[i].mod.ms_y;
                                                                cbkProg.key[i].mod.ms_wheel = tpCBKProg.key[i].mod.ms_wheel;
                                                                cbkProg.key[i].mod.mode = tpCBKProg.key[i].mod.mode;
                                                                cbkProg.key[i].mod.interval = tpCBKProg.key[i].mod.interval;

                                                                cbkProg.key[i].prog.step = tpCBKProg.key[i].prog.step;
                                                                cbkProg.key[i].prog.is_roll = tpCBKProg.key[i].prog.is_roll;
                                                                cbkProg.key[i].prog.is_combo = tpCBKProg.key[i].prog.is_combo;
                                                                cbkProg.key[i].prog.roll_delay = tpCBKProg.key[i].prog.roll_delay;

                                                                cbkProg.key[i].media.index = tpCBKProg.key[i].media.index;
                                                                cbkProg.key[i].media.data = tpCBKProg.key[i].media.data;
                                                            }
                                                            if (cbkProg.all_step > 0)
                                                            { SendInitCmd(INIT_CMD.CBK_M1_SEQ_INIT); }
                                                            else
                                                            { SendInitCmd(INIT_CMD.MB_INIT); }
                                                        }
                                                    }
                                                }
                                                break;
                                            case 0x0e:
                                                workid = 16;
                                                if (!srcFits || !CopyFits(curAddr, copyLen, txBuf.Length))
                                                { break; }
                                                fixed (byte* cbkpByteAddr = &txBuf[0x00])
                                                {
                                                    byte* cbkpAddr = cbkpByteAddr + curAddr;
                                                    if (curUpdate != updateCount)
                                                    {
                                                        memcpy(cbkpAddr, devAddr, 12);
                                                    }
                                                    else
                                                    {
                                                        memcpy(cbkpAddr, devAddr, fData[0x07]);

                                                        UInt32 crcIDIndex = 0;
                                                        for (i = 0; i < 32; i++)
                                                        {
                                                            if (cbkProg.key[i].mode == key_mode_t.PROG)
                                                            {
                                                                cbkProg.key[i].prog.interval = new UInt32[cbkProg.key[i].prog.step];
                                                                cbkProg.key[i].prog.type = new byte[cbkProg.key[i].prog.step];
                                                                cbkProg.key[i].prog.key_col = new byte[cbkProg.key[i].prog.step];
                                                                cbkProg.key[i].prog.key_row = new byte[cbkProg.key[i].prog.step];
                                                                cbkProg.key[i].prog.ms_button = new byte[cbkProg.key[i].prog.step];
                                                                cbkProg.key[i].prog.status = new byte[cbkProg.key[i].prog.step];
                                                                for (uint m = 0; m < cbkProg.key[i].prog.step; m++)
                                                                {
                                                                    cbkProg.key[i].prog.interval[m] = (UInt16)(txBuf[crcIDIndex] + (txBuf[crcIDIndex + 1] << 8));
                                                                    crcIDIndex += 2;
                                                                }
                                                                for (uint m = 0; m < cbkProg.key[i].prog.step; m++)
                                                                {
                                                                    cbkProg.key[i].prog.type[m] = txBuf[crcIDIndex];
                                                                    crcIDIndex++;
                                                                }
                                                                for (uint m = 0; m < cbkProg.key[i].prog.step; m++)
                                                                {
                                                                    cbkProg.key[i].prog.key_col[m] = txBuf[crcIDIndex];
                                                                    crcIDIndex++;
                                                                }
                                                                for (uint m = 0; m < cbkProg.key[i].prog.step; m++)
                                                                {
                                                                    cbkProg.key[i].prog.key_row[m] = txBuf[crcIDIndex];
                                                                    crcIDIndex++;
                                                                }
                                                                for (uint m = 0; m < cbkProg.key[i].prog.step; m++)
                                                                {
                                                                    cbkProg.key[i].prog.ms_button[m] = txBuf[crcIDIndex];
                                                                    crcIDIndex++;
                                                                }
                                                                for (uint m = 0; m < cbkProg.key[i].prog.step; m++)
                                                                {
                                                                    cbkProg.key[i].prog.status[m] = txBuf[crcIDIndex];
                                                                    crcIDIndex++;
                                                                }
                                                            }
                                                        }

                                                        SendInitCmd(INIT_CMD.MB_INIT);
                                                    }
                                                }
                                                break;

                                            //mix_buttom_r
                                            case 0x06:
                                                workid = 17;
                                                if (!srcFits || !CopyFits(curAddr, copyLen, sizeof(mix_buttom)))
                                                { break; }
                                                fixed (byte* mbByteAddr = &mixButtom.mode)
                                                {
                                                    byte* mbAddr = mbByteAddr + curAddr;
                                                    if (curUpdate != updateCount)
                                                    {
                                                        memcpy(mbAddr, devAddr, 12);
                                                    }
                                                    else
                                                    {
                                                        memcpy(mbAddr, devAddr, fData[0x07]);
                                                        if (conn_index != -1)
                                                        {
                                                            fastConnList[conn_index].mb_mode = mixButtom.mode;
                                                            fastConnList[conn_index].eq_stream_speed = mixButtom.eq.back_speed;
                                                            fastConnList[conn_index].eq_spec_style = mixButtom.eq.spec_style;
                                                            if (mixButtom.eq.mode == 0x2)
                                                            { fastConnList[conn_index].spec_count = 15; }
                                                            else
                                                            { fastConnList[conn_index].spec_count = 5; }

                                                            OnPropertyChanged("MB_Mode");
                                                        }
                                                        SendInitCmd(INIT_CMD.MC_INIT);
                                                    }
                                                }
                                                break;

                                            case 0x09:
                                                if (!srcFits || !CopyFits(curAddr, copyLen, sizeof(MixCircle)))
                                                { break; }
                                                fixed (byte* mcByteAddr = &mixCircle.mode)
                                                {
                                                    byte* mcAddr = mcByteAddr + curAddr;
                                                    if (curUpdate != updateCount)
                                                    {
                                                        memcpy(mcAddr, devAddr, 12);
                                                    }
                                                    else
                                                    {
                                                        memcpy(mcAddr, devAddr, fData[0x07]);

                                                        OnPropertyChanged("MC_Mode");

                                                        SendInitCmd(INIT_CMD.MT_INIT);
                                                    }
                                                }
                                                break;
                                            case 0x07:
                                                {
                                                    if (mix_top.led == null)
                                                    { mix_top.led = new mt_led[15, 5]; }

                                                    if (!srcFits || !CopyFits(curAddr, copyLen, sizeof(mt_led) * mix_top.led.Length))
                                                    { break; }
                                                    fixed (byte* mtByteAddr = &mix_top.led[0x00, 0x00].actived)
                                                    {
                                                        byte* mtAddr = mtByteAddr + curAddr;
                                                        if (curUpdate != updateCount)
                                                        {
                                                            memcpy(mtAddr, devAddr, 12);
                                                        }
                                                        else
                                                        {
                                                            memcpy(mtAddr, devAddr, fData[0x07]);

                                                            SendInitCmd(INIT_CMD.ME_CRC_INIT);
                                                        }
                                                    }
                                                }
                                                break;
                                            //me_crc_h
                                            case 0xc5:
                                                uint me_crc = (fData[0x08] + ((uint)fData[0x09] << 8) + ((uint)fData[0x0a] << 16) + ((uint)fData[0x0B] << 24));
                                                //判断下载在此值是否有效
                                                meReady = BinFileValidation(MEM_NUM.ME_M1, me_crc);
                                                if (meReady)
                                                {
                                                    IsFirstLoad = true;
                                                    SendInitCmd(INIT_CMD.ME_INIT);
                                                }
                                                else
                                                {
                                                    SendInitCmd(INIT_CMD.MONITOR_CFG_INIT);
                                                }
                                                break;
                                            case 0x08:
                                                {
                                                    if (tpME_Prog.key == null)
                                                    { tpME_Prog.key = new me_key_t[15, 5]; }

                                                    fixed (byte* meByteAddr = &tpME_Prog.key[0, 0].locked)
                                                    {
                                                        if (updateCount == 0x01)
                                                        {
                                                            byte* meSrcAddr = devAddr + 12;
                                                            byte* meDestAddr = meByteAddr;
                                                            memcpy(meDestAddr, meSrcAddr, 0);
                                                            tpME_Prog.entireMode = fData[0xe];
                                                            tpME_Prog.entireCustomRGB = fData[0xf];
                                                            tpME_Prog.entireR = fData[0x10];
                                                            tpME_Prog.entireG = fData[0x11];
                                                            tpME_Prog.entireB = fData[0x12];
                                                        }
                                                        else
                                                        {
                                                            if (!srcFits || !CopyFits(curAddr - 12, copyLen, sizeof(me_key_t) * tpME_Prog.key.Length))
                                                            { break; }
                                                            byte* meAddr = meByteAddr + curAddr - 12;
                                                            if (curUpdate != updateCount)
                                                            {
                                                                memcpy(meAddr, devAddr, 12);
                                                            }
                                                            else
                                                            {
                                                                memcpy(meAddr, devAddr, fData[0x07]);
                                                                for (i = 0; i < 15; i++)
                                                                {
                                                                    for (int j = 0; j < 5; j++)
                                                                    {
                                                                        mixEnter.entire_mode = tpME_Prog.entireMode;
                                                                        mixEnter.entire_custom_rgb = tpME_Prog.entireCustomRGB;
                                                                        mixEnter.entire_r = tpME_Prog.entireR;
                                                                        mixEnter.entire_g = tpME_Prog.entireG;
                                                                        mixEnter.entire_b = tpME_Prog.entireB;
                                                                        mixEnter.key[i, j].locked = tpME_Prog.key[i, j].locked;

                                                                        mixEnter.key[i, j].mode = tpME_Prog.key[i, j].mode;
                                                                        mixEnter.key[i, j].is_custom_rgb = tpME_Prog.key[i, j].is_custom_rgb;
                                                                        mixEnter.key[i, j].r = tpME_Prog.key[i, j].r;
                                                                        mixEnter.key[i, j].g = tpME_Prog.key[i, j].g;
                                                                        mixEnter.key[i, j].b = tpME_Prog.key[i, j].b;
                                                                    }
                                                                }

                                                                SendInitCmd(INIT_CMD.MONITOR_CFG_INIT);
                                                            }
                                                        }
                                                    }
                                                }
                                                break;
                                            case 0x12:
                                                if (!srcFits || !CopyFits(curAddr, copyLen, sizeof(monitor_cfg_t)))
                                                { break; }
                                                fixed (monitor_cfg_t* monitorPtr = &monitor)
                                                {
                                                    byte* monitorAddr = (byte*)monitorPtr + curAddr;
                                                    if (curUpdate != updateCount)
                                                    {
                                                        memcpy(monitorAddr, devAddr, 12);
                                                    }
                                                    else
                                                    {
                                                        memcpy(monitorAddr, devAddr, fData[0x07]);
                                                        OnPropertyChanged("MM_Mode");
                                                        SendInitCmd(INIT_CMD.MONITOR_PIC_CRC_INIT);
                                                    }
                                                }
                                                break;
                                            //me_pic_r
                                            case 0xc6:
                                                uint pic_crc = (fData[0x08] + ((uint)fData[0x09] << 8) + ((uint)fData[0x0a] << 16) + ((uint)fData[0x0B] << 24));
                                                //判断下载在此值是否有效
                                                picReady = BinFileValidation(MEM_NUM.PIC, pic_crc);
                                                if (picReady)
                                                {
                                                    IsFirstLoad = true;
                                                    SendInitCmd(INIT_CMD.MONITOR_PIC_INIT);
                                                }
                                                else
                                                {
                                                    SendInitCmd(INIT_CMD.INIT_END);
                                                }
                                                break;
                                            case 0x10:
                                                if (frameListIO.frame == null)
                                                { frameListIO.frame = new frame_t[400]; }

                                                if (!srcFits || !CopyFits(curAddr, copyLen, sizeof(frame_t) * frameListIO.frame.Length))
                                                { break; }
                                                fixed (frame_t* framePtr = &frameListIO.frame[0x00])
                                                {
                                                    byte* frameAddr = (byte*)framePtr + curAddr;
                                                    if (curUpdate != updateCount)
                                                    {
                                                        memcpy(frameAddr, devAddr, 12);
                                                    }
                                                    else
                                                    {
                                                        memcpy(frameAddr, devAddr, fData[0x07]);

                                                        int tpPicCnt = 0;
                                                        for (uint m = 0; m < 400; m++)
                                                        {
                                                            if ((frameListIO.frame[m].empty_start_end & 0x01) == 0x00 && (frameListIO.frame[m].empty_start_end & 0x02) != 0x00)
                                                            { tpPicCnt++; }
                                                        }
                                                        if (tpPicCnt > 0)
                                                        { picListIO.pic = new pic_t[tpPicCnt]; }
                                                        else
                                                        { picListIO.pic = null; }
                                                        picListIO.picCount = tpPicCnt;

                                                        tpPicCnt = 0;
                                                        for (uint m = 0; m < 400; m++)
                                                        {
                                                            if ((frameListIO.frame[m].empty_start_end & 0x01) == 0x00 && (frameListIO.frame[m].empty_start_end & 0x02) != 0x00)
                                                            {
                                                                picListIO.pic[tpPicCnt] = new pic_t();
                                                                picListIO.pic[tpPicCnt].path = "";
                                                                picListIO.pic[tpPicCnt].uid = frameListIO.frame[m].pic_uid;
                                                                picListIO.pic[tpPicCnt].type = (pic_type_t)frameListIO.frame[m].type;
                                                                tpPicCnt += 1;
                                                            }
                                                        }


                                                        frameReadCount++;
                                                        if ((frameReadCount == 2) || (tpPicCnt != 3))
                                                        {
                                                            frameReadCount = 0;
                                                        }
                                                        SendInitCmd(INIT_CMD.INIT_END);
                                                    }
                                                }
                                                break;
                                            case 0xfe:
                                                {
                                                    if (conn_index == -1)
                                                    { break; }

                                                    if (kmp1Ready)
                                                    {
                                                        MemToBinFile(MEM_NUM.KEY_M1, false, null);
                                                        uint key1_crc = Crc32.BinCrcToOCrc(keyProgPath + "KeyM1.bin");
                                                        SendMasterCmd(MASTER_CMD.KEY_M1_CRC, 0x00, key1_crc);
                                                        Thread.Sleep(500);
                                                        kmp1Ready = false;
                                                    }
                                                    if (kmp2Ready)
                                                    {
                                                        MemToBinFile(MEM_NUM.KEY_M2, false, null);
                                                        uint key1_crc = Crc32.BinCrcToOCrc(keyProgPath + "KeyM2.bin");
                                                        SendMasterCmd(MASTER_CMD.KEY_M2_CRC, 0x01, key1_crc);
                                                        Thread.Sleep(500);
                                                        kmp2Ready = false;
                                                    }
                                                    if (cbkp1Ready)
                                                    {
                                                        MemToBinFile(MEM_NUM.CBK_M1, false, null);
                                                        uint cbkFileCrc = Crc32.BinCrcToOCrc(keyProgPath + "CBK_M1.bin");
                                                        SendMasterCmd(MASTER_CMD.CBK_CRC, 0x00, cbkFileCrc);
                                                        Thread.Sleep(1000);
                                                        cbkp1Ready = false;
                                                    }
                                                    if (meReady)
                                                    {
                                                        MemToBinFile(MEM_NUM.ME_M1, false, null);
                                                        uint meFileCrc = Crc32.BinCrcToOCrc(keyProgPath + "MEGA_M1.bin");
                                                        SendMasterCmd(MASTER_CMD.ME_CRC, 0x00, meFileCrc);
                                                        Thread.Sleep(2000);
                                                        meReady = false;
                                                    }
                                                    if (picReady)
                                                    {
                                                        MemToBinFile(MEM_NUM.PIC, false, null);
                                                        uint picFileCrc = Crc32.BinCrcToOCrc(keyProgPath + "MMPic.bin");
                                                        SendMasterCmd(MASTER_CMD.MONITOR_PIC_CRC, 0x00, picFileCrc);
                                                        Thread.Sleep(2000);
                                                        picReady = false;
                                                    }

                                                    if (dev_cfg.keyMemNum == 0)
                                                    {
                                                        fullKeyProg = fullKeyProgM1;
                                                    }
                                                    else if (dev_cfg.keyMemNum == 1)
                                                    {
                                                        fullKeyProg = fullKeyProgM2;
                                                    }

                                                    IsLoading = false;
                                                    IsFirstLoad = false;
                                                    IsFnPressed = false;

                                                    fastConnList[conn_index].hidDev.ConnMode = USBLib.UsbDevice.Mode.NORMAL;

                                                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                                    { MainWindowViewModel.Instance.EnabledLevel++; }
                                                }
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                    break;
                                case 0xf3:
                                    {
                                        if (conn_index >= 0 && conn_index <= (fastConnList.Count - 1))
                                        {
                                            if (fastConnList[conn_index].hidDev.ConnMode == USBLib.UsbDevice.Mode.NORMAL)
                                            { IsFnPressed = true; }
                                        }
                                        MainWindowViewModel.Instance.MainHitTestVisible = false;
                                    }
                                    break;
                                case 0xf4:
                                    {
                                        if (conn_index >= 0 && conn_index <= (fastConnList.Count - 1))
                                        {
                                            if (fastConnList[conn_index].hidDev.ConnMode == USBLib.UsbDevice.Mode.NORMAL)
                                            {
                                                fixed (fn_data_t* fnPtr = &fn_cfg)
                                                {
                                                    bool IsFnCmdMode = false;
                                                    byte* fnAddr = fData + 0x02;
                                                    memcpy(fnPtr, fnAddr, sizeof(fn_data_t));

                                                    if (DevMode != fn_cfg.dev_mode)
                                                    {
                                                        DevMode = fn_cfg.dev_mode;
                                                        if (IsLowPower)
                                                        {
                                                            if (CurPage != new Uri("/KeyProg.xaml", UriKind.Relative))
                                                            { IsFnCmdMode = true; }
                                                        }
                                                    }
                                                    if (dev_cfg.keyMemNum != fn_cfg.keyMemNum)
                                                    {
                                                        dev_cfg.keyMemNum = fn_cfg.keyMemNum;
                                                        Application.Current.Dispatcher.Invoke(() =>
                                                        {
                                                            FullKeyProgViewModel.Instance.MemCmd_Execute(dev_cfg.keyMemNum.ToString());
                                                        });
                                                    }
                                                    if (dev_cfg.is_win_lock != fn_cfg.is_win_lock)
                                                    {
                                                        dev_cfg.is_win_lock = fn_cfg.is_win_lock;
                                                        OnPropertyChanged("IsWinLock");
                                                    }
                                                    if (light_cfg.sw_bright != fn_cfg.sw_bright)
                                                    {
                                                        light_cfg.sw_bright = fn_cfg.sw_bright;
                                                        OnPropertyChanged("Bright");
                                                    }
                                                    if (light_cfg.circle_bright != fn_cfg.circle_bright)
                                                    {
                                                        light_cfg.circle_bright = fn_cfg.circle_bright;
                                                        MixCircleViewModel.Instance.OnPropertyChanged("MixCircleBright");
                                                    }
                                                    if (light_cfg.buttom_actived != fn_cfg.buttom_actived)
                                                    {
                                                        light_cfg.buttom_actived = fn_cfg.buttom_actived;
                                                        MixCircleViewModel.Instance.OnPropertyChanged("MixButtomActived");
                                                    }
                                                    if (light_cfg.top_actived != fn_cfg.top_actived)
                                                    {
                                                        light_cfg.top_actived = fn_cfg.top_actived;
                                                        MixCircleViewModel.Instance.OnPropertyChanged("MixTopActived");
                                                    }
                                                    if (light_cfg.enter_actived != fn_cfg.enter_actived)
                                                    {
                                                        light_cfg.enter_actived = fn_cfg.enter_actived;
                                                        MixCircleViewModel.Instance.OnPropertyChanged("MixEnterActived");
                                                    }
                                                    if (light_cfg.circle_actived != fn_cfg.circle_actived)
                                                    {
                                                        light_cfg.circle_actived = fn_cfg.circle_actived;
                                                        MixCircleViewModel.Instance.OnPropertyChanged("MixCircleActived");
                                                    }
                                                    if (light_cfg.monitor_actived != fn_cfg.monitor_actived)
                                                    {
                                                        light_cfg.monitor_actived = fn_cfg.monitor_actived;
                                                        MixCircleViewModel.Instance.OnPropertyChanged("MonitorActived");
                                                    }
                                                    if (MB_Mode != fn_cfg.mb_mode)
                                                    {
                                                        MB_Mode = fn_cfg.mb_mode;
                                                        IsFnCmdMode = true;
                                                    }
                                                    if (MC_Mode != fn_cfg.mc_mode)
                                                    {
                                                        MC_Mode = fn_cfg.mc_mode;
                                                        IsFnCmdMode = true;
                                                    }

                                                    fastConnList[conn_index].light_sync_state = fn_cfg.light_sync_actived;
                                                    fastConnList[conn_index].is_mb_actived = fn_cfg.buttom_actived;
                                                    if (fastConnList[conn_index].mb_mode != fn_cfg.mb_mode)
                                                    {
                                                        fastConnList[conn_index].mb_mode = fn_cfg.mb_mode;
                                                    }
                                                    if (IsFnCmdMode)
                                                    {
                                                        CurPage = null;
                                                    }
                                                }
                                                IsFnPressed = false;
                                            }
                                        }
                                        MainWindowViewModel.Instance.MainHitTestVisible = true;
                                    }

                                    break;
                                case 0xfe:
                                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                    { MainWindowViewModel.Instance.EnabledLevel++; }
                                    break;
                                case 0xc1:
                                    if (keyProgPath != null)
                                    {
                                        MemToBinFile(MEM_NUM.KEY_M1, false, null);
                                        uint keyM1Crc = Crc32.BinCrcToOCrc(keyProgPath + "KeyM1.bin");
                                        SendMasterCmd(MASTER_CMD.KEY_M1_CRC, 0x00, keyM1Crc);
                                    }
                                    break;
                                case 0xc2:
                                    if (keyProgPath != null)
                                    {
                                        MemToBinFile(MEM_NUM.KEY_M2, false, null);
                                        uint keyM2Crc = Crc32.BinCrcToOCrc(keyProgPath + "KeyM2.bin");
                                        SendMasterCmd(MASTER_CMD.KEY_M2_CRC, 0x01, keyM2Crc);
                                    }
                                    break;
                                case 0xc3:
                                    if (keyProgPath != null)
                                    {
                                        MemToBinFile(MEM_NUM.CBK_M1, false, null);
                                        uint cbkM1Crc = Crc32.BinCrcToOCrc(keyProgPath + "CBK_M1.bin");
                                        SendMasterCmd(MASTER_CMD.CBK_CRC, 0x01, cbkM1Crc);
                                    }
                                    break;
                                case 0xc5:
                                    if (keyProgPath != null)
                                    {
                                        MemToBinFile(MEM_NUM.ME_M1, false, null);
                                        uint meM1Crc = Crc32.BinCrcToOCrc(keyProgPath + "MEGA_M1.bin");
                                        SendMasterCmd(MASTER_CMD.ME_CRC, 0x00, meM1Crc);
                                    }
                                    break;
                                case 0xc6:
                                    if (keyProgPath != null)
                                    {
                                        MemToBinFile(MEM_NUM.PIC, false, null);
                                        uint mmPicCrc = Crc32.BinCrcToOCrc(keyProgPath + "MMPic.bin");
                                        SendMasterCmd(MASTER_CMD.MONITOR_PIC_CRC, 0x00, mmPicCrc);
                                        MM_PicViewModel.Instance.IsPicTrans = false;
                                    }
                                    break;
                                case 0x03:
                                    switch (fullKeyProg.key[fData[0x06], fData[0x07]].mode)
                                    {
                                        //KeyProg
                                        case 0x00:
                                            ModModeViewModel.Instance.SendModData(fullKeyProg.key[fData[0x06], fData[0x07]].mod, fData[0x06], fData[0x07], PROG_CMD.PROG_ALL_SET);
                                            break;
                                        case 0x01:
                                            ProgModeViewModel.Instance.SendProgData(fullKeyProg.key[fData[0x06], fData[0x07]].prog, fData[0x06], fData[0x07], PROG_CMD.PROG_ALL_SET);
                                            break;
                                        case 0x02:
                                            MediaModeViewModel.Instance.SendMediaData(fullKeyProg.key[fData[0x06], fData[0x07]].media, fData[0x06], fData[0x07], PROG_CMD.PROG_ALL_SET);
                                            break;
                                    }
                                    break;
                                case 0x0d:
                                    //CBK
                                    switch (cbkProg.key[fData[0x06]].mode)
                                    {
                                        case key_mode_t.MOD:
                                            CBKModViewModel.Instance.SendModData(cbkProg.key[fData[0x06]].mod, fData[0x06], CBK_CMD.CBK_IMPORT);
                                            break;
                                        case key_mode_t.PROG:
                                            CBKProgViewModel.Instance.SendProgData(cbkProg.key[fData[0x06]].prog, fData[0x06], CBK_CMD.CBK_IMPORT);
                                            break;
                                        case key_mode_t.MEDIA:
                                            CBKMediaViewModel.Instance.SendMediaData(cbkProg.key[fData[0x06]].media, fData[0x06], CBK_CMD.CBK_IMPORT);
                                            break;
                                    }
                                    break;

                                case 0x09:
                                    switch (mixEnter.key[fData[0x05], fData[0x06]].mode)
                                    {
                                        case 1:
                                        case 2:
                                        case 3:
                                        case 4:
                                            MixEnterViewModel.Instance.SendMEData((me_mode_t)mixEnter.key[fData[0x05], fData[0x06]].mode, fData[0x06], fData[0x05], PROG_CMD.PROG_ALL_SET, mixEnter.key[fData[0x05], fData[0x06]].is_custom_rgb, mixEnter.key[fData[0x05], fData[0x06]].r, mixEnter.key[fData[0x05], fData[0x06]].g, mixEnter.key[fData[0x05], fData[0x06]].b);
                                            break;
                                    }
                                    break;

                                case 0x08:
                                    byte mt_x = fData[0x04];
                                    byte mt_y = fData[0x03];
                                    MixTopViewModel.Instance.SendMTData(mix_top.led[mt_y, mt_x], (mt_x), (mt_y), false, MT_CMD.ALL_SET);
                                    break;
                                case 0xb1:
                                    //battery
                                    if (fData[0x02] > 50)
                                    { AboutViewModel.Instance.Bat_Level = "电量充足"; }
                                    else if (fData[0x02] < 20)
                                    { AboutViewModel.Instance.Bat_Level = "电量不足"; }
                                    else
                                    { AboutViewModel.Instance.Bat_Level = "电量一般"; }
                                    if (fData[0x03] == 0)
                                    { AboutViewModel.Instance.BatState = "未充电"; }
                                    else if (fData[0x03] == 1)
                                    { AboutViewModel.Instance.BatState = "正在充电"; }
                                    else if (fData[0x03] == 2)
                                    { AboutViewModel.Instance.BatState = "充满电"; }
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            switch (fData[0x01])
                            {
                                case 0xf3:
                                    MainWindowViewModel.Instance.MainHitTestVisible = false;
                                    break;
                                case 0xf4:
                                    MainWindowViewModel.Instance.MainHitTestVisible = true;
                                    break;
                            }
                        }
                        break;
                }
            }
        }

        private static bool CopyFits(int offset, int count, int size)
        {
            return offset >= 0 && count >= 0 && count <= size && offset <= size - count;
        }

        //NAVI初始化命令
        private void SendInitCmd(INIT_CMD cmd)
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

        private bool BinFileValidation(MEM_NUM num, UInt32 crcVal)
        {
            if (keyProgPath == null)
            {
                MessageBox.Show("太原数据路径找到一做,快去重新安装驱动吧!");
                Environment.Exit(0);
            }
            string fullPath = null;
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    fullPath = keyProgPath + "KeyM1.bin";
                    break;
                case MEM_NUM.KEY_M2:
                    fullPath = keyProgPath + "KeyM2.bin";
                    break;
                case MEM_NUM.ME_M1:
                    fullPath = keyProgPath + "MEGA_M1.bin";
                    break;
                case MEM_NUM.CBK_M1:
                    fullPath = keyProgPath + "CBK_M1.bin";
                    break;
                case MEM_NUM.PIC:
                    fullPath = keyProgPath + "MMPic.bin";
                    break;
                default:
                    MessageBox.Show("保存文件参数异常!");
                    Environment.Exit(0);
                    break;
            }

            bool isRefresh = true;
            if (!Directory.Exists(keyProgPath))
            {
                isRefresh = false;
                Directory.CreateDirectory(keyProgPath);
            }

            UInt32 fCrc = 0;
            IFormatter formatter = new BinaryFormatter();

            if (!File.Exists(fullPath))
            { isRefresh = false; }
            else
            { fCrc = Crc32.BinCrcToOCrc(fullPath); }

            if (fCrc != crcVal)
            { isRefresh = false; }

            if (isRefresh == false)
            { return true; }
            else
            {
                Stream stream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.None);
                switch (num)
                {
                    case MEM_NUM.KEY_M1: fullKeyProgM1 = (full_key_prog)formatter.Deserialize(stream); break;
                    case MEM_NUM.KEY_M2: fullKeyProgM2 = (full_key_prog)formatter.Deserialize(stream); break;
                    case MEM_NUM.ME_M1: mixEnter = (mix_enter)formatter.Deserialize(stream); break;
                    case MEM_NUM.CBK_M1: cbkProg = (combo_key_prog)formatter.Deserialize(stream); break;
                    case MEM_NUM.PIC: picListIO = (pic_list_t)formatter.Deserialize(stream); break;
                }
                stream.Close();
                return false;
            }
        }

        public void MemToBinFile(MEM_NUM num, bool is_export, string full_name)
        {
            string fullPath = null;
            if (is_export)
            {
                if (full_name == null)
                {
                    MessageBox.Show("导出文件地址为空,导出失败");
                    return;
                }
                else
                { fullPath = full_name; }
            }
            else
            {
                if (keyProgPath == null)
                {
                    MessageBox.Show("太原数据路径找到一做,快去重新安装驱动吧!");
                    Environment.Exit(0);
                }

                if (!Directory.Exists(keyProgPath))
                {
                    Directory.CreateDirectory(keyProgPath);
                }

                switch (num)
                {
                    case MEM_NUM.KEY_M1:
                        fullPath = keyProgPath + "KeyM1.bin";
                        break;
                    case MEM_NUM.KEY_M2:
                        fullPath = keyProgPath + "KeyM2.bin";
                        break;
                    case MEM_NUM.CBK_M1:
                        fullPath = keyProgPath + "CBK_M1.bin";
                        break;
                    case MEM_NUM.ME_M1:
                        fullPath = keyProgPath + "MEGA_M1.bin";
                        break;
                    case MEM_NUM.MB_ASSOCIATE_M1:
                        fullPath = keyProgPath + "MixButtomAssociate.bin";
                        break;
                    case MEM_NUM.EQ_GAIN:
                        fullPath = keyProgPath + "EqGain.bin";
                        break;
                    case MEM_NUM.PIC:
                        fullPath = keyProgPath + "MMPic.bin";
                        break;
                    default:
                        MessageBox.Show("保存文件参数异常!");
                        Environment.Exit(0);
                        break;
                }
            }

            if (fullPath == null)
            {
                MessageBox.Show("保存文件地址为空!");
                return;
            }

            IFormatter formatter = new BinaryFormatter();
            Stream stream = new FileStream(fullPath, FileMode.Create, FileAccess.Write, FileShare.None);
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    fullKeyProgM1.uid = 0x20CC0001;
                    formatter.Serialize(stream, fullKeyProgM1);
                    break;
                case MEM_NUM.KEY_M2:
                    fullKeyProgM2.uid = 0x20CC0001;
                    formatter.Serialize(stream, fullKeyProgM2);
                    break;
                case MEM_NUM.CBK_M1:
                    cbkProg.uid = 0x20CC0005;
                    formatter.Serialize(stream, cbkProg);
                    break;
                case MEM_NUM.ME_M1:
                    mixEnter.uid = 0x20CC0002;
                    formatter.Serialize(stream, mixEnter);
                    break;
                case MEM_NUM.MT_M1:
                    mixTopIO.uid = 0x20CC0003;
                    if (mixTopIO.led == null)
                    { mixTopIO.led = new mt_led[15, 5]; }
                    for (int j = 0; j < 15; j++)
                    {
                        for (int k = 0; k < 5; k++)
                        {
                            mixTopIO.led[j, k] = mix_top.led[j, k];
                        }
                    }
                    formatter.Serialize(stream, mixTopIO);
                    break;
                case MEM_NUM.MB_ASSOCIATE_M1:
                    if (fastConnList[conn_index].associateIO.list == null)
                    { fastConnList[conn_index].associateIO.list = new ObservableCollection<MixButtomAssociate>(); }
                    else
                    { fastConnList[conn_index].associateIO.list.Clear(); }
                    foreach (MixButtomAssociate mba in MB_AssociateViewModel.Instance.AssociateList)
                    {
                        fastConnList[conn_index].associateIO.list.Add(mba);
                    }
                    fastConnList[conn_index].associateIO.uid = 0x20CC0004;
                    formatter.Serialize(stream, fastConnList[conn_index].associateIO);
                    break;
                case MEM_NUM.PIC:
                    picListIO.uid = 0x20CC0008;
                    if (!IsFirstLoad)
                    {
                        picListIO.picCount = MM_PicViewModel.Instance.PicList.Count - 1;
                        if (picListIO.picCount > 0)
                        {
                            picListIO.pic = new pic_t[picListIO.picCount];
                            for (int j = 0; j < (picListIO.picCount); j++)
                            {
                                picListIO.pic[j] = new pic_t();
                                picListIO.pic[j].path = MM_PicViewModel.Instance.PicList[j].PicPath;
                                picListIO.pic[j].uid = MM_PicViewModel.Instance.PicList[j].PicUID;
                                picListIO.pic[j].type = MM_PicViewModel.Instance.PicList[j].PicType;
                            }
                        }
                        else
                        { picListIO.pic = null; }
                    }
                    formatter.Serialize(stream, picListIO);
                    break;
            }
            stream.Close();
        }

        public void EqGainToBinFile(MEM_NUM num, bool is_export, string path, string full_name)
        {
            string fullPath = null;
            if (is_export)
            {
                if (full_name == null)
                {
                    MessageBox.Show("导出文件地址为空,导出失败");
                    return;
                }
                else
                { fullPath = full_name; }
            }
            else
            {
                if (path == null)
                {
                    MessageBox.Show("太原数据路径找到一做,快去重新安装驱动吧!");
                    Environment.Exit(0);
                }
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                if (num == MEM_NUM.EQ_GAIN)
                {
                    fullPath = path + "EqGain.bin";
                }
                else
                {
                    MessageBox.Show("保存文件参数异常!");
                    Environment.Exit(0);
                }
            }

            if (fullPath == null)
            {
                MessageBox.Show("保存文件地址为空!");
                return;
            }

            IFormatter formatter = new BinaryFormatter();
            Stream stream = new FileStream(fullPath, FileMode.Create, FileAccess.Write, FileShare.None);
            if (num == MEM_NUM.EQ_GAIN)
            {
                eq_gain.uid = 0x20CC0007;
                if (eq_gain.mb_spec_gain == null)
                {
                    eq_gain.mb_spec_gain = new SByte[2, 6];
                    for (int j = 0; j < 2; j++)
                    {
                        for (int k = 0; k < 6; k++)
                        { eq_gain.mb_spec_gain[j, k] = 0; }
                    }
                }
                if (eq_gain.mb_main_gain == null)
                {
                    eq_gain.mb_main_gain = new SByte[2];
                    for (uint j = 0; j < 2; j++)
                    { eq_gain.mb_main_gain[j] = 12; }
                }
                if (eq_gain.mm_spec_gain == null)
                {
                    eq_gain.mm_spec_gain = new SByte[1, 8];
                    for (int j = 0; j < 1; j++)
                    {
                        for (int k = 0; k < 8; k++)
                        {
                            eq_gain.mm_spec_gain[j, k] = 0;
                        }
                    }
                }
                if (eq_gain.mm_main_gain == null)
                {
                    eq_gain.mm_main_gain = new SByte[1];
                    for (uint j = 0; j < 1; j++)
                    { eq_gain.mm_main_gain[j] = 70; }
                }
                formatter.Serialize(stream, eq_gain);
            }
            stream.Close();
        }

        public bool BinFileToMem(MEM_NUM num, string full_name)
        {
            if (full_name == null)
            {
                MessageBox.Show("导出文件地址为空,导入失败");
                return false;
            }
            else
            {
                IFormatter formatter = new BinaryFormatter();
                formatter.Binder = new ImportBinder();
                if (!File.Exists(full_name))
                { return false; }

                Stream stream = new FileStream(full_name, FileMode.Open, FileAccess.Read, FileShare.None);
                if ((num == MEM_NUM.KEY_M1) || (num == MEM_NUM.KEY_M2))
                {
                    try
                    { importKeyprog = (full_key_prog)formatter.Deserialize(stream); }
                    catch
                    {
                        MessageBox.Show("导入文件非法");
                        return false;
                    }
                    if (importKeyprog.uid != 0x20CC0001)
                    {
                        MessageBox.Show("非一做文件,请选择对应的.bin文件");
                        return false;
                    }
                }
                else if (num == MEM_NUM.CBK_M1)
                {
                    try
                    { importCBKProg = (combo_key_prog)formatter.Deserialize(stream); }
                    catch
                    {
                        MessageBox.Show("导入文件非法");
                        return false;
                    }
                    if (importCBKProg.uid != 0x20CC0005)
                    {
                        MessageBox.Show("非一做文件,请选择对应的.bin文件");
                        return false;
                    }
                }
                else if (num == MEM_NUM.ME_M1)
                {
                    try
                    { importMixEnter = (mix_enter)formatter.Deserialize(stream); }
                    catch
                    {
                        MessageBox.Show("导入文件非法");
                        return false;
                    }
                    if (importMixEnter.uid != 0x20CC0002)
                    {
                        MessageBox.Show("非一做文件,请选择对应的.bin文件");
                        return false;
                    }
                }
                else if (num == MEM_NUM.MT_M1)
                {
                    try
                    { mixTopIO = (mix_top_io)formatter.Deserialize(stream); }
                    catch
                    {
                        MessageBox.Show("导入文件非法");
                        return false;
                    }
                    if (mixTopIO.uid != 0x20CC0003)
                    {
                        MessageBox.Show("非一做文件,请选择对应的.bin文件");
                        return false;
                    }
                }
                else if (num == MEM_NUM.PIC)
                {
                    try
                    { picListIO = (pic_list_t)formatter.Deserialize(stream); }
                    catch
                    {
                        MessageBox.Show("导入文件非法");
                        return false;
                    }
                    if (picListIO.uid != 0x20CC0008)
                    {
                        MessageBox.Show("非一做文件,请选择对应的.bin文件");
                        return false;
                    }
                }
                stream.Close();


                stream = new FileStream(full_name, FileMode.Open, FileAccess.Read, FileShare.None);
                switch (num)
                {
                    case MEM_NUM.KEY_M1:
                        fullKeyProgM1 = (full_key_prog)formatter.Deserialize(stream);
                        fullKeyProg = fullKeyProgM1;
                        break;
                    case MEM_NUM.KEY_M2:
                        fullKeyProgM2 = (full_key_prog)formatter.Deserialize(stream);
                        fullKeyProg = fullKeyProgM2;
                        break;
                    case MEM_NUM.CBK_M1:
                        cbkProg = (combo_key_prog)formatter.Deserialize(stream);
                        break;
                    case MEM_NUM.ME_M1:
                        mixEnter = (mix_enter)formatter.Deserialize(stream);
                        break;
                    case MEM_NUM.MT_M1:
                        mixTopIO = (mix_top_io)formatter.Deserialize(stream);
                        for (int j = 0; j < 15; j++)
                        {
                            for (int k = 0; k < 5; k++)
                            {
                                mix_top.led[j, k] = mixTopIO.led[j, k];
                            }
                        }
                        break;
                    case MEM_NUM.PIC:
                        picListIO = (pic_list_t)formatter.Deserialize(stream);
                        break;
                }
                stream.Close();
                return true;
            }
        }

        public bool BinFileToAssociate(string fullPath, int _conn_index)
        {
            if (fullPath == null)
            {
                MessageBox.Show("导出文件地址为空,导入失败");
                return false;
            }
            else
            {
                IFormatter formatter = new BinaryFormatter();
                formatter.Binder = new ImportBinder();
                if (!File.Exists(fullPath))
                { return false; }

                Stream stream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.None);
                if (_conn_index < fastConnList.Count)
                { fastConnList[_conn_index].associateIO = (FastConn.AssociateIO)formatter.Deserialize(stream); }
                stream.Close();

                if (fastConnList[_conn_index].associateIO.list == null)
                { fastConnList[_conn_index].associateIO.list = new ObservableCollection<MixButtomAssociate>(); }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        MB_AssociateViewModel.Instance.AssociateList.Clear();
                        foreach (MixButtomAssociate mba in fastConnList[_conn_index].associateIO.list)
                        {
                            MB_AssociateViewModel.Instance.AssociateList.Add(mba);
                        }
                    });
                }
                return true;
            }
        }

        public bool BinFileToEqGain(string fullPath)
        {
            if (fullPath == null)
            {
                MessageBox.Show("导出文件地址为空,导入失败");
                return false;
            }
            else
            {
                IFormatter formatter = new BinaryFormatter();
                if (!File.Exists(fullPath))
                { return false; }

                Stream stream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.None);
                eq_gain = (eq_spec_gain_t)formatter.Deserialize(stream);
                stream.Close();

                {
                    if (eq_gain.mb_spec_gain == null)
                    {
                        eq_gain.mb_spec_gain = new SByte[2, 6];
                        eq_gain.uid = 0x20CC0007;
                        for (uint j = 0; j < 2; j++)
                        {
                            for (uint k = 0; k < 6; k++)
                            { eq_gain.mb_spec_gain[j, k] = 0; }
                        }
                    }
                    if (eq_gain.mb_main_gain == null)
                    {
                        eq_gain.mb_main_gain = new SByte[2];
                        for (uint j = 0; j < 2; j++)
                        { eq_gain.mb_main_gain[j] = 12; }
                    }
                    if (eq_gain.mm_spec_gain == null)
                    {
                        eq_gain.mm_spec_gain = new SByte[1, 8];
                        for (int j = 0; j < 1; j++)
                        {
                            for (int k = 0; k < 8; k++)
                            {
                                eq_gain.mm_spec_gain[j, k] = 0;
                            }
                        }
                    }
                    if (eq_gain.mm_main_gain == null)
                    {
                        eq_gain.mm_main_gain = new SByte[1];
                        for (uint j = 0; j < 1; j++)
                        { eq_gain.mm_main_gain[j] = 70; }
                    }
                }
                return true;
            }
        }

        public void EqGainSave()
        {
            if (keyProgPath != null)
            {
                EqGainToBinFile(MEM_NUM.EQ_GAIN, false, keyProgPath, null);
            }
        }

        //(2)同步数据到键盘
        public override void PageThread_Proc()
        {
            if (conn_index != -1)
            {
                //模式同步
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0x02;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 2] = dev_cfg.dev_mode;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 5] = dev_cfg.key_delay;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 4] = dev_cfg.keyMemNum;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 6] = dev_cfg.cbk_actived;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 7] = dev_cfg.is_win_lock;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 8] = dev_cfg.wireless_sleep;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 9] = dev_cfg.sleep_delay;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 10] = dev_cfg.light_sleep;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 11] = dev_cfg.is_fn_alt_swap;

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;

                //轻音、亮度
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0x11;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 2] = light_cfg.baohe_r;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 3] = light_cfg.baohe_g;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 4] = light_cfg.baohe_b;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 5] = light_cfg.sw_bright;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 6] = light_cfg.dynamic_brightness;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 7] = light_cfg.light_sync_actived;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 8] = light_cfg.buttom_actived;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 9] = light_cfg.top_actived;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 10] = light_cfg.enter_actived;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 11] = light_cfg.enter_entire;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 12] = light_cfg.circle_actived;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 13] = light_cfg.circle_bright;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 14] = light_cfg.circle_sync;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 15] = light_cfg.monitor_actived;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 16] = light_cfg.mt_breath_speed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 17] = light_cfg.mt_gradient_speed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 18] = light_cfg.me_argb_speed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 19] = light_cfg.me_spread_speed;

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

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

        private void SYS_CTRL(byte funcType)
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = funcType;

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
            else
            {
                Instance.fastConnList[0].hidDev.naviSendBuf.data[Instance.fastConnList[0].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[0].hidDev.naviSendBuf.data[Instance.fastConnList[0].hidDev.naviSendBuf.writeAddr, 1] = 0xdd;

                Instance.fastConnList[0].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[0].hidDev.naviSendBuf.writeAddr %= 8;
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

        private void SendMasterCmd(MASTER_CMD cmd, byte num, UInt32 crc)
        {
            if (conn_index != -1)
            {
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)cmd;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = num;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)crc;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(crc >> 8);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(crc >> 16);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(crc >> 24);

                fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
