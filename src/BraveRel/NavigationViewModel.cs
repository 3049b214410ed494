/*
 * Singleton view model for the navigation page of one connected HID device, chosen from
 * fastConnList through conn_index. Page commands either swap the shown sub-page URI or queue short
 * command packets into the device's ring buffers. OPEN puts the device in INIT mode and queues
 * INIT_START. HidRcvProc then reassembles each multi-packet reply into g24_id, devCfg, mix_buttom,
 * mix_top or mix_enter, and every completed payload queues the next INIT_CMD, so setup advances
 * one reply at a time until an eof reply returns the device to NORMAL mode. Property setters edit
 * devCfg and bump newTaskID. PageThread_Proc queues the current config, and Hid_Disconnected keeps
 * conn_index pointing at the same entry as the list shrinks.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.IO;
using USBLib;
using RenraDex.LightSync;
using RenraDex;
using Microsoft.Win32;
using Helpers;

namespace RenraDex.Keyboard.BraveRel
{
    /// <summary>
    /// Both Instance.fastConnList and the bare fastConnList are used below. They refer to the same
    /// list only when this object is the one held in Instance.
    /// </summary>
    public class NavigationViewModel : ViewModelBase
    {
        private static NavigationViewModel instance;

        static public NavigationViewModel Instance
        {
            get
            {
                // The instance is created on first read. A later assignment through the setter
                // replaces it for every caller of Instance.
                if (NavigationViewModel.instance == null)
                    NavigationViewModel.instance = new NavigationViewModel();
                return NavigationViewModel.instance;
            }
            set { NavigationViewModel.instance = value; }
        }

        public NavigationViewModel()
        {
        }

        /// <summary>
        /// Holds one entry per connected device, matched by dev_path. Entries are added elsewhere
        /// and removed in Hid_Disconnected.
        /// </summary>
        public List<FastConn> fastConnList = new List<FastConn>();
        /// <summary>
        /// Index into fastConnList of the device whose page is open, or -1 when none is. Most
        /// senders test for -1 before indexing, but several setters and the MIX_BUTTOM command
        /// index it directly, so they assume a page is open.
        /// </summary>
        public int conn_index = -1;

        /// <summary>
        /// HidRcvProc fills these four structures byte by byte with memcpy. Their in-memory layout
        /// must therefore match the byte order of the device payloads.
        /// </summary>
        public DevCfg devCfg;
        public MixButtom mix_buttom;
        public MixTop mix_top;
        public MixEnter mix_enter;

        private string userFolderPath;
        private string userCfgPath;
        private bool isLoading;
        private bool isFirstLoad;
        private bool isHitTestVisible;
        public G24_ID g24_id;
        private string rom_ver;

        /// <summary>
        /// Under the default sequential layout this is a uint followed by a byte, padded to 8
        /// bytes. sizeof(G24_ID) is 8, and that is the bound HidRcvProc checks against.
        /// </summary>
        public struct G24_ID
        {
            public uint g24_addr;
            public byte g24_channel;
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        private byte[] temp_buf = new byte[24 * 1024];

        /// <summary>
        /// Raw byte copy with no bounds checking of its own. Every call in HidRcvProc except the
        /// rom_ver case is preceded by a CopyFits test.
        /// </summary>
        [DllImport("msvcrt.dll", EntryPoint = "memcpy", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void memcpy(void* dst, void* src, int count);

        /// <summary>
        /// Returns true when count bytes written at offset stay inside a destination of dstSize
        /// bytes and the source holds at least count bytes. Example: offset 0, count 12, dstSize 8
        /// gives 12 &gt; 8, so false. Offset 0, count 8 passes.
        /// </summary>
        private static bool CopyFits(int offset, int count, int dstSize, int srcSize)
        {
            return offset >= 0 && count <= srcSize && offset + count <= dstSize;
        }

        /// <summary>
        /// Maps the current page URI back to a command. Only the MixButtom page is recognised; any
        /// other page, or no page, yields NULL. So only a repeated MIX_BUTTOM, or NULL itself, is
        /// treated as "already there" by PageCmd_Execute.
        /// </summary>
        private NaviPageCMD NaviPageCMD(Uri uri)
        {
            if (uri == null)
                return RenraDex.Keyboard.BraveRel.NaviPageCMD.NULL;
            else if (uri.ToString() == "Keyboard/BraveRel/Page/MixButtom.xaml")
                return RenraDex.Keyboard.BraveRel.NaviPageCMD.MIX_BUTTOM;
            return RenraDex.Keyboard.BraveRel.NaviPageCMD.NULL;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an enum member, matched case-insensitively. A
            // non-string throws InvalidCastException and an unknown name throws from Enum.Parse.
            NaviPageCMD page = (NaviPageCMD)Enum.Parse(typeof(NaviPageCMD), (string)parameter, true);
            // Commands matching the page already shown are ignored. By the mapping above, this
            // only suppresses re-opening MixButtom.
            if (page != NaviPageCMD(CurPage))
            {
                switch (page)
                {
                    case RenraDex.Keyboard.BraveRel.NaviPageCMD.KEY_PROG:
                    case RenraDex.Keyboard.BraveRel.NaviPageCMD.MIX_ATTACH:
                        break;
                    case RenraDex.Keyboard.BraveRel.NaviPageCMD.OPEN:
                        // The page thread is created once. mre.Set releases it again after
                        // UnloadedCmd_Execute paused it with mre.Reset.
                        if (tPage == null)
                            PageThreadInit(30);
                        mre.Set();
                        IsEnabled = true;
                        IsHitTestVisible = true;
                        // The device is switched to INIT mode before INIT_START is queued, and the
                        // replies to that request drive the whole setup chain in HidRcvProc.
                        if (conn_index != -1)
                            fastConnList[conn_index].hidDev.ConnMode = UsbDevice.Mode.INIT;
                        else
                            MainWindowViewModel.Restart("PageCmd_Execute error: conn_index == -1");
                        Send_Init_Begin(INIT_CMD.INIT_START);
                        break;
                    case RenraDex.Keyboard.BraveRel.NaviPageCMD.G24_ID:
                        CurPage = new Uri("Keyboard/BraveRel/Page/G24ID.xaml", UriKind.Relative);
                        break;
                    case RenraDex.Keyboard.BraveRel.NaviPageCMD.MIX_BUTTOM:
                        // Requires an open device. It clears the device's light_sync_state and the
                        // MixButtom sub-page, so the page always opens at its top level.
                        fastConnList[conn_index].light_sync_state = 0;
                        MixButtomViewModel.Instance.CurPage = null;
                        CurPage = new Uri("Keyboard/BraveRel/Page/MixButtom.xaml", UriKind.Relative);
                        break;
                    case RenraDex.Keyboard.BraveRel.NaviPageCMD.MIX_TOP:
                        CurPage = new Uri("Keyboard/BraveRel/Page/MixTop.xaml", UriKind.Relative);
                        break;
                    case RenraDex.Keyboard.BraveRel.NaviPageCMD.MIX_ENTER:
                        MixEnterViewModel.Instance.CurPage = null;
                        CurPage = new Uri("Keyboard/BraveRel/Page/MixEnter.xaml", UriKind.Relative);
                        break;
                    case RenraDex.Keyboard.BraveRel.NaviPageCMD.CLOSE:
                        // CLOSE backs out one level. With no page it hides this view at once. On
                        // MixButtom or MixEnter it first closes an open sub-page through that view
                        // model's SUB_CLOSE, and only when none is open does it hide this view and
                        // show the main page.
                        if (CurPage == null)
                        {
                            IsEnabled = false;
                            MainWindowViewModel.Instance.IsPageShow = true;
                            break;
                        }
                        switch (CurPage.ToString())
                        {
                            case "Keyboard/BraveRel/Page/MixButtom.xaml":
                                if (MixButtomViewModel.Instance.CurPage != null)
                                    MixButtomViewModel.Instance.PageCmd.Execute("SUB_CLOSE");
                                else
                                {
                                    IsEnabled = false;
                                    MainWindowViewModel.Instance.IsPageShow = true;
                                }
                                break;
                            case "Keyboard/BraveRel/Page/MixEnter.xaml":
                                if (MixEnterViewModel.Instance.CurPage != null)
                                    MixEnterViewModel.Instance.PageCmd.Execute("SUB_CLOSE");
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
                        break;
                    case RenraDex.Keyboard.BraveRel.NaviPageCMD.FACTORY_RESET:
                        // After the reset or IAP command is queued, hit testing is turned off. In
                        // this class only OPEN turns it back on.
                        Send_BraveRel_Factory_Reset();
                        IsHitTestVisible = false;
                        break;
                    case RenraDex.Keyboard.BraveRel.NaviPageCMD.ABOUT:
                        CurPage = new Uri("Keyboard/BraveRel/Page/About.xaml", UriKind.Relative);
                        break;
                    case RenraDex.Keyboard.BraveRel.NaviPageCMD.IAP_MODE:
                        Send_BraveRel_IAP_Mode();
                        IsHitTestVisible = false;
                        break;
                    case RenraDex.Keyboard.BraveRel.NaviPageCMD.TEST:
                        // TEST only re-enables the view; it sends nothing and changes no page.
                        IsEnabled = true;
                        break;
                    case RenraDex.Keyboard.BraveRel.NaviPageCMD.NULL:
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Handles removal of a device. The sender must be a UsbDevice, because its DevPath is read
        /// through an `as` cast.
        /// </summary>
        public void Hid_Disconnected(object sender, EventArgs e)
        {
            int i;
            int disconn_index = -1;
            for (i = 0; i < fastConnList.Count; i++)
            {
                if ((sender as UsbDevice).DevPath == fastConnList[i].dev_path)
                {
                    disconn_index = i;
                    break;
                }
            }

            // The sync list and music module are told about the removal before the entry leaves
            // fastConnList, since both are passed the entry or its path.
            if (disconn_index != -1)    //设备被销毁时，处理所有相关事件
            {
                SyncDeviceViewModel.Instance.SyncList_Remove(fastConnList[disconn_index].dev_path);
                CommonMusic.Instance.DisConnect(fastConnList[disconn_index]);
                fastConnList.RemoveAt(disconn_index);
            }

            // If the removed entry was the open one, the page is closed and conn_index cleared.
            if (disconn_index == conn_index)
            {
                conn_index = -1;
                CurPage = null;
                IsEnabled = false;
                MainWindowViewModel.Instance.IsPageShow = true;
            }
            else if(disconn_index<conn_index)
            {
                // Removing an entry before the open one shifts it down. Example: list [A,B,C] with
                // C open at 2; removing B leaves C at 1, so conn_index becomes 1.
                conn_index--;
            }
        }

        public override bool LoadedCmd_CanExecute(object parameter)
        {
            return true;
        }

        #region 子界面加载和关闭函数
        /// <summary>
        /// Finds the entry whose dev_path equals MainWindowViewModel.newDevPath. If none matches,
        /// conn_index keeps its previous value and the range and hidDev checks call Restart.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsLoading = true;
            int i;
            for (i = 0; i < fastConnList.Count; i++)
            {
                if(fastConnList[i].dev_path == MainWindowViewModel.Instance.newDevPath)
                {
                    conn_index = i;
                    break;
                }
            }
            if (conn_index < 0 || conn_index > fastConnList.Count - 1)
                MainWindowViewModel.Restart("LoadedCmd_Execute error: conn_index error");
            if (fastConnList[conn_index].hidDev == null)
                MainWindowViewModel.Restart("LoadedCmd_Execute error: conn_index error");

            MainWindowViewModel.Instance.curUsbDev = fastConnList[conn_index].hidDev;

            // OPEN is issued only after curUsbDev points at the chosen device, so the init packets
            // and the shared current device agree.
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // The save command is queued while conn_index is still valid, because
            // NAVI_OFF_SAVE_CMD does nothing once it is -1.
            if (conn_index != -1)
            {
                if (conn_index > fastConnList.Count - 1)
                    MainWindowViewModel.Restart("UnloadedCmd error: conn_index error");
                else if (fastConnList[conn_index].hidDev != null)
                    NAVI_OFF_SAVE_CMD();
            }

            if (tPage != null)
            {
                // Pauses the page thread and copies newTaskID into oldTaskID, so both counters
                // match when the page is opened again.
                mre.Reset();
                oldTaskID = newTaskID;
            }
            conn_index = -1;
            MainWindowViewModel.Instance.PageCmd.Execute("CLOSE");
        }
        #endregion

        /// <summary>
        /// data[0] is skipped: ptr points at data[1], and bufferProc at data[9], where the payload
        /// of a sync-module reply starts. ptr[0] selects the branch: 2 means a per-device
        /// fast-connection report, and anything else is a sync-module reply.
        /// </summary>
        public unsafe void HidRcvProc(string dev_path, ref byte[] data)
        {
            fixed (byte* ptr = &data[1])
            {
                byte* bufferProc = &ptr[8];

                if (*ptr == 2)//Endpoint 4 cmd
                {
                    // The report is matched to its device by dev_path. An unknown path calls
                    // Restart.
                    int fastConn_index = -1;
                    int i;
                    for (i = 0; i < fastConnList.Count; i++)
                    {
                        if (fastConnList[i].dev_path == dev_path)
                        {
                            fastConn_index = i;
                            break;
                        }
                    }
                    if (fastConn_index >= 0 && fastConn_index < fastConnList.Count)
                    {
                        byte cmd= ptr[1];
                        switch (cmd)
                        {
                            case 0xFD://延长包
                                // Answers by queuing a two-byte packet (2, 0xFD) into that
                                // device's naviSendBuf. That ring has 8 slots, so writeAddr wraps,
                                // e.g. 7 becomes 8 and then 0.
                                Instance.fastConnList[fastConn_index].hidDev.naviSendBuf.data[Instance.fastConnList[fastConn_index].hidDev.naviSendBuf.writeAddr, 0] = 2;
                                Instance.fastConnList[fastConn_index].hidDev.naviSendBuf.data[Instance.fastConnList[fastConn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xFD;
                                Instance.fastConnList[fastConn_index].hidDev.naviSendBuf.writeAddr++;
                                Instance.fastConnList[fastConn_index].hidDev.naviSendBuf.writeAddr %= 8;
                                break;
                            case 0xFE://eof
                                // EnabledLevel only counts upward while it is negative, so it
                                // never passes 0 here.
                                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                    MainWindowViewModel.Instance.EnabledLevel++;
                                break;
                            case 0x01://fast_conn
                                
                                // Byte map: ptr[2] low power, ptr[3] mix-buttom active, ptr[4]
                                // mode, ptr[5..6] and ptr[7..8] little-endian 16-bit speeds,
                                // ptr[9] gain count, ptr[10] signed main gain, ptr[11..] gains,
                                // ptr[17] light sync, ptr[18] rom byte. Example: ptr[5]=0x34 and
                                // ptr[6]=0x12 give eq_stream_speed 0x1234.
                                fastConnList[fastConn_index].is_low_power = ptr[2];
                                fastConnList[fastConn_index].is_mb_actived = ptr[3];
                                fastConnList[fastConn_index].mb_mode = ptr[4];
                                fastConnList[fastConn_index].eq_stream_speed = (ushort)(ptr[5] + (ptr[6] << 8));
                                fastConnList[fastConn_index].eq_spec_style = (ushort)(ptr[7] + (ptr[8] << 8));

                                fastConnList[fastConn_index].main_gain = (sbyte)ptr[10];
                                fastConnList[fastConn_index].spec_count = ptr[9];
                                // A fresh array sized by the reported count replaces any earlier
                                // one, so a count of 0 yields an empty array.
                                fastConnList[fastConn_index].spec_gain = new sbyte[fastConnList[fastConn_index].spec_count];

                                fastConnList[fastConn_index].light_sync_state = ptr[17];

                                fastConnList[fastConn_index].mini_rom_ver = ptr[18];
                                // The board number is the high nibble of mini_rom_ver, e.g. 0x32
                                // gives 3.
                                byte board = (byte)((fastConnList[fastConn_index].mini_rom_ver >> 4) & 0x0F);//高4位
                                Thread board_check = new Thread(() =>
                                {
                                    if (board >= 1 && board >= 3)
                                    {
                                        MessageBox.Show("您的设备不支持Mix Speed功能，请插入支持Mix Speed的设备", "提示");
                                        Process.GetCurrentProcess().Kill();
                                    }
                                });
                                // The check runs on its own thread, so HidRcvProc carries on
                                // without waiting for the message box.
                                board_check.Start();

                                unsafe
                                {
                                    uint k;
                                    // The gains are read as signed bytes starting at ptr[11]. With
                                    // six gains they fill ptr[11] to ptr[16], just before the
                                    // light-sync byte at ptr[17].
                                    for (k = 0; k < fastConnList[fastConn_index].spec_count; k++)
                                        fastConnList[fastConn_index].spec_gain[k] = *((sbyte*)ptr + 11 + k);
                                }

                                fastConnList[fastConn_index].hidDev.ConnMode = UsbDevice.Mode.FAST_CONN;

                                //只保留最新发出连接请求的一个zone灯光同步通讯句柄
                                bool dev_exist = false;
                                // A device path may be registered with SyncDeviceViewModel only
                                // once. A second fast_conn from the same path calls Restart
                                // instead of adding a duplicate.
                                for (i = 0; i < SyncDeviceViewModel.Instance.SyncList.Count; i++)
                                {
                                    if (fastConnList[fastConn_index].dev_path == SyncDeviceViewModel.Instance.SyncList[i].dev_path)
                                    {
                                        dev_exist = true;
                                        break;
                                    }
                                }
                                if (dev_exist == false)
                                {
                                    SyncDeviceViewModel.Instance.SyncList_Add(fastConnList[fastConn_index]);
                                }
                                else
                                {
                                    MainWindowViewModel.Restart("Error:\tcall zone login more than one");
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        MainWindowViewModel.Restart("HidRcvProc error: fastConn_index error");
                    }
                    bufferProc = null;
                }
                else//EP7 cmd 设备sync module返回的cmd
                {
                    ushort total, num;
                    byte cmd;
                    int first;
                    // Sync-module replies are applied only while a page is open. dev_path is not
                    // compared here: the payload goes into this view model's structures.
                    if (conn_index >= 0 && conn_index < fastConnList.Count)    //只有打开图形界面的HID设备才处理返回值
                    {
                        // Header: ptr[2] is the payload kind, and ptr[3..4] and ptr[5..6] are
                        // little-endian counts. The value read into total is the 1-based packet
                        // number and sets the write offset (total-1)*12. A packet is the last one
                        // when total equals num, and then ptr[7] gives its byte count.
                        if (ptr[1] == 0)
                        {
                            total = (ushort)(ptr[5] + (ptr[6] << 8));
                            num = (ushort)(ptr[3] + (ptr[4] << 8));
                            // Example: a 20-byte structure arrives as two packets. The packet with
                            // total=1 copies 12 bytes to offset 0. The packet with total=2 and
                            // num=2 copies ptr[7]=8 bytes to offset 12.
                            first = (total - 1) * 12;
                            cmd = ptr[2];
                            switch (cmd)
                            {
                                case 0x00://g24_id
                                    // Rejected packets are dropped without a reply, so the init
                                    // chain stops there. Here the bound is the 8-byte G24_ID.
                                    if (!CopyFits(first, total != num ? 12 : ptr[7], sizeof(G24_ID), data.Length - 9))
                                        break;
                                    unsafe
                                    {
                                        fixed (void* g24 = &g24_id)
                                        {
                                            void* addr_g24 = (Byte*)g24 + first;
                                            if(total!=num)
                                            {
                                                memcpy((void*)addr_g24, bufferProc, 12);
                                            }
                                            else
                                            {
                                                memcpy((void*)addr_g24, bufferProc, ptr[7]);
                                                // Once the last packet arrives, the new channel is
                                                // pushed to G24IDViewModel and the device-info
                                                // request is queued.
                                                G24IDViewModel.Instance.NewChannel = G24_CHANNEL;
                                                Send_Init_Begin(INIT_CMD.DEV_INFO);
                                            }
                                            addr_g24 = null;
                                        }
                                    }
                                    break;
                                // This reply has no CopyFits check. It reads bufferProc[0..9]
                                // directly, so the report must hold at least 19 bytes.
                                case 0xF0://rom_ver
                                    byte[] ver_addr = new byte[6];
                                    ver_addr[0] = bufferProc[0];
                                    ver_addr[1] = bufferProc[1];
                                    ver_addr[2] = bufferProc[2];
                                    ver_addr[3] = bufferProc[3];
                                    ver_addr[4] = bufferProc[4];
                                    ver_addr[5] = bufferProc[5];
                                    // Bytes 3,2,1,0 are written as decimal numbers with no
                                    // separator, e.g. bytes 1,2,3,4 give "4321". That string names
                                    // the per-user config folder, which is created if it is
                                    // missing.
                                    string addr = ver_addr[3].ToString() + ver_addr[2].ToString() + ver_addr[1].ToString()
                                            + ver_addr[0].ToString();

                                    userFolderPath = MainWindowViewModel.Instance.mainFolderPath + "/Configs/Users/" + addr + "/";
                                    if (!Directory.Exists(userFolderPath))
                                        Directory.CreateDirectory(userFolderPath);

                                    byte[] ver = new byte[4];
                                    ver[0] = bufferProc[6];
                                    ver[1] = bufferProc[7];
                                    ver[2] = bufferProc[8];
                                    ver[3] = bufferProc[9];
                                    RomVer = "V:" + ver[0].ToString() + "." + ver[1].ToString() + "."
                                            + ver[2].ToString() + "." + ver[3].ToString();
                                    Send_Init_Begin(INIT_CMD.DEV_INIT);
                                    break;
                                case 0x01://cfg
                                    if (!CopyFits(first, total != num ? 12 : ptr[7], sizeof(DevCfg), data.Length - 9))
                                        break;
                                    unsafe
                                    {
                                        fixed (void* addr_cfg = &devCfg)
                                        {
                                            void* addr_cfg_val = (Byte*)addr_cfg + first;
                                            if (total != num)
                                            {
                                                memcpy((void*)addr_cfg_val, bufferProc, 12);
                                            }
                                            else
                                            {
                                                memcpy((void*)addr_cfg_val, bufferProc, ptr[7]);
                                                // The bound properties are notified only after the
                                                // whole structure has arrived, so the UI never shows
                                                // a half-copied config.
                                                RaisePropertyChanged("Bright");
                                                RaisePropertyChanged("DevMode");
                                                RaisePropertyChanged("MixButtomActived");
                                                RaisePropertyChanged("MixTopActived");
                                                RaisePropertyChanged("MixEnterActived");
                                                // The entry's mix-buttom state is taken from the
                                                // freshly loaded config before MB_INIT is queued.
                                                fastConnList[conn_index].is_mb_actived = Convert.ToByte(MixButtomActived);//初始化金枪鱼的拔插状态
                                                Send_Init_Begin(INIT_CMD.MB_INIT);
                                            }
                                            addr_cfg_val = null;
                                        }
                                    }
                                    break;
                                case 0x06://mix_buttom
                                    if (!CopyFits(first, total != num ? 12 : ptr[7], sizeof(MixButtom), data.Length - 9))
                                        break;
                                    unsafe
                                    {
                                        // The copy starts at the address of mode, so mode must be
                                        // the first field of MixButtom for offset 0 to line up
                                        // with the payload.
                                        fixed (void* dst = &mix_buttom.mode)
                                        {
                                            void* v_dst = (Byte*)dst + first;
                                            if (total != num)
                                            {
                                                memcpy((void*)v_dst, bufferProc, 12);
                                            }
                                            else
                                            {
                                                memcpy((void*)v_dst, bufferProc, ptr[7]);
                                                if (conn_index != -1)
                                                {
                                                    fastConnList[conn_index].mb_mode = mix_buttom.mode;
                                                    fastConnList[conn_index].eq_stream_speed = mix_buttom.eq.stream_speed;
                                                    fastConnList[conn_index].eq_spec_style = mix_buttom.eq.spec_speed;
                                                    fastConnList[conn_index].main_gain = mix_buttom.eq.main_gain;
                                                    // The gain count is fixed at 6 here. The array is
                                                    // rebuilt only when it is null or has another
                                                    // length, so an existing six-element array from
                                                    // fast_conn keeps its values.
                                                    fastConnList[conn_index].spec_count = 6;
                                                    if (fastConnList[conn_index].spec_gain == null || fastConnList[conn_index].spec_gain.Length != fastConnList[conn_index].spec_count)
                                                    {
                                                        fastConnList[conn_index].spec_gain = new sbyte[] { mix_buttom.eq.spec_gain1, mix_buttom.eq.spec_gain2, mix_buttom.eq.spec_gain3, mix_buttom.eq.spec_gain4, mix_buttom.eq.spec_gain5, mix_buttom.eq.spec_gain6 };
                                                    }
                                                    RaisePropertyChanged("MB_Mode");
                                                }
                                                Send_Init_Begin(INIT_CMD.MT_INIT);
                                            }
                                            v_dst = null;
                                        }
                                    }
                                    break;
                                case 0x07://mix_top
                                    // The LED array is allocated with 8 elements on first use. The
                                    // bound is the whole array, 8 * sizeof(MT_Led) bytes.
                                    if (mix_top.led == null)
                                        mix_top.led = new MT_Led[8];
                                    if (!CopyFits(first, total != num ? 12 : ptr[7], mix_top.led.Length * sizeof(MT_Led), data.Length - 9))
                                        break;
                                    unsafe
                                    {
                                        // Pinning the first element's actived field pins the
                                        // array. The copy then runs across consecutive elements,
                                        // so actived must be MT_Led's first field.
                                        fixed (void* dst = &mix_top.led[0].actived)
                                        {
                                            void* v_dst = (Byte*)dst + first;
                                            if (total != num)
                                            {
                                                memcpy((void*)v_dst, bufferProc, 12);
                                            }
                                            else
                                            {
                                                memcpy((void*)v_dst, bufferProc, ptr[7]);
                                                Send_Init_Begin(INIT_CMD.ME_INIT);
                                            }
                                            v_dst = null;
                                        }
                                    }
                                    break;
                                case 0x08://mix_enter
                                    if (!CopyFits(first, total != num ? 12 : ptr[7], sizeof(MixEnter), data.Length - 9))
                                        break;
                                    unsafe
                                    {
                                        // As with MixButtom, mode must lead MixEnter. The last
                                        // packet notifies ME_Mode and queues INIT_END.
                                        fixed (void* dst = &mix_enter.mode)
                                        {
                                            void* v_dst = (Byte*)dst + first;
                                            if (total != num)
                                            {
                                                memcpy((void*)v_dst, bufferProc, 12);
                                            }
                                            else
                                            {
                                                memcpy((void*)v_dst, bufferProc, ptr[7]);
                                                RaisePropertyChanged("ME_Mode");
                                                Send_Init_Begin(INIT_CMD.INIT_END);
                                            }
                                            v_dst = null;
                                        }
                                    }
                                    break;
                                case 0xFE://eof
                                    {
                                        // The eof reply ends setup: the device goes back to NORMAL
                                        // mode and the loading flags clear.
                                        if (conn_index == -1)
                                            break;
                                        fastConnList[conn_index].hidDev.ConnMode = UsbDevice.Mode.NORMAL;

                                        IsLoading = false;
                                        IsFirstLoad = false;
                                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                        {
                                            MainWindowViewModel.Instance.EnabledLevel++;
                                        }
                                        break;
                                    }
                                default:
                                    break;
                            }
                        }
                    }
                    else//不在图形界面中
                    {
                        // Outside the page, a sync-module reply only verifies that its device is
                        // known. An unknown path calls Restart, and the payload is ignored.
                        int index = -1;
                        for (int i = 0; i < fastConnList.Count; i++)
                        {
                            if (fastConnList[i].dev_path == dev_path)
                            {
                                index = i;
                                break;
                            }
                        }
                        if(index < 0 || index >= fastConnList.Count)
                            MainWindowViewModel.Restart("HidRcvProc error: fastConn_index error");
                        
                    }
                    bufferProc = null;
                }
            }
        }

        /// <summary>
        /// Queues a three-byte request (8, 0, init_cmd) into sendBuf, a ring of 512 slots, e.g.
        /// writeAddr 511 wraps to 0. With no open device it does nothing.
        /// </summary>
        private void Send_Init_Begin(INIT_CMD init_cmd)
        {
            if (conn_index != -1)
            {              
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = 0;
                fastConnList[conn_index].hidDev.sendBuf.data[fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)init_cmd;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
                fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;

            }
        }
        #region 定时器发送
        /// <summary>
        /// Queues one 12-byte config packet into the open device's naviSendBuf. Bytes 4 to 6 carry
        /// the buttom, enter and top flags in that order.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (conn_index != -1)
            {
                #region 发送config数据
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 2;

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 2] = devCfg.bright;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 3] = devCfg.dev_mode;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 4] = devCfg.buttom_actived;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 5] = devCfg.enter_actived;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 6] = devCfg.top_actived;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 7] = devCfg.sync_actived;
                // The 16-bit speeds are split little-endian with unchecked casts that keep the low
                // 8 bits, e.g. breath_speed 0x0190 gives byte 8 = 0x90 and byte 9 = 0x01.
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 8] = unchecked((byte)(devCfg.breath_speed));
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 9] = unchecked((byte)(devCfg.breath_speed >> 8));
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 10] = unchecked((byte)(devCfg.gradient_speed));
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 11] = unchecked((byte)(devCfg.gradient_speed >> 8));

                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
                #endregion
            }
        }
        #endregion

        //上位机通知金枪鱼退出发送状态并保存设置
        public void NAVI_OFF_SAVE_CMD()
        {
            // Queues the two-byte packet (8, 242). UnloadedCmd_Execute calls this before it clears
            // conn_index.
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 242;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        private void Send_BraveRel_Factory_Reset()
        {
            // Queues (8, 204) for FACTORY_RESET. Like every naviSendBuf sender, it wraps writeAddr
            // at 8.
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 204;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        private void Send_BraveRel_IAP_Mode()
        {
            // Queues (8, 221) for IAP_MODE. Nothing is queued while no device is open.
            if (conn_index != -1)
            {
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 8;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.data[Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 221;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
                Instance.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
            }
        }

        #region 访问器

        /// <summary>
        /// Set true by LoadedCmd_Execute and false when the eof reply arrives.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return isLoading;
            }
            set
            {
                isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        public bool IsFirstLoad
        {
            get
            {
                return isFirstLoad;
            }
            set
            {
                isFirstLoad = value;
                RaisePropertyChanged("IsFirstLoad");
            }
        }

        public bool IsHitTestVisible
        {
            get
            {
                return isHitTestVisible;
            }
            set
            {
                isHitTestVisible = value;
                RaisePropertyChanged("IsHitTestVisible");
            }
        }

        public byte Bright
        {
            get
            {
                return devCfg.bright;
            }
            set
            {
                // Each edit increments newTaskID, the counter UnloadedCmd_Execute copies into
                // oldTaskID.
                devCfg.bright = value;
                newTaskID++;
                RaisePropertyChanged("Bright");
            }
        }

        public string G24_ADDR
        {
            get
            {
                // Upper-case hex without leading zeros, e.g. 0x00AB12 shows as "AB12".
                return g24_id.g24_addr.ToString("X");
            }
        }

        public byte G24_CHANNEL { get { return g24_id.g24_channel; } }
        /// <summary>
        /// The stored channel is zero-based, so channel 0 is shown as 1.
        /// </summary>
        public int G24_CHANNEL_TEXT { get { return g24_id.g24_channel + 1; } }

        public byte DevMode
        {
            get
            {
                return devCfg.dev_mode;
            }
            set
            {
                devCfg.dev_mode = value;
                newTaskID++;
                RaisePropertyChanged("DevMode");
            }
        }

        public int MB_Mode
        {
            get
            {
                return Instance.mix_buttom.mode;
            }
            set
            {
                // The int is truncated to a byte, e.g. 300 becomes 44. When a page is open, the
                // value is mirrored into the device entry.
                Instance.mix_buttom.mode = (byte)value;
                if (conn_index != -1)
                    fastConnList[conn_index].mb_mode = (byte)value;
                RaisePropertyChanged("MB_Mode");
            }
        }

        public int ME_Mode
        {
            get
            {
                return Instance.mix_enter.mode;
            }
            set
            {
                Instance.mix_enter.mode = (byte)value;
                RaisePropertyChanged("ME_Mode");
            }
        }

        public byte MixButtomActived
        {
            get
            {
                return devCfg.buttom_actived;
            }
            set
            {
                devCfg.buttom_actived = value;
                // Indexes the open entry directly, so a page must be open. No change notification
                // is raised here; HidRcvProc raises it after a config reply.
                fastConnList[conn_index].is_mb_actived = value;
                newTaskID++;
            }
        }

        public byte MixTopActived
        {
            get
            {
                return devCfg.top_actived;
            }
            set
            {
                devCfg.top_actived = value;
                newTaskID++;
            }
        }

        public byte MixEnterActived
        {
            get
            {
                return devCfg.enter_actived;
            }
            set
            {
                devCfg.enter_actived = value;
                newTaskID++;
            }
        }

        public string RomVer
        {
            get
            {
                // The getter adds a label and a newline to the stored text, so reading back
                // returns more than was set.
                return "Rom版本号" + ":\n" + rom_ver;
            }
            set
            {
                rom_ver = value;
                RaisePropertyChanged("RomVer");
            }
        }
        #endregion
    }
}
