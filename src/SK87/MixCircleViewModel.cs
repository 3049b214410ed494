/*
 * Routes the page commands of the mixed-circle effect selector without sending anything to the
 * device itself. Each effect command clears MC_Sync, points CurPage at a relative Uri built from a
 * looked-up string and disables navigation through IsNaviEnabled. SUB_CLOSE works back from
 * CurPage to the matching effect view model, sends it a looked-up command through that model's
 * PageCmd and then re-enables navigation. SUB_CLOSE_OVER clears CurPage, so the normal order is an
 * effect command, then SUB_CLOSE, then SUB_CLOSE_OVER.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.SK87
{
    public class MixCircleViewModel : Helpers.ViewModelBase
    {
        static MixCircleViewModel _instance = null;
        /// <summary>
        /// Created lazily on the first get; assigning null makes the next get build a new instance.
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
            set => _instance = value;
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page sends a looked-up command string through PageCmd, using the same
            // parsing as every other command.
            PageCmd.Execute(CalvaTec_Language.Language.ChineseStringMatch(16800));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            // Always true, so no command is ever blocked here.
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse into MixCirclePageCmd; an unknown name, a null or a
            // non-string parameter throws before any state changes.
            MixCirclePageCmd pageCmd = (MixCirclePageCmd)Enum.Parse(typeof(MixCirclePageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case MixCirclePageCmd.OPEN:
                    // OPEN only enables the page; it leaves CurPage and IsNaviEnabled unchanged.
                    IsEnabled = true;
                    break;
                case MixCirclePageCmd.MC_APM_STREAM:
                    {
                        // Every effect case runs the same three steps in the same order, and only
                        // the lookup key differs; that key must equal the one tested in SUB_CLOSE,
                        // or the page can never be closed through its view model.
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri(CalvaTec_Language.Language.ChineseStringMatch(26752), UriKind.Relative);
                        IsNaviEnabled = false;
                    }break;
                case MixCirclePageCmd.MC_STREAM:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri(CalvaTec_Language.Language.ChineseStringMatch(26798), UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixCirclePageCmd.MC_GRADIENT:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri(CalvaTec_Language.Language.ChineseStringMatch(26838), UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixCirclePageCmd.MC_STAR:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri(CalvaTec_Language.Language.ChineseStringMatch(26882), UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixCirclePageCmd.MC_NORMALLY:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri(CalvaTec_Language.Language.ChineseStringMatch(26918), UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixCirclePageCmd.MC_BREATH:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri(CalvaTec_Language.Language.ChineseStringMatch(26962), UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixCirclePageCmd.MC_APM_GRADIENT:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri(CalvaTec_Language.Language.ChineseStringMatch(27002), UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixCirclePageCmd.MC_BLINK:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri(CalvaTec_Language.Language.ChineseStringMatch(27052), UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixCirclePageCmd.MC_APM_REPTILE:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri(CalvaTec_Language.Language.ChineseStringMatch(27090), UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixCirclePageCmd.SUB_CLOSE:
                    {
                        // With no current page, or with navigation already enabled, SUB_CLOSE does
                        // nothing, so a second SUB_CLOSE before a new effect is chosen is ignored.
                        if ((CurPage != null) && (IsNaviEnabled == false))
                        {
                            // The text is compared with the same lookups that built CurPage; for
                            // example, the key used by MC_STREAM (26798) leads to
                            // MC_StreamViewModel, so the pairs here must match the cases above.
                            string curPage = CurPage.ToString();
                            if (curPage == CalvaTec_Language.Language.ChineseStringMatch(26752))
                            {
                                // Each branch sends the same looked-up command string to exactly
                                // one effect view model, which there takes its CLOSE-style path.
                                MC_ApmStreamViewModel.Instance.PageCmd.Execute(CalvaTec_Language.Language.ChineseStringMatch(16882));
                            }
                            else if (curPage == CalvaTec_Language.Language.ChineseStringMatch(26798))
                            {
                                MC_StreamViewModel.Instance.PageCmd.Execute(CalvaTec_Language.Language.ChineseStringMatch(16882));
                            }
                            else if (curPage == CalvaTec_Language.Language.ChineseStringMatch(26838))
                            {
                                MC_GradientViewModel.Instance.PageCmd.Execute(CalvaTec_Language.Language.ChineseStringMatch(16882));
                            }
                            else if (curPage == CalvaTec_Language.Language.ChineseStringMatch(26882))
                            {
                                MC_StarViewModel.Instance.PageCmd.Execute(CalvaTec_Language.Language.ChineseStringMatch(16882));
                            }
                            else if (curPage == CalvaTec_Language.Language.ChineseStringMatch(26962))
                            {
                                MC_BreathViewModel.Instance.PageCmd.Execute(CalvaTec_Language.Language.ChineseStringMatch(16882));
                            }
                            else if (curPage == CalvaTec_Language.Language.ChineseStringMatch(27002))
                            {
                                MC_ApmGradientViewModel.Instance.PageCmd.Execute(CalvaTec_Language.Language.ChineseStringMatch(16882));
                            }
                            else if (curPage == CalvaTec_Language.Language.ChineseStringMatch(26918))
                            {
                                MC_NormallyViewModel.Instance.PageCmd.Execute(CalvaTec_Language.Language.ChineseStringMatch(16882));
                            }
                            else if (curPage == CalvaTec_Language.Language.ChineseStringMatch(27052))
                            {
                                MC_BlinkViewModel.Instance.PageCmd.Execute(CalvaTec_Language.Language.ChineseStringMatch(16882));
                            }
                            else if (curPage == CalvaTec_Language.Language.ChineseStringMatch(27090))
                            {
                                MC_ApmReptileViewModel.Instance.PageCmd.Execute(CalvaTec_Language.Language.ChineseStringMatch(16882));
                            }

                            // Navigation is re-enabled even when no branch matched, while CurPage
                            // is kept until SUB_CLOSE_OVER clears it.
                            IsNaviEnabled = true;
                        }
                    }
                    break;
                case MixCirclePageCmd.SUB_CLOSE_OVER:
                    {
                        // Clearing CurPage also makes any later SUB_CLOSE skip until an effect
                        // command sets a new page.
                        CurPage = null;
                    }
                    break;

            }

        }

        /// <summary>
        /// _IsEnabled backs IsNaviEnabled only and is separate from the inherited IsEnabled; it
        /// starts true, so navigation is allowed before any effect page has been opened.
        /// </summary>
        bool _IsEnabled = true;
        public bool IsNaviEnabled
        {
            set
            {
                _IsEnabled = value;
                // Raised on every set, even when the value is unchanged, with a property name
                // taken from a lookup.
                RaisePropertyChanged(CalvaTec_Language.Language.ChineseStringMatch(20416));
            }
            get => _IsEnabled;
        }


    }
}
