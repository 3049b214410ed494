/*
 * Singleton view model for a page that chooses a light mode and hosts sub-pages, each a XAML page
 * shown through CurPage. Mode commands set NavigationViewModel.Instance.LightMode directly.
 * Sub-page commands load a page URI and set IsNaviEnabled false. SUB_CLOSE finds the matching
 * sub-page view model from CurPage, sends it CLOSE and re-enables navigation but keeps CurPage.
 * CurPage is cleared only by a later SUB_CLOSE_OVER or by unloading.
 */
using System;

namespace RenraDex.Keyboard.GD64S
{
    public class MixButtomViewModel : Helpers.ViewModelBase
    {
        private static MixButtomViewModel mixButtomViewModel;
        /// <summary>
        /// The constructor is public, so instances can also be made outside Instance; Instance
        /// returns only the one it created or was given.
        /// </summary>
        public MixButtomViewModel()
        {
        }
        /// <summary>
        /// The instance is created lazily on the first read, and the setter can replace it.
        /// </summary>
        public static MixButtomViewModel Instance
        {
            get
            {
                if (mixButtomViewModel == null)
                {
                    mixButtomViewModel = new MixButtomViewModel();
                }
                return mixButtomViewModel;
            }
            set
            {
                mixButtomViewModel = value;
            }
        }

        /// <summary>
        /// Starts true and is set false whenever a sub-page is loaded. SUB_CLOSE and unloading set
        /// it back to true.
        /// </summary>
        private bool isNaviEnabled = true;
        public bool IsNaviEnabled {
            get {
                return isNaviEnabled;
            }
            set {
                // Change notification is raised on every assignment, even when the value is
                // unchanged.
                isNaviEnabled = value;
                OnPropertyChanged("IsNaviEnabled");
            }
        }

        /// <summary>
        /// Starts true. This view model never changes it; it only stores the value and raises
        /// change notification.
        /// </summary>
        private bool scrollTipVisible = true;
        public bool ScrollTipVisible {
            get
            {
                return scrollTipVisible;
            }
            set
            {
                scrollTipVisible = value;
                OnPropertyChanged("ScrollTipVisible");
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute((object)Enum.GetName(typeof(MixButtomPageCmd), MixButtomPageCmd.OPEN));
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Unloading drops any sub-page and restores navigation before the base unload logic
            // runs. A sub-page view model left open is not sent CLOSE here.
            if (CurPage != null)
            {
                CurPage = null;
            }
            IsNaviEnabled = true;
            base.UnloadedCmd_Execute(parameter);
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MixButtomPageCmd, matched ignoring case.
            // Other types throw InvalidCastException and unknown names throw ArgumentException.
            switch ((MixButtomPageCmd)System.Enum.Parse(typeof(MixButtomPageCmd), (string)parameter, true))
            {
                case MixButtomPageCmd.OPEN:
                    {
                        // OPEN only enables the page. Unlike the mode pages, no page thread is
                        // started here.
                        IsEnabled = true;
                        break;
                    }
                case MixButtomPageCmd.DC:
                    {
                        // DC, DC_PLUS and PWM map to LightMode values 1, 2 and 3 respectively.
                        NavigationViewModel.Instance.LightMode = 1;
                        break;
                    }
                case MixButtomPageCmd.DC_PLUS:
                    {
                        NavigationViewModel.Instance.LightMode = 2;
                        break;
                    }
                case MixButtomPageCmd.PWM:
                    {
                        NavigationViewModel.Instance.LightMode = 3;
                        break;
                    }
                case MixButtomPageCmd.MB_EQ:
                    {
                        // Each sub-page command below follows the same pattern: it points CurPage
                        // at a relative XAML URI and disables navigation. The URI text must match
                        // the strings tested under SUB_CLOSE, or that sub-page's view model never
                        // receives CLOSE.
                        CurPage = new Uri("RenraDex/Keyboard/GD64S/MixButtomEqPage.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_BREATH:
                    {
                        CurPage = new Uri("RenraDex/Keyboard/GD64S/MixButtomBreathPage.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_NORMALLY:
                    {
                        CurPage = new Uri("RenraDex/Keyboard/GD64S/MixButtomNormallyPage.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_ROLL:
                    {
                        CurPage = new Uri("RenraDex/Keyboard/GD64S/MixButtomRollPage.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_RIPPLE:
                    {
                        CurPage = new Uri("RenraDex/Keyboard/GD64S/MixButtomRipplePage.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_GRADIENT:
                    {
                        CurPage = new Uri("RenraDex/Keyboard/GD64S/MixButtomGradientPage.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_STREAM:
                    {
                        CurPage = new Uri("RenraDex/Keyboard/GD64S/MixButtomStreamPage.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_WIND:
                    {
                        CurPage = new Uri("RenraDex/Keyboard/GD64S/MixButtomWindPage.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_STAR:
                    {
                        CurPage = new Uri("RenraDex/Keyboard/GD64S/MixButtomStarPage.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.SUB_CLOSE:
                    {
                        // Acts only while a sub-page is shown with navigation disabled. A second
                        // SUB_CLOSE after navigation is restored does nothing.
                        if (CurPage != null && IsNaviEnabled == false)
                        {
                            // For a relative Uri, ToString returns the original string, so the
                            // cases compare exactly against the strings used to build CurPage.
                            switch (CurPage.ToString())
                            {
                                case "RenraDex/Keyboard/GD64S/MixButtomEqPage.xaml":
                                    {
                                        // Passes the name of MixButtomSubPageCmd.CLOSE as a
                                        // string, the same string form PageCmd_Execute in this
                                        // class expects.
                                        MB_EqViewModel.Instance.PageCmd.Execute((object)Enum.GetName(typeof(MixButtomSubPageCmd), MixButtomSubPageCmd.CLOSE));
                                        break;
                                    }
                                case "RenraDex/Keyboard/GD64S/MixButtomBreathPage.xaml":
                                    {
                                        MB_BreathViewModel.Instance.PageCmd.Execute((object)Enum.GetName(typeof(MixButtomSubPageCmd), MixButtomSubPageCmd.CLOSE));
                                        break;
                                    }
                                case "RenraDex/Keyboard/GD64S/MixButtomGradientPage.xaml":
                                    {
                                        MB_GradientViewModel.Instance.PageCmd.Execute((object)Enum.GetName(typeof(MixButtomSubPageCmd), MixButtomSubPageCmd.CLOSE));
                                        break;
                                    }
                                case "RenraDex/Keyboard/GD64S/MixButtomNormallyPage.xaml":
                                    {
                                        MB_NormallyViewModel.Instance.PageCmd.Execute((object)Enum.GetName(typeof(MixButtomSubPageCmd), MixButtomSubPageCmd.CLOSE));
                                        break;
                                    }
                                case "RenraDex/Keyboard/GD64S/MixButtomStreamPage.xaml":
                                    {
                                        MB_StreamViewModel.Instance.PageCmd.Execute((object)Enum.GetName(typeof(MixButtomSubPageCmd), MixButtomSubPageCmd.CLOSE));
                                        break;
                                    }
                                case "RenraDex/Keyboard/GD64S/MixButtomWindPage.xaml":
                                    {
                                        MB_WindViewModel.Instance.PageCmd.Execute((object)Enum.GetName(typeof(MixButtomSubPageCmd), MixButtomSubPageCmd.CLOSE));
                                        break;
                                    }
                                case "RenraDex/Keyboard/GD64S/MixButtomStarPage.xaml":
                                    {
                                        MB_StarViewModel.Instance.PageCmd.Execute((object)Enum.GetName(typeof(MixButtomSubPageCmd), MixButtomSubPageCmd.CLOSE));
                                        break;
                                    }
                                case "RenraDex/Keyboard/GD64S/MixButtomRollPage.xaml":
                                    {
                                        MB_RollViewModel.Instance.PageCmd.Execute((object)Enum.GetName(typeof(MixButtomSubPageCmd), MixButtomSubPageCmd.CLOSE));
                                        break;
                                    }
                                case "RenraDex/Keyboard/GD64S/MixButtomRipplePage.xaml":
                                    {
                                        MB_RippleViewModel.Instance.PageCmd.Execute((object)Enum.GetName(typeof(MixButtomSubPageCmd), MixButtomSubPageCmd.CLOSE));
                                        break;
                                    }
                            }
                            // Navigation is restored even when CurPage matches none of the cases,
                            // so no sub-page view model is closed in that case.
                            IsNaviEnabled = true;
                        }
                        break;
                    }
                case MixButtomPageCmd.SUB_CLOSE_OVER:
                    {
                        // Clearing CurPage is a separate step from SUB_CLOSE, so the sub-page
                        // stays loaded until SUB_CLOSE_OVER is issued.
                        CurPage = null;
                        break;
                    }
            }
        }
    }
}
