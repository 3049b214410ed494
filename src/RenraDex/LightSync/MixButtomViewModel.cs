/*
 * Hosts the light-sync mode pages: string commands set CurPage to the relative XAML Uri of one
 * mode page and turn IsNaviEnabled off while it is shown. SUB_CLOSE sends "close" to the view
 * model matching CurPage and turns navigation back on, but it keeps CurPage. SUB_CLOSE_OVER clears
 * CurPage afterwards. Unloading runs SUB_CLOSE and then clears CurPage before the base unload.
 */
using System;

namespace RenraDex.LightSync
{
    public class MixButtomViewModel : global::Helpers.ViewModelBase
    {
        private static MixButtomViewModel _instance;

        /// <summary>
        /// Starts true, so navigation stays on until a sub-page is selected.
        /// </summary>
        private bool isNaviEnabled=true;

        /// <summary>
        /// Starts true; only the ScrollTipVisible setter changes it.
        /// </summary>
        private bool scrollTipVisible=true;

        public MixButtomViewModel()
        {
            
        }
        public static MixButtomViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MixButtomViewModel();
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        public bool IsNaviEnabled
        {
            // Both setters raise PropertyChanged on every assignment, including one that repeats
            // the current value.
            get { return isNaviEnabled; }
            set { isNaviEnabled = value;RaisePropertyChanged("IsNaviEnabled"); }
        }

        public bool ScrollTipVisible
        {
            get { return scrollTipVisible; }
            set { scrollTipVisible = value;RaisePropertyChanged("ScrollTipVisible"); }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("open");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Closes and clears the shown sub-page before the base unload, so a reload starts with
            // no sub-page and navigation on.
            if (CurPage != null) PageCmd.Execute("SUB_CLOSE");
            // SUB_CLOSE leaves CurPage set, so it has to be cleared separately here.
            if (CurPage != null)
                CurPage = null;          
            base.UnloadedCmd_Execute(parameter);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            MixButtomPageCmd pageCmd = (MixButtomPageCmd)Enum.Parse(typeof(MixButtomPageCmd), parameter as string, true);
            switch (pageCmd)
            {
                case MixButtomPageCmd.OPEN:
                    // OPEN only enables the page and writes no LightSync_Mode; each mode page
                    // writes that value in its own OPEN.
                    IsEnabled = true;
                    break;
                case MixButtomPageCmd.MB_EQ:
                    // Selecting a sub-page replaces CurPage without sending "close" to any page
                    // shown before. That only happens through SUB_CLOSE, which depends on CurPage
                    // still naming the old page.
                    CurPage = new Uri("LightSync/MB_Eq.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_BREATH:
                    CurPage = new Uri("LightSync/MB_Breath.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_NORMALLY:
                    CurPage = new Uri("LightSync/MB_Normally.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_GRADIENT:
                    CurPage = new Uri("LightSync/MB_Gradient.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STREAM:
                    CurPage = new Uri("LightSync/MB_Stream.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_WIND:
                    CurPage = new Uri("LightSync/MB_Wind.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STAR:
                    CurPage = new Uri("LightSync/MB_Star.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_PAD64_COMBOSTREAM:
                    CurPage = new Uri("LightSync/MB_Pad64_ComboStream.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_PAD87_COMBOSTREAM:
                    CurPage = new Uri("LightSync/MB_Pad87_ComboStream.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.SUB_CLOSE:
                    // Runs only while a sub-page is shown with navigation off. A second SUB_CLOSE,
                    // such as the one from the unload path after a manual close, does nothing.
                    if (CurPage != null && !IsNaviEnabled)
                    {
                        // For a relative Uri, ToString returns the string it was built from, so
                        // these cases must match the Uri strings above exactly. A CurPage with no
                        // case here, such as the Pad87 page, gets no close command, yet
                        // IsNaviEnabled is still set back to true.
                        switch (CurPage.ToString())
                        {
                            case "LightSync/MB_Eq.xaml":
                                MB_EqViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case "LightSync/MB_Breath.xaml":
                                MB_BreathViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case "LightSync/MB_Gradient.xaml":
                                MB_GradientViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case "LightSync/MB_Normally.xaml":
                                MB_NormallyViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case "LightSync/MB_Stream.xaml":
                                MB_StreamViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case "LightSync/MB_Star.xaml":
                                MB_StarViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case "LightSync/MB_Wind.xaml":
                                MB_WindViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case "LightSync/MB_Pad64_ComboStream.xaml":
                                MB_Pad64_ComboStreamViewModel.Instance.PageCmd.Execute("close");
                                break;
                        }
                        IsNaviEnabled = true;
                    }
                    break;
                case MixButtomPageCmd.SUB_CLOSE_OVER:
                    // Clears the shown page only. It neither closes a view model nor changes
                    // IsNaviEnabled, so closing the page's view model is left to a SUB_CLOSE sent
                    // before it.
                    CurPage = null;
                    break;
                default:
                    break;
            }
        }
    }
}
