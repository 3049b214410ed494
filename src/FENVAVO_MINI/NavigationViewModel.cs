/*
 * Drives the main settings page for one selected device out of a list of fast connections.
 * LoadedCmd_Execute picks the connection whose path matches MainWindowViewModel.newDevPath and
 * opens its UsbDevice with HidRcvProc and Hid_Disconnected as callbacks. OPEN then starts an init
 * handshake through MY_INIT_CMD. HidRcvProc assembles the device's multi-packet replies into
 * g24_id and devCfg, and each finished step queues the next init step until a 0xFE reply puts the
 * connection back into normal mode. PageThread_Proc sends the settings by writing the whole devCfg
 * record into the 8-row naviSendBuf, while init and G24 records go to the 512-row sendBuf.
 */
using RenraDex.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using USBLib;
using System.IO;
using System.Security.Principal;
using System.Runtime.InteropServices;
using RenraDex.LightSync;

namespace RenraDex.Keyboard.FENVAVO_MINI
{
    public class NavigationViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance. G24IDViewModel reads G24_ADDR, G24_CHANNEL,
        /// fastConnList and conn_index through this same object.
        /// </summary>
        private static NavigationViewModel instance = null;
        public static NavigationViewModel Instance
        {
            get { if (instance == null) { instance = new NavigationViewModel(); } return NavigationViewModel.instance; }
            set { NavigationViewModel.instance = value; }
        }

        /// <summary>
        /// Native block copy that HidRcvProc uses to place packet payload bytes straight into the
        /// g24_id and devCfg structs. It does no bounds checking of its own, which is why every
        /// call is guarded by CopyFits.
        /// </summary>
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern void memcpy(void* dst, void* src, int count);

        //标准字段
        public List<FastConn> fastConnList = new List<FastConn>();
        public int conn_index = -1;
        public DevCfg devCfg;//基本设置
        public MixButtom mix_buttom;//中键设置
        public MixTop mix_top;//滚轮设置
        public MixEnter mix_enter;//回车设置
        private string mainFolderPath;
        /// <summary>
        /// Receive target for the address packets, written byte by byte at offsets. Field order and
        /// layout therefore decide where each received byte lands. With padding, sizeof gives 8,
        /// which is the limit CopyFits checks against.
        /// </summary>
        public struct G24_ID
        {
            public uint g24_addr;
            public byte g24_channel;
        }
        public G24_ID g24_id;
        private string romVer;
        private bool isLoading = false;
        private bool isFirstLoad = false;
        private bool isHitTestVisible = false;
        private bool enableChangeIDAndChannel = true;
        unsafe private byte[] rxBuf = new byte[24 * 1024];

        //标准属性
        public bool IS_V2
        {
            // With several devices the flag comes from the selected one, or is false if none is
            // selected. With exactly one device it comes from that device whatever conn_index is.
            // With none it is false.
            get
            {
                if (fastConnList.Count > 1)
                {
                    if (conn_index != -1)
                    {
                        return this.fastConnList[conn_index].is_3mode;
                    }
                }
                else if (fastConnList.Count == 1)
                {
                    return this.fastConnList[0].is_3mode;
                }
                return false;
            }
        }
        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                this.isLoading = value;
                this.RaisePropertyChanged("IsLoading");
            }
        }
        public bool IsFirstLoad
        {
            get { return isFirstLoad; }
            set
            {
                this.isFirstLoad = value;
                this.RaisePropertyChanged("IsFirstLoad");
            }
        }
        public bool IsHitTestVisible
        {
            get { return this.isHitTestVisible; }
            set
            {
                this.isHitTestVisible = value;
                this.RaisePropertyChanged("IsHitTestVisible");
            }
        }
        public byte Bright
        {
            get { return this.devCfg.bright; }
            set
            {
                this.devCfg.bright = value;
                // Bright, DevMode and the three *Actived setters advance newTaskID after changing
                // devCfg, the struct PageThread_Proc sends from. MB_Mode and ME_Mode do not
                // advance it.
                newTaskID++;
                this.RaisePropertyChanged("Bright");
            }
        }
        public string G24_ADDR
        {
            // Eight lowercase hex digits with leading zeros; for example, 0x1A2B gives "00001a2b".
            // G24IDViewModel compares typed IDs against this text.
            get { return this.g24_id.g24_addr.ToString("x8"); }
        }
        public byte G24_CHANNEL
        {
            get { return this.g24_id.g24_channel; }
        }
        public int G24_CHANNEL_TEXT
        {
            // One more than G24_CHANNEL, so a stored 0 reads as 1.
            get { return this.g24_id.g24_channel + 1; }
        }
        public bool EnableChangeIDAndChannel
        {
            get { return this.enableChangeIDAndChannel; }
            set
            {
                this.enableChangeIDAndChannel = value;
                this.RaisePropertyChanged("EnableChangeIDAndChannel");
            }
        }
        public byte DevMode
        {
            get { return devCfg.dev_mode; }
            set
            {
                devCfg.dev_mode = value;
                newTaskID++;
                this.RaisePropertyChanged("DevMode");
            }
        }
        public int MB_Mode
        {
            get { return Instance.mix_buttom.mode; }
            set
            {
                // Narrows the int to a byte and mirrors it into the selected connection's mb_mode,
                // a field the 0x02 status report also writes.
                Instance.mix_buttom.mode = (byte)value;
                if (conn_index != -1)
                {
                    this.fastConnList[conn_index].mb_mode = (byte)value;
                }
                this.RaisePropertyChanged("MB_Mode");
            }
        }
        public int ME_Mode
        {
            get { return Instance.mix_enter.mode; }
            set
            {
                Instance.mix_enter.mode = (byte)value;
                this.RaisePropertyChanged("ME_Mode");
            }
        }
        public byte MixButtomActived
        {
            get { return this.devCfg.buttom_actived; }
            set
            {
                this.devCfg.buttom_actived = value;
                // Indexes fastConnList[conn_index] without a check, so a connection must be
                // selected. The value is also copied into that entry's is_mb_actived.
                this.fastConnList[conn_index].is_mb_actived = value;
                newTaskID++;
            }
        }
        public byte MixTopActived
        {
            get { return this.devCfg.top_actived; }
            set
            {
                this.devCfg.top_actived = value;
                newTaskID++;
            }
        }
        public byte MixEnterActived
        {
            get { return this.devCfg.enter_actived; }
            set
            {
                this.devCfg.enter_actived = value;
                newTaskID++;
            }
        }
        public string RomVer
        {
            get { return "ROM V" + this.romVer; }
            set
            {
                this.romVer = value;
                this.RaisePropertyChanged("RomVer");
            }
        }

        //构造函数
        public NavigationViewModel() { }

        public override bool LoadedCmd_CanExecute(object parameter) { return true; }
        //命令回调函数：
        /// <summary>
        /// 2.10 页面隐藏事件
        /// </summary>
        /// <param name="parameter"></param>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // When the page is left, an index past the end of the list goes to Restart("2").
            // Otherwise a device that was opened gets the 0xF2 command queued.
            if (conn_index != -1)
            {
                if (conn_index > fastConnList.Count - 1)
                {
                    MainWindowViewModel.Restart("2");
                }
                else
                {
                    if (fastConnList[conn_index].hidDev != null)
                    {
                        NAVI_OFF_SAVE_CMD();
                    }
                }
            }
            // 线程退出
            if (this.tPage != null)
            {
                this.mre.Reset();
                this.oldTaskID = this.newTaskID;
            }
            // 其它业务
            conn_index = -1;
            MainWindowViewModel.Instance.PageCmd.Execute("OPEN");
        }
        public void Hid_Disconnected(object sender, EventArgs e)
        {
            // Removes the disconnected device from the sync list, the music handler and
            // fastConnList, then keeps conn_index on the same device. For example, with conn_index
            // 2 and entry 0 removed, conn_index becomes 1. If the selected entry itself was
            // removed, the selection is cleared and the main page is shown.
            int remove_index = -1;
            for (int i = 0; i < fastConnList.Count; i++)
            {
                // sender must be a USBLib.UsbDevice. The match is made by comparing its DevPath
                // with each entry's dev_path.
                if ((sender as USBLib.UsbDevice).DevPath == fastConnList[i].dev_path)
                {
                    remove_index = i;
                    break;
                }
            }
            if (remove_index != -1)
            {
                SyncDeviceViewModel.Instance.SyncList_Remove(fastConnList[remove_index].dev_path);
                CommonMusic.Instance.DisConnect(fastConnList[remove_index]);
                fastConnList.RemoveAt(remove_index);
            }
            if (remove_index == conn_index)
            {
                conn_index = -1;
                this.CurPage = null;
                this.IsEnabled = false;
                MainWindowViewModel.Instance.IsPageShow = true;
            }
            else if (remove_index != -1 && remove_index < conn_index)
            {
                conn_index--;
            }
        }
        /// <summary>
        /// 2.8 页面显示事件
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // IsLoading stays true until the 0xFE init reply clears it in HidRcvProc.
            IsLoading = true;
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
                MainWindowViewModel.Restart("3");
            }
            // The UsbDevice is opened only once per connection entry and later loads reuse it. The
            // receive and disconnect callbacks are therefore bound at that first open.
            if (fastConnList[conn_index].hidDev == null)
            {
                bool is_ok = false;
                fastConnList[conn_index].hidDev = new USBLib.UsbDevice(MainWindowViewModel.Instance.mainHandle, 
                    MainWindowViewModel.Instance.newDevPath, 
                    MainWindowViewModel.Instance.CalvaTecSeries[(int)MainWindowViewModel.DEV_PID_INDEX.FENVAVO_MINI_ONLY, 3],//MINI导入
                    new UsbDevice.DataRcvHandler(this.HidRcvProc),
                    new EventHandler(this.Hid_Disconnected),
                    out is_ok);
                CommonMusic.Instance.Connect(fastConnList[conn_index]);
            }
            MainWindowViewModel.Instance.curUsbDev = fastConnList[conn_index].hidDev;
            this.PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// 2.6 页面跳转的命令限制
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        private NaviPageCMD CurPageToCmd(Uri page)
        {
            if (page != null)
            {
                return NaviPageCMD.NULL;
            }
            else
            {
                return NaviPageCMD.NULL;
            }
        }
        /// <summary>
        /// 2.7 页面跳转的命令执行
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must name a NaviPageCMD member, ignoring case, or Enum.Parse throws.
            NaviPageCMD cmd = (NaviPageCMD)Enum.Parse(typeof(NaviPageCMD), (string)parameter, true);
            if (cmd != this.CurPageToCmd(this.CurPage))
            {
                switch (cmd)
                {
                    case NaviPageCMD.OPEN:

                        if (this.tPage == null)
                            this.PageThreadInit(30);
                        this.mre.Set();
                        this.IsEnabled = true;
                        this.IsHitTestVisible = true;
                        if(conn_index != -1)
                        {
                            // The connection is put into INIT mode before INIT_START is queued.
                            // HidRcvProc moves it to NORMAL when the final 0xFE reply of the
                            // handshake arrives.
                            this.fastConnList[conn_index].hidDev.ConnMode = UsbDevice.Mode.INIT;
                        }
                        else
                        {
                            MainWindowViewModel.Restart("4");
                        }
                        MY_INIT_CMD(INIT_CMD.INIT_START);
                        break;
                    case NaviPageCMD.G24_ID:
                        //跳转页面
                        this.CurPage = new Uri(@"/Keyboard/GD_SpeedLink/G24IDPage.xaml", UriKind.Relative);
                        break;
                    case NaviPageCMD.CLOSE:
                        if (this.CurPage != null)
                        {
                            this.IsEnabled = false;
                            MainWindowViewModel.Instance.IsPageShow = true;
                        }
                        else
                        {
                            this.IsEnabled = false;
                            MainWindowViewModel.Instance.IsPageShow = true;
                        }
                        break;
                    case NaviPageCMD.FACTORY_RESET:
                        // Queues the 0xCC command and turns hit testing off, so the page takes no
                        // more clicks. Only OPEN turns hit testing back on.
                        RESET_CMD();
                        this.IsHitTestVisible = false;
                        break;
                    case NaviPageCMD.ABOUT:
                        //跳转页面
                        this.CurPage = new Uri(@"/Keyboard/GD_SpeedLink/AboutPage.xaml", UriKind.Relative);
                        break;
                    case NaviPageCMD.IAP_MODE:
                        // Queues the 0xDD command and, as with the factory reset, turns hit
                        // testing off until the next OPEN.
                        IAP_CMD();
                        this.IsHitTestVisible = false;
                        break;
                    case NaviPageCMD.TEST:
                        this.IsEnabled = true;
                        break;
                    default:
                        break;
                }
            }
        }
        unsafe public void HidRcvProc(string dev_path, ref byte[] data)
        {
            // data[1] is the report type. Type 0x02 carries status for the sending device, which
            // is found by dev_path. Any other type is applied to the selected connection, with
            // data[2] as the command and the multi-packet payload starting at data[9].
            fixed (byte* p = &data[1])
            {
                byte* pData = &p[8];
                if (*p == 0x02)//查询模式
                {
                    int rcv_index = -1;
                    for (int i = 0; i < fastConnList.Count; i++)
                    {
                        if (fastConnList[i].dev_path == dev_path)
                        {
                            rcv_index = i;
                            break;
                        }
                    }
                    if (rcv_index >= 0 && rcv_index < fastConnList.Count)
                    {
                        fastConnList[rcv_index].is_low_power = *(p + 2);//是否是低功耗的键盘
                        fastConnList[rcv_index].is_mb_actived = *(p + 3);//单模键盘默认开启中键；无线键盘不一定
                        fastConnList[rcv_index].mb_mode = *(p + 4);
                        // Two-byte fields arrive low byte first: p[5]=0x10 and p[6]=0x02 give
                        // 0x0210, which is 528.
                        fastConnList[rcv_index].eq_stream_speed = (ushort)(*(p + 5) + (*(p + 6) << 8));
                        fastConnList[rcv_index].eq_spec_style = (ushort)(*(p + 7) + (*(p + 8) << 8));
                        fastConnList[rcv_index].main_gain = (sbyte)(*(p + 10));
                        fastConnList[rcv_index].spec_count = (*(p + 9));
                        // spec_gain is reallocated to spec_count entries on every status report
                        // and filled from p[11] on, one signed byte per entry.
                        fastConnList[rcv_index].spec_gain = new sbyte[fastConnList[rcv_index].spec_count];
                        fastConnList[rcv_index].light_sync_state = *(p + 17);
                        fastConnList[rcv_index].mini_rom_ver = *(p + 18);

                        for (uint i = 0; i < fastConnList[rcv_index].spec_count; i++)
                        {
                            fastConnList[rcv_index].spec_gain[i] = (sbyte)(*(p + 11 + i));
                        }
                        fastConnList[rcv_index].hidDev.ConnMode = UsbDevice.Mode.FAST_CONN;

                        // A device already listed in SyncDeviceViewModel.SyncList leads to
                        // Restart("5"). A status report from a path not in fastConnList leads to
                        // Restart("6").
                        bool inSyncList = false;
                        for(int i = 0; i < SyncDeviceViewModel.Instance.SyncList.Count; i++)
                        {
                            if(fastConnList[rcv_index].dev_path == SyncDeviceViewModel.Instance.SyncList[i].dev_path)
                            {
                                inSyncList = true;
                                break;
                            }
                        }
                        if (inSyncList)
                        {
                            MainWindowViewModel.Restart("5");
                        }
                    }
                    else
                    {
                        MainWindowViewModel.Restart("6");
                    }
                }
                else
                {
                    // Non-status reports are handled only while a valid connection is selected,
                    // and they update that connection's data.
                    if (conn_index >= 0 && conn_index < fastConnList.Count)
                    {
                        switch (*(p + 1))//命令
                        {
                            case 0x00://回报种子ID
                                // Packets carry up to 12 payload bytes. p[5..6] is this packet's
                                // 1-based number and sets the offset; for example, packet 2 writes
                                // from byte 12. When it equals p[3..4], the packet is the last
                                // one, so it copies p[7] bytes and finishes the step. A packet
                                // number of 0 gives offset -12, which CopyFits rejects.
                                ushort packCount = (ushort)(*(p + 5) + (*(p + 6) << 8));
                                ushort packCountRpt = (ushort)(*(p + 3) + (*(p + 4) << 8));
                                int offset = (packCount - 1) * 12;
                                byte option = *(p + 2);
                                switch (option)
                                {
                                    case 0x00:
                                        // fixed pins g24_id so the pointer stays valid while
                                        // memcpy writes into it.
                                        fixed (G24_ID* pF = &this.g24_id)
                                        {
                                            void* pDest = (void*)(((byte*)pF) + offset);
                                            if (packCount != packCountRpt)
                                            {
                                                if (CopyFits(offset, 12, sizeof(G24_ID), data.Length - 9))
                                                    memcpy(pDest, pData, 12);
                                            }
                                            else
                                            {
                                                if (CopyFits(offset, *(p + 7), sizeof(G24_ID), data.Length - 9))
                                                    memcpy(pDest, pData, *(p + 7));
                                                // After the last packet, the G24 page's channel is
                                                // seeded from the device and DEV_INFO is requested.
                                                G24IDViewModel.Instance.NewChannel = G24_CHANNEL;
                                                MY_INIT_CMD(INIT_CMD.DEV_INFO);
                                            }
                                        }
                                        break;
                                    case 0xF0://查询ROM版本
                                        byte[] macAddr = new byte[6];
                                        macAddr[0] = *(pData + 0);
                                        macAddr[1] = *(pData + 1);
                                        macAddr[2] = *(pData + 2);
                                        macAddr[3] = *(pData + 3);
                                        macAddr[4] = *(pData + 4);
                                        macAddr[5] = *(pData + 5);
                                        // The folder name joins payload bytes 3, 2, 1 and 0 as
                                        // decimal text with no separators; for example, payload
                                        // bytes {1,2,3,4} give "4321". The folder is created under
                                        // network when it is missing.
                                        string mac = macAddr[3].ToString() + macAddr[2].ToString() + macAddr[1].ToString() + macAddr[0].ToString();
                                        mainFolderPath = MainWindowViewModel.Instance.mainFolderPath + "\\network\\" + mac + "\\";
                                        if (!Directory.Exists(mainFolderPath))
                                            Directory.CreateDirectory(mainFolderPath);
                                        byte[] romVer = new byte[4];
                                        romVer[0] = *(pData + 6);
                                        romVer[1] = *(pData + 7);
                                        romVer[2] = *(pData + 8);
                                        romVer[3] = *(pData + 9);
                                        this.RomVer = "V" + romVer[0].ToString() + "." + romVer[1].ToString() + "." + romVer[2].ToString() + "." + romVer[3].ToString();
                                        MY_INIT_CMD(INIT_CMD.DEV_INIT);
                                        break;
                                    case 0x01:
                                        fixed (DevCfg* pF = &this.devCfg)
                                        {
                                            void* pDest = (void*)(((byte*)pF) + offset);
                                            if (packCount != packCountRpt)
                                            {
                                                if (CopyFits(offset, 12, sizeof(DevCfg), data.Length - 9))
                                                    memcpy(pDest, pData, 12);
                                            }
                                            else
                                            {
                                                if (CopyFits(offset, *(p + 7), sizeof(DevCfg), data.Length - 9))
                                                    memcpy(pDest, pData, *(p + 7));
                                                // memcpy bypasses the property setters, so change
                                                // notifications are raised by hand for each property
                                                // that reads devCfg. This also leaves newTaskID
                                                // unchanged.
                                                this.RaisePropertyChanged("Bright");
                                                this.RaisePropertyChanged("DevMode");
                                                this.RaisePropertyChanged("MixButtomActived");
                                                this.RaisePropertyChanged("MixEnterActived");
                                                this.RaisePropertyChanged("MixTopActived");

                                                // Copies the received middle-key flag into the
                                                // connection entry before INIT_END is requested.
                                                this.fastConnList[conn_index].is_mb_actived = System.Convert.ToByte(this.MixButtomActived);
                                                MY_INIT_CMD(INIT_CMD.INIT_END);
                                            }
                                        }
                                        break;
                                    case 0xFE:
                                        if (conn_index != -1)
                                        {
                                            // This ends the handshake. The connection goes to
                                            // NORMAL, the loading flags clear, and a negative
                                            // EnabledLevel moves one step toward zero.
                                            fastConnList[conn_index].hidDev.ConnMode = UsbDevice.Mode.NORMAL;
                                            this.IsLoading = false;
                                            this.IsFirstLoad = false;
                                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                                MainWindowViewModel.Instance.EnabledLevel++;
                                        }
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            case 0xFE:
                                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                    MainWindowViewModel.Instance.EnabledLevel++;
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        int idx = -1;
                        // With no selection, a report from a path missing from the list goes to
                        // Restart("7"). A report from a known path is ignored.
                        for (int i = 0; i < fastConnList.Count; i++)
                        {
                            if (fastConnList[i].dev_path == dev_path)
                            {
                                idx = i;
                                break;
                            }
                        }
                        if (idx < 0 || idx >= fastConnList.Count)
                        {
                            MainWindowViewModel.Restart("7");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Guards every memcpy. Offset and count must be non-negative, count must not exceed the
        /// bytes after data[9], and the copy must end within the struct. For the 8-byte G24_ID,
        /// offset 0 with 5 bytes fits, while offset 12 fails for any count because 12 plus the
        /// count exceeds 8.
        /// </summary>
        private static bool CopyFits(int offset, int count, int size, int available)
        {
            return offset >= 0 && count >= 0 && count <= available && offset + count <= size;
        }
        /// <summary>
        /// Queues one init step as a sendBuf row whose byte 2 holds the INIT_CMD value. The row
        /// goes into the 512-row ring shared with G24IDViewModel's thread, and nothing is written
        /// without a selection.
        /// </summary>
        private void MY_INIT_CMD(INIT_CMD cmd)
        {
            if (conn_index != -1)
            {
                //固定格式
                this.fastConnList[conn_index].hidDev.sendBuf.data[this.fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08; //端点1
                this.fastConnList[conn_index].hidDev.sendBuf.data[this.fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = 0x00;//命令
                this.fastConnList[conn_index].hidDev.sendBuf.data[this.fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;//初始化步骤
                this.fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
                this.fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// 2.2 定时线程函数
        /// </summary>
        public override void PageThread_Proc()
        {
            //固定格式
            if (conn_index != -1)
            {
                // Writes the full settings record into the naviSendBuf row at writeAddr on every
                // run. The two 16-bit speeds go low byte first; for example, breath_speed 300
                // (0x012C) puts 0x2C in byte 8 and 0x01 in byte 9.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08; //端点1
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0x02;//命令
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 2] = this.devCfg.bright;//亮度
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 3] = this.devCfg.dev_mode;//模式
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 4] = this.devCfg.buttom_actived;//中键是否开启
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 5] = this.devCfg.enter_actived;//回车是否开启
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 6] = this.devCfg.top_actived;//滚轮是否开启
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 7] = this.devCfg.sync_actived;  //光效同步
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 8] = (byte)devCfg.breath_speed;  //呼吸灯速度
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 9] = (byte)(devCfg.breath_speed >> 8);
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 10] = (byte)devCfg.gradient_speed; //光影渐变速度
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 11] = (byte)(devCfg.gradient_speed >> 8);
                // naviSendBuf wraps after 8 rows: writeAddr 7 becomes 8 and then 0.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        //具体实现
        /// <summary>
        /// 1.8IAP模式命令
        /// </summary>
        private void IAP_CMD()
        {
            if (conn_index != -1)
            {
                //固定格式
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08; //端点1
                // Only bytes 0 and 1 of the row are written. The row's other bytes keep whatever
                // an earlier record left there.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xDD;//IAP模式命令
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        /// <summary>
        /// 1.9退出导航键盘并存储模式命令
        /// </summary>
        public void NAVI_OFF_SAVE_CMD()
        {
            // Called by UnloadedCmd_Execute before conn_index is cleared. Like the other command
            // writers, it does nothing when no connection is selected.
            if (conn_index != -1)
            {
                //固定格式
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08; //端点1
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xF2;//退出导航键盘命令
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        /// <summary>
        /// 1.9恢复初始设置
        /// </summary>
        private void RESET_CMD()
        {
            if (conn_index != -1)
            {
                //固定格式
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08; //端点1
                // The single-command row goes into the same 8-row naviSendBuf ring as the settings
                // records.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xCC;//恢复初始设置命令
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }
    }
}
