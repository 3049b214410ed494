using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Windows.Media.Effects;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using Helpers;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Web;
using System.Net.Sockets;
using System.Windows.Interop;
using RenraDex;
using RenraDex.LightSync;

namespace RenraDex.LightSync
{
    /// <summary>
    /// View model behind the music-synced lighting screen. It holds the lighting settings in
    /// light_sync, keeps them in a cache file with a CRC32 side file, and routes the page commands
    /// for this screen.
    /// </summary>
    public class NavigationViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance. It is created lazily on first read and can be replaced
        /// through the setter.
        /// </summary>
        private static NavigationViewModel _Instance;
        /// <summary>
        /// The settings that are serialized to LightSync.bin. Every member read in this class goes
        /// through Instance.light_sync, so it only matches this field when this object is the
        /// singleton.
        /// </summary>
        public light_sync_t light_sync;

        /// <summary>
        /// The three cache paths start as null and are built on first use by LightSyncToBinFile or
        /// BinFileToLightSync. After that they stay fixed, so a later change to mainFolderPath does
        /// not move the cache.
        /// </summary>
        string pathmame = null;
        string lightsyncBinPath = null;
        string lightsyncBinChecksumPath = null;

        [System.Runtime.InteropServices.DllImportAttribute("msvcrt.dll", EntryPoint = "memcpy", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern unsafe void memcpy(void* dst, void* src, int count);
        /// <summary>
        /// Lazy singleton with no locking. It relies on being first read from one thread, normally
        /// the UI thread.
        /// </summary>
        public static NavigationViewModel Instance
        {
            get
            {
               
                    if (_Instance == null)
                    {
                        _Instance = new NavigationViewModel();
                    }

                    return _Instance;
                
            }

            // Assigning here replaces the shared instance that the other view models reach through
            // Instance.
            set { _Instance = value; }
        }//Instance

        /// <summary>
        /// Fixed buffer of 24576 bytes that is never resized.
        /// </summary>
        private byte[] audio_fifo = new byte[24576];



        public NavigationViewModel()
        {


        }

        private bool _IsFnPressed;
        public bool IsFnPressed
        {
            get { return _IsFnPressed; }
            set
            {
                _IsFnPressed = value;
                OnPropertyChanged("IsFnPressed");
            }
        }//IsFnPressed

        private bool _IsLoading;
        public bool IsLoading
        {
            get { return _IsLoading; }
            set
            {
                _IsLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }//IsLoading

        private bool _IsFirstLoad;
        public bool IsFirstLoad
        {
            get { return _IsFirstLoad; }
            set
            {
                _IsFirstLoad = value;
                OnPropertyChanged("IsFirstLoad");
            }
        }//IsFirstLoad

        private bool _IsHitTestVisible;
        public bool IsHitTestVisible
        {
            get { return _IsHitTestVisible; }
            set
            {
                _IsHitTestVisible = value;
                OnPropertyChanged("IsHitTestVisible");
            }
        }//IsHitTestVisible

        /// <summary>
        /// Reads and writes the mode on the singleton's light_sync, not on this object's own field.
        /// </summary>
        public int LightSync_Mode
        {
            get { return Instance.light_sync.mode; }
            set
            {
                // The mode is stored as a byte, so a value above 255 keeps only its low 8 bits.
                // For example, 265 is stored as 9.
                Instance.light_sync.mode = (byte)value;
                // tFrameTick being null means frame sending has not started, so only the stored
                // mode changes. Otherwise the tick is stopped, the sync command is sent and the
                // tick is restarted, so the next frames already use the new mode.
                if (SyncDeviceViewModel.Instance.tFrameTick != null)
                {
                    SyncDeviceViewModel.Instance.FrameTickStop();
                    SyncDeviceViewModel.Instance.SyncCmdSend(0);
                    SyncDeviceViewModel.Instance.FrameTickStart();
                }
                OnPropertyChanged("LightSync_Mode");
            }
        }//LightSync_Mode

        private bool _Is_ResetON;
        public bool Is_ResetON
        {
            get { return _Is_ResetON; }
            set
            {
                _Is_ResetON = value;
                OnPropertyChanged("Is_ResetON");
            }
        }//Is_ResetON

        private string _RomVer;
        public string RomVer
        {
            get { return _RomVer; }
            set
            {
                _RomVer = value;

                OnPropertyChanged("RomVer");
            }
        }//RomVer

        /// <summary>
        /// The load command is always allowed.
        /// </summary>
        public override bool LoadedCmd_CanExecute(Object parameter)
        {
            return true;
        }//LoadedCmd_CanExecute


        /// <summary>
        /// Order on leaving the screen: first queue the save command to every connected keyboard,
        /// then write the settings to the cache, and only then hand control back to the main
        /// window's OPEN page.
        /// </summary>
        public override void UnloadedCmd_Execute(Object parameter)
        {
            NAVI_OFF_SAVE_CMD();

            LightSyncToBinFile();

            MainWindowViewModel.Instance.PageCmd.Execute("OPEN");
        }//UnloadedCmd_Execute


        /// <summary>
        /// IsLoading is raised before the first page is chosen. SYNC_DEVICE is the page the screen
        /// always starts on.
        /// </summary>
        public override void LoadedCmd_Execute(Object parameter)
        {
            IsLoading = true;

            PageCmd.Execute("OPEN");
            PageCmd.Execute("SYNC_DEVICE");
        }//LoadedCmd_Execute

        //指示是否能响应导航面板命令
        public override bool PageCmd_CanExecute(Object parameter)
        {
            return true;
        }//PageCmd_CanExecute

        /// <summary>
        /// Maps the current page URI back to its command. Only the device page and the lighting
        /// page are recognised. A null URI, the About page or any other URI gives NULL, so those
        /// are never treated as already shown.
        /// </summary>
        private NaviPageCMD PageUriToNPCMD(Uri uri)
        {
            if (uri == null)
                return NaviPageCMD.NULL;

            // The comparison is on the exact relative string that PageCmd_Execute assigns. A URI
            // written any other way falls through to NULL.
            switch (uri.ToString())
            {
                case "/LightSync/SyncDevice.xaml":
                    {
                        return NaviPageCMD.SYNC_DEVICE;
                    }//SYNC_DEVICE
                case "/LightSync/Mix_Buttom.xaml":
                    {
                        return NaviPageCMD.MIX_BUTTOM;
                    }//MIX_BUTTOM
            }

            return NaviPageCMD.NULL;
        }//PageUriToNPCMD

        //响应导航面板命令
        public override void PageCmd_Execute(Object parameter)
        {
            // The parameter must be a string naming a NaviPageCMD member, matched without regard
            // to case. Any other name makes Enum.Parse throw, and a non-string argument fails the
            // cast.
            NaviPageCMD nPCMD = (NaviPageCMD)Enum.Parse(typeof(NaviPageCMD), (string)parameter, true);
            // Asking for the page already shown does nothing, so the sub page is not reset by a
            // repeated click. OPEN, CLOSE, SYNC_RESET and ABOUT never map from a page URI, so they
            // always run.
            if (nPCMD == PageUriToNPCMD(CurPage))
                return;

            switch (nPCMD)
            {
                case NaviPageCMD.OPEN:
                    {
                        // The settings are loaded from the cache, or restored to defaults, before
                        // the screen is enabled, so the bound controls never show unloaded values.
                        BinFileToLightSync();

                        //最先打开的为1级
                        IsEnabled = true;
                        IsHitTestVisible = true;
                        // Each OPEN raises the main window's enabled level by one. Nothing shown
                        // here lowers it again.
                        MainWindowViewModel.Instance.EnabledLevel++;
                    }//OPEN
                    break;
                case NaviPageCMD.SYNC_DEVICE:
                    {
                        CurPage = new Uri("/LightSync/SyncDevice.xaml", UriKind.Relative);
                    }//SYNC_DEVICE
                    break;
                case NaviPageCMD.MIX_BUTTOM:
                    {
                        // The lighting page's own sub page is cleared before it is shown, so it
                        // always opens at its top level.
                        MixButtomViewModel.Instance.CurPage = null;
                        CurPage = new Uri("/LightSync/Mix_Buttom.xaml", UriKind.Relative);
                    }//MIX_BUTTOM
                    break;
                // CLOSE backs out one level at a time. An open sub page of the lighting page is
                // closed first, and only when none is open is this screen disabled and the main
                // page shown again.
                case NaviPageCMD.CLOSE:
                    if (CurPage == null)
                    {
                        IsEnabled = false;

                        MainWindowViewModel.Instance.IsPageShow = true;
                    }
                    else if (CurPage.ToString() == "/LightSync/Mix_Buttom.xaml")
                    {
                        //灯效界面_1级
                        if (MixButtomViewModel.Instance.CurPage != null)
                        {
                            MixButtomViewModel.Instance.PageCmd.Execute("SUB_CLOSE");
                        }
                        else
                        {
                            //灯效界面_2级（该按钮不可点击）
                            IsEnabled = false;
                            MainWindowViewModel.Instance.IsPageShow = true;
                        }
                    }
                    else
                    {
                        IsEnabled = false;

                        MainWindowViewModel.Instance.IsPageShow = true;
                    }

                    break;//CLOSE
                case NaviPageCMD.SYNC_RESET:
                    {
                        // An open sub page is closed before the reset, so it does not keep showing
                        // values that are about to be overwritten.
                        if (CurPage != null && MixButtomViewModel.Instance.CurPage != null)
                        {
                            MixButtomViewModel.Instance.PageCmd.Execute("SUB_CLOSE");
                        }

                        // ResetLightSync also writes the defaults to the cache, so a reset
                        // survives a restart without a separate save.
                        ResetLightSync();
                        Is_ResetON = false;
                    }//SYNC_RESET
                    break;
                case NaviPageCMD.ABOUT:
                    {
                        CurPage = new Uri("/LightSync/About.xaml", UriKind.Relative);
                    }//ABOUT
                    break;
            }
        }//PageCmd_Execute

        /// <summary>
        /// Writes light_sync to LightSync.bin with BinaryFormatter, then stores the CRC32 of that
        /// file in LightSync_Checksum.bin. BinFileToLightSync trusts the data file only when the
        /// two match.
        /// </summary>
        public void LightSyncToBinFile()
        {
            if (pathmame == null)
            {
                pathmame = MainWindowViewModel.Instance.mainFolderPath + "\\Cache_Dev\\LightSync";
            }
            if (lightsyncBinPath == null)
            {
                lightsyncBinPath = pathmame + "\\LightSync.bin";
            }
            if (lightsyncBinChecksumPath == null)
            {
                lightsyncBinChecksumPath = pathmame + "\\LightSync_Checksum.bin";
            }

            //创建文件目录
            if (!System.IO.Directory.Exists(pathmame))
            {
                // CreateDirectory builds every missing folder on the path, so the first save also
                // creates Cache_Dev.
                System.IO.Directory.CreateDirectory(pathmame);
            }

            //保存结构体灯效数据
            System.IO.Stream stream = new System.IO.FileStream(lightsyncBinPath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
            // light_sync_t must stay serializable for BinaryFormatter. Renaming or removing its
            // fields changes what older cache files can be read back into.
            System.Runtime.Serialization.IFormatter fmt = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            fmt.Serialize(stream, light_sync);
            // The data stream is closed before the CRC is taken, so the checksum covers everything
            // just written.
            stream.Close();

            // The data file is written first and the checksum second. If the program stops between
            // the two, the stored checksum no longer matches the data, and the next load falls
            // back to defaults instead of using half-saved settings.
            UInt32 checksum = ChecksumTools.Crc32.BinCrcToOCrc(lightsyncBinPath);
            //保存校验数据
            stream = new System.IO.FileStream(lightsyncBinChecksumPath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write, System.IO.FileShare.None);
            fmt = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // The checksum is stored as a serialized UInt32, not as raw bytes, and
            // BinFileToLightSync reads it back the same way.
            fmt.Serialize(stream, checksum);
            stream.Close();
        }//LightSyncToBinFile

        /// <summary>
        /// Loads light_sync from the cache. Defaults are restored, and written back, when either
        /// file is missing, when the CRC does not match, or when the data cannot be deserialized.
        /// </summary>
        public void BinFileToLightSync()
        {
            if (pathmame == null)
            {
                pathmame = MainWindowViewModel.Instance.mainFolderPath + "\\Cache_Dev\\LightSync";
            }
            if (lightsyncBinPath == null)
            {
                lightsyncBinPath = pathmame + "\\LightSync.bin";
            }
            if (lightsyncBinChecksumPath == null)
            {
                lightsyncBinChecksumPath = pathmame + "\\LightSync_Checksum.bin";
            }

            //创建文件目录
            if (!System.IO.Directory.Exists(pathmame))
            {
                System.IO.Directory.CreateDirectory(pathmame);
            }

            // is_reload collects every reason to discard the cache, so defaults are applied in one
            // place further down.
            bool is_reload = false;
            //检查文件是否有遗漏
            if (!System.IO.File.Exists(lightsyncBinPath) ||
                !System.IO.File.Exists(lightsyncBinChecksumPath))
            {
                is_reload = true;
            }

            //加载校验数据
            if (!is_reload)
            {
                // This read is outside the try block below, so a damaged or unreadable checksum
                // file throws to the caller instead of leading to a reset.
                System.IO.Stream stream = new System.IO.FileStream(lightsyncBinChecksumPath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);
                System.Runtime.Serialization.IFormatter fmt = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // The binder limits what may be deserialized. The stored checksum is a UInt32,
                // which passes because it is a primitive type.
                fmt.Binder = new LightSyncBinder();
                UInt32 ck_sum_last = (UInt32)fmt.Deserialize(stream);
                stream.Close();

                // The CRC is recomputed from the data file as it is now, so any change to
                // LightSync.bin after the last save makes the two values differ.
                UInt32 ck_sum = ChecksumTools.Crc32.BinCrcToOCrc(lightsyncBinPath);
                //比较校验值
                if (ck_sum_last != ck_sum)
                    is_reload = true;
            }

            if (is_reload)
            {
                ResetLightSync();
            }
            else
            {
                //加载结构体灯效数据
                System.IO.Stream stream = new System.IO.FileStream(lightsyncBinPath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);
                try
                {
                    System.Runtime.Serialization.IFormatter fmt = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    fmt.Binder = new LightSyncBinder();
                    // The same binder is used here, so only types from light_sync_t's assembly,
                    // primitives and arrays of primitives can be created.
                    light_sync = (light_sync_t)fmt.Deserialize(stream);
                    stream.Close();
                }
                catch
                {
                    stream.Close();
                    // The unreadable data file is deleted before the reset. ResetLightSync then
                    // writes a fresh data file and checksum, so the next load finds a matching
                    // pair.
                    File.Delete(lightsyncBinPath);
                    ResetLightSync();
                }
            }
        }//BinFileToLightSync
        


        /// <summary>
        /// Restores the default lighting settings and saves them at once, so the cache and the
        /// checksum always match after a reset.
        /// </summary>
        private void ResetLightSync()
        {
            light_sync.actived = 0x0;
            // The count of 6 matches the six spectrum gains set below, all of which start at zero.
            light_sync.eq.spec_count = 6;
            light_sync.eq.main_gain = 0x0;
            light_sync.eq.spec_gain1 = 0x0;
            light_sync.eq.spec_gain2 = 0x0;
            light_sync.eq.spec_gain3 = 0x0;
            light_sync.eq.spec_gain4 = 0x0;
            light_sync.eq.spec_gain5 = 0x0;
            light_sync.eq.spec_gain6 = 0x0;
            light_sync.eq.stream_speed = 12000;
            light_sync.eq.spec_speed = 1500;
            // The steady colour and the breathing colour both start as red 0xff, green 0x00, blue
            // 0xff. breath.isCustomRGB 0x00 is the starting value of that flag.
            light_sync.normally.r = 0xff;
            light_sync.normally.g = 0x00;
            light_sync.normally.b = 0xff;
            light_sync.breath.isCustomRGB = 0x00;
            light_sync.breath.r = 0xff;
            light_sync.breath.g = 0x00;
            light_sync.breath.b = 0xff;
            light_sync.breath.speed1 = 10000;
            light_sync.gradient.speed1 = 30000;
            light_sync.stream.speed1 = 8000;
            light_sync.star.speed1 = 4000;
            light_sync.wind.speed1 = 4000;
            light_sync.pad64_combostream.speed1 = 4000;
            light_sync.pad87_combostream.speed1 = 4000;
            // This goes through the property and not the field, so a running frame tick is
            // restarted with the default mode 9 and bound controls are notified.
            LightSync_Mode = 9;
            // Saving here means every caller of ResetLightSync, including the failure paths in
            // BinFileToLightSync, leaves a valid cache pair on disk.
            LightSyncToBinFile();
        }


        /// <summary>
        /// Queues the same two-byte command, 8 then 242, to every connected keyboard of each model
        /// listed here. The order of the model blocks does not matter, because each one writes only
        /// to its own devices' buffers.
        /// </summary>
        public void NAVI_OFF_SAVE_CMD()
        {
            //发送保存灯效指令

#if Pro17
            for (int i = 0; i < RenraDex.Keyboard.Pro17.NavigationViewModel.Instance.fastConnList.Count; i++)
            {
                if (RenraDex.Keyboard.Pro17.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
                {
                    // data is indexed by slot, then byte, and the command takes bytes 0 and 1 of
                    // the current write slot. The other bytes in that slot are left as they were.
                    RenraDex.Keyboard.Pro17.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.Pro17.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 0] = 8;
                    RenraDex.Keyboard.Pro17.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.Pro17.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 1] = 242;
                    // writeAddr moves on one slot and wraps at 8, so the send buffer is a ring of
                    // 8 slots. For example, after slot 7 the next write goes to slot 0. This code
                    // checks nothing before reusing a slot.
                    RenraDex.Keyboard.Pro17.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr++;
                    RenraDex.Keyboard.Pro17.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr %= 8;
                }
            }
#endif

#if Pro21
            for (int i = 0; i < RenraDex.Keyboard.Pro21.NavigationViewModel.Instance.fastConnList.Count; i++)
            {
                if (RenraDex.Keyboard.Pro21.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
                {
                    RenraDex.Keyboard.Pro21.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.Pro21.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 0] = 8;
                    RenraDex.Keyboard.Pro21.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.Pro21.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 1] = 242;
                    RenraDex.Keyboard.Pro21.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr++;
                    RenraDex.Keyboard.Pro21.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr %= 8;
                }
            }
#endif

#if GD64SE
            for (int i = 0; i < RenraDex.Keyboard.GD64SE.NavigationViewModel.Instance.fastConnList.Count; i++)
            {
                if (RenraDex.Keyboard.GD64SE.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
                {
                    RenraDex.Keyboard.GD64SE.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.GD64SE.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 0] = 8;
                    RenraDex.Keyboard.GD64SE.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.GD64SE.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 1] = 242;
                    RenraDex.Keyboard.GD64SE.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr++;
                    RenraDex.Keyboard.GD64SE.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr %= 8;
                }
            }
#endif

#if GD64S
            for (int i = 0; i < RenraDex.Keyboard.GD64S.NavigationViewModel.Instance.fastConnList.Count; i++)
            {
                if (RenraDex.Keyboard.GD64S.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
                {
                    RenraDex.Keyboard.GD64S.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.GD64S.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 0] = 8;
                    RenraDex.Keyboard.GD64S.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.GD64S.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 1] = 242;
                    RenraDex.Keyboard.GD64S.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr++;
                    RenraDex.Keyboard.GD64S.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr %= 8;
                }
            }
#endif

#if Mix96
            for (int i = 0; i < RenraDex.Keyboard.Mix96.NavigationViewModel.Instance.fastConnList.Count; i++)
            {
                if (RenraDex.Keyboard.Mix96.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
                {
                    RenraDex.Keyboard.Mix96.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.Mix96.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 0] = 8;
                    RenraDex.Keyboard.Mix96.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.Mix96.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 1] = 242;
                    RenraDex.Keyboard.Mix96.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr++;
                    RenraDex.Keyboard.Mix96.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr %= 8;
                }
            }
#endif

#if Mix64
            for (int i = 0; i < RenraDex.Keyboard.Mix64.NavigationViewModel.Instance.fastConnList.Count; i++)
            {
                if (RenraDex.Keyboard.Mix64.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
                {
                    RenraDex.Keyboard.Mix64.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.Mix64.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 0] = 8;
                    RenraDex.Keyboard.Mix64.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.Mix64.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 1] = 242;
                    RenraDex.Keyboard.Mix64.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr++;
                    RenraDex.Keyboard.Mix64.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr %= 8;
                }
            }
#endif

#if M64F
            for (int i = 0; i < RenraDex.Keyboard.M64F.NavigationViewModel.Instance.fastConnList.Count; i++)
            {
                if (RenraDex.Keyboard.M64F.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
                {
                    RenraDex.Keyboard.M64F.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.M64F.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 0] = 8;
                    RenraDex.Keyboard.M64F.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.M64F.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 1] = 242;
                    RenraDex.Keyboard.M64F.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr++;
                    RenraDex.Keyboard.M64F.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr %= 8;
                }
            }
#endif

#if M75F
            for (int i = 0; i < RenraDex.Keyboard.M75F.NavigationViewModel.Instance.fastConnList.Count; i++)
            {
                if (RenraDex.Keyboard.M75F.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
                {
                    RenraDex.Keyboard.M75F.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.M75F.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 0] = 8;
                    RenraDex.Keyboard.M75F.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.M75F.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 1] = 242;
                    RenraDex.Keyboard.M75F.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr++;
                    RenraDex.Keyboard.M75F.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr %= 8;
                }
            }
#endif
#if MOON65
            for (int i = 0; i < RenraDex.Keyboard.MOON65.NavigationViewModel.Instance.fastConnList.Count; i++)
            {
                if (RenraDex.Keyboard.MOON65.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
                {
                    RenraDex.Keyboard.MOON65.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.MOON65.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 0] = 8;
                    RenraDex.Keyboard.MOON65.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.MOON65.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 1] = 242;
                    RenraDex.Keyboard.MOON65.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr++;
                    RenraDex.Keyboard.MOON65.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr %= 8;
                }
            }
#endif

#if LT67
            for (int i = 0; i < RenraDex.Keyboard.LT67.NavigationViewModel.Instance.fastConnList.Count; i++)
            {
                if (RenraDex.Keyboard.LT67.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
                {
                    RenraDex.Keyboard.LT67.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.LT67.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 0] = 8;
                    RenraDex.Keyboard.LT67.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.LT67.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 1] = 242;
                    RenraDex.Keyboard.LT67.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr++;
                    RenraDex.Keyboard.LT67.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr %= 8;
                }
            }
#endif

#if LT64
            for (int i = 0; i < RenraDex.Keyboard.LT64.NavigationViewModel.Instance.fastConnList.Count; i++)
            {
                if (RenraDex.Keyboard.LT64.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
                {
                    RenraDex.Keyboard.LT64.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.LT64.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 0] = 8;
                    RenraDex.Keyboard.LT64.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.LT64.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 1] = 242;
                    RenraDex.Keyboard.LT64.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr++;
                    RenraDex.Keyboard.LT64.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr %= 8;
                }
            }
#endif

#if M96F
            for (int i = 0; i < RenraDex.Keyboard.M96F.NavigationViewModel.Instance.fastConnList.Count; i++)
            {
                if (RenraDex.Keyboard.M96F.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
                {
                    RenraDex.Keyboard.M96F.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.M96F.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 0] = 8;
                    RenraDex.Keyboard.M96F.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.M96F.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 1] = 242;
                    RenraDex.Keyboard.M96F.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr++;
                    RenraDex.Keyboard.M96F.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr %= 8;
                }
            }
#endif

#if Pro64
            for (int i = 0; i < RenraDex.Keyboard.Pro64.NavigationViewModel.Instance.fastConnList.Count; i++)
            {
                if (RenraDex.Keyboard.Pro64.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
                {
                    RenraDex.Keyboard.Pro64.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.Pro64.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 0] = 8;
                    RenraDex.Keyboard.Pro64.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.Pro64.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 1] = 242;
                    RenraDex.Keyboard.Pro64.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr++;
                    RenraDex.Keyboard.Pro64.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr %= 8;
                }
            }
#endif

#if IFD68
            for (int i = 0; i < RenraDex.Keyboard.IFD68.NavigationViewModel.Instance.fastConnList.Count; i++)
            {
                if (RenraDex.Keyboard.IFD68.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
                {
                    RenraDex.Keyboard.IFD68.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.IFD68.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 0] = 8;
                    RenraDex.Keyboard.IFD68.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.IFD68.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 1] = 242;
                    RenraDex.Keyboard.IFD68.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr++;
                    RenraDex.Keyboard.IFD68.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr %= 8;
                }
            }
#endif

#if SK68
            for (int i = 0; i < RenraDex.Keyboard.SK68.NavigationViewModel.Instance.fastConnList.Count; i++)
            {
                if (RenraDex.Keyboard.SK68.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
                {
                    RenraDex.Keyboard.SK68.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.SK68.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 0] = 8;
                    RenraDex.Keyboard.SK68.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.SK68.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 1] = 242;
                    RenraDex.Keyboard.SK68.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr++;
                    RenraDex.Keyboard.SK68.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr %= 8;
                }
            }
#endif

#if Pro96
            for (int i = 0; i < RenraDex.Keyboard.Pro96.NavigationViewModel.Instance.fastConnList.Count; i++)
            {
                if (RenraDex.Keyboard.Pro96.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
                {
                    RenraDex.Keyboard.Pro96.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.Pro96.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 0] = 8;
                    RenraDex.Keyboard.Pro96.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.Pro96.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 1] = 242;
                    RenraDex.Keyboard.Pro96.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr++;
                    RenraDex.Keyboard.Pro96.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr %= 8;
                }
            }
#endif

#if Pro84
            for (int i = 0; i < RenraDex.Keyboard.Pro84.NavigationViewModel.Instance.fastConnList.Count; i++)
            {
                if (RenraDex.Keyboard.Pro84.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
                {
                    RenraDex.Keyboard.Pro84.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.Pro84.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 0] = 8;
                    RenraDex.Keyboard.Pro84.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.Pro84.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 1] = 242;
                    RenraDex.Keyboard.Pro84.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr++;
                    RenraDex.Keyboard.Pro84.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr %= 8;
                }
            }
#endif

#if SK108
            for (int i = 0; i < RenraDex.Keyboard.SK108.NavigationViewModel.Instance.fastConnList.Count; i++)
            {
                if (RenraDex.Keyboard.SK108.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
                {
                    RenraDex.Keyboard.SK108.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.SK108.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 0] = 8;
                    RenraDex.Keyboard.SK108.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.SK108.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 1] = 242;
                    RenraDex.Keyboard.SK108.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr++;
                    RenraDex.Keyboard.SK108.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr %= 8;
                }
            }
#endif

#if SK87
            for (int i = 0; i < RenraDex.Keyboard.SK87.NavigationViewModel.Instance.fastConnList.Count; i++)
            {
                if (RenraDex.Keyboard.SK87.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
                {
                    RenraDex.Keyboard.SK87.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.SK87.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 0] = 8;
                    RenraDex.Keyboard.SK87.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.SK87.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 1] = 242;
                    RenraDex.Keyboard.SK87.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr++;
                    RenraDex.Keyboard.SK87.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr %= 8;
                }
            }
#endif

#if SK61
            for (int i = 0; i < RenraDex.Keyboard.SK61.NavigationViewModel.Instance.fastConnList.Count; i++)
            {
                if (RenraDex.Keyboard.SK61.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
                {
                    RenraDex.Keyboard.SK61.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.SK61.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 0] = 8;
                    RenraDex.Keyboard.SK61.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.SK61.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 1] = 242;
                    RenraDex.Keyboard.SK61.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr++;
                    RenraDex.Keyboard.SK61.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr %= 8;
                }
            }
#endif

#if SK98
            for (int i = 0; i < RenraDex.Keyboard.SK98.NavigationViewModel.Instance.fastConnList.Count; i++)
            {
                if (RenraDex.Keyboard.SK98.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
                {
                    RenraDex.Keyboard.SK98.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.SK98.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 0] = 8;
                    RenraDex.Keyboard.SK98.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.SK98.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 1] = 242;
                    RenraDex.Keyboard.SK98.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr++;
                    RenraDex.Keyboard.SK98.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr %= 8;
                }
            }
#endif

#if FENVAVO_PRO
            for (int i = 0; i < RenraDex.Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.fastConnList.Count; i++)
            {
                if (RenraDex.Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
                {
                    RenraDex.Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 0] = 8;
                    RenraDex.Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 1] = 242;
                    RenraDex.Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr++;
                    RenraDex.Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr %= 8;
                }
            }
#endif

#if BraveRel_Max
            for (int i = 0; i < RenraDex.Keyboard.BraveRel_Max.NavigationViewModel.Instance.fastConnList.Count; i++)
            {
                if (RenraDex.Keyboard.BraveRel_Max.NavigationViewModel.Instance.fastConnList[i].hidDev != null)
                {
                    RenraDex.Keyboard.BraveRel_Max.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.BraveRel_Max.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 0] = 8;
                    RenraDex.Keyboard.BraveRel_Max.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.data[RenraDex.Keyboard.BraveRel_Max.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr, 1] = 242;
                    RenraDex.Keyboard.BraveRel_Max.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr++;
                    RenraDex.Keyboard.BraveRel_Max.NavigationViewModel.Instance.fastConnList[i].hidDev.naviSendBuf.writeAddr %= 8;
                }
            }
#endif
        }
    }//NavigationViewModel

    //只允许反序列化本程序的类型和基础类型
    internal sealed class LightSyncBinder : System.Runtime.Serialization.SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // throwOnError is false, so a type that cannot be found gives null and reaches the
            // exception below instead of a load error.
            Type type = Type.GetType(typeName + ", " + assemblyName, false);
            // A type is accepted only if it comes from the same assembly as light_sync_t, is a
            // primitive, or is an array of primitives. Any other type ends in a
            // SerializationException, which BinFileToLightSync treats as an unreadable cache.
            if (type != null &&
                (type.Assembly == typeof(light_sync_t).Assembly || type.IsPrimitive ||
                 (type.IsArray && type.GetElementType().IsPrimitive)))
            {
                return type;
            }
            throw new System.Runtime.Serialization.SerializationException("Unexpected type: " + typeName);
        }
    }//LightSyncBinder
}//命名空间RenraDex
