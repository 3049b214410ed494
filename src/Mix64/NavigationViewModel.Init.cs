using System;
using System.Linq;

namespace RenraDex.Keyboard.Mix64
{
    /// <summary>
    /// Mix64's replies: 02 fast-connect state, and on the command channel the init replies (fData[1] = 0,
    /// fData[2] = INIT_CMD), the battery level and the Fn events.
    /// </summary>
    public partial class NavigationViewModel
    {
        private byte[] seqBuf = new byte[64 * 384];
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
                    fastConnList[index_conn].hidDev.ConnMode = USBLib.UsbDevice.Mode.FAST_CONN;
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
                    InitStep(fData[(int)INIT_INDEX.INIT_MODE], data);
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
        /// The fast-connect reply (FAST_CONN_CMD_INDEX) tells the EQ engine the device's mode, MB mode and EQ settings.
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
        /// One step of the init chain: INIT_START → INFO_INIT → G24_INIT → DEV_INIT → LAYER_KEY_INIT → M1 (CRC,
        /// table, steps) → M2 → CBK (CRC, table, steps) → MB_INIT → MT_INIT → ME (CRC, table, steps) → MC_INIT →
        /// INIT_END. A memory whose cache matches the device's CRC is loaded from the cache (CheckMemCfgChanged) instead.
        /// </summary>
        private void InitStep(byte step, byte[] data)
        {
            byte[] fData = data.Skip(1).ToArray();
            int at = (int)INIT_INDEX.INIT_DATA;
            switch ((INIT_CMD)step)
            {
                case INIT_CMD.INIT_START:
                    SEND_INIT_CMD(INIT_CMD.INFO_INIT);
                    break;
                case INIT_CMD.INFO_INIT:
                    // Serial number (six bytes) and ROM version (four); the serial names the cache folder.
                    defaultDirectory = MainWindowViewModel.Instance.mainFolderPath + "\\" + BitConverter.ToString(fData, at, 6).Replace("-", "") + "\\KeyProgMemory\\";
                    RomVer = fData[at + 6] + "." + fData[at + 7] + "." + fData[at + 8] + "." + fData[at + 9];
                    SEND_INIT_CMD(INIT_CMD.G24_INIT);
                    break;
                case INIT_CMD.G24_INIT:
                    if (InitReply.Collect(keyboard64_Dat, data))
                    {
                        g24 = InitReply.Read<G24_Config>(keyboard64_Dat, 0);
                        SEND_INIT_CMD(INIT_CMD.DEV_INIT);
                    }
                    break;
                case INIT_CMD.DEV_INIT:
                    if (InitReply.Collect(keyboard64_Dat, data))
                    {
                        devCfg = InitReply.Read<DevCfg>(keyboard64_Dat, 0);
                        OnPropertyChanged("Bright");
                        OnPropertyChanged("KeyDelay");
                        SEND_INIT_CMD(INIT_CMD.LAYER_KEY_INIT);
                    }
                    break;
                case INIT_CMD.LAYER_KEY_INIT:
                    if (InitReply.Collect(keyboard64_Dat, data))
                    {
                        layer_key = InitReply.ToLayerKeys(keyboard64_Dat);
                        SEND_INIT_CMD(INIT_CMD.KEY_M1_CRC_INIT);
                    }
                    break;
                case INIT_CMD.KEY_M1_CRC_INIT:
                    kmp1Ready = CheckMemCfgChanged(MEM_NUM.KEY_M1, BitConverter.ToUInt32(fData, at));
                    SEND_INIT_CMD(kmp1Ready ? INIT_CMD.KEY_M1_INIT : INIT_CMD.KEY_M2_CRC_INIT);
                    break;
                case INIT_CMD.KEY_M1_INIT:
                    if (InitReply.Collect(keyboard64_Dat, data))
                    {
                        fullKeyProgM1 = InitReply.ToFullKeyProg(keyboard64_Dat);
                        SEND_INIT_CMD(fullKeyProgM1.allStep > 0 ? INIT_CMD.KEY_M1_SEQ_INIT : INIT_CMD.KEY_M2_CRC_INIT);
                    }
                    break;
                case INIT_CMD.KEY_M1_SEQ_INIT:
                    if (InitReply.Collect(seqBuf, data))
                    {
                        InitReply.ToKeySeq(fullKeyProgM1, seqBuf);
                        SEND_INIT_CMD(INIT_CMD.KEY_M2_CRC_INIT);
                    }
                    break;
                case INIT_CMD.KEY_M2_CRC_INIT:
                    kmp2Ready = CheckMemCfgChanged(MEM_NUM.KEY_M2, BitConverter.ToUInt32(fData, at));
                    SEND_INIT_CMD(kmp2Ready ? INIT_CMD.KEY_M2_INIT : INIT_CMD.CBK_M1_CRC_INIT);
                    break;
                case INIT_CMD.KEY_M2_INIT:
                    if (InitReply.Collect(keyboard64_Dat, data))
                    {
                        fullKeyProgM2 = InitReply.ToFullKeyProg(keyboard64_Dat);
                        SEND_INIT_CMD(fullKeyProgM2.allStep > 0 ? INIT_CMD.KEY_M2_SEQ_INIT : INIT_CMD.CBK_M1_CRC_INIT);
                    }
                    break;
                case INIT_CMD.KEY_M2_SEQ_INIT:
                    if (InitReply.Collect(seqBuf, data))
                    {
                        InitReply.ToKeySeq(fullKeyProgM2, seqBuf);
                        SEND_INIT_CMD(INIT_CMD.CBK_M1_CRC_INIT);
                    }
                    break;
                case INIT_CMD.CBK_M1_CRC_INIT:
                    cbkReady = CheckMemCfgChanged(MEM_NUM.CBK_M1, BitConverter.ToUInt32(fData, at));
                    SEND_INIT_CMD(cbkReady ? INIT_CMD.CBK_M1_INIT : INIT_CMD.MB_INIT);
                    break;
                case INIT_CMD.CBK_M1_INIT:
                    if (InitReply.Collect(keyboard64_Dat, data))
                    {
                        cbkProg = InitReply.ToComboKeyProg(keyboard64_Dat);
                        SEND_INIT_CMD(cbkProg.allStep > 0 ? INIT_CMD.CBK_M1_SEQ_INIT : INIT_CMD.MB_INIT);
                    }
                    break;
                case INIT_CMD.CBK_M1_SEQ_INIT:
                    if (InitReply.Collect(seqBuf, data))
                    {
                        InitReply.ToComboSeq(cbkProg, seqBuf);
                        SEND_INIT_CMD(INIT_CMD.MB_INIT);
                    }
                    break;
                case INIT_CMD.MB_INIT:
                    if (InitReply.Collect(keyboard64_Dat, data))
                    {
                        mixButtom = InitReply.Read<MixButtom>(keyboard64_Dat, 0);
                        // The EQ engine reads the connection's copy.
                        FastConn fc = fastConnList[conn_index];
                        fc.mb_mode = mixButtom.mode;
                        fc.eq_stream_speed = mixButtom.eq.stream_speed;
                        fc.eq_spec_style = mixButtom.eq.spec_speed;
                        fc.spec_count = mixButtom.eq.spec_count;
                        fc.main_gain = mixButtom.eq.main_gain;
                        fc.spec_gain = new sbyte[] { mixButtom.eq.spec_gain1, mixButtom.eq.spec_gain2, mixButtom.eq.spec_gain3, mixButtom.eq.spec_gain4, mixButtom.eq.spec_gain5, mixButtom.eq.spec_gain6 };
                        OnPropertyChanged("MB_Mode");
                        SEND_INIT_CMD(INIT_CMD.MT_INIT);
                    }
                    break;
                case INIT_CMD.MT_INIT:
                    if (InitReply.Collect(keyboard64_Dat, data))
                    {
                        mixTop = InitReply.ToMixTop(keyboard64_Dat);
                        SEND_INIT_CMD(INIT_CMD.ME_CRC_INIT);
                    }
                    break;
                case INIT_CMD.ME_CRC_INIT:
                    meReady = CheckMemCfgChanged(MEM_NUM.ME_M1, BitConverter.ToUInt32(fData, at));
                    SEND_INIT_CMD(meReady ? INIT_CMD.ME_INIT : INIT_CMD.MC_INIT);
                    break;
                case INIT_CMD.ME_INIT:
                    if (InitReply.Collect(keyboard64_Dat, data))
                    {
                        mixEnter = InitReply.ToMixEnter(keyboard64_Dat);
                        SEND_INIT_CMD(mixEnter.allStep > 0 ? INIT_CMD.ME_SEQ_INIT : INIT_CMD.MC_INIT);
                    }
                    break;
                case INIT_CMD.ME_SEQ_INIT:
                    if (InitReply.Collect(seqBuf, data))
                    {
                        InitReply.ToMeSeq(mixEnter, seqBuf);
                        SEND_INIT_CMD(INIT_CMD.MC_INIT);
                    }
                    break;
                case INIT_CMD.MC_INIT:
                    if (InitReply.Collect(keyboard64_Dat, data))
                    {
                        mixCircle = InitReply.Read<MixCircle>(keyboard64_Dat, 0);
                        OnPropertyChanged("MC_Mode");
                        SEND_INIT_CMD(INIT_CMD.INIT_END);
                    }
                    break;
                case INIT_CMD.INIT_END:
                    InitEnd();
                    break;
            }
        }

        /// <summary>
        /// Stores each memory read from the device in its cache and sends the cache's checksum, picks the key memory
        /// in use, and leaves INIT.
        /// </summary>
        private void InitEnd()
        {
            SaveRead(ref kmp1Ready, MEM_NUM.KEY_M1, MASTER_CMD.KEY_M1_CRC, 0x00, "KeyboardM1.Cfg");
            SaveRead(ref kmp2Ready, MEM_NUM.KEY_M2, MASTER_CMD.KEY_M2_CRC, 0x01, "KeyboardM2.Cfg");
            SaveRead(ref cbkReady, MEM_NUM.CBK_M1, MASTER_CMD.CBK_CRC, 0x00, "ComboKeyM1.Cfg");
            SaveRead(ref meReady, MEM_NUM.ME_M1, MASTER_CMD.ME_CRC, 0x00, "MixEnterM1.Cfg");
            fullKeyProg = (devCfg.keyMemNum == 1) ? fullKeyProgM2 : fullKeyProgM1;
            IsLoading = false;
            fastConnList[conn_index].hidDev.ConnMode = USBLib.UsbDevice.Mode.NORMAL;
            if (MainWindowViewModel.Instance.EnabledLevel < 0)
            {
                MainWindowViewModel.Instance.EnabledLevel++;
            }
        }

        /// <summary>A memory read from the device goes to its cache file (the one CheckMemCfgChanged reads), whose CRC the device keeps.</summary>
        private void SaveRead(ref bool ready, MEM_NUM num, MASTER_CMD crcCmd, byte layer, string file)
        {
            if (ready)
            {
                MemToBinFile(num, false, null);
                SEND_RW_RGB_CMD(crcCmd, layer, ChecksumTools.Crc32.BinCrcToOCrc(defaultDirectory + file));
                ready = false;
            }
        }
    }
}
