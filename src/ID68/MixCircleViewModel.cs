/*
 * Shows one mixed circle effect page at a time and switches between them. Loading sends
 * MC_APM_STREAM through PageCmd, so the ApmStream page appears first. Each effect command clears
 * NavigationViewModel's MC_Sync, points CurPage at that effect's XAML page and turns off
 * IsNaviEnabled. While a page is open with navigation off, SUB_CLOSE sends JMString.CAPM to the
 * singleton view model of the current page and turns navigation back on. SUB_CLOSE_OVER then
 * clears CurPage.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.ID68
{
    public class MixCircleViewModel : ViewModelBase
    {
        private static MixCircleViewModel _instance;
        /// <summary>
        /// Created on the first get. The setter can replace the instance, and setting null makes
        /// the next get build a new one.
        /// </summary>
        public static MixCircleViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MixCircleViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        #region Page
        public override void LoadedCmd_Execute(object parameter)
        {
            // The load goes through the command rather than calling PageCmd_Execute directly.
            // PageCmd_CanExecute below always returns true, so this always reaches the
            // MC_APM_STREAM case.
            PageCmd.Execute(MixCirclePageCmd.MC_APM_STREAM.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            // No command is ever blocked, whatever the parameter.
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case. A string that names no member throws, and a parameter that
            // is not a string fails the cast.
            MixCirclePageCmd pc = (MixCirclePageCmd)Enum.Parse(typeof(MixCirclePageCmd), ((string)parameter), true);
            switch (pc)
            {
                // OPEN only sets IsEnabled, and CLOSE does nothing. Neither one changes CurPage or
                // IsNaviEnabled.
                case MixCirclePageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case MixCirclePageCmd.CLOSE:
                    break;
                case MixCirclePageCmd.MC_APM_STREAM:
                    // Every effect case below repeats the same three steps: clear MC_Sync, set
                    // CurPage, and set IsNaviEnabled to false. The false flag is what lets
                    // SUB_CLOSE act later. A new effect needs both a case here and a matching path
                    // entry in the SUB_CLOSE switch, or closing its page will not reach its view
                    // model.
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(@"Keyboard\ID68\Pages\MC_Page\MC_ApmStream.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STREAM:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(@"Keyboard\ID68\Pages\MC_Page\MC_Stream.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(@"Keyboard\ID68\Pages\MC_Page\MC_Gradient.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STAR:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(@"Keyboard\ID68\Pages\MC_Page\MC_Star.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_NORMALLY:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(@"Keyboard\ID68\Pages\MC_Page\MC_Normally.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BREATH:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(@"Keyboard\ID68\Pages\MC_Page\MC_Breath.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(@"Keyboard\ID68\Pages\MC_Page\MC_ApmGradient.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BLINK:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(@"Keyboard\ID68\Pages\MC_Page\MC_Blink.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_REPTILE:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(@"Keyboard\ID68\Pages\MC_Page\MC_ApmReptile.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_TIMER:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(@"Keyboard\ID68\Pages\MC_Page\MC_Timer.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BUMP:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(@"Keyboard\ID68\Pages\MC_Page\MC_Bump.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_LAZER:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(@"Keyboard\ID68\Pages\MC_Page\MC_Lazer.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_HORSE:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(@"Keyboard\ID68\Pages\MC_Page\MC_Horse.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.SUB_CLOSE:
                    // When no page is set, or navigation is already on, SUB_CLOSE does nothing. A
                    // second SUB_CLOSE is therefore ignored until an effect case turns navigation
                    // off again.
                    if (CurPage != null && !IsNaviEnabled)
                    {
                        // This compares the text of CurPage with the same path literals used when
                        // the page was set. A page set with a path that differs in any character
                        // lands in the default case. Its view model then gets no CAPM, but
                        // navigation is still turned back on.
                        switch (CurPage.ToString())
                        {
                            case @"Keyboard\ID68\Pages\MC_Page\MC_ApmStream.xaml":
                                // Each case sends JMString.CAPM through that effect view model's
                                // own PageCmd. What CAPM does is up to that view model.
                                MC_ApmStreamViewModel.Instance.PageCmd.Execute(JMString.CAPM);
                                break;
                            case @"Keyboard\ID68\Pages\MC_Page\MC_Stream.xaml":
                                MC_StreamViewModel.Instance.PageCmd.Execute(JMString.CAPM);
                                break;
                            case @"Keyboard\ID68\Pages\MC_Page\MC_Gradient.xaml":
                                MC_GradientViewModel.Instance.PageCmd.Execute(JMString.CAPM);
                                break;
                            case @"Keyboard\ID68\Pages\MC_Page\MC_Star.xaml":
                                MC_StarViewModel.Instance.PageCmd.Execute(JMString.CAPM);
                                break;
                            case @"Keyboard\ID68\Pages\MC_Page\MC_Normally.xaml":
                                MC_NormallyViewModel.Instance.PageCmd.Execute(JMString.CAPM);
                                break;
                            case @"Keyboard\ID68\Pages\MC_Page\MC_Breath.xaml":
                                MC_BreathViewModel.Instance.PageCmd.Execute(JMString.CAPM);
                                break;
                            case @"Keyboard\ID68\Pages\MC_Page\MC_ApmGradient.xaml":
                                MC_ApmGradientViewModel.Instance.PageCmd.Execute(JMString.CAPM);
                                break;
                            case @"Keyboard\ID68\Pages\MC_Page\MC_Blink.xaml":
                                MC_BlinkViewModel.Instance.PageCmd.Execute(JMString.CAPM);
                                break;
                            case @"Keyboard\ID68\Pages\MC_Page\MC_ApmReptile.xaml":
                                MC_ApmReptileViewModel.Instance.PageCmd.Execute(JMString.CAPM);
                                break;
                            case @"Keyboard\ID68\Pages\MC_Page\MC_Timer.xaml":
                                MC_TimerViewModel.Instance.PageCmd.Execute(JMString.CAPM);
                                break;
                            case @"Keyboard\ID68\Pages\MC_Page\MC_Bump.xaml":
                                MC_BumpViewModel.Instance.PageCmd.Execute(JMString.CAPM);
                                break;
                            case @"Keyboard\ID68\Pages\MC_Page\MC_Lazer.xaml":
                                MC_LazerViewModel.Instance.PageCmd.Execute(JMString.CAPM);
                                break;
                            case @"Keyboard\ID68\Pages\MC_Page\MC_Horse.xaml":
                                MC_HorseViewModel.Instance.PageCmd.Execute(JMString.CAPM);
                                break;
                            default:
                                break;
                        }
                        // CurPage stays set at this point. Only SUB_CLOSE_OVER or a new effect
                        // command changes it.
                        IsNaviEnabled = true;
                    }
                    break;
                case MixCirclePageCmd.SUB_CLOSE_OVER:
                    {
                        // This runs whatever IsNaviEnabled is. Once CurPage is null, a later
                        // SUB_CLOSE finds no page and does nothing.
                        CurPage = null;
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion
        #region Binding
        /// <summary>
        /// Starts true, so a SUB_CLOSE sent before any effect page has been shown does nothing.
        /// </summary>
        private Boolean _isNaviEnabled = true;
        public Boolean IsNaviEnabled
        {
            get
            {
                return _isNaviEnabled;
            }
            set
            {
                _isNaviEnabled = value;
                // The change is announced on every set, even when the value stays the same.
                OnPropertyChanged(JMString.CIsNaviEnabled);
            }
        }
        #endregion
    }
}
