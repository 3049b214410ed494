/*
 * Backs the wind light page: WindSpeed maps to speed1 of light_sync.wind, and each real change is
 * followed by SyncCmdSend(0xff). Opening writes mode 9 into LightSync_Mode and enables the page.
 */
using System;

namespace RenraDex.LightSync
{
    public class MB_WindViewModel : global::Helpers.ViewModelBase
    {
        private static MB_WindViewModel _instance;

        public static MB_WindViewModel Instance {
            get
            {
                if (_instance == null)
                    _instance = new MB_WindViewModel();
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        public int WindSpeed
        {
            get
            {
                return NavigationViewModel.Instance.light_sync.wind.speed1;
            }
            set
            {
                // The comparison is done as int against the stored ushort. After setting 70000,
                // which stores 4464, setting 70000 again writes and sends once more.
                if (NavigationViewModel.Instance.light_sync.wind.speed1 != value)
                {
                    NavigationViewModel.Instance.light_sync.wind.speed1 = (ushort)value;
                    SyncDeviceViewModel.Instance.SyncCmdSend(0xff);
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("open");
        }
        /// <summary>
        /// Returns true for every parameter, without checking that it names a MB_WindPageCmd value.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            switch ((MB_WindPageCmd)Enum.Parse(typeof(MB_WindPageCmd), parameter as string, true))
            {
                case MB_WindPageCmd.OPEN:
                    NavigationViewModel.Instance.LightSync_Mode = 9;
                    IsEnabled = true;
                    break;
                case MB_WindPageCmd.CLOSE:
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
        }
    }
}
