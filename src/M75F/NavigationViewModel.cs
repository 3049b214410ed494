/*
 * Runs the M75F navigation page as a lazily created singleton that tracks connected keyboards in
 * fastConnList, with conn_index selecting the one the page works on, and switches CurPage among
 * the child configuration pages. LoadedCmd_Execute matches the new device path, opens its
 * UsbDevice and issues OPEN, which starts the page thread and queues an INIT_START packet.
 * Property setters edit bit fields and bytes of devCfg and bump newTaskID, while PageThread_Proc
 * packs devCfg into a DEV packet in the device's naviSendBuf ring. Configuration containers move
 * between memory and BinaryFormatter files tagged with a uid per storage area, and
 * UnloadedCmd_Execute queues DRIVER_ED before releasing the connection.
 */
using RenraDex.LightSync;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using USBLib;
using static RenraDex.Keyboard.M75F.NavigationViewModel;
namespace RenraDex.Keyboard.M75F
{
    /// <summary>
    /// 导航页面视图模型
    /// </summary>
    public partial class NavigationViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field of Instance; it stays null until the first get, so the view model is only
        /// built when something first asks for it.
        /// </summary>
        private static NavigationViewModel instance;
        /// <summary>
        /// Many members, including ones on this class, reach shared state through Instance rather
        /// than this, so replacing the object through the setter redirects every such read and
        /// write to the new object.
        /// </summary>
        public static NavigationViewModel Instance {
            get
            {
                // The first get constructs the object and every later get returns that same one
                // until the setter replaces it.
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

        private byte[] data = new byte[0x6000];
        /// <summary>
        /// 机械轴配置信息
        /// </summary>
        public G24_Config g24;
        /// <summary>
        /// 设备配置信息
        /// </summary>
        public DevCfg devCfg;
        /// <summary>
        /// 灯光配置信息
        /// </summary>
        public LightCfg lightCfg;
        /// <summary>
        /// 层设定
        /// </summary>
        public layer_key_t[] layer_key = new layer_key_t[4];
        /// <summary>
        /// 蛋糕轴配置输出结构体
        /// </summary>
        private FullKeyProgStruct fullKeyProgStruct;
        /// <summary>
        /// 蛋糕轴配置
        /// </summary>
        public FullKeyProg fullKeyProg;
        /// <summary>
        /// 蛋糕轴M1配置
        /// </summary>
        public FullKeyProg fullKeyProgM1;
        /// <summary>
        /// 蛋糕轴M2配置
        /// </summary>
        public FullKeyProg fullKeyProgM2;
        /// <summary>
        /// 联动轴组合键配置输出结构体
        /// </summary>
        private CBKProgStruct cbkProgStruct;
        /// <summary>
        /// 组合键配置
        /// </summary>
        public ComboKeyProg cbkProg;
        /// <summary>
        /// 百搭回车配置输出结构体
        /// </summary>
        private MixEnterStruct mixEnterStruct;
        /// <summary>
        /// 百搭回车配置
        /// </summary>
        public MixEnter mixEnter;

        //导入的按键配置文件
        public FullKeyProg importKeyprog;
        //导入模式的组合键配置文件
        public ComboKeyProg importCBKProg;
        //导入的百搭回车配置文件
        public MixEnter importMixEnter;
        /// <summary>
        /// 百搭按键模式配置
        /// </summary>
        public MixButtom mixButtom;
        /// <summary>
        /// 万能顶排模式配置
        /// </summary>
        public MixCircle mixCircle;
        /// <summary>
        /// 万能底排模式配置
        /// </summary>
        public MixWheel mixWheel;
        /// <summary>
        /// 万能顶排模式配置
        /// </summary>
        public MixTop mixTop;
        /// <summary>
        /// HYBird灯绑定页面绑定对象
        /// </summary>
        private MixTopIO mixTopIO = new MixTopIO();
        /// <summary>
        /// 快速连接列表
        /// </summary>
        public List<FastConn> fastConnList = new List<FastConn>();
        /// <summary>
        /// 当前设备列表索引
        /// </summary>
        public int conn_index = -1;
        /// <summary>
        /// 指示灯设置结构体
        /// </summary>
        public indicator_t indicator;
        /// <summary>
        /// 组合键信息输出结构体
        /// </summary>
        private CBKProgStruct111 cbk122;
        /// <summary>
        /// 百搭键盘库绑定信息
        /// </summary>
        private uint[,] table = new uint[3, 3] { { 0x0070004A, 0x34375110, 0x31393434 },
                                                { 0x0065004B, 0x34375110, 0x31393434 },
                                                { 0x006A004B, 0x34375110, 0x31393434 } };
        /// <summary>
        /// 等级设备地址
        /// </summary>
        private byte[] layerDevAddr = new byte[10];

        private string romVerStr;
        /// <summary>
        /// Folder holding the KEY_M1, KEY_M2, ME_M1, CBK_M1 and MB_ASSOCIATE_M1 .dat cache files;
        /// LoadMemFromFile and MemToBinFile end the process if it is still null when a cache file
        /// is needed.
        /// </summary>
        private string dirRoot;
        /// <summary>
        /// Backing fields for the bindable properties further down; each property setter stores the
        /// value and raises PropertyChanged with its own property name.
        /// </summary>
        private bool isFnPressed = false;
        private bool isLoading;
        private bool isFirstLoad;
        private bool isHitTestVisible;
        /// <summary>
        /// Raw version text; RomVer prepends a V when read, so this field should be stored without
        /// one.
        /// </summary>
        private string romVer;

        /// <summary>
        /// 缓冲区拷贝 （对应c++ 的memcpy函数）
        /// </summary>
        /// <param name="dst"></param>
        /// <param name="src"></param>
        /// <param name="count"></param>
        [DllImport("msvcrt.dll", EntryPoint = "memcpy", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void memcpy(void* dst, void* src, int count);

        #region 页面初始化
        /// <summary>
        /// 加载命令是否可执行
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool LoadedCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// 卸载命令执行
        /// </summary>
        /// <param name="parameter"></param>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Only a page that still points at a connection has anything to save; conn_index -1
            // means no device is selected.
            if (conn_index != -1)
            {
                // An index past the last entry cannot reach a device, so the application is
                // restarted with a diagnostic message instead of indexing the list.
                if (conn_index > fastConnList.Count - 1)
                {
                    MainWindowViewModel.Restart("页面Unloaded命令,connindex越界！");
                }
                else if (fastConnList[conn_index].hidDev != null)
                {
                    // DRIVER_ED is queued into the device's naviSendBuf while conn_index still
                    // selects it; this has to happen before conn_index is cleared a few steps
                    // later.
                    NAVI_OFF_SAVE_CMD();
                }
            }
            // tPage exists only after an OPEN has run PageThreadInit; mre.Reset reverses the
            // mre.Set made in that OPEN branch, and the next OPEN sets it again.
            if (tPage != null)
            {
                mre.Reset();
                oldTaskID = newTaskID;      //切换页面时为下次导航时不发送多余数据
            }
            conn_index = -1;             //表示不指向一个连接页面，即没有连接正合适的设备

            MainWindowViewModel.Instance.PageCmd.Execute("MAIN_NAVI");  //导航执行导航命令
        }
        /// <summary>
        /// Disconnect callback registered with each UsbDevice in LoadedCmd_Execute. It finds the
        /// entry by device path, detaches it, removes it from fastConnList and then repairs
        /// conn_index so it keeps naming the same device, or becomes -1 when the selected device
        /// itself was removed.
        /// </summary>
        public void Hid_Disconnected(object sender, EventArgs e)
        {
            int index = -1;
            // Linear search by DevPath where the first match wins and index stays -1 when the path
            // is not listed; sender must be a UsbDevice, because the as cast yields null otherwise
            // and reading DevPath on null throws.
            for (int i = 0; i < fastConnList.Count; i++)
            {
                if ((sender as UsbDevice).DevPath == fastConnList[i].dev_path)
                {
                    index = i;
                    break;
                }
            }
            // A found device is detached in order: SyncDeviceViewModel drops its path, CommonMusic
            // disconnects it, and the entry leaves fastConnList last because both earlier calls
            // still read fastConnList[index].
            if (index != -1)
            {
                SyncDeviceViewModel.Instance.SyncList_Remove(fastConnList[index].dev_path);
                CommonMusic.Instance.DisConnect(fastConnList[index]);
                fastConnList.RemoveAt(index);
            }

            // Removing the selected connection drops the page back to the main view: conn_index
            // becomes -1, CurPage is cleared and this page is disabled. This branch also runs when
            // the path was not found while no connection was selected, since both values are then
            // -1.
            if (index == conn_index)
            {
                conn_index = -1;
                //主动刷新页面HOME
                this.CurPage = null;
                this.IsEnabled = false;
                MainWindowViewModel.Instance.IsPageShow = true;
            }
            else
            {
                // Entries after the removed one shift down by one, so conn_index follows them:
                // with conn_index 3 and the device at index 1 removed, the selected device now
                // sits at index 2 and conn_index becomes 2.
                if (index < conn_index)
                {
                    conn_index--;
                }
            }
        }
        /// <summary>
        /// 页面初始化命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsLoading = true; //打开加载页面动画

            // Selects the connection whose dev_path equals the path the main window just set; if
            // none matches, conn_index keeps its previous value, which is -1 after
            // UnloadedCmd_Execute or after the selected device was unplugged.
            for (int i = 0; i < fastConnList.Count; i++)
            {
                if (fastConnList[i].dev_path == MainWindowViewModel.Instance.newDevPath)
                {
                    conn_index = i;
                    break;
                }
            }
            // Every later step indexes fastConnList with conn_index, so an unmatched or
            // out-of-range index leads to a restart with a diagnostic message.
            if (conn_index < 0 || conn_index > fastConnList.Count - 1)
            {
                MainWindowViewModel.Restart("页面Loaded时设备路径匹配失败！");
            }

            // A UsbDevice is opened only once per connection entry; coming back to the page reuses
            // the existing handle and skips the CommonMusic.Connect call.
            if (fastConnList[conn_index].hidDev == null)
            {
                bool result = false;
                // Registers this view model's HidRcvProc and Hid_Disconnected as the device
                // callbacks; the fourth argument is taken from column 3 of the main window's
                // device table row for M75F.
                fastConnList[conn_index].hidDev = new UsbDevice(
                                                                MainWindowViewModel.Instance.mainHandle,
                                                                MainWindowViewModel.Instance.newDevPath,
                                                                MainWindowViewModel.Instance.CalvaTecSeries[(int)MainWindowViewModel.DEV_PID_INDEX.M75F, 3],
                                                                HidRcvProc,
                                                                Hid_Disconnected,
                                                                out result);
                // Pairs with the CommonMusic.DisConnect call in Hid_Disconnected and runs only
                // when the handle is first opened.
                CommonMusic.Instance.Connect(fastConnList[conn_index]);
            }
            // Makes the selected device the main window's current USB device as well.
            MainWindowViewModel.Instance.curUsbDev = fastConnList[conn_index].hidDev;

            // OPEN performs the rest of the setup, namely fresh data containers, the page thread
            // and the INIT_START packet, so the device must already be matched and opened at this
            // point.
            PageCmd.Execute("OPEN");
        }
        #endregion

        #region 页面切换
        /// <summary>
        /// 页面切换命令是否可执行
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// 查询CurPage的枚举
        /// </summary>
        /// <param name="pageUri"></param>
        /// <returns></returns>
        private NaviPageCMD GetPageEnum(Uri pageUri)
        {
            // A null page maps to NULL, which PageCmd_Execute compares against the requested
            // command.
            if (pageUri == null)
                return NaviPageCMD.NULL;

            string pageUriText = pageUri.ToString();
            // Exact, case-sensitive comparison with the relative URIs that PageCmd_Execute
            // assigns; a URI written any other way maps to NULL. Example: after KEY_PROG sets
            // CurPage to FullKeyProg.xaml this returns KEY_PROG, so a second KEY_PROG request is
            // ignored.
            switch (pageUriText)
            {
                case "Keyboard/M75F/KeyboardProg/FullKeyProg.xaml": { return NaviPageCMD.KEY_PROG; }
                case "Keyboard/M75F/KeyboardProg/CBKProg.xaml": { return NaviPageCMD.COMBO_KEY_PROG; }
                case "Keyboard/M75F/ModeSet/MixButtom.xaml": { return NaviPageCMD.MIX_BUTTOM; }
                case "Keyboard/M75F/ModeSet/MixCircle.xaml": { return NaviPageCMD.MIX_CIRCLE; }
                case "Keyboard/M75F/ModeSet/MixWheel.xaml": { return NaviPageCMD.MIX_WHEEL; }
                case "Keyboard/M75F/ModeSet/MixEnter.xaml": { return NaviPageCMD.MIX_ENTER; }
                // LightSet.xaml is the page the MIX_TOP command opens, hence this pairing.
                case "Keyboard/M75F/LightSet/LightSet.xaml": { return NaviPageCMD.MIX_TOP; }
                case "Keyboard/M75F/SettingAndFirmware/Setting.xaml": { return NaviPageCMD.SETTING; }
                case "Keyboard/M75F/SettingAndFirmware/About.xaml": { return NaviPageCMD.ABOUT; }
                default: { return NaviPageCMD.NULL; }
            }
        }
        /// <summary>
        /// 页面切换命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // The command text is parsed case-insensitively, so open and OPEN are the same
            // command; a name outside NaviPageCMD makes Enum.Parse throw before anything else
            // runs.
            NaviPageCMD curPageEnum = (NaviPageCMD)Enum.Parse(typeof(NaviPageCMD), (string)parameter, true);
            // A request for the page already shown does nothing. GetPageEnum only ever returns
            // page values or NULL, so commands such as OPEN, CLOSE, FACTORY_RESET or IAP_MODE
            // always pass this check.
            if (curPageEnum != GetPageEnum(CurPage))
            {
                switch (curPageEnum)
                {
                    // Sub-page close notifications need no action at this level.
                    case NaviPageCMD.SUB_CLOSE:
                    case NaviPageCMD.SUB_CLOSE_OVER: { break; }
                    case NaviPageCMD.OPEN: //页面导航初始化函数执行
                        {
                            // Fresh containers for both key memories, the combo keys and the Enter
                            // configuration replace anything left from the previously opened
                            // device.
                            fullKeyProgM1 = new FullKeyProg();
                            fullKeyProgM2 = new FullKeyProg();

                            cbkProg = new ComboKeyProg();
                            mixEnter = new MixEnter();
                            // The page thread is created once, with 30 passed to PageThreadInit,
                            // and is kept across later page unloads and reopenings.
                            if (tPage == null)
                            {
                                PageThreadInit(30);
                            }
                            mre.Set();      //下发命令可用！

                            this.IsEnabled = true;
                            this.IsHitTestVisible = true;
                            //进入导航页面下发模式设置为智能导航模式
                            if (conn_index != -1)
                            {
                                fastConnList[conn_index].hidDev.ConnMode = UsbDevice.Mode.INIT;
                            }
                            else
                            {
                                MainWindowViewModel.Restart("页面导航OPEN命令时conn_index越界！");
                            }
                            // INIT_START goes into sendBuf, the ring that wraps at 512 entries,
                            // not into naviSendBuf where PageThread_Proc writes.
                            InitCmd_Execute(INIT_CMD.INIT_START);

                            break;
                        }
                    case NaviPageCMD.KEY_PROG:
                        {
                            // Clearing the child view model's CurPage before navigating means the
                            // child page starts with no sub-page shown; both key programming pages
                            // share FullKeyProgViewModel.
                            FullKeyProgViewModel.Instance.CurPage = null;
                            CurPage = new Uri("Keyboard/M75F/KeyboardProg/FullKeyProg.xaml", UriKind.Relative);
                            break;
                        }
                    case NaviPageCMD.COMBO_KEY_PROG: {
                            FullKeyProgViewModel.Instance.CurPage = null;
                            CurPage = new Uri("Keyboard/M75F/KeyboardProg/CBKProg.xaml", UriKind.Relative); 
                                            break;
                        }
                    case NaviPageCMD.MIX_BUTTOM:
                        {
                            // Opening the button page clears the connection's light_sync_state,
                            // which deactivating MixButtomActived also does.
                            fastConnList[conn_index].light_sync_state = 0;
                            MixButtomViewModel.Instance.CurPage = null;
                            CurPage = new Uri("Keyboard/M75F/ModeSet/MixButtom.xaml", UriKind.Relative);

                            break;
                        }
                    case NaviPageCMD.MIX_TOP:
                        {
                            // The light page is opened without resetting any child view model,
                            // unlike the key and module pages.
                            CurPage = new Uri("Keyboard/M75F/LightSet/LightSet.xaml", UriKind.Relative);
                            break;
                        }
                    case NaviPageCMD.MIX_ENTER:
                        {
                            MixEnterViewModel.Instance.CurPage = null;
                            CurPage = new Uri("Keyboard/M75F/ModeSet/MixEnter.xaml", UriKind.Relative);
                            
                            break;
                        }
                    case NaviPageCMD.MIX_CIRCLE:
                        {
                            MixCircleViewModel.Instance.CurPage = null;
                            CurPage = new Uri("Keyboard/M75F/ModeSet/MixCircle.xaml", UriKind.Relative);
                            break;
                        }

                    case NaviPageCMD.MIX_WHEEL:
                        {
                            MixWheelViewModel.Instance.CurPage = null;
                            CurPage = new Uri("Keyboard/M75F/ModeSet/MixWheel.xaml", UriKind.Relative);
                            break;
                        }
                    case NaviPageCMD.CLOSE:
                        {
                            // CLOSE acts as a back action; with no page shown it immediately hides
                            // navigation and shows the main page again.
                            if(CurPage == null)
                            {
                                IsEnabled = false;
                                MainWindowViewModel.Instance.IsPageShow = true;
                                break;
                            }
                            string pageUriText = CurPage.ToString();
                            // For the button, circle and wheel pages an open sub-page is closed
                            // first, and only a second CLOSE, with the child at its root, leaves
                            // navigation. Example: in MixCircle with a sub-page open, the first
                            // CLOSE sends SUB_CLOSE to MixCircleViewModel and the next one hides
                            // this page.
                            switch (pageUriText)
                            {
                                case "Keyboard/M75F/ModeSet/MixButtom.xaml":
                                    {
                                        if (MixButtomViewModel.Instance.CurPage != null)
                                        {
                                            MixButtomViewModel.Instance.PageCmd.Execute(NaviPageCMD.SUB_CLOSE.ToString());
                                        }
                                        else
                                        {
                                            IsEnabled = false;//回复初始态
                                            MainWindowViewModel.Instance.IsPageShow = true;
                                        }
                                        break;
                                    }
                                case "Keyboard/M75F/ModeSet/MixCircle.xaml":
                                    {
                                        if (MixCircleViewModel.Instance.CurPage != null)
                                        {
                                            MixCircleViewModel.Instance.PageCmd.Execute(NaviPageCMD.SUB_CLOSE.ToString());
                                        }
                                        else
                                        {
                                            IsEnabled = false;//回复初始态
                                            MainWindowViewModel.Instance.IsPageShow = true;
                                        }
                                        break;
                                    }
                                case "Keyboard/M75F/ModeSet/MixWheel.xaml":
                                    {
                                        if (MixWheelViewModel.Instance.CurPage != null)
                                        {
                                            MixWheelViewModel.Instance.PageCmd.Execute(NaviPageCMD.SUB_CLOSE.ToString());
                                        }
                                        else
                                        {
                                            IsEnabled = false;//回复初始态
                                            MainWindowViewModel.Instance.IsPageShow = true;
                                        }
                                        break;
                                    }
                                // Every other page, including the key, combo, Enter, light,
                                // setting and about pages, leaves navigation on the first CLOSE.
                                default:
                                    {
                                        IsEnabled = false;//回复初始态
                                        MainWindowViewModel.Instance.IsPageShow = true;
                                        break;
                                    }
                            }
                            break;
                        }
                    case NaviPageCMD.SETTING: { CurPage = new Uri("Keyboard/M75F/SettingAndFirmware/Setting.xaml", UriKind.Relative); break; }
                    case NaviPageCMD.FACTORY_RESET:
                        {
                            // The reset command is only queued in naviSendBuf here; hit testing
                            // stays off until a later OPEN sets IsHitTestVisible back to true.
                            FactoryReset();
                            IsHitTestVisible = false;
                            break;
                        }
                    case NaviPageCMD.ABOUT: { CurPage = new Uri("Keyboard/M75F/SettingAndFirmware/About.xaml", UriKind.Relative); break; }
                    case NaviPageCMD.IAP_MODE:
                        {
                            // Same pattern as FACTORY_RESET: the command is queued, then hit
                            // testing is disabled until the next OPEN.
                            EnterIapMode();
                            IsHitTestVisible = false;
                            break;
                        }
                    case NaviPageCMD.TEST: { IsEnabled = true; break; }
                    default: { break; }
                }
            }
        }
        #endregion

        #region 页面初始化下发指令代码
        /// <summary>
        /// 启动设备启动上位机模式
        /// </summary>
        /// <param name="initCmd"></param>
        private void InitCmd_Execute(INIT_CMD initCmd)
        {
            // Each sendBuf entry is one row of data addressed by writeAddr, with 0x08 in byte 0,
            // the command in byte 1 and its argument in byte 2; nothing is queued while no
            // connection is selected.
            if (conn_index != -1)
            {
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.DRIVER_INIT;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)initCmd;
                // writeAddr advances and wraps at 512, so after row 511 the next packet is written
                // to row 0.
                fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

        }
        #endregion

        #region 配置文件读写
        /// <summary>
        /// 从本地缓存文件读取存储区配置
        /// </summary>
        /// <param name="num">存储区编号</param>
        /// <param name="uid">期望的文件标识</param>
        /// <returns>缓存文件无效时返回true</returns>
        private bool LoadMemFromFile(MEM_NUM num, uint uid)
        {
            // Without a cache folder nothing can be loaded, so the process exits right after the
            // message.
            if (dirRoot == null)
            {
                MessageBox.Show("配置文件目录不存在！");
                Environment.Exit(0);
            }
            string fileName = null;
            // Only the two key memories, the Enter area and the combo keys have cache files here;
            // MT_M1 or MB_ASSOCIATE_M1 reach the default branch and end the process.
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    fileName = dirRoot + "\\KEY_M1.dat";
                    break;
                case MEM_NUM.KEY_M2:
                    fileName = dirRoot + "\\KEY_M2.dat";
                    break;
                case MEM_NUM.ME_M1:
                    fileName = dirRoot + "\\ME_M1.dat";
                    break;
                case MEM_NUM.CBK_M1:
                    fileName = dirRoot + "\\CBK_M1.dat";
                    break;
                default:
                    MessageBox.Show("存储区编号错误！");
                    Environment.Exit(0);
                    break;
            }
            // The cache counts as valid only when the folder exists, the file exists and its
            // stored uid equals the expected one; a missing folder is created so later saves have
            // somewhere to go.
            bool isValid = true;
            if (!Directory.Exists(dirRoot))
            {
                isValid = false;
                Directory.CreateDirectory(dirRoot);
            }
            uint fileUid = 0;
            IFormatter formatter = new BinaryFormatter();
            if (!File.Exists(fileName))
            {
                isValid = false;
            }
            else
            {
                fileUid = FileUidHelper.ReadUid(fileName);
            }
            // A uid mismatch, such as a file written for another storage area, invalidates the
            // cache. Example: a file stamped 0x20910002 by the Enter save is rejected when the
            // caller expects 0x20910001.
            if (fileUid != uid)
            {
                isValid = false;
            }
            // The result is inverted: true reports an unusable cache and leaves every field
            // unchanged, false means the matching field was filled from the file.
            if (!isValid)
            {
                return true;
            }
            // The file is opened with FileShare.None for the read and deserialized straight into
            // the matching live field, replacing its previous object.
            Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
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
        /// <summary>
        /// 存储区配置写入文件
        /// </summary>
        /// <param name="num">存储区编号</param>
        /// <param name="is_export">是否为导出</param>
        /// <param name="full_name">导出文件路径</param>
        public void MemToBinFile(MEM_NUM num, bool is_export, string full_name)
        {
            string fileName = null;
            // An export writes to the caller's path; otherwise the file goes to the cache folder
            // under a name fixed by num.
            if (is_export)
            {
                if (full_name == null)
                {
                    MessageBox.Show("导出文件路径为空！");
                    return;
                }
                fileName = full_name;
            }
            else
            {
                // Cache writes need dirRoot; a null folder ends the process and a missing one is
                // created.
                if (dirRoot == null)
                {
                    MessageBox.Show("配置文件目录为空！");
                    Environment.Exit(0);
                }
                if (!Directory.Exists(dirRoot))
                {
                    Directory.CreateDirectory(dirRoot);
                }
                // MT_M1 has no cache file name in this switch, so saving it without is_export
                // exits the process; it can only be written as an export.
                switch (num)
                {
                    case MEM_NUM.KEY_M1:
                        fileName = dirRoot + "\\KEY_M1.dat";
                        break;
                    case MEM_NUM.KEY_M2:
                        fileName = dirRoot + "\\KEY_M2.dat";
                        break;
                    case MEM_NUM.CBK_M1:
                        fileName = dirRoot + "\\CBK_M1.dat";
                        break;
                    case MEM_NUM.ME_M1:
                        fileName = dirRoot + "\\ME_M1.dat";
                        break;
                    case MEM_NUM.MB_ASSOCIATE_M1:
                        fileName = dirRoot + "\\MB_ASSOCIATE_M1.dat";
                        break;
                    default:
                        MessageBox.Show("存储区编号错误！");
                        Environment.Exit(0);
                        break;
                }
            }
            if (fileName == null)
            {
                MessageBox.Show("文件路径无效！");
                return;
            }
            IFormatter formatter = new BinaryFormatter();
            // FileMode.Create truncates an existing file, so an earlier cache or export at the
            // same path is replaced entirely.
            Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None);
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    // Each area stamps its own uid just before serializing, and LoadMemFromFile
                    // and BinFileToMem reject files whose uid differs. Both key memories share
                    // 0x20910001, so a KEY_M1 export can be imported into KEY_M2 and the other way
                    // round.
                    fullKeyProgM1.uid = 0x20910001;
                    formatter.Serialize(stream, fullKeyProgM1);
                    break;
                case MEM_NUM.KEY_M2:
                    fullKeyProgM2.uid = 0x20910001;
                    formatter.Serialize(stream, fullKeyProgM2);
                    break;
                case MEM_NUM.CBK_M1:
                    cbkProg.uid = 0x20910005;
                    formatter.Serialize(stream, cbkProg);
                    break;
                case MEM_NUM.ME_M1:
                    mixEnter.uid = 0x20910002;
                    formatter.Serialize(stream, mixEnter);
                    break;
                // The light area is saved through mixTopIO: its 15 by 6 MT_Led grid is allocated
                // on the first save and reused afterwards, then filled cell by cell from
                // mixTop.led, which must already hold at least that many cells.
                case MEM_NUM.MT_M1:
                    mixTopIO.uid = 0x20910003;
                    if (mixTopIO.led == null)
                    {
                        mixTopIO.led = new MT_Led[15, 6];
                    }
                    for (int i = 0; i < 15; i++)
                    {
                        for (int j = 0; j < 6; j++)
                        {
                            mixTopIO.led[i, j] = mixTop.led[i, j];
                        }
                    }
                    formatter.Serialize(stream, mixTopIO);
                    break;
                case MEM_NUM.MB_ASSOCIATE_M1:
                    // conn_index must select a connection here; its associateIO list is rebuilt
                    // from the items currently in MB_AssociateViewModel.AssociateList, so the
                    // saved file mirrors that list.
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
                    fastConnList[conn_index].associateIO.uid = 0x20910004;
                    formatter.Serialize(stream, fastConnList[conn_index].associateIO);
                    break;
            }
            stream.Close();
        }
        /// <summary>
        /// 从文件导入存储区配置
        /// </summary>
        /// <param name="num">存储区编号</param>
        /// <param name="full_name">导入文件路径</param>
        /// <returns>是否导入成功</returns>
        public bool BinFileToMem(MEM_NUM num, string full_name)
        {
            if (full_name == null)
            {
                MessageBox.Show("导入文件路径为空！");
                return false;
            }
            // An ImportBinder is set as the formatter's Binder, so type resolution while reading
            // an imported file goes through it.
            IFormatter formatter = new BinaryFormatter();
            formatter.Binder = new ImportBinder();
            // A missing file returns false silently, unlike a null path, which shows a message.
            if (!File.Exists(full_name))
            {
                return false;
            }
            Stream stream = new FileStream(full_name, FileMode.Open, FileAccess.Read, FileShare.None);
            // First pass: the file is deserialized into the import fields only to check that it is
            // readable and carries the expected uid, so a rejected file leaves fullKeyProgM1,
            // fullKeyProgM2, cbkProg and mixEnter as they were.
            if (num == MEM_NUM.KEY_M1 || num == MEM_NUM.KEY_M2)
            {
                try
                {
                    importKeyprog = (FullKeyProg)formatter.Deserialize(stream);
                }
                catch
                {
                    // Every failure path closes the stream before returning, releasing the file
                    // that was opened with FileShare.None.
                    stream.Close();
                    MessageBox.Show("按键配置文件读取失败！");
                    return false;
                }
                // Both key memories accept the same uid, 0x20910001, the one MemToBinFile stamps
                // for KEY_M1 and KEY_M2.
                if (importKeyprog.uid != 0x20910001)
                {
                    stream.Close();
                    MessageBox.Show("按键配置文件类型不匹配！");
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
                    stream.Close();
                    MessageBox.Show("按键配置文件读取失败！");
                    return false;
                }
                if (importCBKProg.uid != 0x20910005)
                {
                    stream.Close();
                    MessageBox.Show("按键配置文件类型不匹配！");
                    return false;
                }
            }
            else if (num == MEM_NUM.ME_M1)
            {
                try
                {
                    importMixEnter = (MixEnter)formatter.Deserialize(stream);
                }
                catch
                {
                    stream.Close();
                    MessageBox.Show("百搭回车配置文件读取失败！");
                    return false;
                }
                if (importMixEnter.uid != 0x20910002)
                {
                    stream.Close();
                    MessageBox.Show("百搭回车配置文件类型不匹配！");
                    return false;
                }
            }
            else if (num == MEM_NUM.MT_M1)
            {
                // The light area deserializes directly into mixTopIO, the same object used for
                // saving; mixTop itself only changes in the second pass.
                try
                {
                    mixTopIO = (MixTopIO)formatter.Deserialize(stream);
                }
                catch
                {
                    stream.Close();
                    MessageBox.Show("灯光配置文件读取失败！");
                    return false;
                }
                if (mixTopIO.uid != 0x20910003)
                {
                    stream.Close();
                    MessageBox.Show("灯光配置文件类型不匹配！");
                    return false;
                }
            }
            // Second pass: the file is reopened from the start and deserialized again, this time
            // into the live fields.
            stream.Close();
            stream = new FileStream(full_name, FileMode.Open, FileAccess.Read, FileShare.None);
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    fullKeyProgM1 = (FullKeyProg)formatter.Deserialize(stream);
                    // fullKeyProg is pointed at the freshly loaded memory, so the slot just
                    // imported becomes the one in use.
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
                    // Copies the imported 15 by 6 light grid into mixTop cell by cell; mixTop.led
                    // must already be allocated with at least that many cells.
                    for (int i = 0; i < 15; i++)
                    {
                        for (int j = 0; j < 6; j++)
                        {
                            mixTop.led[i, j] = mixTopIO.led[i, j];
                        }
                    }
                    break;
            }
            stream.Close();
            return true;
        }
        /// <summary>
        /// 从文件导入百搭按键关联配置
        /// </summary>
        /// <param name="fullPath">导入文件路径</param>
        /// <param name="_conn_index">设备列表索引</param>
        /// <returns>是否导入成功</returns>
        public bool BinFileToAssociate(string fullPath, int _conn_index)
        {
            // A null path is reported to the user, while a missing file returns false without a
            // message.
            if (fullPath == null)
            {
                MessageBox.Show("关联配置文件路径为空！");
                return false;
            }
            IFormatter formatter = new BinaryFormatter();
            formatter.Binder = new ImportBinder();
            if (!File.Exists(fullPath))
            {
                return false;
            }
            Stream stream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.None);
            // _conn_index is a parameter, so the import can target any connection in fastConnList;
            // the deserialized AssociateIO replaces that connection's whole object.
            if (_conn_index < fastConnList.Count)
            {
                fastConnList[_conn_index].associateIO = (FastConn.AssociateIO)formatter.Deserialize(stream);
            }
            stream.Close();
            // A file without a list gets an empty one so later saves can Clear and Add to it;
            // MB_AssociateViewModel.AssociateList is left as it was in that case.
            if (fastConnList[_conn_index].associateIO.list == null)
            {
                fastConnList[_conn_index].associateIO.list = new ObservableCollection<MixButtomAssociate>();
            }
            else
            {
                // The copy into MB_AssociateViewModel.AssociateList runs on the application's
                // dispatcher thread, and Invoke waits for it to finish, so the list matches the
                // file by the time this method returns.
                Application.Current.Dispatcher.Invoke(new Action(() =>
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
        #endregion

        #region 页面框架版属性数据
        /// <summary>
        /// Fn键是否按下
        /// </summary>
        public bool IsFnPressed
        {
            get { return this.isFnPressed; }
            set { this.isFnPressed = value; this.OnPropertyChanged("IsFnPressed"); }
        }
        /// <summary>
        /// 是否正在加载
        /// </summary>
        public bool IsLoading
        {
            get { return this.isLoading; }
            set { this.isLoading = value; this.OnPropertyChanged("IsLoading"); }
        }
        /// <summary>
        /// 是否首次加载
        /// </summary>
        public bool IsFirstLoad
        {
            get { return this.isFirstLoad; }
            set { this.isFirstLoad = value; this.OnPropertyChanged("IsFirstLoad"); }
        }
        /// <summary>
        /// 首个控件是否获焦
        /// </summary>
        public bool IsHitTestVisible
        {
            get { return this.isHitTestVisible; }
            set { this.isHitTestVisible = value; this.OnPropertyChanged("IsHitTestVisible"); }
        }
        /// <summary>
        /// 按键延时
        /// </summary>
        public byte KeyDelay
        {
            get
            {
                return this.devCfg.keyDelay;
            }
            set
            {
                // Only a real change notifies the view and bumps newTaskID, so setting the same
                // delay again leaves newTaskID unchanged.
                if (this.devCfg.keyDelay != value)
                {
                    this.devCfg.keyDelay = value;
                    this.OnPropertyChanged("KeyDelay");
                    this.newTaskID++;
                }
            }
        }

        /// <summary>
        /// 设备复合配置
        /// </summary>
        public byte DevPlexConfig
        {
            get
            {
                return this.devCfg.devPlexConfig;
            }
            set
            {
                // Replaces the whole byte, so IsUsbMode, IsLowPower and LightMode all change with
                // it; unlike most setters here it does not bump newTaskID.
                this.devCfg.devPlexConfig = value;
                this.OnPropertyChanged("DevPlexConfig");
            }
        }
        /// <summary>
        /// 是否为USB模式
        /// </summary>
        public bool IsUsbMode
        {
            get
            {
                // Bits 0–2 of devPlexConfig form a 3-bit field whose value 5 means USB. Example:
                // 0x2D has low bits 101, so IsUsbMode is true.
                if ((this.devCfg.devPlexConfig & 0x07) == 0x05)
                    return true;
                else return false;
            }
        }
        /// <summary>
        /// 是否为低电量模式
        /// </summary>
        public bool IsLowPower
        {
            get
            {
                // Bit 3 counts as low power only outside USB mode. With 0x2D, bit 3 is set but the
                // device is in USB mode, so this is false; 0x2C, with low bits 100, reports true.
                if ((!IsUsbMode) && (this.devCfg.devPlexConfig & 0x08) == 0x08)
                    return true;
                else return false;
            }
        }

        /// <summary>
        /// 百搭按键是否插入模式
        /// </summary>
        public int MB_Mode
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.mode;
            }
            set
            {
                // Writes the mode to the shared mixButtom and mirrors it into the selected
                // connection's mb_mode; the int is truncated to a byte in both places.
                NavigationViewModel.Instance.mixButtom.mode = (byte)value;
                if (conn_index != -1)
                {
                    fastConnList[conn_index].mb_mode = (byte)value;
                }
                OnPropertyChanged("MB_Mode");
            }
        }
        /// <summary>
        /// 万能顶排插入模式
        /// </summary>
        public int MC_Mode
        {
            get
            {
                return  NavigationViewModel.Instance.mixCircle.mode;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.mode != value)
                {
                    NavigationViewModel.Instance.mixCircle.mode = (byte)value;
                    OnPropertyChanged("MC_Mode");
                }
            }
        }
        /// <summary>
        /// Boolean view of devCfg.circleSync, which is stored as 0 or 1 through Convert.ToByte.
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
                    OnPropertyChanged("MC_Sync");
                    newTaskID++;
                    // Turning sync on sends SUB_CLOSE to MixCircleViewModel, closing any MixCircle
                    // sub-page that is open.
                    if (NavigationViewModel.Instance.devCfg.circleSync == 0x01)
                    {
                        MixCircleViewModel.Instance.PageCmd.Execute(NaviPageCMD.SUB_CLOSE.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// 万能底排插入模式
        /// </summary>
        public int MW_Light_Mode
        {
            get
            {
                // mixWheel.multi_mode packs two 4-bit modes, the light mode in the low nibble and
                // the encoder mode in the high nibble.
                return NavigationViewModel.Instance.mixWheel.multi_mode & 0x0F;
            }
            set
            {
                if ((byte)(NavigationViewModel.Instance.mixWheel.multi_mode & 0x0F) != value)
                {
                    // Clears the low nibble, then ORs in the new value masked to 4 bits, leaving
                    // the encoder mode intact. Example: multi_mode 0x3A set to 5 becomes 0x30 |
                    // 0x05 = 0x35.
                    NavigationViewModel.Instance.mixWheel.multi_mode &= 0xF0;
                    NavigationViewModel.Instance.mixWheel.multi_mode |= (byte)(value & 0x0F);
                    OnPropertyChanged("MW_Light_Mode");
                }
            }
        }
        public int MW_Encoder_Mode
        {
            get
            {
                // The encoder mode is shifted down from the high nibble, so multi_mode 0x5A reads
                // as 5.
                return (NavigationViewModel.Instance.mixWheel.multi_mode & 0xF0) >> 4;
            }
            set
            {
                if ((byte)((NavigationViewModel.Instance.mixWheel.multi_mode & 0xF0) >> 4) != value)
                {
                    // Same scheme for the high nibble: 0x3A set to 5 becomes 0x0A | 0x50 = 0x5A,
                    // keeping the light mode.
                    NavigationViewModel.Instance.mixWheel.multi_mode &= 0x0F;
                    NavigationViewModel.Instance.mixWheel.multi_mode |= (byte)((value & 0x0F) << 4);
                    OnPropertyChanged("MW_Encoder_Mode");
                }
            }
        }
        /// <summary>
        /// Counterpart of MC_Sync for devCfg.wheelSync; enabling it closes any open MixWheel
        /// sub-page.
        /// </summary>
        public bool MW_Sync
        {
            get
            {
                return Convert.ToBoolean(NavigationViewModel.Instance.devCfg.wheelSync);
            }
            set
            {
                if (NavigationViewModel.Instance.devCfg.wheelSync != Convert.ToByte(value))
                {
                    NavigationViewModel.Instance.devCfg.wheelSync = Convert.ToByte(value);
                    OnPropertyChanged("MW_Sync");
                    newTaskID++;
                    if (NavigationViewModel.Instance.devCfg.wheelSync == 0x01)
                    {
                        MixWheelViewModel.Instance.PageCmd.Execute(NaviPageCMD.SUB_CLOSE.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Device brightness byte; only a change bumps newTaskID, and no PropertyChanged is raised
        /// here.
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
        /// 灯效模式
        /// </summary>
        public byte LightMode
        {
            get
            {
                // Light mode is the 2-bit field at bits 4–5 of devPlexConfig: 0x2D shifted right
                // by 4 is 0x02, and masking with 0x03 gives 2.
                return (byte)((this.devCfg.devPlexConfig >> 4) & 0x03);
            }
            set
            {
                if (((this.devCfg.devPlexConfig >> 4) & 0x03) != value)
                {
                    // 0xCF clears bits 4 and 5 only, and value is shifted in without a mask, so it
                    // must stay within 0–3 to leave bits 6 and 7 as they were.
                    this.devCfg.devPlexConfig &= 0xCF;
                    this.devCfg.devPlexConfig |= (byte)(value << 4);
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        /// <summary>
        /// 归属板是否激活
        /// </summary>
        /// 

        public bool MixButtomActived
        {
            get
            {
                // multiPlexConfig holds one enable flag per bit: 0x01 MixButtomActived, 0x02
                // MixTopActived, 0x04 MixEnterActived, 0x08 MixCircleActived, 0x10 MixEnterEntire,
                // 0x20 WirelessSleep, 0x80 MixWheelActived; each setter sets or clears only its
                // own bit.
                if ((this.devCfg.multiPlexConfig & 0x01) != 0)
                    return true;
                else return false;
            }
            set
            {
                if (value)
                {
                    // The selected connection's is_mb_actived tracks this bit as 0x01 or 0x00.
                    this.devCfg.multiPlexConfig |= 0x01;
                    if (conn_index != -1)
                    {
                        fastConnList[conn_index].is_mb_actived = 0x01;//插件
                    }
                }
                else
                {
                    this.devCfg.multiPlexConfig &= 0xFE;
                    if (conn_index != -1)
                    {
                        fastConnList[conn_index].is_mb_actived = 0x00;
                        // Deactivation also clears light_sync_state, as opening the MixButtom page
                        // does.
                        fastConnList[conn_index].light_sync_state = 0;
                    }
                }
                // newTaskID is bumped on every set, even when the bit already had the requested
                // value.
                this.newTaskID++;
            }
        }

        public bool MixTopActived
        {
            get
            {
                if ((this.devCfg.multiPlexConfig & 0x02) != 0)
                    return true;
                else return false;
            }
            set
            {
                if (value)
                    this.devCfg.multiPlexConfig |= 0x02;
                else
                    this.devCfg.multiPlexConfig &= 0xFD;
                this.newTaskID++;
            }
        }

        /// <summary>
        /// 大归属回车是否激活
        /// </summary>
        /// 
        public bool MixEnterActived
        {
            get
            {
                if ((this.devCfg.multiPlexConfig & 0x04) != 0)
                    return true;
                else return false;
            }
            set
            {
                if (value)
                    this.devCfg.multiPlexConfig |= 0x04;
                else
                    this.devCfg.multiPlexConfig &= 0xFB;
                this.newTaskID++;
            }
        }
        /// <summary>
        /// 小归属回车是否更改整个按键的配置信息
        /// </summary>
        public bool MixEnterEntire
        {
            get
            {
                if ((this.devCfg.multiPlexConfig & 0x10) != 0)
                    return true;
                else return false;
            }
            set
            {
                if (value)
                    this.devCfg.multiPlexConfig |= 0x10;
                else
                    this.devCfg.multiPlexConfig &= 0xEF;
                // Unlike the other multiPlexConfig flags, this one raises PropertyChanged, so
                // bindings to it refresh when it is set from code.
                OnPropertyChanged("MixEnterEntire");
                this.newTaskID++;
            }
        }
        /// <summary>
        /// 归属顶排是否激活
        /// </summary>
        public bool MixCircleActived
        {
            get
            {
                if ((this.devCfg.multiPlexConfig & 0x08) != 0)
                    return true;
                else return false;
            }
            set
            {
                if (value)
                    this.devCfg.multiPlexConfig |= 0x08;
                else
                    this.devCfg.multiPlexConfig &= 0xF7;
                this.newTaskID++;
            }
        }
        /// <summary>
        /// 归属底排是否激活
        /// </summary>
        public bool MixWheelActived
        {
            get
            {
                if ((this.devCfg.multiPlexConfig & 0x80) != 0)
                    return true;
                else return false;
            }
            set
            {
                if (value)
                    this.devCfg.multiPlexConfig |= 0x80;
                else
                    this.devCfg.multiPlexConfig &= 0x7F;
                this.newTaskID++;
            }
        }
        /// <summary>
        /// 是否允许无线休眠
        /// </summary>
        public bool WirelessSleep
        {
            get
            {
                if ((this.devCfg.multiPlexConfig & 0x20) != 0)
                    return true;
                else return false;
            }
            set
            {
                if (value)
                    this.devCfg.multiPlexConfig |= 0x20;
                else
                    this.devCfg.multiPlexConfig &= 0xDF;
                this.newTaskID++;
            }
        }

        /// <summary>
        /// multiPlexConfig3 carries three flags, bit 0 FnCtrlSwap, bit 2 AutoLightOff and bit 4
        /// PowerLimit; each clear mask (0xFE, 0xFB, 0xEF) keeps the other bits.
        /// </summary>
        public bool PowerLimit
        {
            get
            {
                if ((this.devCfg.multiPlexConfig3 & 0x10) != 0)
                    return true;
                else return false;
            }
            set
            {
                if (value)
                    this.devCfg.multiPlexConfig3 |= 0x10;
                else
                    this.devCfg.multiPlexConfig3 &= 0xEF;
                this.newTaskID++;
            }
        }

        /// <summary>
        /// Brightness bytes for the circle and wheel modules, which PageThread_Proc sends at packet
        /// offsets 5 and 7.
        /// </summary>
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
        public byte MixWheelBright
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.wheelBright;
            }
            set
            {
                if (NavigationViewModel.Instance.devCfg.wheelBright != value)
                {
                    NavigationViewModel.Instance.devCfg.wheelBright = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }


        public byte SleepTime
        {
            get
            {
                // Sleep time is the low nibble of multiPlexConfig2, so it ranges 0–15; the high
                // nibble holds the HighFPS, ComboWakeUp, WinLock and CBK flags.
                return (byte)(this.devCfg.multiPlexConfig2 & 0x0F);
            }
            set
            {
                if ((byte)(this.devCfg.multiPlexConfig2 & 0x0F) != value)
                {
                    // Keeps the flag nibble, then ORs in value, which is not masked, so it must be
                    // 0–15. Example: 0xA3 set to 6 becomes 0xA0 | 0x06 = 0xA6.
                    this.devCfg.multiPlexConfig2 = (byte)(this.devCfg.multiPlexConfig2 & 0xF0);
                    this.devCfg.multiPlexConfig2 |= value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        /// <summary>
        /// 是否启用高帧率
        /// </summary>
        public bool IsHighFPS
        {
            get
            {
                if ((this.devCfg.multiPlexConfig2 & 0x10) != 0)
                    return true;
                else return false;
            }
            set
            {
                if (value)
                    this.devCfg.multiPlexConfig2 |= 0x10;
                else
                    this.devCfg.multiPlexConfig2 &= 0xEF;
                this.newTaskID++;
            }
        }

        /// <summary>
        /// 是否按功能组合键唤醒
        /// </summary>
        public bool ComboWakeUp
        {
            get
            {
                if ((this.devCfg.multiPlexConfig2 & 0x20) != 0)
                    return true;
                else return false;
            }
            set
            {
                if (value)
                    this.devCfg.multiPlexConfig2 |= 0x20;
                else
                    this.devCfg.multiPlexConfig2 &= 0xDF;
                this.newTaskID++;
            }
        }
        /// <summary>
        /// 是否win键锁定
        /// </summary>
        public bool IsWinLock
        {
            get
            {
                if ((this.devCfg.multiPlexConfig2 & 0x40) != 0)
                    return true;
                else return false;
            }
            set
            {
                if (value)
                    this.devCfg.multiPlexConfig2 |= 0x40;
                else
                    this.devCfg.multiPlexConfig2 &= 0xBF;
                this.newTaskID++;
            }
        }
        /// <summary>
        /// 组合键是否激活
        /// </summary>
        public bool CBKActived
        {
            get
            {
                if ((this.devCfg.multiPlexConfig2 & 0x80) != 0)
                    return true;
                else return false;
            }
            set
            {
                if (value)
                    this.devCfg.multiPlexConfig2 |= 0x80;
                else
                    this.devCfg.multiPlexConfig2 &= 0x7F;
                this.newTaskID++;
            }
        }

        /// <summary>
        /// Fn和Ctrl键是否交换
        /// </summary>
        public bool FnCtrlSwap
        {
            get
            {
                if ((this.devCfg.multiPlexConfig3 & 1) != 0)
                    return true;
                else return false;
            }
            set
            {
                if (value)
                    this.devCfg.multiPlexConfig3 |= 1;
                else
                    this.devCfg.multiPlexConfig3 &= 0xFE;
                this.newTaskID++;
            }
        }

        /// <summary>
        /// 是否自动关灯
        /// </summary>
        public bool AutoLightOff
        {
            get
            {
                if ((this.devCfg.multiPlexConfig3 & 4) != 0)
                    return true;
                else return false;
            }
            set
            {
                if (value)
                    this.devCfg.multiPlexConfig3 |= 4;
                else
                    this.devCfg.multiPlexConfig3 &= 0xFB;
                this.newTaskID++;
            }

        }
        /// <summary>
        /// 指示灯内置程序版本号
        /// </summary>
        public string RomVer
        {
            // Reading always prefixes V: a stored 1.2 reads as V1.2, and a null version reads as
            // just V.
            get { return "V" + this.romVer; }
            set { this.romVer = value; OnPropertyChanged("RomVer"); }
        }

        #endregion

        #region 按键自定义页面下发指令代码
        /// <summary>
        /// 页面图线程处理方法
        /// </summary>
        public override void PageThread_Proc()
        {
            // Packs the whole devCfg into one MASTER_CMD.DEV entry of naviSendBuf; nothing is
            // queued while no connection is selected.
            if (conn_index != -1)
            {
                // Fixed layout: byte 0 is 0x08, 1 DEV, 2 devPlexConfig, 3 keyMemNum, 4 bright, 5
                // circleBright, 6 circleSync, 7 wheelBright, 8 wheelSync, 9 multiPlexConfig, 10
                // keyDelay, 11–14 speed values, 15 multiPlexConfig2 and 16 multiPlexConfig3.
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = (byte)MASTER_CMD.DEV;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 2] = devCfg.devPlexConfig;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 10] = devCfg.keyDelay;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 3] = devCfg.keyMemNum;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 4] = devCfg.bright;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 9] = devCfg.multiPlexConfig;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 15] = devCfg.multiPlexConfig2;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 16] = devCfg.multiPlexConfig3;
                // The wider speed values are split into bytes, a plain cast giving the low byte
                // and a shift right by 8 giving the next one.
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 11] = devCfg.meArgbSpeed;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 12] = (byte)(devCfg.meArgbSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 12] = devCfg.meSpreadSpeed;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 13] = (byte)(devCfg.meSpreadSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 13] = devCfg.mtBreathSpeed;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 14] = devCfg.mtGradientSpeed;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 5] = devCfg.circleBright;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 6] = devCfg.circleSync;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 7] = devCfg.wheelBright;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 8] = devCfg.wheelSync;
                // naviSendBuf wraps at 8 entries, so after writeAddr 7 the next packet goes to row
                // 0.
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }
        /// <summary>
        /// 页面关闭前的缓冲保存指令
        /// </summary>
        public void NAVI_OFF_SAVE_CMD()
        {
            // Queues DRIVER_ED for the selected connection, with nothing after the command byte;
            // UnloadedCmd_Execute calls this before clearing conn_index.
            if (conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = (byte)MASTER_CMD.DRIVER_ED;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        #endregion

        #region 设备控制代码
        /// <summary>
        /// 恢复出厂设置
        /// </summary>
        private void FactoryReset()
        {
            // Queues command 0xCC with nothing after the command byte for the selected connection;
            // nothing happens when conn_index is -1.
            if (conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xCC;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }
        /// <summary>
        /// 进入IAP升级模式
        /// </summary>
        private void EnterIapMode()
        {
            // When no connection is selected the command goes to the first entry of fastConnList
            // instead, so that list must not be empty.
            if (conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xDD;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
            else
            {
                NavigationViewModel.Instance.fastConnList[0].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[0].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[0].hidDev.naviSendBuf.data[NavigationViewModel.Instance.fastConnList[0].hidDev.naviSendBuf.writeAddr, 1] = 0xDD;
                NavigationViewModel.Instance.fastConnList[0].hidDev.naviSendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[0].hidDev.naviSendBuf.writeAddr %= 8;
            }

        }


        /// <summary>
        /// 连接码下发
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="alive"></param>
        /// <param name="pid"></param>
        private void SendConnCode(MASTER_CMD cmd, byte alive, uint pid)
        {
            // Fills one sendBuf entry with cmd, the alive byte and pid in little-endian order at
            // offsets 3–6. Example: pid 0x12345678 is stored as 0x78, 0x56, 0x34, 0x12.
            if (conn_index != -1)
            {
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)cmd;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = alive;           //设备精简模式
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)pid;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(pid >> 8);

                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(pid >> 16);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(pid >> 24);

                // Advances and wraps at 512 like InitCmd_Execute, since both write into the same
                // sendBuf ring.
                fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion

        #region 快捷键配置代码
        /// <summary>
        /// 快捷键键码自适应处理
        /// </summary>
        private void SwitchKeyMemory()
        {
            // The current key memory number is passed to FullKeyProgViewModel as decimal text, so
            // memory 1 arrives as the string 1.
            FullKeyProgViewModel.Instance.MemCmd_Execute((devCfg.keyMemNum).ToString());
        }
        #endregion

        /// <summary>
        /// 存储区编号
        /// </summary>
        public enum MEM_NUM : int
        {
            /// <summary>
            /// KEY_M1 and KEY_M2 select fullKeyProgM1 and fullKeyProgM2, their KEY_M1.dat and
            /// KEY_M2.dat cache files and the shared uid 0x20910001.
            /// </summary>
            KEY_M1 = 0,
            KEY_M2 = 1,
            /// <summary>
            /// ME_M1 selects mixEnter (uid 0x20910002), MT_M1 the mixTop light grid saved through
            /// mixTopIO (0x20910003), and MB_ASSOCIATE_M1 the connection's associateIO
            /// (0x20910004).
            /// </summary>
            ME_M1 = 16,
            MT_M1 = 32,
            MB_ASSOCIATE_M1 = 48,
            /// <summary>
            /// CBK_M1 selects cbkProg, stamped 0x20910005 and cached as CBK_M1.dat.
            /// </summary>
            CBK_M1 = 64,
        }
    }
}
