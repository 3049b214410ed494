using System;
using System.Linq;
using Helpers;
using USBLib;

namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// The receive side of LT67's page: the fast-connect report, and the init state machine OPEN
    /// starts (INIT_START ... INIT_END over INIT_CMD), which fills the model's tables from the
    /// replies or, where a table's CRC matches the cache, from the cache (LoadFactoryBin).
    /// </summary>
    public partial class NavigationViewModel
    {
        public enum EQ_MODE
        {
            MONO = 2,
        }

        public enum EQ_STYLE
        {
            DYNAMIC = 1,
            SLOW = 2,
        }

        private byte[] initBuf = new byte[8 * 1024];
        private bool kmp1Ready, kmp2Ready, cbkReady, meReady;

        public void HidRcvProc(string dev_path, ref byte[] data)
        {
            byte[] fData = data.Skip(1).ToArray();
            if (fData[(int)INIT_INDEX.PACK_HEAD] == (byte)HEAD_CMD.FAST_CONN)
            {
                int index_conn = fastConnList.FindIndex(fc => fc.dev_path == dev_path);
                if (index_conn != -1)
                {
                    FastConnState(fastConnList[index_conn], fData);
                    fastConnList[index_conn].hidDev.ConnMode = UsbDevice.Mode.FAST_CONN;
#if LightSync
                    SyncListAdd(fastConnList[index_conn]);
#endif
                }
                return;
            }
            if (conn_index < 0 || conn_index >= fastConnList.Count)
            {
                return;
            }
            switch (fData[(int)INIT_INDEX.MASTER])
            {
                case (byte)MASTER_CMD.DRIVER_INIT:
                    InitStep(fData);
                    break;
                case (byte)MASTER_CMD.BAT:
                    AboutViewModel.Instance.Bat_Level = fData[(int)BAT_CMD_INDEX.BAT_LEVEL].ToString();
                    break;
                case (byte)MASTER_CMD.FN_OP:
                    IsFnPressed = true;
                    break;
                case (byte)MASTER_CMD.FN_ED:
                    IsFnPressed = false;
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
        /// One step of the chain: INIT_START, INFO, DEV, G24, LAYER_KEY, key memory M1 and M2 (CRC,
        /// table, macro steps), combo keys (CRC, table, steps), MB, MT, ME (CRC, table, steps), MC,
        /// INIT_END.
        /// </summary>
        private void InitStep(byte[] fData)
        {
            int at = (int)INIT_INDEX.INIT_DATA;
            switch ((INIT_CMD)fData[(int)INIT_INDEX.INIT_MODE])
            {
                case INIT_CMD.INIT_START:
                    SendInitCmd(INIT_CMD.INFO_INIT);
                    break;
                case INIT_CMD.INFO_INIT:
                    DevInfo(fData, at);
                    SendInitCmd(INIT_CMD.DEV_INIT);
                    break;
                case INIT_CMD.DEV_INIT:
                    if (InitReply.Collect(initBuf, fData))
                    {
                        devCfg = InitReply.Read<DevCfg>(initBuf, 0);
                        OnPropertyChanged("MixEnterEntire");
                        OnPropertyChanged("MC_Sync");
                        SendInitCmd(INIT_CMD.G24_INIT);
                    }
                    break;
                case INIT_CMD.G24_INIT:
                    if (InitReply.Collect(initBuf, fData))
                    {
                        g24 = InitReply.Read<G24_Config>(initBuf, 0);
                        SendInitCmd(INIT_CMD.LAYER_KEY_INIT);
                    }
                    break;
                case INIT_CMD.LAYER_KEY_INIT:
                    if (InitReply.Collect(initBuf, fData))
                    {
                        layer_key = InitReply.ToLayerKeys(initBuf);
                        SendInitCmd(INIT_CMD.KEY_M1_CRC_INIT);
                    }
                    break;
                case INIT_CMD.KEY_M1_CRC_INIT:
                    kmp1Ready = LoadFactoryBin(MEM_NUM.KEY_M1, BitConverter.ToUInt32(fData, at));
                    SendInitCmd(kmp1Ready ? INIT_CMD.KEY_M1_INIT : INIT_CMD.KEY_M2_CRC_INIT);
                    break;
                case INIT_CMD.KEY_M1_INIT:
                    if (InitReply.Collect(initBuf, fData))
                    {
                        fullKeyProgM1 = InitReply.ToFullKeyProg(initBuf);
                        SendInitCmd(fullKeyProgM1.allStep > 0 ? INIT_CMD.KEY_M1_SEQ_INIT : INIT_CMD.KEY_M2_CRC_INIT);
                    }
                    break;
                case INIT_CMD.KEY_M1_SEQ_INIT:
                    InitReply.ToKeySeq(fullKeyProgM1, fData);
                    if (LastPack(fData))
                    {
                        SendInitCmd(INIT_CMD.KEY_M2_CRC_INIT);
                    }
                    break;
                case INIT_CMD.KEY_M2_CRC_INIT:
                    kmp2Ready = LoadFactoryBin(MEM_NUM.KEY_M2, BitConverter.ToUInt32(fData, at));
                    SendInitCmd(kmp2Ready ? INIT_CMD.KEY_M2_INIT : INIT_CMD.CBK_M1_CRC_INIT);
                    break;
                case INIT_CMD.KEY_M2_INIT:
                    if (InitReply.Collect(initBuf, fData))
                    {
                        fullKeyProgM2 = InitReply.ToFullKeyProg(initBuf);
                        SendInitCmd(fullKeyProgM2.allStep > 0 ? INIT_CMD.KEY_M2_SEQ_INIT : INIT_CMD.CBK_M1_CRC_INIT);
                    }
                    break;
                case INIT_CMD.KEY_M2_SEQ_INIT:
                    InitReply.ToKeySeq(fullKeyProgM2, fData);
                    if (LastPack(fData))
                    {
                        SendInitCmd(INIT_CMD.CBK_M1_CRC_INIT);
                    }
                    break;
                case INIT_CMD.CBK_M1_CRC_INIT:
                    cbkReady = LoadFactoryBin(MEM_NUM.CBK_M1, BitConverter.ToUInt32(fData, at));
                    SendInitCmd(cbkReady ? INIT_CMD.CBK_M1_INIT : INIT_CMD.MB_INIT);
                    break;
                case INIT_CMD.CBK_M1_INIT:
                    if (InitReply.Collect(initBuf, fData))
                    {
                        cbkProg = InitReply.ToComboKeyProg(initBuf);
                        SendInitCmd(cbkProg.allStep > 0 ? INIT_CMD.CBK_M1_SEQ_INIT : INIT_CMD.MB_INIT);
                    }
                    break;
                case INIT_CMD.CBK_M1_SEQ_INIT:
                    if (LastPack(fData))
                    {
                        SendInitCmd(INIT_CMD.MB_INIT);
                    }
                    break;
                case INIT_CMD.MB_INIT:
                    if (InitReply.Collect(initBuf, fData))
                    {
                        mixButtom = InitReply.Read<MixButtom>(initBuf, 0);
                        OnPropertyChanged("MB_Mode");
                        SendInitCmd(INIT_CMD.MT_INIT);
                    }
                    break;
                case INIT_CMD.MT_INIT:
                    if (InitReply.Collect(initBuf, fData))
                    {
                        mixTop = InitReply.ToMixTop(initBuf);
                        SendInitCmd(INIT_CMD.ME_CRC_INIT);
                    }
                    break;
                case INIT_CMD.ME_CRC_INIT:
                    meReady = LoadFactoryBin(MEM_NUM.ME_M1, BitConverter.ToUInt32(fData, at));
                    SendInitCmd(INIT_CMD.MC_INIT);
                    break;
                case INIT_CMD.MC_INIT:
                    if (InitReply.Collect(initBuf, fData))
                    {
                        mixCircle = InitReply.Read<MixCircle>(initBuf, 0);
                        OnPropertyChanged("MC_Mode");
                        SendInitCmd(INIT_CMD.INIT_END);
                    }
                    break;
                case INIT_CMD.INIT_END:
                    InitEnd();
                    break;
            }
        }

        private static bool LastPack(byte[] fData)
        {
            return BitConverter.ToUInt16(fData, (int)SEQ_INDEX.ALL_PACK_CNT) == BitConverter.ToUInt16(fData, (int)SEQ_INDEX.CUR_PACK_NUM);
        }

        /// <summary>
        /// INFO reply: the serial number (DI_SERIAL_NUM) names the device's cache folder and is its
        /// id; then the ROM version (DI_ROM_VER). Offsets count from the payload. The EQ gains are read
        /// from that folder; when its file is missing, the default gains are made and written there.
        /// </summary>
        private void DevInfo(byte[] fData, int at)
        {
            int sn = at + (int)DEV_INFO_CMD_INDEX.DI_SERIAL_NUM - 2;
            int ver = at + (int)DEV_INFO_CMD_INDEX.DI_ROM_VER - 2;
            string serial = BitConverter.ToUInt32(fData, sn).ToString("X8");
            FactoryPath_LT67 = MainWindowViewModel.Instance.mainFolderPath + "\\" + serial + "\\KeyProgMemory";
            RomVer = "v" + fData[ver] + "." + fData[ver + 1] + "." + fData[ver + 2] + "." + fData[ver + 3];
            if (!BinFileToEqGain(FactoryPath_LT67 + @"\EqGain.bin"))
            {
                EqGainSave();
            }
        }

        /// <summary>
        /// Stores each table read from the device in its cache and sends the cache's CRC back, picks
        /// the key memory in use, and leaves INIT.
        /// </summary>
        private void InitEnd()
        {
            if (kmp1Ready)
            {
                MemToBinFile(MEM_NUM.KEY_M1, false, null);
                SendMasterCmd(MASTER_CMD.KEY_M1_CRC, 0x00, ChecksumTools.Crc32.BinCrcToOCrc(FactoryPath_LT67 + @"\KeyM1.bin"));
                kmp1Ready = false;
            }
            if (kmp2Ready)
            {
                MemToBinFile(MEM_NUM.KEY_M2, false, null);
                SendMasterCmd(MASTER_CMD.KEY_M2_CRC, 0x01, ChecksumTools.Crc32.BinCrcToOCrc(FactoryPath_LT67 + @"\KeyM2.bin"));
                kmp2Ready = false;
            }
            if (cbkReady)
            {
                MemToBinFile(MEM_NUM.CBK_M1, false, null);
                SendMasterCmd(MASTER_CMD.CBK_CRC, 0x00, ChecksumTools.Crc32.BinCrcToOCrc(FactoryPath_LT67 + @"\KeyCbkM1.bin"));
                cbkReady = false;
            }
            fullKeyProg = (devCfg.keyMemNum == 1) ? fullKeyProgM2 : fullKeyProgM1;
            IsLoading = false;
            fastConnList[conn_index].hidDev.ConnMode = UsbDevice.Mode.NORMAL;
            if (MainWindowViewModel.Instance.EnabledLevel < 0)
            {
                MainWindowViewModel.Instance.EnabledLevel++;
            }
        }
    }
}
