/*
 * Drives the screen that picks a light mode and opens one of nine sub-pages, each named by a pack
 * URI placed in CurPage. Opening a sub-page turns IsNaviEnabled off. SUB_CLOSE finds the matching
 * view model by comparing CurPage's string with the same nine URIs, sends it CLOSE, and turns
 * navigation back on. Clearing CurPage is left to SUB_CLOSE_OVER, or to unloading, which runs
 * SUB_CLOSE first. DC, DC_PLUS and PWM only write 1, 2 or 3 into the shared
 * NavigationViewModel.Instance.LightMode.
 */
using System;
using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64SE
{
    public class MixButtomViewModel : Helpers.ViewModelBase
    {
        public MixButtomViewModel(){ }

        private static MixButtomViewModel _Instance = null;
        /// <summary>
        /// Built on first read. The setter replaces the shared instance, and setting null makes the
        /// next read build a new one.
        /// </summary>
        public static MixButtomViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MixButtomViewModel();
                return _Instance;
            }
            set { _Instance = value; }
        }

        #region Properties declaration

        /// <summary>
        /// Starts true, so navigation is enabled until a sub-page is opened.
        /// </summary>
        bool _IsNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get { return _IsNaviEnabled; }
            // The setter always raises change notification, even when the value is the same.
            set { _IsNaviEnabled = value; RaisePropertyChanged("IsNaviEnabled"); }
        }

        bool _ScrollTipVisible = true;
        public bool ScrollTipVisible
        {
            get { return _ScrollTipVisible; }
            // Only stored and announced here. Nothing in this class changes it after the start
            // value.
            set { _ScrollTipVisible = value; RaisePropertyChanged("ScrollTipVisible"); }
        }

        #endregion // Properties declaration

        #region Method declaration

        public override void LoadedCmd_Execute(object parameter)
        {
            // PageThreadCmd.OPEN is parsed by name into MixButtomPageCmd, so both enums need an
            // OPEN member. For this class OPEN only sets IsEnabled.
            PageCmd.Execute(PageThreadCmd.OPEN.ToString());
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // A page left open is closed through SUB_CLOSE, which turns navigation back on, and
            // CurPage is cleared before the base unload runs, so it is not shown again when the
            // screen is loaded.
            if (CurPage != null)
            {
                PageCmd.Execute(MixButtomPageCmd.SUB_CLOSE.ToString());
                CurPage = null;
            }
            base.UnloadedCmd_Execute(parameter);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case is ignored when parsing. An unknown name throws, and a non-string parameter
            // fails the cast.
            MixButtomPageCmd e = (MixButtomPageCmd)Enum.Parse(typeof(MixButtomPageCmd), (string)parameter, true);
            switch (e)
            {
                case MixButtomPageCmd.OPEN: IsEnabled = true; break;
                // LightMode is set on the shared NavigationViewModel: DC gives 1, DC_PLUS gives 2
                // and PWM gives 3.
                case MixButtomPageCmd.DC: NavigationViewModel.Instance.LightMode = 1; break;
                case MixButtomPageCmd.DC_PLUS: NavigationViewModel.Instance.LightMode = 2; break;
                case MixButtomPageCmd.PWM: NavigationViewModel.Instance.LightMode = 3; break;

                // Each sub-page case sets CurPage and disables navigation. It sends no OPEN to the
                // sub-page's view model, so that step has to come from the loaded page.
                case MixButtomPageCmd.MB_EQ:       CurPage = new Uri("/RenraDex;component/Keyboard/GD64SE/Views/MB_EqPage.xaml",       UriKind.Relative); IsNaviEnabled = false; break;
                case MixButtomPageCmd.MB_BREATH:   CurPage = new Uri("/RenraDex;component/Keyboard/GD64SE/Views/MB_BreathPage.xaml",   UriKind.Relative); IsNaviEnabled = false; break;
                case MixButtomPageCmd.MB_NORMALLY: CurPage = new Uri("/RenraDex;component/Keyboard/GD64SE/Views/MB_NormallyPage.xaml", UriKind.Relative); IsNaviEnabled = false; break;
                case MixButtomPageCmd.MB_ROLL:     CurPage = new Uri("/RenraDex;component/Keyboard/GD64SE/Views/MB_RollPage.xaml",     UriKind.Relative); IsNaviEnabled = false; break;
                case MixButtomPageCmd.MB_RIPPLE:   CurPage = new Uri("/RenraDex;component/Keyboard/GD64SE/Views/MB_RipplePage.xaml",   UriKind.Relative); IsNaviEnabled = false; break;
                case MixButtomPageCmd.MB_GRADIENT: CurPage = new Uri("/RenraDex;component/Keyboard/GD64SE/Views/MB_GradientPage.xaml", UriKind.Relative); IsNaviEnabled = false; break;
                case MixButtomPageCmd.MB_STREAM:   CurPage = new Uri("/RenraDex;component/Keyboard/GD64SE/Views/MB_StreamPage.xaml",   UriKind.Relative); IsNaviEnabled = false; break;
                case MixButtomPageCmd.MB_WIND:     CurPage = new Uri("/RenraDex;component/Keyboard/GD64SE/Views/MB_WindPage.xaml",     UriKind.Relative); IsNaviEnabled = false; break;
                case MixButtomPageCmd.MB_STAR:     CurPage = new Uri("/RenraDex;component/Keyboard/GD64SE/Views/MB_StarPage.xaml",     UriKind.Relative); IsNaviEnabled = false; break;


                case MixButtomPageCmd.SUB_CLOSE:
                    // Runs only when a sub-page is set and navigation is still off. Because
                    // CurPage stays set afterwards while IsNaviEnabled turns true, a second
                    // SUB_CLOSE does nothing.
                    if (CurPage != null && !IsNaviEnabled)
                    {
                        // The match uses the text the relative Uri was built from, so each string
                        // here must equal its counterpart above exactly. If it does not, no CLOSE
                        // is sent, but navigation is still turned back on.
                        switch (CurPage.ToString())
                        {
                            case "/RenraDex;component/Keyboard/GD64SE/Views/MB_EqPage.xaml":
                                MB_EqViewModel.Instance.PageCmd.Execute(MB_EqPageCmd.CLOSE.ToString()); break;
                            case "/RenraDex;component/Keyboard/GD64SE/Views/MB_BreathPage.xaml":
                                MB_BreathViewModel.Instance.PageCmd.Execute(MB_BreathPageCmd.CLOSE.ToString()); break;
                            case "/RenraDex;component/Keyboard/GD64SE/Views/MB_GradientPage.xaml":
                                MB_GradientViewModel.Instance.PageCmd.Execute(MB_GradientPageCmd.CLOSE.ToString()); break;
                            case "/RenraDex;component/Keyboard/GD64SE/Views/MB_NormallyPage.xaml":
                                MB_NormallyViewModel.Instance.PageCmd.Execute(MB_NormallyPageCmd.CLOSE.ToString()); break;
                            case "/RenraDex;component/Keyboard/GD64SE/Views/MB_StreamPage.xaml":
                                MB_StreamViewModel.Instance.PageCmd.Execute(MB_StreamPageCmd.CLOSE.ToString()); break;
                            case "/RenraDex;component/Keyboard/GD64SE/Views/MB_WindPage.xaml":
                                MB_WindViewModel.Instance.PageCmd.Execute(MB_WindPageCmd.CLOSE.ToString()); break;
                            case "/RenraDex;component/Keyboard/GD64SE/Views/MB_StarPage.xaml":
                                MB_StarViewModel.Instance.PageCmd.Execute(MB_StarPageCmd.CLOSE.ToString()); break;
                            case "/RenraDex;component/Keyboard/GD64SE/Views/MB_RollPage.xaml":
                                MB_RollViewModel.Instance.PageCmd.Execute(MB_RollPageCmd.CLOSE.ToString()); break;
                            case "/RenraDex;component/Keyboard/GD64SE/Views/MB_RipplePage.xaml":
                                MB_RippleViewModel.Instance.PageCmd.Execute(MB_RipplePageCmd.CLOSE.ToString()); break;
                            
                        }
                        IsNaviEnabled = true;
                    }
                    break;
                case MixButtomPageCmd.SUB_CLOSE_OVER:
                    // Clears the sub-page only. IsNaviEnabled and the sub-page's view model are
                    // left as they are.
                    CurPage = null; break;
            }
        }
        #endregion  //Method declaration
    }
}
