/*
 * Switches the mix-circle area between its mode sub-pages and controls whether the navigation bar
 * is usable. Each mode command clears NavigationViewModel.Instance.MC_Sync, points CurPage at that
 * mode's view and disables navigation. SUB_CLOSE maps CurPage back to the matching mode view
 * model, sends it CLOSE and re-enables navigation. SUB_CLOSE_OVER then clears CurPage. The two
 * close commands must run in that order, because SUB_CLOSE needs CurPage to find which view model
 * to close.
 */
namespace RenraDex.Keyboard.SK68
{
    using System;

    /// <summary>
    ///  混合灯效的ViewModel
    /// </summary>
    public class MixCircleViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Set on the first read of Instance.
        /// </summary>
        private static MixCircleViewModel singleton;

        /// <summary>
        /// 单例模式 
        /// </summary>
        public static MixCircleViewModel Instance
        {
            get
            {
                // Creates the instance lazily; the setter and the public constructor can still
                // bring in other instances.
                if (singleton == null)
                {
                    singleton = new MixCircleViewModel();
                }

                return singleton;
            }

            set { singleton = value; }
        }

        /// <summary>
        /// 初始化命令运行方法 
        /// </summary>
        /// <param name="parameter">命令参数  </param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load goes through the OPEN command.
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// 页面命令处理方法是否能执行 
        /// </summary>
        /// <param name="parameter">命令参数  </param>
        /// <returns>能否执行  </returns>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// 页面命令处理方法 
        /// </summary>
        /// <param name="parameter">命令参数  </param>
        public override void PageCmd_Execute(object parameter)
        {
            // Names are matched ignoring case; an unknown name, null or a non-string parameter
            // throws.
            switch ((MixCirclePageCmd)Enum.Parse(typeof(MixCirclePageCmd), (string)parameter, true))
            {
                case MixCirclePageCmd.OPEN: //打开页面
                    // OPEN only enables the page; it does not open any sub-page or change
                    // navigation.
                    IsEnabled = true;
                    break;
                case MixCirclePageCmd.MC_APM_STREAM:
                    // Every mode command follows the same three steps: turn MC_Sync off, set
                    // CurPage to the mode's relative view path, and turn navigation off.
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Page_Keyboard/Keyboard_MixCircle/MC_ApmStream/MC_ApmStreamView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STREAM:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Page_Keyboard/Keyboard_MixCircle/MC_Stream/MC_StreamView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Page_Keyboard/Keyboard_MixCircle/MC_Gradient/MC_GradientView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STAR:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Page_Keyboard/Keyboard_MixCircle/MC_Star/MC_StarView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_NORMALLY:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Page_Keyboard/Keyboard_MixCircle/MC_Normally/MC_NormallyView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BREATH:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Page_Keyboard/Keyboard_MixCircle/MC_Breath/MC_BreathView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Page_Keyboard/Keyboard_MixCircle/MC_ApmGradient/MC_ApmGradientView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BLINK:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Page_Keyboard/Keyboard_MixCircle/MC_Blink/MC_BlinkView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_REPTILE:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Page_Keyboard/Keyboard_MixCircle/MC_ApmReptile/MC_ApmReptileView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.SUB_CLOSE:  //关闭子页面
                    // Runs only while a sub-page is open and navigation is disabled. A repeated
                    // SUB_CLOSE after navigation is re-enabled does nothing, and a SUB_CLOSE with
                    // no sub-page is ignored.
                    if ((CurPage != null) && (IsNaviEnabled == false))
                    {
                        // ToString on these relative Uris gives back the path they were built
                        // from, so each string below must match its path in the cases above
                        // exactly. A mismatch falls to default, and no view model receives CLOSE.
                        switch(CurPage.ToString())
                        {
                            case "Page_Keyboard/Keyboard_MixCircle/MC_ApmStream/MC_ApmStreamView.xaml":
                                MC_ApmStreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Page_Keyboard/Keyboard_MixCircle/MC_Stream/MC_StreamView.xaml":
                                MC_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Page_Keyboard/Keyboard_MixCircle/MC_Gradient/MC_GradientView.xaml":
                                MC_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Page_Keyboard/Keyboard_MixCircle/MC_Star/MC_StarView.xaml":
                                MC_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Page_Keyboard/Keyboard_MixCircle/MC_Breath/MC_BreathView.xaml":
                                MC_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Page_Keyboard/Keyboard_MixCircle/MC_ApmGradient/MC_ApmGradientView.xaml":
                                MC_ApmGradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Page_Keyboard/Keyboard_MixCircle/MC_Normally/MC_NormallyView.xaml":
                                MC_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Page_Keyboard/Keyboard_MixCircle/MC_Blink/MC_BlinkView.xaml":
                                MC_BlinkViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Page_Keyboard/Keyboard_MixCircle/MC_ApmReptile/MC_ApmReptileView.xaml":
                                MC_ApmReptileViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            default:
                                break;
                        }
                        

                        // Navigation is re-enabled even when no path matched; CurPage is kept
                        // until SUB_CLOSE_OVER.
                        IsNaviEnabled = true;
                    }
                    break;
                case MixCirclePageCmd.SUB_CLOSE_OVER:  //关闭子页面 完成
                    // Once CurPage is cleared here after SUB_CLOSE, the closed sub-page's path is
                    // gone and a later SUB_CLOSE has nothing to close.
                    CurPage = null;
                    break;
                default:
                    break;
            }
        }

        // 导航栏是否可用
        public bool IsNaviEnabled
        {
            get
            {
                return _IsNaviEnabled;
            }
            // Raises IsNaviEnabled on every set, even when the value is unchanged.
            set
            {
                _IsNaviEnabled = value;
                OnPropertyChanged("IsNaviEnabled");
            }
        }

        /// <summary>
        /// Starts true, so navigation is usable until a mode command disables it.
        /// </summary>
        private bool _IsNaviEnabled = true;

        public MixCircleViewModel()
        {
        }
    }
}
