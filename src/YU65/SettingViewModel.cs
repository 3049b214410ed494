/*
 * Holds the settings page's state in a singleton that is created on first use. Loading the page
 * opens it through PageCmd, and string page commands are parsed into SettingPageCmd values, three
 * of which set NavigationViewModel's light mode. The navigation flag raises a change notification
 * each time it is assigned.
 */
using System;
using System.Windows.Controls;
using RenraDex.Helpers;
using RenraDex.Keyboard.YU65;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows;

namespace RenraDex.Keyboard.YU65
{
    public class SettingViewModel : ViewModelBase
    {
        private static SettingViewModel _Instance;

        private bool _IsNaviEnabled = true;

        public SettingViewModel()
        {
           
        }

        public static SettingViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new SettingViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }

        public bool IsNaviEnabled
        {
            set
            {
                _IsNaviEnabled = value;
                // Notifies on every assignment, even when the value is unchanged.
                NotifyPropertyChanged("IsNaviEnabled");
            }

            get
            {
                return _IsNaviEnabled;
            }

        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Goes through PageCmd, so the OPEN case below ends up setting IsEnabled to true.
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

            string cmdparam = (string)parameter;
            // Matching ignores case, so "dc_plus" gives DC_PLUS and LightMode 2. A null or unknown
            // string makes Enum.Parse throw, and a non-string parameter fails the cast above.
            var cmd = (SettingPageCmd)Enum.Parse(typeof(SettingPageCmd), cmdparam, true);
            switch (cmd)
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

                // CLOSE is accepted but changes nothing.
                case SettingPageCmd.CLOSE:
                    break;


            }

        }

    }
}
