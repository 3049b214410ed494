/*
 * Lazily creates one shared view-model through Instance and declares the device, file-path and
 * status fields that this partial class works with.
 */
using RenraDex.Helpers;
using System;
using System.Management;
using System.Windows;
using System.Windows.Threading;
using USBLib;
# pragma warning disable
using System.Collections.ObjectModel;
using System.Media;

namespace RenraDex
{
    public partial class MainWindowViewModel : Helpers.ViewModelBase
    {
        #region 单例

        private static MainWindowViewModel instance;
        /// <summary>
        /// Static, so it can be set and read without the object and before Instance is first used.
        /// </summary>
        public static bool IsWin7;

        public static MainWindowViewModel Instance
        {
            get
            {
                // The first read constructs the object, and every later read returns that same
                // one, so all callers share its fields.
                if (instance == null)
                {
                    instance = new MainWindowViewModel();
                }

                return instance;
            }
        }
        #endregion
        #region var
        private string currentPath = null;
        public string eqFilePath = null;
        public UsbDevice curUsbDev = null;
        /// <summary>
        /// This declaration starts the collection as null.
        /// </summary>
        private ObservableCollection<DevData> devDataList;
        private Uri currentUri;
        public IntPtr mainHandle;
        private bool isBusy;
        private bool isCurrentWayDone = false;
        private bool isUserQuery = false;
        private bool isCurrentSymptomDone = false;
        public int hid_pause_level = -1;
        private bool isRefreshing = false;
        public bool IsDevRefresh = false;
        public string newDevPath;
        #endregion
    }
}
