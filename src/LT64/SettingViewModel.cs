/*
 * A settings view model reached through a shared, lazily created instance. On load it passes the
 * OPEN command name to PageCmd, and its page command handler turns command names into actions:
 * OPEN enables the view, while DC, DC_PLUS and PWM set the shared navigation view model's light
 * mode to 1, 2 and 3.
 */
using System;

namespace RenraDex.Keyboard.LT64
{
    public class SettingViewModel : Helpers.ViewModelBase
    {
        #region 单例模板
        private static SettingViewModel instance;

        public static SettingViewModel Instance
        {
            get
            {
                // The instance is built on first read, and the setter can replace it; assigning
                // null makes the next read create a new one.
                if (instance == null)
                {
                    instance = new SettingViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }
        #endregion



        private bool isNaviEnabled = true;
        public SettingViewModel()
        {
        }

        public bool IsNaviEnabled
        {
            get { return isNaviEnabled; }
            set
            {
                isNaviEnabled = value;
                OnPropertyChanged(nameof(IsNaviEnabled));
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // The enum is sent as its name because PageCmd_Execute parses a string parameter.
            PageCmd.Execute(SettingPageCmd.OPEN.ToString());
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
            // Parsing ignores case, so "dc_plus" selects DC_PLUS; a null or unknown name makes
            // Enum.Parse throw.
            switch ((SettingPageCmd)Enum.Parse(typeof(SettingPageCmd), (string)parameter, true))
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

            }
        }
    }
}
