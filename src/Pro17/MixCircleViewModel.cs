/*
 * Navigation hub for the MixCircle lighting pages. Each mode command clears the shared MC_Sync
 * flag, points CurPage at that mode's page and disables navigation. SUB_CLOSE maps the current
 * page back to its view model, sends it "close" and re-enables navigation, and SUB_CLOSE_OVER then
 * drops CurPage. The page URI strings appear twice, once when opening and once in the SUB_CLOSE
 * switch, and the two sets must match exactly.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.Pro17
{
    public class MixCircleViewModel : ViewModelBase
    {
        static private MixCircleViewModel _Instance;
        static public MixCircleViewModel Instance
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


        public override void LoadedCmd_Execute(object parameter)
        {
            // The lower-case "open" works because PageCmd_Execute parses with ignoreCase.
            PageCmd.Execute("open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }



        public override void PageCmd_Execute(object parameter)
        {
            MixCirclePageCmd _cmd = (MixCirclePageCmd)Enum.Parse(typeof(MixCirclePageCmd), (string)parameter, true);
            switch (_cmd)
            {
                // OPEN here only sets IsEnabled. Unlike the mode pages, this view model starts no
                // page thread.
                case MixCirclePageCmd.OPEN:
                    IsEnabled = true;
                    break;
                // MC_APM_STREAM opens MC_Stream.xaml, while MC_STREAM below opens
                // MC_MusicStream.xaml. SUB_CLOSE keeps the same pairing, closing
                // MC_ApmStreamViewModel for the first and MC_StreamViewModel for the second.
                case MixCirclePageCmd.MC_APM_STREAM:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/Pro17/MC_Stream.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STREAM:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/Pro17/MC_MusicStream.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/Pro17/MC_Gradient.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STAR:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/Pro17/MC_Star.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_NORMALLY:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/Pro17/MC_Normally.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BREATH:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/Pro17/MC_Breath.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/Pro17/MC_ApmGradient.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BLINK:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/Pro17/MC_Blink.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_REPTILE:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Keyboard/Pro17/MC_ApmReptile.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixCirclePageCmd.SUB_CLOSE:
                    // IsNaviEnabled is false only while a mode page is open, so a second
                    // SUB_CLOSE, or one with no page shown, does nothing.
                    if (CurPage != null && !IsNaviEnabled)
                    {
                        // For a relative Uri, ToString gives back the string it was built from,
                        // which is what lets the literals below match.
                        string _curURi = CurPage.ToString();
                        switch (_curURi)
                        {
                            case "Keyboard/Pro17/MC_Stream.xaml":
                                MC_ApmStreamViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case "Keyboard/Pro17/MC_MusicStream.xaml":
                                MC_StreamViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case "Keyboard/Pro17/MC_Gradient.xaml":
                                MC_GradientViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case "Keyboard/Pro17/MC_Star.xaml":
                                MC_StarViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case "Keyboard/Pro17/MC_Breath.xaml":
                                MC_BreathViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case "Keyboard/Pro17/MC_ApmGradient.xaml":
                                MC_ApmGradientViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case "Keyboard/Pro17/MC_Normally.xaml":
                                MC_NormallyViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case "Keyboard/Pro17/MC_Blink.xaml":
                                MC_BlinkViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case "Keyboard/Pro17/MC_ApmReptile.xaml":
                                MC_ApmReptileViewModel.Instance.PageCmd.Execute("close");
                                break;

                            // A page string with no case here closes nothing, but navigation is
                            // still re-enabled below.
                            default:
                                break;
                        }
                        IsNaviEnabled = true;
                    }
                    break;
                // CurPage survives SUB_CLOSE and is cleared only by this separate command, so the
                // mode page is still set while SUB_CLOSE runs.
                case MixCirclePageCmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// It starts true, so the hub accepts navigation before any mode page has been opened.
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
                // UpdateProp is called on every set, even when the value is unchanged.
                _IsNaviEnabled = value;
                UpdateProp("IsNaviEnabled");
            }
        }
    }
}
