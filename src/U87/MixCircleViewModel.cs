/*
 * Hosts one frame of lighting-effect subpages and switches between them with text commands. A
 * loaded event sends OPEN through the same command path, which enables the page. Each effect
 * command clears the shared navigation view model's MC_Sync flag, points CurPage at that effect's
 * relative XAML Uri and disables the side navigation. SUB_CLOSE needs both CurPage and the
 * disabled navigation still in place: it finds the open subpage's view model from the CurPage
 * string, sends it CLOSE and re-enables navigation. SUB_CLOSE_OVER then clears CurPage. It must
 * come after SUB_CLOSE, or the close is skipped and navigation stays disabled.
 */
using RenraDex.Helpers;
using RenraDex.Keyboard.U87;
using System;
using System.Windows;

namespace RenraDex.Keyboard.U87
{
    public class MixCircleViewModel:ViewModelBase
    {
        /// <summary>
        /// This is a public wrapper that raises change notification for a named property, and the
        /// IsNaviEnabled setter uses it.
        /// </summary>
        public void raisepropertychanged(string name) => OnPropertyChanged(name);
        private static MixCircleViewModel instance = null;

        /// <summary>
        /// The instance is created lazily on first read with no locking. The setter replaces it for
        /// every later caller.
        /// </summary>
        public static MixCircleViewModel Instance { get => instance ?? (instance = new MixCircleViewModel()); set => instance = value; }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading goes through PageCmd with OPEN, so it takes the same parse and switch as any
            // other command.
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// The command is never reported as unavailable, whatever its parameter.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
      

        public override void PageCmd_Execute(object parameter)
        {
            // The match ignores case, so "mc_star" selects MC_STAR. An unknown name makes
            // Enum.Parse throw, and a non-string parameter makes the cast throw.
            var tmp = (MixCirclePageCmd)Enum.Parse(typeof(MixCirclePageCmd), (string)parameter, true);

            switch (tmp)
            {
                
                case MixCirclePageCmd.OPEN:
               
                    // OPEN only enables the page. It leaves CurPage and the navigation state as
                    // they are.
                    IsEnabled = true;
                    break;
                case MixCirclePageCmd.MC_APM_STREAM:
                    // Every effect case follows the same three steps. It turns off the navigation
                    // view model's MC_Sync, sets CurPage to the subpage's Uri and locks the side
                    // navigation. Adding an effect means repeating all three and adding a matching
                    // case under SUB_CLOSE.
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/U87/Subpage/MixCircle/MC_ApmStream.xaml", UriKind.Relative);
                    // Setting this to false is what lets the later SUB_CLOSE pass its guard. A
                    // page opened without this step could not be closed through SUB_CLOSE.
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STREAM:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/U87/Subpage/MixCircle/MC_Stream.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_GRADIENT:

                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/U87/Subpage/MixCircle/MC_Gradient.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STAR:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/U87/Subpage/MixCircle/MC_Star.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_NORMALLY:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/U87/Subpage/MixCircle/MC_Normally.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BREATH:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/U87/Subpage/MixCircle/MC_Breath.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/U87/Subpage/MixCircle/MC_ApmGradient.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BLINK:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/U87/Subpage/MixCircle/MC_Blink.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_REPTILE:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/U87/Subpage/MixCircle/MC_ApmReptile.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_TIMER:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/U87/Subpage/MixCircle/MC_Timer.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BUMP:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/U87/Subpage/MixCircle/MC_Bump.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_LAZER:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/U87/Subpage/MixCircle/MC_Lazer.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_HORSE:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/U87/Subpage/MixCircle/MC_Horse.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.SUB_CLOSE:
                    // Both conditions must hold. After SUB_CLOSE_OVER has cleared CurPage, or
                    // while navigation is enabled, the command does nothing, so a second SUB_CLOSE
                    // has no effect.
                    if (CurPage != null && IsNaviEnabled == false)
                    {
                        // The case labels must match the relative Uri strings assigned in the open
                        // cases character for character; a page whose string differs falls to
                        // default, and its view model never receives CLOSE, though the side
                        // menu is still re-enabled.
                        switch (CurPage.ToString())
                        {
                            case "Keyboard/U87/Subpage/MixCircle/MC_ApmStream.xaml":
                                // Each subpage view model is sent the close through its own
                                // PageCmd, which reaches it through its shared Instance.
                                MC_ApmStreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/U87/Subpage/MixCircle/MC_Stream.xaml":
                                MC_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/U87/Subpage/MixCircle/MC_Gradient.xaml":
                                MC_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/U87/Subpage/MixCircle/MC_Star.xaml":
                                MC_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/U87/Subpage/MixCircle/MC_Breath.xaml":
                                MC_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/U87/Subpage/MixCircle/MC_ApmGradient.xaml":
                                MC_ApmGradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/U87/Subpage/MixCircle/MC_Normally.xaml":
                                MC_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/U87/Subpage/MixCircle/MC_Blink.xaml":
                                MC_BlinkViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/U87/Subpage/MixCircle/MC_ApmReptile.xaml":
                                MC_ApmReptileViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/U87/Subpage/MixCircle/MC_Timer.xaml":
                                MC_TimerViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/U87/Subpage/MixCircle/MC_Bump.xaml":
                                MC_BumpViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/U87/Subpage/MixCircle/MC_Lazer.xaml":
                                MC_LazerViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/U87/Subpage/MixCircle/MC_Horse.xaml":
                                MC_HorseViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            default:
                                break;
                        }
                        //开启侧边栏
                        IsNaviEnabled = true;
                    }
                    break;
                // This runs as a second step after SUB_CLOSE. Clearing CurPage first would make
                // SUB_CLOSE's guard fail, so the subpage would never get CLOSE.
                case MixCirclePageCmd.SUB_CLOSE_OVER:
                    //关闭页面标识
                    CurPage = null;
                    break;
                // Any other command value is accepted and ignored.
                default:
                    break;
            }
        }

    

        #region View binding
        /// <summary>
        /// 导航栏使能
        /// </summary>
        private bool isNaviEnabled = true;

        /// <summary>
        /// Starts true, so the side navigation is usable until an effect page is opened.
        /// </summary>
        public bool IsNaviEnabled
        {
            get
            {
                return isNaviEnabled;
            }
            set
            {
                // Notification is raised on every assignment, even when the value is unchanged.
                isNaviEnabled = value;
                raisepropertychanged("IsNaviEnabled");
            }
        }

        #endregion
    }
}
