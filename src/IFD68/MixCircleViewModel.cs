/*
 * Routes the mix circle page between its lighting sub-pages. Each sub-page command clears
 * NavigationViewModel's MC_Sync, points CurPage at a relative address built from a Get value and
 * disables navigation. SUB_CLOSE maps the open address back to its view model, sends that model
 * the string from Get(16882) and enables navigation again; SUB_CLOSE_OVER then drops CurPage. So
 * IsNaviEnabled being false doubles as the sign that a sub-page is open. SUB_CLOSE has to run
 * before SUB_CLOSE_OVER, since it needs CurPage to pick the page.
 */
namespace RenraDex.Keyboard.IFD68
{
    using static ObfuscatorRuntime.HiddenStrings;

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;


    public class MixCircleViewModel : Helpers.ViewModelBase
    {
        #region --> IsNaviEnabled
        /// <summary>
        /// Raises a change notification with the name from Get(20416) on every set, even when the
        /// value is unchanged.
        /// </summary>
        public bool IsNaviEnabled
        {
            get
            {
                return isNaviEnabled;
            }
            set
            {
                isNaviEnabled = value;
                RaisePropertyChanged(Get(20416));
            }
        }
        /// <summary>
        /// Starts true, so navigation is enabled until a sub-page command runs.
        /// </summary>
        bool isNaviEnabled = true;
        #endregion

        private static MixCircleViewModel mixCircleViewModel;

        /// <summary>
        /// Made lazily on first read without locking; assigning null makes the next read build a
        /// new one.
        /// </summary>
        public static MixCircleViewModel Instance
        {
            get
            {
                if (mixCircleViewModel == null)
                {
                    mixCircleViewModel = new MixCircleViewModel();
                }
                return mixCircleViewModel;
            }
            set
            {
                mixCircleViewModel = value;
            }
        }


        #region 初始化
        public override void LoadedCmd_Execute(object parameter)
        {
            // Sends the string from Get(16800) through PageCmd, so loading takes the same path as
            // a command.
            PageCmd.Execute(Get(16800));
        }
        #endregion

        #region 页面命令CMD
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Expects a string naming a MixCirclePageCmd member, case ignored; anything else
            // throws.
            var type = (MixCirclePageCmd)Enum.Parse(typeof(MixCirclePageCmd), (string)parameter, true);
            switch (type)
            {
                case MixCirclePageCmd.OPEN:
                    // OPEN only enables the view; it starts no thread and sets no mode.
                    IsEnabled = true;
                    break;
                // Every sub-page case repeats these three steps; the Get value used for the Uri
                // must match the one SUB_CLOSE compares against, or closing will not reach that
                // page's view model.
                case MixCirclePageCmd.MC_APM_STREAM:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(Get(26752), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STREAM:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(Get(26798), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(Get(26838), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STAR:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(Get(26882), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_NORMALLY:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(Get(26918), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BREATH:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(Get(26962), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(Get(27002), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BLINK:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(Get(27052), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_REPTILE:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(Get(27090), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.SUB_CLOSE:
                    // Acts only while a sub-page is open, with CurPage set and navigation
                    // disabled; a second SUB_CLOSE in a row does nothing because IsNaviEnabled is
                    // already true again.
                    if ((CurPage != null) && !IsNaviEnabled)
                    {
                        // The Uri's string form is matched against the same Get values used when
                        // opening; the branches run in a different order from the cases above.
                        string page = CurPage.ToString();
                        if (page == Get(26752))
                        {
                            MC_ApmStreamViewModel.Instance.PageCmd.Execute(Get(16882));
                        }
                        else if (page == Get(26798))
                        {
                            MC_StreamViewModel.Instance.PageCmd.Execute(Get(16882));
                        }
                        else if (page == Get(26838))
                        {
                            MC_GradientViewModel.Instance.PageCmd.Execute(Get(16882));
                        }
                        else if (page == Get(26882))
                        {
                            MC_StarViewModel.Instance.PageCmd.Execute(Get(16882));
                        }
                        else if (page == Get(26962))
                        {
                            MC_BreathViewModel.Instance.PageCmd.Execute(Get(16882));
                        }
                        else if (page == Get(27002))
                        {
                            MC_ApmGradientViewModel.Instance.PageCmd.Execute(Get(16882));
                        }
                        else if (page == Get(26918))
                        {
                            MC_NormallyViewModel.Instance.PageCmd.Execute(Get(16882));
                        }
                        else if (page == Get(27052))
                        {
                            MC_BlinkViewModel.Instance.PageCmd.Execute(Get(16882));
                        }
                        else if (page == Get(27090))
                        {
                            MC_ApmReptileViewModel.Instance.PageCmd.Execute(Get(16882));
                        }
                        // Navigation is enabled again even when no branch matched the page string.
                        IsNaviEnabled = true;
                    }
                    break;
                case MixCirclePageCmd.SUB_CLOSE_OVER:
                    // CurPage is cleared here instead of in SUB_CLOSE, so it stays set until this
                    // command; after this, SUB_CLOSE has nothing to act on.
                    CurPage = null;
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
