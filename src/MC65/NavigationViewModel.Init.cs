using System;
using System.IO;
using System.Linq;
using RenraDex.LightSync;
using USBLib;

namespace RenraDex.Keyboard.MC65
{
    public partial class NavigationViewModel
    {
        private byte[] initBuf = new byte[4096];

        /// <summary>
        /// Handles the device's reports: the fast-connect state (HEAD_CMD.FAST_CONN), and on the command
        /// channel the init replies (fData[1] = DRIVER_INIT, fData[2] = INIT_CMD).
        /// </summary>
        public void HidRcvProc(string dev_path, ref byte[] data)
        {
            byte[] fData = data.Skip(1).ToArray();
            if (fData[(int)INIT_INDEX.PACK_HEAD] == (byte)HEAD_CMD.FAST_CONN)
            {
                FastConnReply(dev_path, fData);
                return;
            }
            if (conn_index < 0 || conn_index >= fastConnList.Count || fData[(int)INIT_INDEX.MASTER] != (byte)MASTER_CMD.DRIVER_INIT)
            {
                return;
            }
            INIT_CMD next = InitStep(fData[(int)INIT_INDEX.INIT_MODE], data);
            if (next == INIT_CMD.DRIVER_SLAVE_TEST)
            {
                return;
            }
            DEVICE_INIT_CMD(next);
        }

        private void FastConnReply(string dev_path, byte[] fData)
        {
            int index_conn = fastConnList.FindIndex(fc => fc.dev_path == dev_path);
            if (index_conn != -1)
            {
                FastConnState(fastConnList[index_conn], fData);
                if (!SyncDeviceViewModel.Instance.SyncList.Any(s => s.dev_path == dev_path))
                {
                    SyncDeviceViewModel.Instance.SyncList_Add(fastConnList[index_conn]);
                }
                fastConnList[index_conn].hidDev.ConnMode = UsbDevice.Mode.FAST_CONN;
            }
        }

        /// <summary>The fast-connect reply (FAST_CONN_CMD_INDEX) hands the device's EQ settings to the EQ engine.</summary>
        public static void FastConnState(FastConn fc, byte[] fData)
        {
            fc.is_low_power = fData[(int)FAST_CONN_CMD_INDEX.FC_DEV_MODE];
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
        /// One step of the init chain: INIT_START → INFO → G24 → DEV → LAYER_KEY → the CRCs of the key,
        /// combo-key, single-key-effect and picture caches (a cache whose CRC matches is loaded) → MB →
        /// MC → INIT_END. Returns the next command, or DRIVER_SLAVE_TEST while a reply is still coming.
        /// </summary>
        public INIT_CMD InitStep(byte step, byte[] data)
        {
            byte[] fData = data.Skip(1).ToArray();
            int at = (int)INIT_INDEX.INIT_DATA;
            switch ((INIT_CMD)step)
            {
                case INIT_CMD.INIT_START:
                    return INIT_CMD.INFO_INIT;
                case INIT_CMD.INFO_INIT:
                    string mac = fData[at + 3].ToString() + fData[at + 2].ToString() + fData[at + 1].ToString() + fData[at].ToString();
                    _currentFilePath = MainWindowViewModel.Instance.mainFolderPath + "\\" + mac + "\\KeyProgMemory";
                    RomVer = "v" + fData[at + 6] + "." + fData[at + 7] + "." + fData[at + 8] + "." + fData[at + 9];
                    return INIT_CMD.G24_INIT;
                case INIT_CMD.G24_INIT:
                    if (!InitReply.Collect(initBuf, data)) break;
                    g24 = InitReply.Read<G24_Config>(initBuf, 0);
                    return INIT_CMD.DEV_INIT;
                case INIT_CMD.DEV_INIT:
                    if (!InitReply.Collect(initBuf, data)) break;
                    devCfg = InitReply.Read<DevCfg>(initBuf, 0);
                    return INIT_CMD.LAYER_KEY_INIT;
                case INIT_CMD.LAYER_KEY_INIT:
                    if (!InitReply.Collect(initBuf, data)) break;
                    layer_key = InitReply.ToLayerKeys(initBuf);
                    return INIT_CMD.KEY_M1_CRC_INIT;
                case INIT_CMD.KEY_M1_CRC_INIT:
                    BinToMemCmp_Enter(MEM_NUM.KEY_M1, BitConverter.ToUInt32(fData, at));
                    return INIT_CMD.KEY_M2_CRC_INIT;
                case INIT_CMD.KEY_M2_CRC_INIT:
                    BinToMemCmp_Enter(MEM_NUM.KEY_M2, BitConverter.ToUInt32(fData, at));
                    return INIT_CMD.CBK_M1_CRC_INIT;
                case INIT_CMD.CBK_M1_CRC_INIT:
                    BinToMemCmp_Enter(MEM_NUM.CBK_M1, BitConverter.ToUInt32(fData, at));
                    return INIT_CMD.ME_CRC_INIT;
                case INIT_CMD.ME_CRC_INIT:
                    BinToMemCmp_Enter(MEM_NUM.ME_M1, BitConverter.ToUInt32(fData, at));
                    return INIT_CMD.PIC_CRC_INIT;
                case INIT_CMD.PIC_CRC_INIT:
                    BinToMemCmp_Enter(MEM_NUM.PIC, BitConverter.ToUInt32(fData, at));
                    return INIT_CMD.MB_INIT;
                case INIT_CMD.MB_INIT:
                    if (!InitReply.Collect(initBuf, data)) break;
                    mixButtom = InitReply.Read<MixButtom>(initBuf, 0);
                    return INIT_CMD.MC_INIT;
                case INIT_CMD.MC_INIT:
                    if (!InitReply.Collect(initBuf, data)) break;
                    mixCircle = InitReply.Read<MixCircle>(initBuf, 0);
                    return INIT_CMD.INIT_END;
                case INIT_CMD.INIT_END:
                    fullKeyProg = (devCfg.keyMemNum == 1) ? fullKeyProgM2 : fullKeyProgM1;
                    IsLoading = false;
                    fastConnList[conn_index].hidDev.ConnMode = UsbDevice.Mode.NORMAL;
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    {
                        MainWindowViewModel.Instance.EnabledLevel++;
                    }
                    break;
            }
            return INIT_CMD.DRIVER_SLAVE_TEST;
        }
    }
}
