/*
 * Runs the navigation panel of one keyboard as a single shared view model. It uses conn_index to
 * track which device in fastConnList is active, keeps the device settings as bit fields packed
 * into devCfg, and turns page commands into page URIs or queued HID reports. A setting change only
 * edits devCfg and increments newTaskID. PageThread_Proc later packs all of devCfg into one row of
 * the device's eight-row naviSendBuf ring, while init and macro commands go into the separate
 * 512-row sendBuf ring. LoadedCmd_Execute must run first to pick conn_index and open the HID
 * device, and only then does PageCmd_Execute("open") start the page thread. Key, combo and EQ data
 * move between memory and disk through BinaryFormatter, and imported files are checked against a
 * uid magic value.
 */
using USBLib;
using RenraDex.Helpers;
using System.Windows.Input;
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Management;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Interop;
using Microsoft.Win32;
using System.IO.Ports;
using System.Collections.Generic;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using RenraDex.LightSync;
using RenraDex.FastConnect;
using RenraDex.Keyboard;

namespace RenraDex.Keyboard.XKL68
{
    /// <summary>
    /// 为 XKEY_PC-GLP 用作导航 的简短说明
    ///以下 KeyMap 类及其派生的子类作为导航类，将客户端与整机面板的操作关联起来，响应管理层的各项操作参数如：模式设置，各页面设置等。
    ///核心线程 1、主线程 2、报文解析线程,
    ///主线程进行报文下发比如点击键位，解析线程主要进行整机上报上来的事件解析操作
    /// </summary>
    public partial class NavigationViewModel : ViewModelBase
    {
        //从c msvcrt.dll 动态库引入内存操作指令 memcpy拷贝内存指令，使用迁就方式带有unsafe
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void memcpy(void* dst, void* src, int count);

        //单例模式新建本页面ViewModel实例
        static NavigationViewModel _instance;
        /// <summary>
        /// Lazily creates the shared instance on first read. Because the properties below reach
        /// state through Instance, the instance that the view binds to must be the same object as
        /// this one, or reads and writes will land on different devCfg copies.
        /// </summary>
        public static NavigationViewModel Instance
        {
            get
            {
                // Creation is not guarded by a lock, so the first read decides which object
                // becomes the shared one.
                if (_instance == null)
                {
                    _instance = new NavigationViewModel();
                }

                return _instance;
            }

            // Replaces the shared instance outright. Later reads of Instance, including those made
            // inside the property bodies, then go to the new object.
            set 
            {
                _instance = value;
            }
        }

        #region 与 XKEY_PC-GLP 操作

        /// <summary>
        /// Stores this page's G24_Config value so other view models can reach it through Instance.
        /// </summary>
        public G24_Config g24;

        /// <summary>
        /// Holds every device setting that PageThread_Proc sends to the device. The bit-field
        /// properties below read and write this value directly, so it is the single source for both
        /// the UI state and the outgoing report.
        /// </summary>
        public DevCfg devCfg;

        FullKeyProgStruct fullKeyProgStruct;

        //分配24K的ram空间供下面结构体内存开辟使用
        byte[] buf_mem = new byte[24576];

        //层用于各个模式的按键保存
        public layer_key_t[] layer_key = new layer_key_t[4];


        /// <summary>
        /// Created eagerly so that it is never null, unlike the program slots that stay null until
        /// the page opens.
        /// </summary>
        MixTopIO mixTopIO = new MixTopIO();

        //完全按键编程的memory0
        public FullKeyProg fullKeyProg;

        //完全按键编程的memory1
        public FullKeyProg fullKeyProgM1 = null;

        /// <summary>
        /// The second full-key program slot, paired with KEY_M2. It stays null until
        /// PageCmd_Execute("open") replaces it with an empty program or a file load fills it.
        /// </summary>
        public FullKeyProg fullKeyProgM2 = null;


        //组合按键编程memory0
        CBKProgStruct cbkStruct;

        /// <summary>
        /// The combo-key program, paired with CBK_M1. PageCmd_Execute("open") resets it to an empty
        /// ComboKeyProg.
        /// </summary>
        public ComboKeyProg cbkProg = null;

        /// <summary>
        /// EQ settings that EqGainToBinFile writes and BinFileToEqGain replaces. Both methods fill
        /// in gain and main_gain when they are null.
        /// </summary>
        public EqGainData eqGainData = new EqGainData();

        //指向多神光同步参数
        public List<FastConn> fastConnList = new List<FastConn>();

        /// <summary>
        /// Index of the active device in fastConnList, where -1 means none. Every command writer
        /// checks for -1 before it touches a send buffer, and Hid_Disconnected shifts this index
        /// when an entry before it is removed.
        /// </summary>
        public int conn_index = -1;


        MixEnterStruct mixEnterStruct;

        /// <summary>
        /// Filled by the first, validation-only read in BinFileToMem. It keeps the last program
        /// read from a file even when that file's uid check fails.
        /// </summary>
        public FullKeyProg importKeyprog = null;

        /// <summary>
        /// Same role as importKeyprog, but for combo-key files imported through BinFileToMem.
        /// </summary>
        public ComboKeyProg importCBKProg = null;


        //多神光eq与音量配置结构体指针对象
        CBKProgStruct111 eqGainStruct;


        /// <summary>
        /// Bottom-area settings read and written through MB_Mode. That setter also copies the mode
        /// into the active fastConnList entry.
        /// </summary>
        public MixButtom mixButtom;

        public MixCircle mixCircle;
        public MixTop mixTop;

        //亮度档位
        uint[,] bright_level = new uint[,] { { 7340106u, 876040464u, 825832500u }, { 6619211u, 876040464u, 825832500u }, { 6946891u, 876040464u, 825832500u } };

        /// <summary>
        /// A ten-byte scratch buffer. None of the methods here write to it.
        /// </summary>
        byte[] cmd_buf = new byte[10];

        /// driver save file path
        string driverDir;

        //神光同步文件路径名
        string match_dir;

        /// <summary>
        /// Identifies which memory area a file operation targets. The gaps of 16 between the groups
        /// keep room for several slots per area, for example KEY_M1 = 0 and KEY_M2 = 1 inside the
        /// key group.
        /// </summary>
        public enum MEM_NUM     // 新添加的存储空间号
        {
            KEY_M1 = 0,
            KEY_M2,
            ME_M1 = 16,
            MT_M1 = 32,
            MB_ASSOCIATE_M1 = 48,
            CBK_M1 = 64,
            EQ_GAIN = 128,
        }

        #region Flag
        /// <summary>
        /// Backing field for IsFnPressed, which is the only one of these flags that raises a change
        /// notification through its own property.
        /// </summary>
        bool isFnPressed = false;

        //是否属于跳出bckFile文件的结构赋值操作
        bool isReadBinFile=false ;

        //加载中标志
        bool isLoading = false;

        //首次加载
        bool isFirstLoad = false;

        //是否响应点击
        bool isHitTestVisible = false;

        /// <summary>
        /// Firmware version text without its prefix. RomVer adds "Rom: " in front when the text is
        /// read.
        /// </summary>
        string romVersion;
        #endregion


        /// <summary>
        /// Marks the navigator query state. No method here reads or writes it.
        /// </summary>
        bool naviPollFlag = false;     // 导航器查询标识

        /// <summary>
        /// A switching flag that is not referenced by any method here.
        /// </summary>
        bool isSwitching = false;

        /// <summary>
        /// A switch-control flag that is not referenced by any method here.
        /// </summary>
        bool contralSwitch = false;  //开关控制

        #endregion

        #region NaviPage Propperty

        //是否为Fn按键按下
        public bool IsFnPressed
        {
            get => isFnPressed;

            set
            {
                isFnPressed = value;

                OnPropertyChanged(nameof(IsFnPressed));
            }
        }

        public bool IsLoading
        { 
            get=>isLoading;

            set 
            {
                isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        public bool IsFirstLoad
        {
            get => isFirstLoad;
                
            set
            {
                isFirstLoad = value;
                OnPropertyChanged(nameof(IsFirstLoad));
            }
        }

        public bool IsHitTestVisible
        {
            get => isHitTestVisible;

            set 
            {
                isHitTestVisible = value;
                OnPropertyChanged(nameof(IsHitTestVisible));
            }
        }

        public byte KeyDelay
        {
            // Key delay is sent in byte 9 of each settings report built by PageThread_Proc.
            get => devCfg.keyDelay;

            set
            {
                // Equal values are ignored, so neither the notification nor the task counter fires
                // on repeated writes of the same delay.
                if (devCfg.keyDelay != value)
                {
                    devCfg.keyDelay = value;
                    OnPropertyChanged(nameof(KeyDelay));
                    // Incrementing newTaskID marks the settings as changed. UnloadedCmd_Execute
                    // copies it into oldTaskID, which makes the two counters match again.
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// device mutiple config
        /// bit0-2: device mode, 000: os mode 001: win mode 101: usb mode
        /// bit3: device normal or low power mode, 1: low power mode
        ///  bit4-7: reserved
        /// </summary>
        public byte DevPlexConfig
        {
            // The whole byte goes out in byte 2 of the settings report. The setter raises a
            // notification but does not increment newTaskID.
            get => devCfg.devPlexConfig;
            set { devCfg.devPlexConfig = value; OnPropertyChanged(nameof(DevPlexConfig)); }
        }

        //判断是否为USB有线模式
        public bool IsUsbMode
        {
            get
            {
                // Only the low three bits carry the mode, so bit 3 (low power) and the reserved
                // bits do not affect the result. For example, 0x0D and 0x05 give the same mode.
                if ((this.devCfg.devPlexConfig & 0x7) == (byte)DEV_MODE.USB_MODE)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// [Description("是否为低功耗模式")]
        /// </summary>
        public bool IsLowPower
        {
            get 
            {
                // Low power counts only outside USB mode and only when bit 3 is set. For example,
                // 0x09 has mode bits 001 and bit 3 set, so it reports true unless 001 is the USB
                // mode.
                if(!IsUsbMode && (this.devCfg.devPlexConfig & (0x1 << 3))== 1 << 3)
                {
                    return true;
                }

                return false;
            }
        }

        public int MB_Mode
        {
            // Reads and writes go through the shared instance rather than this object.
            get => Instance.mixButtom.mode;

            set
            {
                // The int is truncated to a byte, so values above 255 wrap around. For example,
                // 257 is stored as 1.
                Instance.mixButtom.mode = (byte)value;

                // Copies the mode into the active connection so that per-device state stays the
                // same as the panel. This setter does not increment newTaskID.
                if(conn_index!=-1)
                    fastConnList[conn_index].mb_mode = (byte)value;         // update the mb_mode

                OnPropertyChanged(nameof(MB_Mode));
            }
        }

        public int MC_Mode
        {
            get => Instance.mixCircle.mode;

            set
            {
                // The comparison is made before the byte cast, so a value of 256 compared with a
                // stored 0 is seen as a change and is then stored as 0.
                if (Instance.mixCircle.mode != value)
                {
                    Instance.mixCircle.mode = (byte)value;

                    OnPropertyChanged(nameof(MC_Mode));
                }
            }
        }

        public int Bright
        {
            // Brightness goes out in byte 4 of the settings report.
            get => Instance.devCfg.bright;

            set
            {
                // This setter raises no property-changed event, so the bound view is not notified.
                // It only marks the settings for resending.
                if (Instance.devCfg.bright != value)
                {
                    Instance.devCfg.bright = (byte)value;

                    Instance.newTaskID++;
                }
            }
        }

        //明暗模式，关闭灯光
        public byte LightMode
        {
            // Light mode goes out in byte 5 of the settings report.
            get => Instance.devCfg.light_mode;

            set
            {
                // Equal values are skipped, and this setter also raises no notification.
                if (Instance.devCfg.light_mode != value)
                {
                    Instance.devCfg.light_mode = value;
                    Instance.newTaskID++;
                }
            }
        }
        
        //multiPlex，多种方式是否激活 暂只有一种且为多神光同步配置
        //xkey不启动，也无法操作
        public bool MixButtomActived//启动
        {
            get
            {
                // Bit 0 of multiPlexConfig holds the bottom-area enable flag.
                if ((this.devCfg.multiPlexConfig & 0x1) != 0)
                {
                    return true;
                }

                return false;
            }

            set
            {
                if (value)
                {
                    // Sets bit 0 and leaves the other multiPlexConfig flags unchanged.
                    this.devCfg.multiPlexConfig |= 1 << 0;

                    // xkey需要更新多神光同步状态
                    if (conn_index != -1)
                        fastConnList[conn_index].is_mb_actived = 0x1;

                }
                else//关闭多神光同步设置
                {
                    // Masking with 0xFE clears only bit 0. For example, 0x0B becomes 0x0A.
                    this.devCfg.multiPlexConfig &= 0xFE;

                    // When the bottom area is disabled, the active connection also loses its
                    // light-sync state, not just its enable flag.
                    if (conn_index != -1)
                    {
                        fastConnList[conn_index].is_mb_actived = 0x0;

                        fastConnList[conn_index].light_sync_state = 0x0;
                    }
                }
                // Increments the counter on every write, even when the bit does not change.
                newTaskID++;
            }
        }            

        public bool MixTopActived
        {// 滚轮是否激活。
            get
            {
                // Bit 1 of multiPlexConfig holds the top-area enable flag.
                if ((this.devCfg.multiPlexConfig & 0x2) != 0)
                {
                    return true;
                }

                return false;
            }

            set
            {
                if (value)
                {
                    this.devCfg.multiPlexConfig |= 1 << 1;
                }
                else
                {
                    // Masking with 0xFD clears only bit 1.
                    this.devCfg.multiPlexConfig &= 0xFD;
                }
                // Marks the settings for resending even when the value did not change.
                newTaskID++;

            }
        }

        public bool MixEnterActived
        {//激活 enter
            get
            {
                // Bit 2 of multiPlexConfig holds the enter-area enable flag.
                if ((this.devCfg.multiPlexConfig & 0x4) != 0)
                {
                    return true;
                }

                return false;
            }

            set
            {
                if (value)
                {
                    this.devCfg.multiPlexConfig |= 1 << 2;
                }
                else
                {
                    // Masking with 0xFB clears only bit 2.
                    this.devCfg.multiPlexConfig &= 0xFB;
                }
                // Marks the settings for resending on every write.
                newTaskID++;
            }
        }

        public bool MixEnterEntire
        {
            get
            {
                // Bit 4 of multiPlexConfig is kept separately from the bit-2 enable flag, so both
                // can be set together.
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
                    this.devCfg.multiPlexConfig |= 1 << 4;
                }
                else
                {
                    // Masking with 0xEF clears only bit 4.
                    this.devCfg.multiPlexConfig &= 0xEF;
                }
                // Unlike the other enable flags, this one notifies the view before marking the
                // settings for resending.
                OnPropertyChanged(nameof(MixEnterEntire));
                newTaskID++;
            }
        }

        public bool MixCircleActived
        {
            // 铁圈，。
            get
            {
                // Bit 3 of multiPlexConfig holds the circle-area enable flag, which breaks the
                // otherwise ascending bit order of these properties.
                if ((this.devCfg.multiPlexConfig & 0x8) != 0)
                {
                    return true;
                }

                return false;
            }

            set
            {
                if (value)
                {
                    this.devCfg.multiPlexConfig |= 1 << 3;
                }
                else
                {
                    // Masking with 0xF7 clears only bit 3.
                    this.devCfg.multiPlexConfig &= 0xF7;
                }
                // Marks the settings for resending on every write.
                newTaskID++;
            }
        }

        //休眠模式相关
        public bool WirelessSleep
        {                
            get
            {
                // Bit 5 of multiPlexConfig holds the wireless-sleep flag. Bit 6 is not used by any
                // property here.
                if ((this.devCfg.multiPlexConfig & 0x20) != 0)
                {
                    return true;
                }

                return false;
            }

            set
            {
                if (value)
                {
                    this.devCfg.multiPlexConfig |= 1 << 5;
                }
                else
                {
                    // Masking with 0xDF clears only bit 5.
                    this.devCfg.multiPlexConfig &= 0xDF;
                }
                // Marks the settings for resending on every write.
                newTaskID++;
            }
        }

        public bool PowerLimit
        {
            get
            {
                // Bit 7 of multiPlexConfig holds the power-limit flag.
                if ((this.devCfg.multiPlexConfig & 0x80) != 0)
                {
                    return true;
                }

                return false;
            }

            set
            {
                if (value)
                {
                    this.devCfg.multiPlexConfig |= 1 << 7;
                }
                else
                {
                    // Masking with 0x7F clears only bit 7.
                    this.devCfg.multiPlexConfig &= 0x7F;
                }
                // Marks the settings for resending on every write.
                newTaskID++;
            }
        }

        //铁圈亮度
        public byte MixCircleBright
        {
            // Circle brightness is a separate byte and goes out in byte 6 of the settings report.
            get => Instance.devCfg.circleBright;

            set
            {
                // Equal values are skipped and no notification is raised.
                if (Instance.devCfg.circleBright != value)
                {
                    Instance.devCfg.circleBright = value;
                    Instance.newTaskID++;
                }
            }
        }

        //休眠时间，分钟
        public byte SleepTime
        {
            get 
            {
                // The sleep time lives in the low nibble of multiPlexConfig2, so it ranges from 0
                // to 15. The upper nibble holds four flags.
                return (byte)(this.devCfg.multiPlexConfig2 & 0x0F);            
            }

            set 
            {
                // The comparison uses only the low nibble, so a stored 0x35 counts as a sleep time
                // of 5.
                if ((byte)(this.devCfg.multiPlexConfig2 & 0x0F) != value)
                {
                    // Clears the low nibble first so that the OR on the next line replaces the old
                    // time rather than merging with it. For example, 0x35 becomes 0x30 here.
                    this.devCfg.multiPlexConfig2 = (byte)(this.devCfg.multiPlexConfig2 & 0xF0);
                    // The value is ORed in without a mask, so callers must stay within 0 to 15.
                    // For example, 0x11 would also set bit 4, which IsHighFPS reads.
                    this.devCfg.multiPlexConfig2 |= value;
                    // Marks the settings for resending only when the nibble actually changed.
                    Instance.newTaskID++;
                }
            }
        }

        //触发频率
        public bool IsHighFPS
        {
            get 
            {
                // Bit 4 of multiPlexConfig2 holds the high-rate flag, just above the sleep-time
                // nibble.
                if ((this.devCfg.multiPlexConfig2 & 0x10) != 0)
                {
                    return true;
                }

                return false;
            }

            set
            {
                if (value)
                {
                    this.devCfg.multiPlexConfig2 |= 1 << 4;
                }
                else
                {
                    // Masking with 0xEF clears only bit 4 and keeps the sleep time intact.
                    this.devCfg.multiPlexConfig2 &= 0xEF;
                }
                // Marks the settings for resending on every write.
                newTaskID++;
            }
        }
        
        //组合键唤醒
        public bool ComboWakeUp
        {
            get
            {
                // Bit 5 of multiPlexConfig2 holds the combo wake-up flag.
                if ((this.devCfg.multiPlexConfig2 & 0x20) != 0)
                {
                    return true;
                }

                return false;
            }

            set
            {
                if (value)
                {
                    this.devCfg.multiPlexConfig2 |= 1 << 5;
                }
                else
                {
                    // Masking with 0xDF clears only bit 5.
                    this.devCfg.multiPlexConfig2 &= 0xDF;
                }
                // Marks the settings for resending on every write.
                newTaskID++;
            }
        }

        public bool IsWinLock
        {
            get
            {
                // Bit 6 of multiPlexConfig2 holds the Win-lock flag.
                if ((this.devCfg.multiPlexConfig2 & 0x40) != 0)
                {
                    return true;
                }

                return false;
            }

            set
            {
                if (value)
                {
                    this.devCfg.multiPlexConfig2 |= 1 << 6;
                }
                else
                {
                    // Masking with 0xBF clears only bit 6.
                    this.devCfg.multiPlexConfig2 &= 0xBF;
                }
                // Marks the settings for resending on every write.
                newTaskID++;
            }
        }

        public bool CBKActived
        {
            get
            {
                // Bit 7 of multiPlexConfig2 holds the combo-key enable flag.
                if ((this.devCfg.multiPlexConfig2 & 0x80) != 0)
                {
                    return true;
                }

                return false;
            }

            set
            {
                if (value)
                {
                    this.devCfg.multiPlexConfig2 |= 1 << 7;
                }
                else
                {
                    // Masking with 0x7F clears only bit 7.
                    this.devCfg.multiPlexConfig2 &= 0x7F;
                }
                // Marks the settings for resending on every write.
                newTaskID++;
            }
        }

        public bool FnAltSwap
        {
            get
            {
                // Bit 0 of multiPlexConfig3 holds the Fn/Alt swap flag. Bit 1 of that byte is not
                // used by any property here.
                if ((this.devCfg.multiPlexConfig3 & 0x01) != 0)
                {
                    return true;
                }

                return false;
            }

            set
            {
                if (value)
                {
                    this.devCfg.multiPlexConfig3 |= 1 << 0;
                }
                else
                {
                    // Masking with 0xFE clears only bit 0.
                    this.devCfg.multiPlexConfig3 &= 0xFE;
                }
                // Marks the settings for resending on every write.
                newTaskID++;
            }
        }

        public bool AutoLightOff
        {
            get
            {
                // Bit 2 of multiPlexConfig3 holds the auto light-off flag.
                if ((this.devCfg.multiPlexConfig3 & 0x04) != 0)
                {
                    return true;
                }

                return false;
            }

            set
            {
                if (value)
                {
                    this.devCfg.multiPlexConfig3 |= 1 << 2;
                }
                else
                {
                    // Masking with 0xFB clears only bit 2.
                    this.devCfg.multiPlexConfig3 &= 0xFB;
                }
                // Marks the settings for resending on every write.
                newTaskID++;
            }
        }


        public bool DynBright
        {
            get
            {
                // Bit 3 of multiPlexConfig3 holds the dynamic-brightness flag.
                if ((this.devCfg.multiPlexConfig3 & 0x08) != 0)
                {
                    return true;
                }

                return false;
            }

            set
            {
                if (value)
                {
                    this.devCfg.multiPlexConfig3 |= 1 << 3;
                }
                else
                {
                    // Masking with 0xF7 clears only bit 3.
                    this.devCfg.multiPlexConfig3 &= 0xF7;
                }
                // Marks the settings for resending on every write.
                newTaskID++;
            }
        }

        //显示固件版本
        public string RomVer
        {
            get
            {                
                // Adds the prefix on every read. A null version therefore shows as "Rom: " with
                // nothing after it.
                return "Rom: " + romVersion;
            }            
            set 
            {
                // Stores the version without the prefix so that the getter does not repeat it.
                romVersion = value;
                OnPropertyChanged(nameof(RomVer));
            }
        }

        #endregion
        /// <summary>
        /// Loading is always allowed. Checks on the device happen inside LoadedCmd_Execute.
        /// </summary>
        public override bool LoadedCmd_CanExecute(object parameter) =>true;

        //卸载陈旧的导航器报告句柄与内存指向     // unload 卸载
        public override void UnloadedCmd_Execute(object parameter)
        {
            // With no active device there is nothing to save, and the method goes straight to
            // pausing the thread and returning home.
            if (conn_index != -1)
            {
                // An index past the end of the list means conn_index no longer matches
                // fastConnList, and the application is restarted with a tag.
                if (conn_index > fastConnList.Count - 1)
                {
                    MainWindowViewModel.Restart("nvi");
                }
                else
                {
                    // The off/save report is queued only for a device that was actually opened.
                    if (fastConnList[conn_index].hidDev != null)
                    {
                        NAVI_OFF_SAVE_CMD();
                    }
                }
            }

            // Resets the event so the page thread stops running its work. Setting oldTaskID to
            // newTaskID makes the two counters equal, so the settings count as unchanged when the
            // page thread is resumed.
            if(tPage != null) 
            { 
                // thread pause
                mre.Reset();
                oldTaskID = newTaskID;
            }
            // Clears the active device so that later command writers skip their buffer writes.
            conn_index = -1;

            // 回到主页
            MainWindowViewModel.Instance.PageCmd.Execute("home");
        }

        //HID断开连接回调方法委托函数
        public void Hid_Disconnected(object sender,EventArgs e) // 系统自动触发
        {
            // Stays -1 when the removed device was never in the list. In that case nothing is
            // removed and conn_index is left alone.
            int index = -1;
            //通过sender获取断开缓存中的devPath值并逐个与硬件报告的devPath值比对，相同则记录下标        
            for (int i = 0; i < fastConnList.Count; i++) 
            {
                // Matches on device path, so the same path cannot appear twice in the list without
                // the first entry always being the one found.
                if ((sender as UsbDevice).DevPath == fastConnList[i].dev_path)
                {
                    index = i;
                    break;
                }
            }

            if (index != -1)
            {
                // Removes the device from the sync view and the music link before dropping it from
                // fastConnList, while the entry is still reachable by index.
                SyncDeviceViewModel.Instance.SyncList_Remove(fastConnList[index].dev_path);

                CommonMusic.Instance.DisConnect(fastConnList[index]);

                // RemoveAt shifts every later entry down by one, which is why conn_index is
                // adjusted after this point.
                fastConnList.RemoveAt(index);
            }

            //当下标相同时判定该设备为当前对象
            if (index != -1 && index == conn_index)
            {
                // The active device is gone, so the page is cleared, the panel is disabled and the
                // main page is shown.
                conn_index = -1;
                CurPage = null;

                this.IsEnabled = false;
                MainWindowViewModel.Instance.IsPageShow = true;
            }
            else if (index != -1 && index < conn_index)
            {
                // An earlier entry was removed, so the active entry moved down by one. For
                // example, with conn_index 2 and entry 0 removed, the active device is now at 1.
                conn_index--;
            }
        }

        //页面装载指令
        public override void LoadedCmd_Execute(object parameter)//一个参数
        {
            // Set before the device lookup so the view can show a loading state while the device
            // opens.
            this.IsLoading = true;

            // 查找当前设备对应的key，有key意味着该设备已经打开
            for (int i = 0; i < fastConnList.Count; i++)
            {
                // Finds the entry whose path matches the device the main window just selected. If
                // no entry matches, conn_index keeps its previous value.
                if (fastConnList[i].dev_path == MainWindowViewModel.Instance.newDevPath)
                {
                    conn_index = i;
                    break;
                }
            }

            // Both a missing match (-1) and a stale index fall outside the list, and either case
            // triggers a restart.
            if(conn_index<0||conn_index>fastConnList.Count-1)
            {
                MainWindowViewModel.Restart("nvpld");
            }


            // 未打开该设备
            if (fastConnList[conn_index].hidDev == null)    //加载历史设备
            {
                // Receives whether the device is active from the UsbDevice constructor. This
                // method does not read it.
                bool isActiveHid = false;
                // Opens the device only on first use. It registers HidRcvProc as the receive
                // callback and Hid_Disconnected as the removal callback, so later loads reuse the
                // open handle.
                fastConnList[conn_index].hidDev = new UsbDevice(MainWindowViewModel.Instance.mainHandle,
                MainWindowViewModel.Instance.newDevPath, MainWindowViewModel.Instance.CalvaTecSeries[(int)MainWindowViewModel.DEV_PID_INDEX.LT64, 3], new UsbDevice.DataRcvHandler(HidRcvProc), Hid_Disconnected, out isActiveHid);
            
                // 神光同步 device connect
                CommonMusic.Instance.Connect(fastConnList[conn_index]);
            }

            //USB HID通道
            MainWindowViewModel.Instance.curUsbDev = fastConnList[conn_index].hidDev;

            // Opening the page resets the program slots, starts or resumes the page thread and
            // queues the init command.
            this.PageCmd.Execute("open");
        }

        //检验指令页面命令条件是否满足
        public override bool PageCmd_CanExecute(object parameter) => true;


        //根据统一资源定位符拆分得到导航页面命令参数
        private NaviPageCMD GetNaviPageCmd(Uri uri)
        {
            // A null page means no sub-page is shown, and that case maps to NULL.
            if (uri == null)
                return NaviPageCMD.NULL;
            // The page URIs are created relative, so ToString returns exactly the path strings
            // compared below.
            string str_page = uri.ToString();
            // Any path not listed here, including a path that differs only in case, maps to NULL.
            switch (str_page)
            { 
                case "/View/Keyboard/XKL68/NaviPage/KeyProg/FullKeyProg.xaml":
                    return NaviPageCMD.KEY_PROG;

                case "/View/Keyboard/XKL68/NaviPage/KeyProg/ComboKeyProg.xaml":
                    return NaviPageCMD.COMBO_KEY_PROG;

                case "/View/Keyboard/XKL68/NaviPage/MixButtom.xaml":
                    return NaviPageCMD.MIX_BUTTOM;

                case "/View/Keyboard/XKL68/NaviPage/MixCircle.xaml":
                    return NaviPageCMD.MIX_CIRCLE;

                case "/View/Keyboard/XKL68/NaviPage/MixEnter.xaml":
                    return NaviPageCMD.MIX_ENTER;

                case "/View/Keyboard/XKL68/NaviPage/MixTop.xaml":
                    return NaviPageCMD.MIX_TOP;

                case "/View/Keyboard/XKL68/NaviPage/Setting.xaml":
                    return NaviPageCMD.SETTING;

                case "/View/Keyboard/XKL68/NaviPage/About.xaml":
                    return NaviPageCMD.ABOUT;

                default:
                    return NaviPageCMD.NULL;                    
            }        
        }

        /// <summary>
        /// 导航器页面命令执行
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // Matches the string parameter to an enum name, ignoring case, so "open" and "OPEN"
            // both work. A name that matches no member makes Enum.Parse throw.
            NaviPageCMD pageCMD = (NaviPageCMD)Enum.Parse(typeof(NaviPageCMD), (string)parameter, true);
            // Skips the command when it names the page already shown. For example, "setting" does
            // nothing while Setting.xaml is the current page.
            if(pageCMD != GetNaviPageCmd(CurPage) ) 
            {
                switch (pageCMD)
                {
                    case NaviPageCMD.OPEN://初始化页面
                        // Starts with empty key and combo programs so that data from a previous
                        // device does not carry over.
                        fullKeyProgM1 = new FullKeyProg();
                        fullKeyProgM2 = new FullKeyProg();
                        cbkProg = new ComboKeyProg();

                        // The page thread is created only once and is then reused across page
                        // openings.
                        if (tPage == null)
                        {
                            PageThreadInit(30);     // 起线程
                        }

                        // 回复线程跑 
                        mre.Set();

                        // Enables the panel and input before the init report is queued.
                        IsEnabled = true;
                        IsHitTestVisible = true;

                        if (conn_index != -1)
                        {
                            // Puts the connection into INIT mode before SetInitCmd queues the
                            // start command.
                            fastConnList[conn_index].hidDev.ConnMode = UsbDevice.Mode.INIT;
                        }
                        else
                        {
                            MainWindowViewModel.Restart("oopc");
                        }

                        // Queues the init-start report on sendBuf. It is not placed on the
                        // naviSendBuf ring used for settings.
                        SetInitCmd(INIT_CMD.INIT_START);

                        break;

                    case NaviPageCMD.KEY_PROG://键位切换编程页，通知页面刷新
                        // Clearing the key-programming view's page first makes that view load
                        // again when the URI is set.
                        FullKeyProgViewModel.Instance.CurPage = null;//页面置空，破坏链路
                        this.CurPage = new Uri("/View/Keyboard/XKL68/NaviPage/KeyProg/FullKeyProg.xaml", UriKind.Relative);//重新绘制，作引用构造
                        break;


                    case NaviPageCMD.COMBO_KEY_PROG://组合按键报告
                        FullKeyProgViewModel.Instance.CurPage = null;//置空从键位编程报告进入的链接地址，便于其它页面进入
                        // Switches the embedded page to the combo-key editor.
                        this.CurPage = new Uri("/View/Keyboard/XKL68/NaviPage/KeyProg/ComboKeyProg.xaml", UriKind.Relative);//将另一页面包含到本页面
                        break;

                    case NaviPageCMD.CLOSE://关闭按键页面
                        // Closing only hides this panel and shows the main page. The device and
                        // the page thread remain as they were.
                        this.IsEnabled = false;//关闭按键面板
                        MainWindowViewModel.Instance.IsPageShow = true;//主窗口页面显示
                        break;

                    case NaviPageCMD.SETTING:
                        this.CurPage = new Uri("/View/Keyboard/XKL68/NaviPage/Setting.xaml", UriKind.Relative);
                        break;

                    // Queues the factory-reset report, then blocks further clicks on the panel.
                    case NaviPageCMD.FACTORY_RESET:
                        // 出厂设置
                        FACTORY_RESET_CMD();

                        this.IsHitTestVisible = false;
                        break;

                    case NaviPageCMD.ABOUT:
                        this.CurPage = new Uri("/View/Keyboard/XKL68/NaviPage/About.xaml", UriKind.Relative);
                        break;

                    // Queues the bootloader-mode report, then blocks further clicks on the panel.
                    case NaviPageCMD.IAP_MODE:
                        IAP_MODE_CMD();

                        this.IsHitTestVisible = false;
                        break;

                    // Only enables the panel. No report is queued.
                    case NaviPageCMD.TEST:
                        this.IsEnabled = true;
                        break;
                }
            }
        }


        /// <summary>
        /// Builds a three-byte report in the next sendBuf row: 0x08, then 0x00, then the init
        /// command code.
        /// </summary>
        void SetInitCmd(INIT_CMD cmd)
        {
            if (conn_index != -1)
            {
                // The row index is the ring's write position, and each row's columns hold the
                // report bytes.
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = 0x00;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;

                // Advances and wraps the 512-row ring. For example, a write position of 511
                // becomes 512 and then 0.
                fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }


        #region Driver Memory Functions

        // if error, return true
        bool UserFileToSelectedKeyProg(MEM_NUM num, uint uid)
        {
            // Without a driver directory, the method shows a message and exits the whole process.
            if (driverDir == null)
            {
                System.Windows.MessageBox.Show(UIConfig.XKEY_NO_DIRECTORY);
                Environment.Exit(0);
            }

            string fullPath = null;

            // Picks the file for the slot. Slots not listed here show a message and exit the
            // process.
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    fullPath = driverDir + UIConfig.XKEY_DRIVER_MEM_M1;
                    break;
                case MEM_NUM.KEY_M2:
                    fullPath = driverDir + UIConfig.XKEY_DRIVER_MEM_M2;
                    break;
                case MEM_NUM.ME_M1:
                    fullPath = driverDir + UIConfig.XKEY_DRIVER_MIX_ENTIRE;
                    break;
                case MEM_NUM.CBK_M1:
                    fullPath = driverDir + UIConfig.XKEY_DRIVER_COMBO;
                    break;
                default:
                    System.Windows.MessageBox.Show(UIConfig.XKEY_NO_NUMBER);
                    Environment.Exit(0);
                    break;
            }

            // Despite its name, this flag is true only when the file can be loaded. Each of the
            // checks below clears it.
            bool isNeedReGenerate = true;

            // A directory that did not exist is created here, and the method reports an error
            // because no file can be in it yet.
            if (!Directory.Exists(driverDir))       // not exist dir, need generate
            {
                isNeedReGenerate = false;
                Directory.CreateDirectory(driverDir);
            }

            uint uid_ = 0;

            IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

            if (!System.IO.File.Exists(fullPath))
            {
                isNeedReGenerate = false;
            }
            else
            {
                // Reads the stored hash only when the file exists. Otherwise the hash stays 0.
                uid_ = Driver_Save.getHashFromFile(fullPath);
            }

            // A hash that differs from the expected uid counts as an error. For example, a file
            // that is missing gives 0, which fails unless uid is 0.
            if (uid_ != uid)
            {
                isNeedReGenerate = false;
            }

            if (!isNeedReGenerate)
            {
                // Returns true to signal an error, without loading and without opening the file.
                return true;
            }

            // FileShare.None locks the file while the slot is deserialized.
            Stream bitStream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.None);

            // The key slots and the combo slot are loaded here. ME_M1 gets a path above but is not
            // deserialized by this switch.
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    fullKeyProgM1 = (FullKeyProg)formatter.Deserialize(bitStream);
                    break;
                case MEM_NUM.KEY_M2:
                    fullKeyProgM2 = (FullKeyProg)formatter.Deserialize(bitStream);
                    break;
                case MEM_NUM.CBK_M1:
                    cbkProg = (ComboKeyProg)formatter.Deserialize(bitStream);
                    break;

            }
            bitStream.Close();

            // Returns false on success, as the comment on this method states.
            return false;
        }

        public void MemToBinFile(MEM_NUM num, bool is_export, string full_name)
        {
            string fullPath = null;

            // An export writes to the caller's full path. A normal save writes under driverDir.
            if (is_export)
            {
                // A null export name stops the save after showing a message.
                if (full_name == null)
                {
                    System.Windows.MessageBox.Show(UIConfig.XKEY_NO_FILENAME);
                    return;
                }

                fullPath = full_name;
            }
            else
            {
                // A missing driver directory during a normal save shows a message and exits the
                // process.
                if (driverDir == null)
                {
                    System.Windows.MessageBox.Show(UIConfig.XKEY_NO_DIRECTORY);
                    Environment.Exit(0);
                }


                // Creates the directory so that the FileStream below can create the file inside
                // it.
                if (!Directory.Exists(driverDir))
                {
                    Directory.CreateDirectory(driverDir);
                }

                // Picks the fixed file name for the slot. Slots not listed here show a message and
                // exit the process.
                switch (num)
                {
                    case MEM_NUM.KEY_M1:
                        fullPath = driverDir + UIConfig.XKEY_DRIVER_MEM_M1;
                        break;
                    case MEM_NUM.KEY_M2:
                        fullPath = driverDir + UIConfig.XKEY_DRIVER_MEM_M2;
                        break;
                    case MEM_NUM.CBK_M1:
                        fullPath = driverDir + UIConfig.XKEY_DRIVER_COMBO;
                        break;
                    case MEM_NUM.ME_M1:
                        fullPath = driverDir + UIConfig.XKEY_DRIVER_MIX_ENTIRE;
                        break;
                    case MEM_NUM.MB_ASSOCIATE_M1:
                        fullPath = driverDir + UIConfig.MULTIASSOCIATE;
                        break;
                    case MEM_NUM.EQ_GAIN:
                        fullPath = driverDir + UIConfig.XKEY_DRIVER_EQGAIN;
                        break;
                    default:
                        System.Windows.MessageBox.Show(UIConfig.XKEY_NO_NUMBER);
                        Environment.Exit(0);
                        break;
                }
            }


            // Reached only when an export name is used or a slot matched, so null here means no
            // path was resolved.
            if (fullPath == null)
            {
                System.Windows.MessageBox.Show(UIConfig.XKEY_SAVE_ERROR);
                return;
            }

            IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // FileMode.Create truncates any existing file before the content is written.
            Stream bitStream = new FileStream(fullPath, FileMode.Create, FileAccess.Write, FileShare.None);

            // Only the two key slots and the combo slot are serialized here. Each one is first
            // stamped with its magic uid, which BinFileToMem later checks.
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    // The uid is written into the live program object, so it stays set in memory
                    // after the save.
                    fullKeyProgM1.uid = (uint)driverMagic.KEY_BIN;
                    formatter.Serialize(bitStream, fullKeyProgM1);      // 序列化 1
                    break;
                case MEM_NUM.KEY_M2:
                    fullKeyProgM2.uid = (uint)driverMagic.KEY_BIN;
                    formatter.Serialize(bitStream, fullKeyProgM2);      // 序列化 1
                    break;
                case MEM_NUM.CBK_M1:
                    // Combo files carry a different magic value from key files, so one kind cannot
                    // be imported into the other's slot.
                    cbkProg.uid = (uint)driverMagic.CBK_BIN;
                    formatter.Serialize(bitStream, cbkProg);    // 序列化 2
                    break;
            }

            // The stream is closed on normal paths only. If Serialize throws, this line is not
            // reached.
            bitStream.Close();
        }

        /// <summary>
        /// Follows the same export-or-save path rules as MemToBinFile, but the directory is passed
        /// in as path instead of being read from driverDir.
        /// </summary>
        public void EqGainToBinFile(MEM_NUM num, bool is_export, string path, string full_name)
        {
            string fullPath = null;

            if (is_export)
            {
                if (full_name == null)
                {
                    System.Windows.MessageBox.Show(UIConfig.XKEY_NO_FILENAME);
                    return;
                }

                fullPath = full_name;
            }
            else
            {
                // A null directory on a normal save shows a message and exits the process.
                if (path == null)
                {
                    System.Windows.MessageBox.Show(UIConfig.XKEY_NO_DIRECTORY);
                    Environment.Exit(0);
                }


                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // EQ_GAIN is the only slot this method accepts for a normal save. Any other slot
                // exits the process.
                if(num == MEM_NUM.EQ_GAIN)
                {
                    fullPath = path + UIConfig.XKEY_DRIVER_EQGAIN;
                }
                else
                {
                    System.Windows.MessageBox.Show(UIConfig.XKEY_NO_NUMBER);
                    Environment.Exit(0);
                }
            }


            if (fullPath == null)
            {
                System.Windows.MessageBox.Show(UIConfig.XKEY_SAVE_ERROR);
                return;
            }

            IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // Creates or truncates the target file before the defaults are filled in and the data
            // is written.
            Stream bitStream = new FileStream(fullPath, FileMode.Create, FileAccess.Write, FileShare.None);

            if(num == MEM_NUM.EQ_GAIN)
            {
                // Stamps the EQ magic value before serializing so that the file is marked as EQ
                // data.
                eqGainData.uid = (uint)driverMagic.EQ_BIN;

                // 加个机制申请空间

                if(eqGainData.gain == null) 
                {
                    eqGainData.gain = new sbyte[2, 6];

                    for(uint i=0;i<2;i++)
                        for(uint j=0;j<6;j++)
                        {
                            eqGainData.gain[i, j] = 0;
                        }
                }

                // Main gains default to 12 for both entries when they are missing.
                if(eqGainData.main_gain == null)
                {
                    eqGainData.main_gain= new sbyte[2];
                    
                    for (uint i = 0; i < 2; i++)
                    {
                        eqGainData.main_gain[i] = 12;
                    }
                }

                // Writes the whole EqGainData object, including the defaults filled in above.
                formatter.Serialize(bitStream, eqGainData);
            }

            bitStream.Close();
        }

        /// <summary>
        /// Returns true only after a file has been validated and loaded into a slot. A missing file
        /// returns false without a message.
        /// </summary>
        public bool BinFileToMem(MEM_NUM num, string full_name)
        {
            string fullPath;

            fullPath = full_name;

            if (fullPath == null)
            {
                System.Windows.MessageBox.Show(UIConfig.XKEY_NO_FILE);
                return false;
            }

            IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

            if (!System.IO.File.Exists(fullPath))
            {
                return false;
            }


            // ImportBinder is set before any read, so it controls how the types in the file are
            // resolved during import.
            formatter.Binder = new ImportBinder();

            // 做uid读取检查
            Stream bitStream2 = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.None);

            if (num == MEM_NUM.KEY_M1 || MEM_NUM.KEY_M2 == num)
            {
                try
                {
                    // A file that fails to deserialize is closed and reported, and false is
                    // returned.
                    importKeyprog = (FullKeyProg)formatter.Deserialize(bitStream2);
                }
                catch
                {
                    bitStream2.Close();
                    System.Windows.MessageBox.Show(UIConfig.XKEY_MEM_ERROR);
                    return false;
                }

                // A key program whose uid is not the key magic is rejected with a mismatch
                // message.
                if (importKeyprog.uid != (uint)driverMagic.KEY_BIN)
                {
                    bitStream2.Close();
                    System.Windows.MessageBox.Show(UIConfig.XKEY_MEM_NOT_MATCH);
                    return false;
                }
            }
            else if (num == MEM_NUM.CBK_M1)
            {
                try
                {
                    // The combo import follows the same rules and rejects a file unless it carries
                    // the combo magic.
                    importCBKProg = (ComboKeyProg)formatter.Deserialize(bitStream2);
                }
                catch
                {
                    bitStream2.Close();
                    System.Windows.MessageBox.Show(UIConfig.XKEY_MEM_ERROR);
                    return false;
                }

                if (importCBKProg.uid != (uint)driverMagic.CBK_BIN)
                {
                    bitStream2.Close();
                    System.Windows.MessageBox.Show(UIConfig.XKEY_MEM_NOT_MATCH);
                    return false;
                }
            }

            // For slots other than the two key slots and the combo slot, nothing is read or
            // checked before this line.
            bitStream2.Close();

            // 正常存储区。
            Stream bitStream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.None);

            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    // Loads into the M1 slot and also makes it the program currently in use.
                    fullKeyProgM1 = (FullKeyProg)formatter.Deserialize(bitStream);
                    fullKeyProg = fullKeyProgM1;
                    break;
                case MEM_NUM.KEY_M2:
                    // Loads into the M2 slot and also makes it the program currently in use.
                    fullKeyProgM2 = (FullKeyProg)formatter.Deserialize(bitStream);
                    fullKeyProg = fullKeyProgM2;
                    break;
                case MEM_NUM.CBK_M1:
                    // The combo slot has no separate current pointer and is replaced directly.
                    cbkProg = (ComboKeyProg)formatter.Deserialize(bitStream);                    
                    break;
            }

            bitStream.Close();

            return true;
        }

        // 输入图线名，输入所在连接的index
        public bool BinFileToAssociate(string fullPath, int _conn_index)
        {
            // A null path is reported to the user. A missing file returns false without a message.
            if (fullPath == null)
            {
                System.Windows.MessageBox.Show(UIConfig.XKEY_NO_FILE);
                return false;
            }

            IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

            if (!System.IO.File.Exists(fullPath))
            {
                return false;
            }

            // Uses the same type binder as the program import.
            formatter.Binder = new ImportBinder();

            // 正常存储区。
            Stream bitStream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.None);

            // The associate settings are replaced only for an index inside the list. An index past
            // the end still returns true.
            if (_conn_index < fastConnList.Count)
            {
                fastConnList[_conn_index].associateIO = (FastConn.AssociateIO)formatter.Deserialize(bitStream);
            }

            // Closes the file whether or not anything was deserialized.
            bitStream.Close();

            return true;
        }



        /// <summary>
        /// Signature of a collection-changed handler. The body is empty, so attaching it has no
        /// effect.
        /// </summary>
        void input_macrotoUSB(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Replaces eqGainData with the file's contents, then fills in any tables that are missing.
        /// No uid check is done here.
        /// </summary>
        public bool BinFileToEqGain(string fullPath)
        {
            if (fullPath == null)
            {
                System.Windows.MessageBox.Show(UIConfig.XKEY_NO_FILE);
                return false;
            }

            IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

            if (!System.IO.File.Exists(fullPath))
            {
                return false;
            }

            Stream bitStream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.None);

            // Replaces the whole object. Values left over from a previous load do not survive.
            eqGainData = (EqGainData)formatter.Deserialize(bitStream);

            bitStream.Close();


            // A file without a gain table gets zeros and is also stamped with the EQ magic value.
            // A file that has the table keeps its stored uid.
            if (eqGainData.gain == null)
            {
                eqGainData.gain = new sbyte[2, 6];
                eqGainData.uid = (uint)driverMagic.EQ_BIN;
                for (uint i = 0; i < 2; i++)
                    for (uint j = 0; j < 6; j++)
                    {
                        eqGainData.gain[i, j] = 0;
                    }
            }

            // Missing main gains default to 12 for both entries, the same defaults EqGainToBinFile
            // uses.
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
        #endregion

        /// <summary>
        /// Saves EQ data under the driver directory. It does nothing when driverDir is not set, so
        /// it never reaches the exit paths in EqGainToBinFile.
        /// </summary>
        public void EqGainSave()
        {
            if(driverDir != null)
                EqGainToBinFile(MEM_NUM.EQ_GAIN, false, driverDir, null);
        }

        /// <summary>
        /// 线程内函数（负责数据传输），将指令有序集中。       // 线程内，单线程访问。
        /// </summary>
        public override void PageThread_Proc()       //下发指令，导航器
        {
            // Builds one complete settings report in the next naviSendBuf row, so every setting is
            // resent together and not only the one that changed.
            if (conn_index != -1)
            {
                // Byte 0 is 0x08 and byte 1 is 0x02. The layout that follows is: 2 plex config, 3
                // key memory, 4 brightness, 5 light mode, 6 circle brightness, 7 circle sync, 8 to
                // 9 flags and key delay, 10 to 15 speeds, 16 to 17 the second and third flag
                // bytes.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0x02;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 2] = devCfg.devPlexConfig;
                // Key delay goes in byte 9, out of order compared with the lines around it. The
                // position in the row is what matters, not the order of these writes.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 9] = devCfg.keyDelay;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 3] = devCfg.keyMemNum;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 4] = devCfg.bright; ;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 5] = devCfg.light_mode;

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 8] = devCfg.multiPlexConfig;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 16] = devCfg.multiPlexConfig2;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 17] = devCfg.multiPlexConfig3;

                // The 16-bit speed is written low byte first. For example, 0x1234 becomes 0x34 in
                // byte 10 and 0x12 in byte 11.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 10] = (byte)devCfg.meArgbSpeed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 11] = (byte)(devCfg.meArgbSpeed >> 8);

                // The spread speed uses the same low-byte-first layout, in bytes 12 and 13.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 12] = (byte)devCfg.meSpreadSpeed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 13] = (byte)(devCfg.meSpreadSpeed >> 8);

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 14] = devCfg.mtBreathSpeed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 15] = devCfg.mtGradientSpeed;

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 6] = devCfg.circleBright;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 7] = devCfg.circleSync;


                // Advances and wraps the eight-row navigator ring. For example, a write position
                // of 7 becomes 8 and then 0.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }

        }
        //关机保存命令服务管理层
        public void NAVI_OFF_SAVE_CMD()
        {
            // Queues a two-byte report whose second byte is the DRIVER_ED command.
            // UnloadedCmd_Execute queues it when the page closes on an open device.
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = (byte)MASTER_CMD.DRIVER_ED;

                // Uses the same eight-row wrap as the settings reports, so this command shares the
                // ring with them.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        //出厂设置指令
        void FACTORY_RESET_CMD()
        {
            // Queues the factory-reset command as a two-byte report on the navigator ring.
            if(conn_index  != -1) 
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = (byte)MASTER_CMD.FACTORY_RESET;

                // Advances and wraps the eight-row ring after the report is written.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }            
        }
        //引导模式命令
        public void IAP_MODE_CMD()
        {
            // Queues the bootloader-mode command on the navigator ring. The page then blocks
            // input.
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] =(byte)MASTER_CMD.IAP_MODE;

                // Advances and wraps the eight-row ring after the report is written.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        public void LAG_TEST_CMD()
        {
			// Queues the lag-test command on the navigator ring.
			if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = (byte)MASTER_CMD.LAG_TEST;

                // Advances and wraps the eight-row ring after the report is written.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        /// <summary>
        /// Builds a macro write report on sendBuf: 0x08, the command, a type byte, then the 32-bit
        /// address low byte first in bytes 3 to 6.
        /// </summary>
        void MacroWriteCmd(MASTER_CMD cmd,byte type, uint addr)
        {
			if (conn_index != -1)
			{
				fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
				fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)cmd;
				fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = type;
				// The address is split low byte first. For example, 0x00012345 gives 0x45, 0x23,
				// 0x01, 0x00.
				fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(addr);
				fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(addr >> 8);
				fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(addr >> 16);
				fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(addr >> 24);
				// Advances and wraps the 512-row ring, just as SetInitCmd does.
				fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
				fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
			}
		}

        /// <summary>
        /// Passes the current key memory number as text to the key-programming view, so that view
        /// switches to the same memory slot.
        /// </summary>
        void MemSelectCmd()
        {
            FullKeyProgViewModel.Instance.MemCmd_Execute(devCfg.keyMemNum.ToString());
        }

        #region Test Code

        /// <summary>
        /// Holds a duration in milliseconds and checks it against the range 1000 to 1200, inclusive
        /// at both ends.
        /// </summary>
        private sealed class DurationCheck
        {
            public int durationMs;
            public DurationCheck()
            {
            }

            internal void Check()
            {
                // Values below 1000 show an error message and return without further action.
                if (durationMs < 1000)
                {
					System.Windows.MessageBox.Show("最小时长不能小于1000ms.", "错误");
                    return;
                }
                if (durationMs > 1200)
                {
					System.Windows.MessageBox.Show("最大时长不能大于1200ms.", "错误");
					System.Diagnostics.Process
						.GetCurrentProcess().Kill();
				}
            }
        }
        #endregion
    }
}
