/*
 * Manages a panel that switches a global light mode and hosts one sub-page at a time. DC, DC_PLUS
 * and PWM only set NavigationViewModel.Instance.LightMode. Each MB_ command sets CurPage to a pack
 * URI and turns IsNaviEnabled off. SUB_CLOSE maps the current URI string back to its sub-page view
 * model, sends that model "CLOSE", and turns navigation back on without clearing CurPage.
 * SUB_CLOSE_OVER or unloading then clears CurPage. The URIs built in the MB_ cases must match the
 * case labels in SUB_CLOSE character for character, or closing skips the sub-model.
 */
using Helpers;
using System;

namespace RenraDex.Keyboard.SK61
{
    public class MixButtomViewModel : ViewModelBase
    {
        private const string COMMAND_OPEN = "OPEN";
        static MixButtomViewModel _instance = null;
        /// <summary>
        /// Stays true while no sub-page is open. The MB_ cases set it false and SUB_CLOSE sets it
        /// back, which also gates whether SUB_CLOSE does anything.
        /// </summary>
        bool _isNaviEnabled = true;
        /// <summary>
        /// Only stored and raised as a property change here. This class never changes it itself.
        /// </summary>
        bool _scrollTipVisible = true;

        public MixButtomViewModel()
        {

        }
        public static MixButtomViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MixButtomViewModel();
                }
                return _instance;
            }

            set { _instance = value; }
        }
        /// <summary>
        /// The setter raises NotifyPropertyChanged on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public bool IsNaviEnabled
        {
            get
            {
                return _isNaviEnabled;
            }

            set
            {
                _isNaviEnabled = value;
                NotifyPropertyChanged("IsNaviEnabled");
            }
        }
        public bool ScrollTipVisible
        {
            get
            {
                return _scrollTipVisible;
            }

            set
            {
                _scrollTipVisible = value;
                NotifyPropertyChanged("ScrollTipVisible");
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(COMMAND_OPEN);
        }

        /// <summary>
        /// SUB_CLOSE must run before CurPage is cleared, because it reads CurPage to find which
        /// sub-page view model to close.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            PageCmd_Execute(MixButtomPageCmd.SUB_CLOSE.ToString());
            if (this.CurPage != null)
                CurPage = null;

            base.UnloadedCmd_Execute(parameter);
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse. A non-string parameter or an unknown name throws before any
            // branch runs.
            MixButtomPageCmd cmd = (MixButtomPageCmd)Enum.Parse(typeof(MixButtomPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MixButtomPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case MixButtomPageCmd.DC:
                    // Light mode codes: DC is 1, DC_PLUS is 2 and PWM is 3. These cases do not
                    // touch CurPage or IsNaviEnabled.
                    NavigationViewModel.Instance.LightMode = 1;
                    break;
                case MixButtomPageCmd.DC_PLUS:
                    NavigationViewModel.Instance.LightMode = 2;
                    break;
                case MixButtomPageCmd.PWM:
                    NavigationViewModel.Instance.LightMode = 3;
                    break;
                case MixButtomPageCmd.MB_EQ:
                    // The string concatenates to
                    // "/RenraDex;component/Keyboard/552_Series/SK61/MB_EqPage.xaml", the exact
                    // text matched in SUB_CLOSE. Navigation is disabled until that close runs.
                    CurPage = new Uri("/RenraDex;component/" + "Keyboard/552_Series/"
                    + "SK61" + "/MB_EqPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_BREATH:
                    CurPage = new Uri("/RenraDex;component/" + "Keyboard/552_Series/"
                        + "SK61" + "/MB_BreathPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_NORMALLY:
                    CurPage = new Uri("/RenraDex;component/" + "Keyboard/552_Series/"
                        + "SK61" + "/MB_NormallyPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_ROLL:
                    CurPage = new Uri("/RenraDex;component/" + "Keyboard/552_Series/"
                    + "SK61" + "/MB_RollPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_RIPPLE:
                    CurPage = new Uri("/RenraDex;component/" + "Keyboard/552_Series/"
                    + "SK61" + "/MB_RipplePage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_GRADIENT:
                    CurPage = new Uri("/RenraDex;component/" + "Keyboard/552_Series/"
                        + "SK61" + "/MB_GradientPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STREAM:
                    CurPage = new Uri("/RenraDex;component/" + "Keyboard/552_Series/"
                    + "SK61" + "/MB_StreamPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_WIND:
                    CurPage = new Uri("/RenraDex;component/" + "Keyboard/552_Series/"
                    + "SK61" + "/MB_WindPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STAR:
                    CurPage = new Uri("/RenraDex;component/" + "Keyboard/552_Series/"
                        + "SK61" + "/MB_StarPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.SUB_CLOSE:
                    {
                        // Does nothing unless a sub-page is showing and navigation is off, so a
                        // second SUB_CLOSE without a new MB_ command is ignored.
                        if (CurPage != null && !IsNaviEnabled)
                        {
                            // For a relative Uri, ToString returns the built path, so it is
                            // compared against the same literals used in the MB_ cases. An
                            // unmatched path sends no CLOSE, but navigation is still re-enabled
                            // below.
                            switch (CurPage.ToString())
                            {
                                case "/RenraDex;component/Keyboard/552_Series/SK61/MB_EqPage.xaml":
                                    {
                                        // The sub-page model receives the string "CLOSE", which it
                                        // parses against its own command enum.
                                        MB_EqViewModel.Instance.PageCmd.Execute(MixButtomPageCmd.CLOSE.ToString());
                                        break;
                                    }
                                case "/RenraDex;component/Keyboard/552_Series/SK61/MB_BreathPage.xaml":
                                    {
                                        MB_BreathViewModel.Instance.PageCmd.Execute(MixButtomPageCmd.CLOSE.ToString());
                                        break;
                                    }
                                case "/RenraDex;component/Keyboard/552_Series/SK61/MB_GradientPage.xaml":
                                    {
                                        MB_GradientViewModel.Instance.PageCmd.Execute(MixButtomPageCmd.CLOSE.ToString());
                                        break;
                                    }
                                case "/RenraDex;component/Keyboard/552_Series/SK61/MB_NormallyPage.xaml":
                                    {
                                        MB_NormallyViewModel.Instance.PageCmd.Execute(MixButtomPageCmd.CLOSE.ToString());
                                        break;
                                    }
                                case "/RenraDex;component/Keyboard/552_Series/SK61/MB_StreamPage.xaml":
                                    {
                                        MB_StreamViewModel.Instance.PageCmd.Execute(MixButtomPageCmd.CLOSE.ToString());
                                        break;
                                    }
                                case "/RenraDex;component/Keyboard/552_Series/SK61/MB_WindPage.xaml":
                                    {
                                        MB_WindViewModel.Instance.PageCmd.Execute(MixButtomPageCmd.CLOSE.ToString());
                                        break;
                                    }
                                case "/RenraDex;component/Keyboard/552_Series/SK61/MB_StarPage.xaml":
                                    {
                                        MB_StarViewModel.Instance.PageCmd.Execute(MixButtomPageCmd.CLOSE.ToString());
                                        break;
                                    }
                                case "/RenraDex;component/Keyboard/552_Series/SK61/MB_RollPage.xaml":
                                    {
                                        MB_RollViewModel.Instance.PageCmd.Execute(MixButtomPageCmd.CLOSE.ToString());
                                        break;
                                    }
                                case "/RenraDex;component/Keyboard/552_Series/SK61/MB_RipplePage.xaml":
                                    {
                                        MB_RippleViewModel.Instance.PageCmd.Execute(MixButtomPageCmd.CLOSE.ToString());
                                        break;
                                    }
                            }
                            IsNaviEnabled = true;
                        }
                        break;
                    }
                // Clears the hosted page without closing its view model, so it expects SUB_CLOSE
                // to have run first if the sub-page's thread should pause.
                case MixButtomPageCmd.SUB_CLOSE_OVER:
                    {
                        if (CurPage != null)
                            CurPage = null;
                        break;
                    }
            }
        }
    }
}
