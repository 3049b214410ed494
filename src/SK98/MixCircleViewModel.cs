/*
 * Routes the MixCircle section between its sub pages. Each MC_* command clears
 * NavigationViewModel.Instance.MC_Sync, points CurPage at that sub page's XAML and disables
 * navigation. SUB_CLOSE maps the current CurPage string back to its view model, sends it "Close"
 * and re-enables navigation, and SUB_CLOSE_OVER then clears CurPage. SUB_CLOSE must come before
 * SUB_CLOSE_OVER, because it needs CurPage to find the sub page to close; IsNaviEnabled being
 * false is what marks a sub page as open for that check.
 */
namespace RenraDex.Keyboard.SK98
{
    using System;
    using Helpers;
    public class MixCircleViewModel : ViewModelBase
    {
        /// <summary>
        /// The shared instance is created on the first Instance read and can be replaced through
        /// its setter.
        /// </summary>
        static MixCircleViewModel instance;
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
            set => instance = value;
        }

        public override void LoadedCmd_Execute(
            object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(
            object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(
            object parameter)
        {
            // Command names are parsed case-insensitively. An unknown name throws
            // ArgumentException, and a non-string parameter throws InvalidCastException.
            MixCirclePageCmd tParameter = (MixCirclePageCmd)Enum.Parse(typeof(MixCirclePageCmd), (string)parameter, true);
            switch (tParameter)
            {
            case MixCirclePageCmd.OPEN:
                // OPEN only enables this page; it neither picks nor opens a sub page.
                IsEnabled = true;
                break;

            case MixCirclePageCmd.MC_APM_STREAM:

                // Each sub-page case follows the same three steps. Its Uri string must match the
                // SUB_CLOSE case character for character, or that sub page is never sent Close.
                NavigationViewModel.Instance.MC_Sync = false;
                CurPage = new Uri("View/SK98/LightingEffects/MixCircle/ApmStream/Control.xaml", UriKind.Relative);
                IsNaviEnabled = false;
                break;

            case MixCirclePageCmd.MC_STREAM:
                NavigationViewModel.Instance.MC_Sync = false;
                CurPage = new Uri("View/SK98/LightingEffects/MixCircle/Stream/Control.xaml", UriKind.Relative);
                IsNaviEnabled = false;
                break;

            case MixCirclePageCmd.MC_GRADIENT:
                NavigationViewModel.Instance.MC_Sync = false;
                CurPage = new Uri("View/SK98/LightingEffects/MixCircle/Gradient/Control.xaml", UriKind.Relative);
                IsNaviEnabled = false;
                break;

            case MixCirclePageCmd.MC_STAR:
                NavigationViewModel.Instance.MC_Sync = false;
                CurPage = new Uri("View/SK98/LightingEffects/MixCircle/Star/Control.xaml", UriKind.Relative);
                IsNaviEnabled = false;
                break;

            case MixCirclePageCmd.MC_NORMALLY:
                NavigationViewModel.Instance.MC_Sync = false;
                CurPage = new Uri("View/SK98/LightingEffects/MixCircle/Normally/Control.xaml", UriKind.Relative);
                IsNaviEnabled = false;
                break;

            case MixCirclePageCmd.MC_BREATH:
                NavigationViewModel.Instance.MC_Sync = false;
                CurPage = new Uri("View/SK98/LightingEffects/MixCircle/Breath/Control.xaml", UriKind.Relative);
                IsNaviEnabled = false;
                break;

            case MixCirclePageCmd.MC_APM_GRADIENT:
                NavigationViewModel.Instance.MC_Sync = false;
                // This path has no View folder prefix, and the matching SUB_CLOSE case uses the
                // same short string.
                CurPage = new Uri("MC_ApmGradientView.xaml", UriKind.Relative);
                IsNaviEnabled = false;
                break;

            case MixCirclePageCmd.MC_BLINK:
                NavigationViewModel.Instance.MC_Sync = false;
                CurPage = new Uri("View/SK98/LightingEffects/MixCircle/Blink/Control.xaml", UriKind.Relative);
                IsNaviEnabled = false;
                break;

            case MixCirclePageCmd.MC_APM_REPTILE:
                NavigationViewModel.Instance.MC_Sync = false;
                CurPage = new Uri("View/SK98/LightingEffects/MixCircle/ApmReptile/Control.xaml", UriKind.Relative);
                IsNaviEnabled = false;
                break;

            case MixCirclePageCmd.SUB_CLOSE:
                // Runs only while a sub page is open. isNaviEnabled starts true and each MC_* case
                // sets it false, so a second SUB_CLOSE does nothing.
                if (CurPage != null && !IsNaviEnabled)
                {
                    // For a relative Uri, ToString returns the string it was built from, so these
                    // cases compare against the literals above.
                    switch (CurPage.ToString())
                    {

                    case "View/SK98/LightingEffects/MixCircle/ApmStream/Control.xaml":
                        MC_ApmStreamViewModel.Instance.PageCmd.Execute("Close");
                        break;
                    case "View/SK98/LightingEffects/MixCircle/Stream/Control.xaml":
                        // MC_StreamViewModel parses "Close" case-insensitively, so this reaches
                        // its CLOSE case, which resets mre and disables that page.
                        MC_StreamViewModel.Instance.PageCmd.Execute("Close");
                        break;
                    case "View/SK98/LightingEffects/MixCircle/Gradient/Control.xaml":
                        MC_GradientViewModel.Instance.PageCmd.Execute("Close");
                        break;
                    case "View/SK98/LightingEffects/MixCircle/Star/Control.xaml":
                        MC_StarViewModel.Instance.PageCmd.Execute("Close");
                        break;
                    case "View/SK98/LightingEffects/MixCircle/Breath/Control.xaml":
                        MC_BreathViewModel.Instance.PageCmd.Execute("Close");
                        break;
                    case "MC_ApmGradientView.xaml":
                        MC_ApmGradientViewModel.Instance.PageCmd.Execute("Close");
                        break;
                    case "View/SK98/LightingEffects/MixCircle/Normally/Control.xaml":
                        MC_NormallyViewModel.Instance.PageCmd.Execute("Close");
                        break;
                    case "View/SK98/LightingEffects/MixCircle/Blink/Control.xaml":
                        MC_BlinkViewModel.Instance.PageCmd.Execute("Close");
                        break;
                    case "View/SK98/LightingEffects/MixCircle/ApmReptile/Control.xaml":
                        MC_ApmReptileViewModel.Instance.PageCmd.Execute("Close");
                        break;
                    }
                    // Navigation comes back only after the child has been told to close; CurPage
                    // stays set until SUB_CLOSE_OVER.
                    IsNaviEnabled = true;
                }
                break;

            case MixCirclePageCmd.SUB_CLOSE_OVER:
                // Once CurPage is cleared here, a later SUB_CLOSE finds nothing to close.
                CurPage = null;
                break;
            }
        }

        /// <summary>
        /// Starts true, meaning no sub page is open.
        /// </summary>
        bool isNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get => isNaviEnabled;
            set
            {
                // Raises PropertyChanged on every assignment, even when the value is unchanged.
                isNaviEnabled = value;
                OnPropertyChanged("IsNaviEnabled");
            }
        }
    }
}
