/*
 * Backs the star light page with two values kept in light_sync.star: StarSpeed in speed1 and
 * StarCnt in speed2. Each setter writes only on a real change and then calls
 * SyncDeviceViewModel.Instance.SyncCmdSend(0xff). The open command writes mode 6 into
 * LightSync_Mode.
 */
using System;

namespace RenraDex.LightSync
{
    public class MB_StarViewModel : global::Helpers.ViewModelBase
    {
        private static MB_StarViewModel _instance;

        public static MB_StarViewModel Instance {
            get
            {
                if (_instance == null)
                    _instance = new MB_StarViewModel();
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        public int StarSpeed
        {
            get
            {
                return NavigationViewModel.Instance.light_sync.star.speed1;
            }
            set
            {
                // Neither setter raises PropertyChanged, so other bindings to the same value see a
                // change only when they read it again.
                if (NavigationViewModel.Instance.light_sync.star.speed1 != value)
                {
                    NavigationViewModel.Instance.light_sync.star.speed1 = (ushort)value;
                    SyncDeviceViewModel.Instance.SyncCmdSend(0xff);
                }
            }
        }

        /// <summary>
        /// StarCnt is kept in the speed2 field and goes through the same ushort cast, so 70000
        /// wraps to 4464.
        /// </summary>
        public int StarCnt
        {
            get
            {
                return NavigationViewModel.Instance.light_sync.star.speed2;
            }
            set
            {
                if (NavigationViewModel.Instance.light_sync.star.speed2 != value)
                {
                    NavigationViewModel.Instance.light_sync.star.speed2 = (ushort)value;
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
            // An unknown command string makes Enum.Parse throw before the switch; the default case
            // only catches enum values that have no case of their own.
            switch ((MB_StarPageCmd)Enum.Parse(typeof(MB_StarPageCmd), parameter as string, true))
            {
                case MB_StarPageCmd.OPEN:
                    NavigationViewModel.Instance.LightSync_Mode = 6;
                    IsEnabled = true;
                    break;
                case MB_StarPageCmd.CLOSE:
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
