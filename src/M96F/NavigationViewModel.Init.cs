using System;
using System.IO;
using System.Linq;
using USBLib;

namespace RenraDex.Keyboard.M96F
{
    /// <summary>
    /// The device's reports and the init state machine that OPEN starts (InitCmd_Execute(INIT_START)).
    /// </summary>
    public partial class NavigationViewModel
    {
        private readonly byte[] seqBuf = new byte[0x20000];
        private bool kmp1Ready;
        private bool kmp2Ready;
        private bool meReady;
        private bool cbkReady;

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
        /// One step of the init chain: INIT_START → INFO → G24 → DEV → LIGHT → LAYER_KEY → M1 (CRC,
        /// table, steps) → M2 → combo keys (CRC, table, steps) → MB → MT → ME (CRC, table, steps) →
        /// MC → INIT_END. A table whose cache CRC matches the device's is loaded from the cache
        /// instead.
        /// </summary>
        private void InitStep(byte step, byte[] data)
        {
            byte[] fData = data.Skip(1).ToArray();
            int at = (int)INIT_INDEX.INIT_DATA;
            switch ((INIT_CMD)step)
            {
                case INIT_CMD.INIT_START:
                    InitCmd_Execute(INIT_CMD.INFO_INIT);
                    break;
                case INIT_CMD.INFO_INIT:
                    DevInfo(fData, at);
                    InitCmd_Execute(INIT_CMD.G24_INIT);
                    break;
                case INIT_CMD.G24_INIT:
                    if (InitReply.Collect(this.data, data))
                    {
                        g24 = InitReply.Read<G24_Config>(this.data, 0);
                        InitCmd_Execute(INIT_CMD.DEV_INIT);
                    }
                    break;
                case INIT_CMD.DEV_INIT:
                    if (InitReply.Collect(this.data, data))
                    {
                        devCfg = InitReply.Read<DevCfg>(this.data, 0);
                        OnPropertyChanged(string.Empty);
                        InitCmd_Execute(INIT_CMD.LIGHT_INIT);
                    }
                    break;
                case INIT_CMD.LIGHT_INIT:
                    if (InitReply.Collect(this.data, data))
                    {
                        lightCfg = InitReply.Read<LightCfg>(this.data, 0);
                        InitCmd_Execute(INIT_CMD.LAYER_KEY_INIT);
                    }
                    break;
                case INIT_CMD.LAYER_KEY_INIT:
                    if (InitReply.Collect(this.data, data))
                    {
                        layer_key = InitReply.ToLayerKeys(this.data);
                        InitCmd_Execute(INIT_CMD.KEY_M1_CRC_INIT);
                    }
                    break;
                case INIT_CMD.KEY_M1_CRC_INIT:
                    kmp1Ready = LoadMemFromFile(MEM_NUM.KEY_M1, BitConverter.ToUInt32(fData, at));
                    InitCmd_Execute(kmp1Ready ? INIT_CMD.KEY_M1_INIT : INIT_CMD.KEY_M2_CRC_INIT);
                    break;
                case INIT_CMD.KEY_M1_INIT:
                    if (InitReply.Collect(this.data, data))
                    {
                        fullKeyProgM1 = InitReply.ToFullKeyProg(this.data);
                        InitCmd_Execute(fullKeyProgM1.allStep > 0 ? INIT_CMD.KEY_M1_SEQ_INIT : INIT_CMD.KEY_M2_CRC_INIT);
                    }
                    break;
                case INIT_CMD.KEY_M1_SEQ_INIT:
                    if (InitReply.Collect(seqBuf, data))
                    {
                        InitReply.ToKeySeq(fullKeyProgM1, seqBuf);
                        InitCmd_Execute(INIT_CMD.KEY_M2_CRC_INIT);
                    }
                    break;
                case INIT_CMD.KEY_M2_CRC_INIT:
                    kmp2Ready = LoadMemFromFile(MEM_NUM.KEY_M2, BitConverter.ToUInt32(fData, at));
                    InitCmd_Execute(kmp2Ready ? INIT_CMD.KEY_M2_INIT : INIT_CMD.CBK_M1_CRC_INIT);
                    break;
                case INIT_CMD.KEY_M2_INIT:
                    if (InitReply.Collect(this.data, data))
                    {
                        fullKeyProgM2 = InitReply.ToFullKeyProg(this.data);
                        InitCmd_Execute(fullKeyProgM2.allStep > 0 ? INIT_CMD.KEY_M2_SEQ_INIT : INIT_CMD.CBK_M1_CRC_INIT);
                    }
                    break;
                case INIT_CMD.KEY_M2_SEQ_INIT:
                    if (InitReply.Collect(seqBuf, data))
                    {
                        InitReply.ToKeySeq(fullKeyProgM2, seqBuf);
                        InitCmd_Execute(INIT_CMD.CBK_M1_CRC_INIT);
                    }
                    break;
                case INIT_CMD.CBK_M1_CRC_INIT:
                    cbkReady = LoadMemFromFile(MEM_NUM.CBK_M1, BitConverter.ToUInt32(fData, at));
                    InitCmd_Execute(cbkReady ? INIT_CMD.CBK_M1_INIT : INIT_CMD.MB_INIT);
                    break;
                case INIT_CMD.CBK_M1_INIT:
                    if (InitReply.Collect(this.data, data))
                    {
                        cbkProg = InitReply.ToComboKeyProg(this.data);
                        InitCmd_Execute(cbkProg.allStep > 0 ? INIT_CMD.CBK_M1_SEQ_INIT : INIT_CMD.MB_INIT);
                    }
                    break;
                case INIT_CMD.CBK_M1_SEQ_INIT:
                    if (InitReply.Collect(seqBuf, data))
                    {
                        InitReply.ToComboSeq(cbkProg, seqBuf);
                        InitCmd_Execute(INIT_CMD.MB_INIT);
                    }
                    break;
                case INIT_CMD.MB_INIT:
                    if (InitReply.Collect(this.data, data))
                    {
                        mixButtom = InitReply.Read<MixButtom>(this.data, 0);
                        // The EQ engine and the EQ page read the connection's copy.
                        FastConn fc = fastConnList[conn_index];
                        fc.mb_mode = mixButtom.mode;
                        fc.eq_stream_speed = mixButtom.eq.stream_speed;
                        fc.eq_spec_style = mixButtom.eq.spec_speed;
                        fc.spec_count = mixButtom.eq.spec_count;
                        fc.main_gain = mixButtom.eq.main_gain;
                        fc.spec_gain = new sbyte[] { mixButtom.eq.spec_gain1, mixButtom.eq.spec_gain2, mixButtom.eq.spec_gain3, mixButtom.eq.spec_gain4, mixButtom.eq.spec_gain5, mixButtom.eq.spec_gain6 };
                        OnPropertyChanged("MB_Mode");
                        InitCmd_Execute(INIT_CMD.MT_INIT);
                    }
                    break;
                case INIT_CMD.MT_INIT:
                    if (InitReply.Collect(this.data, data))
                    {
                        mixTop = InitReply.ToMixTop(this.data);
                        InitCmd_Execute(INIT_CMD.ME_CRC_INIT);
                    }
                    break;
                case INIT_CMD.ME_CRC_INIT:
                    meReady = LoadMemFromFile(MEM_NUM.ME_M1, BitConverter.ToUInt32(fData, at));
                    InitCmd_Execute(meReady ? INIT_CMD.ME_INIT : INIT_CMD.MC_INIT);
                    break;
                case INIT_CMD.ME_INIT:
                    if (InitReply.Collect(this.data, data))
                    {
                        mixEnter = InitReply.ToMixEnter(this.data);
                        InitCmd_Execute(mixEnter.allStep > 0 ? INIT_CMD.ME_SEQ_INIT : INIT_CMD.MC_INIT);
                    }
                    break;
                case INIT_CMD.ME_SEQ_INIT:
                    if (InitReply.Collect(seqBuf, data))
                    {
                        InitReply.ToMeSeq(mixEnter, seqBuf);
                        InitCmd_Execute(INIT_CMD.MC_INIT);
                    }
                    break;
                case INIT_CMD.MC_INIT:
                    if (InitReply.Collect(this.data, data))
                    {
                        mixCircle = InitReply.Read<MixCircle>(this.data, 0);
                        OnPropertyChanged("MC_Mode");
                        InitCmd_Execute(INIT_CMD.INIT_END);
                    }
                    break;
                case INIT_CMD.INIT_END:
                    InitEnd();
                    break;
            }
        }

        /// <summary>
        /// INFO reply: the serial number names the device's cache folder; then the ROM version.
        /// </summary>
        private void DevInfo(byte[] fData, int at)
        {
            string sn = fData[at + 3].ToString() + fData[at + 2].ToString() + fData[at + 1].ToString() + fData[at].ToString();
            dirRoot = MainWindowViewModel.Instance.mainFolderPath + "\\" + sn + "\\KeyProgMemory";
            Directory.CreateDirectory(dirRoot);
            RomVer = fData[at + 6] + "." + fData[at + 7] + "." + fData[at + 8] + "." + fData[at + 9];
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
                SendConnCode(MASTER_CMD.KEY_M1_CRC, 0x00, FileUidHelper.ReadUid(dirRoot + "\\KEY_M1.dat"));
                kmp1Ready = false;
            }
            if (kmp2Ready)
            {
                MemToBinFile(MEM_NUM.KEY_M2, false, null);
                SendConnCode(MASTER_CMD.KEY_M2_CRC, 0x01, FileUidHelper.ReadUid(dirRoot + "\\KEY_M2.dat"));
                kmp2Ready = false;
            }
            if (cbkReady)
            {
                MemToBinFile(MEM_NUM.CBK_M1, false, null);
                SendConnCode(MASTER_CMD.CBK_CRC, 0x00, FileUidHelper.ReadUid(dirRoot + "\\CBK_M1.dat"));
                cbkReady = false;
            }
            if (meReady)
            {
                MemToBinFile(MEM_NUM.ME_M1, false, null);
                SendConnCode(MASTER_CMD.ME_CRC, 0x00, FileUidHelper.ReadUid(dirRoot + "\\ME_M1.dat"));
                meReady = false;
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
