using System;
using System.Linq;
using System.Runtime.InteropServices;
using USBLib;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// The device's replies: fast-connect state (with the EQ settings the EQ engine reads), and the init chain OPEN
    /// starts (INIT_START → DEV_INIT → LIGHT_INIT → MB_INIT → MT_INIT → MC_INIT → MW_INIT → INDICATOR_INIT → INIT_END).
    /// Each step's reply comes in packs (INIT_INDEX) whose payloads are joined, then copied into the step's struct.
    /// </summary>
    public partial class NavigationViewModel
    {
        static readonly INIT_CMD[] InitChain = { INIT_CMD.INIT_START, INIT_CMD.DEV_INIT, INIT_CMD.LIGHT_INIT, INIT_CMD.MB_INIT,
            INIT_CMD.MT_INIT, INIT_CMD.MC_INIT, INIT_CMD.MW_INIT, INIT_CMD.INDICATOR_INIT, INIT_CMD.INIT_END };
        byte[] initBuf = new byte[0x1000];

        public void HidRcvProc(string dev_path, ref byte[] data)
        {
            byte[] fData = data.Skip(1).ToArray();
            if (fData[(int)INIT_INDEX.PACK_HEAD] == (byte)HEAD_CMD.FAST_CONN)
            {
                FastConn fc = fastConnList.Find(f => f.dev_path == dev_path);
                if (fc != null)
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
                        fc.spec_gain[i] = (sbyte)fData[(int)FAST_CONN_CMD_INDEX.FC_EQ_SPEC_GAIN + i];
                    fc.light_sync_state = fData[(int)FAST_CONN_CMD_INDEX.FC_LIGHT_SYNC_ACTIVE];
                    fc.hidDev.ConnMode = UsbDevice.Mode.FAST_CONN;
#if LightSync
                    SyncListAdd(fc);
#endif
                }
                return;
            }
            if (conn_index < 0 || conn_index >= fastConnList.Count || fData[(int)INIT_INDEX.MASTER] != (byte)MASTER_CMD.DRIVER_INIT)
                return;
            INIT_CMD step = (INIT_CMD)fData[(int)INIT_INDEX.INIT_MODE];
            if (!InitPack(fData, initBuf))
                return;
            switch (step)
            {
                case INIT_CMD.DEV_INIT: devCfg = BytesTo<DevCfg>(initBuf); break;
                case INIT_CMD.LIGHT_INIT: lightCfg = BytesTo<LightCfg>(initBuf); break;
                case INIT_CMD.MB_INIT:
                    mixButtom = BytesTo<MixButtom>(initBuf);
                    // The EQ engine and the EQ page read the connection's copy (as SK87 and M75F).
                    FastConn c = fastConnList[conn_index];
                    c.mb_mode = mixButtom.mode;
                    c.eq_stream_speed = mixButtom.eq.stream_speed;
                    c.eq_spec_style = mixButtom.eq.spec_speed;
                    c.spec_count = mixButtom.eq.spec_count;
                    c.main_gain = mixButtom.eq.main_gain;
                    c.spec_gain = new sbyte[] { mixButtom.eq.spec_gain1, mixButtom.eq.spec_gain2, mixButtom.eq.spec_gain3, mixButtom.eq.spec_gain4, mixButtom.eq.spec_gain5, mixButtom.eq.spec_gain6 };
                    break;
                case INIT_CMD.MT_INIT: mixTop = BytesTo<MixTop>(initBuf); break;
                case INIT_CMD.MC_INIT: mixCircle = BytesTo<MixCircle>(initBuf); break;
                case INIT_CMD.MW_INIT: mixWheel = BytesTo<MixWheel>(initBuf); break;
                case INIT_CMD.INDICATOR_INIT: indicator = BytesTo<indicator_t>(initBuf); break;
                case INIT_CMD.INIT_END:
                    fastConnList[conn_index].hidDev.ConnMode = UsbDevice.Mode.NORMAL;
                    IsLoading = false;
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    {
                        MainWindowViewModel.Instance.EnabledLevel++;
                    }
                    return;
            }
            int next = Array.IndexOf(InitChain, step) + 1;
            if (next > 0 && next < InitChain.Length)
                INIT_CMD_SEND(InitChain[next]);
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

        /// <summary>Copies one pack's payload to its place in buf; true when it was the last pack.</summary>
        public static bool InitPack(byte[] fData, byte[] buf)
        {
            int all = BitConverter.ToUInt16(fData, (int)INIT_INDEX.INIT_ALL_PACK_CNT);
            int cur = BitConverter.ToUInt16(fData, (int)INIT_INDEX.INIT_CUR_PACK_CNT);
            int packSize = fData.Length - (int)INIT_INDEX.INIT_DATA;
            bool last = cur + 1 >= all;
            int size = last ? fData[(int)INIT_INDEX.INIT_LAST_PACK_SIZE] : packSize;
            Array.Copy(fData, (int)INIT_INDEX.INIT_DATA, buf, cur * packSize, Math.Min(size, packSize));
            return last;
        }

        public static T BytesTo<T>(byte[] buf) where T : struct
        {
            GCHandle h = GCHandle.Alloc(buf, GCHandleType.Pinned);
            try { return Marshal.PtrToStructure<T>(h.AddrOfPinnedObject()); }
            finally { h.Free(); }
        }
    }
}
