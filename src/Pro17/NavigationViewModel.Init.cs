using System;
using System.Linq;

namespace RenraDex.Keyboard.Pro17
{
    /// <summary>
    /// The device's side of the Pro17 page: the init state machine over INIT_CMD that fills the
    /// page's tables from the device (or from the cache where its CRC still matches), the
    /// fast-connect state, the battery level and the Fn events.
    /// </summary>
    public partial class NavigationViewModel
    {
        byte[] initBuf = new byte[1024];
        bool[] keyMemRead = new bool[4];
        bool meRead;

        static readonly INIT_CMD[] KEY_CRC_INIT = { INIT_CMD.KEY_M1_CRC_INIT, INIT_CMD.KEY_M2_CRC_INIT, INIT_CMD.KEY_M3_CRC_INIT, INIT_CMD.KEY_M4_CRC_INIT };
        static readonly INIT_CMD[] KEY_INIT = { INIT_CMD.KEY_M1_INIT, INIT_CMD.KEY_M2_INIT, INIT_CMD.KEY_M3_INIT, INIT_CMD.KEY_M4_INIT };
        static readonly INIT_CMD[] KEY_SEQ_INIT = { INIT_CMD.KEY_M1_SEQ_INIT, INIT_CMD.KEY_M2_SEQ_INIT, INIT_CMD.KEY_M3_SEQ_INIT, INIT_CMD.KEY_M4_SEQ_INIT };
        static readonly MASTER_CMD[] KEY_CRC = { MASTER_CMD.KEY_M1_CRC, MASTER_CMD.KEY_M2_CRC, MASTER_CMD.KEY_M3_CRC, MASTER_CMD.KEY_M4_CRC };

        FullKeyProg KeyMem(int n)
        {
            return n == 0 ? fullKeyProgM1 : n == 1 ? fullKeyProgM2 : n == 2 ? fullKeyProgM3 : fullKeyProgM4;
        }

        void SetKeyMem(int n, FullKeyProg fkp)
        {
            switch (n)
            {
                case 0: fullKeyProgM1 = fkp; break;
                case 1: fullKeyProgM2 = fkp; break;
                case 2: fullKeyProgM3 = fkp; break;
                default: fullKeyProgM4 = fkp; break;
            }
        }

        /// <summary>
        /// Handles the device's reports: 02 fast-connect state, and on the command channel the
        /// init replies (fData[1] = 0, fData[2] = INIT_CMD), the battery level and the Fn events.
        /// </summary>
        public void HidRcvProc(string dev_path, ref byte[] data)
        {
            byte[] fData = data.Skip(1).ToArray();
            if (fData[(int)INIT_INDEX.PACK_HEAD] == (byte)HEAD_CMD.FAST_CONN)
            {
                int index_conn = fastConnList.FindIndex(fc => fc.dev_path == dev_path);
                if (index_conn != -1)
                {
                    FastConnState(fastConnList[index_conn], fData);
                    fastConnList[index_conn].hidDev.ConnMode = USBLib.UsbDevice.Mode.FAST_CONN;
#if LightSync
                    SyncListAdd(fastConnList[index_conn]);
#endif
                }
                return;
            }
            if (conn_index < 0 || conn_index >= fastConnList.Count || fastConnList[conn_index].dev_path != dev_path)
            {
                return;
            }
            switch (fData[(int)INIT_INDEX.MASTER])
            {
                case (byte)MASTER_CMD.DRIVER_INIT:
                    InitStep((INIT_CMD)fData[(int)INIT_INDEX.INIT_MODE], data, fData);
                    break;
                case (byte)MASTER_CMD.BAT:
                    AboutViewModel.Instance.Bat_Level = fData[(int)BAT_CMD_INDEX.BAT_LEVEL].ToString();
                    break;
                case (byte)MASTER_CMD.FN_OP:
                    IsFnPressed = true;
                    break;
                case (byte)MASTER_CMD.FN_ED:
                    FnEnd(fData);
                    break;
            }
        }

#if LightSync
        /// <summary>The light-sync page lists the keyboard once (unplugging takes it off).</summary>
        void SyncListAdd(FastConn fc)
        {
            if (!LightSync.SyncDeviceViewModel.Instance.SyncList.Any(s => s.dev_path == fc.dev_path))
            {
                LightSync.SyncDeviceViewModel.Instance.SyncList_Add(fc);
            }
        }
#endif

        /// <summary>
        /// The fast-connect reply (FAST_CONN_CMD_INDEX) tells the EQ engine the device's mode, MB
        /// mode and EQ settings.
        /// </summary>
        public static void FastConnState(FastConn fc, byte[] fData)
        {
            fc.is_low_power = (byte)((fData[(int)FAST_CONN_CMD_INDEX.FC_DEV_MODE] & (byte)power_mode_t.POWER_MODE_BIT) != 0 ? 1 : 0);
            fc.is_mb_actived = fData[(int)FAST_CONN_CMD_INDEX.FC_MB_ACTIVE];
            fc.mb_mode = fData[(int)FAST_CONN_CMD_INDEX.FC_MB_MODE];
            fc.eq_stream_speed = BitConverter.ToUInt16(fData, (int)FAST_CONN_CMD_INDEX.FC_EQ_STREAM_SPEED);
            fc.eq_spec_style = BitConverter.ToUInt16(fData, (int)FAST_CONN_CMD_INDEX.FC_EQ_SPEC_SPEED);
            fc.spec_count = fData[(int)FAST_CONN_CMD_INDEX.FC_EQ_SPEC_COUNT];
            fc.main_gain = (sbyte)fData[(int)FAST_CONN_CMD_INDEX.FC_EQ_MAIN_GAIN];
            fc.spec_gain = new sbyte[6];
            for (int i = 0; i < 6; i++)
            {
                fc.spec_gain[i] = (sbyte)fData[(int)FAST_CONN_CMD_INDEX.FC_EQ_SPEC_GAIN + i];
            }
            fc.light_sync_state = fData[(int)FAST_CONN_CMD_INDEX.FC_LIGHT_SYNC_ACTIVE];
        }

        /// <summary>
        /// Fn released: the device reports its config as on the DEV row (DEV_INDEX), with the MB
        /// and MC modes chosen by Fn at FN_MB_MODE / FN_MC_MODE.
        /// </summary>
        void FnEnd(byte[] fData)
        {
            if (fastConnList[conn_index].hidDev.ConnMode == USBLib.UsbDevice.Mode.NORMAL)
            {
                DevMode = fData[(int)DEV_INDEX.DEV_MODE];
                devCfg.bright = fData[(int)DEV_INDEX.BRIGHT];
                devCfg.multiPlexConfig = fData[(int)DEV_INDEX.MULTIPLEX_CONFIG];
                MB_Mode = fData[(int)DEV_INDEX.FN_MB_MODE];
                MC_Mode = fData[(int)DEV_INDEX.FN_MC_MODE];
                if (devCfg.keyMemNum != fData[(int)DEV_INDEX.KEY_MEM_NUM])
                {
                    devCfg.keyMemNum = fData[(int)DEV_INDEX.KEY_MEM_NUM];
                    fullKeyProg = KeyMem(devCfg.keyMemNum);
                }
                OnPropertyChanged("Bright");
                OnPropertyChanged("MixEnterEntire");
            }
            IsFnPressed = false;
        }

        /// <summary>
        /// One step of the init chain: INIT_START → DEV_INFO → DEV_INIT → LAYER_KEY_INIT → M1..M4
        /// (CRC, table, steps) → MB_INIT → MT_INIT → ME (CRC, table, steps) → MC_INIT → INIT_END. A
        /// table whose cache CRC matches the device's is loaded from the cache instead.
        /// </summary>
        void InitStep(INIT_CMD step, byte[] data, byte[] fData)
        {
            int at = (int)INIT_INDEX.INIT_DATA;
            int n;
            switch (step)
            {
                case INIT_CMD.INIT_START:
                    INIT_CMD_LOAD(INIT_CMD.DEV_INFO);
                    return;
                case INIT_CMD.DEV_INFO:
                    DevInfo(fData, at);
                    INIT_CMD_LOAD(INIT_CMD.DEV_INIT);
                    return;
                case INIT_CMD.DEV_INIT:
                    if (InitReply.Collect(initBuf, data))
                    {
                        devCfg = InitReply.Read<DevCfg>(initBuf, 0);
                        OnPropertyChanged("MixEnterEntire");
                        OnPropertyChanged("MC_Sync");
                        INIT_CMD_LOAD(INIT_CMD.LAYER_KEY_INIT);
                    }
                    return;
                case INIT_CMD.LAYER_KEY_INIT:
                    if (InitReply.Collect(initBuf, data))
                    {
                        layer_key = InitReply.ToLayerKeys(initBuf);
                        INIT_CMD_LOAD(INIT_CMD.KEY_M1_CRC_INIT);
                    }
                    return;
                case INIT_CMD.MB_INIT:
                    if (InitReply.Collect(initBuf, data))
                    {
                        mixButtom = InitReply.Read<MixButtom>(initBuf, 0);
                        // The EQ engine and the EQ page read the connection's copy.
                        FastConn fc = fastConnList[conn_index];
                        fc.mb_mode = mixButtom.mode;
                        fc.eq_stream_speed = mixButtom.eq.stream_speed;
                        fc.eq_spec_style = mixButtom.eq.spec_speed;
                        fc.spec_count = mixButtom.eq.spec_count;
                        fc.main_gain = mixButtom.eq.main_gain;
                        fc.spec_gain = new sbyte[] { mixButtom.eq.spec_gain1, mixButtom.eq.spec_gain2, mixButtom.eq.spec_gain3, mixButtom.eq.spec_gain4, mixButtom.eq.spec_gain5, mixButtom.eq.spec_gain6 };
                        OnPropertyChanged("MB_Mode");
                        INIT_CMD_LOAD(INIT_CMD.MT_INIT);
                    }
                    return;
                case INIT_CMD.MT_INIT:
                    if (InitReply.Collect(initBuf, data))
                    {
                        mixTop = InitReply.ToMixTop(initBuf);
                        INIT_CMD_LOAD(INIT_CMD.ME_CRC_INIT);
                    }
                    return;
                case INIT_CMD.ME_CRC_INIT:
                    meRead = LocalFile_Read(MEM_NUM.ME_M1, BitConverter.ToUInt32(fData, at));
                    INIT_CMD_LOAD(meRead ? INIT_CMD.ME_INIT : INIT_CMD.MC_INIT);
                    return;
                case INIT_CMD.ME_INIT:
                    if (InitReply.Collect(initBuf, data))
                    {
                        mixEnter = InitReply.ToMixEnter(initBuf);
                        INIT_CMD_LOAD(mixEnter.allStep > 0 ? INIT_CMD.ME_SEQ_INIT : INIT_CMD.MC_INIT);
                    }
                    return;
                case INIT_CMD.ME_SEQ_INIT:
                    if (InitReply.Collect(localReadBuf, data))
                    {
                        InitReply.ToMeSeq(mixEnter, localReadBuf);
                        INIT_CMD_LOAD(INIT_CMD.MC_INIT);
                    }
                    return;
                case INIT_CMD.MC_INIT:
                    if (InitReply.Collect(initBuf, data))
                    {
                        mixCircle = InitReply.Read<MixCircle>(initBuf, 0);
                        OnPropertyChanged("MC_Mode");
                        INIT_CMD_LOAD(INIT_CMD.INIT_END);
                    }
                    return;
                case INIT_CMD.INIT_END:
                    InitEnd();
                    return;
            }

            // The four key memories: CRC, then the table and its macro steps when the cache is stale.
            if ((n = Array.IndexOf(KEY_CRC_INIT, step)) >= 0)
            {
                keyMemRead[n] = LocalFile_Read((MEM_NUM)n, BitConverter.ToUInt32(fData, at));
                INIT_CMD_LOAD(keyMemRead[n] ? KEY_INIT[n] : NextAfterKeyMem(n));
            }
            else if ((n = Array.IndexOf(KEY_INIT, step)) >= 0)
            {
                if (InitReply.Collect(initBuf, data))
                {
                    SetKeyMem(n, InitReply.ToFullKeyProg(initBuf));
                    INIT_CMD_LOAD(KeyMem(n).allStep > 0 ? KEY_SEQ_INIT[n] : NextAfterKeyMem(n));
                }
            }
            else if ((n = Array.IndexOf(KEY_SEQ_INIT, step)) >= 0)
            {
                if (InitReply.Collect(localReadBuf, data))
                {
                    InitReply.ToKeySeq(KeyMem(n), localReadBuf);
                    INIT_CMD_LOAD(NextAfterKeyMem(n));
                }
            }
        }

        static INIT_CMD NextAfterKeyMem(int n)
        {
            return n < 3 ? KEY_CRC_INIT[n + 1] : INIT_CMD.MB_INIT;
        }

        /// <summary>
        /// DEV_INFO reply: the MAC names the device's cache folder; then the ROM version.
        /// </summary>
        void DevInfo(byte[] fData, int at)
        {
            localDirName = fData[at + 3].ToString() + fData[at + 2].ToString() + fData[at + 1].ToString() + fData[at].ToString();
            localDirFullName = MainWindowViewModel.Instance.mainFolderPath + "\\" + localDirName + "\\KeyProgMemory";
            RomVer = "v" + fData[at + 6] + "." + fData[at + 7] + "." + fData[at + 8] + "." + fData[at + 9];
        }

        /// <summary>
        /// Stores each table read from the device in its cache and sends the cache's CRC, picks the
        /// key memory in use, and leaves INIT.
        /// </summary>
        void InitEnd()
        {
            for (int n = 0; n < 4; n++)
            {
                if (keyMemRead[n])
                {
                    MemToBinFile((MEM_NUM)n);
                    MASTER_CMD_LOAD(KEY_CRC[n], ChecksumTools.Crc32.BinCrcToOCrc(localDirFullName + "/FullKeyMem" + n));
                    keyMemRead[n] = false;
                }
            }
            if (meRead)
            {
                MemToBinFile(MEM_NUM.ME_M1);
                MASTER_CMD_LOAD(MASTER_CMD.ME_CRC, ChecksumTools.Crc32.BinCrcToOCrc(localDirFullName + "/MixEnterMem0"));
                meRead = false;
            }
            fullKeyProg = KeyMem(devCfg.keyMemNum);
            IsLoading = false;
            fastConnList[conn_index].hidDev.ConnMode = USBLib.UsbDevice.Mode.NORMAL;
            if (MainWindowViewModel.Instance.EnabledLevel < 0)
            {
                MainWindowViewModel.Instance.EnabledLevel++;
            }
        }
    }
}
