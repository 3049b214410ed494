/*
 * Acts as the navigator for the mix-circle lighting pages. Each mode command clears MC_Sync,
 * points CurPage at that mode's page and turns navigation off. SUB_CLOSE maps CurPage back to the
 * matching mode view model, sends it "CLOSE" and turns navigation back on. SUB_CLOSE_OVER then
 * clears CurPage. The mode view models do the device writes; this class only switches pages and
 * forwards the close.
 */
namespace RenraDex.Keyboard.Pro64
{
    using RenraDex.Helpers;
    using System;

    public class MixCircleViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance; stays null until the first get.
        /// </summary>
        private static MixCircleViewModel instance;
        /// <summary>
        /// Starts true, so navigation is allowed before any sub-page is opened.
        /// </summary>
        private bool isNaviEnabled = true;

        /// <summary>
        /// The setter always raises the change notification, even when the value is unchanged.
        /// </summary>
        public bool IsNaviEnabled
        {
            get
            {
                return this.isNaviEnabled;
            }
            set
            {
                this.isNaviEnabled = value;
                this.OnPropertyChanged("IsNaviEnabled");
            }
        }

        public static MixCircleViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MixCircleViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            base.PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The string parameter is parsed into MixCirclePageCmd ignoring case. A non-string or
        /// unknown name throws before any case runs.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch (((MixCirclePageCmd) Enum.Parse(typeof(MixCirclePageCmd), (string) parameter, true)))
            {
                case MixCirclePageCmd.OPEN:
                    // OPEN only enables this page; it leaves CurPage, MC_Sync and IsNaviEnabled as
                    // they are.
                    this.IsEnabled = true;
                    break;

                // Each mode case does the same three steps with its own page URI. IsNaviEnabled =
                // false is what later lets SUB_CLOSE act.
                case MixCirclePageCmd.MC_APM_STREAM:
                    NavigationViewModel.Instance.MC_Sync = false;
                    base.CurPage = new Uri("Keyboard/Pro64/View/MixCircle/MC_ApmStreamPage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;

                case MixCirclePageCmd.MC_STREAM:
                    NavigationViewModel.Instance.MC_Sync = false;
                    base.CurPage = new Uri("Keyboard/Pro64/View/MixCircle/MC_StreamPage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;

                case MixCirclePageCmd.MC_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    base.CurPage = new Uri("Keyboard/Pro64/View/MixCircle/MC_GradientPage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;

                case MixCirclePageCmd.MC_STAR:
                    NavigationViewModel.Instance.MC_Sync = false;
                    base.CurPage = new Uri("Keyboard/Pro64/View/MixCircle/MC_StarPage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;

                case MixCirclePageCmd.MC_NORMALLY:
                    NavigationViewModel.Instance.MC_Sync = false;
                    base.CurPage = new Uri("Keyboard/Pro64/View/MixCircle/MC_NormallyPage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;

                case MixCirclePageCmd.MC_BREATH:
                    NavigationViewModel.Instance.MC_Sync = false;
                    base.CurPage = new Uri("Keyboard/Pro64/View/MixCircle/MC_BreathPage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;

                case MixCirclePageCmd.MC_APM_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    base.CurPage = new Uri("Keyboard/Pro64/View/MixCircle/MC_ApmGradientPage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;

                case MixCirclePageCmd.MC_BLINK:
                    NavigationViewModel.Instance.MC_Sync = false;
                    base.CurPage = new Uri("Keyboard/Pro64/View/MixCircle/MC_BlinkPage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;

                case MixCirclePageCmd.MC_APM_REPTILE:
                    NavigationViewModel.Instance.MC_Sync = false;
                    base.CurPage = new Uri("Keyboard/Pro64/View/MixCircle/MC_ApmReptilePage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;

                case MixCirclePageCmd.SUB_CLOSE:
                    // The close is skipped if no sub-page is set or navigation is already enabled.
                    // If SUB_CLOSE_OVER has already cleared CurPage, the sub-page's view model
                    // never gets "CLOSE".
                    if ((base.CurPage != null) && !this.IsNaviEnabled)
                    {
                        string str = base.CurPage.ToString();
                        // For a relative Uri, ToString returns the string it was created from, so
                        // these cases must match the URIs used above exactly. A page with no match
                        // here gets no CLOSE, yet navigation is still re-enabled.
                        switch (str)
                        {
                            case "Keyboard/Pro64/View/MixCircle/MC_ApmStreamPage.xaml":
                                MC_ApmStreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "Keyboard/Pro64/View/MixCircle/MC_StreamPage.xaml":
                                MC_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "Keyboard/Pro64/View/MixCircle/MC_GradientPage.xaml":
                                MC_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "Keyboard/Pro64/View/MixCircle/MC_StarPage.xaml":
                                MC_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "Keyboard/Pro64/View/MixCircle/MC_NormallyPage.xaml":
                                MC_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "Keyboard/Pro64/View/MixCircle/MC_BreathPage.xaml":
                                MC_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "Keyboard/Pro64/View/MixCircle/MC_ApmGradientPage.xaml":
                                MC_ApmGradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "Keyboard/Pro64/View/MixCircle/MC_BlinkPage.xaml":
                                MC_BlinkViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "Keyboard/Pro64/View/MixCircle/MC_ApmReptilePage.xaml":
                                MC_ApmReptileViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                        }
                        // Navigation is re-enabled even when the switch matched no page.
                        this.IsNaviEnabled = true;
                    }
                    break;

                case MixCirclePageCmd.SUB_CLOSE_OVER:
                    // Clears the page reference after SUB_CLOSE has used it; running this first
                    // would leave the sub-page open and navigation disabled.
                    base.CurPage = null;
                    break;
            }
        }
    }
}
