/*
 * Backs the settings page, whose commands mainly choose NavigationViewModel's LightMode. OPEN,
 * issued on Loaded, only enables the page, and Unloaded clears CurPage. Unlike the other pages, it
 * starts no thread of its own.
 */
using RenraDex.Keyboard.Mix96;
using Helpers;
using System;
using System.Windows;

namespace RenraDex.Keyboard.Mix96
{
    public class SettingViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily on the first get of Instance; the setter can swap it.
        /// </summary>
        private static SettingViewModel instance = null;
        public static SettingViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new SettingViewModel();
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        bool isNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get { return isNaviEnabled; }
            set {
                isNaviEnabled = value;
                OnPropertyChanged("IsNaviEnabled");
            }
        }


        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
            return;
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
            // Case-insensitive parse; an unknown name throws ArgumentException.
            SettingPageCmd cmd = (SettingPageCmd)Enum.Parse(typeof(SettingPageCmd), (string)parameter, true);

            switch (cmd)
            {
                case SettingPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                // DC, DC_PLUS and PWM map to LightMode 1, 2 and 3; CLOSE and any other value
                // change nothing.
                case SettingPageCmd.DC:
                    NavigationViewModel.Instance.LightMode = 1;
                    break;
                case SettingPageCmd.DC_PLUS:
                    NavigationViewModel.Instance.LightMode = 2;
                    break;
                case SettingPageCmd.PWM:
                    NavigationViewModel.Instance.LightMode = 3;
                    break;
                case SettingPageCmd.CLOSE:
                    break;
                default:
                    break;
            }

        }

    }//END OF CLASS
}
