using RenraDex.Helpers;
#if M64F
using RenraDex.Keyboard.M64F;
#endif
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RenraDex
{
    public partial class MainWindowViewModel : ViewModelBase
    {
        #region Properties
        public double WinHeight { get => winHeight; set { winHeight = value; NotifyPropertyChanged(); } }
        public double WinWidth { get => winWidth; set { winWidth = value; NotifyPropertyChanged(); } }

        public ObservableCollection<DevData> DevDataList { get => _devDataList; set { _devDataList = value; NotifyPropertyChanged(); } }
        public int DevCnt { get => devCnt; set { devCnt = value; NotifyPropertyChanged(); } }
        public Uri CurPage { get => _curPage; set { _curPage = value; NotifyPropertyChanged(); } }

        public bool MainEnabled { get => _mainEnabled; set { _mainEnabled = value; NotifyPropertyChanged(); } }

        public bool IsPageShow
        {
            get
            {
                return _isPageShow;
            }
            set
            {
                _isPageShow = value;
                NotifyPropertyChanged();
                // The list shown closes the page still set (a page's CLOSE, its keyboard gone): its save runs
                // while the page is up, on its own keyboard, and the page is gone before a tile can open the next.
                if (value && CurPage != null)
                {
                    PageCmd_Execute(null);
                }
            }
        }

        public int EnabledLevel
        {
            get => enabledLevel; set
            {
                enabledLevel = value;

                // Only exactly 0 enables the main view. Negative values, like the -1 used while a
                // page is open, and positive values both disable it. EnabledLevel itself raises no
                // change notification; only MainEnabled does.
                if (enabledLevel == 0)
                {
                    MainEnabled = true;
                }
                else
                {
                    MainEnabled = false;
                }
            }
        }

        /// <summary>
        /// This setter raises no change notification, so a binding only picks up the value it reads
        /// at the time.
        /// </summary>
        public Visibility MainWindowVisible { get => mainWindowVisibility; set => mainWindowVisibility = value; }

        public bool MainHitTestVisible { get => _mainHitTestVisible; set { _mainHitTestVisible = value; NotifyPropertyChanged(); } }

        public string Version { get => "Driver ver" + Application.ResourceAssembly.GetName().Version.ToString(); }
        #endregion
        #region Variables
        private ObservableCollection<DevData> _devDataList;
        private Uri _curPage;
        private bool _mainEnabled;
        private bool _isPageShow;
        private bool _mainHitTestVisible;
        #endregion
        #region ICommands & events
        /// <summary>
        /// Runs when the view unloads. It saves the settings of whichever keyboard page is current.
        /// With no current page, nothing is saved and the level is left untouched.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (CurPage != null)
            {
                switch (CurPage.ToString())
                {
                    // Each key must match CurPage.ToString() exactly, including case and the
                    // relative form. A page URI built any other way falls through to the reset
                    // with no save.
                    case "Keyboard/SK61/NaviPage.xaml":
                        EnabledLevel--;
#if SK61
                        Keyboard.SK61.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;

                    //IFDNL68
                    case "Keyboard/IFDNL68/NaviPage.xaml":
                        --EnabledLevel;
#if IFDNL68
                        Keyboard.IFDNL68.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;

                    //GD64S
                    case "Keyboard/GD64S/NaviPage.xaml":
                        --EnabledLevel;
#if GD64S
                        Keyboard.GD64S.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;

                    //mix64
                    case "Keyboard/Mix64/NaviPage.xaml":
                        --EnabledLevel;
#if Mix64
                        Keyboard.Mix64.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;

                    //mix96
                    case "Keyboard/Mix96/NaviPage.xaml":
                        --EnabledLevel;
#if Mix96
                        Keyboard.Mix96.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;
                    //M64F
                    case "Keyboard/M64F/NaviPage.xaml":
                        // For models with an equalizer, the gain is saved before the level drops
                        // and before the page's own off-save. Keep this order when adding such a
                        // model.
#if M64F
                        Keyboard.M64F.NavigationViewModel.Instance.EqGainSave();
                        --EnabledLevel;
                        Keyboard.M64F.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;
                    //MOON65
                    case "Keyboard/MOON65/NaviPage.xaml":
#if MOON65
                        Keyboard.MOON65.NavigationViewModel.Instance.EqGainSave();
                        --EnabledLevel;
                        Keyboard.MOON65.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;

                    //LT64
                    case "Keyboard/LT64/NaviPage.xaml":
#if LT64
                        Keyboard.LT64.NavigationViewModel.Instance.EqGainSave();
                        --EnabledLevel;
                        Keyboard.LT64.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;
                    //ID68
                    case "Keyboard/ID68/NaviPage.xaml":
#if ID68
                        Keyboard.ID68.NavigationViewModel.Instance.EqGainSave();
                        --EnabledLevel;
                        Keyboard.ID68.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;
                    case "Keyboard/MC65/NaviPage.xaml":
#if MC65
                        Keyboard.MC65.NavigationViewModel.Instance.EqGainSave();
                        --EnabledLevel;
                        Keyboard.MC65.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;
                    case "Keyboard/LT67/NaviPage.xaml":
#if LT67
                        Keyboard.LT67.NavigationViewModel.Instance.EqGainSave();
                        --EnabledLevel;
                        Keyboard.LT67.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;

                    case "Keyboard/XKL68/NaviPage.xaml":
#if XKL68
                        Keyboard.XKL68.NavigationViewModel.Instance.EqGainSave();
                        --EnabledLevel;
                        Keyboard.XKL68.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;
                    case "Keyboard/YU65/NaviPage.xaml":
#if YU65
                        Keyboard.YU65.NavigationViewModel.Instance.EqGainSave();
                        --EnabledLevel;
                        Keyboard.YU65.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;
                    case "Keyboard/M96F/NaviPage.xaml":
#if M96F
                        Keyboard.M96F.NavigationViewModel.Instance.EqGainSave();
                        --EnabledLevel;
                        Keyboard.M96F.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;
                    case "Keyboard/U87/NaviPage.xaml":
#if U87
                        Keyboard.U87.NavigationViewModel.Instance.EqGainSave();
                        --EnabledLevel;
                        Keyboard.U87.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;
                    case "Keyboard/U98/NaviPage.xaml":
#if U98
                        Keyboard.U98.NavigationViewModel.Instance.EqGainSave();
                        --EnabledLevel;
                        Keyboard.U98.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;
                    case "Keyboard/M75F/NaviPage.xaml":
                        --EnabledLevel;
#if M75F
                        Keyboard.M75F.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;
                    case "Keyboard/SK75/NaviPage.xaml":
                        --EnabledLevel;
#if SK75
                        Keyboard.SK75.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;


                    //MixSe64
                    case "Keyboard/MixSe64/NaviPage.xaml":
                        --EnabledLevel;
#if MixSe64
                        Keyboard.MixSe64.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;
                    //Pro64
                    case "Keyboard/Pro64/NaviPage.xaml":
                        --EnabledLevel;
#if Pro64
                        Keyboard.Pro64.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;
                    //IFD68
                    case "Keyboard/IFD68/NaviPage.xaml":
                        --EnabledLevel;
#if IFD68
                        Keyboard.IFD68.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;                    //SK68
                    case "Keyboard/SK68/NaviPage.xaml":
                        --EnabledLevel;
#if SK68
                        Keyboard.SK68.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;
                    case "Keyboard/GAS68/NaviPage.xaml":
                        --EnabledLevel;
#if GAS68
                        Keyboard.GAS68.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;
                    case "Keyboard/GD64SE/NaviPage.xaml":
                        --EnabledLevel;
#if GD64SE
                        Keyboard.GD64SE.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;
                    case "Keyboard/Mon65/NaviPage.xaml":
                        --EnabledLevel;
#if Mon65
                        Keyboard.Mon65.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;
                    case "Keyboard/Pro96/NaviPage.xaml":
                        --EnabledLevel;
#if Pro96
                        Keyboard.Pro96.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;
                    case "Keyboard/SK98/NaviPage.xaml":
                        --EnabledLevel;
#if SK98
                        Keyboard.SK98.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;
                    case "Keyboard/Pro84/NaviPage.xaml":
                        --EnabledLevel;
#if Pro84
                        Keyboard.Pro84.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;
                    case "Keyboard/Pro21/NaviPage.xaml":
                        --EnabledLevel;
#if Pro21
                        Keyboard.Pro21.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;
                    case "Keyboard/Pro17/NaviPage.xaml":
                        --EnabledLevel;
#if Pro17
                        Keyboard.Pro17.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;
                    case "Keyboard/SK108/NaviPage.xaml":
                        --EnabledLevel;
#if SK108
                        Keyboard.SK108.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;
                    case "Keyboard/SK87/NaviPage.xaml":
                        --EnabledLevel;
#if SK87
                        Keyboard.SK87.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;
                    case "Keyboard/FENVAVO_PRO/NaviPage.xaml":
                        --EnabledLevel;
#if FENVAVO_PRO
                        Keyboard.FENVAVO_PRO.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;
                    case "Keyboard/FENVAVO_MINI/NaviPage.xaml":
                        --EnabledLevel;
#if FENVAVO_MINI
                        Keyboard.FENVAVO_MINI.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;
                    case "Keyboard/BraveRel/NaviPage.xaml":
                        --EnabledLevel;
#if BraveRel
                        Keyboard.BraveRel.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;
                    case "Keyboard/BraveRel_Max/NaviPage.xaml":
                        --EnabledLevel;
#if BraveRel_Max
                        Keyboard.BraveRel_Max.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
#endif
                        break;
                    // Besides the keyboard pages, the light-sync page also has an off-save, plus a
                    // file write.
                    case "LightSync/NaviPage.xaml":
                        --EnabledLevel;
#if LightSync
                        LightSync.NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();
                        // The light-sync state is written to the bin file only after the page's
                        // off-save has run, so the file holds the values that save just settled.
                        LightSync.NavigationViewModel.Instance.LightSyncToBinFile();
#endif
                        break;
                }
                // Every case above lowers EnabledLevel before saving, which turns MainEnabled
                // false while the save runs. This reset then sets it back to 0, so the main view
                // is enabled again whatever the level was before. A page that matches no case
                // skips the save but still gets this reset.
                EnabledLevel = 0;
                return;
            }
        }
        #endregion
        #region functions & events
        // 命令是否可用的 判断逻辑
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Adds a placeholder device entry and starts the device scan. It expects DevDataList to be
        /// non-null already.
        /// </summary>
        public void DevScanInit()
        {
            // The placeholder uses "0" and zero values for its ids and false for its flag, so it
            // never stands for a real connected keyboard. Its property changes are routed to
            // Newdev_PropertyChanged.
            DevData newdev = new DevData("似乎连接到老鸽蛋设备...", "点击我可以切换或拔插USB线以更新设备项", Brushes.DarkViolet, new BitmapImage(new Uri("res/Dev/CALVATEC.png", UriKind.Relative)), 0, 0, "0", false);
            newdev.PropertyChanged += Newdev_PropertyChanged;
            DevDataList.Add(newdev);
            // On Windows 7 the window accepts input straight away. On other systems
            // MainHitTestVisible keeps whatever value it already has.
            if (IsWin7)
            {
                MainHitTestVisible = true;
            }
            {
                // The scan runs at lowest priority so it does not compete with the UI thread. It
                // is a background thread so it never keeps the process alive after the window
                // closes.
                Thread InitThreads = new Thread(UpdateDriverThreads) { Priority = ThreadPriority.Lowest, IsBackground = true };
                InitThreads.Start();
            }

        }

        private void Newdev_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on the placeholder device counts as a click. From level 0 this
            // goes to -1 and the light-sync page opens.
            EnabledLevel--;
            // A second change while already at -1 would reach -2. The level is pinned at -1 and
            // nothing else happens, so repeated changes never open the page twice or push the
            // level lower.
            if (EnabledLevel < -1)
            {
                EnabledLevel = -1;
                return;
            }
            CurPage = new Uri("LightSync/NaviPage.xaml", UriKind.Relative);

            IsEnabled = false;
            // This goes through the shared Instance rather than this object. It only matters if
            // another MainWindowViewModel is ever constructed.
            Instance.IsPageShow = false;
        }
        #endregion


    }
}
