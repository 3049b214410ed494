/*
 * Switches between the mode pages. Each mode command clears NavigationViewModel's MC_Sync, points
 * CurPage at a relative Uri made from vr.tr text and turns IsNaviEnabled off. SUB_CLOSE finds the
 * showing page by comparing CurPage's text with the same vr.tr strings, forwards one command to
 * that page's view model and then turns navigation back on. SUB_CLOSE_OVER clears CurPage
 * afterwards. IsNaviEnabled is thus both a notified flag and the guard that keeps SUB_CLOSE from
 * acting twice.
 */
using System;

namespace RenraDex.Keyboard.SK61
{
    public class MixCircleViewModel : Helpers.ViewModelBase
    {
        private static MixCircleViewModel _Instance;
        /// <summary>
        /// Lazy on first read. Assigning null makes the next read build a new one.
        /// </summary>
        public static MixCircleViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MixCircleViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        /// <summary>
        /// Sends the vr.tr command text through PageCmd to the parser below.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(vr.tr("16800"));
            return;
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive. Null, non-string or unknown text throws.
            MixCirclePageCmd cmd = (MixCirclePageCmd)Enum.Parse(typeof(MixCirclePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MixCirclePageCmd.OPEN:
                    // Only enables this view model. No page or thread is touched.
                    IsEnabled = true;
                    break;
                // Every mode case takes the same three steps. Setting IsNaviEnabled to false is
                // what later lets SUB_CLOSE act.
                case MixCirclePageCmd.MC_APM_STREAM:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(vr.tr("26752"), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STREAM:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(vr.tr("26798"), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(vr.tr("26838"), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STAR:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(vr.tr("26882"), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_NORMALLY:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(vr.tr("26918"), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BREATH:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(vr.tr("26962"), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(vr.tr("27002"), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BLINK:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(vr.tr("27052"), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_REPTILE:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(vr.tr("27090"), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.SUB_CLOSE:
                    // Acts only when a page is set and navigation is off, so a second SUB_CLOSE,
                    // or one after SUB_CLOSE_OVER, does nothing. SUB_CLOSE_OVER therefore has to
                    // come after SUB_CLOSE.
                    if (CurPage != null && IsNaviEnabled == false)
                    {
                        // Matching relies on ToString giving back the text the relative Uri was
                        // built from.
                        string page = CurPage.ToString();
                        // Each of the nine mode pages set above has one branch here, and every
                        // branch sends the same vr.tr("16882") text to the matched view model.
                        if (page == vr.tr("26752"))
                            MC_ApmStreamViewModel.Instance.PageCmd.Execute(vr.tr("16882"));
                        else if (page == vr.tr("26798"))
                            MC_StreamViewModel.Instance.PageCmd.Execute(vr.tr("16882"));
                        else if (page == vr.tr("26838"))
                            MC_GradientViewModel.Instance.PageCmd.Execute(vr.tr("16882"));
                        else if (page == vr.tr("26882"))
                            MC_StarViewModel.Instance.PageCmd.Execute(vr.tr("16882"));
                        else if (page == vr.tr("26962"))
                            MC_BreathViewModel.Instance.PageCmd.Execute(vr.tr("16882"));
                        else if (page == vr.tr("27002"))
                            MC_ApmGradientViewModel.Instance.PageCmd.Execute(vr.tr("16882"));
                        else if (page == vr.tr("26918"))
                            MC_NormallyViewModel.Instance.PageCmd.Execute(vr.tr("16882"));
                        else if (page == vr.tr("27052"))
                            MC_BlinkViewModel.Instance.PageCmd.Execute(vr.tr("16882"));
                        else if (page == vr.tr("27090"))
                            MC_ApmReptileViewModel.Instance.PageCmd.Execute(vr.tr("16882"));
                        // Reached even when no branch matched, so navigation comes back on
                        // regardless.
                        IsNaviEnabled = true;
                    }
                    break;
                case MixCirclePageCmd.SUB_CLOSE_OVER:
                    // Clears the page without sending any command to its view model.
                    CurPage = null;
                    break;
            }
        }

        /// <summary>
        /// Starts true, so SUB_CLOSE does nothing until a mode command has run.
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
                // The notification is raised on every set, even when the value does not change.
                _IsNaviEnabled = value;
                OnPropertyChanged(vr.tr("20416"));
            }
        }
    }
}
