/*
 * Switches the mix-circle area between its sub-pages and closes them again. Each MC_* command
 * clears NavigationViewModel.Instance.MC_Sync, points CurPage at the matching XAML page and turns
 * IsNaviEnabled off. SUB_CLOSE maps the current page URI back to that page's view model and sends
 * it "Close", then turns navigation back on. SUB_CLOSE_OVER then clears CurPage. OPEN only sets
 * IsEnabled.
 */
using Helpers;
using System;
using System.Timers;
using System.Windows;

namespace RenraDex.Keyboard.Pro84
{
    public class MixCircleViewModel:ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance: it is created on first read and can be replaced through the
        /// setter.
        /// </summary>
        private static MixCircleViewModel sepRgbV;

        public static MixCircleViewModel Instance
        {
            get { if (sepRgbV == null) sepRgbV = new MixCircleViewModel(); return MixCircleViewModel.sepRgbV; }
            set { MixCircleViewModel.sepRgbV = value; }
        }

        public override void LoadedCmd_Execute(Object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, and an unknown name throws ArgumentException before the
            // switch runs. The default case is therefore reached only by MixCirclePageCmd names
            // not handled below.
            MixCirclePageCmd cmd = (MixCirclePageCmd)Enum.Parse(typeof(MixCirclePageCmd), (String)parameter, true);
            switch (cmd)
            {
                
                default:

                    break;
                // OPEN only enables this view model. It neither picks a sub-page nor touches
                // MC_Sync.
                case MixCirclePageCmd.OPEN:
                    IsEnabled = true;

                    break;
                 
                // Each sub-page case takes the same three steps: clear MC_Sync, set CurPage to the
                // page URI, and disable navigation until SUB_CLOSE. MC_Mode is not set here; the
                // sub-page view models in this document set it in their own OPEN case.
                case MixCirclePageCmd.MC_APM_STREAM:
                    NavigationViewModel.Instance.MC_Sync =false;
                    CurPage = new Uri(@"/Keyboard/Pro84/Pro84_FourSectionSeparatedRGB/Pages/MC_ApmStreamPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STREAM:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(@"/Keyboard/Pro84/Pro84_FourSectionSeparatedRGB/Pages/MC_StreamPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(@"/Keyboard/Pro84/Pro84_FourSectionSeparatedRGB/Pages/MC_GradientPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STAR:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(@"/Keyboard/Pro84/Pro84_FourSectionSeparatedRGB/Pages/MC_StarPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_NORMALLY:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(@"/Keyboard/Pro84/Pro84_FourSectionSeparatedRGB/Pages/MC_NormallyPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BREATH:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(@"/Keyboard/Pro84/Pro84_FourSectionSeparatedRGB/Pages/MC_BreathPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(@"/Keyboard/Pro84/Pro84_FourSectionSeparatedRGB/Pages/MC_ApmGradientPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BLINK:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(@"/Keyboard/Pro84/Pro84_FourSectionSeparatedRGB/Pages/MC_BlinkPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_REPTILE:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(@"/Keyboard/Pro84/Pro84_FourSectionSeparatedRGB/Pages/MC_ApmReptilePage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                // Acts only while a sub-page is shown, meaning CurPage is set and navigation is
                // off. A second SUB_CLOSE therefore does nothing.
                case MixCirclePageCmd.SUB_CLOSE:
                    if (CurPage != null)
                    {
                        if (IsNaviEnabled == false)
                        {
                            // A relative Uri gives back the string it was built from, so these
                            // literals must match the ones used in the cases above exactly. If the
                            // page is not listed, no view model is closed, yet navigation is still
                            // re-enabled.
                            switch (CurPage.ToString())
                            {
                                case @"/Keyboard/Pro84/Pro84_FourSectionSeparatedRGB/Pages/MC_ApmStreamPage.xaml":
                                    // For the sub-page view models in this document, the
                                    // case-insensitive parse maps "Close" to CLOSE, which resets
                                    // mre and clears IsEnabled.
                                    MC_ApmStreamViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case @"/Keyboard/Pro84/Pro84_FourSectionSeparatedRGB/Pages/MC_StreamPage.xaml":
                                    MC_StreamViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case @"/Keyboard/Pro84/Pro84_FourSectionSeparatedRGB/Pages/MC_GradientPage.xaml":
                                    MC_GradientViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case @"/Keyboard/Pro84/Pro84_FourSectionSeparatedRGB/Pages/MC_StarPage.xaml":
                                    MC_StarViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case @"/Keyboard/Pro84/Pro84_FourSectionSeparatedRGB/Pages/MC_BreathPage.xaml":
                                    MC_BreathViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case @"/Keyboard/Pro84/Pro84_FourSectionSeparatedRGB/Pages/MC_ApmGradientPage.xaml":
                                    MC_ApmGradientViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case @"/Keyboard/Pro84/Pro84_FourSectionSeparatedRGB/Pages/MC_NormallyPage.xaml":
                                    MC_NormallyViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case @"/Keyboard/Pro84/Pro84_FourSectionSeparatedRGB/Pages/MC_BlinkPage.xaml":
                                    MC_BlinkViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case @"/Keyboard/Pro84/Pro84_FourSectionSeparatedRGB/Pages/MC_ApmReptilePage.xaml":
                                    MC_ApmReptileViewModel.Instance.PageCmd.Execute("Close");
                                    break;

                            }
                            // Navigation comes back on after the child view model is closed, while
                            // CurPage still points at the page.
                            IsNaviEnabled = true;
                        }
                    }
                    break;
                // Clearing CurPage is a separate step from SUB_CLOSE, so the page URI stays set
                // until this command arrives.
                case MixCirclePageCmd.SUB_CLOSE_OVER:
                    CurPage =null;
                    break;

            }
        }

        
        /// <summary>
        /// Starts true, so navigation stays enabled until a sub-page is chosen.
        /// </summary>
        bool IsNaviEnabledV = true;
        public bool IsNaviEnabled
        {
            get { return IsNaviEnabledV; }
            // Raises PropertyChanged on every set, even when the value is unchanged.
            set
            {
                IsNaviEnabledV = value;
                OnPropertyChanged("IsNaviEnabled");
            }
        }
        /// <summary>
        /// Adds nothing; IsNaviEnabledV starts true from its initializer.
        /// </summary>
        public MixCircleViewModel()
        {

        }


    }
}
