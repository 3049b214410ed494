/*
 * Holds settings-page state in one lazily created shared instance and maps page command strings to
 * actions: OPEN sets IsEnabled, and DC, DC_PLUS and PWM set the light mode on the shared
 * NavigationViewModel.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.XKL68
{
    public class SettingViewModel : ViewModelBase
    {
        /// <summary>
        /// 单例
        /// </summary>
        static SettingViewModel instance;
        /// <summary>
        /// 构造函数
        /// </summary>
        public SettingViewModel() { }

        /// <summary>
        /// 单例获取方式
        /// </summary>
        public static SettingViewModel Instance
        {
            get
            {
                if (instance == null) instance = new SettingViewModel();
                return instance;
            }
            set
            {
                // Replaces the shared instance; assigning null makes the next read create a new
                // one.
                instance = value;
            }
        }

        /// <summary>
        /// Navigation starts enabled.
        /// </summary>
        bool _isNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get { return _isNaviEnabled; }
            set
            {
                _isNaviEnabled = value;
                RaisePropertyChanged("IsNaviEnabled");
            }
        }

        /// <summary>
        /// RelayCommand LoadedCmd
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Sends the OPEN string through PageCmd instead of setting state directly.
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// RelayCommand UnLoadedCmd
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (CurPage != null)
                CurPage = null;
        }

        /// <summary>
        /// RelayCommand PageCmd
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// RelayCommand PageCmd
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            // Matching ignores case, so "pwm" selects PWM; a null or unknown string makes
            // Enum.Parse throw.
            switch ((SettingPageCmd)Enum.Parse(typeof(SettingPageCmd), (string)parameter, true))
            {
                case SettingPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case SettingPageCmd.DC:
                    // The light mode is 1 for DC, 2 for DC_PLUS and 3 for PWM.
                    NavigationViewModel.Instance.LightMode = 1;
                    break;
                case SettingPageCmd.DC_PLUS:
                    NavigationViewModel.Instance.LightMode = 2;
                    break;
                case SettingPageCmd.PWM:
                    NavigationViewModel.Instance.LightMode = 3;
                    break;
                // CLOSE and any other member change nothing.
                case SettingPageCmd.CLOSE:
                default:
                    break;
            }
        }
    }

}
