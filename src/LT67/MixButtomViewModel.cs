/*
 * Switches the effect subpage shown inside this view and keeps navigation locked while one is
 * open. Each effect command stores that page's relative XAML path in the inherited CurPage and
 * sets IsNaviEnabled false. SUB_CLOSE reads the path back out of CurPage, sends CLOSE to the
 * matching page view model singleton, and then sets IsNaviEnabled true again. SUB_CLOSE_OVER is
 * the separate step that clears CurPage. OPEN only enables this view model.
 */
using System;

namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// Acts as the parent of the effect pages. It owns the navigation state and forwards close
    /// requests to the page view models, which it reaches through their static Instance properties.
    /// </summary>
    public class MixButtomViewModel : Helpers.ViewModelBase
    {
        private static MixButtomViewModel instance = null;

        /// <summary>
        /// Created on first read; the setter may replace it.
        /// </summary>
        public static MixButtomViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MixButtomViewModel();
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Starts true. Effect-page commands set it false and SUB_CLOSE sets it back, so it also
        /// marks whether a subpage is open.
        /// </summary>
        private bool isNaviEnabled = true;
        /// <summary>
        /// Raises change notification on every set, even when the value is unchanged.
        /// </summary>
        public bool IsNaviEnabled
        {
            get => isNaviEnabled;
            set
            {
                isNaviEnabled = value;
                OnPropertyChanged("IsNaviEnabled");
            }
        }

        /// <summary>
        /// Backed by scrollTipVisible, declared below, which starts true. Like IsNaviEnabled, it
        /// notifies on every set.
        /// </summary>
        public bool ScrollTipVisible
        {
            get => scrollTipVisible;
            set
            {
                scrollTipVisible = value;
                OnPropertyChanged("ScrollTipVisible");
            }
        }
        private bool scrollTipVisible = true;

        /// <summary>
        /// Only runs OPEN, which enables this view model; no effect page is chosen on load.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Clearing CurPage on unload drops the shown effect page, after closing it through
        /// SUB_CLOSE so that IsNaviEnabled is restored.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // With no page shown, there is nothing to close.
            if (CurPage != null)
            {
                // SUB_CLOSE must run before CurPage is cleared, because it picks the view model to
                // close from the CurPage string.
                PageCmd.Execute("SUB_CLOSE");
                CurPage = null;
            }
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Commands arrive as strings, for example from LoadedCmd_Execute and UnloadedCmd_Execute,
        /// and are mapped onto MixButtomPageCmd before dispatch.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A name with no enum member throws ArgumentException, and a
            // parameter that is not a string throws InvalidCastException.
            MixButtomPageCmd action = (MixButtomPageCmd)System.Enum.Parse(typeof(MixButtomPageCmd), (string)parameter, true);

            switch (action)
            {
                case MixButtomPageCmd.OPEN:
                    {
                        // OPEN touches neither CurPage nor IsNaviEnabled.
                        IsEnabled = true;
                        break;
                    }
                case MixButtomPageCmd.MB_EQ:
                    {
                        // Each effect case follows one pattern: point CurPage at the page's
                        // relative XAML path and turn navigation off. A page already shown is not
                        // sent CLOSE here; that only happens through SUB_CLOSE. A new case needs
                        // the same path string added under SUB_CLOSE, or its view model never
                        // receives CLOSE.
                        CurPage = new Uri("View/KB/MB_EQ.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_BREATH:
                    {
                        // Same steps as MB_EQ. The matching close is the MB_BREATH.xaml case under
                        // SUB_CLOSE.
                        CurPage = new Uri("View/KB/MB_BREATH.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_NORMALLY:
                    {
                        CurPage = new Uri("View/KB/MB_NORMALLY.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_ROLL:
                    {
                        CurPage = new Uri("View/KB/MB_ROLL.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_RIPPLE:
                    {
                        CurPage = new Uri("View/KB/MB_RIPPLE.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_GRADIENT:
                    {
                        CurPage = new Uri("View/KB/MB_GRADIENT.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_STREAM:
                    {
                        CurPage = new Uri("View/KB/MB_STREAM.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_WIND:
                    {
                        CurPage = new Uri("View/KB/MB_WIND.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_WAVE:
                    {
                        // MB_WAVE.xaml and MB_WV.xaml are different pages, and each has its own
                        // close case below.
                        CurPage = new Uri("View/KB/MB_WAVE.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_WV:
                    {
                        // MB_WvViewModel closes through the MB_WV.xaml entry below, which resets
                        // its mre and disables it.
                        CurPage = new Uri("View/KB/MB_WV.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_RAIN:
                    {
                        CurPage = new Uri("View/KB/MB_RAIN.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_LADDER:
                    {
                        CurPage = new Uri("View/KB/MB_LADDER.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_STAR:
                    {
                        CurPage = new Uri("View/KB/MB_STAR.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_ASSOCIATE:
                    {
                        CurPage = new Uri("View/KB/MB_ASSOCIATE.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_CROSS:
                    {
                        CurPage = new Uri("View/KB/MB_CROSS.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_MOBA:
                    {
                        CurPage = new Uri("View/KB/MB_MOBA.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_FPS:
                    {
                        CurPage = new Uri("View/KB/MB_FPS.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_ROTATION:
                    {
                        CurPage = new Uri("View/KB/MB_ROTATION.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_BUMP:
                    {
                        CurPage = new Uri("View/KB/MB_BUMP.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_BLINK:
                    {
                        CurPage = new Uri("View/KB/MB_BLINK.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_DONUT:
                    {
                        CurPage = new Uri("View/KB/MB_DONUT.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_LOVE:
                    {
                        CurPage = new Uri("View/KB/MB_LOVE.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_HELIX:
                    {
                        CurPage = new Uri("View/KB/MB_HELIX.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                // Returns to this view by closing the view model of whichever page CurPage holds.
                case MixButtomPageCmd.SUB_CLOSE:
                    {
                        // The IsNaviEnabled check makes a second SUB_CLOSE do nothing. The first
                        // one sets it back to true, so the page view model is not sent CLOSE
                        // twice.
                        if ((CurPage != null) && !IsNaviEnabled)
                        {
                            // A relative Uri gives back the string it was built from, so the cases
                            // below must match the paths used above character for character.
                            string temp = CurPage.ToString();

                            // Each case sends CLOSE to the singleton for the shown page, and all
                            // 23 paths opened above have a matching case here. A path with no case
                            // falls through and still re-enables navigation.
                            switch (temp)
                            {
                                case "View/KB/MB_EQ.xaml":
                                    {
                                        // These cases are in a different order from the opening
                                        // cases; they only have to cover the same path strings.
                                        MB_EqViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "View/KB/MB_BREATH.xaml":
                                    {
                                        MB_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "View/KB/MB_GRADIENT.xaml":
                                    {
                                        MB_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "View/KB/MB_NORMALLY.xaml":
                                    {
                                        MB_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "View/KB/MB_STREAM.xaml":
                                    {
                                        MB_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "View/KB/MB_WIND.xaml":
                                    {
                                        MB_WindViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "View/KB/MB_WAVE.xaml":
                                    {
                                        MB_WaveViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "View/KB/MB_WV.xaml":
                                    {
                                        // For this page, CLOSE resets MB_WvViewModel's mre and
                                        // sets its IsEnabled false, leaving its thread in place.
                                        MB_WvViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "View/KB/MB_RAIN.xaml":
                                    {
                                        MB_RainViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "View/KB/MB_LADDER.xaml":
                                    {
                                        MB_LadderViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "View/KB/MB_STAR.xaml":
                                    {
                                        MB_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "View/KB/MB_ASSOCIATE.xaml":
                                    {
                                        MB_AssociateViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "View/KB/MB_ROLL.xaml":
                                    {
                                        MB_RollViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "View/KB/MB_RIPPLE.xaml":
                                    {
                                        MB_RippleViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "View/KB/MB_CROSS.xaml":
                                    {
                                        MB_CrossViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "View/KB/MB_MOBA.xaml":
                                    {
                                        MB_MobaViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "View/KB/MB_FPS.xaml":
                                    {
                                        MB_FpsViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "View/KB/MB_ROTATION.xaml":
                                    {
                                        MB_RotationViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "View/KB/MB_BUMP.xaml":
                                    {
                                        MB_BumpViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "View/KB/MB_BLINK.xaml":
                                    {
                                        MB_BlinkViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "View/KB/MB_DONUT.xaml":
                                    {
                                        MB_DonutViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "View/KB/MB_LOVE.xaml":
                                    {
                                        MB_LoveViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "View/KB/MB_HELIX.xaml":
                                    {
                                        MB_HelixViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                            }

                            // Navigation comes back only after the page's CLOSE has run, while
                            // CurPage still points at the closed page.
                            IsNaviEnabled = true;
                        }

                        // SUB_CLOSE leaves CurPage set; SUB_CLOSE_OVER clears it in a separate
                        // step.
                        break;
                    }
                case MixButtomPageCmd.SUB_CLOSE_OVER:
                    {
                        // Clears the shown page without sending CLOSE or restoring IsNaviEnabled.
                        // If a page is still open, its view model stays enabled and navigation
                        // stays off.
                        CurPage = null;
                        break;
                    }
            }
        }
    }
}
