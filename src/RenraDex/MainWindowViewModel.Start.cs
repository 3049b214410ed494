using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using USBLib;

namespace RenraDex
{
    /// <summary>
    /// The start: the device table, the page each device opens, the load and page commands, and restart.
    /// </summary>
    public partial class MainWindowViewModel
    {
        /// <summary>The tray icon, made on first use (the window's tray setup).</summary>
        public System.Windows.Forms.NotifyIcon notifyIcon => trayIcon ?? (trayIcon = new System.Windows.Forms.NotifyIcon());
        private System.Windows.Forms.NotifyIcon trayIcon;

        /// <summary>The folder the models keep their caches in.</summary>
        public string mainFolderPath;

        /// <summary>The HID layer; DevOpen restarts the program while it is not up.</summary>
        private DeviceManagement hid;

        private double winHeight;
        private double winWidth;
        private int devCnt;
        private int enabledLevel;
        // Kept as an int, so that the view model holds no WPF-typed field and loads without WPF (tests under Mono).
        private int mainWindowVisible;
        private Visibility mainWindowVisibility { get => (Visibility)mainWindowVisible; set => mainWindowVisible = (int)value; }

        private static int restarting;

        public enum PageEnum
        {
            Home
        }

        /// <summary>The table's row for GD_SYNC (after the 215 model rows) and the column of the product id.</summary>
        public const int GD_SYNC_dev_index = 215;
        public const int PID_index = 1;

        /// <summary>
        /// One row per model, row r for (DEV_PID_INDEX)r and row GD_SYNC_dev_index for GD_SYNC. Columns 1 and 2 are
        /// matched against a device path, column 3 is the HID report id. The USB identifiers were hidden strings and
        /// are not in the tree: each row names its model in columns 1 and 2, and column 0 is empty.
        /// </summary>
        public string[,] CalvaTecSeries = SeriesTable();

        private static string[,] SeriesTable()
        {
            string[,] table = new string[GD_SYNC_dev_index + 1, 4];
            for (int row = 0; row <= GD_SYNC_dev_index; row++)
            {
                string name = row == GD_SYNC_dev_index ? DEV_PID_INDEX.GD_SYNC.ToString() : ((DEV_PID_INDEX)row).ToString();
                table[row, 0] = "";
                table[row, 1] = "&" + name + "&";
                table[row, 2] = "#" + name + "#";
                table[row, 3] = "0";
            }
            return table;
        }

        // The page DevOpen opens for each device: the model's NaviPage, or its IAP page for a bootloader.
        private const string GD115_Download = "Keyboard/GK104P/NaviPage.xaml";
        private const string GD65_Download = "/GK104P/IAP/NavigationView.xaml";
        private const string GD98WL_Download = "Keyboard/S64/NaviPage.xaml";
        private const string GD98WL_R_Download = "/S64/IAP/NavigationView.xaml";
        private const string TORDETEC_SK68_Download = "Keyboard/IFDNL68/NaviPage.xaml";
        private const string TORDETEC_SK68_R_Download = "/IFDNL68/IAP/NavigationView.xaml";
        private const string SK66_Download = "Keyboard/IFD68/NaviPage.xaml";
        private const string SK66_R_Download = "/IFD68/IAP/NavigationView.xaml";
        private const string TORDETEC_SK82 = "Keyboard/Mix96/NaviPage.xaml";
        private const string TORDETEC_SK82_R = "/Mix96/IAP/NavigationView.xaml";
        private const string TORDETEC_KG6104 = "Keyboard/Mix64/NaviPage.xaml";
        private const string TORDETEC_KG6104_R = "/Mix64/IAP/NavigationView.xaml";
        private const string TORDETEC_EL75T = "/MIX64_562/IAP/NavigationView.xaml";
        private const string WELNORA_JH750 = "Keyboard/MixSe64/NaviPage.xaml";
        private const string WELNORA_JH750_R = "/MixSe64/IAP/NavigationView.xaml";
        private const string WELNORA_F75T4 = "Keyboard/M64F/NaviPage.xaml";
        private const string WELNORA_F75T4_R = "/M64F/IAP/NavigationView.xaml";
        private const string WELNORA_F75T4_D = "/BG64M/IAP/NavigationView.xaml";
        private const string WELNORA_F3060 = "Keyboard/MOON65/NaviPage.xaml";
        private const string WELNORA_F3060_R = "/MOON65/IAP/NavigationView.xaml";
        private const string WELNORA_UK75 = "Keyboard/LT64/NaviPage.xaml";
        private const string WELNORA_UK75_R = "/LT64/IAP/NavigationView.xaml";
        private const string WELNORA_HD87 = "Keyboard/ID68/NaviPage.xaml";
        private const string WELNORA_HD87_R = "/ID68/IAP/NavigationView.xaml";
        private const string WELNORA_F75MAX = "Keyboard/MC65/NaviPage.xaml";
        private const string WELNORA_F75MAX_R = "/MC65/IAP/NavigationView.xaml";
        private const string WELNORA_F3039PRO = "Keyboard/XKL68/NaviPage.xaml";
        private const string WELNORA_F3039PRO_R = "/XKL68/IAP/NavigationView.xaml";
        private const string WELNORA_F3039UK = "Keyboard/YU65/NaviPage.xaml";
        private const string WELNORA_F3039UK_R = "/YU65/IAP/NavigationView.xaml";
        private const string WELNORA_F3061UK = "Keyboard/LT67/NaviPage.xaml";
        private const string WELNORA_F3061UK_R = "/LT67/IAP/NavigationView.xaml";
        private const string WELNORA_F3039TOP = "Keyboard/M96F/NaviPage.xaml";
        private const string WELNORA_F3039TOP_R = "/M96F/IAP/NavigationView.xaml";
        private const string WELNORA_F3039TOP_D = "/M96FV2/IAP/NavigationView.xaml";
        private const string WELNORA_F3075WOB = "Keyboard/U87/NaviPage.xaml";
        private const string WELNORA_F3075WOB_R = "/U87/IAP/NavigationView.xaml";
        private const string WELNORA_S81 = "Keyboard/U98/NaviPage.xaml";
        private const string WELNORA_S81_R = "/U98/IAP/NavigationView.xaml";
        private const string WELNORA_L98 = "Keyboard/M75F/NaviPage.xaml";
        private const string WELNORA_L98_R = "/M75F/IAP/NavigationView.xaml";
        private const string WELNORA_F5U = "Keyboard/SK75/NaviPage.xaml";
        private const string WELNORA_F5U_R = "/SK75/IAP/NavigationView.xaml";
        private const string ElreRen_RK100 = "Keyboard/FENVAVO_PRO/NaviPage.xaml";
        private const string ElreRen_HE100 = "Keyboard/BraveRel_Max/NaviPage.xaml";
        private const string ElreRen_S87 = "Keyboard/SK68/NaviPage.xaml";
        private const string ElreRen_S87_R = "/SK68/IAP/NavigationView.xaml";
        private const string ElreRen_Z87 = "Keyboard/GAS68/NaviPage.xaml";
        private const string ElreRen_Z87_R = "/GAS68/IAP/NavigationView.xaml";
        private const string TORDETEC_EL65 = "/FENVAVO_PRO/IAP/NavigationView.xaml";
        private const string TORDETEC_EL65_R = "/BraveRel/IAP/NavigationView.xaml";
        private const string TORDETEC_JK65 = "/BraveRel_Max/IAP/NavigationView.xaml";
        private const string TORDETEC_JK66 = "Keyboard/Pro64/NaviPage.xaml";
        private const string TORDETEC_JK66_R = "/Pro64/IAP/NavigationView.xaml";
        private const string TORDETEC_TH66 = "Keyboard/GD64S/NaviPage.xaml";
        private const string TORDETEC_TH66_R = "/GD64S/IAP/NavigationView.xaml";
        private const string TORDETEC_TH68 = "Keyboard/GD64SE/NaviPage.xaml";
        private const string TORDETEC_TH68_R = "/GD64SE/IAP/NavigationView.xaml";
        private const string TORDETEC_TH80 = "Keyboard/Mon65/NaviPage.xaml";
        private const string TORDETEC_TH80_R = "/Mon65/IAP/NavigationView.xaml";
        private const string TORDETEC_TH96 = "Keyboard/SK61/NaviPage.xaml";
        private const string TORDETEC_TH96_R = "/SK61/IAP/NavigationView.xaml";
        private const string GalviTia_A75 = "Keyboard/Pro96/NaviPage.xaml";
        private const string GalviTia_A75_R = "/Pro96/IAP/NavigationView.xaml";
        private const string GalviTia_A75_S = "/Pro96MAX/IAP/NavigationView.xaml";
        private const string GalviTia_R65 = "Keyboard/SK98/NaviPage.xaml";
        private const string GalviTia_R65_R = "/SK98/IAP/NavigationView.xaml";
        private const string GalviTia_R65_S = "/SK98MAX/IAP/NavigationView.xaml";
        private const string GalviTia_A75_P = "Keyboard/Pro84/NaviPage.xaml";
        private const string GalviTia_A75_P_R = "/Pro84/IAP/NavigationView.xaml";
        private const string GalviTia_A75_P_S = "/Pro84_2/IAP/NavigationView.xaml";
        private const string GalviTia_A75_M = "Keyboard/Pro21/NaviPage.xaml";
        private const string GalviTia_A75_M_R = "/Pro21/IAP/NavigationView.xaml";
        private const string GalviTia_A75_Pro = "Keyboard/Pro17/NaviPage.xaml";
        private const string GalviTia_A75_Pro_R = "/Pro17/IAP/NavigationView.xaml";
        private const string GalviTia_A75_Pro_V1 = "Keyboard/SK108/NaviPage.xaml";
        private const string GalviTia_A75_Pro_R_V1 = "/SK108/IAP/NavigationView.xaml";
        private const string GalviTia_A75_Pro_S_V1 = "/SK108MAX/IAP/NavigationView.xaml";
        private const string GalviTia_A75_Pro_Magnetic = "Keyboard/SK87/NaviPage.xaml";
        private const string GalviTia_A75_Pro_R_Magnetic = "/SK87/IAP/NavigationView.xaml";
        private const string GalviTia_A75_Pro_S_Magnetic = "/SK87MAX/IAP/NavigationView.xaml";
        private const string GalviTia_GTMR = "/SK87MAX_2/IAP/NavigationView.xaml";
        private const string GalviTia_R65_Pro = "Keyboard/FENVAVO_MINI/NaviPage.xaml";
        private const string GalviTia_GMR37 = "Keyboard/BraveRel/NaviPage.xaml";

        public MainWindowViewModel()
        {
            EnabledLevel = 0;
            IsPageShow = true;
            mainFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RenraDex");
            eqFilePath = Path.Combine(mainFolderPath, "eq.ini");
        }

        /// <summary>
        /// Runs once the window is there (the autostart path calls it from the window's constructor): the HID layer,
        /// the cache folder, the watchdog and the device scan.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            if (hid != null)
            {
                return;
            }
            if (parameter is Window window)
            {
                mainHandle = new WindowInteropHelper(window).EnsureHandle();
            }
            Directory.CreateDirectory(mainFolderPath);
            // The tile list is made here, not in the constructor: DevData holds WPF types, and the view model
            // itself stays loadable without WPF (tests under Mono).
            DevDataList = new System.Collections.ObjectModel.ObservableCollection<DevData>();
            hid = DeviceManagement.Instance;
            WelcomeViewModel.Instance.LoadedCmd_Execute(parameter);
            DevScanInit();
        }

        /// <summary>Every command a page sends here (CLOSE, OPEN, BACK, PageEnum.Home, ...) leads back to the device list.</summary>
        public override void PageCmd_Execute(object parameter)
        {
            UnloadedCmd_Execute(parameter);
            CurPage = null;
            IsEnabled = true;
            IsPageShow = true;
        }

        /// <summary>Shows the message, starts the program anew and ends this process; calls made meanwhile do nothing.</summary>
        public static void Restart(string message)
        {
            if (Interlocked.Exchange(ref restarting, 1) == 1)
            {
                return;
            }
            MessageBox.Show(message);
            Process.Start(Process.GetCurrentProcess().MainModule.FileName);
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>True when the user interface language is English.</summary>
        public static bool IsSelectedEnglish()
        {
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "en";
        }
    }
}
