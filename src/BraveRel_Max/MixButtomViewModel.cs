/*
 * Drives a menu of sub-pages. PageCmd_Execute maps each effect command to a page URI held in
 * CurPage and turns navigation off while a sub-page is open. SUB_CLOSE finds the open page by its
 * URI string, sends CLOSE to that page's view-model singleton and turns navigation back on.
 * SUB_CLOSE_OVER is the command that clears CurPage. UnloadedCmd_Execute does both, so leaving the
 * menu also closes the active sub-page.
 */
using System;

namespace RenraDex.Keyboard.BraveRel_Max
{
    public class MixButtomViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance; the setter can replace it.
        /// </summary>
        static MixButtomViewModel mInstance;

        /// <summary>
        /// Starts true, is set false when a sub-page opens, and is set true again by SUB_CLOSE.
        /// </summary>
        private bool isNaviEnabled = true;
        private bool isScrollTipVisible = true;

        public MixButtomViewModel()
        {
        }

        public static MixButtomViewModel Instance
        {
            get { if (mInstance == null) { mInstance = new MixButtomViewModel(); } return mInstance; }
            set { mInstance = value; }
        }

        public bool IsNaviEnabled
        {
            get { return isNaviEnabled; }
            // Raises PropertyChanged on every assignment, even when the value does not change.
            set { isNaviEnabled = value; OnPropertyChanged("IsNaviEnabled"); }
        }
        public bool ScrollTipVisible
        {
            get { return isScrollTipVisible; }
            set { isScrollTipVisible = value; OnPropertyChanged("ScrollTipVisible"); }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Closes and drops the sub-page on unload so it is not still shown when the menu comes back.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Calls PageCmd_Execute directly rather than going through PageCmd. It then clears
            // CurPage itself, which SUB_CLOSE alone does not do.
            if (CurPage != null)
            {
                PageCmd_Execute(MixButtomPageCmd.SUB_CLOSE.ToString());
                CurPage = null;
            }
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case; an unknown name throws ArgumentException.
            MixButtomPageCmd page = (MixButtomPageCmd)Enum.Parse(typeof(MixButtomPageCmd), (string)parameter, true);
            switch (page)
            {
                // OPEN only enables the menu; CurPage and IsNaviEnabled are left as they are.
                case MixButtomPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case MixButtomPageCmd.MB_EQ:
                    // These URI strings must stay identical to the ones in the SUB_CLOSE switch,
                    // which matches on CurPage.ToString(); a relative Uri returns the string it
                    // was built from.
                    CurPage = new Uri("/Keyboard/BraveRel_Max/MB_EqPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_BREATH:
                    CurPage = new Uri("/Keyboard/BraveRel_Max/MB_BreathPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_NORMALLY:
                    CurPage = new Uri("/Keyboard/BraveRel_Max/MB_NormallyPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_ROLL:
                    CurPage = new Uri("/Keyboard/BraveRel_Max/MB_RollPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_RIPPLE:
                    CurPage = new Uri("/Keyboard/BraveRel_Max/MB_RipplePage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_GRADIENT:
                    CurPage = new Uri("/Keyboard/BraveRel_Max/MB_GradientPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STREAM:
                    CurPage = new Uri("/Keyboard/BraveRel_Max/MB_StreamPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STAR:
                    CurPage = new Uri("/Keyboard/BraveRel_Max/MB_StarPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.SUB_CLOSE:
                    // Acts only when a sub-page was opened through the cases above, which set
                    // IsNaviEnabled false. A second SUB_CLOSE finds it true and does nothing.
                    if (CurPage != null && IsNaviEnabled == false)
                    {
                        // A CurPage that matches none of these strings skips the CLOSE call but
                        // still turns navigation back on below.
                        switch (CurPage.ToString())
                        {
                            case "/Keyboard/BraveRel_Max/MB_EqPage.xaml":
                                MB_EqViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "/Keyboard/BraveRel_Max/MB_BreathPage.xaml":
                                MB_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "/Keyboard/BraveRel_Max/MB_GradientPage.xaml":
                                MB_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "/Keyboard/BraveRel_Max/MB_NormallyPage.xaml":
                                MB_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "/Keyboard/BraveRel_Max/MB_StreamPage.xaml":
                                MB_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "/Keyboard/BraveRel_Max/MB_StarPage.xaml":
                                MB_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "/Keyboard/BraveRel_Max/MB_RollPage.xaml":
                                MB_RollViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "/Keyboard/BraveRel_Max/MB_RipplePage.xaml":
                                MB_RippleViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            default:
                                break;
                        }
                        IsNaviEnabled = true;
                    }
                    break;
                case MixButtomPageCmd.SUB_CLOSE_OVER:
                    // SUB_CLOSE leaves CurPage set; this separate command clears it.
                    CurPage = null;
                    break;
                default:
                    break;
            }
        }
    }
}
