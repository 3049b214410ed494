/*
 * Acts as a host page that switches among thirteen sub-pages chosen by string commands. Loading
 * sends OPEN through PageCmd, which enables the view. Each selection command clears
 * NavigationViewModel.Instance.MC_Sync, points CurPage at that sub-page's relative XAML Uri and
 * turns navigation off. SUB_CLOSE reads CurPage, sends OPEN to the matching sub-page view model's
 * singleton and turns navigation back on. SUB_CLOSE_OVER then clears CurPage. The CurPage Uri
 * strings and IsNaviEnabled are the state these commands share, so a sub-page must be selected
 * before SUB_CLOSE does anything.
 */
using RenraDex.Helpers;
using System;
using System.IO.Ports;
using System.Windows;

namespace RenraDex.Keyboard.U98
{
    public class MixCircleViewModel : ViewModelBase
    {
        private static MixCircleViewModel _instance;
        /// <summary>
        /// Lazily created singleton. The public setter can swap or null it, and the next get
        /// creates a new instance.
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
            set { _instance = value; }
        }
        /// <summary>
        /// Starts true and is set false whenever a sub-page is selected. SUB_CLOSE also uses it as
        /// a guard, so it tracks whether a sub-page is still open.
        /// </summary>
        private bool _IsNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get
            {
                return _IsNaviEnabled;
            }
            set
            {
                _IsNaviEnabled = value;
                OnPropertyChanged("IsNaviEnabled");
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading goes through the OPEN page command. In this class that command only sets
            // IsEnabled.
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Page commands are always executable, whatever the parameter.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, and an unknown name throws. The parameter must be a string
            // such as "OPEN" or "MC_STAR".
            MixCirclePageCmd cmd = (MixCirclePageCmd)Enum.Parse(typeof(MixCirclePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MixCirclePageCmd.OPEN:
                    IsEnabled = true;
                    break;
                // Every selection case follows the same three steps: clear the sync flag, set the
                // page Uri, disable navigation. The Uri strings set here must match the literals
                // in the SUB_CLOSE switch character for character, or closing will not reopen that
                // sub-page's view model.
                case MixCirclePageCmd.MC_APM_STREAM:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("/U98/Mouse_Mode/Circle/MC_ApmStreamView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STREAM:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("/U98/Mouse_Mode/Circle/MC_StreamView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("/U98/Mouse_Mode/Circle/MC_GradientView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STAR:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("/U98/Mouse_Mode/Circle/MC_StarView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_NORMALLY:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("/U98/Mouse_Mode/Circle/MC_NormallyView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BREATH:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("/U98/Mouse_Mode/Circle/MC_BreathView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("/U98/Mouse_Mode/Circle/MC_ApmGradientView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BLINK:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("/U98/Mouse_Mode/Circle/MC_BlinkView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_REPTILE:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("/U98/Mouse_Mode/Circle/MC_ApmReptileView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_TIMER:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("/U98/Mouse_Mode/Circle/MC_TimerView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BUMP:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("/U98/Mouse_Mode/Circle/MC_BumpView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_LAZER:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("/U98/Mouse_Mode/Circle/MC_LazerView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_HORSE:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("/U98/Mouse_Mode/Circle/MC_HorseView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.SUB_CLOSE: //界面中每个模块中子界面close
                    // The guard makes a repeated close harmless. For example, after MC_STAR,
                    // CurPage holds the MC_StarView Uri and IsNaviEnabled is false. SUB_CLOSE
                    // sends OPEN to MC_StarViewModel and sets IsNaviEnabled true. A second
                    // SUB_CLOSE then sees IsNaviEnabled true and does nothing.
                    if (CurPage != null && !IsNaviEnabled)
                    {
                        // For a relative Uri, ToString returns the original string, so the case
                        // labels compare against the exact text used when selecting. A Uri not
                        // listed here matches no case and sends no OPEN. Navigation is still
                        // re-enabled below.
                        switch (CurPage.ToString())
                        {
                            case "/U98/Mouse_Mode/Circle/MC_ApmStreamView.xaml":
                                MC_ApmStreamViewModel.Instance.PageCmd.Execute("OPEN");
                                break;
                            case "/U98/Mouse_Mode/Circle/MC_StreamView.xaml":
                                MC_StreamViewModel.Instance.PageCmd.Execute("OPEN");
                                break;
                            case "/U98/Mouse_Mode/Circle/MC_GradientView.xaml":
                                MC_GradientViewModel.Instance.PageCmd.Execute("OPEN");
                                break;
                            case "/U98/Mouse_Mode/Circle/MC_StarView.xaml":
                                MC_StarViewModel.Instance.PageCmd.Execute("OPEN");
                                break;
                            case "/U98/Mouse_Mode/Circle/MC_BreathView.xaml":
                                MC_BreathViewModel.Instance.PageCmd.Execute("OPEN");
                                break;
                            case "/U98/Mouse_Mode/Circle/MC_ApmGradientView.xaml":
                                MC_ApmGradientViewModel.Instance.PageCmd.Execute("OPEN");
                                break;
                            case "/U98/Mouse_Mode/Circle/MC_NormallyView.xaml":
                                MC_NormallyViewModel.Instance.PageCmd.Execute("OPEN");
                                break;
                            case "/U98/Mouse_Mode/Circle/MC_BlinkView.xaml":
                                MC_BlinkViewModel.Instance.PageCmd.Execute("OPEN");
                                break;
                            case "/U98/Mouse_Mode/Circle/MC_ApmReptileView.xaml":
                                MC_ApmReptileViewModel.Instance.PageCmd.Execute("OPEN");
                                break;
                            case "/U98/Mouse_Mode/Circle/MC_TimerView.xaml":
                                MC_TimerViewModel.Instance.PageCmd.Execute("OPEN");
                                break;
                            case "/U98/Mouse_Mode/Circle/MC_BumpView.xaml":
                                MC_BumpViewModel.Instance.PageCmd.Execute("OPEN");
                                break;
                            case "/U98/Mouse_Mode/Circle/MC_LazerView.xaml":
                                MC_LazerViewModel.Instance.PageCmd.Execute("OPEN");
                                break;
                            case "/U98/Mouse_Mode/Circle/MC_HorseView.xaml":
                                MC_HorseViewModel.Instance.PageCmd.Execute("OPEN");
                                break;
                        }
                        // Runs after the sub-page view model has been reopened, and whether or not
                        // a case matched.
                        IsNaviEnabled = true;
                    }
                    break;
                case MixCirclePageCmd.SUB_CLOSE_OVER: //界面中每个模块中子界面close
                    // Only CurPage is cleared here. IsNaviEnabled and MC_Sync are left as they
                    // are, so SUB_CLOSE is expected to have restored navigation first.
                    CurPage = null;
                    break;
            }
        }
    }
}
