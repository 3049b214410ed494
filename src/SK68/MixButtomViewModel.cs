/*
 * Drives a page that sets a lighting mode value and hosts one sub-page at a time through CurPage.
 * The sub-page names, selected by MB_* commands, come from a fixed set of relative URIs, and
 * IsNaviEnabled is turned off while a sub-page is shown. SUB_CLOSE matches CurPage against those
 * same strings to send CLOSE to the matching singleton view model, then turns IsNaviEnabled back
 * on. SUB_CLOSE_OVER clears CurPage. Unloading runs SUB_CLOSE, drops CurPage and then calls the
 * base unload.
 */
using System;
using System.Windows.Controls;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.SK68
{
    public class MixButtomViewModel : ViewModelBase
    {
        private static MixButtomViewModel _instance = null;
        /// <summary>
        /// Starts true, so the side bar is enabled until a sub-page is opened.
        /// </summary>
        private bool _IsNaviEnabled = true;
        private bool _ScrollTipVisible = true;

        public MixButtomViewModel() { }
        public static MixButtomViewModel Instance
        {
            // Created on first read. The public setter can replace the instance, and null makes
            // the next read create a new one.
            get { if (_instance == null) { _instance = new MixButtomViewModel(); } return _instance; }
            set { _instance = value; }
        }

        /**
         * Bool 
         * 是否打开左侧栏
         */
        public bool IsNaviEnabled
        {
            get { return _IsNaviEnabled; }
            // Raises the change notification on every assignment, even when the value is the same.
            set { _IsNaviEnabled = value; OnPropertyChanged("IsNaviEnabled"); }
        }
        public bool ScrollTipVisible
        {
            get { return _ScrollTipVisible; }
            set { _ScrollTipVisible = value; OnPropertyChanged("ScrollTipVisible"); }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading only issues OPEN, which sets IsEnabled. No sub-page is chosen here.
            base.PageCmd.Execute("OPEN");
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Closes the hosted sub-page through SUB_CLOSE, then drops it when this page unloads,
            // so a later load starts with no sub-page shown.
            PageCmd_Execute(MixButtomPageCmd.SUB_CLOSE.ToString());
            // This must follow SUB_CLOSE, because that case needs a non-null CurPage to find which
            // view model gets CLOSE; clearing it first would skip the close.
            if (CurPage != null) { CurPage = null; }
            base.UnloadedCmd_Execute(parameter);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Case is ignored when matching MixButtomPageCmd names. Any other string throws
            // ArgumentException, and a non-string parameter fails the cast.
            MixButtomPageCmd subCmd = (MixButtomPageCmd)Enum.Parse(typeof(MixButtomPageCmd), (string)parameter, true);
            switch (subCmd)
            {
                case MixButtomPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case MixButtomPageCmd.DC:
                    // DC, DC_PLUS and PWM map to LightMode 1, 2 and 3. They do not touch CurPage
                    // or IsNaviEnabled.
                    NavigationViewModel.Instance.LightMode = 1;
                    break;
                case MixButtomPageCmd.DC_PLUS:
                    NavigationViewModel.Instance.LightMode = 2;
                    break;
                case MixButtomPageCmd.PWM:
                    NavigationViewModel.Instance.LightMode = 3;
                    break;

                case MixButtomPageCmd.MB_EQ:
                    // Switching straight from one MB_* page to another replaces CurPage without
                    // sending CLOSE to the earlier page's view model; only SUB_CLOSE sends it.
                    CurPage = new Uri(@"Pages/Keyborad/SK68/MB_EqPage.xaml", UriKind.Relative);
                    // IsNaviEnabled set to false marks a sub-page as shown. SUB_CLOSE acts only
                    // while it is false.
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_BREATH:
                    CurPage = new Uri(@"Pages/Keyborad/SK68/MB_BreathPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_NORMALLY:
                    CurPage = new Uri(@"Pages/Keyborad/SK68/MB_NormallyPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_ROLL:
                    CurPage = new Uri(@"Pages/Keyborad/SK68/MB_RollPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_RIPPLE:
                    CurPage = new Uri(@"Pages/Keyborad/SK68/MB_RipplePage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_GRADIENT:
                    CurPage = new Uri(@"Pages/Keyborad/SK68/MB_GradientPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STREAM:
                    CurPage = new Uri(@"Pages/Keyborad/SK68/MB_StreamPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_WIND:
                    CurPage = new Uri(@"Pages/Keyborad/SK68/MB_WindPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STAR:
                    CurPage = new Uri(@"Pages/Keyborad/SK68/MB_StarPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.SUB_CLOSE:
                    // Does nothing when no page is set or the side bar is already enabled, so a
                    // second SUB_CLOSE in a row has no effect.
                    if (CurPage != null && IsNaviEnabled == false)
                    {
                        // A relative Uri's ToString returns the string it was built from, so these
                        // literals must match the ones used in the MB_* cases character for
                        // character.
                        switch (CurPage.ToString())
                        {
                            case @"Pages/Keyborad/SK68/MB_EqPage.xaml":
                                MB_EqViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case @"Pages/Keyborad/SK68/MB_BreathPage.xaml":
                                MB_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case @"Pages/Keyborad/SK68/MB_GradientPage.xaml":
                                MB_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case @"Pages/Keyborad/SK68/MB_NormallyPage.xaml":
                                MB_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case @"Pages/Keyborad/SK68/MB_StreamPage.xaml":
                                MB_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case @"Pages/Keyborad/SK68/MB_WindPage.xaml":
                                MB_WindViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case @"Pages/Keyborad/SK68/MB_StarPage.xaml":
                                MB_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case @"Pages/Keyborad/SK68/MB_RollPage.xaml":
                                MB_RollViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case @"Pages/Keyborad/SK68/MB_RipplePage.xaml":
                                MB_RippleViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                        }
                        // This runs even when no case above matched, so an unknown CurPage still
                        // re-enables the side bar without closing any view model.
                        IsNaviEnabled = true;
                    }
                    break;
                case MixButtomPageCmd.SUB_CLOSE_OVER:
                    // SUB_CLOSE leaves CurPage set; it is cleared only here, by unloading, or by
                    // assigning a new MB_* page.
                    CurPage = null;
                    break;

                case MixButtomPageCmd.CLOSE:
                    // CLOSE is accepted but changes nothing, not even IsEnabled.
                    break;
            }
        }
    }
}
