/*
 * Runs a container page that swaps in one of nine sub-pages and keeps navigation locked while one
 * is shown. Each sub-page command sets CurPage to that page's relative XAML path and clears
 * IsNaviEnabled. SUB_CLOSE maps CurPage back to the matching sub view model, sends it CLOSE and
 * re-enables navigation; CurPage itself is cleared only by SUB_CLOSE_OVER or on unload. Unloading
 * closes any open sub-page first, then clears CurPage and runs the base handler.
 */
using System;

namespace RenraDex.Keyboard.SK98
{
    public class MixButtomViewModel : Helpers.ViewModelBase
    {
        #region singleton
        /// <summary>
        /// Built on first read of Instance; the setter can replace it, and a null assignment makes
        /// the next read create a new one.
        /// </summary>
        static MixButtomViewModel _Instance;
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
            set { _Instance = value; }
        }
        #endregion

        /// <summary>
        /// Starts true, so navigation is available until a sub-page command turns it off.
        /// </summary>
        bool isNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get { return isNaviEnabled; }
            // Raises a change notification on every assignment, including when the value is
            // unchanged.
            set { isNaviEnabled = value; RaisePropertyChanged("IsNaviEnabled"); }
        }
        bool isScrollTipVisible = true;
        public bool ScrollTipVisible
        {
            get { return isScrollTipVisible; }
            set { isScrollTipVisible = value; RaisePropertyChanged("ScrollTipVisible"); }
        }
        #region override

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // SUB_CLOSE needs CurPage to pick which sub view model to close, so CurPage is cleared
            // only after that command has run.
            if (CurPage != null ) { PageCmd.Execute("SUB_CLOSE"); CurPage = null; }

            base.UnloadedCmd_Execute(parameter);
        }
        public override bool PageCmd_CanExecute(object parameter)
        { 
            return true; 
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case is ignored when parsing; an unknown command name throws, and a non-string
            // parameter fails the cast.
            var cmdType = (MixButtomPageCmd)Enum.Parse(typeof(MixButtomPageCmd), (string)parameter, true);
            switch (cmdType)
            {
                case MixButtomPageCmd.OPEN:
                    // OPEN only enables this page; it neither picks a sub-page nor changes
                    // IsNaviEnabled.
                    IsEnabled = true;
                    break;

                case MixButtomPageCmd.MB_EQ:
                    // The path set here must match the string tested under SUB_CLOSE exactly, or
                    // closing this sub-page sends no CLOSE.
                    CurPage = new Uri("/Keyboard/SK98/MB_EqView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.MB_BREATH:
                    CurPage = new Uri("/Keyboard/SK98/MB_BreathView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_NORMALLY:
                    CurPage = new Uri("/Keyboard/SK98/MB_NormallyView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.MB_ROLL:
                    CurPage = new Uri("/Keyboard/SK98/MB_RollView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_RIPPLE:
                    CurPage = new Uri("/Keyboard/SK98/MB_RippleView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_GRADIENT:
                    CurPage = new Uri("/Keyboard/SK98/MB_GradientView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STREAM:
                    CurPage = new Uri("/Keyboard/SK98/MB_StreamView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_WIND:
                    CurPage = new Uri("/Keyboard/SK98/MB_WindView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STAR:
                    CurPage = new Uri("/Keyboard/SK98/MB_StarView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.SUB_CLOSE:
                     // The check on IsNaviEnabled stops a second SUB_CLOSE from closing the same
                     // sub-page again, since the first one sets it back to true.
                     if (CurPage != null && IsNaviEnabled==false)
                    {
                        // For a relative Uri, ToString gives back the string it was built from, so
                        // it can be matched against the literal paths. Example: after MB_BREATH,
                        // CurPage reads "/Keyboard/SK98/MB_BreathView.xaml" and MB_BreathViewModel
                        // receives CLOSE.
                        switch (CurPage.ToString())
                        {
                            case "/Keyboard/SK98/MB_EqView.xaml":
                                MB_EqViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "/Keyboard/SK98/MB_BreathView.xaml":
                                MB_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "/Keyboard/SK98/MB_GradientView.xaml":
                                MB_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "/Keyboard/SK98/MB_NormallyView.xaml":
                                MB_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "/Keyboard/SK98/MB_StreamView.xaml":
                                MB_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "/Keyboard/SK98/MB_WindView.xaml":
                                MB_WindViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "/Keyboard/SK98/MB_StarView.xaml":
                                MB_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "/Keyboard/SK98/MB_RollView.xaml":
                                MB_RollViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "/Keyboard/SK98/MB_RippleView.xaml":
                                MB_RippleViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;                            
                        }
                        // Navigation is unlocked even when CurPage matched none of the cases above
                        // and no sub view model was closed.
                        IsNaviEnabled = true;
                    }

                    break;

                case MixButtomPageCmd.SUB_CLOSE_OVER:
                    // Clearing CurPage is a separate step from SUB_CLOSE; until it runs, CurPage
                    // still names the last sub-page.
                    CurPage = null;
                    break;
            }
        }
        #endregion
    }
}
