using System;
using System.IO;
using System.Linq;
using USBLib;

namespace RenraDex.Keyboard.Pro21
{
    /// <summary>
    /// The device's reports for the Pro21 page: the fast-connect state, and on the command channel
    /// the init chain (INIT_CMD) that fills the page's tables, the battery level, and the Fn events.
    /// </summary>
    public partial class NavigationViewModel
    {
        /// <summary>
        /// The four key memories in init order: CRC stage, table stage, step stage, cache, CRC command.
        /// </summary>
        private static readonly INIT_CMD[] KEY_CRC_INIT = { INIT_CMD.KEY_M1_CRC_INIT, INIT_CMD.KEY_M2_CRC_INIT, INIT_CMD.KEY_M3_CRC_INIT, INIT_CMD.KEY_M4_CRC_INIT };
        private static readonly INIT_CMD[] KEY_INIT = { INIT_CMD.KEY_M1_INIT, INIT_CMD.KEY_M2_INIT, INIT_CMD.KEY_M3_INIT, INIT_CMD.KEY_M4_INIT };
        private static readonly INIT_CMD[] KEY_SEQ_INIT = { INIT_CMD.KEY_M1_SEQ_INIT, INIT_CMD.KEY_M2_SEQ_INIT, INIT_CMD.KEY_M3_SEQ_INIT, INIT_CMD.KEY_M4_SEQ_INIT };
        private static readonly MASTER_CMD[] KEY_CRC = { MASTER_CMD.KEY_M1_CRC, MASTER_CMD.KEY_M2_CRC, MASTER_CMD.KEY_M3_CRC, MASTER_CMD.KEY_M4_CRC };

        /// <summary>
        /// Reassembly buffers: one table reply, and the step sequences.
        /// </summary>
        private byte[] initBuf = new byte[2048];
        private byte[] seqBuf = new byte[64 * 384];

        /// <summary>
        /// Set for each table read from the device instead of its cache (key memories 0..3, then
        /// MixEnter), so INIT_END stores it and hands the cache's CRC back to the device.
        /// </summary>
        private bool[] readFromDev = new bool[5];

        public void HidRcvProc(string dev_path, ref byte[] data)
        {
            byte[] fData = new byte[data.Length - 1];
            Array.Copy(data, 1, fData, 0, fData.Length);
            if (fData[(int)INIT_INDEX.PACK_HEAD] == (byte)HEAD_CMD.FAST_CONN)
            {
                FastConn fc = this.fastConnList.Find(f => f.dev_path == dev_path);
                if (fc != null)
                {
                    FastConnState(fc, fData);
                    fc.hidDev.ConnMode = UsbDevice.Mode.FAST_CONN;
#if LightSync
                    SyncListAdd(fc);
#endif
                }
                return;
            }
            if (this.conn_index < 0 || this.conn_index >= this.fastConnList.Count || fData[(int)INIT_INDEX.PACK_HEAD] != (byte)HEAD_CMD.MASTER_PROC)
            {
                return;
            }
            switch (fData[(int)INIT_INDEX.MASTER])
            {
                case (byte)MASTER_CMD.DRIVER_INIT:
                    InitStep((INIT_CMD)fData[(int)INIT_INDEX.INIT_MODE], data, fData);
                    break;
                case (byte)MASTER_CMD.BAT:
                    AboutViewModel.Instance.Bat_Level = fData[(int)BAT_CMD_INDEX.BAT_LEVEL].ToString();
                    break;
                case (byte)MASTER_CMD.FN_OP:
                    this.IsFnPressed = true;
                    break;
                case (byte)MASTER_CMD.FN_ED:
                    this.IsFnPressed = false;
                    break;
            }
        }

#if LightSync
        /// <summary>The light-sync page lists the keyboard once (unplugging takes it off).</summary>
        void SyncListAdd(FastConn fc)
        {
            if (!RenraDex.LightSync.SyncDeviceViewModel.Instance.SyncList.Any(s => s.dev_path == fc.dev_path))
            {
                RenraDex.LightSync.SyncDeviceViewModel.Instance.SyncList_Add(fc);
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
        /// One step of the init chain: INIT_START → DEV_INFO → DEV_INIT → LAYER_KEY_INIT → M1..M4
        /// (CRC, table, steps) → MB_INIT → MT_INIT → ME (CRC, table, steps) → MC_INIT → INIT_END. A
        /// table whose cache CRC matches the device's is loaded from the cache instead.
        /// </summary>
        private void InitStep(INIT_CMD step, byte[] data, byte[] fData)
        {
            int at = (int)INIT_INDEX.INIT_DATA;
            int m = Array.IndexOf(KEY_CRC_INIT, step);
            if (m >= 0)
            {
                this.readFromDev[m] = this.MemFromBinFile(MEM_NUM.KEY_M1 + m, BitConverter.ToUInt32(fData, at));
                this.init_cmd(this.readFromDev[m] ? KEY_INIT[m] : NextKeyMem(m));
                return;
            }
            if ((m = Array.IndexOf(KEY_INIT, step)) >= 0)
            {
                if (InitReply.Collect(this.initBuf, data))
                {
                    FullKeyProg fkp = InitReply.ToFullKeyProg(this.initBuf);
                    this.SetKeyMem(m, fkp);
                    this.init_cmd(fkp.allStep > 0 ? KEY_SEQ_INIT[m] : NextKeyMem(m));
                }
                return;
            }
            if ((m = Array.IndexOf(KEY_SEQ_INIT, step)) >= 0)
            {
                if (InitReply.Collect(this.seqBuf, data))
                {
                    InitReply.ToKeySeq(this.KeyMem(m), this.seqBuf);
                    this.init_cmd(NextKeyMem(m));
                }
                return;
            }
            switch (step)
            {
                case INIT_CMD.INIT_START:
                    this.init_cmd(INIT_CMD.DEV_INFO);
                    break;
                case INIT_CMD.DEV_INFO:
                    this.DevInfo(fData, at);
                    this.init_cmd(INIT_CMD.DEV_INIT);
                    break;
                case INIT_CMD.DEV_INIT:
                    if (InitReply.Collect(this.initBuf, data))
                    {
                        this.devCfg = InitReply.Read<DevCfg>(this.initBuf, 0);
                        this.OnPropertyChanged("KeyDelay");
                        this.OnPropertyChanged("MC_Sync");
                        this.init_cmd(INIT_CMD.LAYER_KEY_INIT);
                    }
                    break;
                case INIT_CMD.LAYER_KEY_INIT:
                    if (InitReply.Collect(this.initBuf, data))
                    {
                        this.layer_key = InitReply.ToLayerKeys(this.initBuf);
                        this.init_cmd(INIT_CMD.KEY_M1_CRC_INIT);
                    }
                    break;
                case INIT_CMD.MB_INIT:
                    if (InitReply.Collect(this.initBuf, data))
                    {
                        this.mixButtom = InitReply.Read<MixButtom>(this.initBuf, 0);
                        // The EQ engine and the EQ page read the connection's copy.
                        FastConn fc = this.fastConnList[this.conn_index];
                        fc.mb_mode = this.mixButtom.mode;
                        fc.eq_stream_speed = this.mixButtom.eq.stream_speed;
                        fc.eq_spec_style = this.mixButtom.eq.spec_speed;
                        fc.spec_count = this.mixButtom.eq.spec_count;
                        fc.main_gain = this.mixButtom.eq.main_gain;
                        fc.spec_gain = new sbyte[] { this.mixButtom.eq.spec_gain1, this.mixButtom.eq.spec_gain2, this.mixButtom.eq.spec_gain3, this.mixButtom.eq.spec_gain4, this.mixButtom.eq.spec_gain5, this.mixButtom.eq.spec_gain6 };
                        this.OnPropertyChanged("MB_Mode");
                        this.init_cmd(INIT_CMD.MT_INIT);
                    }
                    break;
                case INIT_CMD.MT_INIT:
                    if (InitReply.Collect(this.initBuf, data))
                    {
                        this.mixTop = InitReply.ToMixTop(this.initBuf);
                        this.init_cmd(INIT_CMD.ME_CRC_INIT);
                    }
                    break;
                case INIT_CMD.ME_CRC_INIT:
                    this.readFromDev[4] = this.MemFromBinFile(MEM_NUM.ME_M1, BitConverter.ToUInt32(fData, at));
                    this.init_cmd(this.readFromDev[4] ? INIT_CMD.ME_INIT : INIT_CMD.MC_INIT);
                    break;
                case INIT_CMD.ME_INIT:
                    if (InitReply.Collect(this.initBuf, data))
                    {
                        this.mixEnter = InitReply.ToMixEnter(this.initBuf);
                        this.init_cmd(this.mixEnter.allStep > 0 ? INIT_CMD.ME_SEQ_INIT : INIT_CMD.MC_INIT);
                    }
                    break;
                case INIT_CMD.ME_SEQ_INIT:
                    if (InitReply.Collect(this.seqBuf, data))
                    {
                        InitReply.ToMeSeq(this.mixEnter, this.seqBuf);
                        this.init_cmd(INIT_CMD.MC_INIT);
                    }
                    break;
                case INIT_CMD.MC_INIT:
                    if (InitReply.Collect(this.initBuf, data))
                    {
                        this.mixCircle = InitReply.Read<MixCircle>(this.initBuf, 0);
                        this.OnPropertyChanged("MC_Mode");
                        this.init_cmd(INIT_CMD.INIT_END);
                    }
                    break;
                case INIT_CMD.INIT_END:
                    this.InitEnd();
                    break;
            }
        }

        private static INIT_CMD NextKeyMem(int m)
        {
            return m < 3 ? KEY_CRC_INIT[m + 1] : INIT_CMD.MB_INIT;
        }

        private FullKeyProg KeyMem(int m)
        {
            switch (m)
            {
                case 0: return this.fullKeyProgM1;
                case 1: return this.fullKeyProgM2;
                case 2: return this.fullKeyProgM3;
                default: return this.fullKeyProgM4;
            }
        }

        private void SetKeyMem(int m, FullKeyProg fkp)
        {
            switch (m)
            {
                case 0: this.fullKeyProgM1 = fkp; break;
                case 1: this.fullKeyProgM2 = fkp; break;
                case 2: this.fullKeyProgM3 = fkp; break;
                default: this.fullKeyProgM4 = fkp; break;
            }
        }

        /// <summary>
        /// DEV_INFO reply: the MAC names the device's cache folder (its tables go in conf\); then
        /// the ROM version.
        /// </summary>
        private void DevInfo(byte[] fData, int at)
        {
            string mac = fData[at + 3].ToString() + fData[at + 2].ToString() + fData[at + 1].ToString() + fData[at].ToString();
            this.fileDir = MainWindowViewModel.Instance.mainFolderPath + "\\" + mac;
            Directory.CreateDirectory(this.fileDir + "/conf");
            this.RomVer = fData[at + 6] + "." + fData[at + 7] + "." + fData[at + 8] + "." + fData[at + 9];
        }

        /// <summary>
        /// Stores each table read from the device in its cache and sends the cache's CRC, hands the
        /// key memory in use to the key page, and leaves INIT.
        /// </summary>
        private void InitEnd()
        {
            for (int m = 0; m < 4; m++)
            {
                if (this.readFromDev[m])
                {
                    this.MemToBinFile(MEM_NUM.KEY_M1 + m);
                    this.NAVI_MASTER_MEM_CMD(KEY_CRC[m], ChecksumTools.Crc32.BinCrcToOCrc(this.fileDir + "/conf/key_m" + (m + 1) + ".bin"));
                    this.readFromDev[m] = false;
                }
            }
            if (this.readFromDev[4])
            {
                this.MemToBinFile(MEM_NUM.ME_M1);
                this.NAVI_MASTER_MEM_CMD(MASTER_CMD.ME_CRC, ChecksumTools.Crc32.BinCrcToOCrc(this.fileDir + "/conf/me_m1.bin"));
                this.readFromDev[4] = false;
            }
            this.fastConnList[this.conn_index].hidDev.ConnMode = UsbDevice.Mode.NORMAL;
            this.IsLoading = false;
            if (MainWindowViewModel.Instance.EnabledLevel < 0)
            {
                MainWindowViewModel.Instance.EnabledLevel++;
            }
            this.GetKeyPlan();
        }
    }
}
