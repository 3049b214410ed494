/*
 * Backs the Mix64 keyboard's main navigation screen. It keeps a list of connected devices in
 * fastConnList, with conn_index pointing at the one being edited, exposes the configuration bytes
 * in devCfg as bindable properties, and switches sub-pages through PageCmd. Property setters
 * change bits in devCfg and increment newTaskID; PageThread_Proc packs devCfg into a slot of the
 * device's naviSendBuf ring, while the SEND_* helpers queue single commands into sendBuf or
 * naviSendBuf. LoadedCmd_Execute must pick conn_index and open the HID device before OPEN queues
 * the init command, and UnloadedCmd_Execute and Hid_Disconnected undo that state. Key, combo-key,
 * mix-enter, mix-top and button-association programs are saved to and loaded from BinaryFormatter
 * files, each tagged with a uid that import checks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.Mix64
{
    public partial class NavigationViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Binds the C runtime memcpy with the cdecl convention so that unsafe code can copy raw
        /// memory by pointer; count is a byte count.
        /// </summary>
        [DllImport("msvcrt.dll", CharSet = CharSet.None, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, SetLastError    = false, BestFitMapping = false, ThrowOnUnmappableChar = false)]
        public static extern unsafe void memcpy(void* dst, void* src, Int32 count);

        private static NavigationViewModel instance;
        /// <summary>
        /// Lazily created shared instance. Many properties and the send helpers reach state through
        /// Instance rather than this. The setter lets other code replace the shared object, after
        /// which later lazy reads return the replacement.
        /// </summary>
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

        public G24_Config g24;

        /// <summary>
        /// Device configuration bytes. The bool and byte properties below read and write individual
        /// bits of its fields, and PageThread_Proc copies its fields into the outgoing
        /// configuration report.
        /// </summary>
        public DevCfg devCfg;
        private FullKeyProgStruct fullKeyProgTemp;
        /// <summary>
        /// Points at whichever key program slot was last loaded by BinFileToMem: fullKeyProgM1 for
        /// KEY_M1, fullKeyProgM2 for KEY_M2.
        /// </summary>
        public FullKeyProg fullKeyProg;

        /// <summary>
        /// Selects which program MemToBinFile, BinFileToMem and CheckMemCfgChanged handle. Each
        /// kind also maps to its own uid tag and, for saves, to a fixed file name under
        /// defaultDirectory.
        /// </summary>
        public enum MEM_NUM
        {
            KEY_M1              = 0x00,
            KEY_M2              = 0x01,
            ME_M1               = 0x10,
            MT_M1               = 0x20,
            MB_ASSOCIATE_M1     = 0x30,
            CBK_M1              = 0x40,
        }

        /// <summary>
        /// The two key-program slots. The OPEN page command replaces both with fresh empty objects.
        /// They are written to disk under KEY_M1 and KEY_M2 and read back by BinFileToMem or
        /// CheckMemCfgChanged.
        /// </summary>
        public FullKeyProg fullKeyProgM1;
        public FullKeyProg fullKeyProgM2;

        private CBKProgStruct cbkProgTemp;
        public ComboKeyProg cbkProg;

        private byte[] keyboard64_Dat = new byte[24576];
        /// <summary>
        /// One layer_key_t per layer, four in all.
        /// </summary>
        public layer_key_t[] layer_key = new layer_key_t[4];

        private MixEnterStruct me_Temp;
        public MixEnter mixEnter;

        public FullKeyProg importKeyprog;
        public ComboKeyProg importCBKProg;
        public MixEnter importMixEnter;

        public MixButtom mixButtom;
        public MixCircle mixCircle;
        public MixTop mixTop;
        /// <summary>
        /// Serializable container for the 14 by 5 grid of mix-top LEDs. MemToBinFile copies
        /// mixTop.led into it before writing, and BinFileToMem copies its grid back into mixTop.led
        /// after reading.
        /// </summary>
        private MixTopIO mt_io = new MixTopIO();

        private CBKProgStruct111 cbkProgTemp_111;

        private string romDirectory;
        /// <summary>
        /// Directory for automatically saved program files. File names are appended by plain string
        /// concatenation, so the value has to end with a path separator.
        /// </summary>
        private string defaultDirectory;

        private bool isFnPressed = false;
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

        private bool isLoading = false;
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

        private bool isFirstLoad = true;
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

        private bool isHitTestVisble = false;
        public bool IsHitTestVisible
        {
            get
            {
                return isHitTestVisble;
            }
            set
            {
                isHitTestVisble = value;
                OnPropertyChanged("IsHitTestVisible");
            }
        }

        private string romVer;


        /// <summary>
        /// One FastConn per connected device, in discovery order. Hid_Disconnected removes entries,
        /// which shifts later indexes down by one.
        /// </summary>
        public List<FastConn> fastConnList = new List<FastConn>();
        /// <summary>
        /// Index into fastConnList of the device this view is editing, or -1 when none is selected.
        /// Most helpers only act when it is not -1.
        /// </summary>
        public int conn_index = -1;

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
                    // Only a real change increments newTaskID. UnloadedCmd_Execute later sets
                    // oldTaskID equal to it.
                    newTaskID++;
                }
            }
        }

        public byte DevPlexConfig
        {
            get
            {
                return devCfg.devPlexConfig;
            }
            set
            {
                // Unlike KeyDelay, this setter always raises the change notification and does not
                // increment newTaskID.
                devCfg.devPlexConfig = value;
                OnPropertyChanged("DevPlexConfig");
            }
        }

        public bool IsUsbMode
        {
            get
            {
                // USB mode is the low three bits equal to 5. For example, 0x0D gives 0x0D & 7 = 5,
                // so the result is true, while 0x09 gives 1, so the result is false.
                if ((devCfg.devPlexConfig & 7) == 5)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool IsLowPower
        {
            get
            {
                // Low power needs both conditions: not USB mode and bit 3 set. For example, 0x09
                // has low bits 1 and bit 3 set, so the result is true. 0x0D has bit 3 set too, but
                // its low bits equal 5, so the result is false.
                if ((!(IsUsbMode)) && ((devCfg.devPlexConfig & 8) == 8))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool PowerLimit
        {
            get
            {
                // Bit 2 of multiPlexConfig3 holds the power limit. Bit 0 of the same byte belongs
                // to FnAltSwap.
                if ((devCfg.multiPlexConfig3 & 4) != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig3 |= 0x04;
                }
                else
                {
                    // 0xFB clears only bit 2 and keeps FnAltSwap in bit 0 and the other bits.
                    devCfg.multiPlexConfig3 &= 0xFB;
                }
                newTaskID++;
            }
        }

        private uint[,] textColorVal =
        {
            { 0X0070004A , 0X34375110 , 0X31393434 },
            { 0X0065004B , 0X34375110 , 0X31393434 },
            { 0X006A004B , 0X34375110 , 0X31393434 }
        };

        /// <summary>
        /// Button mode lives in mixButtom.mode and is mirrored into the current FastConn's mb_mode,
        /// so per-device state stays in step. The value is truncated to a byte.
        /// </summary>
        public int MB_Mode
        {
            get
            {
                return Instance.mixButtom.mode;
            }
            set
            {
                Instance.mixButtom.mode = (byte)value;
                // With no device selected, only the shared mixButtom is updated.
                if (conn_index != -1)
                {
                    fastConnList[conn_index].mb_mode = (byte)value;
                }
                OnPropertyChanged("MB_Mode");
            }
        }

        public int MC_Mode
        {
            get
            {
                return Instance.mixCircle.mode;
            }
            set
            {
                // Compares before writing, so setting the same mode raises no notification.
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
                // Exposes circleSync as a bool: any nonzero byte reads as true, and the setter
                // stores 1 or 0.
                return Convert.ToBoolean(Instance.devCfg.circleSync);
            }
            set
            {
                if (Instance.devCfg.circleSync != Convert.ToByte(value))
                {
                    Instance.devCfg.circleSync = Convert.ToByte(value);
                    OnPropertyChanged("MC_Sync");
                    newTaskID++;
                    // Turning sync on closes any sub-page open in the mix-circle view, through the
                    // SUB_CLOSE command of MixCircleViewModel.
                    if (Instance.devCfg.circleSync == 1)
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
            // Stores the value truncated to a byte. It increments newTaskID but raises no change
            // notification.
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
                // multiPlexConfig bits used here: bit 0 button, bit 1 top, bit 2 enter, bit 3
                // circle, bit 4 enter-entire, bit 5 wireless sleep and bit 7 USB sleep. Bit 6 is
                // not touched by these properties.
                if ((devCfg.multiPlexConfig & 0x01) != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            // Each enable and disable is also written into the current FastConn, so that
            // per-device entry mirrors the device flag.
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig |= 0x01;
                    if (conn_index != -1)
                    {
                        fastConnList[conn_index].is_mb_actived = 1;
                    }
                }
                else
                {
                    // 0xFE clears bit 0 only. Turning the button feature off also zeroes that
                    // device's light_sync_state.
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
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig |= 0x02;
                }
                else
                {
                    // 0xFD clears bit 1 only.
                    devCfg.multiPlexConfig &= 0xFD;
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
                else
                {
                    return false;
                }
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig |= 0x04;
                }
                else
                {
                    // 0xFB clears bit 2 only.
                    devCfg.multiPlexConfig &= 0xFB;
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
                else
                {
                    return false;
                }
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig |= 0x10;
                }
                else
                {
                    // 0xEF clears bit 4 only. Unlike the neighbouring flags, this setter also
                    // raises a change notification.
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
                if ((devCfg.multiPlexConfig & 0x08) != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig |= 0x08;
                }
                else
                {
                    // 0xF7 clears bit 3 only.
                    devCfg.multiPlexConfig &= 0xF7;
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
                else
                {
                    return false;
                }
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig |= 0x20;
                }
                else
                {
                    // 0xDF clears bit 5 only.
                    devCfg.multiPlexConfig &= 0xDF;
                }
                newTaskID++;
            }
        }
        
        public bool UsbSleep
        {
            get
            {
                if ((devCfg.multiPlexConfig & 0x80) != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig |= 0x80;
                }
                else
                {
                    // 0x7F clears bit 7 only.
                    devCfg.multiPlexConfig &= 0x7F;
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
                // Sleep time is the low nibble of multiPlexConfig2, 0 to 15. The upper four bits
                // are the IsHighFPS, ComboWakeUp, IsWinLock and CBKActived flags.
                return (byte)(devCfg.multiPlexConfig2 & 0x0F);
            }
            set
            {
                if ((devCfg.multiPlexConfig2 & 0x0F) != value)
                {
                    // The low nibble is cleared first and the new value is then ORed in, so the
                    // flags in the upper nibble survive. For example, 0xA3 set to 5 becomes 0xA0 |
                    // 5 = 0xA5. The value must stay within 0 to 15 because it is ORed in unmasked.
                    devCfg.multiPlexConfig2 &= 0xF0;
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
                else
                {
                    return false;
                }
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig2 |= 0x10;
                }
                else
                {
                    // 0xEF clears bit 4 only, leaving the sleep-time nibble and the other flags as
                    // they were.
                    devCfg.multiPlexConfig2 &= 0xEF;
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
                else
                {
                    return false;
                }
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig2 |= 0x20;
                }
                else
                {
                    // 0xDF clears bit 5 only.
                    devCfg.multiPlexConfig2 &= 0xDF;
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
                else
                {
                    return false;
                }
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig2 |= 0x40;
                }
                else
                {
                    // 0xBF clears bit 6 only.
                    devCfg.multiPlexConfig2 &= 0xBF;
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
                else
                {
                    return false;
                }
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig2 |= 0x80;
                }
                else
                {
                    // 0x7F clears bit 7 only.
                    devCfg.multiPlexConfig2 &= 0x7F;
                }
                newTaskID++;
            }
        }

        public bool FnAltSwap
        {
            get
            {
                if ((devCfg.multiPlexConfig3 & 1) != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (value == true)
                {
                    devCfg.multiPlexConfig3 |= 0x01;
                }
                else
                {
                    // 0xFE clears bit 0 only, leaving PowerLimit in bit 2.
                    devCfg.multiPlexConfig3 &= 0xFE;
                }
                newTaskID++;
            }
        }

        public string RomVer
        {
            get
            {
                // The getter returns the version with a display label in front; the setter stores
                // the bare value.
                return "Ver： " + romVer;
            }
            set
            {
                romVer = value;
                OnPropertyChanged("RomVer");
            }
        }

        /// <summary>
        /// Serializes one program with BinaryFormatter. When exporting, it writes to full_name;
        /// otherwise it writes to a fixed file under defaultDirectory. Before writing, each
        /// object's uid is set to the tag that BinFileToMem later checks.
        /// </summary>
        public void MemToBinFile(MEM_NUM num, bool is_export, string full_name)
        {
            String path = null;

            if (true == is_export)
            {
                if (full_name == null)
                {
                    MessageBox.Show("配置方案导出失败（文件路径为空）");
                    return;
                }

                path = full_name;
            }
            else
            {
                // Without a save directory, the message box is shown and the process ends.
                if (defaultDirectory == null)
                {
                    MessageBox.Show("配置方案保存失败（文件路径为空）");
                    Environment.Exit(0);
                }

                // Creates the save directory on first use so that the FileStream below can create
                // the file.
                if (!(System.IO.Directory.Exists(defaultDirectory)))
                {
                    System.IO.Directory.CreateDirectory(defaultDirectory);
                }

                switch (num)
                {
                    case MEM_NUM.KEY_M1:
                        path = defaultDirectory + "KeyboardM1.Cfg";
                        break;
                    case MEM_NUM.KEY_M2:
                        path = defaultDirectory + "KeyboardM2.Cfg";
                        break;
                    case MEM_NUM.CBK_M1:
                        path = defaultDirectory + "ComboKeyM1.Cfg";
                        break;
                    case MEM_NUM.ME_M1:
                        path = defaultDirectory + "MixEnterM1.Cfg";
                        break;
                    case MEM_NUM.MB_ASSOCIATE_M1:
                        path = defaultDirectory + "MixButtomAssociateM1.Cfg";
                        break;
                    // MT_M1 has no automatic save name and ends the process here, so mix-top data
                    // can only be written through an export with full_name.
                    default:
                        MessageBox.Show("配置方案保存失败（保存类型错误）");
                        Environment.Exit(0);
                        break;
                }
            }

            if (path == null)
            {
                MessageBox.Show("配置方案保存失败（文件路径为空）");
                return;
            }

            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            System.IO.Stream outputStream;

            // FileMode.Create replaces any existing file, so every save writes the whole object
            // anew.
            outputStream = new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    // Both key slots share tag 0x20414101. The tags by kind are 0x...01 for key,
                    // 0x...02 for enter, 0x...03 for top, 0x...04 for association and 0x...05 for
                    // combo key.
                    fullKeyProgM1.uid = 0x20414101;
                    formatter.Serialize(outputStream, fullKeyProgM1);
                    break;
                case MEM_NUM.KEY_M2:
                    fullKeyProgM2.uid = 0x20414101;
                    formatter.Serialize(outputStream, fullKeyProgM2);
                    break;
                case MEM_NUM.CBK_M1:
                    cbkProg.uid = 0x20414105;
                    formatter.Serialize(outputStream, cbkProg);
                    break;
                case MEM_NUM.ME_M1:
                    mixEnter.uid = 0x20414102;
                    formatter.Serialize(outputStream, mixEnter);
                    break;
                case MEM_NUM.MT_M1:
                    mt_io.uid = 0x20414103;
                    // mt_io may have been replaced by an imported object or never filled, so the
                    // 14 by 5 grid is created if missing before the live LEDs are copied in.
                    if (mt_io.led == null)
                    {
                        mt_io.led = new MT_Led[14, 5];
                    }
                    for (int i = 0; i < 14; i++)
                    {
                        for (int j = 0; j < 5; j++)
                        {
                            mt_io.led[i, j] = mixTop.led[i, j];
                        }
                    }
                    formatter.Serialize(outputStream, mt_io);
                    break;
                case MEM_NUM.MB_ASSOCIATE_M1:
                    // Needs a valid conn_index, because the association list is stored on the
                    // current FastConn. Its list is rebuilt from AssociateViewModel's
                    // AssociateList so that the file matches what the view shows.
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

                    fastConnList[conn_index].associateIO.uid = 0x20414104;
                    formatter.Serialize(outputStream, fastConnList[conn_index].associateIO);
                    break;
                default:
                    break;
            }
            outputStream.Close();
        }

        /// <summary>
        /// Loads one program from full_name. A first pass deserializes into a scratch field and
        /// checks the uid tag. Only if that succeeds is the file reopened and deserialized into the
        /// live field. Returns false on a null path, a missing file, an unreadable file or a wrong
        /// tag, and true otherwise.
        /// </summary>
        public bool BinFileToMem(MEM_NUM num, string full_name)
        {
            if (full_name == null)
            {
                MessageBox.Show("配置方案导入失败（文件路径为空）");
                return false;
            }

            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // ImportBinder takes part in resolving the serialized types for every Deserialize call
            // made by this formatter.
            formatter.Binder = new ImportBinder();
            System.IO.Stream outputStream;

            if (System.IO.File.Exists(full_name) == true)
            {
                outputStream = new System.IO.FileStream(full_name, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);

                //--- 校验ID ---
                if (num == MEM_NUM.KEY_M1 || num == MEM_NUM.KEY_M2)
                {
                    try
                    {
                        importKeyprog = (FullKeyProg)formatter.Deserialize(outputStream);
                    }
                    catch
                    {
                        MessageBox.Show("配置方案导入失败（文件内容错误，无法识别）");
                        return false;
                    }

                    // A file that deserializes as the right type but carries another kind's tag is
                    // still rejected. Checking the tag keeps a combo-key or enter file from being
                    // loaded as a key program.
                    if (importKeyprog.uid != 0x20414101)
                    {
                        MessageBox.Show("配置方案导入失败（ID匹配失败）");
                        return false;
                    }
                }
                else if (num == MEM_NUM.CBK_M1)
                {
                    try
                    {
                        importCBKProg = (ComboKeyProg)formatter.Deserialize(outputStream);
                    }
                    catch
                    {
                        MessageBox.Show("配置方案导入失败（文件内容错误，无法识别）");
                        return false;
                    }

                    if (importCBKProg.uid != 0x20414105)
                    {
                        MessageBox.Show("配置方案导入失败（ID匹配失败）");
                        return false;
                    }
                }
                else if (num == MEM_NUM.ME_M1)
                {
                    try
                    {
                        importMixEnter = (MixEnter)formatter.Deserialize(outputStream);
                    }
                    catch
                    { 
                        MessageBox.Show("配置方案导入失败（文件内容错误，无法识别）");
                        return false;
                    }

                    if (importMixEnter.uid != 0x20414102)
                    {
                        MessageBox.Show("配置方案导入失败（ID匹配失败）");
                        return false;
                    }
                }
                else if (num == MEM_NUM.MT_M1)
                {
                    try
                    {
                        // For MT_M1 the check pass already overwrites mt_io, even when the tag
                        // check below then fails.
                        mt_io = (MixTopIO)formatter.Deserialize(outputStream);
                    }
                    catch
                    {
                        MessageBox.Show("配置方案导入失败（文件内容错误，无法识别）");
                        return false;
                    }

                    if (mt_io.uid != 0x20414103)
                    {
                        MessageBox.Show("配置方案导入失败（ID匹配失败）");
                        return false;
                    }
                }

                outputStream.Close();

                // The first pass has consumed the stream, so the file is reopened to deserialize
                // again from its start.
                outputStream = new System.IO.FileStream(full_name, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);
                switch (num)
                {
                    case MEM_NUM.KEY_M1:
                        fullKeyProgM1 = (FullKeyProg)formatter.Deserialize(outputStream);
                        // Makes the freshly loaded slot the active key program.
                        fullKeyProg = fullKeyProgM1;
                        break;
                    case MEM_NUM.KEY_M2:
                        fullKeyProgM2 = (FullKeyProg)formatter.Deserialize(outputStream);
                        fullKeyProg = fullKeyProgM2;
                        break;
                    case MEM_NUM.CBK_M1:
                        cbkProg = (ComboKeyProg)formatter.Deserialize(outputStream);
                        break;
                    case MEM_NUM.ME_M1:
                        mixEnter = (MixEnter)formatter.Deserialize(outputStream);
                        break;
                    case MEM_NUM.MT_M1:
                        mt_io = (MixTopIO)formatter.Deserialize(outputStream);
                        // Copies the imported grid into the live mixTop LEDs one by one. The
                        // imported grid must be at least 14 by 5.
                        for (int i = 0; i < 14; i++)
                        {
                            for (int j = 0; j < 5; j++)
                            {
                                mixTop.led[i, j] = mt_io.led[i, j];
                            }
                        }
                        break;
                }
                outputStream.Close();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads a button-association file into fastConnList[_conn_index].associateIO and mirrors
        /// its list into AssociateViewModel's AssociateList. Returns false only for a null path or
        /// a missing file.
        /// </summary>
        public bool BinFileToAssociate(string fullPath, int _conn_index)
        {

            if (fullPath == null)
            {
                MessageBox.Show("配置方案导入失败（文件路径为空）");
                return false;
            }

            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            formatter.Binder = new ImportBinder();
            System.IO.Stream outputStream;

            if (System.IO.File.Exists(fullPath) == true)
            {
                outputStream = new System.IO.FileStream(fullPath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);
                // An index past the end of the list skips the load, but the lines after the stream
                // is closed still index fastConnList with _conn_index.
                if (_conn_index < fastConnList.Count)
                {
                   fastConnList[_conn_index].associateIO = (FastConn.AssociateIO)formatter.Deserialize(outputStream);
                }
                outputStream.Close();

                if (fastConnList[_conn_index].associateIO.list == null)
                {
                    // A file with no list gets an empty one. In that case AssociateList is left as
                    // it was, not cleared.
                    fastConnList[_conn_index].associateIO.list = new ObservableCollection<MixButtomAssociate>();
                }
                else
                {
                    // AssociateList is changed through the application dispatcher. Invoke runs the
                    // delegate on the UI thread and waits for it to finish before this method
                    // returns true.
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
            return false;
        }

        public override bool LoadedCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Runs when the view unloads. It tells the device to save and leave navigation if its
        /// handle is open, pauses the page thread by resetting mre, drops the selection and returns
        /// to the device-connection page.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (conn_index != -1)
            {
                // A conn_index past the end of the list means the selection no longer matches
                // fastConnList, and the application restarts with code "000".
                if (conn_index > (fastConnList.Count-1))
                {
                    MainWindowViewModel.Restart("000");
                }
                else
                {
                    if (fastConnList[conn_index].hidDev != null)
                    {
                        NAVI_OFF_SAVE_CMD();
                    }
                }
            }

            if (tPage != null)
            {
                mre.Reset();
                // Setting oldTaskID equal to newTaskID marks every property change made so far as
                // handled.
                oldTaskID = newTaskID;
            }
            conn_index = -1;
            MainWindowViewModel.Instance.PageCmd.Execute("TO_DEVCONN");
        }

        /// <summary>
        /// Handles a HID device going away. The entry whose dev_path matches the sender is removed
        /// from the light-sync list, from CommonMusic and from fastConnList, and conn_index is then
        /// adjusted.
        /// </summary>
        public void Hid_Disconnected(object sender, EventArgs e)
        {
            int i = -1;
            for (int j = 0; j < fastConnList.Count; j++)
            {
                if ((sender as USBLib.UsbDevice).DevPath == fastConnList[j].dev_path)
                {
                    i = j;
                    break;
                }
            }

            if (i != -1)
            {
                LightSync.SyncDeviceViewModel.Instance.SyncList_Remove(fastConnList[i].dev_path);
                CommonMusic.Instance.DisConnect(fastConnList[i]);

                fastConnList.RemoveAt(i);
            }

            // If nothing matched, i stays -1. With no device selected (conn_index -1) this branch
            // still runs and resets the page.
            if (i == conn_index)
            {
                conn_index = -1;
                CurPage = null;
                IsEnabled = false;
                MainWindowViewModel.Instance.IsPageShow = true;
            }
            else if (i < conn_index)
            {
                // Removing an earlier entry shifts the selected one down. For example, with [A, B,
                // C], conn_index 2 (C) and B removed (i = 1), conn_index becomes 1 and still
                // points at C.
                conn_index--;
            }
        }

        /// <summary>
        /// Selects the device whose dev_path equals MainWindowViewModel.newDevPath, opens its HID
        /// handle if needed, makes it the current USB device and then opens the page.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsLoading = true;


            // conn_index is not reset before this search, so without a match it keeps its earlier
            // value. UnloadedCmd_Execute sets it to -1, which leads to the restart below.
            for (int i = 0; i < fastConnList.Count; i++)
            {
                if (fastConnList[i].dev_path == MainWindowViewModel.Instance.newDevPath)
                {
                    conn_index = i;
                    break;
                }
            }

            if ((conn_index < 0) || (conn_index > fastConnList.Count - 1))
            {
                MainWindowViewModel.Restart("111");
            }

            // The handle is created only once per FastConn. Received data goes to HidRcvProc and
            // removal goes to Hid_Disconnected, and the device is also registered with
            // CommonMusic.
            if (fastConnList[conn_index].hidDev == null)
            {
                bool is_error = false;
                fastConnList[conn_index].hidDev = new USBLib.UsbDevice(MainWindowViewModel.Instance.mainHandle, MainWindowViewModel.Instance.newDevPath, MainWindowViewModel.Instance.CalvaTecSeries[(int)MainWindowViewModel.DEV_PID_INDEX.Mix64, 3], new USBLib.UsbDevice.DataRcvHandler(HidRcvProc), Hid_Disconnected, out is_error);
                CommonMusic.Instance.Connect(fastConnList[conn_index]);
            }

            MainWindowViewModel.Instance.curUsbDev = fastConnList[conn_index].hidDev;

            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Maps the current page URI back to its navigation command, so PageCmd_Execute can ignore
        /// a request for the page already shown. A null URI or an unknown name gives NULL.
        /// </summary>
        private NaviPageCMD EnumPageCmdForUri(Uri uri)
        {
            if (uri == null)
            {
                return NaviPageCMD.NULL;
            }

            string str = uri.ToString();

            switch (str)
            {
                case "ProgramView.xaml":
                    {
                        return NaviPageCMD.KEY_PROG;
                    }
                case "ProgramViewCBK.xaml":
                    {
                        return NaviPageCMD.COMBO_KEY_PROG;
                    }
                case "MixButtomView.xaml":
                    {
                        return NaviPageCMD.MIX_BUTTOM;
                    }
                case "MixCircleView.xaml":
                    {
                        return NaviPageCMD.MIX_CIRCLE;
                    }
                case "MixEnterView.xaml":
                    {
                        return NaviPageCMD.MIX_ENTER;
                    }
                case "MixTopView.xaml":
                    {
                        return NaviPageCMD.MIX_TOP;
                    }
                case "SettingView.xaml":
                    {
                        return NaviPageCMD.SETTING;
                    }
                case "AboutView.xaml":
                    {
                        return NaviPageCMD.ABOUT;
                    }
                default:
                    {
                        return NaviPageCMD.NULL;
                    }
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a NaviPageCMD member; case is ignored. Any
            // other name makes Enum.Parse throw.
            NaviPageCMD paraCmd = (NaviPageCMD)Enum.Parse(typeof(NaviPageCMD), (string)parameter, true);
            if (paraCmd == EnumPageCmdForUri(CurPage))
            {
                return;
            }

            switch (paraCmd)
            {
                // OPEN starts a session on the selected device. It replaces all program containers
                // with empty ones, starts the page thread the first time, releases it through mre,
                // and queues INIT_START with the device in INIT mode.
                case NaviPageCMD.OPEN:
                    {
                        fullKeyProgM1 = new FullKeyProg();
                        fullKeyProgM2 = new FullKeyProg();
                        cbkProg = new ComboKeyProg();
                        mixEnter = new MixEnter();

                        // The page thread is created only once. Later sessions reuse it and only
                        // call mre.Set.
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
                            MainWindowViewModel.Restart("222");
                        }

                        SEND_INIT_CMD(INIT_CMD.INIT_START);
                        break;
                    }
                case NaviPageCMD.KEY_PROG:
                    {
                        // The child view model's CurPage is cleared before navigating, so the
                        // target view opens at its top level and not on a sub-page left from
                        // earlier. The other sub-view cases do the same.
                        FullKeyProgViewModel.Instance.CurPage = null;
                        CurPage = new Uri("ProgramView.xaml", UriKind.Relative);
                        break;
                    }
                case NaviPageCMD.COMBO_KEY_PROG:
                    {
                        FullKeyProgViewModel.Instance.CurPage = null;
                        CurPage = new Uri("ProgramViewCBK.xaml", UriKind.Relative);
                        break;
                    }
                case NaviPageCMD.MIX_BUTTOM:
                    {
                        // Entering the button page zeroes the selected device's light_sync_state;
                        // this needs a valid conn_index.
                        fastConnList[conn_index].light_sync_state = 0;
                        MixButtomViewModel.Instance.CurPage = null;
                        CurPage = new Uri("MixButtomView.xaml", UriKind.Relative);
                        break;
                    }
                case NaviPageCMD.MIX_ATTACH:
                    {

                        break;
                    }
                case NaviPageCMD.MIX_TOP:
                    {
                        CurPage = new Uri("MixTopView.xaml", UriKind.Relative);
                        break;
                    }
                case NaviPageCMD.MIX_ENTER:
                    {
                        MixEnterViewModel.Instance.CurPage = null;
                        CurPage = new Uri("MixEnterView.xaml", UriKind.Relative);
                        break;
                    }
                case NaviPageCMD.MIX_CIRCLE:
                    {
                        MixCircleViewModel.Instance.CurPage = null;
                        CurPage = new Uri("MixCircleView.xaml", UriKind.Relative);
                        break;
                    }
                // CLOSE works in two steps. If the button or circle view has a sub-page open, only
                // that sub-page is closed. Otherwise this view is disabled and the main page is
                // shown again.
                case NaviPageCMD.CLOSE:
                    {
                        if (CurPage == null)
                        {
                            IsEnabled = false;
                            MainWindowViewModel.Instance.IsPageShow = true;
                        }
                        else
                        {
                            
                            string uri_name = CurPage.ToString();
                            
                            if (uri_name == "MixButtomView.xaml")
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
                            }
                            else if (uri_name == "MixCircleView.xaml")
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
                            else
                            {
                                IsEnabled = false;
                                MainWindowViewModel.Instance.IsPageShow = true;
                            }
                        }
                        break;
                    }
                case NaviPageCMD.SETTING:
                    {
                        CurPage = new Uri("SettingView.xaml", UriKind.Relative);
                        break;
                    }
                case NaviPageCMD.ABOUT:
                    {
                        CurPage = new Uri("AboutView.xaml", UriKind.Relative);
                        break;
                    }
                case NaviPageCMD.FACTORY_RESET:
                    {
                        SEND_FACTORY_RESET_CMD();
                        // After a factory reset or IAP request is queued, hit testing is turned
                        // off so the view takes no further clicks.
                        IsHitTestVisible = false;
                        break;
                    }
                case NaviPageCMD.IAP_MODE:
                    {
                        SEND_IAP_MODE_CMD();
                        IsHitTestVisible = false;
                        break;
                    }
                case NaviPageCMD.TEST:
                    {
                        IsEnabled = true;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Queues an init command in the selected device's sendBuf. Byte 0 is 0x08, byte 1 is 0x00
        /// and byte 2 is the INIT_CMD value, written into the slot at writeAddr.
        /// </summary>
        private void SEND_INIT_CMD(INIT_CMD a)
        {
            if (conn_index != -1)
            {
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = 0x00;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)a;

                fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
                // sendBuf is a ring of 512 slots, so after slot 511 writing wraps to slot 0 ((511
                // + 1) % 512 = 0).
                fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

        }

        private byte[] fastSendBuf = new byte[10];

        /// <summary>
        /// Compares the CRC of the saved file for kind a with mem_crc_new. It returns true when the
        /// directory or file is missing or the CRCs differ. When they match, it reloads the saved
        /// file into the live field and returns false.
        /// </summary>
        private bool CheckMemCfgChanged(MEM_NUM a, UInt32 mem_crc_new)
        {
            bool mem_crc_diff = true;
            string o_path = null;

            // A null save directory shows the message box and ends the process, as does any kind
            // other than the four handled below.
            if (defaultDirectory == null)
            {
                MessageBox.Show("出现异常：配置方案路径为空！");
                Environment.Exit(0);
            }

            switch (a)
            {
                case MEM_NUM.KEY_M1:
                    o_path = defaultDirectory + "KeyboardM1.Cfg";
                    break;
                case MEM_NUM.KEY_M2:
                    o_path = defaultDirectory + "KeyboardM2.Cfg";
                    break;
                case MEM_NUM.ME_M1:
                    o_path = defaultDirectory + "MixEnterM1.Cfg";
                    break;
                case MEM_NUM.CBK_M1:
                    o_path = defaultDirectory + "ComboKeyM1.Cfg";
                    break;
                default:
                    MessageBox.Show("出现异常：配置方案读取失败！");
                    Environment.Exit(0);
                    break;
            }

            // Without a directory or file there is nothing to compare, so the result is forced to
            // true; the directory is created for later saves.
            if (!(System.IO.Directory.Exists(defaultDirectory)))
            {
                mem_crc_diff = false;
                System.IO.Directory.CreateDirectory(defaultDirectory);
            }

            UInt32 mem_crc_old = 0;
            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            if (!(System.IO.File.Exists(o_path)))
            {
                mem_crc_diff = false;
            }
            else
            {
                mem_crc_old = ChecksumTools.Crc32.BinCrcToOCrc(o_path);
            }
            
            // For example, a saved CRC of 0x1234 and a new CRC of 0x1234 leave mem_crc_diff true,
            // so the file is deserialized and false is returned. A new CRC of 0x1235 returns true
            // without reading the file.
            if (mem_crc_old != mem_crc_new)
            {
                mem_crc_diff = false;
            }
            if (mem_crc_diff == false)
            {
                return true;
            }
            else
            {
                Stream outputStream = new FileStream(o_path, FileMode.Open, FileAccess.Read, FileShare.None);
                switch (a)
                {
                    case MEM_NUM.KEY_M1:
                        fullKeyProgM1 = (FullKeyProg)formatter.Deserialize(outputStream);
                        break;
                    case MEM_NUM.KEY_M2:
                        fullKeyProgM2 = (FullKeyProg)formatter.Deserialize(outputStream);
                        break;
                    case MEM_NUM.ME_M1:
                        mixEnter = (MixEnter)formatter.Deserialize(outputStream);
                        break;
                    case MEM_NUM.CBK_M1:
                        cbkProg = (ComboKeyProg)formatter.Deserialize(outputStream);
                        break;
                    default:
                        break;
                }
                outputStream.Close();
            }
            return false;
        }

        private void AssociateList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Fills the next naviSendBuf slot with a full configuration report. Byte 0 is 0x08 and
        /// byte 1 is 0x02. Bytes 2 to 9 hold devPlexConfig, keyMemNum, bright, light_mode,
        /// circleBright, circleSync, multiPlexConfig and keyDelay; bytes 10 to 15 hold the mix
        /// speeds; bytes 16 and 17 hold multiPlexConfig2 and multiPlexConfig3.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0x02;

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 2] = devCfg.devPlexConfig;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 9] = devCfg.keyDelay;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 3] = devCfg.keyMemNum ;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 4] = devCfg.bright;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 5] = devCfg.light_mode;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 8] = devCfg.multiPlexConfig;

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 16] = devCfg.multiPlexConfig2;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 17] = devCfg.multiPlexConfig3;
                // The 16-bit speeds are sent low byte first. For example, meArgbSpeed 0x0123 puts
                // 0x23 in byte 10 and 0x01 in byte 11.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 10] = (byte)(devCfg.meArgbSpeed);
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 11] = (byte)(devCfg.meArgbSpeed >> 8);
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 12] = (byte)(devCfg.meSpreadSpeed);
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 13] = (byte)(devCfg.meSpreadSpeed >> 8);
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 14] = devCfg.mtBreathSpeed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 15] = devCfg.mtGradientSpeed;

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 6] = devCfg.circleBright;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 7] = devCfg.circleSync;

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                // naviSendBuf is a ring of only 8 slots, so the ninth report written overwrites
                // the first slot ((7 + 1) % 8 = 0).
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        /// <summary>
        /// Queues command 0xF2 in naviSendBuf. UnloadedCmd_Execute sends it on leaving the page
        /// while the handle is open. Only bytes 0 and 1 are written; the other bytes keep whatever
        /// that slot last held.
        /// </summary>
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

        /// <summary>
        /// Queues command 0xCC in naviSendBuf, for the FACTORY_RESET page command. Like the other
        /// short commands, it writes only bytes 0 and 1.
        /// </summary>
        private void SEND_FACTORY_RESET_CMD()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xCC;

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        /// <summary>
        /// Queues command 0xDD in naviSendBuf, for the IAP_MODE page command.
        /// </summary>
        private void SEND_IAP_MODE_CMD()
        {
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xDD;

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        /// <summary>
        /// Queues a MASTER_CMD in sendBuf, with b in byte 2 and the 32-bit c in bytes 3 to 6, low
        /// byte first. For example, c = 0x11223344 is written as 44 33 22 11.
        /// </summary>
        private void SEND_RW_RGB_CMD(MASTER_CMD a, byte b, UInt32 c)
        {
            if (conn_index != -1)
            {
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)a;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = b;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)c;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(c >> 8);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(c >> 16);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(c >> 24);

                fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Passes the current keyMemNum to FullKeyProgViewModel as a decimal string, so memory 1
        /// becomes "1".
        /// </summary>
        private void SEND_CHANGE_MEM_CMD()
        {
            FullKeyProgViewModel.Instance.MemCmd_Execute(devCfg.keyMemNum.ToString());
        }
    }

}
