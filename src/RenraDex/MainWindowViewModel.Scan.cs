using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using USBLib;

namespace RenraDex
{
    /// <summary>
    /// The device scan: the present HID interfaces, each recognised keyboard's FastConn in its model's list and its
    /// tile, and the tiles and entries of devices gone.
    /// </summary>
    public partial class MainWindowViewModel
    {
        /// <summary>The device paths of the latest scan; a tile's index reads its path here.</summary>
        private string[] devicePaths = new string[0];

        private sealed partial class DeviceAdder
        {
            public string name;
            public TileScope tile;
        }

        /// <summary>The scan's scope for one tile: its index in devicePaths.</summary>
        private sealed class TileScope
        {
            public int index;
            public ScanScope scan;
        }

        /// <summary>The scan's outer scope: the view model and the list the tiles go in.</summary>
        private sealed class ScanScope
        {
            public MainWindowViewModel viewModel;
            public ObservableCollection<DevData> devDataList;
        }

        private void UpdateDriverThreads()
        {
            ScanScope scope = new ScanScope { viewModel = this, devDataList = DevDataList };
            while (true)
            {
                string[] paths = hid.GetDevicePaths(hid.hidGuid);
                string[] shown = Application.Current.Dispatcher.Invoke(() => DevDataList.Select(DevPathSelector.Selector ?? (DevPathSelector.Selector = DevPathSelector.Instance.GetDevPath)).ToArray());
                foreach (string gone in shown.Where(p => p != "0" && Array.IndexOf(paths, p) < 0))
                {
                    DropDevice(gone);
                }
                devicePaths = paths;
                for (int i = 0; i < paths.Length; i++)
                {
                    DEV_PID_INDEX index = GetDevPidIndex(paths[i]);
                    if (Array.IndexOf(shown, paths[i]) >= 0 || index == DEV_PID_INDEX.NO_DEVICE || index == DEV_PID_INDEX.GD_SYNC)
                    {
                        continue;
                    }
                    if (index == DEV_PID_INDEX.MOON65_PIC || index == DEV_PID_INDEX.MC65_PIC)
                    {
                        OpenPicDevice(index, paths[i]);
                        continue;
                    }
                    AddFastConn(index, paths[i]);
                    DeviceAdder adder = new DeviceAdder { name = index.ToString(), tile = new TileScope { index = i, scan = scope } };
                    Application.Current.Dispatcher.Invoke(new Action(adder.AddDevice));
                }
                // Until the first scan is through, the window takes no input (DevScanInit lets it on Windows 7 at once).
                MainHitTestVisible = true;
                // A device that fails (UsbDevice.Disconnect sets IsDevRefresh) is looked for again at once.
                for (int t = 0; t < 10 && !IsDevRefresh; t++)
                {
                    Thread.Sleep(100);
                }
                IsDevRefresh = false;
            }
        }

        /// <summary>The tile of a device gone, and its model's entry while no page has opened it.</summary>
        private void DropDevice(string path)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                foreach (DevData tile in DevDataList.Where(d => d.DevPath == path).ToArray())
                {
                    DevDataList.Remove(tile);
                }
            });
            List<FastConn> list = FastConnListOf(GetDevPidIndex(path));
            if (list != null)
            {
                // An opened device leaves its list through the model's Hid_Disconnected.
                list.RemoveAll(fc => fc.dev_path == path && fc.hidDev == null);
            }
        }

        /// <summary>
        /// A recognised keyboard's FastConn in its model's list. BraveRel, BraveRel_Max and FENVAVO_PRO pages expect
        /// the device open already: it is opened here and asked for its state.
        /// </summary>
        private void AddFastConn(DEV_PID_INDEX index, string path)
        {
            List<FastConn> list = FastConnListOf(index);
            if (list == null || list.Any(f => f.dev_path == path))
            {
                return;
            }
            FastConn fc = new FastConn(path);
            bool opened = false;
#if BraveRel
            if (list == Keyboard.BraveRel.NavigationViewModel.Instance.fastConnList)
            {
                fc.hidDev = new UsbDevice(mainHandle, path, CalvaTecSeries[(int)index, 3], Keyboard.BraveRel.NavigationViewModel.Instance.HidRcvProc, Keyboard.BraveRel.NavigationViewModel.Instance.Hid_Disconnected, out opened);
            }
#endif
#if BraveRel_Max
            if (list == Keyboard.BraveRel_Max.NavigationViewModel.Instance.fastConnList)
            {
                fc.hidDev = new UsbDevice(mainHandle, path, CalvaTecSeries[(int)index, 3], Keyboard.BraveRel_Max.NavigationViewModel.Instance.HidRcvProc, Keyboard.BraveRel_Max.NavigationViewModel.Instance.Hid_Disconnected, out opened);
            }
#endif
#if FENVAVO_PRO
            if (list == Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.fastConnList)
            {
                fc.hidDev = new UsbDevice(mainHandle, path, CalvaTecSeries[(int)index, 3], Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.HidRcvProc, Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.Hid_Disconnected, out opened);
            }
#endif
            list.Add(fc);
            if (opened)
            {
                fc.hidDev.FAST_CONN_CMD();
            }
        }

        /// <summary>The picture interface (MOON65, MC65) opens beside the keyboard's own entry.</summary>
        private void OpenPicDevice(DEV_PID_INDEX index, string path)
        {
            List<FastConn> list = FastConnListOf(index);
            if (list == null || list.Any(f => f.picDev != null && f.picDev.DevPath == path))
            {
                return;
            }
            FastConn fc = list.FirstOrDefault(f => f.picDev == null);
            if (fc != null)
            {
                bool opened;
                UsbPicDevice picDev = new UsbPicDevice(mainHandle, path, CalvaTecSeries[(int)index, 3], null, (s, e) => fc.picDev = null, out opened);
                if (opened)
                {
                    fc.picDev = picDev;
                }
            }
        }

        /// <summary>The fastConnList of the model a device belongs to; null for a model not in the build.</summary>
        private List<FastConn> FastConnListOf(DEV_PID_INDEX index)
        {
            switch (index)
            {
#if IFDNL68
                case DEV_PID_INDEX.IFDNL68:
                case DEV_PID_INDEX.IFDNL68_BLE:
                case DEV_PID_INDEX.IFDNL68_BLE_WIN7:
                    return Keyboard.IFDNL68.NavigationViewModel.Instance.fastConnList;
#endif
#if IFD68
                case DEV_PID_INDEX.IFD68:
                case DEV_PID_INDEX.IFD68_BLE:
                case DEV_PID_INDEX.IFD68_BLE_WIN7:
                    return Keyboard.IFD68.NavigationViewModel.Instance.fastConnList;
#endif
#if Mix96
                case DEV_PID_INDEX.Mix96:
                case DEV_PID_INDEX.Mix96_BLE:
                case DEV_PID_INDEX.Mix96_BLE_WIN7:
                case DEV_PID_INDEX.Mix96_G24:
                    return Keyboard.Mix96.NavigationViewModel.Instance.fastConnList;
#endif
#if Mix64
                case DEV_PID_INDEX.Mix64:
                case DEV_PID_INDEX.Mix64_BLE:
                case DEV_PID_INDEX.Mix64_BLE_WIN7:
                case DEV_PID_INDEX.Mix64_G24:
                    return Keyboard.Mix64.NavigationViewModel.Instance.fastConnList;
#endif
#if MixSe64
                case DEV_PID_INDEX.MixSe64:
                case DEV_PID_INDEX.MixSe64_BLE:
                case DEV_PID_INDEX.MixSe64_BLE_WIN7:
                case DEV_PID_INDEX.MixSe64_G24:
                    return Keyboard.MixSe64.NavigationViewModel.Instance.fastConnList;
#endif
#if M64F
                case DEV_PID_INDEX.M64F:
                case DEV_PID_INDEX.M64F_BLE:
                case DEV_PID_INDEX.M64F_BLE_WIN7:
                case DEV_PID_INDEX.M64F_G24:
                case DEV_PID_INDEX.BG64M:
                case DEV_PID_INDEX.BG64M_BLE:
                case DEV_PID_INDEX.BG64M_BLE_WIN7:
                case DEV_PID_INDEX.BG64M_G24:
                    return Keyboard.M64F.NavigationViewModel.Instance.fastConnList;
#endif
#if MOON65
                case DEV_PID_INDEX.MOON65:
                case DEV_PID_INDEX.MOON65_BLE:
                case DEV_PID_INDEX.MOON65_BLE_WIN7:
                case DEV_PID_INDEX.MOON65_G24:
                    return Keyboard.MOON65.NavigationViewModel.Instance.fastConnList;
#endif
#if LT64
                case DEV_PID_INDEX.LT64:
                case DEV_PID_INDEX.LT64_BLE:
                case DEV_PID_INDEX.LT64_BLE_WIN7:
                case DEV_PID_INDEX.LT64_G24:
                    return Keyboard.LT64.NavigationViewModel.Instance.fastConnList;
#endif
#if ID68
                case DEV_PID_INDEX.ID68:
                case DEV_PID_INDEX.ID68_BLE:
                case DEV_PID_INDEX.ID68_BLE_WIN7:
                case DEV_PID_INDEX.ID68_G24:
                    return Keyboard.ID68.NavigationViewModel.Instance.fastConnList;
#endif
#if MC65
                case DEV_PID_INDEX.MC65:
                case DEV_PID_INDEX.MC65_BLE:
                case DEV_PID_INDEX.MC65_BLE_WIN7:
                    return Keyboard.MC65.NavigationViewModel.Instance.fastConnList;
#endif
#if XKL68
                case DEV_PID_INDEX.XKL68:
                case DEV_PID_INDEX.XKL68_BLE:
                case DEV_PID_INDEX.XKL68_BLE_WIN7:
                    return Keyboard.XKL68.NavigationViewModel.Instance.fastConnList;
#endif
#if YU65
                case DEV_PID_INDEX.YU65:
                case DEV_PID_INDEX.YU65_BLE:
                case DEV_PID_INDEX.YU65_BLE_WIN7:
                    return Keyboard.YU65.NavigationViewModel.Instance.fastConnList;
#endif
#if LT67
                case DEV_PID_INDEX.LT67:
                case DEV_PID_INDEX.LT67_BLE:
                case DEV_PID_INDEX.LT67_BLE_WIN7:
                case DEV_PID_INDEX.LT67_G24:
                    return Keyboard.LT67.NavigationViewModel.Instance.fastConnList;
#endif
#if M96F
                case DEV_PID_INDEX.M96F:
                case DEV_PID_INDEX.M96F_BLE:
                case DEV_PID_INDEX.M96F_BLE_WIN7:
                case DEV_PID_INDEX.M96F_G24:
                    return Keyboard.M96F.NavigationViewModel.Instance.fastConnList;
#endif
#if U87
                case DEV_PID_INDEX.U87:
                case DEV_PID_INDEX.U87_BLE:
                case DEV_PID_INDEX.U87_BLE_WIN7:
                case DEV_PID_INDEX.U87_G24:
                    return Keyboard.U87.NavigationViewModel.Instance.fastConnList;
#endif
#if U98
                case DEV_PID_INDEX.U98:
                case DEV_PID_INDEX.U98_BLE:
                case DEV_PID_INDEX.U98_BLE_WIN7:
                case DEV_PID_INDEX.U98_G24:
                    return Keyboard.U98.NavigationViewModel.Instance.fastConnList;
#endif
#if M75F
                case DEV_PID_INDEX.M75F:
                case DEV_PID_INDEX.M75F_BLE:
                case DEV_PID_INDEX.M75F_BLE_WIN7:
                case DEV_PID_INDEX.M75F_G24:
                    return Keyboard.M75F.NavigationViewModel.Instance.fastConnList;
#endif
#if SK75
                case DEV_PID_INDEX.SK75:
                case DEV_PID_INDEX.SK75_BLE:
                case DEV_PID_INDEX.SK75_BLE_WIN7:
                case DEV_PID_INDEX.SK75_G24:
                    return Keyboard.SK75.NavigationViewModel.Instance.fastConnList;
#endif
#if FENVAVO_PRO
                case DEV_PID_INDEX.FENVAVO_PRO_Mix64:
                case DEV_PID_INDEX.FENVAVO_PRO_ONLY:
                case DEV_PID_INDEX.FENVAVO_PRO_SK68:
                case DEV_PID_INDEX.FENVAVO_PRO_SK87:
                case DEV_PID_INDEX.FENVAVO_PRO_SK98:
                case DEV_PID_INDEX.FENVAVO_PRO_96MAX:
                case DEV_PID_INDEX.FENVAVO_PRO_Mix96:
                case DEV_PID_INDEX.FENVAVO_PRO_ONLY_V2:
                    return Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.fastConnList;
#endif
#if BraveRel_Max
                case DEV_PID_INDEX.BraveRel_Max_ONLY:
                case DEV_PID_INDEX.BraveRel_Max_Mix96:
                case DEV_PID_INDEX.BraveRel_Max_M64F:
                case DEV_PID_INDEX.BraveRel_Max_Mix64:
                case DEV_PID_INDEX.BraveRel_Max_GD96:
                case DEV_PID_INDEX.BraveRel_Max_MixSe64:
                case DEV_PID_INDEX.BraveRel_Max_M96F:
                case DEV_PID_INDEX.BraveRel_Max_M75F:
                case DEV_PID_INDEX.BraveRel_Max_SK75:
                case DEV_PID_INDEX.BraveRel_Max_U87:
                case DEV_PID_INDEX.BraveRel_Max_U98:
                case DEV_PID_INDEX.BraveRel_Max_BG64M:
                case DEV_PID_INDEX.BraveRel_Max_MOON65:
                    return Keyboard.BraveRel_Max.NavigationViewModel.Instance.fastConnList;
#endif
#if SK68
                case DEV_PID_INDEX.SK68:
                case DEV_PID_INDEX.SK68_BLE:
                case DEV_PID_INDEX.SK68_BLE_WIN7:
                    return Keyboard.SK68.NavigationViewModel.Instance.fastConnList;
#endif
#if GAS68
                case DEV_PID_INDEX.GAS68:
                case DEV_PID_INDEX.GAS68_BLE:
                case DEV_PID_INDEX.GAS68_BLE_WIN7:
                    return Keyboard.GAS68.NavigationViewModel.Instance.fastConnList;
#endif
#if Pro64
                case DEV_PID_INDEX.Pro64:
                case DEV_PID_INDEX.Pro64_BLE:
                case DEV_PID_INDEX.Pro64_BLE_WIN7:
                    return Keyboard.Pro64.NavigationViewModel.Instance.fastConnList;
#endif
#if GD64S
                case DEV_PID_INDEX.GD64S:
                case DEV_PID_INDEX.GD64S_BLE:
                case DEV_PID_INDEX.GD64S_BLE_WIN7:
                    return Keyboard.GD64S.NavigationViewModel.Instance.fastConnList;
#endif
#if GD64SE
                case DEV_PID_INDEX.GD64SE:
                    return Keyboard.GD64SE.NavigationViewModel.Instance.fastConnList;
#endif
#if Mon65
                case DEV_PID_INDEX.Mon65:
                case DEV_PID_INDEX.Mon65_BLE:
                case DEV_PID_INDEX.Mon65_BLE_WIN7:
                    return Keyboard.Mon65.NavigationViewModel.Instance.fastConnList;
#endif
#if SK61
                case DEV_PID_INDEX.SK61:
                case DEV_PID_INDEX.SK61_BLE:
                case DEV_PID_INDEX.SK61_BLE_WIN7:
                    return Keyboard.SK61.NavigationViewModel.Instance.fastConnList;
#endif
#if Pro96
                case DEV_PID_INDEX.Pro96:
                case DEV_PID_INDEX.Pro96_BLE:
                case DEV_PID_INDEX.Pro96_BLE_WIN7:
                case DEV_PID_INDEX.Pro96MAX:
                case DEV_PID_INDEX.Pro96MAX_BLE:
                case DEV_PID_INDEX.Pro96MAX_BLE_WIN7:
                case DEV_PID_INDEX.GD96_G24:
                    return Keyboard.Pro96.NavigationViewModel.Instance.fastConnList;
#endif
#if SK98
                case DEV_PID_INDEX.SK98:
                case DEV_PID_INDEX.SK98_BLE:
                case DEV_PID_INDEX.SK98_BLE_WIN7:
                case DEV_PID_INDEX.SK98MAX:
                case DEV_PID_INDEX.SK98MAX_BLE:
                case DEV_PID_INDEX.SK98MAX_BLE_WIN7:
                    return Keyboard.SK98.NavigationViewModel.Instance.fastConnList;
#endif
#if Pro84
                case DEV_PID_INDEX.Pro84:
                case DEV_PID_INDEX.Pro84_BLE:
                case DEV_PID_INDEX.Pro84_BLE_WIN7:
                case DEV_PID_INDEX.Pro84_2:
                    return Keyboard.Pro84.NavigationViewModel.Instance.fastConnList;
#endif
#if Pro21
                case DEV_PID_INDEX.Pro21:
                case DEV_PID_INDEX.Pro21_BLE:
                case DEV_PID_INDEX.Pro21_BLE_WIN7:
                    return Keyboard.Pro21.NavigationViewModel.Instance.fastConnList;
#endif
#if Pro17
                case DEV_PID_INDEX.Pro17:
                case DEV_PID_INDEX.Pro17_BLE:
                case DEV_PID_INDEX.Pro17_BLE_WIN7:
                    return Keyboard.Pro17.NavigationViewModel.Instance.fastConnList;
#endif
#if SK108
                case DEV_PID_INDEX.SK108:
                case DEV_PID_INDEX.SK108_BLE:
                case DEV_PID_INDEX.SK108_BLE_WIN7:
                case DEV_PID_INDEX.SK108MAX:
                    return Keyboard.SK108.NavigationViewModel.Instance.fastConnList;
#endif
#if SK87
                case DEV_PID_INDEX.SK87:
                case DEV_PID_INDEX.SK87_BLE:
                case DEV_PID_INDEX.SK87_BLE_WIN7:
                case DEV_PID_INDEX.SK87MAX:
                case DEV_PID_INDEX.SK87MAX_BLE:
                case DEV_PID_INDEX.SK87MAX_BLE_WIN7:
                    return Keyboard.SK87.NavigationViewModel.Instance.fastConnList;
#endif
#if FENVAVO_MINI
                case DEV_PID_INDEX.FENVAVO_MINI_ONLY:
                case DEV_PID_INDEX.FENVAVO_MINI_V2:
                    return Keyboard.FENVAVO_MINI.NavigationViewModel.Instance.fastConnList;
#endif
#if BraveRel
                case DEV_PID_INDEX.BraveRel:
                    return Keyboard.BraveRel.NavigationViewModel.Instance.fastConnList;
#endif
#if MOON65
                case DEV_PID_INDEX.MOON65_PIC:
                    return Keyboard.MOON65.NavigationViewModel.Instance.fastConnList;
#endif
#if MC65
                case DEV_PID_INDEX.MC65_PIC:
                    return Keyboard.MC65.NavigationViewModel.Instance.fastConnList;
#endif
            }
            return null;
        }
    }
}
