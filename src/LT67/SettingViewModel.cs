/*
 * Acts as a shared settings view model: loading the page runs its own page command with "OPEN" to
 * set IsEnabled, DC, DC_PLUS and PWM set the shared NavigationViewModel's LightMode to 1, 2 and 3,
 * and unloading clears CurPage.
 */
using System;

namespace RenraDex.Keyboard.LT67
{
    public class SettingViewModel : Helpers.ViewModelBase
    {
        private static SettingViewModel mInstance;

        public SettingViewModel()
        {
        }

        public static SettingViewModel Instance
        {
            get
            {
                // Creates the instance on first read and stores it; setting null makes the next
                // read create a fresh one.
                return mInstance = (mInstance ?? new SettingViewModel());
            }
            set
            {
                mInstance = value;
            }
        }

        private bool mIsNaviEnabled = true;

        public bool IsNaviEnabled
        {
            get
            {
                return mIsNaviEnabled;
            }
            set
            {
                mIsNaviEnabled = value;
                // Notifies on every set, even when the value is unchanged.
                OnPropertyChanged(nameof(IsNaviEnabled));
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
            // Parsing ignores case, so "open" yields OPEN; a string naming no member throws, as
            // does a non-string parameter.
            SettingPageCmd type = (SettingPageCmd)Enum.Parse(typeof(SettingPageCmd), (string)parameter, true);
            switch (type)
            {
                case SettingPageCmd.OPEN:
                    IsEnabled = true;
                    return;

                case SettingPageCmd.DC:
                    NavigationViewModel.Instance.LightMode = 1;
                    return;

                case SettingPageCmd.DC_PLUS:
                    NavigationViewModel.Instance.LightMode = 2;
                    return;

                case SettingPageCmd.PWM:
                    NavigationViewModel.Instance.LightMode = 3;
                    return;

                case SettingPageCmd.CLOSE:
                    return;
            }
        }
    }
}
