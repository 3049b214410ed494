namespace RenraDex.Keyboard.MixSe64 {
    public partial class NavigationViewModel : Helpers.ViewModelBase {
        private static NavigationViewModel instance;
        public G24_Config g24Config;
        public DevCfg devCfg;
        private FullKeyProgStruct fullKeyProgStruct;
        public FullKeyProg fullKeyProg;
        public FullKeyProg fullKeyProgM1;
        public FullKeyProg fullKeyProgM2;
        private CBKProgStruct cbkProgStruct;
        public ComboKeyProg cbkProg;
        private MixEnterStruct mixEnterStruct;
        public MixEnter mixEnter;
        public FullKeyProg importKeyprog;
        public ComboKeyProg importCBKProg;
        public MixEnter importMixEnter;
        public MixButtom mixButtom;
        public MixCircle mixCircle;
        public MixTop mixTop;
        private CBKProgStruct111 cbkProgStruct2;
        private string tempText;
        private string configDir;
        private bool isFnPressed;
        private bool isLoading;
        private bool isFirstLoad;
        private bool isHitTestVisible;
        private string romVer;
        private bool stateFlag1;
        private bool stateFlag2;
        private bool stateFlag3;
        private bool stateFlag4;
        private byte[] rcvBuffer = new byte[24576];
        public layer_key_t[] layer_key = new layer_key_t[4];
        private MixTopIO mixTopIO = new MixTopIO();
        [System.Runtime.InteropServices.DllImport("msvcrt.dll", EntryPoint = "memcpy", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern unsafe void memcpy(void* dst, void* src, int count);
        public static NavigationViewModel Instance {
            get {
                if (instance == null) {
                    instance = new NavigationViewModel();
                }
                return instance;
            }
            set {
                instance = value;
            }
        }
        public System.Collections.Generic.List<FastConn> fastConnList = new System.Collections.Generic.List<FastConn>();
        public int conn_index = -1;
        private uint[,] deviceIdTable = new uint[,]{{7340106u, 876040464u, 825832500u}, {6619211u, 876040464u, 825832500u}, {6946891u, 876040464u, 825832500u}};
        private byte[] idBytes = new byte[10];
        public NavigationViewModel() {
        }
        public enum MEM_NUM : int {
            KEY_M1 = 0,
            KEY_M2 = 1,
            ME_M1 = 16,
            MT_M1 = 32,
            MB_ASSOCIATE_M1 = 48,
            CBK_M1 = 64,
        }
        public bool IsFnPressed {
            get {
                return isFnPressed;
            }
            set {
                isFnPressed = value;
                OnPropertyChanged(Messages.StringTable.Get(16698));
            }
        }
        public bool IsLoading {
            get {
                return isLoading;
            }
            set {
                isLoading = value;
                OnPropertyChanged(Messages.StringTable.Get(16724));
            }
        }
        public bool IsFirstLoad {
            get {
                return isFirstLoad;
            }
            set {
                isFirstLoad = value;
                OnPropertyChanged(Messages.StringTable.Get(16746));
            }
        }
        public bool IsHitTestVisible {
            get {
                return isHitTestVisible;
            }
            set {
                isHitTestVisible = value;
                OnPropertyChanged(Messages.StringTable.Get(21428));
            }
        }
        public byte KeyDelay {
            get {
                return devCfg.keyDelay;
            }
            set {
                if (devCfg.keyDelay != value) {
                    devCfg.keyDelay = value;
                    OnPropertyChanged(Messages.StringTable.Get(27480));
                    newTaskID++;
                }
            }
        }
        public byte DevPlexConfig {
            get {
                return devCfg.devPlexConfig;
            }
            set {
                devCfg.devPlexConfig = value;
                OnPropertyChanged(Messages.StringTable.Get(27500));
            }
        }
        public bool IsUsbMode {
            get {
                if ((devCfg.devPlexConfig & 7) == 5) {
                    return true;
                }
                return false;
            }
        }
        public bool IsLowPower {
            get {
                if (!IsUsbMode && (devCfg.devPlexConfig & 8) == 8) {
                    return true;
                }
                return false;
            }
        }
        public int MB_Mode {
            get {
                return Instance.mixButtom.mode;
            }
            set {
                Instance.mixButtom.mode = (byte)value;
                if (conn_index != -1) {
                    fastConnList[conn_index].mb_mode = (byte)value;
                }
                OnPropertyChanged(Messages.StringTable.Get(21498));
            }
        }
        public int MC_Mode {
            get {
                return Instance.mixCircle.mode;
            }
            set {
                if (Instance.mixCircle.mode != value) {
                    Instance.mixCircle.mode = (byte)value;
                    OnPropertyChanged(Messages.StringTable.Get(27530));
                }
            }
        }
        public int Bright {
            get {
                return Instance.devCfg.bright;
            }
            set {
                if (Instance.devCfg.bright != value) {
                    Instance.devCfg.bright = (byte)value;
                    Instance.newTaskID++;
                }
            }
        }
        public byte LightMode {
            get {
                return Instance.devCfg.light_mode;
            }
            set {
                if (Instance.devCfg.light_mode != value) {
                    Instance.devCfg.light_mode = value;
                    Instance.newTaskID++;
                }
            }
        }
        public bool MixButtomActived {
            get {
                if ((devCfg.multiPlexConfig & 1) != 0) {
                    return true;
                }
                return false;
            }
            set {
                if (value) {
                    devCfg.multiPlexConfig |= 1;
                    if (conn_index != -1) {
                        fastConnList[conn_index].is_mb_actived = 1;
                    }
                } else {
                    devCfg.multiPlexConfig &= 254;
                    if (conn_index != -1) {
                        fastConnList[conn_index].is_mb_actived = 0;
                        fastConnList[conn_index].light_sync_state = 0;
                    }
                }
                newTaskID++;
            }
        }
        public bool MixTopActived {
            get {
                if ((devCfg.multiPlexConfig & 2) != 0) {
                    return true;
                }
                return false;
            }
            set {
                if (value) {
                    devCfg.multiPlexConfig |= 2;
                } else {
                    devCfg.multiPlexConfig &= 253;
                }
                newTaskID++;
            }
        }
        public bool MixEnterActived {
            get {
                if ((devCfg.multiPlexConfig & 4) != 0) {
                    return true;
                }
                return false;
            }
            set {
                if (value) {
                    devCfg.multiPlexConfig |= 4;
                } else {
                    devCfg.multiPlexConfig &= 251;
                }
                newTaskID++;
            }
        }
        public bool MixEnterEntire {
            get {
                if ((devCfg.multiPlexConfig & 16) != 0) {
                    return true;
                }
                return false;
            }
            set {
                if (value) {
                    devCfg.multiPlexConfig |= 16;
                } else {
                    devCfg.multiPlexConfig &= 239;
                }
                OnPropertyChanged(Messages.StringTable.Get(27566));
                newTaskID++;
            }
        }
        public bool MixCircleActived {
            get {
                if ((devCfg.multiPlexConfig & 8) != 0) {
                    return true;
                }
                return false;
            }
            set {
                if (value) {
                    devCfg.multiPlexConfig |= 8;
                } else {
                    devCfg.multiPlexConfig &= 247;
                }
                newTaskID++;
            }
        }
        public bool WirelessSleep {
            get {
                if ((devCfg.multiPlexConfig & 32) != 0) {
                    return true;
                }
                return false;
            }
            set {
                if (value) {
                    devCfg.multiPlexConfig |= 32;
                } else {
                    devCfg.multiPlexConfig &= 223;
                }
                newTaskID++;
            }
        }
        public bool UsbSleep {
            get {
                if ((devCfg.multiPlexConfig & 128) != 0) {
                    return true;
                }
                return false;
            }
            set {
                if (value) {
                    devCfg.multiPlexConfig |= 128;
                } else {
                    devCfg.multiPlexConfig &= 127;
                }
                newTaskID++;
            }
        }
        public byte MixCircleBright {
            get {
                return Instance.devCfg.circleBright;
            }
            set {
                if (Instance.devCfg.circleBright != value) {
                    Instance.devCfg.circleBright = value;
                    Instance.newTaskID++;
                }
            }
        }
        public byte SleepTime {
            get {
                return (byte)(devCfg.multiPlexConfig2 & 15);
            }
            set {
                if ((byte)(devCfg.multiPlexConfig2 & 15) != value) {
                    devCfg.multiPlexConfig2 = (byte)(devCfg.multiPlexConfig2 & -16);
                    devCfg.multiPlexConfig2 |= value;
                    Instance.newTaskID++;
                }
            }
        }
        public bool IsHighFPS {
            get {
                if ((devCfg.multiPlexConfig2 & 16) != 0) {
                    return true;
                }
                return false;
            }
            set {
                if (value) {
                    devCfg.multiPlexConfig2 |= 16;
                } else {
                    devCfg.multiPlexConfig2 &= 239;
                }
                newTaskID++;
            }
        }
        public bool ComboWakeUp {
            get {
                if ((devCfg.multiPlexConfig2 & 32) != 0) {
                    return true;
                }
                return false;
            }
            set {
                if (value) {
                    devCfg.multiPlexConfig2 |= 32;
                } else {
                    devCfg.multiPlexConfig2 &= 223;
                }
                newTaskID++;
            }
        }
        public bool IsWinLock {
            get {
                if ((devCfg.multiPlexConfig2 & 64) != 0) {
                    return true;
                }
                return false;
            }
            set {
                if (value) {
                    devCfg.multiPlexConfig2 |= 64;
                } else {
                    devCfg.multiPlexConfig2 &= 191;
                }
                newTaskID++;
            }
        }
        public bool CBKActived {
            get {
                if ((devCfg.multiPlexConfig2 & 128) != 0) {
                    return true;
                }
                return false;
            }
            set {
                if (value) {
                    devCfg.multiPlexConfig2 |= 128;
                } else {
                    devCfg.multiPlexConfig2 &= 127;
                }
                newTaskID++;
            }
        }
        public bool FnAltSwap {
            get {
                if ((devCfg.multiPlexConfig3 & 1) != 0) {
                    return true;
                }
                return false;
            }
            set {
                if (value) {
                    devCfg.multiPlexConfig3 |= 1;
                } else {
                    devCfg.multiPlexConfig3 &= 254;
                }
                newTaskID++;
            }
        }
        public string RomVer {
            get {
                return Messages.StringTable.Get(138112) + romVer;
            }
            set {
                romVer = value;
                OnPropertyChanged(Messages.StringTable.Get(21564));
            }
        }
        public override bool LoadedCmd_CanExecute(object parameter) {
            return true;
        }
        public override void UnloadedCmd_Execute(object parameter) {
            if (conn_index != -1) {
                if (conn_index > fastConnList.Count - 1) {
                    MainWindowViewModel.Restart(Messages.StringTable.Get(27614));
                } else if (fastConnList[conn_index].hidDev != null) {
                    NAVI_OFF_SAVE_CMD();
                }
            }
            if (tPage != null) {
                PageSignal.Reset();
                oldTaskID = newTaskID;
            }
            conn_index = -1;
            MainWindowViewModel.Instance.PageCmd.Execute(Messages.StringTable.Get(138132));
        }
        public void Hid_Disconnected(object sender, System.EventArgs e) {
            int index = -1;
            for (int i = 0; i < fastConnList.Count; i++) {
                if ((sender as USBLib.UsbDevice).DevPath == fastConnList[i].dev_path) {
                    index = i;
                    break;
                }
            }
            if (index != -1) {
#if LightSync
                RenraDex.LightSync.SyncDeviceViewModel.Instance.SyncList_Remove(fastConnList[index].dev_path);
#endif
                CommonMusic.Instance.DisConnect(fastConnList[index]);
                fastConnList.RemoveAt(index);
            }
            if (index == conn_index) {
                conn_index = -1;
                CurPage = null;
                IsEnabled = false;
                MainWindowViewModel.Instance.IsPageShow = true;
                return;
            }
            if (index < conn_index) {
                conn_index--;
            }
        }
        public override void LoadedCmd_Execute(object parameter) {
            IsLoading = true;
            for (int i = 0; i < fastConnList.Count; i++) {
                if (fastConnList[i].dev_path == MainWindowViewModel.Instance.newDevPath) {
                    conn_index = i;
                    break;
                }
            }
            if (conn_index < 0 || conn_index > fastConnList.Count - 1) {
                MainWindowViewModel.Restart(Messages.StringTable.Get(138160));
            }
            if (fastConnList[conn_index].hidDev == null) {
                bool isOpened = false;
                fastConnList[conn_index].hidDev = new USBLib.UsbDevice(MainWindowViewModel.Instance.mainHandle, MainWindowViewModel.Instance.newDevPath, MainWindowViewModel.Instance.CalvaTecSeries[(int)MainWindowViewModel.DEV_PID_INDEX.MixSe64, 3], new USBLib.UsbDevice.DataRcvHandler(HidRcvProc), new System.EventHandler(Hid_Disconnected), out isOpened);
                CommonMusic.Instance.Connect(fastConnList[conn_index]);
            }
            MainWindowViewModel.Instance.curUsbDev = fastConnList[conn_index].hidDev;
            PageCmd.Execute(Messages.StringTable.Get(16800));
        }
        public override bool PageCmd_CanExecute(object parameter) {
            return true;
        }
        private NaviPageCMD GetPageCmd(System.Uri page) {
            if (page == null) {
                return NaviPageCMD.NULL;
            }
            string path = page.ToString();
            if (path == Messages.StringTable.Get(27690)) {
                return NaviPageCMD.KEY_PROG;
            }
            if (path == Messages.StringTable.Get(27758)) {
                return NaviPageCMD.COMBO_KEY_PROG;
            }
            if (path == Messages.StringTable.Get(21696)) {
                return NaviPageCMD.MIX_BUTTOM;
            }
            if (path == Messages.StringTable.Get(27830)) {
                return NaviPageCMD.MIX_CIRCLE;
            }
            if (path == Messages.StringTable.Get(21886)) {
                return NaviPageCMD.MIX_ENTER;
            }
            if (path == Messages.StringTable.Get(21838)) {
                return NaviPageCMD.MIX_TOP;
            }
            if (path == Messages.StringTable.Get(27890)) {
                return NaviPageCMD.SETTING;
            }
            if (path == Messages.StringTable.Get(21942)) {
                return NaviPageCMD.ABOUT;
            }
            return NaviPageCMD.NULL;
        }
        public override void PageCmd_Execute(object parameter) {
            NaviPageCMD cmd = (NaviPageCMD)System.Enum.Parse(typeof(NaviPageCMD), (string)parameter, true);
            if (cmd != GetPageCmd(CurPage)) {
                switch (cmd) {
                case NaviPageCMD.OPEN:
                    fullKeyProgM1 = new FullKeyProg();
                    fullKeyProgM2 = new FullKeyProg();
                    cbkProg = new ComboKeyProg();
                    mixEnter = new MixEnter();
                    if (tPage == null) {
                        PageThreadInit(30);
                    }
                    PageSignal.Set();
                    IsEnabled = true;
                    IsHitTestVisible = true;
                    if (conn_index != -1) {
                        fastConnList[conn_index].hidDev.ConnMode = USBLib.UsbDevice.Mode.INIT;
                    } else {
                        MainWindowViewModel.Restart(Messages.StringTable.Get(138188));
                    }
                    SendInitCmd(INIT_CMD.INIT_START);
                    return;
                case NaviPageCMD.KEY_PROG:
                    FullKeyProgViewModel.Instance.CurPage = null;
                    CurPage = new System.Uri(Messages.StringTable.Get(27690), System.UriKind.Relative);
                    return;
                case NaviPageCMD.COMBO_KEY_PROG:
                    FullKeyProgViewModel.Instance.CurPage = null;
                    CurPage = new System.Uri(Messages.StringTable.Get(27758), System.UriKind.Relative);
                    return;
                case NaviPageCMD.CLOSE:
                    if (CurPage == null) {
                        IsEnabled = false;
                        MainWindowViewModel.Instance.IsPageShow = true;
                        return;
                    }
                    CurPage.ToString();
                    IsEnabled = false;
                    MainWindowViewModel.Instance.IsPageShow = true;
                    return;
                case NaviPageCMD.SETTING:
                    CurPage = new System.Uri(Messages.StringTable.Get(27890), System.UriKind.Relative);
                    return;
                case NaviPageCMD.FACTORY_RESET:
                    SendFactoryResetCmd();
                    IsHitTestVisible = false;
                    return;
                case NaviPageCMD.ABOUT:
                    CurPage = new System.Uri(Messages.StringTable.Get(21942), System.UriKind.Relative);
                    return;
                case NaviPageCMD.IAP_MODE:
                    SendIapModeCmd();
                    IsHitTestVisible = false;
                    return;
                case NaviPageCMD.TEST:
                    IsEnabled = true;
                    return;
                }
            }
        }
        private void SendInitCmd(INIT_CMD cmd) {
            if (conn_index != -1) {
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = 0;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        private bool LoadBinFile(MEM_NUM num, uint checksum) {
            if (configDir == null) {
                System.Windows.MessageBox.Show(Messages.StringTable.Get(28602));
                System.Environment.Exit(0);
            }
            string fileName = null;
            switch (num) {
            case MEM_NUM.KEY_M1:
                fileName = configDir + Messages.StringTable.Get(28066);
                break;
            case MEM_NUM.KEY_M2:
                fileName = configDir + Messages.StringTable.Get(28090);
                break;
            case MEM_NUM.ME_M1:
                fileName = configDir + Messages.StringTable.Get(28138);
                break;
            case MEM_NUM.CBK_M1:
                fileName = configDir + Messages.StringTable.Get(28114);
                break;
            default:
                System.Windows.MessageBox.Show(Messages.StringTable.Get(28620));
                System.Environment.Exit(0);
                break;
            }
            bool isValid = true;
            if (!System.IO.Directory.Exists(configDir)) {
                isValid = false;
                System.IO.Directory.CreateDirectory(configDir);
            }
            uint fileChecksum = 0u;
            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            if (!System.IO.File.Exists(fileName)) {
                isValid = false;
            } else {
                fileChecksum = ChecksumTools.Crc32.BinCrcToOCrc(fileName);
            }
            if (fileChecksum != checksum) {
                isValid = false;
            }
            if (!isValid) {
                return true;
            }
            System.IO.Stream stream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);
            switch (num) {
            case MEM_NUM.KEY_M1:
                fullKeyProgM1 = (FullKeyProg)formatter.Deserialize(stream);
                break;
            case MEM_NUM.KEY_M2:
                fullKeyProgM2 = (FullKeyProg)formatter.Deserialize(stream);
                break;
            case MEM_NUM.ME_M1:
                mixEnter = (MixEnter)formatter.Deserialize(stream);
                break;
            case MEM_NUM.CBK_M1:
                cbkProg = (ComboKeyProg)formatter.Deserialize(stream);
                break;
            }
            stream.Close();
            return false;
        }
        public void MemToBinFile(MEM_NUM num, bool is_export, string full_name) {
            string fileName = null;
            if (is_export) {
                if (full_name == null) {
                    System.Windows.MessageBox.Show(Messages.StringTable.Get(28634));
                    return;
                }
                fileName = full_name;
            } else {
                if (configDir == null) {
                    System.Windows.MessageBox.Show(Messages.StringTable.Get(28652));
                    System.Environment.Exit(0);
                }
                if (!System.IO.Directory.Exists(configDir)) {
                    System.IO.Directory.CreateDirectory(configDir);
                }
                switch (num) {
                case MEM_NUM.KEY_M1:
                    fileName = configDir + Messages.StringTable.Get(28066);
                    break;
                case MEM_NUM.KEY_M2:
                    fileName = configDir + Messages.StringTable.Get(28090);
                    break;
                case MEM_NUM.CBK_M1:
                    fileName = configDir + Messages.StringTable.Get(28114);
                    break;
                case MEM_NUM.ME_M1:
                    fileName = configDir + Messages.StringTable.Get(28138);
                    break;
                case MEM_NUM.MB_ASSOCIATE_M1:
                    fileName = configDir + Messages.StringTable.Get(28024);
                    break;
                default:
                    System.Windows.MessageBox.Show(Messages.StringTable.Get(28620));
                    System.Environment.Exit(0);
                    break;
                }
            }
            if (fileName == null) {
                System.Windows.MessageBox.Show(Messages.StringTable.Get(28670));
                return;
            }
            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            System.IO.Stream stream = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
            switch (num) {
            case MEM_NUM.KEY_M1:
                fullKeyProgM1.uid = 543752193u;
                formatter.Serialize(stream, fullKeyProgM1);
                break;
            case MEM_NUM.KEY_M2:
                fullKeyProgM2.uid = 543752193u;
                formatter.Serialize(stream, fullKeyProgM2);
                break;
            case MEM_NUM.CBK_M1:
                cbkProg.uid = 543752197u;
                formatter.Serialize(stream, cbkProg);
                break;
            case MEM_NUM.ME_M1:
                mixEnter.uid = 543752194u;
                formatter.Serialize(stream, mixEnter);
                break;
            case MEM_NUM.MT_M1:
                mixTopIO.uid = 543752195u;
                if (mixTopIO.led == null) {
                    mixTopIO.led = new MT_Led[14, 5];
                }
                for (int row = 0; row < 14; row++) {
                    for (int col = 0; col < 5; col++) {
                        mixTopIO.led[row, col] = mixTop.led[row, col];
                    }
                }
                formatter.Serialize(stream, mixTopIO);
                break;
            case MEM_NUM.MB_ASSOCIATE_M1:
                if (fastConnList[conn_index].associateIO.list == null) {
                    fastConnList[conn_index].associateIO.list = new System.Collections.ObjectModel.ObservableCollection<MixButtomAssociate>();
                }
                fastConnList[conn_index].associateIO.uid = 543752196u;
                formatter.Serialize(stream, fastConnList[conn_index].associateIO);
                break;
            }
            stream.Close();
        }
        public bool BinFileToMem(MEM_NUM num, string full_name) {
            if (full_name == null) {
                System.Windows.MessageBox.Show(Messages.StringTable.Get(28688));
                return false;
            }
            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            formatter.Binder = new ImportBinder();
            if (!System.IO.File.Exists(full_name)) {
                return false;
            }
            System.IO.Stream stream = new System.IO.FileStream(full_name, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);
            if (num == MEM_NUM.KEY_M1 || num == MEM_NUM.KEY_M2) {
                try {
                    importKeyprog = (FullKeyProg)formatter.Deserialize(stream);
                } catch {
                    stream.Close();
                    System.Windows.MessageBox.Show(Messages.StringTable.Get(28706));
                    return false;
                }
                if (importKeyprog.uid != 543752193u) {
                    stream.Close();
                    System.Windows.MessageBox.Show(Messages.StringTable.Get(28734));
                    return false;
                }
            } else if (num == MEM_NUM.CBK_M1) {
                try {
                    importCBKProg = (ComboKeyProg)formatter.Deserialize(stream);
                } catch {
                    stream.Close();
                    System.Windows.MessageBox.Show(Messages.StringTable.Get(28706));
                    return false;
                }
                if (importCBKProg.uid != 543752197u) {
                    stream.Close();
                    System.Windows.MessageBox.Show(Messages.StringTable.Get(28734));
                    return false;
                }
            } else if (num == MEM_NUM.ME_M1) {
                try {
                    importMixEnter = (MixEnter)formatter.Deserialize(stream);
                } catch {
                    stream.Close();
                    System.Windows.MessageBox.Show(Messages.StringTable.Get(28762));
                    return false;
                }
                if (importMixEnter.uid != 543752194u) {
                    stream.Close();
                    System.Windows.MessageBox.Show(Messages.StringTable.Get(28790));
                    return false;
                }
            } else if (num == MEM_NUM.MT_M1) {
                try {
                    mixTopIO = (MixTopIO)formatter.Deserialize(stream);
                } catch {
                    stream.Close();
                    System.Windows.MessageBox.Show(Messages.StringTable.Get(28818));
                    return false;
                }
                if (mixTopIO.uid != 543752195u) {
                    stream.Close();
                    System.Windows.MessageBox.Show(Messages.StringTable.Get(28846));
                    return false;
                }
            }
            stream.Close();
            stream = new System.IO.FileStream(full_name, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);
            switch (num) {
            case MEM_NUM.KEY_M1:
                fullKeyProgM1 = (FullKeyProg)formatter.Deserialize(stream);
                fullKeyProg = fullKeyProgM1;
                break;
            case MEM_NUM.KEY_M2:
                fullKeyProgM2 = (FullKeyProg)formatter.Deserialize(stream);
                fullKeyProg = fullKeyProgM2;
                break;
            case MEM_NUM.CBK_M1:
                cbkProg = (ComboKeyProg)formatter.Deserialize(stream);
                break;
            case MEM_NUM.ME_M1:
                mixEnter = (MixEnter)formatter.Deserialize(stream);
                break;
            case MEM_NUM.MT_M1:
                mixTopIO = (MixTopIO)formatter.Deserialize(stream);
                for (int row = 0; row < 14; row++) {
                    for (int col = 0; col < 5; col++) {
                        mixTop.led[row, col] = mixTopIO.led[row, col];
                    }
                }
                break;
            }
            stream.Close();
            return true;
        }
        public override void PageThread_Proc() {
            if (conn_index != -1) {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 2;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 2] = devCfg.devPlexConfig;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 9] = devCfg.keyDelay;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 3] = devCfg.keyMemNum;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 4] = devCfg.bright;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 5] = devCfg.light_mode;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 8] = devCfg.multiPlexConfig;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 16] = devCfg.multiPlexConfig2;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 17] = devCfg.multiPlexConfig3;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 10] = (byte)devCfg.meArgbSpeed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 11] = (byte)(devCfg.meArgbSpeed >> 8);
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 12] = (byte)devCfg.meSpreadSpeed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 13] = (byte)(devCfg.meSpreadSpeed >> 8);
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 14] = devCfg.mtBreathSpeed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 15] = devCfg.mtGradientSpeed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 6] = devCfg.circleBright;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 7] = devCfg.circleSync;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }
        public void NAVI_OFF_SAVE_CMD() {
            if (conn_index != -1) {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 242;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }
        private void SendFactoryResetCmd() {
            if (conn_index != -1) {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 204;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }
        private void SendIapModeCmd() {
            if (conn_index != -1) {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 221;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }
        private void SendMasterCmd(MASTER_CMD cmd, byte arg, uint value) {
            if (conn_index != -1) {
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)cmd;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = arg;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)value;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(value >> 8);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(value >> 16);
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(value >> 24);
                fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        private void SelectKeyMem() {
            FullKeyProgViewModel.Instance.MemCmd_Execute(devCfg.keyMemNum.ToString());
        }
    }
}
