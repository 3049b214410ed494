using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using RenraDex.FastConnect;
using USBLib;

namespace RenraDex.Keyboard.XKL68
{
    /// <summary>
    /// The receive side of XKL68's page (the caller, LoadedCmd, names HidRcvProc): the fast-connect
    /// report, battery and Fn, and the init chain OPEN starts with INIT_START, which fills devCfg,
    /// g24, layer_key, the key memories M1 and M2 and the combo keys (CRC, table, macro steps: a
    /// table whose CRC matches the cache in driverDir is read from the cache and not asked for),
    /// mixButtom and mixCircle from the replies and ends with INIT_END.
    /// </summary>
    public partial class NavigationViewModel
    {
        private byte[] initBuf = new byte[24576];
        private byte[] seqBuf = new byte[64 * 1024];
        private bool kmp1Ready, kmp2Ready, cbkReady;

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
#if LightSync
                    SyncListAdd(fastConnList[i]);
#endif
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

        private void InitStep(byte[] fData)
        {
            int at = (int)INIT_INDEX.INIT_DATA;
            switch ((INIT_CMD)fData[(int)INIT_INDEX.INIT_MODE])
            {
                case INIT_CMD.INIT_START:
                    SetInitCmd(INIT_CMD.INFO_INIT);
                    break;
                case INIT_CMD.INFO_INIT:
                    RomVer = InitReply.RomVersion(fData);
                    driverDir = MainWindowViewModel.Instance.mainFolderPath + "\\" + fData[at + 3] + fData[at + 2] + fData[at + 1] + fData[at] + "\\KeyProgMemory";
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
                        SetInitCmd(INIT_CMD.KEY_M1_CRC_INIT);
                    }
                    break;
                case INIT_CMD.KEY_M1_CRC_INIT:
                    kmp1Ready = UserFileToSelectedKeyProg(MEM_NUM.KEY_M1, BitConverter.ToUInt32(fData, at));
                    SetInitCmd(kmp1Ready ? INIT_CMD.KEY_M1_INIT : INIT_CMD.KEY_M2_CRC_INIT);
                    break;
                case INIT_CMD.KEY_M1_INIT:
                    if (InitReply.Collect(initBuf, fData))
                    {
                        fullKeyProgM1 = InitReply.ToFullKeyProg(initBuf);
                        SetInitCmd(fullKeyProgM1.allStep > 0 ? INIT_CMD.KEY_M1_SEQ_INIT : INIT_CMD.KEY_M2_CRC_INIT);
                    }
                    break;
                case INIT_CMD.KEY_M1_SEQ_INIT:
                    if (InitReply.Collect(seqBuf, fData))
                    {
                        InitReply.ToKeySeq(fullKeyProgM1, seqBuf);
                        SetInitCmd(INIT_CMD.KEY_M2_CRC_INIT);
                    }
                    break;
                case INIT_CMD.KEY_M2_CRC_INIT:
                    kmp2Ready = UserFileToSelectedKeyProg(MEM_NUM.KEY_M2, BitConverter.ToUInt32(fData, at));
                    SetInitCmd(kmp2Ready ? INIT_CMD.KEY_M2_INIT : INIT_CMD.CBK_M1_CRC_INIT);
                    break;
                case INIT_CMD.KEY_M2_INIT:
                    if (InitReply.Collect(initBuf, fData))
                    {
                        fullKeyProgM2 = InitReply.ToFullKeyProg(initBuf);
                        SetInitCmd(fullKeyProgM2.allStep > 0 ? INIT_CMD.KEY_M2_SEQ_INIT : INIT_CMD.CBK_M1_CRC_INIT);
                    }
                    break;
                case INIT_CMD.KEY_M2_SEQ_INIT:
                    if (InitReply.Collect(seqBuf, fData))
                    {
                        InitReply.ToKeySeq(fullKeyProgM2, seqBuf);
                        SetInitCmd(INIT_CMD.CBK_M1_CRC_INIT);
                    }
                    break;
                case INIT_CMD.CBK_M1_CRC_INIT:
                    cbkReady = UserFileToSelectedKeyProg(MEM_NUM.CBK_M1, BitConverter.ToUInt32(fData, at));
                    SetInitCmd(cbkReady ? INIT_CMD.CBK_M1_INIT : INIT_CMD.MB_INIT);
                    break;
                case INIT_CMD.CBK_M1_INIT:
                    if (InitReply.Collect(initBuf, fData))
                    {
                        cbkProg = InitReply.ToComboKeyProg(initBuf);
                        SetInitCmd(cbkProg.allStep > 0 ? INIT_CMD.CBK_M1_SEQ_INIT : INIT_CMD.MB_INIT);
                    }
                    break;
                case INIT_CMD.CBK_M1_SEQ_INIT:
                    if (InitReply.Collect(seqBuf, fData))
                    {
                        InitReply.ToCbkSeq(cbkProg, seqBuf);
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
                    // Each table read from the device goes to its cache, and the cache's CRC back.
                    if (kmp1Ready)
                    {
                        MemToBinFile(MEM_NUM.KEY_M1, false, null);
                        MacroWriteCmd(MASTER_CMD.KEY_M1_CRC, 0x00, Driver_Save.getHashFromFile(driverDir + UIConfig.XKEY_DRIVER_MEM_M1));
                    }
                    if (kmp2Ready)
                    {
                        MemToBinFile(MEM_NUM.KEY_M2, false, null);
                        MacroWriteCmd(MASTER_CMD.KEY_M2_CRC, 0x01, Driver_Save.getHashFromFile(driverDir + UIConfig.XKEY_DRIVER_MEM_M2));
                    }
                    if (cbkReady)
                    {
                        MemToBinFile(MEM_NUM.CBK_M1, false, null);
                        MacroWriteCmd(MASTER_CMD.CBK_CRC, 0x00, Driver_Save.getHashFromFile(driverDir + UIConfig.XKEY_DRIVER_COMBO));
                    }
                    kmp1Ready = kmp2Ready = cbkReady = false;
                    fullKeyProg = (devCfg.keyMemNum == 1) ? fullKeyProgM2 : fullKeyProgM1;
                    IsLoading = false;
                    fastConnList[conn_index].hidDev.ConnMode = UsbDevice.Mode.NORMAL;
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    {
                        MainWindowViewModel.Instance.EnabledLevel++;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Reassembly of XKL68's init replies (INIT_INDEX: 16-bit pack count at 3, 16-bit pack number
    /// at 5 counting from 1, last pack's size at 7, data from 8), the key and combo-key tables in
    /// them, and the fast-connect report.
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

        public static T[] ReadArray<T>(byte[] buf, int count, int offset = 0) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            T[] a = new T[count];
            for (int i = 0; i < count; i++)
                a[i] = Read<T>(buf, offset + i * size);
            return a;
        }

        static ModKey ToModKey(ModeKeyStruct m) => new ModKey { type = m.type, keyRow = m.keyRow, keyCol = m.keyCol, mouseButton = m.mouseButton, mouseX = m.mouseX, mouseY = m.mouseY, mouseWheel = m.mouseWheel, mode = m.mode, interval = m.interval };

        static ProgKey ToProgKey(ProgKeyStruct p) => new ProgKey { step = p.step, isRoll = p.isRoll, isComboMode = p.isComboMode, rollDelay = p.rollDelay };

        /// <summary>KEY_Mx_INIT reply (FullKeyProgStruct): crc, allStep, then KeyStruct[5, 16] row by row.</summary>
        public static FullKeyProg ToFullKeyProg(byte[] buf)
        {
            FullKeyProg fkp = new FullKeyProg { allStep = BitConverter.ToUInt32(buf, 4) };
            KeyStruct[] ks = ReadArray<KeyStruct>(buf, fkp.key.Length, (int)FKP_OFFSET.INIT_STRUCT_OFFSET);
            for (int i = 0; i < ks.Length; i++)
                fkp.key[i / Total.REAL_COLUMN_SIZE, i % Total.REAL_COLUMN_SIZE] = new Key { mode = ks[i].mode, locked = ks[i].locked, media = new MediaKey { index = ks[i].media.index, data = ks[i].media.data }, mod = ToModKey(ks[i].mod), prog = ToProgKey(ks[i].prog) };
            return fkp;
        }

        /// <summary>CBK_M1_INIT reply (CBKProgStruct): crc, allStep, a spare byte, key_cnt, then CBKStruct[32].</summary>
        public static ComboKeyProg ToComboKeyProg(byte[] buf)
        {
            ComboKeyProg cbk = new ComboKeyProg { allStep = BitConverter.ToUInt16(buf, 4), key_cnt = buf[7] };
            CBKStruct[] cs = ReadArray<CBKStruct>(buf, cbk.key.Length, (int)CBKP_OFFSET.INIT_STRUCT_OFFSET);
            for (int i = 0; i < cs.Length; i++)
                cbk.key[i] = new ComboKey { index = i, is_actived = cs[i].is_actived, mode = (KEY_MODE)cs[i].mode, media = new MediaKey { index = cs[i].media.index, data = cs[i].media.data },
                    trig_key = new uint[] { cs[i].trig_key_row0, cs[i].trig_key_row1, cs[i].trig_key_row2, cs[i].trig_key_row3, cs[i].trig_key_row4 }, mod = ToModKey(cs[i].mod), prog = ToProgKey(cs[i].prog) };
            return cbk;
        }

        /// <summary>KEY_Mx_SEQ_INIT reply: the steps of every macro key (KEY_MODE.PROG), row by row.</summary>
        public static void ToKeySeq(FullKeyProg fkp, byte[] seq) => ToSteps(fkp.key.Cast<Key>().Where(k => k.mode == (byte)KEY_MODE.PROG).Select(k => k.prog), seq);

        /// <summary>CBK_M1_SEQ_INIT reply: the steps of every macro combo key, in index order.</summary>
        public static void ToCbkSeq(ComboKeyProg cbk, byte[] seq) => ToSteps(cbk.key.Where(k => k.mode == KEY_MODE.PROG).Select(k => k.prog), seq);

        /// <summary>
        /// A SEQ_INIT reply: each macro's steps in turn as SEQ_INDEX lays a step, 8 bytes: interval
        /// (4), type, column (or mouse button), row, state.
        /// </summary>
        static void ToSteps(IEnumerable<ProgKey> macros, byte[] seq)
        {
            int at = 0;
            foreach (ProgKey p in macros)
            {
                ProgKey a = new ProgKey(p.step);
                p.interval = a.interval; p.type = a.type; p.keyCol = a.keyCol; p.keyRow = a.keyRow; p.mouseButton = a.mouseButton; p.status = a.status;
                for (int m = 0; m < p.step && at + 8 <= seq.Length; m++, at += 8)
                {
                    p.interval[m] = BitConverter.ToUInt32(seq, at);
                    p.type[m] = seq[at + 4];
                    if (p.type[m] == 1)
                        p.mouseButton[m] = seq[at + 5];
                    else
                    {
                        p.keyCol[m] = seq[at + 5];
                        p.keyRow[m] = seq[at + 6];
                    }
                    p.status[m] = seq[at + 7];
                }
            }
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
