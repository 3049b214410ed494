/*
 * Chooses which mixed-button lighting page is shown by setting CurPage to a relative XAML URI, and
 * uses a false IsNaviEnabled to mark that a sub-page is open. Every effect command sets that flag
 * false. SUB_CLOSE sets it back to true after sending CLOSE to the single model whose URI matches
 * CurPage. Closing takes two commands in order: SUB_CLOSE closes the sub-page model while CurPage
 * stays set, then SUB_CLOSE_OVER clears CurPage. Loading opens the EQ effect by default, unloading
 * clears only CurPage, and one lazily created instance is shared through Instance.
 */
using System;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.M75F
{
    public class MixButtomViewModel : ViewModelBase
    {
        //单例
        private static MixButtomViewModel _instance = null;

        /// <summary>
        /// Starts true, meaning no sub-page is open. Only an effect command sets it false, and only
        /// SUB_CLOSE sets it true again.
        /// </summary>
        private bool isNaviEnabled = true;
        /// <summary>
        /// The setter raises the change notification on every assignment, even when the value is
        /// the same.
        /// </summary>
        public bool IsNaviEnabled
        {
            get { return isNaviEnabled; }
            set
            {
                isNaviEnabled = value;
                OnPropertyChanged("IsNaviEnabled");
            }
        }

        /// <summary>
        /// Starts true, and like IsNaviEnabled its setter raises a notification on every
        /// assignment.
        /// </summary>
        private bool scrollTipVisible = true;
        public bool ScrollTipVisible
        {
            get { return scrollTipVisible; }
            set
            {
                scrollTipVisible = value;
                OnPropertyChanged("ScrollTipVisible");
            }
        }

        //单例初始化
        public MixButtomViewModel()
        {

        }
        /// <summary>
        /// The getter creates the model on first read, and the setter replaces the instance that
        /// every later read returns.
        /// </summary>
        public static MixButtomViewModel Instance
        {
            get { if (_instance == null) { _instance = new MixButtomViewModel(); } return _instance; }
            set { _instance = value; }
        }

        /// <summary>
        /// Running MB_EQ through PageCmd shows the EQ page and sets IsNaviEnabled to false on load,
        /// so a SUB_CLOSE right after loading sends CLOSE to MB_EqViewModel.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            //Default
            PageCmd.Execute("MB_EQ");
        }

        /// <summary>
        /// Only drops the page URI; IsNaviEnabled is left as it was, and no sub-page model gets its
        /// CLOSE command here.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Assigns only when a page is set, so unloading with no page shown leaves CurPage
            // untouched.
            if (CurPage != null)
            {
                CurPage = null;
            }
        }

        /// <summary>
        /// Returning true lets every command through, so any filtering happens in PageCmd_Execute:
        /// unknown names fail at parsing, and SUB_CLOSE checks its own state.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "mb_eq" selects MB_EQ. A name outside the enum throws
            // ArgumentException, a null parameter throws ArgumentNullException, and a parameter
            // that is not a string fails the cast.
            MixButtomPageCmd new_pageCmd = (MixButtomPageCmd)Enum.Parse(typeof(MixButtomPageCmd), (string)parameter, true);
            switch (new_pageCmd)
            {
                // OPEN only marks the model enabled: it sets no page and leaves IsNaviEnabled as
                // it was.
                case MixButtomPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                // Each effect command swaps in its own XAML page and marks a sub-page as open.
                // Another effect command replaces CurPage without sending CLOSE to the page it
                // replaces.
                case MixButtomPageCmd.MB_EQ:
                    // Switching straight from one effect to another, for example MB_EQ then
                    // MB_ROLL, keeps IsNaviEnabled false. A later SUB_CLOSE then sends CLOSE only
                    // to MB_RollViewModel, the model that matches the current URI.
                    CurPage = new Uri("Pages/MixButtom/MB_Eq/MixButtom_EQ.xaml", UriKind.Relative);
                    // Setting the flag false arms SUB_CLOSE, whose guard needs both a page and a
                    // false flag.
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_BREATH:
                    CurPage = new Uri("Pages/MixButtom/MB_Breath/MixButtom_Breath.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_NORMALLY:
                    CurPage = new Uri("Pages/MixButtom/MB_Normally/MixButtom_Normally.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_ROLL:
                    CurPage = new Uri("Pages/MixButtom/MB_Roll/MixButtom_Roll.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_RIPPLE:
                    CurPage = new Uri("Pages/MixButtom/MB_Ripple/MixButtom_Ripple.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_GRADIENT:
                    CurPage = new Uri("Pages/MixButtom/MB_Gradient/MixButtom_Gradient.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STREAM:
                    CurPage = new Uri("Pages/MixButtom/MB_Stream/MixButtom_Stream.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_WIND:
                    CurPage = new Uri("Pages/MixButtom/MB_Wind/MixButtom_Wind.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_WAVE:
                    CurPage = new Uri("Pages/MixButtom/MB_Wave/MixButtom_Wave.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_WV:
                    CurPage = new Uri("Pages/MixButtom/MB_Wv/MixButtom_Wv.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_RAIN:
                    CurPage = new Uri("Pages/MixButtom/MB_Rain/MixButtom_Rain.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_LADDER:
                    CurPage = new Uri("Pages/MixButtom/MB_Ladder/MixButtom_Ladder.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STAR:
                    CurPage = new Uri("Pages/MixButtom/MB_Star/MixButtom_Star.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_ASSOCIATE:
                    CurPage = new Uri("Pages/MixButtom/MB_Associate/MixButtom_Associate.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_CROSS:
                    CurPage = new Uri("Pages/MixButtom/MB_Cross/MixButtom_Cross.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_MOBA:
                    CurPage = new Uri("Pages/MixButtom/MB_Moba/MixButtom_Moba.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_FPS:
                    CurPage = new Uri("Pages/MixButtom/MB_FPS/MixButtom_FPS.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_ROTATION:
                    CurPage = new Uri("Pages/MixButtom/MB_Rotation/MixButtom_Rotation.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_BUMP:
                    CurPage = new Uri("Pages/MixButtom/MB_Bump/MixButtom_Bump.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_BLINK:
                    CurPage = new Uri("Pages/MixButtom/MB_Blink/MixButtom_Blink.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_DONUT:
                    CurPage = new Uri("Pages/MixButtom/MB_Donut/MixButtom_Donut.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_LOVE:
                    CurPage = new Uri("Pages/MixButtom/MB_Love/MixButtom_Love.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_HELIX:
                    CurPage = new Uri("Pages/MixButtom/MB_Helix/MixButtom_Helix.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                // Does nothing unless a sub-page is open, so a repeated SUB_CLOSE does not send
                // CLOSE twice. CurPage is kept here and cleared later by SUB_CLOSE_OVER.
                case MixButtomPageCmd.SUB_CLOSE:
                    // Once SUB_CLOSE_OVER has cleared CurPage, this guard fails even if
                    // IsNaviEnabled is still false. So SUB_CLOSE_OVER sent before SUB_CLOSE leaves
                    // navigation disabled until another effect command and then SUB_CLOSE follow.
                    if (CurPage != null && !IsNaviEnabled)
                    {
                        // Matches on the exact relative URI text set above, so a path changed in
                        // one place must be changed in the other or no CLOSE is sent. An
                        // unmatched page still reopens navigation at the end of this branch.
                        switch (CurPage.ToString())
                        {
                            // Each of the 23 URIs set by the effect commands has one case here.
                            // String cases compare ordinally, so a change in letter case alone
                            // also misses its match.
                            case "Pages/MixButtom/MB_Eq/MixButtom_EQ.xaml":
                                MB_EqViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixButtom/MB_Breath/MixButtom_Breath.xaml":
                                MB_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixButtom/MB_Gradient/MixButtom_Gradient.xaml":
                                MB_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixButtom/MB_Normally/MixButtom_Normally.xaml":
                                MB_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixButtom/MB_Stream/MixButtom_Stream.xaml":
                                MB_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixButtom/MB_Wind/MixButtom_Wind.xaml":
                                MB_WindViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixButtom/MB_Wave/MixButtom_Wave.xaml":
                                MB_WaveViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixButtom/MB_Rain/MixButtom_Rain.xaml":
                                MB_RainViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixButtom/MB_Ladder/MixButtom_Ladder.xaml":
                                MB_LadderViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixButtom/MB_Star/MixButtom_Star.xaml":
                                MB_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;  
                            case "Pages/MixButtom/MB_Roll/MixButtom_Roll.xaml":
                                MB_RollViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixButtom/MB_Ripple/MixButtom_Ripple.xaml":
                                MB_RippleViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixButtom/MB_Wv/MixButtom_Wv.xaml":
                                MB_WvViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixButtom/MB_Rotation/MixButtom_Rotation.xaml":
                                MB_RotationViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixButtom/MB_Cross/MixButtom_Cross.xaml":
                                MB_CrossViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixButtom/MB_Moba/MixButtom_Moba.xaml":
                                MB_MobaViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixButtom/MB_FPS/MixButtom_FPS.xaml":
                                // The FPS page maps to MB_FpsViewModel; the model's name uses
                                // different letter case from the URI text.
                                MB_FpsViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixButtom/MB_Helix/MixButtom_Helix.xaml":
                                MB_HelixViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixButtom/MB_Love/MixButtom_Love.xaml":
                                MB_LoveViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixButtom/MB_Bump/MixButtom_Bump.xaml":
                                MB_BumpViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixButtom/MB_Blink/MixButtom_Blink.xaml":
                                MB_BlinkViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixButtom/MB_Donut/MixButtom_Donut.xaml":
                                MB_DonutViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixButtom/MB_Associate/MixButtom_Associate.xaml":
                                MB_AssociateViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                        }
                        // Set after the sub-page model has had its CLOSE command, so the guard
                        // above stays closed while that runs.
                        IsNaviEnabled = true;
                    }
                    break;
                // Clears CurPage whatever IsNaviEnabled holds and sends no CLOSE. Sent without a
                // prior SUB_CLOSE, it drops the page while that page's model never receives CLOSE.
                case MixButtomPageCmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    break;
            }
        }
    }
}
