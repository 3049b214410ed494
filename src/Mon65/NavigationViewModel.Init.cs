using System;
using System.IO;
using System.Linq;

namespace RenraDex.Keyboard.Mon65
{
    public partial class NavigationViewModel
    {
        /// <summary>
        /// Handles the device's reports: 02 fast-connect state; on the command channel the init
        /// replies (fData[1] = DRIVER_INIT, fData[2] = INIT_CMD), the battery level and the Fn events.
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
            if (conn_index < 0 || conn_index >= fastConnList.Count)
            {
                return;
            }
            switch (fData[(int)INIT_INDEX.MASTER])
            {
                case (byte)MASTER_CMD.DRIVER_INIT:
                    InitStep(fData[(int)INIT_INDEX.INIT_MODE], data);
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
        /// One step of the init chain: INIT_START → DEV_INFO → DEV_INIT → LAYER_KEY_INIT → M1 CRC →
        /// M2 CRC → MB_INIT → MT_INIT → ME CRC → MC_INIT → INIT_END. A key or ME table whose cache
        /// CRC matches the device's is loaded from the cache (BinFileToMem returns false).
        /// </summary>
        private void InitStep(byte step, byte[] data)
        {
            byte[] fData = data.Skip(1).ToArray();
            int at = (int)INIT_INDEX.INIT_DATA;
            switch ((INIT_CMD)step)
            {
                case INIT_CMD.INIT_START:
                    SendInitCmd(INIT_CMD.DEV_INFO);
                    break;
                case INIT_CMD.DEV_INFO:
                    string mac = fData[at + 3].ToString() + fData[at + 2].ToString() + fData[at + 1].ToString() + fData[at].ToString();
                    PMPath = MainWindowViewModel.Instance.mainFolderPath + "\\" + mac + "\\KeyProgMemory\\";
                    RomVer = "v" + fData[at + 6] + "." + fData[at + 7] + "." + fData[at + 8] + "." + fData[at + 9];
                    SendInitCmd(INIT_CMD.DEV_INIT);
                    break;
                case INIT_CMD.DEV_INIT:
                    if (InitReply.Collect(tempbuf, data))
                    {
                        devCfg = InitReply.Read<DevCfg>(tempbuf, 0);
                        isCfgLoaded = true;
                        OnPropertyChanged("MixEnterEntire");
                        OnPropertyChanged("MC_Sync");
                        OnPropertyChanged("DevMode");
                        SendInitCmd(INIT_CMD.LAYER_KEY_INIT);
                    }
                    break;
                case INIT_CMD.LAYER_KEY_INIT:
                    if (InitReply.Collect(tempbuf, data))
                    {
                        layer_key = InitReply.ToLayerKeys(tempbuf);
                        SendInitCmd(INIT_CMD.KEY_M1_CRC_INIT);
                    }
                    break;
                case INIT_CMD.KEY_M1_CRC_INIT:
                    BinFileToMem(MEM_NUM.KEY_M1, BitConverter.ToUInt32(fData, at));
                    SendInitCmd(INIT_CMD.KEY_M2_CRC_INIT);
                    break;
                case INIT_CMD.KEY_M2_CRC_INIT:
                    BinFileToMem(MEM_NUM.KEY_M2, BitConverter.ToUInt32(fData, at));
                    SendInitCmd(INIT_CMD.MB_INIT);
                    break;
                case INIT_CMD.MB_INIT:
                    if (InitReply.Collect(tempbuf, data))
                    {
                        mixButtom = InitReply.Read<MixButtom>(tempbuf, 0);
                        FastConn fc = fastConnList[conn_index];
                        fc.mb_mode = mixButtom.mode;
                        fc.eq_stream_speed = mixButtom.eq.stream_speed;
                        fc.eq_spec_style = mixButtom.eq.spec_speed;
                        fc.spec_count = mixButtom.eq.spec_count;
                        fc.main_gain = mixButtom.eq.main_gain;
                        fc.spec_gain = new sbyte[] { mixButtom.eq.spec_gain1, mixButtom.eq.spec_gain2, mixButtom.eq.spec_gain3, mixButtom.eq.spec_gain4, mixButtom.eq.spec_gain5, mixButtom.eq.spec_gain6 };
                        OnPropertyChanged("MB_Mode");
                        SendInitCmd(INIT_CMD.MT_INIT);
                    }
                    break;
                case INIT_CMD.MT_INIT:
                    if (InitReply.Collect(tempbuf, data))
                    {
                        mixTop = InitReply.ToMixTop(tempbuf);
                        SendInitCmd(INIT_CMD.ME_CRC_INIT);
                    }
                    break;
                case INIT_CMD.ME_CRC_INIT:
                    BinFileToMem(MEM_NUM.ME_M1, BitConverter.ToUInt32(fData, at));
                    SendInitCmd(INIT_CMD.MC_INIT);
                    break;
                case INIT_CMD.MC_INIT:
                    if (InitReply.Collect(tempbuf, data))
                    {
                        mixCircle = InitReply.Read<MixCircle>(tempbuf, 0);
                        OnPropertyChanged("MC_Mode");
                        SendInitCmd(INIT_CMD.INIT_END);
                    }
                    break;
                case INIT_CMD.INIT_END:
                    // The key memory in use (keyMemNum 0 or 1) picks the table the pages edit.
                    fullKeyProg = (devCfg.keyMemNum == 1) ? fullKeyProgM2 : fullKeyProgM1;
                    isDataReady = true;
                    IsLoading = false;
                    fastConnList[conn_index].hidDev.ConnMode = USBLib.UsbDevice.Mode.NORMAL;
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    {
                        MainWindowViewModel.Instance.EnabledLevel++;
                    }
                    break;
            }
        }
    }
}
