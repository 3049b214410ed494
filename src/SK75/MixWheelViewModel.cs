/*
 * Routes the mix-wheel screen between its light-mode sub-pages. Each MW_* command clears
 * NavigationViewModel.Instance.MW_Sync, points CurPage at that mode's XAML page and turns
 * IsNaviEnabled off. SUB_CLOSE finds the open page from CurPage, sends "close" to that page's view
 * model and turns navigation back on, and SUB_CLOSE_OVER then clears CurPage. Closing a sub-page
 * therefore takes those two commands, in that order. OPEN only enables this page.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    public class MixWheelViewModel
        : ViewModelBase
    {
        static private MixWheelViewModel _Instance;
        /// <summary>
        /// Created on the first read and replaceable through the setter. The sub-page commands
        /// below reach other view models only through their own Instance properties.
        /// </summary>
        static public MixWheelViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MixWheelViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Starts true and is false while a sub-page is open. SUB_CLOSE acts only while it is
        /// false, and the setter raises the change notification on every assignment, even to the
        /// same value.
        /// </summary>
        bool _IsNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get { return _IsNaviEnabled; }
            set
            {
                _IsNaviEnabled = value;
                OnPropertyChanged("IsNaviEnabled");
            }
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Matching ignores case, and an unknown name makes Enum.Parse throw before any page
            // changes.
            MixWheelPageCmd cmd = (MixWheelPageCmd)Enum.Parse(typeof(MixWheelPageCmd), (string)parameter, true);

            switch (cmd)
            {
                // Only enables this page. CurPage and IsNaviEnabled are left as they were.
                case MixWheelPageCmd.OPEN:
                    IsEnabled = true;
                    break;

                case MixWheelPageCmd.MW_STREAM:
                    {
                        // Every sub-page case takes the same three steps: turn MW_Sync off, set
                        // CurPage to a relative page Uri, and turn navigation off. A new mode
                        // needs both a case here and the same path string in SUB_CLOSE.
                        NavigationViewModel.Instance.MW_Sync = false;
                        CurPage = new Uri(@"/Views/Keyboard/SK75/MW_Stream.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixWheelPageCmd.MW_GRADIENT:
                    {
                        NavigationViewModel.Instance.MW_Sync = false;
                        CurPage = new Uri(@"/Views/Keyboard/SK75/MW_Gradient.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixWheelPageCmd.MW_STAR:
                    {
                        NavigationViewModel.Instance.MW_Sync = false;
                        CurPage = new Uri(@"/Views/Keyboard/SK75/MW_Star.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixWheelPageCmd.MW_NORMALLY:
                    {
                        NavigationViewModel.Instance.MW_Sync = false;
                        CurPage = new Uri(@"/Views/Keyboard/SK75/MW_Normally.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixWheelPageCmd.MW_BREATH:
                    {
                        NavigationViewModel.Instance.MW_Sync = false;
                        CurPage = new Uri(@"/Views/Keyboard/SK75/MW_Breath.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixWheelPageCmd.MW_BLINK:
                    {
                        NavigationViewModel.Instance.MW_Sync = false;
                        CurPage = new Uri(@"/Views/Keyboard/SK75/MW_Blink.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixWheelPageCmd.MW_TWINS:
                    {
                        NavigationViewModel.Instance.MW_Sync = false;
                        CurPage = new Uri(@"/Views/Keyboard/SK75/MW_Twins.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixWheelPageCmd.MW_APM_REPTILE:
                    {
                        NavigationViewModel.Instance.MW_Sync = false;
                        CurPage = new Uri(@"/Views/Keyboard/SK75/MW_ApmReptile.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixWheelPageCmd.MW_ROTATE:
                    {
                        NavigationViewModel.Instance.MW_Sync = false;
                        CurPage = new Uri(@"/Views/Keyboard/SK75/MW_Rotate.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixWheelPageCmd.SUB_CLOSE:
                    // Runs only while a sub-page is shown and navigation is off, so a second
                    // SUB_CLOSE after navigation is back on does nothing.
                    if (CurPage != null && !IsNaviEnabled)
                    {
                        //调用各个子页面的关闭函数
                        switch (CurPage.ToString())
                        {
                            // Matches on CurPage.ToString(), which for these relative Uris gives
                            // back the path exactly as it was built. The paths here must match
                            // those set above character for character. Lowercase "close" still
                            // reaches CLOSE in the breath, blink and reptile view models because
                            // their Enum.Parse ignores case.
                            case @"/Views/Keyboard/SK75/MW_Stream.xaml":
                                MW_StreamViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case @"/Views/Keyboard/SK75/MW_Gradient.xaml":
                                MW_GradientViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case @"/Views/Keyboard/SK75/MW_Normally.xaml":
                                MW_NormallyViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case @"/Views/Keyboard/SK75/MW_Star.xaml":
                                MW_StarViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case @"/Views/Keyboard/SK75/MW_Breath.xaml":
                                MW_BreathViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case @"/Views/Keyboard/SK75/MW_Blink.xaml":
                                // For example, after MW_BLINK, CurPage holds the MW_Blink path, so
                                // MW_BlinkViewModel runs CLOSE, calls mre.Reset and disables
                                // itself.
                                MW_BlinkViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case @"/Views/Keyboard/SK75/MW_Twins.xaml":
                                MW_TwinsViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case @"/Views/Keyboard/SK75/MW_ApmReptile.xaml":
                                MW_ApmReptileViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case @"/Views/Keyboard/SK75/MW_Rotate.xaml":
                                MW_RotateViewModel.Instance.PageCmd.Execute("close");
                                break;
                        }
                        // Navigation comes back on even if CurPage matched no case. CurPage itself
                        // stays set until SUB_CLOSE_OVER.
                        IsNaviEnabled = true;
                    }
                    break;
                case MixWheelPageCmd.SUB_CLOSE_OVER:
                    // CurPage is cleared only here, and SUB_CLOSE reads it, so this has to follow
                    // SUB_CLOSE. Afterwards SUB_CLOSE does nothing until a sub-page is chosen
                    // again.
                    CurPage = null;
                    break;
            }
        }
    }
}
