/*
 * Drives the container page, which shows one effect sub-page at a time by pointing CurPage at a
 * relative XAML Uri. Choosing an effect sets CurPage and turns IsNaviEnabled off. SUB_CLOSE maps
 * the current Uri back to that effect's singleton view model, sends it CLOSE and turns navigation
 * back on. CurPage itself is cleared only by SUB_CLOSE_OVER or on unload. The Uri strings in the
 * open cases and in the close switch must match exactly, because closing finds the view model by
 * string comparison.
 */
using System;
using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix64
{
    public class MixButtomViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Navigation starts enabled and stays off while a sub-page is shown. SUB_CLOSE reads it to
        /// tell whether a sub-page is still open.
        /// </summary>
        private bool _IsNaviEnabled = true;
        /// <summary>
        /// Starts visible. Nothing in this class changes it after that, so only a caller of
        /// ScrollTipVisible can hide it.
        /// </summary>
        private bool _ScrollTipVisible = true;
        private static MixButtomViewModel _Instance;
        /// <summary>
        /// The instance is created on the first read, and the setter can replace it with another
        /// object.
        /// </summary>
        public static MixButtomViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MixButtomViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        public MixButtomViewModel()
        {
        }
        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged.
        /// </summary>
        public bool IsNaviEnabled
        {
            get
            {
                return _IsNaviEnabled;
            }
            set
            {
                _IsNaviEnabled = value;
                RaisePropertyChanged("IsNaviEnabled");
            }
        }
        /// <summary>
        /// Like IsNaviEnabled, this raises PropertyChanged on every set.
        /// </summary>
        public bool ScrollTipVisible
        {
            get
            {
                return _ScrollTipVisible;
            }
            set
            {
                _ScrollTipVisible = value;
                RaisePropertyChanged("ScrollTipVisible");
            }
        }
        /// <summary>
        /// Loading only runs OPEN, which enables this page without choosing a sub-page.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Dropping CurPage on unload clears the hosted page, after closing it through SUB_CLOSE
        /// so that its view model gets CLOSE and navigation is turned back on.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (CurPage != null)
            {
                PageCmd.Execute(MixButtomPageCmd.SUB_CLOSE.ToString());
                CurPage = null;
            }
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parse is case-insensitive. A null, non-string or unknown parameter throws before
            // any case runs.
            MixButtomPageCmd cmdCase = (MixButtomPageCmd)System.Enum.Parse(typeof(MixButtomPageCmd), (string)parameter, true);
            switch (cmdCase)
            {
                case MixButtomPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                // Each effect case replaces CurPage directly. A sub-page already shown is not sent
                // CLOSE first, and IsNaviEnabled simply stays false.
                case MixButtomPageCmd.MB_EQ:
                    CurPage = new Uri("Keyboard/Mix64/MB_Eq/MB_Eq.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_BREATH:
                    CurPage = new Uri("Keyboard/Mix64/MB_Breath/MB_Breath.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_NORMALLY:
                    CurPage = new Uri("Keyboard/Mix64/MB_Normally/MB_Normally.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_ROLL:
                    CurPage = new Uri("Keyboard/Mix64/MB_Roll/MB_Roll.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_RIPPLE:
                    CurPage = new Uri("Keyboard/Mix64/MB_Ripple/MB_Ripple.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_GRADIENT:
                    CurPage = new Uri("Keyboard/Mix64/MB_Gradient/MB_Gradient.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STREAM:
                    CurPage = new Uri("Keyboard/Mix64/MB_Stream/MB_Stream.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_WIND:
                    CurPage = new Uri("Keyboard/Mix64/MB_Wind/MB_Wind.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_WAVE:
                    CurPage = new Uri("Keyboard/Mix64/MB_Wave/MB_Wave.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_RAIN:
                    CurPage = new Uri("Keyboard/Mix64/MB_Rain/MB_Rain.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_LADDER:
                    CurPage = new Uri("Keyboard/Mix64/MB_Ladder/MB_Ladder.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STAR:
                    CurPage = new Uri("Keyboard/Mix64/MB_Star/MB_Star.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_ASSOCIATE:
                    CurPage = new Uri("Keyboard/Mix64/MB_Associate/MB_Associate.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.SUB_CLOSE:
                    // Both checks must hold. After one SUB_CLOSE navigation is back on, so a
                    // repeated SUB_CLOSE does nothing, and with no CurPage there is nothing to
                    // close.
                    if (CurPage != null && IsNaviEnabled == false)
                    {
                        // For these relative Uris, ToString gives back the original string, such
                        // as "Keyboard/Mix64/MB_Star/MB_Star.xaml", which is what the labels below
                        // compare against.
                        String tmpstr = CurPage.ToString();
                        switch (tmpstr)
                        {
                            case "Keyboard/Mix64/MB_Eq/MB_Eq.xaml":
                              MB_EqViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/Mix64/MB_Breath/MB_Breath.xaml":
                                MB_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/Mix64/MB_Gradient/MB_Gradient.xaml":
                                MB_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/Mix64/MB_Normally/MB_Normally.xaml":
                                MB_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/Mix64/MB_Stream/MB_Stream.xaml":
                                // The Star, Stream, Wave and Wind Instance getters create their
                                // view model on demand, so CLOSE reaches an object even if that
                                // page was never opened.
                                MB_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/Mix64/MB_Wind/MB_Wind.xaml":
                                MB_WindViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/Mix64/MB_Wave/MB_Wave.xaml":
                                MB_WaveViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/Mix64/MB_Rain/MB_Rain.xaml":
                                MB_RainViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/Mix64/MB_Ladder/MB_Ladder.xaml":
                                MB_LadderViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/Mix64/MB_Star/MB_Star.xaml":
                                MB_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/Mix64/MB_Roll/MB_Roll.xaml":
                                MB_RollViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/Mix64/MB_Ripple/MB_Ripple.xaml":
                                MB_RippleViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/Mix64/MB_Associate/MB_Associate.xaml":
                                MB_AssociateViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            // An unmatched Uri sends no CLOSE, yet navigation is still turned back
                            // on below.
                            default:
                                break;
                        }
                        IsNaviEnabled = true;
                    }
                    break;
                // SUB_CLOSE leaves CurPage set. This separate command is what clears it, and it
                // runs no check on IsNaviEnabled.
                case MixButtomPageCmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    break;
                default:
                    break;
            }
        }
    }
}
