/*
 * Serves a breath lighting page whose properties read and write the settings in
 * NavigationViewModel.Instance.light_sync.breath rather than local fields. Each accepted change is
 * followed by SyncDeviceViewModel.Instance.SyncCmdSend(0xFF). Loading sends OPEN through PageCmd,
 * which sets LightSync_Mode to 3 and enables the page; CLOSE disables it. While the page is
 * disabled, the color setter ignores input.
 */
using Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.LightSync
{
    public class MB_BreathViewModel : ViewModelBase
    {
        #region Members
        private static MB_BreathViewModel _instance;
        #endregion




        #region Properties
        /// <summary>
        /// Gets or sets the current instance of the MB_BreathViewModel (static).
        /// </summary>
        public static MB_BreathViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MB_BreathViewModel();

                return _instance;
            }
            set { _instance = value; }
        }


        /// <summary>
        /// Reads speed1 directly; a write and a send happen only when the new value differs.
        /// </summary>
        public int BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.light_sync.breath.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.light_sync.breath.speed1 != value)
                {
                    // In an unchecked context, values outside 0 to 65535 wrap, so 65536 is stored
                    // as 0 and -1 as 65535.
                    NavigationViewModel.Instance.light_sync.breath.speed1 = (ushort)value;
                    SyncDeviceViewModel.Instance.SyncCmdSend(0xFF);
                }
            }

        }
       public SolidColorBrush BreathColor
        {
            get
            {
                // Builds a new opaque brush on every get from the stored r, g and b, because
                // FromRgb sets alpha to 255.
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.light_sync.breath.r, NavigationViewModel.Instance.light_sync.breath.g, NavigationViewModel.Instance.light_sync.breath.b));
            }
            set
            {
                // Writes only when the page is enabled and at least one channel differs; the
                // brush's alpha is never stored. A null value is dereferenced only when IsEnabled
                // is true.
                if (IsEnabled == true && (NavigationViewModel.Instance.light_sync.breath.r != value.Color.R
                    || NavigationViewModel.Instance.light_sync.breath.g != value.Color.G
                    || NavigationViewModel.Instance.light_sync.breath.b != value.Color.B))
                {
                    NavigationViewModel.Instance.light_sync.breath.r = value.Color.R;
                    NavigationViewModel.Instance.light_sync.breath.g = value.Color.G;
                    NavigationViewModel.Instance.light_sync.breath.b = value.Color.B;
                    SyncDeviceViewModel.Instance.SyncCmdSend(0xFF);
                }

            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.light_sync.breath.isCustomRGB;
            }
            set
            {
                // Unlike the other setters, this stores and sends on every set, even when the
                // value is unchanged.
                NavigationViewModel.Instance.light_sync.breath.isCustomRGB = value;
                SyncDeviceViewModel.Instance.SyncCmdSend(0xFF);
            }
        }
        #endregion


        #region Methods
        /// <summary>
        /// Page load goes through PageCmd with the OPEN name, as in the other page models here.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(MB_BreathPageCmd.OPEN.ToString());

        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            MB_BreathPageCmd fromDevice = (MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd), (String)parameter, true);
            switch (fromDevice)
            {
                case MB_BreathPageCmd.OPEN:
                    // Opening the page sets the shared mode to 3 before enabling color edits.
                    NavigationViewModel.Instance.LightSync_Mode = 3;
                    IsEnabled = true;
                    break;
                case MB_BreathPageCmd.CLOSE:
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Empty override, so this page does no per-page periodic work.
        /// </summary>
        public override void PageThread_Proc()
        {
            
        }

        #endregion
    }
}
