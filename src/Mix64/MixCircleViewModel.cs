/*
 * Switches the mixCircle section between its effect sub-pages and closes them again. Each effect
 * command clears MC_Sync, points CurPage at that page's XAML and disables navigation, so a false
 * IsNaviEnabled marks an open sub-page. SUB_CLOSE maps CurPage back to the matching page view
 * model and sends it CLOSE; for the stream, star and normal-colour pages, CLOSE resets mre and
 * disables the page. SUB_CLOSE then re-enables navigation, and SUB_CLOSE_OVER clears CurPage
 * afterwards. SUB_CLOSE must run before SUB_CLOSE_OVER, because with CurPage null it does nothing
 * and the sub-page never receives CLOSE.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Input;

namespace RenraDex.Keyboard.Mix64
{
    public class MixCircleViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for the lazily created singleton that Instance returns or replaces.
        /// </summary>
        static MixCircleViewModel _Instance;
        public static MixCircleViewModel Instance
        {
            get { if (_Instance == null) _Instance = new MixCircleViewModel(); return _Instance; }
            set { _Instance = value; }
        }

        /// <summary>
        /// Loading runs OPEN, which only enables this page. Sub-pages such as stream, star and
        /// normal-colour start their threads in their own OPEN.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case; an unknown name throws before the switch runs.
            MixCirclePageCmd cmd = (MixCirclePageCmd)System.Enum.Parse(typeof(MixCirclePageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MixCirclePageCmd.OPEN:
                    IsEnabled = true;
                    break;

                case MixCirclePageCmd.MC_APM_STREAM:
                    // Every effect command follows the same three steps. A new effect page needs a
                    // case here and an identical path string in the SUB_CLOSE switch below.
                    NavigationViewModel.Instance.MC_Sync = false;
                    // This is a relative URI, and ToString returns this same string, which
                    // SUB_CLOSE compares against.
                    CurPage = new Uri("Keyboard/Mix64/MC_ApmStream.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STREAM:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/Mix64/MC_Stream.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/Mix64/MC_Gradient.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STAR:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/Mix64/MC_Star.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_NORMALLY:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/Mix64/MC_Normally.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BREATH:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/Mix64/MC_Breath.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixCirclePageCmd.MC_APM_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/Mix64/MC_ApmGradient.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BLINK:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/Mix64/MC_Blink.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_REPTILE:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/Mix64/MC_APM_Reptile.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixCirclePageCmd.SUB_CLOSE:

                    // This runs only while a sub-page is open, meaning CurPage is set and
                    // navigation is disabled. A second SUB_CLOSE, or one sent after
                    // SUB_CLOSE_OVER, has no effect.
                    if ((CurPage!=null)&&(IsNaviEnabled == false))
                    {

                        // The match is an exact, case-sensitive string comparison. A CurPage not
                        // listed here gets no CLOSE, yet navigation is still re-enabled below.
                        switch (CurPage.ToString())
                        {
                            case "Keyboard/Mix64/MC_ApmStream.xaml":
                                MC_ApmStreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/Mix64/MC_Stream.xaml":
                                MC_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "Keyboard/Mix64/MC_Star.xaml":
                                MC_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "Keyboard/Mix64/MC_Normally.xaml":
                                MC_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "Keyboard/Mix64/MC_Gradient.xaml":
                                MC_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "Keyboard/Mix64/MC_ApmGradient.xaml":
                                MC_ApmGradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "Keyboard/Mix64/MC_Breath.xaml":
                                MC_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/Mix64/MC_Blink.xaml":
                                MC_BlinkViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/Mix64/MC_APM_Reptile.xaml":
                                MC_ApmReptileViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                        }

                        // Navigation is restored only after the matching sub-page has handled its
                        // CLOSE command.
                        IsNaviEnabled = true;
                    }

                    break;

                case MixCirclePageCmd.SUB_CLOSE_OVER:

                    // CurPage is cleared only here, separately from SUB_CLOSE. IsNaviEnabled keeps
                    // the value SUB_CLOSE gave it.
                    CurPage = null;

                    break;

            }
        }

        /// <summary>
        /// The field starts as true, so navigation is available until an effect page opens.
        /// </summary>
        bool _IsNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get { return _IsNaviEnabled; }
            set
            {
                // The change notification is raised on every assignment, even when the value is
                // unchanged.
                _IsNaviEnabled = value;
                RaisePropertyChanged("IsNaviEnabled");
            }
        }
    }
}
