/*
 * Hosts the lighting-effect pages and switches between them. A page command chooses an effect: it
 * resets NavigationViewModel's MC_Sync to 0, points CurPage at that effect's relative XAML page
 * and turns navigation off while the page is open. Closing takes two steps. SUB_CLOSE maps CurPage
 * back to the effect's own view model, sends it "CLOSE" and turns navigation back on.
 * SUB_CLOSE_OVER then clears CurPage. The two steps must come in that order, because SUB_CLOSE
 * does nothing once CurPage is null.
 */
using RenraDex.Helpers;

namespace RenraDex.Keyboard.MOON65
{
    public class MixCircleViewModel : ViewModelBase
    {
        static MixCircleViewModel _Instance = null;
        public static MixCircleViewModel Instance
        {
            get { return _Instance = _Instance ?? new MixCircleViewModel(); }
            set { _Instance = value; }
        }

        /// <summary>
        /// Raises a change notification on every set, so bound controls follow it. It is false
        /// exactly while an effect page opened here is showing.
        /// </summary>
        public bool IsNaviEnabled
        {
            get { return _IsNaviEnabled; }
            set { _IsNaviEnabled = value; RaisePropertyChanged("IsNaviEnabled"); }
        }
        /// <summary>
        /// Starts true, so navigation is available before any effect page is opened.
        /// </summary>
        private bool _IsNaviEnabled = true;

        #region Cmd

        /// <summary>
        /// Sends OPEN through the command rather than setting IsEnabled directly, so loading takes
        /// the same parsing path as any other page command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(mc_page_cmd.OPEN.ToString());
        }

        /// <summary>
        /// Always true, so the command is never disabled and every parameter reaches
        /// PageCmd_Execute.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The name is matched without regard to case, so "mc_star" selects MC_STAR. A
            // non-string or an unknown name throws before the switch runs.
            mc_page_cmd cmd = (mc_page_cmd)System.Enum.Parse(typeof(mc_page_cmd), (string)parameter, true);
            switch (cmd)
            {
                case mc_page_cmd.OPEN:
                    IsEnabled = true;
                    break;
                // Each effect case follows the same three steps: reset MC_Sync to 0, load the page
                // and disable navigation. The URI strings set here must match the strings in
                // SUB_CLOSE exactly, or that effect's view model never receives its CLOSE.
                case mc_page_cmd.MC_APM_STREAM:
                    NavigationViewModel.Instance.MC_Sync = 0;
                    CurPage = new System.Uri("../Keyboard/MOON65/MC_ApmStreamControl.xaml", System.UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case mc_page_cmd.MC_STREAM:
                    NavigationViewModel.Instance.MC_Sync = 0;
                    CurPage = new System.Uri("../Keyboard/MOON65/MC_StreamControl.xaml", System.UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case mc_page_cmd.MC_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = 0;
                    CurPage = new System.Uri("../Keyboard/MOON65/MC_GradientControl.xaml", System.UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case mc_page_cmd.MC_STAR:
                    NavigationViewModel.Instance.MC_Sync = 0;
                    CurPage = new System.Uri("../Keyboard/MOON65/MC_StarControl.xaml", System.UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case mc_page_cmd.MC_NORMALLY:
                    NavigationViewModel.Instance.MC_Sync = 0;
                    CurPage = new System.Uri("../Keyboard/MOON65/MC_NormallyControl.xaml", System.UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case mc_page_cmd.MC_BREATH:
                    NavigationViewModel.Instance.MC_Sync = 0;
                    CurPage = new System.Uri("../Keyboard/MOON65/MC_BreathControl.xaml", System.UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case mc_page_cmd.MC_APM_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = 0;
                    CurPage = new System.Uri("../Keyboard/MOON65/MC_ApmGradientControl.xaml", System.UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case mc_page_cmd.MC_BLINK:
                    NavigationViewModel.Instance.MC_Sync = 0;
                    CurPage = new System.Uri("../Keyboard/MOON65/MC_BlinkControl.xaml", System.UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case mc_page_cmd.MC_APM_REPTILE:
                    NavigationViewModel.Instance.MC_Sync = 0;
                    CurPage = new System.Uri("../Keyboard/MOON65/MC_ApmReptileControl.xaml", System.UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case mc_page_cmd.MC_TIMER:
                    NavigationViewModel.Instance.MC_Sync = 0;
                    CurPage = new System.Uri("../Keyboard/MOON65/MC_TimerControl.xaml", System.UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case mc_page_cmd.MC_BUMP:
                    NavigationViewModel.Instance.MC_Sync = 0;
                    CurPage = new System.Uri("../Keyboard/MOON65/MC_BumpControl.xaml", System.UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case mc_page_cmd.MC_LAZER:
                    NavigationViewModel.Instance.MC_Sync = 0;
                    CurPage = new System.Uri("../Keyboard/MOON65/MC_LazerControl.xaml", System.UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case mc_page_cmd.MC_HORSE:
                    NavigationViewModel.Instance.MC_Sync = 0;
                    CurPage = new System.Uri("../Keyboard/MOON65/MC_HorseControl.xaml", System.UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                // Closes whichever effect page is open. CurPage is left set here, and only
                // SUB_CLOSE_OVER clears it.
                case mc_page_cmd.SUB_CLOSE:
                    // With no page loaded there is nothing to close, and navigation is left as it
                    // is.
                    if (CurPage != null)
                    {
                        // Navigation being off shows that an effect page opened by one of the
                        // cases above is still active. If it is already on, the close has been
                        // handled.
                        if (!IsNaviEnabled)
                        {
                            // A relative Uri gives back the exact string it was built from, so it
                            // can be matched against the same literals used when it was created.
                            // For example, after MC_STAR, CurPage.ToString() is
                            // "../Keyboard/MOON65/MC_StarControl.xaml" and MC_StarViewModel
                            // receives "CLOSE".
                            switch (CurPage.ToString())
                            {
                                case "../Keyboard/MOON65/MC_ApmStreamControl.xaml":
                                    MC_ApmStreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "../Keyboard/MOON65/MC_StreamControl.xaml":
                                    MC_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "../Keyboard/MOON65/MC_GradientControl.xaml":
                                    MC_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "../Keyboard/MOON65/MC_StarControl.xaml":
                                    MC_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "../Keyboard/MOON65/MC_BreathControl.xaml":
                                    MC_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "../Keyboard/MOON65/MC_ApmGradientControl.xaml":
                                    MC_ApmGradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "../Keyboard/MOON65/MC_NormallyControl.xaml":
                                    MC_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "../Keyboard/MOON65/MC_BlinkControl.xaml":
                                    MC_BlinkViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "../Keyboard/MOON65/MC_ApmReptileControl.xaml":
                                    MC_ApmReptileViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "../Keyboard/MOON65/MC_TimerControl.xaml":
                                    MC_TimerViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "../Keyboard/MOON65/MC_BumpControl.xaml":
                                    MC_BumpViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "../Keyboard/MOON65/MC_LazerControl.xaml":
                                    MC_LazerViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "../Keyboard/MOON65/MC_HorseControl.xaml":
                                    MC_HorseViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                            }

                            // This runs even when no case above matched the page, so navigation is
                            // restored whatever the page was.
                            IsNaviEnabled = true;//解决偶发卡住
                        }
                    }
                    break;
                // This is the second close step. It empties the page area and must follow
                // SUB_CLOSE.
                case mc_page_cmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    break;
            }
        }
        #endregion
    }
}
