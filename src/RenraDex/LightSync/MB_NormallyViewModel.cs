/*
 * Backs the solid-colour light page by presenting the r, g and b bytes of light_sync.normally as a
 * brush, plus a custom-RGB flag. Writes go into the shared NavigationViewModel.Instance object and
 * are followed by SyncDeviceViewModel.Instance.SyncCmdSend(0xff). Opening the page writes mode 2
 * into LightSync_Mode and enables it.
 */
using System;
using System.Windows.Media;

namespace RenraDex.LightSync
{
    public class MB_NormallyViewModel : global::Helpers.ViewModelBase
    {
        private static MB_NormallyViewModel _instance;

        public static MB_NormallyViewModel Instance {
            get
            {
                if (_instance == null)
                    _instance = new MB_NormallyViewModel();
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        public SolidColorBrush NormallyColor
        {
            get
            {
                // Each read builds a new opaque brush from the stored bytes, since Color.FromRgb
                // sets alpha to 255.
                return new SolidColorBrush(Color.FromRgb(
                    NavigationViewModel.Instance.light_sync.normally.r,
                    NavigationViewModel.Instance.light_sync.normally.g,
                    NavigationViewModel.Instance.light_sync.normally.b
                    ));
            }
            set
            {
                // Only red, green and blue are compared and stored, so a brush that differs only
                // in alpha, such as #80FF0000 over stored (255, 0, 0), changes nothing and sends
                // nothing. On a real change all three channels are stored, the command is sent,
                // and PropertyChanged makes bindings fetch a fresh brush.
                if (
                    (NavigationViewModel.Instance.light_sync.normally.r != (value as SolidColorBrush).Color.R) ||
                    (NavigationViewModel.Instance.light_sync.normally.g != (value as SolidColorBrush).Color.G) ||
                    (NavigationViewModel.Instance.light_sync.normally.b != (value as SolidColorBrush).Color.B)
                    )
                {
                    NavigationViewModel.Instance.light_sync.normally.r = (value as SolidColorBrush).Color.R;
                    NavigationViewModel.Instance.light_sync.normally.g = (value as SolidColorBrush).Color.G;
                    NavigationViewModel.Instance.light_sync.normally.b = (value as SolidColorBrush).Color.B;
                    SyncDeviceViewModel.Instance.SyncCmdSend(0xff);
                    RaisePropertyChanged("NormallyColor");
                }
                
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.light_sync.normally.isCustomRGB;
            }
            set
            {
                // No equality check here: every assignment stores the byte and calls
                // SyncCmdSend(0xff), even when the value is unchanged.
                NavigationViewModel.Instance.light_sync.normally.isCustomRGB = value;
                SyncDeviceViewModel.Instance.SyncCmdSend(0xff);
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
            switch ((MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), parameter as string, true))
            {
                case MB_NormallyPageCmd.OPEN:
                    NavigationViewModel.Instance.LightSync_Mode = 2;
                    IsEnabled = true;
                    break;
                case MB_NormallyPageCmd.CLOSE:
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
