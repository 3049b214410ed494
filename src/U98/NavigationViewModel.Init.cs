using System;
using System.Linq;

namespace RenraDex.Keyboard.U98
{
    public partial class NavigationViewModel
    {
        /// <summary>
        /// Handles the device's reports: 02 fast-connect state, 10 the device info (serial and ROM
        /// version, DEV_INFO_CMD_INDEX), and on the command channel the init replies (fData[1] =
        /// DRIVER_INIT, fData[2] = INIT_CMD) and the Fn events.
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
            if (fData[(int)INIT_INDEX.PACK_HEAD] == (byte)HEAD_CMD.FAST_INFO)
            {
                // The key-memory cache folder is named by the device's serial number.
                int sn = (int)DEV_INFO_CMD_INDEX.DI_SERIAL_NUM, rv = (int)DEV_INFO_CMD_INDEX.DI_ROM_VER;
                _selectIni = MainWindowViewModel.Instance.mainFolderPath + "\\" + fData[sn + 3] + fData[sn + 2] + fData[sn + 1] + fData[sn] + "\\KeyProgMemory\\";
                RomVer = "v" + fData[rv] + "." + fData[rv + 1] + "." + fData[rv + 2] + "." + fData[rv + 3];
                if (!BinFileToEqGain(_selectIni + ObfuscatorRuntime.HiddenStrings.Get(105836)))
                {
                    EqGainSave();
                }
                SendInitCmd(INIT_CMD.DEV_INIT);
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
        /// One step of the init chain: INIT_START → INFO_INIT (answered by the device-info report) →
        /// DEV_INIT → LIGHT_INIT → LAYER_KEY_INIT → G24_INIT → KEY M1, M2 and CBK CRC → MB_INIT →
        /// MT_INIT → ME CRC → MC_INIT → INDICATOR_INIT → INIT_END. A key, combo or ME table whose
        /// cache CRC matches the device's is loaded from the cache (CheckLocalBinFile).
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
                case INIT_CMD.DEV_INIT:
                    if (InitReply.Collect(macro_all_data, data))
                    {
                        devCfg = InitReply.Read<DevCfg>(macro_all_data, 0);
                        SendInitCmd(INIT_CMD.LIGHT_INIT);
                    }
                    break;
                case INIT_CMD.LIGHT_INIT:
                    if (InitReply.Collect(macro_all_data, data))
                    {
                        lightCfg = InitReply.Read<LightCfg>(macro_all_data, 0);
                        SendInitCmd(INIT_CMD.LAYER_KEY_INIT);
                    }
                    break;
                case INIT_CMD.LAYER_KEY_INIT:
                    if (InitReply.Collect(macro_all_data, data))
                    {
                        layer_key = InitReply.ToLayerKeys(macro_all_data);
                        SendInitCmd(INIT_CMD.G24_INIT);
                    }
                    break;
                case INIT_CMD.G24_INIT:
                    if (InitReply.Collect(macro_all_data, data))
                    {
                        g24 = InitReply.Read<G24_Config>(macro_all_data, 0);
                        SendInitCmd(INIT_CMD.KEY_M1_CRC_INIT);
                    }
                    break;
                case INIT_CMD.KEY_M1_CRC_INIT:
                    CheckLocalBinFile(MEM_NUM.KEY_M1, BitConverter.ToUInt32(fData, at));
                    SendInitCmd(INIT_CMD.KEY_M2_CRC_INIT);
                    break;
                case INIT_CMD.KEY_M2_CRC_INIT:
                    CheckLocalBinFile(MEM_NUM.KEY_M2, BitConverter.ToUInt32(fData, at));
                    SendInitCmd(INIT_CMD.CBK_M1_CRC_INIT);
                    break;
                case INIT_CMD.CBK_M1_CRC_INIT:
                    CheckLocalBinFile(MEM_NUM.CBK_M1, BitConverter.ToUInt32(fData, at));
                    SendInitCmd(INIT_CMD.MB_INIT);
                    break;
                case INIT_CMD.MB_INIT:
                    if (InitReply.Collect(macro_all_data, data))
                    {
                        mixButtom = InitReply.Read<MixButtom>(macro_all_data, 0);
                        SendInitCmd(INIT_CMD.MT_INIT);
                    }
                    break;
                case INIT_CMD.MT_INIT:
                    if (InitReply.Collect(macro_all_data, data))
                    {
                        mixTop = InitReply.ToMixTop(macro_all_data);
                        SendInitCmd(INIT_CMD.ME_CRC_INIT);
                    }
                    break;
                case INIT_CMD.ME_CRC_INIT:
                    CheckLocalBinFile(MEM_NUM.ME_M1, BitConverter.ToUInt32(fData, at));
                    SendInitCmd(INIT_CMD.MC_INIT);
                    break;
                case INIT_CMD.MC_INIT:
                    if (InitReply.Collect(macro_all_data, data))
                    {
                        mixCircle = InitReply.Read<MixCircle>(macro_all_data, 0);
                        SendInitCmd(INIT_CMD.INDICATOR_INIT);
                    }
                    break;
                case INIT_CMD.INDICATOR_INIT:
                    if (InitReply.Collect(macro_all_data, data))
                    {
                        indicator = InitReply.Read<indicator_t>(macro_all_data, 0);
                        SendInitCmd(INIT_CMD.INIT_END);
                    }
                    break;
                case INIT_CMD.INIT_END:
                    // The key memory in use (keyMemNum 0 or 1) picks the table the pages edit.
                    fullKeyProg = (devCfg.keyMemNum == 1) ? fullKeyProgM2 : fullKeyProgM1;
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
