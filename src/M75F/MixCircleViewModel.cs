/*
 * Switches the MixCircle view between a set of editor pages and keeps navigation locked while one
 * is open. PageCmd turns a command string into MixCirclePageCmd: each open case clears
 * NavigationViewModel.MC_Sync, points CurPage at a relative page URI and sets IsNaviEnabled false.
 * SUB_CLOSE looks up the page's own view model by that URI text, sends it CLOSE and unlocks
 * navigation; SUB_CLOSE_OVER then clears CurPage. CurPage and IsNaviEnabled are the state shared
 * between these steps, and SUB_CLOSE reads both. Every page view model is reached through its own
 * Instance singleton, so CLOSE goes to whichever instance is current at that moment.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.M75F
{
    public class MixCircleViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance; null until the first read.
        /// </summary>
        private static MixCircleViewModel _instance;
        /// <summary>
        /// Built on first read and replaceable through the setter; a read after setting null builds
        /// a fresh instance.
        /// </summary>
        public static MixCircleViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MixCircleViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        /// <summary>
        /// Loading sends "OPEN" through the command, which only sets IsEnabled; CurPage and
        /// IsNaviEnabled keep whatever values they had.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Every command is accepted here; an unknown name fails later, in Enum.Parse inside
        /// PageCmd_Execute, with ArgumentException.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Case is ignored, so "mc_star" selects MC_STAR; the parameter must be a string or the
            // cast throws.
            MixCirclePageCmd cmd = (MixCirclePageCmd)Enum.Parse(typeof(MixCirclePageCmd), (string)parameter, true);
            switch (cmd)
            {
                // Only enables the view; the current page and the navigation lock are left as they
                // are.
                case MixCirclePageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case MixCirclePageCmd.MC_APM_STREAM:
                    {
                        // Every open case repeats the same three steps: clear MC_Sync on the
                        // shared navigation view model, set CurPage, lock navigation. A new case
                        // must do all three, and its path must also be added to the SUB_CLOSE
                        // switch or that editor gets no CLOSE.
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("Keyboard/M75F/MixCircle/APM_Stream.xaml", UriKind.Relative);
                        // False marks an editor as open; SUB_CLOSE checks this before sending
                        // CLOSE.
                        this.IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_STREAM:
                    {
                        // The interpolated string has no placeholders, so the path is fixed text
                        // just like the APM_Stream case.
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri($"Keyboard/M75F/MixCircle/MC_Stream.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_GRADIENT:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri($"Keyboard/M75F/MixCircle/MC_Gradient.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_STAR:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri($"Keyboard/M75F/MixCircle/MC_Star.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_NORMALLY:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri($"Keyboard/M75F/MixCircle/MC_Normally.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_BREATH:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri($"Keyboard/M75F/MixCircle/MC_Breath.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_APM_GRADIENT:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri($"Keyboard/M75F/MixCircle/APM_Gradient.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_BLINK:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri($"Keyboard/M75F/MixCircle/MC_Blink.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_APM_REPTILE:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri($"Keyboard/M75F/MixCircle/APM_Reptile.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                        break;
                    }
                // The timer page sits outside the MixCircle folder, and the Bump, Lazer and Horse
                // pages below use a shorter MixCircle/ prefix; the SUB_CLOSE switch lists each
                // with the same text.
                case MixCirclePageCmd.MC_TIMER:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri($"ExtraFunc/MacroGames/TimerShow.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_BUMP:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri($"MixCircle/Bump.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_LAZER:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri($"MixCircle/Lazer.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_HORSE:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri($"MixCircle/Horse.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                        break;
                    }
                // Opening a second editor while one is open only replaces CurPage, so a later
                // SUB_CLOSE reaches only the view model of the page opened last: after MC_STAR
                // then MC_BLINK, CLOSE goes to MC_BlinkViewModel.
                case MixCirclePageCmd.SUB_CLOSE:
                    // Closes only while a sub-page is open: the open cases always pair a non-null
                    // CurPage with IsNaviEnabled false, and this branch sets it back to true, so a
                    // second SUB_CLOSE sends no further CLOSE.
                    if (CurPage != null&& !this.IsNaviEnabled)
                    {
                        // The match is on the exact relative path text set by the open cases, so a
                        // path changed in one place and not the other sends no CLOSE, and the close
                        // still goes through.
                        switch(CurPage.ToString())
                        {
                            // A relative Uri gives back its original text from ToString, so this
                            // case matches the string set by MC_APM_STREAM unchanged.
                            case "Keyboard/M75F/MixCircle/APM_Stream.xaml":
                                {
                                    MC_ApmStreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                }
                            case "Keyboard/M75F/MixCircle/MC_Stream.xaml":
                                {
                                    MC_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                }
                            case "Keyboard/M75F/MixCircle/MC_Gradient.xaml":
                                {
                                    MC_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                }
                            case "Keyboard/M75F/MixCircle/MC_Star.xaml":
                                {
                                    MC_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                }
                            case "Keyboard/M75F/MixCircle/MC_Breath.xaml":
                                {
                                    MC_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                }
                            case "Keyboard/M75F/MixCircle/APM_Gradient.xaml":
                                {
                                    MC_ApmGradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                }
                            case "Keyboard/M75F/MixCircle/MC_Normally.xaml":
                                {
                                    MC_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                }
                            case "Keyboard/M75F/MixCircle/MC_Blink.xaml":
                                {
                                    MC_BlinkViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                }
                            case "Keyboard/M75F/MixCircle/APM_Reptile.xaml":
                                {
                                    MC_ApmReptileViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                }
                            // The timer page's CLOSE goes to MC_TimerViewModel; the page path
                            // alone decides which singleton is told.
                            case "ExtraFunc/MacroGames/TimerShow.xaml":
                                {
                                    MC_TimerViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                }
                            case "MixCircle/Bump.xaml":
                                {
                                    MC_BumpViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                }
                            case "MixCircle/Lazer.xaml":
                                {
                                    MC_LazerViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                }
                            case "MixCircle/Horse.xaml":
                                {
                                    MC_HorseViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                }
                        }
                        // Set after the CLOSE call so the editor closes while navigation is still
                        // locked.
                        this.IsNaviEnabled = true;
                    }
                    // Also reached when navigation is already unlocked or no page is set, and then
                    // nothing happens.
                    break;
                // Clears CurPage without sending CLOSE or touching IsNaviEnabled; after it the
                // null check in SUB_CLOSE fails, so further SUB_CLOSE commands do nothing until an
                // open case sets a page again.
                case MixCirclePageCmd.SUB_CLOSE_OVER:
                    {
                        CurPage = null;
                        break;
                    }
            }

        }
        /// <summary>
        /// Starts true, matching a fresh instance with no CurPage; the setter raises the
        /// IsNaviEnabled change notification on each assignment, even when the value is unchanged.
        /// </summary>
        private bool _IsNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get { return _IsNaviEnabled; }
            set { _IsNaviEnabled = value; RaisePropertyChanged("IsNaviEnabled"); }
        }
    }
}
