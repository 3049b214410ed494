using System;
using System.Linq;
using System.Runtime.InteropServices;
using USBLib;

namespace RenraDex.Keyboard.XKL68
{
    /// <summary>
    /// The receive side of XKL68's page (the caller, LoadedCmd, names HidRcvProc): the fast-connect
    /// report, battery and Fn, and the init chain OPEN starts with INIT_START, which fills devCfg,
    /// g24, layer_key, mixButtom and mixCircle from the replies and ends with INIT_END.
    /// </summary>
    public partial class NavigationViewModel
    {
        private byte[] initBuf = new byte[24576];

        public void HidRcvProc(string dev_path, ref byte[] data)
        {
            byte[] fData = data.Skip(1).ToArray();
            if (fData[(int)INIT_INDEX.PACK_HEAD] == (byte)HEAD_CMD.FAST_CONN)
            {
                int i = fastConnList.FindIndex(fc => fc.dev_path == dev_path);
                if (i != -1)
                {
                    InitReply.FastConnState(fastConnList[i], fData);
                    fastConnList[i].hidDev.ConnMode = UsbDevice.Mode.FAST_CONN;
                }
                return;
            }
            if (conn_index < 0 || conn_index >= fastConnList.Count)
                return;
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

        private void InitStep(byte[] fData)
        {
            switch ((INIT_CMD)fData[(int)INIT_INDEX.INIT_MODE])
            {
                case INIT_CMD.INIT_START:
                    SetInitCmd(INIT_CMD.INFO_INIT);
                    break;
                case INIT_CMD.INFO_INIT:
                    RomVer = InitReply.RomVersion(fData);
                    SetInitCmd(INIT_CMD.DEV_INIT);
                    break;
                case INIT_CMD.DEV_INIT:
                    if (InitReply.Collect(initBuf, fData))
                    {
                        devCfg = InitReply.Read<DevCfg>(initBuf);
                        OnPropertyChanged(nameof(KeyDelay));
                        SetInitCmd(INIT_CMD.G24_INIT);
                    }
                    break;
                case INIT_CMD.G24_INIT:
                    if (InitReply.Collect(initBuf, fData))
                    {
                        g24 = InitReply.Read<G24_Config>(initBuf);
                        SetInitCmd(INIT_CMD.LAYER_KEY_INIT);
                    }
                    break;
                case INIT_CMD.LAYER_KEY_INIT:
                    if (InitReply.Collect(initBuf, fData))
                    {
                        layer_key = InitReply.ReadArray<layer_key_t>(initBuf, layer_key.Length);
                        SetInitCmd(INIT_CMD.MB_INIT);
                    }
                    break;
                case INIT_CMD.MB_INIT:
                    if (InitReply.Collect(initBuf, fData))
                    {
                        mixButtom = InitReply.Read<MixButtom>(initBuf);
                        OnPropertyChanged(nameof(MB_Mode));
                        SetInitCmd(INIT_CMD.MC_INIT);
                    }
                    break;
                case INIT_CMD.MC_INIT:
                    if (InitReply.Collect(initBuf, fData))
                    {
                        mixCircle = InitReply.Read<MixCircle>(initBuf);
                        OnPropertyChanged(nameof(MC_Mode));
                        SetInitCmd(INIT_CMD.INIT_END);
                    }
                    break;
                case INIT_CMD.INIT_END:
                    fullKeyProg = (devCfg.keyMemNum == 1) ? fullKeyProgM2 : fullKeyProgM1;
                    IsLoading = false;
                    fastConnList[conn_index].hidDev.ConnMode = UsbDevice.Mode.NORMAL;
                    break;
            }
        }
    }

    /// <summary>
    /// Reassembly of XKL68's init replies (INIT_INDEX: 16-bit pack count at 3, 16-bit pack number
    /// at 5 counting from 1, last pack's size at 7, data from 8) and the fast-connect report.
    /// </summary>
    public static class InitReply
    {
        public static bool Collect(byte[] buf, byte[] fData)
        {
            int all = BitConverter.ToUInt16(fData, (int)INIT_INDEX.INIT_ALL_PACK_CNT);
            int cur = BitConverter.ToUInt16(fData, (int)INIT_INDEX.INIT_CUR_PACK_CNT);
            int packLen = fData.Length - (int)INIT_INDEX.INIT_DATA;
            int len = (cur != all) ? packLen : fData[(int)INIT_INDEX.INIT_LAST_PACK_SIZE];
            int addr = (cur - 1) * packLen;
            if (cur < 1 || cur > all || len > packLen || addr + len > buf.Length)
                return false;
            Buffer.BlockCopy(fData, (int)INIT_INDEX.INIT_DATA, buf, addr, len);
            return cur == all;
        }

        public static T Read<T>(byte[] buf, int offset = 0) where T : struct
        {
            GCHandle h = GCHandle.Alloc(buf, GCHandleType.Pinned);
            try
            {
                return (T)Marshal.PtrToStructure(h.AddrOfPinnedObject() + offset, typeof(T));
            }
            finally
            {
                h.Free();
            }
        }

        public static T[] ReadArray<T>(byte[] buf, int count) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            T[] a = new T[count];
            for (int i = 0; i < count; i++)
                a[i] = Read<T>(buf, i * size);
            return a;
        }

        public static string RomVersion(byte[] fData)
        {
            int at = (int)INIT_INDEX.INIT_DATA + (int)DEV_INFO_CMD_INDEX.DI_ROM_VER - 2;
            return "v" + fData[at] + "." + fData[at + 1] + "." + fData[at + 2] + "." + fData[at + 3];
        }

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
                fc.spec_gain[i] = (sbyte)fData[(int)FAST_CONN_CMD_INDEX.FC_EQ_SPEC_GAIN + i];
            fc.light_sync_state = fData[(int)FAST_CONN_CMD_INDEX.FC_LIGHT_SYNC_ACTIVE];
        }
    }
}
