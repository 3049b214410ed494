using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Helpers;

namespace RenraDex.Keyboard.SK68
{
    /// <summary>
    /// The SK68 page: opens the device picked on the main page, reads its tables through the init
    /// state machine (INIT_CMD), sends the device config (DEV_INDEX) on its rows and opens the
    /// sub-pages. Same form as Mon65/Pro17.
    /// </summary>
    public partial class NavigationViewModel : ViewModelBase
    {
        private static NavigationViewModel instance;

        public static NavigationViewModel Instance
        {
            get
            {
                if (NavigationViewModel.instance == null)
                {
                    NavigationViewModel.instance = new NavigationViewModel();
                }
                return NavigationViewModel.instance;
            }
            set
            {
                NavigationViewModel.instance = value;
            }
        }

        public DevCfg devCfg;

        public FullKeyProg fullKeyProg;

        public FullKeyProg fullKeyProgM1;

        public FullKeyProg fullKeyProgM2;

        public MixEnter mixEnter;

        public MixButtom mixButtom;

        public MixCircle mixCircle;

        public MixTop mixTop = new MixTop { led = new MT_Led[17, 6] };

        public layer_key_t[] layer_key = new layer_key_t[4];

        public indicator_t indicator = new indicator_t { led = new indicator_led_t[3] };

        public List<FastConn> fastConnList = new List<FastConn>();

        /// <summary>
        /// Index into fastConnList of the device this page drives; -1 means none.
        /// </summary>
        public int conn_index = -1;

        /// <summary>
        /// Per-device folder of the table caches (mainFolderPath\&lt;mac&gt;\KeyProgMemory\).
        /// </summary>
        private string PMPath;

        /// <summary>
        /// Reassembly buffers: one table reply, and the step sequences (24 KB, as MOON65).
        /// </summary>
        private byte[] initBuf = new byte[4096];

        private byte[] seqBuf = new byte[64 * 384];

        /// <summary>
        /// Set when a table was read from the device instead of its cache, so INIT_END stores it and
        /// hands the cache's CRC back to the device.
        /// </summary>
        private bool kmp1Ready, kmp2Ready, meReady;

        private bool __IsLoading;

        private bool __IsHitTestVisible;

        private string __RomVer = "";

        private string __G24ID;

        public bool IsLoading
        {
            get { return this.__IsLoading; }
            set { this.__IsLoading = value; base.OnPropertyChanged("IsLoading"); }
        }

        public bool IsHitTestVisible
        {
            get { return this.__IsHitTestVisible; }
            set { this.__IsHitTestVisible = value; base.OnPropertyChanged("IsHitTestVisible"); }
        }

        /// <summary>
        /// "v" and the four version bytes of DEV_INFO; the pages read its last digit for the Fn/Alt
        /// layout.
        /// </summary>
        public string RomVer
        {
            get { return this.__RomVer; }
            set { this.__RomVer = value; base.OnPropertyChanged("RomVer"); }
        }

        /// <summary>
        /// The device id (its MAC, as DEV_INFO sends it), copied by About.
        /// </summary>
        public string G24ID
        {
            get { return this.__G24ID; }
            set { this.__G24ID = value; base.OnPropertyChanged("G24ID"); }
        }

        public int MB_Mode
        {
            get { return NavigationViewModel.Instance.mixButtom.mode; }
            set
            {
                NavigationViewModel.Instance.mixButtom.mode = (byte)value;
                if (conn_index != -1)
                {
                    fastConnList[conn_index].mb_mode = (byte)value;
                }
                base.OnPropertyChanged("MB_Mode");
            }
        }

        public int MC_Mode
        {
            get { return NavigationViewModel.Instance.mixCircle.mode; }
            set
            {
                NavigationViewModel.Instance.mixCircle.mode = (byte)value;
                base.OnPropertyChanged("MC_Mode");
            }
        }

        /// <summary>
        /// Stored in circleSync as 1 or 0; a change goes out with the device config.
        /// </summary>
        public bool MC_Sync
        {
            get { return Convert.ToBoolean(NavigationViewModel.Instance.devCfg.circleSync); }
            set
            {
                if (NavigationViewModel.Instance.devCfg.circleSync != Convert.ToByte(value))
                {
                    NavigationViewModel.Instance.devCfg.circleSync = Convert.ToByte(value);
                    base.OnPropertyChanged("MC_Sync");
                    this.newTaskID++;
                }
            }
        }

        public int Bright
        {
            get { return NavigationViewModel.Instance.devCfg.bright; }
            set
            {
                if (NavigationViewModel.Instance.devCfg.bright != value)
                {
                    NavigationViewModel.Instance.devCfg.bright = (byte)value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }

        /// <summary>
        /// 1 DC, 2 DC_PLUS, 3 PWM (MixButtomViewModel).
        /// </summary>
        public byte LightMode
        {
            get { return NavigationViewModel.Instance.devCfg.light_mode; }
            set
            {
                if (NavigationViewModel.Instance.devCfg.light_mode != value)
                {
                    NavigationViewModel.Instance.devCfg.light_mode = value;
                    NavigationViewModel.Instance.newTaskID++;
                    base.OnPropertyChanged("KeyMem");
                }
            }
        }

        /// <summary>
        /// The drive-mode buttons' value: 2 DC, 3 DC_PLUS, 4 PWM (KeyMem2..4ToBoolConverter), one
        /// above LightMode.
        /// </summary>
        public int KeyMem
        {
            get { return LightMode + 1; }
        }

        /// <summary>
        /// multiPlexConfig bits: 0 bottom, 1 top, 2 enter, 3 circle, 4 enter entire.
        /// </summary>
        private bool MultiPlexBit(int bit)
        {
            return (this.devCfg.multiPlexConfig & (1 << bit)) != 0;
        }

        private void SetMultiPlexBit(int bit, bool value)
        {
            if (value)
            {
                this.devCfg.multiPlexConfig |= (byte)(1 << bit);
            }
            else
            {
                this.devCfg.multiPlexConfig &= (byte)~(1 << bit);
            }
            this.newTaskID++;
        }

        public bool MixButtomActived
        {
            get { return MultiPlexBit(0); }
            set
            {
                SetMultiPlexBit(0, value);
                if (conn_index != -1)
                {
                    fastConnList[conn_index].is_mb_actived = Convert.ToByte(value);
                }
            }
        }

        public bool MixTopActived
        {
            get { return MultiPlexBit(1); }
            set { SetMultiPlexBit(1, value); }
        }

        public bool MixEnterActived
        {
            get { return MultiPlexBit(2); }
            set { SetMultiPlexBit(2, value); }
        }

        public bool MixCircleActived
        {
            get { return MultiPlexBit(3); }
            set { SetMultiPlexBit(3, value); }
        }

        public bool MixEnterEntire
        {
            get { return MultiPlexBit(4); }
            set { SetMultiPlexBit(4, value); base.OnPropertyChanged("MixEnterEntire"); }
        }

        public override bool LoadedCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Finds the device picked on the main page, opens it once per connection entry and starts
        /// the init (OPEN).
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.IsLoading = true;
            for (int i = 0; i < fastConnList.Count; i++)
            {
                if (fastConnList[i].dev_path == MainWindowViewModel.Instance.newDevPath)
                {
                    conn_index = i;
                    break;
                }
            }
            if (conn_index < 0 || conn_index > fastConnList.Count - 1)
            {
                MainWindowViewModel.Restart("键盘数据丢失，无法进入该菜单");
                return;
            }
            if (fastConnList[conn_index].hidDev == null)
            {
                bool ret = false;
                fastConnList[conn_index].hidDev = new USBLib.UsbDevice(MainWindowViewModel.Instance.mainHandle, MainWindowViewModel.Instance.newDevPath, MainWindowViewModel.Instance.CalvaTecSeries[(int)MainWindowViewModel.DEV_PID_INDEX.SK68, 3], new USBLib.UsbDevice.DataRcvHandler(HidRcvProc), Hid_Disconnected, out ret);
                CommonMusic.Instance.Connect(fastConnList[conn_index]);
            }
            MainWindowViewModel.Instance.curUsbDev = fastConnList[conn_index].hidDev;
            base.PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            if (conn_index != -1 && conn_index < fastConnList.Count && fastConnList[conn_index].hidDev != null)
            {
                this.NAVI_OFF_SAVE_CMD();
            }
            if (tPage != null)
            {
                PageSignal.Reset();
                oldTaskID = newTaskID;
            }
            conn_index = -1;
        }

        /// <summary>
        /// Removes the unplugged device from the list; the page closes if it was the one open.
        /// </summary>
        public void Hid_Disconnected(object sender, EventArgs e)
        {
            int index = fastConnList.FindIndex(fc => fc.dev_path == (sender as USBLib.UsbDevice).DevPath);
            if (index != -1)
            {
                CommonMusic.Instance.DisConnect(fastConnList[index]);
                fastConnList.RemoveAt(index);
            }
            if (index == conn_index)
            {
                conn_index = -1;
                base.CurPage = null;
                IsEnabled = false;
                MainWindowViewModel.Instance.IsPageShow = true;
            }
            else if (index < conn_index)
            {
                conn_index--;
            }
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            NaviPageCMD cmd = (NaviPageCMD)Enum.Parse(typeof(NaviPageCMD), (string)parameter, true);
            switch (cmd)
            {
                case NaviPageCMD.OPEN:
                    this.fullKeyProgM1 = new FullKeyProg();
                    this.fullKeyProgM2 = new FullKeyProg();
                    this.mixEnter = new MixEnter();
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    PageSignal.Set();
                    IsEnabled = true;
                    IsHitTestVisible = true;
                    if (conn_index == -1)
                    {
                        MainWindowViewModel.Restart("键盘连接错误 - 无法进入该菜单");
                        return;
                    }
                    fastConnList[conn_index].hidDev.ConnMode = USBLib.UsbDevice.Mode.INIT;
                    this.SendInitCmd(INIT_CMD.INIT_START);
                    break;
                case NaviPageCMD.KEY_PROG:
                    base.CurPage = new Uri("/SK68_FullKeyProg.xaml", UriKind.Relative);
                    break;
                case NaviPageCMD.MIX_BUTTOM:
                    MixButtomViewModel.Instance.CurPage = null;
                    base.CurPage = new Uri("MixButtomView.xaml", UriKind.Relative);
                    break;
                case NaviPageCMD.MIX_TOP:
                    base.CurPage = new Uri("/SK68_MixTop.xaml", UriKind.Relative);
                    break;
                case NaviPageCMD.MIX_ENTER:
                    MixEnterViewModel.Instance.CurPage = null;
                    base.CurPage = new Uri("/SK68_MixEnter.xaml", UriKind.Relative);
                    break;
                case NaviPageCMD.MIX_CIRCLE:
                    MixCircleViewModel.Instance.CurPage = null;
                    base.CurPage = new Uri("MixCircleView.xaml", UriKind.Relative);
                    break;
                case NaviPageCMD.ABOUT:
                    base.CurPage = new Uri("About.xaml", UriKind.Relative);
                    break;
                case NaviPageCMD.CLOSE:
                    base.CurPage = null;
                    IsEnabled = false;
                    MainWindowViewModel.Instance.IsPageShow = true;
                    break;
                case NaviPageCMD.FACTORY_RESET:
                    this.SendNaviCmd(MASTER_CMD.FACTORY_RESET);
                    IsHitTestVisible = false;
                    break;
                case NaviPageCMD.IAP_MODE:
                    this.SendNaviCmd(MASTER_CMD.IAP_MODE);
                    IsHitTestVisible = false;
                    break;
                default:
                    break;
            }
        }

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
                    IsHitTestVisible = false;
                    break;
                case (byte)MASTER_CMD.FN_ED:
                    IsHitTestVisible = true;
                    break;
            }
        }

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
        /// One step of the init chain: INIT_START → DEV_INFO → DEV_INIT → LAYER_KEY_INIT → M1 (CRC,
        /// table, steps) → M2 → MB_INIT → MT_INIT → ME (CRC, table, steps) → MC_INIT →
        /// INDICATOR_INIT → INIT_END. A table whose cache CRC matches the device's is loaded from
        /// the cache instead.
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
                    DevInfo(fData, at);
                    SendInitCmd(INIT_CMD.DEV_INIT);
                    break;
                case INIT_CMD.DEV_INIT:
                    if (InitReply.Collect(initBuf, data))
                    {
                        devCfg = InitReply.Read<DevCfg>(initBuf, 0);
                        OnPropertyChanged("MixEnterEntire");
                        OnPropertyChanged("MC_Sync");
                        SendInitCmd(INIT_CMD.LAYER_KEY_INIT);
                    }
                    break;
                case INIT_CMD.LAYER_KEY_INIT:
                    if (InitReply.Collect(initBuf, data))
                    {
                        layer_key = InitReply.ToLayerKeys(initBuf);
                        SendInitCmd(INIT_CMD.KEY_M1_CRC_INIT);
                    }
                    break;
                case INIT_CMD.KEY_M1_CRC_INIT:
                    kmp1Ready = BinFileToMem(MEM_NUM.KEY_M1, BitConverter.ToUInt32(fData, at));
                    SendInitCmd(kmp1Ready ? INIT_CMD.KEY_M1_INIT : INIT_CMD.KEY_M2_CRC_INIT);
                    break;
                case INIT_CMD.KEY_M1_INIT:
                    if (InitReply.Collect(initBuf, data))
                    {
                        fullKeyProgM1 = InitReply.ToFullKeyProg(initBuf);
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
                    kmp2Ready = BinFileToMem(MEM_NUM.KEY_M2, BitConverter.ToUInt32(fData, at));
                    SendInitCmd(kmp2Ready ? INIT_CMD.KEY_M2_INIT : INIT_CMD.MB_INIT);
                    break;
                case INIT_CMD.KEY_M2_INIT:
                    if (InitReply.Collect(initBuf, data))
                    {
                        fullKeyProgM2 = InitReply.ToFullKeyProg(initBuf);
                        SendInitCmd(fullKeyProgM2.allStep > 0 ? INIT_CMD.KEY_M2_SEQ_INIT : INIT_CMD.MB_INIT);
                    }
                    break;
                case INIT_CMD.KEY_M2_SEQ_INIT:
                    if (InitReply.Collect(seqBuf, data))
                    {
                        InitReply.ToKeySeq(fullKeyProgM2, seqBuf);
                        SendInitCmd(INIT_CMD.MB_INIT);
                    }
                    break;
                case INIT_CMD.MB_INIT:
                    if (InitReply.Collect(initBuf, data))
                    {
                        mixButtom = InitReply.Read<MixButtom>(initBuf, 0);
                        // The EQ engine and the EQ page read the connection's copy (as MOON65).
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
                    if (InitReply.Collect(initBuf, data))
                    {
                        mixTop = InitReply.ToMixTop(initBuf);
                        SendInitCmd(INIT_CMD.ME_CRC_INIT);
                    }
                    break;
                case INIT_CMD.ME_CRC_INIT:
                    meReady = BinFileToMem(MEM_NUM.ME_M1, BitConverter.ToUInt32(fData, at));
                    SendInitCmd(meReady ? INIT_CMD.ME_INIT : INIT_CMD.MC_INIT);
                    break;
                case INIT_CMD.ME_INIT:
                    if (InitReply.Collect(initBuf, data))
                    {
                        mixEnter = InitReply.ToMixEnter(initBuf);
                        SendInitCmd(mixEnter.allStep > 0 ? INIT_CMD.ME_SEQ_INIT : INIT_CMD.MC_INIT);
                    }
                    break;
                case INIT_CMD.ME_SEQ_INIT:
                    if (InitReply.Collect(seqBuf, data))
                    {
                        InitReply.ToMeSeq(mixEnter, seqBuf);
                        SendInitCmd(INIT_CMD.MC_INIT);
                    }
                    break;
                case INIT_CMD.MC_INIT:
                    if (InitReply.Collect(initBuf, data))
                    {
                        mixCircle = InitReply.Read<MixCircle>(initBuf, 0);
                        OnPropertyChanged("MC_Mode");
                        SendInitCmd(INIT_CMD.INDICATOR_INIT);
                    }
                    break;
                case INIT_CMD.INDICATOR_INIT:
                    if (InitReply.Collect(initBuf, data))
                    {
                        indicator = InitReply.ToIndicator(initBuf);
                        SendInitCmd(INIT_CMD.INIT_END);
                    }
                    break;
                case INIT_CMD.INIT_END:
                    InitEnd();
                    break;
            }
        }

        /// <summary>
        /// DEV_INFO reply: the MAC names the device's cache folder and is its id; then the ROM
        /// version.
        /// </summary>
        private void DevInfo(byte[] fData, int at)
        {
            string mac = fData[at + 3].ToString() + fData[at + 2].ToString() + fData[at + 1].ToString() + fData[at].ToString();
            PMPath = MainWindowViewModel.Instance.mainFolderPath + "\\" + mac + "\\KeyProgMemory\\";
            Directory.CreateDirectory(PMPath);
            G24ID = mac;
            RomVer = "v" + fData[at + 6] + "." + fData[at + 7] + "." + fData[at + 8] + "." + fData[at + 9];
        }

        /// <summary>
        /// Stores each table read from the device in its cache and sends the cache's CRC, picks the
        /// key memory in use, and leaves INIT.
        /// </summary>
        private void InitEnd()
        {
            if (kmp1Ready)
            {
                MemToBinFile(MEM_NUM.KEY_M1);
                SendMasterCmd(MASTER_CMD.KEY_M1_CRC, 0x00, ChecksumTools.Crc32.BinCrcToOCrc(MemPath(MEM_NUM.KEY_M1)));
                kmp1Ready = false;
            }
            if (kmp2Ready)
            {
                MemToBinFile(MEM_NUM.KEY_M2);
                SendMasterCmd(MASTER_CMD.KEY_M2_CRC, 0x01, ChecksumTools.Crc32.BinCrcToOCrc(MemPath(MEM_NUM.KEY_M2)));
                kmp2Ready = false;
            }
            if (meReady)
            {
                MemToBinFile(MEM_NUM.ME_M1);
                SendMasterCmd(MASTER_CMD.ME_CRC, 0x00, ChecksumTools.Crc32.BinCrcToOCrc(MemPath(MEM_NUM.ME_M1)));
                meReady = false;
            }
            fullKeyProg = (devCfg.keyMemNum == 1) ? fullKeyProgM2 : fullKeyProgM1;
            IsLoading = false;
            fastConnList[conn_index].hidDev.ConnMode = USBLib.UsbDevice.Mode.NORMAL;
            if (MainWindowViewModel.Instance.EnabledLevel < 0)
            {
                MainWindowViewModel.Instance.EnabledLevel++;
            }
        }

        private void SendInitCmd(INIT_CMD cmd)
        {
            if (conn_index != -1)
            {
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.DRIVER_INIT;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
                (fastConnList[conn_index].hidDev.sendBuf.writeAddr)++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr = fastConnList[conn_index].hidDev.sendBuf.writeAddr % 512;
            }
        }

        /// <summary>
        /// 08 C1/C2/C5 layer crc32: the device keeps the CRC of the host's cache.
        /// </summary>
        private void SendMasterCmd(MASTER_CMD cmd, byte layer, uint crc)
        {
            if (conn_index != -1)
            {
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)cmd;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, (int)CRC_INDEX.CRC_LAYER] = layer;
                for (int i = 0; i < 4; i++)
                {
                    fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, (int)CRC_INDEX.CRC_VALUE + i] = (byte)(crc >> (8 * i));
                }
                (fastConnList[conn_index].hidDev.sendBuf.writeAddr)++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr = fastConnList[conn_index].hidDev.sendBuf.writeAddr % 512;
            }
        }

        /// <summary>
        /// Sends the device config (DEV_INDEX) on naviSendBuf.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (conn_index != -1)
            {
                USBLib.UsbDevice dev = fastConnList[conn_index].hidDev;
                int row = dev.naviSendBuf.writeAddr;
                dev.naviSendBuf.data[row, (int)DEV_INDEX.PACK_HEAD] = (byte)HEAD_CMD.MASTER_PROC;
                dev.naviSendBuf.data[row, (int)DEV_INDEX.MASTER] = (byte)MASTER_CMD.DEV;
                dev.naviSendBuf.data[row, (int)DEV_INDEX.DEV_MODE] = devCfg.devMode;
                dev.naviSendBuf.data[row, (int)DEV_INDEX.KEY_MEM_NUM] = devCfg.keyMemNum;
                dev.naviSendBuf.data[row, (int)DEV_INDEX.BRIGHT] = devCfg.bright;
                dev.naviSendBuf.data[row, (int)DEV_INDEX.LIGHT_MODE] = devCfg.light_mode;
                dev.naviSendBuf.data[row, (int)DEV_INDEX.MC_BRIGHT] = devCfg.circleBright;
                dev.naviSendBuf.data[row, (int)DEV_INDEX.MC_IS_SYNC] = devCfg.circleSync;
                dev.naviSendBuf.data[row, (int)DEV_INDEX.MULTIPLEX_CONFIG] = devCfg.multiPlexConfig;
                dev.naviSendBuf.data[row, (int)DEV_INDEX.KEY_DELAY] = devCfg.keyDelay;
                dev.naviSendBuf.data[row, (int)DEV_INDEX.ME_ARGB_SPEED] = (byte)devCfg.meArgbSpeed;
                dev.naviSendBuf.data[row, (int)DEV_INDEX.ME_ARGB_SPEED + 1] = (byte)(devCfg.meArgbSpeed >> 8);
                dev.naviSendBuf.data[row, (int)DEV_INDEX.ME_SPREAD_SPEED] = (byte)devCfg.meSpreadSpeed;
                dev.naviSendBuf.data[row, (int)DEV_INDEX.ME_SPREAD_SPEED + 1] = (byte)(devCfg.meSpreadSpeed >> 8);
                dev.naviSendBuf.data[row, (int)DEV_INDEX.MT_BREATH_SPEED] = devCfg.mtBreathSpeed;
                dev.naviSendBuf.data[row, (int)DEV_INDEX.MT_GRADIENT_SPEED] = devCfg.mtGradientSpeed;
                dev.naviSendBuf.data[row, (int)DEV_INDEX.MULTIPLEX_CONFIG2] = devCfg.multiPlexConfig2;
                dev.naviSendBuf.data[row, (int)DEV_INDEX.G24_CHANNEL] = devCfg.g24_channel;
                dev.naviSendBuf.writeAddr = (row + 1) % 8;
            }
        }

        /// <summary>
        /// 08 F2: the device saves and leaves driver mode.
        /// </summary>
        public void NAVI_OFF_SAVE_CMD()
        {
            SendNaviCmd(MASTER_CMD.DRIVER_ED);
        }

        /// <summary>
        /// A two-byte command (08 cmd) on naviSendBuf: DRIVER_ED, FACTORY_RESET, IAP_MODE.
        /// </summary>
        private void SendNaviCmd(MASTER_CMD cmd)
        {
            if (conn_index != -1)
            {
                USBLib.UsbDevice dev = fastConnList[conn_index].hidDev;
                dev.naviSendBuf.data[dev.naviSendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                dev.naviSendBuf.data[dev.naviSendBuf.writeAddr, 1] = (byte)cmd;
                dev.naviSendBuf.writeAddr = (dev.naviSendBuf.writeAddr + 1) % 8;
            }
        }

        private string MemPath(MEM_NUM num)
        {
            switch (num)
            {
                case MEM_NUM.KEY_M1:
                    return PMPath + "KeyM1.bin";
                case MEM_NUM.KEY_M2:
                    return PMPath + "KeyM2.bin";
                default:
                    return PMPath + "ME_M1.bin";
            }
        }

        /// <summary>
        /// Loads a table from its cache when the cache's CRC equals the device's. Returns true when
        /// the table must be read from the device instead.
        /// </summary>
        private bool BinFileToMem(MEM_NUM num, uint crc)
        {
            string path = MemPath(num);
            if (PMPath == null || !File.Exists(path) || ChecksumTools.Crc32.BinCrcToOCrc(path) != crc)
            {
                return true;
            }
            try
            {
                using (Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    IFormatter formatter = new BinaryFormatter { Binder = new LocalTypeBinder() };
                    switch (num)
                    {
                        case MEM_NUM.KEY_M1:
                            this.fullKeyProgM1 = (FullKeyProg)formatter.Deserialize(stream);
                            break;
                        case MEM_NUM.KEY_M2:
                            this.fullKeyProgM2 = (FullKeyProg)formatter.Deserialize(stream);
                            break;
                        case MEM_NUM.ME_M1:
                            this.mixEnter = (MixEnter)formatter.Deserialize(stream);
                            break;
                    }
                }
            }
            catch (SerializationException)
            {
                return true;
            }
            return false;
        }

        public void MemToBinFile(MEM_NUM num)
        {
            if (PMPath == null)
            {
                return;
            }
            Directory.CreateDirectory(PMPath);
            using (Stream stream = new FileStream(MemPath(num), FileMode.Create, FileAccess.Write, FileShare.None))
            {
                IFormatter formatter = new BinaryFormatter();
                switch (num)
                {
                    case MEM_NUM.KEY_M1:
                        formatter.Serialize(stream, this.fullKeyProgM1);
                        break;
                    case MEM_NUM.KEY_M2:
                        formatter.Serialize(stream, this.fullKeyProgM2);
                        break;
                    case MEM_NUM.ME_M1:
                        formatter.Serialize(stream, this.mixEnter);
                        break;
                }
            }
        }

        /// <summary>
        /// Lets the cache reader create only this assembly's types, primitives and arrays of them.
        /// </summary>
        private sealed class LocalTypeBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                Type elementType = type;
                while (elementType != null && elementType.IsArray)
                {
                    elementType = elementType.GetElementType();
                }
                if (elementType == null || !(elementType.Assembly == typeof(NavigationViewModel).Assembly || elementType.IsPrimitive))
                {
                    throw new SerializationException("Type not allowed: " + typeName);
                }
                return type;
            }
        }

        public enum MEM_NUM
        {
            KEY_M1,
            KEY_M2,
            ME_M1 = 0x10
        }
    }
}
