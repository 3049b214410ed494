/*
 * Backs the Pad64 combo-stream light page: Pad64_ComboStreamSpeed maps to speed1 of
 * light_sync.pad64_combostream and is followed by SyncCmdSend(0xff) on each real change. The open
 * command writes mode 224 into LightSync_Mode and enables the page.
 */
using System;

namespace RenraDex.LightSync
{
    public class MB_Pad64_ComboStreamViewModel : global::Helpers.ViewModelBase
    {
        private static MB_Pad64_ComboStreamViewModel _instance;

        public static MB_Pad64_ComboStreamViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MB_Pad64_ComboStreamViewModel();
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        public int Pad64_ComboStreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.light_sync.pad64_combostream.speed1;
            }
            set
            {
                // Stored through a ushort cast, so values outside 0 to 65535 wrap; for example,
                // 65536 stores 0. Only a real change is written and sent, and no PropertyChanged
                // is raised.
                if (NavigationViewModel.Instance.light_sync.pad64_combostream.speed1 != value)
                {
                    NavigationViewModel.Instance.light_sync.pad64_combostream.speed1 = (ushort)value;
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
            // Parsed case-insensitively, so the lowercase "close" sent by MixButtomViewModel's
            // SUB_CLOSE reaches the CLOSE case.
            switch ((MB_Pad64_ComboStreamPageCmd)Enum.Parse(typeof(MB_Pad64_ComboStreamPageCmd), parameter as string, true))
            {
                case MB_Pad64_ComboStreamPageCmd.OPEN:
                    NavigationViewModel.Instance.LightSync_Mode = 224;
                    IsEnabled = true;
                    break;
                case MB_Pad64_ComboStreamPageCmd.CLOSE:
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
