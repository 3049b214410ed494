/*
 * Holds the settings of the connected keyboard in one shared view model and turns them into HID
 * command rows. Bindable properties read and write bit fields of devCfg, and most setters
 * increment newTaskID. PageThread_Proc packs the whole devCfg into one row of the device's
 * naviSendBuf. LoadedCmd_Execute selects the active fastConnList entry by device path, opens its
 * UsbDevice if needed, then runs the OPEN page command, which starts the page thread and queues an
 * init row. Page commands switch CurPage between sub-pages, and the file methods save or load
 * settings with BinaryFormatter, stamping each object with a uid tag that is checked on import.
 */
using System;
using System.Collections.Generic;
using RenraDex.LightSync;
using System.Linq;
using Helpers;
using System.Collections.ObjectModel;
using USBLib;
using Microsoft.Win32;
using System.Windows;
using System.Runtime.InteropServices;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace RenraDex.Keyboard.MC65
{
    public partial class NavigationViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing store for the Instance singleton; it stays null until Instance is first read.
        /// </summary>
        private static NavigationViewModel _instance;

        /// <summary>
        /// Imports the C runtime memcpy from msvcrt.dll for raw copies between unmanaged pointers.
        /// count is in bytes, and the caller must keep both ranges valid for that length.
        /// </summary>
        [DllImport("msvcrt.dll", EntryPoint = "memcpy", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void memcpy(void* dst, void* src, int count);

        /// <summary>
        /// Many properties below go through Instance rather than this. They therefore act on the
        /// shared object whichever instance they are called on. The first read constructs it, and
        /// the setter can replace it, after which every Instance-based member works on the new
        /// object.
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
                NavigationViewModel._instance = value;
            }
        }
        private byte[] LedFieldSendBuf = new byte[24576];
        public G24_Config g24;
        public DevCfg devCfg;
        private FullKeyProgStruct FullKeyProgAddr;
        /// <summary>
        /// fullKeyProg is the key map currently in use. BinFileToMem assigns the imported M1 or M2
        /// map to it, and OPEN replaces both M1 and M2 with fresh objects.
        /// </summary>
        public FullKeyProg fullKeyProg;
        public FullKeyProg fullKeyProgM1;
        public FullKeyProg fullKeyProgM2;
        private CBKProgStruct CBKProgAddr;
        public ComboKeyProg cbkProg;
        private MixEnterStruct MixEnterAddr;
        public MixEnter mixEnter;
        /// <summary>
        /// importKeyprog, importCBKProg and importMixEnter receive the first, trial deserialization
        /// in BinFileToMem. Their uid is compared with the expected tag before the file is read a
        /// second time into the live fields.
        /// </summary>
        public FullKeyProg importKeyprog;
        public ComboKeyProg importCBKProg;
        public MixEnter importMixEnter;
        public MixButtom mixButtom;
        public MixCircle mixCircle;
        public MixTop mixTop;
        public pic_cfg_t pic_cfg;
        public frame_list_t frameListIO;
        public layer_key_t[] layer_key = new layer_key_t[4];
        /// <summary>
        /// Serializable holder of mixTop's 16 by 5 led grid, used by the MT_M1 branches of
        /// MemToBinFile and BinFileToMem in place of mixTop itself.
        /// </summary>
        private MixTopIO mymixTop = new MixTopIO();
        /// <summary>
        /// Picture list as stored in MixPic.bin. MemToBinFile rebuilds it from MixPicViewModel's
        /// PicList, while BinToMemCmp_Enter and BinFileToMem replace it with the file contents.
        /// </summary>
        public pic_list_t picListIO = new pic_list_t();
        /// <summary>
        /// Equalizer gains saved as EqGainData.bin. Both the writer and the reader fill a null gain
        /// array with a 2 by 6 grid of zeros and a null main_gain with two entries of 12.
        /// </summary>
        public EqGainData eqGainData = new EqGainData();
        /// <summary>
        /// One entry per connected device, matched by dev_path. Hid_Disconnected removes entries
        /// and shifts conn_index so that it keeps pointing at the same device.
        /// </summary>
        public List<FastConn> fastConnList = new List<FastConn>();
        /// <summary>
        /// Index into fastConnList of the device this page drives, or -1 when none is selected.
        /// Every command writer except IAP_MODE_CMD does nothing while it is -1; IAP_MODE_CMD falls
        /// back to entry 0.
        /// </summary>
        public int conn_index = -1;
        private CBKProgStruct111 cbkCfg;
        private byte[] _rcvBuf = new byte[10];
        private bool _rcvFlag0;
        private bool _rcvFlag1;
        private bool _rcvFlag2;
        private bool _rcvFlag3;
        private bool _rcvFlag4;
        #region ATE参数
        private string _currentFileName;
        private string _currentFilePath;
        /// <summary>
        /// Nullable backing fields start as null. The bool properties below return true only when
        /// the field holds true, so the initial null reads as false.
        /// </summary>
        private bool? _isFnPressed;
        private bool? _isLoading;
        private bool? _isFirstLoad;
        private bool? _isHittestVisible;
        /// <summary>
        /// Raw firmware version text; the RomVer getter adds a prefix to it.
        /// </summary>
        private string _romVer;
        #endregion
        #region 界面关联参数
        public bool IsFnPressed
        {
            get
            {
                return _isFnPressed == true;
            }
            set
            {
                _isFnPressed = value;
                RaisePropertyChanged("IsFnPressed");
            }
        }
        public bool IsLoading
        {
            get
            {
                return _isLoading == true;
            }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }
        public bool IsFirstLoad
        {
            get
            {
                return _isFirstLoad == true;
            }
            set
            {
                _isFirstLoad = value;
                RaisePropertyChanged("IsFirstLoad");
            }
        }
        public bool IsHitTestVisible
        {
            get
            {
                return _isHittestVisible == true;
            }
            set
            {
                _isHittestVisible = value;
                RaisePropertyChanged("IsHitTestVisible");
            }
        }
        #endregion
        #region G电竞参数
        private uint[,] MasterAnicode = new uint[,]
        {
            { 7340106u , 876040464u , 825832500u },
            { 6619211u , 876040464u , 825832500u },
            { 6946891u , 876040464u , 825832500u },
        };
        #endregion
        /// <summary>
        /// Does no setup. Every field keeps its initializer or default value until something
        /// assigns it, so devCfg is all zero before the device configuration is filled in.
        /// </summary>
        public NavigationViewModel()
        {
        }

        #region 界面关联参数


        /// <summary>
        /// The setter acts only on a real change: it stores the byte in devCfg.keyDelay, notifies
        /// the view and increments newTaskID. PageThread_Proc sends this value at byte 9 of the
        /// config row.
        /// </summary>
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
                    RaisePropertyChanged("KeyDelay");
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Unlike most setters here, this one writes and notifies even when the value is unchanged,
        /// and it does not touch newTaskID. Its low three bits decide IsUsbMode, and bit 3 feeds
        /// IsLowPower.
        /// </summary>
        public byte DevPlexConfig                                               //SYSTEM MODE设置的是兼容性配置
        {
            get
            {
                return devCfg.devPlexConfig;
            }
            set
            {
                devCfg.devPlexConfig = value;
                RaisePropertyChanged("DevPlexConfig");
            }
        }
        public bool IsUsbMode                                                   //判断当前工作模式是否为有线模式
        {
            get
            {
                // Wired mode means the low three bits equal 5. For example, devPlexConfig 0x0D
                // gives 0x0D & 0x07 = 5, so true, while 0x0E gives 6, so false.
                if( ( devCfg.devPlexConfig & 0x07 ) == 0x05 )
                {
                    return true;
                }
                return false;
            }
        }
        public bool IsLowPower                                                  //是否是低功耗
        {
            get
            {
                // True only when the device is not wired and bit 3 (0x08) is set. For example,
                // 0x0E is not wired and 0x0E & 0x08 = 8, so true; 0x0D is wired, so false even
                // though bit 3 is set.
                if( ( IsUsbMode == false ) && ( ( devCfg.devPlexConfig & 0x08 ) == 0x08 ) )
                {
                    return true;
                }
                return false;
            }
        }



        /// <summary>
        /// Reads and writes mixButtom.mode through Instance. The setter always notifies and leaves
        /// newTaskID alone.
        /// </summary>
        public int MB_Mode                                                      //灯效模式，动画
        {
            get
            {
                return Instance.mixButtom.mode;
            }
            set
            {
                // The int is truncated to a byte, so 260 is stored as 4.
                Instance.mixButtom.mode = ( byte )value;
                // When a device is selected, the mode is mirrored into that connection's mb_mode
                // so the per-device record matches the page.
                if (conn_index != -1)
                {
                    fastConnList[conn_index].mb_mode = ( byte )value;
                }
                RaisePropertyChanged("MB_Mode");
            }
        }
        /// <summary>
        /// Compares before writing, so setting the current mode raises no notification. The int is
        /// cast to a byte when stored.
        /// </summary>
        public int MC_Mode                                                      //圆环灯令环模式选择
        {
            get
            {
                return Instance.mixCircle.mode;
            }
            set
            {
                if( Instance.mixCircle.mode != value )
                {
                    Instance.mixCircle.mode = ( byte )value;
                    RaisePropertyChanged("MC_Mode");
                }
            }
        }
        /// <summary>
        /// Maps devCfg.circleSync to a bool: any non-zero byte reads as true, and the setter stores
        /// 1 or 0.
        /// </summary>
        public bool MC_Sync                                                     //圆环灯与主灯同步
        {
            get
            {
                return Convert.ToBoolean( Instance.devCfg.circleSync );
            }
            set
            {
                if( Instance.devCfg.circleSync != Convert.ToByte( value ) )
                {
                    Instance.devCfg.circleSync = Convert.ToByte( value );
                    RaisePropertyChanged("MC_Sync");
                    newTaskID++;
                    // Turning sync on sends sub_close to the MixCircle view model, which closes
                    // any MixCircle sub-page that is open.
                    if( Instance.devCfg.circleSync == 1 )
                    {
                        MixCircleViewModel.Instance.PageCmd.Execute("sub_close");
                    }
                }
            }
        }

        /// <summary>
        /// Stored as a byte, so values above 255 wrap: 256 differs from a stored 0, passes the
        /// check and is stored as 0. The setter raises no property-changed notification; it only
        /// increments newTaskID. The row built by PageThread_Proc carries it at byte 4.
        /// </summary>
        public int Bright                                                       //LED总的亮度设置
        {
            get
            {
                return Instance.devCfg.bright;
            }
            set
            {
                if( Instance.devCfg.bright != value )
                {
                    Instance.devCfg.bright = ( byte )value;
                    Instance.newTaskID++;
                }
            }
        }
        /// <summary>
        /// Byte 5 of the config row. Like Bright, it changes only on a real difference and sends no
        /// notification.
        /// </summary>
        public byte LightMode
        {
            get
            {
                return Instance.devCfg.light_mode;
            }
            set
            {
                if( Instance.devCfg.light_mode != value )
                {
                    Instance.devCfg.light_mode = value;
                    Instance.newTaskID++;
                }
            }
        }
        /// <summary>
        /// Bit 0 of devCfg.multiPlexConfig. The setter increments newTaskID even when the bit is
        /// already in the requested state, and it raises no notification.
        /// </summary>
        public bool MixButtomActived                                            //MIX-BUTTOM灯效激活
        {
            get
            {
                if( ( devCfg.multiPlexConfig & 0x01 ) != 0 )
                {
                    return true;
                }
                return false;
            }
            set
            {
                if( value == true )
                {
                    devCfg.multiPlexConfig = ( byte )(devCfg.multiPlexConfig | 0x01);
                    // When a device is selected, the flag is mirrored into that connection's
                    // is_mb_actived.
                    if (conn_index != -1)
                    {
                        fastConnList[conn_index].is_mb_actived = 1;
                    }
                }
                else
                {
                    // 0xFE clears only bit 0 and keeps the other seven flags. Turning MixButtom
                    // off also resets the active connection's light_sync_state to 0.
                    devCfg.multiPlexConfig = ( byte )(devCfg.multiPlexConfig & 0xFE);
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
        /// Bit 1 (0x02) of multiPlexConfig. 0xFD clears just that bit, and every set increments
        /// newTaskID.
        /// </summary>
        public bool MixTopActived                                               //MIX-TOP灯效激活
        {
            get
            {
                if( ( devCfg.multiPlexConfig & 0x02 ) != 0 )
                {
                    return true;
                }
                return false;
            }
            set
            {
                if( value == true )
                {
                    devCfg.multiPlexConfig = ( byte )(devCfg.multiPlexConfig | 0x02);
                }
                else
                {
                    devCfg.multiPlexConfig = ( byte )(devCfg.multiPlexConfig & 0xFD);
                }
                newTaskID++;
            }
        }
        /// <summary>
        /// Bit 2 (0x04) of multiPlexConfig, cleared with 0xFB.
        /// </summary>
        public bool MixEnterActived                                             //MIX-ENTER灯效激活
        {
            get
            {
                if( ( devCfg.multiPlexConfig & 0x04 ) != 0 )
                {
                    return true;
                }
                return false;
            }
            set
            {
                if( value == true )
                {
                    devCfg.multiPlexConfig = ( byte )(devCfg.multiPlexConfig | 0x04);
                }
                else
                {
                    devCfg.multiPlexConfig = ( byte )(devCfg.multiPlexConfig & 0xFB);
                }
                newTaskID++;
            }
        }
        /// <summary>
        /// Bit 4 (value 16) of multiPlexConfig, cleared with 0xEF. It is the only multiPlexConfig
        /// flag here whose setter raises a notification.
        /// </summary>
        public bool MixEnterEntire                                              //MIX-ENTER独立按键与整体按键灯效设置
        {
            get
            {
                if( ( devCfg.multiPlexConfig & 16 ) != 0 )
                {
                    return true;
                }
                return false;
            }
            set
            {
                if( value == true )
                {
                    devCfg.multiPlexConfig = ( byte )(devCfg.multiPlexConfig | 16);
                }
                else
                {
                    devCfg.multiPlexConfig = ( byte )(devCfg.multiPlexConfig & 0xEF);
                }
                RaisePropertyChanged("MixEnterEntire");
                newTaskID++;
            }
        }
        /// <summary>
        /// Bit 3 (0x08) of multiPlexConfig, cleared with 0xF7.
        /// </summary>
        public bool MixCircleActived                                            //MIX-CIRCLE灯效激活
        {
            get
            {
                if( ( devCfg.multiPlexConfig & 0x08 ) != 0 )
                {
                    return true;
                }
                return false;
            }
            set
            {
                if( value == true )
                {
                    devCfg.multiPlexConfig = ( byte )(devCfg.multiPlexConfig | 0x08);
                }
                else
                {
                    devCfg.multiPlexConfig = ( byte )(devCfg.multiPlexConfig & 0xF7);
                }
                newTaskID++;
            }
        }
        /// <summary>
        /// Bit 1 (0x02) of multiPlexConfig3, not multiPlexConfig, cleared with 0xFD.
        /// </summary>
        public bool MixPicActived                                               //MIX-PIC灯效激活
        {
            get
            {
                if( ( devCfg.multiPlexConfig3 & 0x02 ) != 0 )
                {
                    return true;
                }
                return false;
            }
            set
            {
                if( value == true )
                {
                    devCfg.multiPlexConfig3 = ( byte )(devCfg.multiPlexConfig3 | 0x02);
                }
                else
                {
                    devCfg.multiPlexConfig3 = ( byte )(devCfg.multiPlexConfig3 & 0xFD);
                }
                newTaskID++;
            }
        }
        /// <summary>
        /// Bit 5 (0x20) of multiPlexConfig, cleared with 0xDF.
        /// </summary>
        public bool WirelessSleep
        {
            get
            {
                if( ( devCfg.multiPlexConfig & 0x20 ) != 0 )
                {
                    return true;
                }
                return false;
            }
            set
            {
                if( value == true )
                {
                    devCfg.multiPlexConfig = ( byte )(devCfg.multiPlexConfig | 0x20);
                }
                else
                {
                    devCfg.multiPlexConfig = ( byte )(devCfg.multiPlexConfig & 0xDF);
                }
                newTaskID++;
            }
        }
        /// <summary>
        /// Bit 7 (0x80) of multiPlexConfig, cleared with 0x7F. For example, a config of 0xA1 with
        /// PowerLimit set false becomes 0x21.
        /// </summary>
        public bool PowerLimit
        {
            get
            {
                if( ( devCfg.multiPlexConfig & 0x80 ) != 0 )
                {
                    return true;
                }
                return false;
            }
            set
            {
                if( value == true )
                {
                    devCfg.multiPlexConfig = ( byte )(devCfg.multiPlexConfig | 0x80);
                }
                else
                {
                    devCfg.multiPlexConfig = ( byte )(devCfg.multiPlexConfig & 0x7F);
                }
                newTaskID++;
            }
        }
        /// <summary>
        /// Byte 6 of the config row. The setter acts only on change and sends no notification.
        /// </summary>
        public byte MixCircleBright                                             //MIX-CIRCLE亮度设置
        {
            get
            {
                return Instance.devCfg.circleBright;
            }
            set
            {
                if( Instance.devCfg.circleBright != value )
                {
                    Instance.devCfg.circleBright = value;
                    Instance.newTaskID++;
                }
            }
        }

        /// <summary>
        /// Low nibble of multiPlexConfig2; bits 4 to 7 hold the four flags that follow.
        /// </summary>
        public byte SleepTime                                                   //休眠时间设置
        {
            get
            {
                return ( byte )( devCfg.multiPlexConfig2 & 0x0f );
            }
            set
            {
                // The setter clears the low four bits, then ORs in value. For example, config2
                // 0x93 with value 5 becomes 0x90, then 0x95. value must stay within 0 to 15,
                // because the OR is not masked: 0x12 would also set bit 4, which is IsHighFPS.
                if( ( byte )( devCfg.multiPlexConfig2 & 0x0f ) != value )
                {
                    devCfg.multiPlexConfig2 = ( byte )( devCfg.multiPlexConfig2 & 0xF0 );
                    devCfg.multiPlexConfig2 = ( byte )( devCfg.multiPlexConfig2 | value );
                    Instance.newTaskID++;
                }
            }
        }

        /// <summary>
        /// Bit 4 (0x10) of multiPlexConfig2, cleared with 0xEF.
        /// </summary>
        public bool IsHighFPS                                                   //高速灯效激活控制
        {
            get
            {
                if( ( devCfg.multiPlexConfig2 & 0x10 ) != 0 )
                {
                    return true;
                }
                return false;
            }
            set
            {
                if( value == true )
                {
                    devCfg.multiPlexConfig2 = ( byte )(devCfg.multiPlexConfig2 | 0x10);
                }
                else
                {
                    devCfg.multiPlexConfig2 = ( byte )(devCfg.multiPlexConfig2 & 0xEF);
                }
                newTaskID++;
            }
        }
        /// <summary>
        /// Bit 5 (0x20) of multiPlexConfig2, cleared with 0xDF.
        /// </summary>
        public bool ComboWakeUp                                                 //combo键唤醒时向PC发送一次空格键
        {
            get
            {
                if( ( devCfg.multiPlexConfig2 & 0x20 ) != 0 )
                {
                    return true;
                }
                return false;
            }
            set
            {
                if( value == true )
                {
                    devCfg.multiPlexConfig2 = ( byte )(devCfg.multiPlexConfig2 | 0x20);
                }
                else
                {
                    devCfg.multiPlexConfig2 = ( byte )(devCfg.multiPlexConfig2 & 0xDF);
                }
                newTaskID++;
            }
        }
        /// <summary>
        /// Bit 6 (0x40) of multiPlexConfig2, cleared with 0xBF.
        /// </summary>
        public bool IsWinLock                                                   //winlock快捷键是否存在
        {
            get
            {
                if( ( devCfg.multiPlexConfig2 & 0x40 ) != 0 )
                {
                    return true;
                }
                return false;
            }
            set
            {
                if( value == true )
                {
                    devCfg.multiPlexConfig2 = ( byte )(devCfg.multiPlexConfig2 | 0x40);
                }
                else
                {
                    devCfg.multiPlexConfig2 = ( byte )(devCfg.multiPlexConfig2 & 0xBF);
                }
                newTaskID++;
            }
        }
        /// <summary>
        /// Bit 7 (0x80) of multiPlexConfig2, cleared with 0x7F.
        /// </summary>
        public bool CBKActived                                                  //COMBO键灯效是否激活
        {
            get
            {
                if( ( devCfg.multiPlexConfig2 & 0x80 ) != 0 )
                {
                    return true;
                }
                return false;
            }
            set
            {
                if( value == true )
                {
                    devCfg.multiPlexConfig2 = ( byte )(devCfg.multiPlexConfig2 | 0x80);
                }
                else
                {
                    devCfg.multiPlexConfig2 = ( byte )(devCfg.multiPlexConfig2 & 0x7F);
                }
                newTaskID++;
            }
        }
        /// <summary>
        /// Bit 0 (0x01) of multiPlexConfig3, cleared with 0xFE.
        /// </summary>
        public bool FnAltSwap                                                   //系统宏替换
        {
            get
            {
                if( ( devCfg.multiPlexConfig3 & 0x01 ) != 0 )
                {
                    return true;
                }
                return false;
            }
            set
            {
                if( value == true )
                {
                    devCfg.multiPlexConfig3 = ( byte )(devCfg.multiPlexConfig3 | 0x01);
                }
                else
                {
                    devCfg.multiPlexConfig3 = ( byte )(devCfg.multiPlexConfig3 & 0xFE);
                }
                newTaskID++;
            }
        }
        /// <summary>
        /// Bit 2 (0x04) of multiPlexConfig3, cleared with 0xFB.
        /// </summary>
        public bool AutoLightOff                                                //自动关灯
        {
            get
            {
                if( ( devCfg.multiPlexConfig3 & 0x04 ) != 0 )
                {
                    return true;
                }
                return false;
            }
            set
            {
                if( value == true )
                {
                    devCfg.multiPlexConfig3 = ( byte )(devCfg.multiPlexConfig3 | 0x04);
                }
                else
                {
                    devCfg.multiPlexConfig3 = ( byte )(devCfg.multiPlexConfig3 & 0xFB);
                }
                newTaskID++;
            }
        }
        /// <summary>
        /// Bit 3 (0x08) of multiPlexConfig3, cleared with 0xF7. With MixPicActived, FnAltSwap and
        /// AutoLightOff it fills the low four bits of that byte.
        /// </summary>
        public bool DynBright                                                   //动态亮度
        {
            get
            {
                if( ( devCfg.multiPlexConfig3 & 0x08 ) != 0 )
                {
                    return true;
                }
                return false;
            }
            set
            {
                if( value == true )
                {
                    devCfg.multiPlexConfig3 = ( byte )(devCfg.multiPlexConfig3 | 0x08);
                }
                else
                {
                    devCfg.multiPlexConfig3 = ( byte )(devCfg.multiPlexConfig3 & 0xF7);
                }
                newTaskID++;
            }
        }






        /// <summary>
        /// The getter prefixes the stored text, so a stored 1A reads back as "/ RomVer 0x1A", and a
        /// null store reads as the prefix alone. The setter stores the text raw and notifies.
        /// </summary>
        public string RomVer
        {
            get
            {
                return "/ RomVer 0x" + _romVer;
            }
            set
            {
                _romVer = value;
                RaisePropertyChanged("RomVer");
            }
        }


        #endregion

        public override bool LoadedCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Leaving the page. If a device is selected and its UsbDevice exists, the save row is
        /// queued; an out-of-range index restarts the application through
        /// MainWindowViewModel.Restart instead. When the page thread exists, it resets mre and sets
        /// oldTaskID equal to newTaskID. It then clears the selection and tells the main window to
        /// close navigation.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (conn_index != -1)
            {
                if (conn_index > fastConnList.Count - 1)
                {
                    MainWindowViewModel.Restart("#1此处异常");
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
            // conn_index is cleared only after NAVI_OFF_SAVE_CMD has written its row; clearing it
            // first would make that guarded writer skip the save.
            conn_index = -1;
            MainWindowViewModel.Instance.PageCmd.Execute("NAVIGATION_CALSE");
        }
        /// <summary>
        /// 硬件断开时调用此函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Hid_Disconnected(object sender, EventArgs e)
        {
            // Searches for the entry whose dev_path equals the disconnecting UsbDevice's DevPath;
            // sender is cast to UsbDevice for this.
            int removeIndex = -1;
            for (int i = 0; i < fastConnList.Count; i++)
            {
                if ((sender as UsbDevice).DevPath == fastConnList[i].dev_path)
                {
                    removeIndex = i;
                    break;
                }
            }

            if(removeIndex != -1)
            {
                // The entry is removed from the sync list and from CommonMusic before it leaves
                // fastConnList, since both calls take the entry or its path.
                SyncDeviceViewModel.Instance.SyncList_Remove(fastConnList[removeIndex].dev_path);
                CommonMusic.Instance.DisConnect(fastConnList[removeIndex]);
                fastConnList.RemoveAt(removeIndex);
            }
            // Keeps conn_index aligned after removal. If the active entry went, the page is closed
            // and the main page shown. If an earlier entry went, the index moves down one. For
            // example, with [A, B, C] and conn_index 2 (C), removing A leaves [B, C] and
            // conn_index 1, still C.
            if (removeIndex == conn_index)
            {
                conn_index = -1;
                CurPage = null;
                IsEnabled = false;
                MainWindowViewModel.Instance.IsPageShow = true;
            }
            else if(removeIndex < conn_index)
            {
                conn_index--;
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {

            // IsLoading is raised first, so the rest of the interface stays hidden until the data
            // transfer that follows completes.
            IsLoading = true;                              //在数据传输未完成时在加载过程中隐藏其他UI界面，在数据传输完成时才释放显示其他UI界面
            // Selects the entry whose dev_path equals MainWindowViewModel's newDevPath. If none
            // matches, conn_index keeps its previous value, and an out-of-range value triggers
            // Restart.
            for ( int i=0;i< fastConnList.Count; i++)
            {
                if( fastConnList[i].dev_path == MainWindowViewModel.Instance.newDevPath )
                {
                    conn_index = i;
                    break;
                }
            }

            if (conn_index <0 || conn_index > fastConnList.Count-1 )
            {
                MainWindowViewModel.Restart("#1此处异常");
            }

            // A UsbDevice is opened only on the first visit for an entry. HidRcvProc handles
            // incoming data and Hid_Disconnected handles removal, and the entry is registered with
            // CommonMusic right after opening.
            if (fastConnList[conn_index].hidDev == null)
            {
                bool isExists = false;
                fastConnList[conn_index].hidDev = new UsbDevice(MainWindowViewModel.Instance.mainHandle, MainWindowViewModel.Instance.newDevPath, MainWindowViewModel.Instance.CalvaTecSeries[(int)MainWindowViewModel.DEV_PID_INDEX.MC65, 3], new UsbDevice.DataRcvHandler(HidRcvProc), new EventHandler(Hid_Disconnected), out isExists);
                CommonMusic.Instance.Connect(fastConnList[conn_index]);
            }
            // The chosen device becomes the main window's current device before OPEN runs, because
            // OPEN and the init command use this entry's hidDev.
            MainWindowViewModel.Instance.curUsbDev = fastConnList[conn_index].hidDev; 
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Maps the relative URI of the shown page back to its command, so PageCmd_Execute can
        /// ignore a request for the page already shown. A null or unknown URI gives NULL.
        /// MixPic.xaml has no case, so a repeated MIX_PIC request is not filtered and reloads that
        /// page.
        /// </summary>
        private NaviPageCMD Parse_PageCmd(Uri curPage)
        {
            if (curPage == null) return NaviPageCMD.NULL;
            string pageString = curPage.ToString();
            switch (pageString)
            {
                case "Keyboard/MC65/FullKeyProg.xaml":
                    return NaviPageCMD.KEY_PROG;
                case "Keyboard/MC65/CBKProg.xaml":
                    return NaviPageCMD.COMBO_KEY_PROG;
                case "Keyboard/MC65/MixButtom.xaml":
                    return NaviPageCMD.MIX_BUTTOM;
                case "Keyboard/MC65/MixCircle.xaml":
                    return NaviPageCMD.MIX_CIRCLE;
                case "Keyboard/MC65/MixEnter.xaml":
                    return NaviPageCMD.MIX_ENTER;
                case "Keyboard/MC65/MixTopAttach.xaml":
                    return NaviPageCMD.MIX_TOP;
                case "Keyboard/MC65/SystemSetting.xaml":
                    return NaviPageCMD.SETTING;
                case "Keyboard/MC65/About.xaml":
                    return NaviPageCMD.ABOUT;
                default:
                    return NaviPageCMD.NULL;
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // parameter must be a string naming a NaviPageCMD member, matched without regard to
            // case (for example "open" gives OPEN). Any other text makes Enum.Parse throw.
            NaviPageCMD cmd = (NaviPageCMD)Enum.Parse(typeof(NaviPageCMD), (string)parameter, true);
            if (cmd != Parse_PageCmd(CurPage))
            {
                switch (cmd)
                {

                    // Starts a fresh session. It empties the picture list and replaces the M1 and
                    // M2 key maps, the combo program and MixEnter with new objects. It creates the
                    // page thread with argument 30 on first use, sets mre and enables the view. It
                    // then marks the connection as INIT and queues INIT_START.
                    case NaviPageCMD.OPEN:
                        MixPicViewModel.Instance.PicList = new ObservableCollection<PicData>();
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
                        if( conn_index != -1 )
                        {
                            fastConnList[conn_index].hidDev.ConnMode = UsbDevice.Mode.INIT;
                        }
                        else
                        {
                            MainWindowViewModel.Restart("#1此处异常");
                        }
                        DEVICE_INIT_CMD( INIT_CMD.INIT_START );
                        break;
                    case NaviPageCMD.KEY_PROG:
                        // Each sub-page case clears its own view model's CurPage before switching
                        // the frame. KEY_PROG and COMBO_KEY_PROG both clear FullKeyProgViewModel.
                        FullKeyProgViewModel.Instance.CurPage = null;
                        CurPage = new Uri("Keyboard/MC65/FullKeyProg.xaml", UriKind.Relative);
                        break;
                    case NaviPageCMD.COMBO_KEY_PROG:
                        FullKeyProgViewModel.Instance.CurPage = null;
                        CurPage = new Uri("Keyboard/MC65/CBKProg.xaml", UriKind.Relative);
                        break;
                    case NaviPageCMD.MIX_BUTTOM:
                        // Opening MixButtom also zeroes the active connection's light_sync_state,
                        // and it needs a selected device because the index is not checked here.
                        fastConnList[conn_index].light_sync_state = 0;
                        MixButtomViewModel.Instance.CurPage = null;
                        CurPage = new Uri("Keyboard/MC65/MixButtom.xaml", UriKind.Relative);               
                        break;
                    case NaviPageCMD.MIX_TOP:                                                           //MIX-E_I
                        CurPage = new Uri("Keyboard/MC65/MixTopAttach.xaml", UriKind.Relative);
                        break;
                    case NaviPageCMD.MIX_ENTER:                                                         //MIX-E_E
                        MixEnterViewModel.Instance.CurPage = null;
                        CurPage = new Uri("Keyboard/MC65/MixEnter.xaml", UriKind.Relative);
                        break;
                    case NaviPageCMD.MIX_CIRCLE:
                        MixCircleViewModel.Instance.CurPage = null;
                        CurPage = new Uri("Keyboard/MC65/MixCircle.xaml", UriKind.Relative);
                        break;
                    case NaviPageCMD.MIX_PIC:
                        MixPicViewModel.Instance.CurPage = null;
                        CurPage = new Uri("Keyboard/MC65/MixPic.xaml", UriKind.Relative);
                        break;
                    // CLOSE works as a back step. With no page open, it hides this view and shows
                    // the main page. On MixButtom or MixCircle, it first closes their open
                    // sub-page if there is one, so a second CLOSE is needed to leave. On any other
                    // page, it hides the view at once.
                    case NaviPageCMD.CLOSE:
                        if (CurPage == null)
                        {
                            #region
                            IsEnabled = false;
                            MainWindowViewModel.Instance.IsPageShow = true;
                            #endregion
                        }
                        else
                        {
                            string UrlA = CurPage.ToString();
                            switch (UrlA)
                            {
                                case "Keyboard/MC65/MixButtom.xaml":
                                    if (MixButtomViewModel.Instance.CurPage != null)
                                        MixButtomViewModel.Instance.PageCmd.Execute("sub_close");
                                    else
                                    {
                                        IsEnabled = false;
                                        MainWindowViewModel.Instance.IsPageShow = true;
                                    }
                                    break;
                                case "Keyboard/MC65/MixCircle.xaml":
                                    if (MixCircleViewModel.Instance.CurPage != null)
                                        MixCircleViewModel.Instance.PageCmd.Execute("sub_close");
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
                    case NaviPageCMD.SETTING:
                        CurPage = new Uri("Keyboard/MC65/SystemSetting.xaml", UriKind.Relative);
                        break;
                    // Queues the reset row, then disables hit testing on the view so no further
                    // input reaches it.
                    case NaviPageCMD.FACTORY_RESET:
                        FACTORY_RESET_CMD();
                        IsHitTestVisible = false;
                        break;
                    case NaviPageCMD.ABOUT:
                        CurPage = new Uri("Keyboard/MC65/About.xaml", UriKind.Relative);
                        break;
                    // Queues the IAP row and disables hit testing, as FACTORY_RESET does.
                    case NaviPageCMD.IAP_MODE:
                        IAP_MODE_CMD();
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
        /// <summary>
        /// Writes 0x08, 0x00 and the INIT_CMD value into the current row of the active device's
        /// sendBuf. It then advances writeAddr, wrapping at 512 so that row 511 is followed by row
        /// 0. This uses the 512-row sendBuf, not the 8-row naviSendBuf used by the settings
        /// commands.
        /// </summary>
        private void DEVICE_INIT_CMD(INIT_CMD type)
        {
            if( conn_index != -1 )
            {
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = 0x00;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = ( byte )type;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Loads one saved object from the install folder when the file exists and its stored uid
        /// equals uid. It returns true when nothing was loaded (missing folder, missing file or uid
        /// mismatch) and false after a load. A null _currentFilePath or an unlisted num shows a
        /// message and ends the process.
        /// </summary>
        private bool BinToMemCmp_Enter(MEM_NUM num, uint uid)
        {
            if (null == _currentFilePath)
            {
                MessageBox.Show("安装文件路径丢失");
                System.Environment.Exit(0);
            }
            string PathUsed = null;
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    PathUsed = _currentFilePath + "\\KeyProgM1.bin";
                    break;
                case MEM_NUM.KEY_M2:
                    PathUsed = _currentFilePath + "\\KeyProgM2.bin";
                    break;
                case MEM_NUM.ME_M1:
                    PathUsed = _currentFilePath + "\\MixEnterM1.bin";
                    break;
                case MEM_NUM.CBK_M1:
                    PathUsed = _currentFilePath + "\\CBKProg.bin";
                    break;
                case MEM_NUM.PIC:
                    PathUsed = _currentFilePath + "\\MixPic.bin";
                    break;
                default:
                    MessageBox.Show("未定义导出类型");
                    System.Environment.Exit(0);
                    break;
            }

            // isExists starts true and each failed check clears it, so any single failure makes
            // the method return true without reading. A missing folder is also created here for
            // later saves.
            bool isExists = true;
            //存储器不存在，文件夹是也是
            if (Directory.Exists(_currentFilePath) == false)
            {
                isExists = false;
                Directory.CreateDirectory(_currentFilePath);
            }
            uint finfo = 0;
            IFormatter formatter = new BinaryFormatter();
            //用于存储的文件不存在
            if (File.Exists(PathUsed) == false)
            {
                isExists = false;
            }
            else
            {
                // BinFileHelper.GetFileUid supplies the file's uid; when the file is missing,
                // finfo stays 0 and the read is skipped.
                finfo = BinFileHelper.GetFileUid(PathUsed);
            }

            if (finfo != uid)
            {
                isExists = false;
            }

            if (false == isExists)
            {
                return true;
            }
            else
            {
                // Opened with FileShare.None, so the constructor throws if another handle already
                // holds the file open.
                Stream stream1 = new FileStream(PathUsed, FileMode.Open, FileAccess.Read, FileShare.None);
                switch (num)
                {
                    case MEM_NUM.KEY_M1:
                        fullKeyProgM1 = (FullKeyProg)formatter.Deserialize(stream1);
                        break;
                    case MEM_NUM.KEY_M2:
                        fullKeyProgM2 = (FullKeyProg)formatter.Deserialize(stream1);
                        break;
                    case MEM_NUM.ME_M1:
                        mixEnter = (MixEnter)formatter.Deserialize(stream1);
                        break;
                    case MEM_NUM.CBK_M1:
                        cbkProg = (ComboKeyProg)formatter.Deserialize(stream1);
                        break;
                    case MEM_NUM.PIC:
                        picListIO = (pic_list_t)formatter.Deserialize(stream1);
                        break;
                    default:
                        break;
                }
                stream1.Close();
            }
            return false;

        }

        /// <summary>
        /// Serializes one settings object with BinaryFormatter, either to full_name when exporting
        /// or to a fixed file name under _currentFilePath. Each branch stamps the object's uid with
        /// the tag that BinFileToMem checks on import.
        /// </summary>
        public void MemToBinFile(MEM_NUM num, bool is_export, string full_name)
        {
            string PathUsed = null;
            if (is_export == true)
            {
                if (full_name == null)
                {
                    MessageBox.Show("导出目标文件名周失");
                    return;
                }
                PathUsed = full_name;
            }
            else
            {
                // In install mode the folder is created if missing. MT_M1 has no file name in this
                // switch, so mix-top data can be saved only by export; otherwise the default case
                // exits.
                if (null == _currentFilePath)
                {
                    MessageBox.Show("非导出，安装文件路径丢失");
                    System.Environment.Exit(0);
                }
                //存储器不存在，文件夹也不存在
                if (Directory.Exists(_currentFilePath) == false)
                {
                    Directory.CreateDirectory(_currentFilePath);
                }
                switch (num)
                {
                    case MEM_NUM.KEY_M1:
                        PathUsed = _currentFilePath + "\\KeyProgM1.bin";
                        break;
                    case MEM_NUM.KEY_M2:
                        PathUsed = _currentFilePath + "\\KeyProgM2.bin";
                        break;
                    case MEM_NUM.CBK_M1:
                        PathUsed = _currentFilePath + "\\CBKProg.bin";
                        break;
                    case MEM_NUM.ME_M1:
                        PathUsed = _currentFilePath + "\\MixEnterM1.bin";
                        break;
                    case MEM_NUM.MB_ASSOCIATE_M1:
                        PathUsed = _currentFilePath + "\\MBAssociate.bin";
                        break;
                    case MEM_NUM.EQ_GAIN:
                        PathUsed = _currentFilePath + "\\EqGainData.bin";
                        break;
                    case MEM_NUM.PIC:
                        PathUsed = _currentFilePath + "\\MixPic.bin";
                        break;
                    default:
                        MessageBox.Show("未定义导出类型");
                        System.Environment.Exit(0);
                        break;
                }
            }

            if (PathUsed == null)
            {
                MessageBox.Show("导出文件名为null");
                return;
            }

            IFormatter formatter = new BinaryFormatter();
            // FileMode.Create truncates an existing file, so the previous save is gone as soon as
            // the stream opens.
            Stream stream = new FileStream(PathUsed, FileMode.Create, FileAccess.Write, FileShare.None);
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    fullKeyProgM1.uid = 0x20B90001;
                    formatter.Serialize(stream, fullKeyProgM1);
                    break;
                case MEM_NUM.KEY_M2:
                    fullKeyProgM2.uid = 0x20B90001;
                    formatter.Serialize(stream, fullKeyProgM2);
                    break;
                case MEM_NUM.CBK_M1:
                    cbkProg.uid = 0x20B90005;
                    formatter.Serialize(stream, cbkProg);
                    break;
                case MEM_NUM.ME_M1:
                    mixEnter.uid = 0x20B90002;
                    formatter.Serialize(stream, mixEnter);
                    break;
                // Copies mixTop's 16 by 5 led grid element by element into mymixTop, allocating
                // the grid on first use, and serializes mymixTop instead of mixTop.
                case MEM_NUM.MT_M1:
                    mymixTop.uid = 0x20B90003;
                    if (mymixTop.led == null)
                    {
                        mymixTop.led = new MT_Led[16, 5];
                    }
                    for (uint i = 0; i < 16; ++i)
                    {
                        for (uint j = 0; j < 5; ++j)
                        {
                            mymixTop.led[i, j] = mixTop.led[i, j];
                        }
                    }
                    formatter.Serialize(stream, mymixTop);
                    break;
                // Rebuilds the active connection's associateIO.list from MB_AssociateViewModel's
                // AssociateList, so the file matches the list shown in the view. A device must be
                // selected, because conn_index indexes the list directly.
                case MEM_NUM.MB_ASSOCIATE_M1:
                    if (fastConnList[conn_index].associateIO.list == null)
                    {
                        fastConnList[conn_index].associateIO.list = new ObservableCollection<MixButtomAssociate>();
                    }
                    else
                    {
                        fastConnList[conn_index].associateIO.list.Clear();
                    }
                    foreach (MixButtomAssociate by in MB_AssociateViewModel.Instance.AssociateList)
                    {
                        fastConnList[conn_index].associateIO.list.Add(by);
                    }
                    fastConnList[conn_index].associateIO.uid = 0x20B90004;
                    formatter.Serialize(stream, fastConnList[conn_index].associateIO);
                    break;
                case MEM_NUM.PIC:
                    {

                        picListIO.uid = 0x20B90008;
                        // When IsFirstLoad is set, picListIO is written as it stands. Otherwise
                        // picCount is the PicList count minus one, so the last entry is left out.
                        // For example, 4 items give picCount 3 and copies of items 0 to 2; 0 or 1
                        // items give a null pic array.
                        if (IsFirstLoad == false)
                        {
                            picListIO.picCount = MixPicViewModel.Instance.PicList.Count - 1;
                            if (picListIO.picCount > 0)
                            {
                                picListIO.pic = new pic_t[picListIO.picCount];

                                for (uint i = 0; i < picListIO.picCount; ++i)
                                {
                                    picListIO.pic[i] = new pic_t();
                                    picListIO.pic[i].path = MixPicViewModel.Instance.PicList[( int )i].PicPath;
                                    picListIO.pic[i].uid = MixPicViewModel.Instance.PicList[( int )i].PicUID;
                                    picListIO.pic[i].type = MixPicViewModel.Instance.PicList[( int )i].PicType;
                                }
                            }
                            else
                            {
                                picListIO.pic = null;
                            }
                        }
                        formatter.Serialize(stream, picListIO);
                        break;
                    }
            }
            stream.Close();
        }

        /// <summary>
        /// The same scheme as MemToBinFile, but the install folder comes in as path and only
        /// EQ_GAIN is accepted. Any other num in install mode shows a message and exits.
        /// </summary>
        public void EqGainToBinFile(MEM_NUM num, bool is_export, string path, string full_name)
        {
            string PathUsed = null;
            if (is_export == true)
            {
                if (full_name == null)
                {
                    MessageBox.Show("导出目标文件名周失");
                    return;
                }
                PathUsed = full_name;
            }
            else
            {
                if (path == null)
                {
                    MessageBox.Show("非导出，安装文件路径丢失");
                    System.Environment.Exit(0);
                }
                //存储器不存在，文件夹也不存在
                if (Directory.Exists(path) == false)
                {
                    Directory.CreateDirectory(path);
                }
                switch (num)
                {
                    case MEM_NUM.EQ_GAIN:
                        PathUsed = path + "\\EqGainData.bin";
                        break;
                    default:
                        MessageBox.Show("未定义导出类型");
                        System.Environment.Exit(0);
                        break;
                }
            }

            if (PathUsed == null)
            {
                MessageBox.Show("导出文件名为null");
                return;
            }

            IFormatter formatter = new BinaryFormatter();
            Stream stream = new FileStream(PathUsed, FileMode.Create, FileAccess.Write, FileShare.None);
            if( num == MEM_NUM.EQ_GAIN )
            {
                eqGainData.uid = 0x20B90007;

                // Before writing, a null gain grid is replaced with 2 rows of 6 zeros and a null
                // main_gain with two entries of 12, so the saved object carries both arrays.
                if( eqGainData.gain == null )
                {
                    eqGainData.gain = new sbyte[2, 6];
                    for( uint i = 0; i < 2; ++i )
                    {
                        for( uint j = 0; j < 6; ++j )
                        {
                            eqGainData.gain[i, j] = 0;
                        }
                    }
                }
                if( eqGainData.main_gain == null )
                {
                    eqGainData.main_gain = new sbyte[2];
                    for( uint i = 0; i < 2; ++i )
                    {
                        eqGainData.main_gain[i] = 12;
                    }
                }
                formatter.Serialize( stream, eqGainData );  
            }

            stream.Close();
        }

        /// <summary>
        /// Imports in two passes through ImportBinder. The first pass deserializes into a scratch
        /// field and rejects the file if reading throws or its uid differs from the tag
        /// MemToBinFile writes. The file is then reopened and read again into the live field.
        /// Returns false for a null name, a missing file, bad data or a wrong tag.
        /// </summary>
        public bool BinFileToMem(MEM_NUM num, string full_name)
        {
            if (full_name == null)
            {
                MessageBox.Show("导入目标文件名周失");
                return false;
            }

            IFormatter formatter = new BinaryFormatter();
            formatter.Binder = new ImportBinder();

            if (File.Exists(full_name) == false)
            {
                return false;
            }

            Stream stream1 = new FileStream(full_name, FileMode.Open, FileAccess.Read, FileShare.None);

            if (num == MEM_NUM.KEY_M1 || num == MEM_NUM.KEY_M2)
            {
                try
                {
                    importKeyprog = (FullKeyProg)formatter.Deserialize(stream1);
                }
                catch (Exception)
                {
                    MessageBox.Show("文件据加载错误");
                    return false;
                }
                if (importKeyprog.uid != 0x20B90001)
                {
                    MessageBox.Show("文件类型不符");
                    return false;
                }
            }
            else if (num == MEM_NUM.CBK_M1)
            {
                try
                {
                    importCBKProg = (ComboKeyProg)formatter.Deserialize(stream1);
                }
                catch (Exception)
                {
                    MessageBox.Show("文件据加载错误");
                    return false;
                }
                if (importCBKProg.uid != 0x20B90005)
                {
                    MessageBox.Show("文件类型不符");
                    return false;
                }
            }
            else if ( num == MEM_NUM.ME_M1 )
            {
                try
                {
                    importMixEnter = ( MixEnter )formatter.Deserialize(stream1);
                }
                catch (Exception)
                {
                    MessageBox.Show("文件据加载错误");
                    return false;
                }
                if (importMixEnter.uid != 0x20B90002)
                {
                    MessageBox.Show("文件类型不符");
                    return false;
                }
            }
            else if (num == MEM_NUM.MT_M1)
            {
                try
                {
                    mymixTop = (MixTopIO)formatter.Deserialize(stream1);
                }
                catch (Exception)
                {
                    MessageBox.Show("文件据加载错误");
                    return false;
                }
                if (mymixTop.uid != 0x20B90003)
                {
                    MessageBox.Show("文件类型不符");
                    return false;
                }
            }
            else if ( num == MEM_NUM.PIC )
            {
                try
                {
                    picListIO = ( pic_list_t )formatter.Deserialize( stream1 );
                }
                catch( Exception )
                {
                    MessageBox.Show("文件据加载错误");
                    return false;
                }
                if( picListIO.uid != 0x20B90008 )
                {
                    MessageBox.Show("文件类型不符");
                    return false;
                }
            }
            // Reopening starts again at offset 0, since the first pass left the stream positioned
            // after the object.
            stream1.Close();
            stream1 = new FileStream(full_name, FileMode.Open, FileAccess.Read, FileShare.None);
            switch (num)
            {
                // Importing a key map also makes it the current fullKeyProg.
                case MEM_NUM.KEY_M1:
                    fullKeyProgM1 = (FullKeyProg)formatter.Deserialize(stream1);
                    fullKeyProg = fullKeyProgM1;
                    break;
                case MEM_NUM.KEY_M2:
                    fullKeyProgM2 = (FullKeyProg)formatter.Deserialize(stream1);
                    fullKeyProg = fullKeyProgM2;
                    break;
                case MEM_NUM.CBK_M1:
                    cbkProg = (ComboKeyProg)formatter.Deserialize(stream1);
                    break;
                case MEM_NUM.ME_M1:
                    mixEnter = (MixEnter)formatter.Deserialize(stream1);
                    break;
                // Copies the imported grid back into mixTop.led element by element, so mixTop.led
                // must already be a 16 by 5 array.
                case MEM_NUM.MT_M1:
                    mymixTop = (MixTopIO)formatter.Deserialize(stream1);
                    for (uint i = 0; i < 16; ++i)
                    {
                        for (uint j = 0; j < 5; ++j)
                        {
                            mixTop.led[i, j] = mymixTop.led[i, j];
                        }
                    }
                    break;
                case MEM_NUM.PIC:
                    picListIO = ( pic_list_t )formatter.Deserialize(stream1);
                    break;
                default:
                    break;
            }
            stream1.Close();
            return true;
        }
        /// <summary>
        /// Deserializes the association file into connection _conn_index when that index lies
        /// within fastConnList. A null list is then given an empty collection. Otherwise the list
        /// is copied into MB_AssociateViewModel's AssociateList through Dispatcher.Invoke, which
        /// runs the change on the UI thread that owns the bound collection.
        /// </summary>
        public bool BinFileToAssociate( string fullPath, int _conn_index )
        {
            if (fullPath == null)
            {
                MessageBox.Show("导入目标文件名周失");
                return false;
            }

            IFormatter formatter = new BinaryFormatter();
            formatter.Binder = new ImportBinder();
            if (File.Exists(fullPath) == false)
            {
                return false;
            }
            Stream stream1 = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.None);
            if( _conn_index < fastConnList.Count )
            {
                fastConnList[_conn_index].associateIO = (FastConn.AssociateIO)formatter.Deserialize(stream1);
            }
            stream1.Close();
            if (fastConnList[_conn_index].associateIO.list == null)
            {
                fastConnList[_conn_index].associateIO.list = new ObservableCollection<MixButtomAssociate>();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(( ) =>
                {
                    MB_AssociateViewModel.Instance.AssociateList.Clear();
                    foreach (MixButtomAssociate by in fastConnList[_conn_index].associateIO.list)
                    {
                        MB_AssociateViewModel.Instance.AssociateList.Add(by);
                    }
                });                
            }
            return true;
        }

        void ass_changed(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Replaces eqGainData with the file contents, then gives missing arrays the same defaults
        /// as EqGainToBinFile. Unlike BinFileToMem, it sets no ImportBinder and does not compare
        /// uid. The uid is stamped only when the gain grid had to be created.
        /// </summary>
        public bool BinFileToEqGain( string fullPath )
        {
            if (fullPath == null)
            {
                MessageBox.Show("导入目标文件名周失");
                return false;
            }
            IFormatter formatter = new BinaryFormatter();

            if (File.Exists(fullPath) == false)
            {
                return false;
            }

            Stream stream1 = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.None);

            eqGainData = ( EqGainData )formatter.Deserialize(stream1);
            stream1.Close();

            if( eqGainData.gain == null )
            {
                eqGainData.gain = new sbyte[2, 6];
                eqGainData.uid = 0x20B90007;
                for( uint i = 0; i < 2; ++i )
                {
                    for( uint j = 0; j < 6; ++j )
                    {
                        eqGainData.gain[i, j] = 0;
                    }
                }
            }
            if( eqGainData.main_gain == null )
            {
                eqGainData.main_gain = new sbyte[2];
                for( uint i = 0; i < 2; ++i )
                {
                    eqGainData.main_gain[i] = 12;
                }
            }


            return true;
        }
        /// <summary>
        /// Saves the gains to the install folder. While _currentFilePath is null it does nothing,
        /// rather than reaching the exit in EqGainToBinFile.
        /// </summary>
        public void EqGainSave()
        {
            if( _currentFilePath != null )
            {
                EqGainToBinFile( MEM_NUM.EQ_GAIN, false, _currentFilePath, null );
            }
        }
        #region 线程函数
        /// <summary>
        /// Packs the whole configuration into one naviSendBuf row, with 0x08 and 0x02 at bytes 0
        /// and 1. Bytes 2 to 9 hold devPlexConfig, keyMemNum, bright, light_mode, circleBright,
        /// circleSync, multiPlexConfig and keyDelay. Bytes 10 to 13 hold the two ME speeds, 14 and
        /// 15 the MT speeds, and 16 and 17 multiPlexConfig2 and 3. The ring has 8 rows, so
        /// writeAddr wraps from 7 to 0.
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
                // meArgbSpeed is split low byte first: 0x1234 puts 0x34 at byte 10 and 0x12 at
                // byte 11. meSpreadSpeed uses bytes 12 and 13 the same way.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 10] = ( byte )devCfg.meArgbSpeed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 11] = ( byte )( devCfg.meArgbSpeed >> 8 );
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 12] = ( byte )devCfg.meSpreadSpeed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 13] = ( byte )( devCfg.meSpreadSpeed >> 8 );
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 14] = devCfg.mtBreathSpeed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 15] = devCfg.mtGradientSpeed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 6] = devCfg.circleBright;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 7] = devCfg.circleSync;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }
        #endregion \ 线程函数
        #region 指令函数
        /// <summary>
        /// Queues the two-byte row 0x08, 0xF2 on naviSendBuf. UnloadedCmd_Execute calls it while
        /// conn_index still points at the device.
        /// </summary>
        public void NAVI_OFF_SAVE_CMD()
        {
            if( conn_index != -1 )
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xF2;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }


        /// <summary>
        /// Queues 0x08, 0xCC on naviSendBuf, and only while a device is selected.
        /// </summary>
        private void FACTORY_RESET_CMD()
        {
            if( conn_index != -1 )
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xCC;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }
        /// <summary>
        /// Queues 0x08, 0xDD. With no device selected it writes to fastConnList[0] instead, so at
        /// least one entry with an open hidDev must exist.
        /// </summary>
        public void IAP_MODE_CMD()
        {
            if (conn_index != -1)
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
        /// <summary>
        /// 上下电模拟测试
        /// </summary>
        public void LAG_TEST_CMD()
        {
            // Queues 0x08, 0xDE on naviSendBuf, and is skipped when no device is selected.
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xDE;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }
        #endregion 指令函数

        #region 功能函数   
        /// <summary>
        /// Writes cmd and is_mic_cmd at bytes 1 and 2 and set_freq low byte first at bytes 3 to 6
        /// of a sendBuf row. For example, 48000 (0x0000BB80) becomes 0x80, 0xBB, 0x00, 0x00.
        /// writeAddr then wraps at 512.
        /// </summary>
        private void Mic_Set(MASTER_CMD cmd, byte is_mic_cmd, uint set_freq)
        {
            if (conn_index != -1)
            {
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = ( byte )cmd;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = is_mic_cmd;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 3] = ( byte )set_freq;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 4] = ( byte )(set_freq >> 8);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 5] = ( byte )(set_freq >> 16);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 6] = ( byte )(set_freq >> 24);
                fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Passes keyMemNum as decimal text, so memory 1 becomes "1", to FullKeyProgViewModel's
        /// memory command.
        /// </summary>
        private void KeyDefLocalSave()
        {
            FullKeyProgViewModel.Instance.MemCmd_Execute(devCfg.keyMemNum.ToString());
        }

        #endregion 功能函数

        /// <summary>
        /// Selects the object the file methods save or load; they switch on these members. EQ_GAIN
        /// is written by EqGainToBinFile and read by BinFileToEqGain, and MB_ASSOCIATE_M1 files are
        /// read by BinFileToAssociate.
        /// </summary>
        public enum MEM_NUM : int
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
    }
}
