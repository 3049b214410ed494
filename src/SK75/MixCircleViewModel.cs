/*
 * Hosts the mix-circle lighting page, which opens one effect editor at a time in a sub-frame bound
 * to CurPage. Loading the page sends its own OPEN command, which enables it. Each effect command
 * clears MC_Sync on the shared NavigationViewModel, points CurPage at that effect's view, and
 * turns off IsNaviEnabled while the editor is open. SUB_CLOSE finds the open view from CurPage,
 * sends CLOSE to the shared view model of that effect, and turns navigation back on.
 * SUB_CLOSE_OVER then clears CurPage, so the sub-frame is emptied by a separate command.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Xml.Schema;


namespace RenraDex.Keyboard.SK75
{
    public class MixCircleViewModel : ViewModelBase
    {
        /// <summary>
        /// Built on first read of Instance. The setter can swap or null it, and the next read then
        /// creates a new one.
        /// </summary>
        private static MixCircleViewModel _Instance = null;
        public static MixCircleViewModel Instance { get { if (_Instance == null) { _Instance = new MixCircleViewModel(); } return _Instance; } set { _Instance = value; } }
	
        // Page commands and effect-page addresses by index: 2 closes an effect page, 8 opens this page.
        private static readonly string[] strIndex =
        {
            null, null, "CLOSE", null,
            "Keyboard/SK75/MixCircle_ApmStreamView.xaml", "Keyboard/SK75/MixCircle_StreamView.xaml",
            "Keyboard/SK75/MixCircle_GradientView.xaml", "Keyboard/SK75/MixCircle_StarView.xaml", "OPEN",
            "Keyboard/SK75/MixCircle_NormallyView.xaml", "Keyboard/SK75/MixCircle_BreathView.xaml",
            "Keyboard/SK75/MixCircle_ApmGradientView.xaml", "Keyboard/SK75/MixCircle_BlinkView.xaml",
            "Keyboard/SK75/MixCircle_ApmReptileView.xaml", "Keyboard/SK75/MixCircle_TimerView.xaml",
            "Keyboard/SK75/MixCircle_BumpView.xaml", "Keyboard/SK75/MixCircle_LazerView.xaml",
            "Keyboard/SK75/MixCircle_HorseView.xaml",
        };

        public override void LoadedCmd_Execute(object parameter)
        {
            // strIndex[8] is "OPEN", so loading goes through the normal command path and ends in
            // the OPEN case.
            this.PageCmd.Execute(strIndex[8]);
        }

        /// <summary>
        /// Always true, so no page command is ever blocked, including the OPEN sent while loading.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "mc_star" selects MC_STAR. A null, a non-string or a name
            // outside MixCirclePageCmd throws before the switch.
            MixCirclePageCmd item = (MixCirclePageCmd)Enum.Parse(typeof(MixCirclePageCmd), (string)parameter, true);

            switch (item)
            {

                case MixCirclePageCmd.OPEN:
                    this.IsEnabled = true;
                    break;
                // Every effect case does the same three steps with its own strIndex slot. The
                // slots do not follow the case order, and slot 8 is skipped because it holds
                // "OPEN", so MC_STAR uses 7 and MC_NORMALLY uses 9.
                case MixCirclePageCmd.MC_APM_STREAM:
                    // Sync is cleared before the page changes, so the navigation side sees it off
                    // for as long as an editor is open.
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(strIndex[4], UriKind.Relative);
                    // This flag is what later lets SUB_CLOSE act. Opening a second effect while
                    // one is open only replaces CurPage.
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STREAM:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(strIndex[5], UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(strIndex[6], UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STAR:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(strIndex[7], UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_NORMALLY:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(strIndex[9], UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BREATH:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(strIndex[10], UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(strIndex[11], UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BLINK:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(strIndex[12], UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_REPTILE:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(strIndex[13], UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_TIMER:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(strIndex[14], UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BUMP:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(strIndex[15], UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_LAZER:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(strIndex[16], UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_HORSE:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(strIndex[17], UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.SUB_CLOSE:
                    // The guard only lets SUB_CLOSE run while an editor page is open. A second
                    // SUB_CLOSE does nothing, because the first one sets IsNaviEnabled back to
                    // true.
                    if (CurPage != null && IsNaviEnabled == false)
                    {
                        // For a relative Uri, ToString returns the original text, so these
                        // literals must match the strIndex entries exactly. A page that matches
                        // none of them is not sent CLOSE, but navigation is still turned back on
                        // below.
                        switch (CurPage.ToString())
                        {
                            case "Keyboard/SK75/MixCircle_ApmStreamView.xaml":
                                // strIndex[2] is "CLOSE", so the effect's own view model handles
                                // its close; this page does not tear anything down itself.
                                MC_ApmStreamViewModel.Instance.PageCmd.Execute(strIndex[2]);
                                break;
                            case "Keyboard/SK75/MixCircle_StreamView.xaml":
                                MC_StreamViewModel.Instance.PageCmd.Execute(strIndex[2]);
                                break;
                            case "Keyboard/SK75/MixCircle_GradientView.xaml":
                                MC_GradientViewModel.Instance.PageCmd.Execute(strIndex[2]);
                                break;
                            case "Keyboard/SK75/MixCircle_StarView.xaml":
                                MC_StarViewModel.Instance.PageCmd.Execute(strIndex[2]);
                                break;
                            case "Keyboard/SK75/MixCircle_BreathView.xaml":
                                MC_BreathViewModel.Instance.PageCmd.Execute(strIndex[2]);
                                break;
                            case "Keyboard/SK75/MixCircle_ApmGradientView.xaml":
                                MC_ApmGradientViewModel.Instance.PageCmd.Execute(strIndex[2]);
                                break;
                            case "Keyboard/SK75/MixCircle_NormallyView.xaml":
                                MC_NormallyViewModel.Instance.PageCmd.Execute(strIndex[2]);
                                break;
                            case "Keyboard/SK75/MixCircle_BlinkView.xaml":
                                MC_BlinkViewModel.Instance.PageCmd.Execute(strIndex[2]);
                                break;
                            case "Keyboard/SK75/MixCircle_ApmReptileView.xaml":
                                MC_ApmReptileViewModel.Instance.PageCmd.Execute(strIndex[2]);
                                break;
                            case "Keyboard/SK75/MixCircle_TimerView.xaml":
                                MC_TimerViewModel.Instance.PageCmd.Execute(strIndex[2]);
                                break;
                            case "Keyboard/SK75/MixCircle_BumpView.xaml":
                                MC_BumpViewModel.Instance.PageCmd.Execute(strIndex[2]);
                                break;
                            case "Keyboard/SK75/MixCircle_LazerView.xaml":
                                MC_LazerViewModel.Instance.PageCmd.Execute(strIndex[2]);
                                break;
                            case "Keyboard/SK75/MixCircle_HorseView.xaml":
                                MC_HorseViewModel.Instance.PageCmd.Execute(strIndex[2]);
                                break;
                            default:
                                break;
                        }
                        // CurPage is still set at this point. Only SUB_CLOSE_OVER empties it.
                        this.IsNaviEnabled = true;
                    }
                    break;

                case MixCirclePageCmd.SUB_CLOSE_OVER:
                    // Clears the sub-frame without touching IsNaviEnabled or MC_Sync.
                    this.CurPage = null;
                    break;

                default:
                    break;
            }

        }

        /// <summary>
        /// Starts true, so SUB_CLOSE is ignored until an effect command has opened a page.
        /// </summary>
        private bool _IsNaviEnabled = true;

        public bool IsNaviEnabled
        {
            get { return _IsNaviEnabled; }
            // Raises a change notice on every set, even if the value is the same, so anything
            // bound to it updates.
            set { _IsNaviEnabled = value; RaisePropertyChanged("IsNaviEnabled"); }
        }


    }
}
