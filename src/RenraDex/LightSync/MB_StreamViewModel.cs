/*
 * Backs the stream light page: StreamSpeed maps to speed1 of light_sync.stream and is followed by
 * SyncCmdSend(0xff) after each real change. Opening writes mode 5 into LightSync_Mode and enables
 * the page.
 */
using System;

namespace RenraDex.LightSync
{
    public class MB_StreamViewModel : global::Helpers.ViewModelBase
    {
        private static MB_StreamViewModel _instance;

        public static MB_StreamViewModel Instance {
            get
            {
                if (_instance == null)
                    _instance = new MB_StreamViewModel();
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// This is separate from the equalizer page's StreamSpeed, which lives in
        /// light_sync.eq.stream_speed. The int is stored through a ushort cast, so -1 becomes
        /// 65535.
        /// </summary>
        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.light_sync.stream.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.light_sync.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.light_sync.stream.speed1 = (ushort)value;
                    SyncDeviceViewModel.Instance.SyncCmdSend(0xff);
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("open");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            switch ((MB_StreamPageCmd)Enum.Parse(typeof(MB_StreamPageCmd), parameter as string, true))
            {
                case MB_StreamPageCmd.OPEN:
                    NavigationViewModel.Instance.LightSync_Mode = 5;
                    IsEnabled = true;
                    break;
                case MB_StreamPageCmd.CLOSE:
                    // CLOSE only clears IsEnabled and leaves LightSync_Mode as it is.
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
