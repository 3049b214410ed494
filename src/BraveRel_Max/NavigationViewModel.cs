/*
 * Drives the settings page for one selected device out of a list of connected ones, trading short
 * HID reports with it. fastConnList holds an entry per known device, and conn_index marks the one
 * the page is open for, or -1. Loading selects the entry whose dev_path matches newDevPath, and
 * the OPEN command sends INIT_START. HidRcvProc then follows a chain: each completed reply fills
 * one struct and queues the next init command (DEV_INFO, DEV_INIT, MB_INIT, MT_INIT, ME_INIT,
 * INIT_END), until a 0xfe reply sets NORMAL mode. Init commands go to sendBuf; settings and
 * one-shot commands go to naviSendBuf.
 */
using System;
using System.Windows.Input;
using System.IO;
using System.Windows;
using System.Threading;
using USBLib;
using Helpers;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using RenraDex.LightSync;

namespace RenraDex.Keyboard.BraveRel_Max
{
    public class NavigationViewModel : ViewModelBase
    {
        /// <summary>
        /// Lower-case wrapper around the base OnPropertyChanged; every property setter in this
        /// class raises its notification through it.
        /// </summary>
        public void onPropertyChanged(string name) => OnPropertyChanged(name);
        static NavigationViewModel? _instance;
        public static NavigationViewModel Instance
        {
            // Creates the instance on the first read. The setter can replace it, and if it is set
            // to null the next read builds a fresh one. Members of this class reach each other
            // through Instance as well as through this.
            get => _instance is null ? (_instance = new NavigationViewModel()) : _instance;
            set => _instance = value;
        }
        private byte[] EEPROM = new byte[6 * 4096];
        /// <summary>
        /// Binds the C runtime memcpy with cdecl calling. In this class it is called only from
        /// CopyPack, which checks bounds before the copy.
        /// </summary>
        [DllImport("msvcrt.dll", EntryPoint = "memcpy", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void memcpy(void* dst, void* src, int count);
        /// <summary>
        /// One FastConn per connected device, in connection order. Lookups match on dev_path.
        /// Hid_Disconnected removes entries and shifts conn_index so that it keeps pointing at the
        /// same device.
        /// </summary>
        public List<FastConn> fastConnList = new List<FastConn>();
        /// <summary>
        /// Index into fastConnList of the device the page works on, or -1 when none is selected.
        /// The send helpers check for -1 and do nothing in that case.
        /// </summary>
        public int conn_index = -1;
        /// <summary>
        /// devCfg and the three mix structs below are written byte by byte by HidRcvProc through
        /// pinned pointers. Their memory layout therefore decides where each received byte lands.
        /// </summary>
        public DevCfg devCfg;
        public MixButtom mix_buttom;
        public MixTop mix_top;
        public MixEnter mix_enter;
        private string devicePath;
        private string redPath;
        public NavigationViewModel()
        {
        }
        private bool _isLoading;
        public bool IsLoading { get => _isLoading; set { _isLoading = value; onPropertyChanged(nameof(IsLoading)); } }
        private bool _isFirstLoad;
        public bool IsFirstLoad { get => _isFirstLoad; set { _isFirstLoad = value; onPropertyChanged(nameof(IsFirstLoad)); } }
        private bool _isHitTestVisible;
        public bool IsHitTestVisible { get => _isHitTestVisible; set { _isHitTestVisible = value; onPropertyChanged(nameof(IsHitTestVisible)); } }
        /// <summary>
        /// Bright, DevMode and the *Actived setters write into devCfg and increment newTaskID.
        /// PageThread_Proc later sends devCfg as a whole, so a single setter change resends every
        /// field.
        /// </summary>
        public byte Bright { get => devCfg.bright; set { devCfg.bright = value; newTaskID++; onPropertyChanged(nameof(Bright)); } }
        /// <summary>
        /// G24_ID
        /// </summary>
        public struct G24_ID
        {
            /// <summary>
            /// The reply handler fills this struct with CopyPack, bounded by sizeof(G24_ID). That
            /// size includes the padding after g24_channel, which gives 8 bytes with default
            /// sequential layout.
            /// </summary>
            public uint g24_addr;
            public byte g24_channel;
        };
        public G24_ID g24_id;
        /// <summary>
        /// Formats the address as eight lower-case hex digits, so 0x1A2B gives "00001a2b".
        /// </summary>
        public string G24_ADDR { get => g24_id.g24_addr.ToString("x8"); }
        public byte G24_CHANNEL { get => g24_id.g24_channel; }
        /// <summary>
        /// Shows the channel counting from 1: a stored 0 displays as 1.
        /// </summary>
        public int G24_CHANNEL_TEXT { get => g24_id.g24_channel + 1; }
        public byte DevMode { get => devCfg.dev_mode; set { devCfg.dev_mode = value; newTaskID++; onPropertyChanged(nameof(DevMode)); } }
        public int MB_Mode
        {
            get => Instance.mix_buttom.mode;
            // Also copies the mode into the selected FastConn entry, but only when conn_index is
            // not -1. Unlike the devCfg setters, it does not increment newTaskID.
            set { Instance.mix_buttom.mode = (byte)value; if (conn_index != -1) { fastConnList[conn_index].mb_mode = (byte)value; } onPropertyChanged(nameof(MB_Mode)); }
        }
        public int ME_Mode { get => Instance.mix_enter.mode; set { Instance.mix_enter.mode = (byte)value; onPropertyChanged(nameof(ME_Mode)); } }
        /// <summary>
        /// Mirrors the value into fastConnList[conn_index], so it expects conn_index to point at an
        /// existing entry when it is set.
        /// </summary>
        public byte MixButtomActived { get => devCfg.buttom_actived; set { devCfg.buttom_actived = value; fastConnList[conn_index].is_mb_actived = value; newTaskID++; } }
        public byte MixTopActived { get => devCfg.top_actived; set { devCfg.top_actived = value; newTaskID++; } }
        public byte MixEnterActived { get => devCfg.enter_actived; set { devCfg.enter_actived = value; newTaskID++; } }
        private string _romVer;
        public string RomVer
        {
            // The stored value already begins with Language.Ver, set by the 0xf0 reply handler.
            // The getter puts one more localized prefix in front of it.
            get => Language.CurrentBraveRelMax_1 + _romVer;
            set { _romVer = value; onPropertyChanged(nameof(RomVer)); }
        }

        public override bool LoadedCmd_CanExecute(object parameter) => true;
        public override void UnloadedCmd_Execute(object parameter)
        {
            // If the index has run past the end of the list, the app restarts. If the device
            // object is still present, a save-and-off report is queued before the page closes.
            if (conn_index != -1)
            {
                if (conn_index > (fastConnList.Count - 1))
                {
                    MainWindowViewModel.Restart(Language.s5852);
                }
                else
                {
                    if (fastConnList[conn_index].hidDev != null)
                    {
                        NAVI_OFF_SAVE_CMD();
                    }
                }
            }
            if (tPage != null)
            {
                // Resetting mre holds the page thread until the next OPEN command calls mre.Set
                // again. oldTaskID is also set equal to newTaskID here.
                mre.Reset();
                oldTaskID = newTaskID;
            }
            conn_index = -1;
            MainWindowViewModel.Instance.PageCmd.Execute(Consts.CloseCommon);
        }
        public void Hid_Disconnected(object? sender, EventArgs e)
        {
            // sender is taken to be a UsbDevice; its DevPath is matched against the stored
            // dev_path values to find the entry to drop.
            int index = -1;
            for (int i = 0; i < fastConnList.Count; i++)
            {
                if ((sender as UsbDevice).DevPath == fastConnList[i].dev_path)
                {
                    index = i;
                    break;
                }
            }
            if (index != -1)
            {
                // The device is removed from the sync list and the music module before it leaves
                // fastConnList, because both calls take the FastConn entry itself.
                SyncDeviceViewModel.Instance.SyncList_Remove(fastConnList[index].dev_path);
                CommonMusic.Instance.DisConnect(fastConnList[index]);
                fastConnList.RemoveAt(index);
            }
            // Keeps conn_index pointing at the right device. If the removed entry was the current
            // one, the page closes. If it sat earlier in the list, the index moves down by one.
            // Example: with [A,B,C] and conn_index 2 (C), removing A gives [B,C] and conn_index 1,
            // which is still C.
            if (index != -1 && index == conn_index)
            {
                conn_index = -1;
                CurPage = null;
                IsEnabled = false;
                MainWindowViewModel.Instance.IsPageShow = true;
            }
            else if (index != -1 && index < conn_index)
            {
                conn_index--;
            }
        }

        public override void LoadedCmd_Execute(object? parameter)
        {
            IsLoading = true;
            // conn_index is not cleared before this search. If newDevPath matches nothing, the
            // previous value remains, and the range check below decides whether to restart.
            for (int o = 0; o < fastConnList.Count; o++)
            {
                if (fastConnList[o].dev_path == MainWindowViewModel.Instance.newDevPath)
                {
                    conn_index = o;
                    break;
                }
            }
            if (conn_index < 0 || conn_index > (fastConnList.Count - 1))
            {
                MainWindowViewModel.Restart(Language.s5852);
            }
            if (fastConnList[conn_index].hidDev == null)
            {
                MainWindowViewModel.Restart(Language.s5852);
            }
            // Hands the selected device to the main window as its current USB device, then issues
            // the KeyProgWithoutSoftName page command.
            MainWindowViewModel.Instance.curUsbDev = fastConnList[conn_index].hidDev;
            PageCmd.Execute(Consts.KeyProgWithoutSoftName);
        }
        public override bool PageCmd_CanExecute(object? parameter) => true;

        private NaviPageCMD getPage(Uri page)
        {
            // Only the MixButtom page is recognised. Null and every other page map to NULL.
            if (page == null)
            {
                return NaviPageCMD.NULL;
            }
            else if (page.ToString() == Consts.BraveRelMax_MixButtom)
            {
                return NaviPageCMD.MIX_BUTTOM;
            }
            return NaviPageCMD.NULL;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case and needs a string naming a NaviPageCMD member. Any other
            // string makes Enum.Parse throw.
            NaviPageCMD cmd = (NaviPageCMD)Enum.Parse(typeof(NaviPageCMD), (string)parameter, true);
            // A command equal to getPage(CurPage) is ignored. So MIX_BUTTOM does nothing while
            // that page is already shown, and a NULL command does nothing on any page other than
            // MixButtom.
            if (cmd != getPage(CurPage))
            {
                switch (cmd)
                {
                    case NaviPageCMD.KEY_PROG:
                    case NaviPageCMD.MIX_ATTACH:
                        break;
                    case NaviPageCMD.OPEN:
                        // The page thread is created only once, with argument 30. Later OPEN
                        // commands only call mre.Set to let it run again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        IsEnabled = true;
                        IsHitTestVisible = true;
                        if (conn_index != -1)
                        {
                            // INIT mode lasts until the 0xfe reply in HidRcvProc switches the
                            // device to NORMAL. INIT_START begins the reply chain handled there.
                            fastConnList[conn_index].hidDev.ConnMode = UsbDevice.Mode.INIT;
                        }
                        else
                        {
                            MainWindowViewModel.Restart(Language.s5904);
                        }
                        SendInitCmd(INIT_CMD.INIT_START); break;
                    case NaviPageCMD.G24_ID:
                        CurPage = new Uri(Consts.BraveRelMax_G24ID, UriKind.Relative);
                        break;
                    case NaviPageCMD.MIX_BUTTOM:
                        // Clears the device's light_sync_state and the child view model's page, so
                        // the MixButtom page always opens at its own top level.
                        fastConnList[conn_index].light_sync_state = 0;
                        MixButtomViewModel.Instance.CurPage = null;
                        CurPage = new Uri(Consts.BraveRelMax_MixButtom, UriKind.Relative);
                        break;
                    case NaviPageCMD.MIX_TOP:
                        CurPage = new Uri(Consts.BraveRelMax_MixTop, UriKind.Relative);
                        break;
                    case NaviPageCMD.MIX_ENTER:
                        MixEnterViewModel.Instance.CurPage = null;
                        CurPage = new Uri(Consts.BraveRelMax_MixEnter, UriKind.Relative);
                        break;
                    case NaviPageCMD.CLOSE:
                        // CLOSE works one level at a time. If a mix child page has its own
                        // sub-page open, only that sub-page is closed. Otherwise this page is
                        // hidden and the main page list is shown again.
                        if (CurPage == null)
                        {
                            IsEnabled = false;
                            MainWindowViewModel.Instance.IsPageShow = true;
                        }
                        else
                        {
                            switch (CurPage.ToString())
                            {
                                case Consts.BraveRelMax_MixButtom:
                                    if (MixButtomViewModel.Instance.CurPage != null)
                                    {
                                        MixButtomViewModel.Instance.PageCmd.Execute(Consts.Close);
                                    }
                                    else
                                    {
                                        IsEnabled = false;
                                        MainWindowViewModel.Instance.IsPageShow = true;
                                    }
                                    break;
                                case Consts.BraveRelMax_MixEnter:
                                    if (MixEnterViewModel.Instance.CurPage != null)
                                    {
                                        MixEnterViewModel.Instance.PageCmd.Execute(Consts.Close);
                                    }
                                    else
                                    {
                                        IsEnabled = false;
                                        MainWindowViewModel.Instance.IsPageShow = true;
                                    }
                                    break;
                                default:
                                    IsEnabled = false;
                                    MainWindowViewModel.Instance.IsPageShow = true;
                                    break;
                            }
                        }
                        break;
                    case NaviPageCMD.FACTORY_RESET:
                        // FACTORY_RESET and IAP_MODE queue a report and turn off hit testing. In
                        // this class, only the OPEN command turns hit testing back on.
                        FactoryResetCmd();
                        IsHitTestVisible = false;
                        break;
                    case NaviPageCMD.ABOUT:
                        CurPage = new Uri(Consts.BraveRelMax_About, UriKind.Relative);
                        break;
                    case NaviPageCMD.IAP_MODE:
                        IapModeCmd();
                        IsHitTestVisible = false;
                        break;
                    case NaviPageCMD.TEST:
                        IsEnabled = true;
                        break;
                    default:
                        break;
                }
            }
        }
        public unsafe void HidRcvProc(string dev_path, ref byte[] data)
        {
            // bufPtr starts at data[1], so header byte n is data[n+1]. pBuf is data[9], where the
            // payload begins. The first header byte chooses the branch: 0x02 is handled for
            // whichever device sent the report, and any other value is handled for the selected
            // device.
            fixed (byte* bufPtr = &data[1])
            {
                byte* pBuf = &bufPtr[8];
                switch (*bufPtr)
                {
                    case 0x02:
                        {
                            // Status reports can come from any connected device, not only the
                            // selected one, so the sender is found by its path.
                            int index = -1;
                            for (int i = 0; i < fastConnList.Count; i++)
                            {
                                if (fastConnList[i].dev_path == dev_path)
                                {
                                    index = i;
                                    break;
                                }
                            }
                            if ((index >= 0) && (index < fastConnList.Count))
                            {
                                switch (bufPtr[1])
                                {
                                    case 0xfd:
                                        // Queues a two-byte report 0x02, 0xfd into that device's
                                        // naviSendBuf. The ring has 8 slots, so writeAddr wraps
                                        // from 7 back to 0.
                                        Instance.fastConnList[index].hidDev.naviSendBuf.data[Instance.fastConnList[index].hidDev.naviSendBuf.writeAddr, 0] = 0x02;
                                        Instance.fastConnList[index].hidDev.naviSendBuf.data[Instance.fastConnList[index].hidDev.naviSendBuf.writeAddr, 1] = 0xfd;
                                        Instance.fastConnList[index].hidDev.naviSendBuf.writeAddr++;
                                        Instance.fastConnList[index].hidDev.naviSendBuf.writeAddr %= 8;
                                        break;
                                    case 0xfe:
                                        // Each such report raises a negative EnabledLevel by one,
                                        // up to 0.
                                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                        {
                                            MainWindowViewModel.Instance.EnabledLevel++;
                                        }
                                        break;
                                    case 0x01:
                                        fastConnList[index].is_low_power = bufPtr[2];
                                        fastConnList[index].is_mb_actived = bufPtr[3];
                                        fastConnList[index].mb_mode = bufPtr[4];
                                        // Two-byte values are little-endian: bufPtr[5]=0x34 and
                                        // bufPtr[6]=0x12 give 0x1234. main_gain reads byte 10 as
                                        // signed, so 0xFF becomes -1.
                                        fastConnList[index].eq_stream_speed = (ushort)(bufPtr[5] + (bufPtr[6] << 8));
                                        fastConnList[index].eq_spec_style = (ushort)(bufPtr[7] + (bufPtr[8] << 8));
                                        fastConnList[index].main_gain = (sbyte)bufPtr[10];
                                        fastConnList[index].spec_count = bufPtr[9];
                                        fastConnList[index].spec_gain = new sbyte[fastConnList[index].spec_count];
                                        fastConnList[index].light_sync_state = bufPtr[17];
                                        fastConnList[index].mini_rom_ver = bufPtr[18];
                                        // romMajor is the high nibble of mini_rom_ver, so 0x21
                                        // gives 2. The check runs on its own thread so the handler
                                        // continues meanwhile. For values of 2 or more it shows a
                                        // message and then kills the process.
                                        var romMajor = (byte)((fastConnList[index].mini_rom_ver >> 4) & 0x0f);

                                        Thread checkThread = new(() =>
                                        {
                                            if (romMajor >= 1)
                                            {
                                                if (romMajor >= 2)
                                                {
                                                    MessageBox.Show(Language.s245462, Language.s4718);
                                                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                                                }
                                            }
                                        });
                                        checkThread.Start();


                                        // bufPtr[11+k] is data[12+k], and the second condition
                                        // keeps that read inside the array. With spec_count 6 and
                                        // data.Length 16, only gains 0 to 3 are copied, and the
                                        // rest stay 0.
                                        for (uint k = 0; k < fastConnList[index].spec_count && 12 + k < data.Length; k++)
                                        {
                                            fastConnList[index].spec_gain[(int)k] = (sbyte)bufPtr[11 + k];
                                        }
                                        fastConnList[index].hidDev.ConnMode = UsbDevice.Mode.FAST_CONN;
                                        // Despite its name, isUnique becomes true when this path
                                        // is already in SyncList. In that case the app restarts
                                        // instead of adding a duplicate.
                                        bool isUnique = false;
                                        for (int j = 0; j < SyncDeviceViewModel.Instance.SyncList.Count; j++)
                                        {
                                            if (fastConnList[index].dev_path == SyncDeviceViewModel.Instance.SyncList[j].dev_path)
                                            {
                                                isUnique = true;
                                                break;
                                            }
                                        }
                                        if (!isUnique) { SyncDeviceViewModel.Instance.SyncList_Add(fastConnList[index]); }
                                        else { MainWindowViewModel.Restart(Language.s5780); }


                                        break;
                                    default:
                                        break;
                                }
                            }
                            else
                            {
                                MainWindowViewModel.Restart(Language.s5852);
                            }
                        }
                        break;
                    default:
                        {
                            // These reports are parsed only while a device is selected. Otherwise
                            // the sender must at least be a known device, or the app restarts.
                            if ((conn_index >= 0) && (conn_index < fastConnList.Count))
                            {
                                if (bufPtr[1] == 0x00)
                                {
                                    // Read replies are split into packets. Bytes 3–4 hold the
                                    // packet count and bytes 5–6 the 1-based packet index, both
                                    // little-endian. Every packet except the last carries 12
                                    // bytes, and byte 7 gives the length of the last one. Packet 3
                                    // lands at offset 24. A packet index of 0 gives -12, which as
                                    // uint is 4294967284, so CopyPack rejects it.
                                    ushort packIndex = (ushort)(bufPtr[5] + (bufPtr[6] << 8));
                                    ushort packCount = (ushort)(bufPtr[3] + (bufPtr[4] << 8));
                                    uint offset = (uint)((packIndex - 1) * 12);
                                    // srcSize is the number of bytes from pBuf to the end of data,
                                    // which caps how much one packet may copy.
                                    int srcSize = data.Length - 9;
                                    switch (bufPtr[2])
                                    {
                                        case 0x00:
                                            // g24_id is pinned while packets are copied in. After
                                            // the final packet, the channel is passed to
                                            // G24IDViewModel and the device-info request is
                                            // queued.
                                            fixed (G24_ID* pg24_id = &g24_id)
                                            {
                                                if (packIndex != packCount)
                                                {
                                                    CopyPack((byte*)pg24_id, sizeof(G24_ID), offset, pBuf, srcSize, 12);
                                                }
                                                else
                                                {
                                                    CopyPack((byte*)pg24_id, sizeof(G24_ID), offset, pBuf, srcSize, bufPtr[7]);
                                                    G24IDViewModel.Instance.NewChannel = G24_CHANNEL;
                                                    SendInitCmd(INIT_CMD.DEV_INFO);
                                                }
                                            }
                                            break;
                                        case 0xf0:
                                            byte[] idBytes = new byte[6]
                                            {
                                                pBuf[0],
                                                pBuf[1],
                                                pBuf[2],
                                                pBuf[3],
                                                pBuf[4],
                                                pBuf[5],
                                            };
                                            // The first four id bytes are joined in reverse order
                                            // as decimal numbers with no separator: bytes 1,2,3,4
                                            // give "4321". That text names a folder under
                                            // mainFolderPath\device\, created if missing.
                                            string idText = idBytes[3].ToString() + idBytes[2].ToString() + idBytes[1].ToString() + idBytes[0].ToString();
                                            devicePath = MainWindowViewModel.Instance.mainFolderPath + @"device\" + idText;
                                            if (!Directory.Exists(devicePath))
                                            {
                                                Directory.CreateDirectory(devicePath);
                                            }

                                            byte[] verBytes = new byte[4] { pBuf[6], pBuf[7], pBuf[8], pBuf[9] };
                                            // The version shows bytes 6 to 9 as dotted decimals,
                                            // such as 1.0.2.3. This reply is taken as a single
                                            // packet with no index check before DEV_INIT is
                                            // queued.
                                            RomVer = Language.Ver + verBytes[0].ToString() + '.' + verBytes[1].ToString() + '.' + verBytes[2].ToString() + '.' + verBytes[3].ToString();
                                            SendInitCmd(INIT_CMD.DEV_INIT);
                                            break;
                                        case 0x01:
                                            fixed (DevCfg* pdevCfg = &devCfg)
                                            {
                                                if (packIndex != packCount)
                                                {
                                                    CopyPack((byte*)pdevCfg, sizeof(DevCfg), offset, pBuf, srcSize, 12);
                                                }
                                                else
                                                {
                                                    CopyPack((byte*)pdevCfg, sizeof(DevCfg), offset, pBuf, srcSize, bufPtr[7]);
                                                    // Once devCfg is complete, bindings are notified by
                                                    // name, the selected entry's is_mb_actived is
                                                    // refreshed, and MB_INIT is queued.
                                                    onPropertyChanged(nameof(Bright));
                                                    onPropertyChanged(nameof(DevMode));
                                                    onPropertyChanged("USB_PROTOCOL");
                                                    onPropertyChanged("SOUND_CHANGE");
                                                    onPropertyChanged("G24_REMAP");
                                                    fastConnList[conn_index].is_mb_actived = Convert.ToByte(MixButtomActived);
                                                    SendInitCmd(INIT_CMD.MB_INIT);
                                                }
                                            }
                                            break;
                                        case 0x06:
                                            fixed (byte* pMB_Mode = &mix_buttom.mode)
                                            {
                                                // Copying starts at the mode field and runs to the
                                                // end of the struct, so any fields before mode are
                                                // never written here. If mode sits at offset 0, the
                                                // whole struct is filled.
                                                int mbSize = Marshal.SizeOf(typeof(MixButtom)) - (int)Marshal.OffsetOf(typeof(MixButtom), nameof(MixButtom.mode));
                                                if (packIndex != packCount)
                                                {
                                                    CopyPack(pMB_Mode, mbSize, offset, pBuf, srcSize, 12);
                                                }
                                                else
                                                {
                                                    CopyPack(pMB_Mode, mbSize, offset, pBuf, srcSize, bufPtr[7]);
                                                    if (conn_index != -1)
                                                    {
                                                        // The received settings are mirrored into the
                                                        // selected FastConn entry, so the per-device copy
                                                        // matches what the device reported.
                                                        fastConnList[conn_index].mb_mode = mix_buttom.mode;
                                                        fastConnList[conn_index].eq_stream_speed = mix_buttom.eq.stream_speed;
                                                        fastConnList[conn_index].eq_spec_style = mix_buttom.eq.spec_speed;
                                                        fastConnList[conn_index].main_gain = mix_buttom.eq.main_gain;
                                                        // Band count is fixed at 6 here; spec_gain is only
                                                        // rebuilt, from the config's six gains, when its
                                                        // length differs, so gains already held are kept.
                                                        fastConnList[conn_index].spec_count = 6;
                                                        if (fastConnList[conn_index].spec_gain == null || fastConnList[conn_index].spec_gain.Length != fastConnList[conn_index].spec_count)
                                                        {
                                                            fastConnList[conn_index].spec_gain = new sbyte[] { mix_buttom.eq.spec_gain1, mix_buttom.eq.spec_gain2, mix_buttom.eq.spec_gain3, mix_buttom.eq.spec_gain4, mix_buttom.eq.spec_gain5, mix_buttom.eq.spec_gain6 };
                                                        }
                                                        onPropertyChanged(nameof(MB_Mode));
                                                    }
                                                    SendInitCmd(INIT_CMD.MT_INIT);
                                                }
                                            }
                                            break;
                                        case 0x07:
                                            // The LED array is created with 8 entries the first
                                            // time; later replies reuse it. The copy starts at
                                            // led[0].actived and covers the whole array minus that
                                            // field's offset.
                                            if (mix_top.led == null)
                                            {
                                                mix_top.led = new MT_Led[8];
                                            }
                                            fixed (byte* ptr_led_actived = &mix_top.led[0].actived)
                                            {
                                                int ledSize = mix_top.led.Length * Marshal.SizeOf(typeof(MT_Led)) - (int)Marshal.OffsetOf(typeof(MT_Led), nameof(MT_Led.actived));
                                                if (packIndex != packCount)
                                                {
                                                    CopyPack(ptr_led_actived, ledSize, offset, pBuf, srcSize, 12);
                                                }
                                                else
                                                {
                                                    CopyPack(ptr_led_actived, ledSize, offset, pBuf, srcSize, bufPtr[7]);
                                                    SendInitCmd(INIT_CMD.ME_INIT);
                                                }
                                            }
                                            break;
                                        case 0x08:
                                            fixed (byte* ptr_ME_ME_Mode = &mix_enter.mode)
                                            {
                                                // Same scheme as MixButtom: bytes before mode are
                                                // left untouched. The last packet updates ME_Mode
                                                // and queues INIT_END.
                                                int meSize = Marshal.SizeOf(typeof(MixEnter)) - (int)Marshal.OffsetOf(typeof(MixEnter), nameof(MixEnter.mode));
                                                if (packIndex != packCount)
                                                {
                                                    CopyPack(ptr_ME_ME_Mode, meSize, offset, pBuf, srcSize, 12);
                                                }
                                                else
                                                {
                                                    CopyPack(ptr_ME_ME_Mode, meSize, offset, pBuf, srcSize, bufPtr[7]);
                                                    onPropertyChanged(nameof(ME_Mode));
                                                    SendInitCmd(INIT_CMD.INIT_END);
                                                }
                                            }
                                            break;
                                        case 0xfe:
                                            // End of the init chain: the device goes to NORMAL
                                            // mode, both loading flags are cleared, and a negative
                                            // EnabledLevel moves up by one.
                                            if (conn_index != -1)
                                            {
                                                fastConnList[conn_index].hidDev.ConnMode = UsbDevice.Mode.NORMAL;
                                                IsLoading = false;
                                                IsFirstLoad = false;
                                                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                                {
                                                    MainWindowViewModel.Instance.EnabledLevel++;
                                                }
                                            }
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                int devIndex = -1;
                                for (int i = 0; i < fastConnList.Count; i++)
                                {
                                    if (fastConnList[i].dev_path == dev_path)
                                    {
                                        devIndex = i;
                                        break;
                                    }
                                }
                                if ((devIndex < 0) || (devIndex >= fastConnList.Count))
                                {
                                    MainWindowViewModel.Restart(Language.s5852);
                                }
                            }
                        }
                        break;
                }
            }
        }

        private static unsafe void CopyPack(byte* dst, int dstSize, uint offset, byte* src, int srcSize, int count)
        {
            // Out-of-range packets are dropped silently. count must fit both the source and the
            // space left after offset. For example, with an 8-byte G24_ID, a 12-byte packet at
            // offset 0 fails because 12 > 8 - 0. The check subtracts offset only after confirming
            // offset ≤ dstSize.
            if (count < 0 || count > srcSize || offset > (uint)dstSize || count > dstSize - (int)offset)
            {
                return;
            }
            memcpy(dst + offset, src, count);
        }

        private void SendInitCmd(INIT_CMD cmd)
        {
            // Queues a three-byte report 0x08, 0x00, cmd into sendBuf. That ring has 512 slots, so
            // writeAddr wraps from 511 to 0. Nothing is queued when no device is selected.
            if (conn_index != -1)
            {
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = 0x00;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        public override void PageThread_Proc()
        {
            if (conn_index != -1)
            {
                // Packs the current devCfg into one naviSendBuf slot. The 16-bit speeds go low
                // byte first: a breath_speed of 0x0102 puts 0x02 at position 8 and 0x01 at
                // position 9.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0x02;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 2] = devCfg.bright;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 3] = devCfg.dev_mode;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 4] = devCfg.buttom_actived;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 5] = devCfg.enter_actived;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 6] = devCfg.top_actived;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 7] = devCfg.sync_actived;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 8] = (byte)devCfg.breath_speed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 9] = (byte)(devCfg.breath_speed >> 8);
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 10] = (byte)devCfg.gradient_speed;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 11] = (byte)(devCfg.gradient_speed >> 8);
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }
        public void NAVI_OFF_SAVE_CMD()
        {
            // Queues the two-byte report 0x08, 0xf2. UnloadedCmd_Execute calls this when the page
            // closes while the device is still present.
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xf2;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }
        private void FactoryResetCmd()
        {
            // Queues the two-byte report 0x08, 0xcc for the FACTORY_RESET page command, using the
            // same 8-slot ring as the other settings reports.
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xcc;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }
        private void IapModeCmd()
        {
            // Queues the two-byte report 0x08, 0xdd for the IAP_MODE page command. It does nothing
            // when conn_index is -1.
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xdd;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }
    }
}
