/*
 * Backs the gradient light page: GradientSpeed reads and writes speed1 of
 * NavigationViewModel.Instance.light_sync.gradient and calls
 * SyncDeviceViewModel.Instance.SyncCmdSend(0xff) after each real change. The open command writes
 * mode 4 into LightSync_Mode and enables the page.
 */
using System;

namespace RenraDex.LightSync
{
    public class MB_GradientViewModel : global::Helpers.ViewModelBase
    {
        private static MB_GradientViewModel _instance;

        public static MB_GradientViewModel Instance {
            get
            {
                if (_instance == null)
                    _instance = new MB_GradientViewModel();
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.light_sync.gradient.speed1;
            }
            set
            {
                // The int is cast to ushort when stored, so out-of-range values wrap: 70000 stores
                // 4464 and -1 stores 65535. An equal value sends nothing, and no PropertyChanged
                // is raised.
                if (NavigationViewModel.Instance.light_sync.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.light_sync.gradient.speed1 = (ushort)value;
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
            switch ((MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), parameter as string, true))
            {
                case MB_GradientPageCmd.OPEN:
                    // Unlike the equalizer page, OPEN here starts no page thread.
                    NavigationViewModel.Instance.LightSync_Mode = 4;
                    IsEnabled = true;
                    break;
                case MB_GradientPageCmd.CLOSE:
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
