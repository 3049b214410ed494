/*
 * Settings view model, shared through a lazily created instance, that turns string page commands
 * into actions. Loading sends "OPEN", which enables the view, while DC, DC_PLUS and PWM set the
 * shared navigation view model's LightMode to 1, 2 or 3.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.ID68
{
    public class SettingViewModel : ViewModelBase
    {
        public void SendNaviEvents(string name) => OnPropertyChanged(name);
        #region Singleton
        private static SettingViewModel _instance = null;
        public SettingViewModel() { }
        /// <summary>
        /// The first read creates the instance. Assigning null makes the next read build a fresh
        /// one.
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
            set
            {
                _instance = value;
            }
        }
        #endregion

        #region Properties
        bool _isNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get
            {
                return _isNaviEnabled;
            }
            set
            {
                _isNaviEnabled = value;
                // Notifies on every set, even when the value is unchanged.
                SendNaviEvents("IsNaviEnabled");
            }
        }
        #endregion

        #region Functions

        #region Basic Function
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            if (CurPage != null)
                CurPage = null;
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "dc_plus" gives DC_PLUS, which sets LightMode to 2. A name
            // outside the enum makes Enum.Parse throw.
            SettingPageCmd param = (SettingPageCmd)Enum.Parse(typeof(SettingPageCmd), ((string)parameter), true);
            switch (param)
            {
                case SettingPageCmd.OPEN:
                    IsEnabled = true;
                    break;

                case SettingPageCmd.DC:
                    NavigationViewModel.Instance.LightMode = 1;
                    break;
                case SettingPageCmd.DC_PLUS:
                    NavigationViewModel.Instance.LightMode = 2;
                    break;
                case SettingPageCmd.PWM:
                    NavigationViewModel.Instance.LightMode = 3;
                    break;
                // Any other parsed command does nothing.
                default: break;
            }
        }
        #endregion

        #endregion

    }
}
