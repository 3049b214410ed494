/*
 * State for the settings page, kept in a lazily created singleton. Loading the page requests OPEN,
 * and unloading clears CurPage. String page commands either toggle IsEnabled or set LightMode on
 * the shared NavigationViewModel.
 */
using RenraDex.Keyboard.MixSe64;
using System;
using System.Windows;

namespace RenraDex.Keyboard.MixSe64
{
    /// <summary>
    /// Setting界面对象
    /// </summary>
    public class SettingViewModel : Helpers.ViewModelBase
    {
        private static SettingViewModel _Instance;
        public SettingViewModel()
        {

        }
        public static SettingViewModel Instance
        {
            get
            {
                // The instance is built on the first get. If the setter assigns null, the next get
                // creates a fresh instance.
                if (_Instance == null)
                {
                    _Instance = new SettingViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        #region 导航功能按键开关
        private bool isNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get { return isNaviEnabled; }
            set
            {
                isNaviEnabled = value;
                // The change notification is raised on every set, even when the value is the same.
                OnPropertyChanged("IsNaviEnabled");
            }
        }
        #endregion
        #region Page Override
        /**********Page Override**********************/

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading always requests OPEN and ignores the event parameter.
            this.PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            if (CurPage != null)
            {
                CurPage = null;
            }
        }

        /// <summary>
        /// Every parameter is accepted here, including strings that PageCmd_Execute cannot parse.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "dc_plus" selects DC_PLUS and sets LightMode to 2. A name
            // that is not in SettingPageCmd throws ArgumentException, and a null parameter throws
            // at ToString.
            switch ((SettingPageCmd)Enum.Parse(typeof(SettingPageCmd), parameter.ToString(), true))
            {
                case SettingPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case SettingPageCmd.DC:
                    // The three light cases set only NavigationViewModel.Instance.LightMode, to 1,
                    // 2 or 3, and leave IsEnabled unchanged.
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
        #endregion
    }
}
