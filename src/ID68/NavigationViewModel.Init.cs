using System;
using System.IO;
using System.Linq;
using RenraDex.LightSync;

namespace RenraDex.Keyboard.ID68
{
    public partial class NavigationViewModel
    {
        byte[] Page_Buf = new byte[24 * 1024];
        byte[] seqBuf = new byte[64 * 1024];
        bool kmp1Ready, kmp2Ready, cbkReady;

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
                    SyncListAdd(fastConnList[index_conn]);
                    fastConnList[index_conn].hidDev.ConnMode = USBLib.UsbDevice.Mode.FAST_CONN;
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

        /// <summary>The light-sync page lists the connected device (Hid_Disconnected takes it off).</summary>
        void SyncListAdd(FastConn fc)
        {
            if (!SyncDeviceViewModel.Instance.SyncList.Any(s => s.dev_path == fc.dev_path))
            {
                SyncDeviceViewModel.Instance.SyncList_Add(fc);
            }
        }

        /// <summary>The fast-connect reply (FAST_CONN_CMD_INDEX): the device's mode, MB mode and EQ settings.</summary>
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
        /// One step of the init chain: INIT_START → INFO_INIT → G24_INIT → DEV_INIT → LAYER_KEY_INIT
        /// → M1 (CRC, table, steps) → M2 → combo keys (CRC, table, steps) → MB_INIT → MT_INIT →
        /// MC_INIT → INIT_END. A table whose cache CRC matches the device's is loaded from the cache
        /// (CheckAndLoadBinFile returns true when the device's copy is needed).
        /// </summary>
        private void InitStep(byte step, byte[] data)
        {
            byte[] fData = data.Skip(1).ToArray();
            int at = (int)INIT_INDEX.INIT_DATA;
            switch ((INIT_CMD)step)
            {
                case INIT_CMD.INIT_START:
                    SendInitCmd(INIT_CMD.INFO_INIT);
                    break;
                case INIT_CMD.INFO_INIT:
                    string devName = fData[at + 3].ToString() + fData[at + 2].ToString() + fData[at + 1].ToString() + fData[at].ToString();
                    _exeDir = MainWindowViewModel.Instance.mainFolderPath + "\\" + devName + "\\KeyProgMemory";
                    Directory.CreateDirectory(_exeDir);
                    RomVer = "v" + fData[at + 6] + "." + fData[at + 7] + "." + fData[at + 8] + "." + fData[at + 9];
                    if (!BinFileToEqGain(_exeDir + @"\eqgain.bin"))
                    {
                        EqGainSave();
                    }
                    SendInitCmd(INIT_CMD.G24_INIT);
                    break;
                case INIT_CMD.G24_INIT:
                    if (InitReply.Collect(Page_Buf, data))
                    {
                        g24 = InitReply.Read<G24_Config>(Page_Buf, 0);
                        SendInitCmd(INIT_CMD.DEV_INIT);
                    }
                    break;
                case INIT_CMD.DEV_INIT:
                    if (InitReply.Collect(Page_Buf, data))
                    {
                        devCfg = InitReply.Read<DevCfg>(Page_Buf, 0);
                        OnPropertyChanged(null);
                        SendInitCmd(INIT_CMD.LAYER_KEY_INIT);
                    }
                    break;
                case INIT_CMD.LAYER_KEY_INIT:
                    if (InitReply.Collect(Page_Buf, data))
                    {
                        layer_key = InitReply.ToLayerKeys(Page_Buf);
                        SendInitCmd(INIT_CMD.KEY_M1_CRC_INIT);
                    }
                    break;
                case INIT_CMD.KEY_M1_CRC_INIT:
                    kmp1Ready = CheckAndLoadBinFile(MEM_NUM.KEY_M1, BitConverter.ToUInt32(fData, at));
                    SendInitCmd(kmp1Ready ? INIT_CMD.KEY_M1_INIT : INIT_CMD.KEY_M2_CRC_INIT);
                    break;
                case INIT_CMD.KEY_M1_INIT:
                    if (InitReply.Collect(Page_Buf, data))
                    {
                        fullKeyProgM1 = InitReply.ToFullKeyProg(Page_Buf);
                        SendInitCmd(fullKeyProgM1.allStep > 0 ? INIT_CMD.KEY_M1_SEQ_INIT : INIT_CMD.KEY_M2_CRC_INIT);
                    }
                    break;
                case INIT_CMD.KEY_M1_SEQ_INIT:
                    if (InitReply.Collect(seqBuf, data))
                    {
                        InitReply.ToKeySeq(fullKeyProgM1, seqBuf);
                        SendInitCmd(INIT_CMD.KEY_M2_CRC_INIT);
                    }
                    break;
                case INIT_CMD.KEY_M2_CRC_INIT:
                    kmp2Ready = CheckAndLoadBinFile(MEM_NUM.KEY_M2, BitConverter.ToUInt32(fData, at));
                    SendInitCmd(kmp2Ready ? INIT_CMD.KEY_M2_INIT : INIT_CMD.CBK_M1_CRC_INIT);
                    break;
                case INIT_CMD.KEY_M2_INIT:
                    if (InitReply.Collect(Page_Buf, data))
                    {
                        fullKeyProgM2 = InitReply.ToFullKeyProg(Page_Buf);
                        SendInitCmd(fullKeyProgM2.allStep > 0 ? INIT_CMD.KEY_M2_SEQ_INIT : INIT_CMD.CBK_M1_CRC_INIT);
                    }
                    break;
                case INIT_CMD.KEY_M2_SEQ_INIT:
                    if (InitReply.Collect(seqBuf, data))
                    {
                        InitReply.ToKeySeq(fullKeyProgM2, seqBuf);
                        SendInitCmd(INIT_CMD.CBK_M1_CRC_INIT);
                    }
                    break;
                case INIT_CMD.CBK_M1_CRC_INIT:
                    cbkReady = CheckAndLoadBinFile(MEM_NUM.CBK_M1, BitConverter.ToUInt32(fData, at));
                    SendInitCmd(cbkReady ? INIT_CMD.CBK_M1_INIT : INIT_CMD.MB_INIT);
                    break;
                case INIT_CMD.CBK_M1_INIT:
                    if (InitReply.Collect(Page_Buf, data))
                    {
                        cbkProg = InitReply.ToComboKeyProg(Page_Buf);
                        SendInitCmd(cbkProg.allStep > 0 ? INIT_CMD.CBK_M1_SEQ_INIT : INIT_CMD.MB_INIT);
                    }
                    break;
                case INIT_CMD.CBK_M1_SEQ_INIT:
                    if (InitReply.Collect(seqBuf, data))
                    {
                        InitReply.ToCbkSeq(cbkProg, seqBuf);
                        SendInitCmd(INIT_CMD.MB_INIT);
                    }
                    break;
                case INIT_CMD.MB_INIT:
                    if (InitReply.Collect(Page_Buf, data))
                    {
                        mixButtom = InitReply.Read<MixButtom>(Page_Buf, 0);
                        OnPropertyChanged("MB_Mode");
                        SendInitCmd(INIT_CMD.MT_INIT);
                    }
                    break;
                case INIT_CMD.MT_INIT:
                    if (InitReply.Collect(Page_Buf, data))
                    {
                        mixTop = InitReply.ToMixTop(Page_Buf);
                        SendInitCmd(INIT_CMD.MC_INIT);
                    }
                    break;
                case INIT_CMD.MC_INIT:
                    if (InitReply.Collect(Page_Buf, data))
                    {
                        mixCircle = InitReply.Read<MixCircle>(Page_Buf, 0);
                        OnPropertyChanged("MC_Mode");
                        SendInitCmd(INIT_CMD.INIT_END);
                    }
                    break;
                case INIT_CMD.INIT_END:
                    InitEnd();
                    break;
            }
        }

        /// <summary>
        /// Stores each table read from the device in its cache and sends the cache's CRC, picks the
        /// key memory in use, and leaves INIT.
        /// </summary>
        private void InitEnd()
        {
            if (kmp1Ready)
            {
                MemToBinFile(MEM_NUM.KEY_M1, false, null);
                SendMemCmd(MASTER_CMD.KEY_M1_CRC, 0x00, ChecksumTools.Crc32.BinCrcToOCrc(_exeDir + @"\PRO1.bin"));
            }
            if (kmp2Ready)
            {
                MemToBinFile(MEM_NUM.KEY_M2, false, null);
                SendMemCmd(MASTER_CMD.KEY_M2_CRC, 0x01, ChecksumTools.Crc32.BinCrcToOCrc(_exeDir + @"\PRO2.bin"));
            }
            if (cbkReady)
            {
                MemToBinFile(MEM_NUM.CBK_M1, false, null);
                SendMemCmd(MASTER_CMD.CBK_CRC, 0x00, ChecksumTools.Crc32.BinCrcToOCrc(_exeDir + @"\COMBO.bin"));
            }
            kmp1Ready = kmp2Ready = cbkReady = false;
            RefreshKeyMem();
            IsLoading = false;
            fastConnList[conn_index].hidDev.ConnMode = USBLib.UsbDevice.Mode.NORMAL;
            if (MainWindowViewModel.Instance.EnabledLevel < 0)
            {
                MainWindowViewModel.Instance.EnabledLevel++;
            }
        }
    }
}
