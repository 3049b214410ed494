/*
 * Shared view model for the settings page. Loading the page opens it through the page command, and
 * unloading clears the current page. String page commands either toggle IsEnabled or set the light
 * mode on the shared NavigationViewModel.
 */
using System;
using System.Runtime.CompilerServices;

namespace RenraDex.Keyboard.Mix64
{
    public class SettingViewModel : Helpers.ViewModelBase
    {
        private static SettingViewModel _instance;
        private bool isNaviEnabled = true;

        public SettingViewModel()
        {
        }
        /// <summary>
        /// The instance is created on the first get. The public setter can replace it, and a get
        /// after setting null builds a fresh one.
        /// </summary>
        public static SettingViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SettingViewModel();
                }
                return _instance;
            }
            set { _instance = value; }
        }

        public bool IsNaviEnabled
        {
            get
            {
                return isNaviEnabled;
            }
            set
            {
                isNaviEnabled = value;
                // Change notification is raised on every set, even when the value is unchanged.
                NotifyPropertyChanged();
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (CurPage != null)
            {
                CurPage = null;
            }
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The string is parsed case-insensitively, so "dc_plus" maps to DC_PLUS. A non-string
            // parameter, null or an unknown name throws before the switch runs.
            SettingPageCmd state_ = (SettingPageCmd)Enum.Parse(typeof(SettingPageCmd), (string)parameter, true);
            switch (state_)
            {
                case SettingPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case SettingPageCmd.DC:
                    // The three lighting commands DC, DC_PLUS and PWM map to modes 1, 2 and 3
                    // respectively.
                    NavigationViewModel.Instance.LightMode = 1;
                    break;
                case SettingPageCmd.DC_PLUS:
                    NavigationViewModel.Instance.LightMode = 2;
                    break;
                case SettingPageCmd.PWM:
                    NavigationViewModel.Instance.LightMode = 3;
                    break;
                // CLOSE turns the page off again.
                case SettingPageCmd.CLOSE:
                    IsEnabled = false;
                    break;
            }
        }
    }
}
