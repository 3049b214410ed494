/*
 * Drives the mixed-button lighting page. Its commands either store a light mode number in
 * NavigationViewModel.Instance.LightMode or show a nested view by setting CurPage to one of nine
 * relative XAML Uris. Opening a nested view clears IsNaviEnabled. SUB_CLOSE maps CurPage back to
 * the matching view model, sends it CLOSE and sets IsNaviEnabled again. CurPage itself is cleared
 * only by SUB_CLOSE_OVER or on unload, so it stays assigned between SUB_CLOSE and that follow-up.
 */
using Helpers;
using System;
using System.Windows;

namespace RenraDex.Keyboard.IFD68
{
    public class MixButtomViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazily created on first read; the setter can replace it.
        /// </summary>
        private static MixButtomViewModel _instance;

        public static MixButtomViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MixButtomViewModel();
                }
                return _instance;
            }
            set { _instance = value; }
        }

        /// <summary>
        /// True while no nested view is open. SUB_CLOSE acts only when this is false, so the flag
        /// also guards against a second close. Each set raises a change notification, even when the
        /// value is unchanged.
        /// </summary>
        private bool _isNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get { return _isNaviEnabled; }
            set
            {
                _isNaviEnabled = value;
                OnPropertyChanged("IsNaviEnabled");
            }
        }


        /// <summary>
        /// Starts true; no command in this class changes it.
        /// </summary>
        private bool _scrollTipVisible = true;
        public bool ScrollTipVisible
        {
            get { return _scrollTipVisible; }
            set
            {
                _scrollTipVisible = value;
                OnPropertyChanged("ScrollTipVisible");
            }
        }

        public MixButtomViewModel() : base() { }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// When a nested view is still assigned, SUB_CLOSE is run first so that its view model gets
        /// CLOSE, and then CurPage is dropped before the base unload runs. With no nested view,
        /// this only calls the base unload.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (CurPage != null)
            {
                PageCmd.Execute("SUB_CLOSE");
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
            // The parse ignores case. An unknown name throws ArgumentException, and enum values
            // with no case below do nothing.
            MixButtomPageCmd e = (MixButtomPageCmd)Enum.Parse(typeof(MixButtomPageCmd), (string)parameter, true);

            switch (e)
            {
                // OPEN only sets IsEnabled; it does not touch LightMode or CurPage.
                case MixButtomPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case MixButtomPageCmd.DC:
                    // DC, DC_PLUS and PWM store 1, 2 and 3 in LightMode and leave the current page
                    // as it is.
                    NavigationViewModel.Instance.LightMode = 1;
                    break;
                case MixButtomPageCmd.DC_PLUS:
                    NavigationViewModel.Instance.LightMode = 2;
                    break;
                case MixButtomPageCmd.PWM:
                    NavigationViewModel.Instance.LightMode = 3;
                    break;
                case MixButtomPageCmd.MB_EQ:
                    // Each MB_ case points CurPage at a nested view and disables navigation. The
                    // string must match its literal in SUB_CLOSE exactly, or that view model will
                    // not receive CLOSE.
                    CurPage = new Uri("Keyboard/IFD68/MixButtomView/MB_EqView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_BREATH:
                    CurPage = new Uri("Keyboard/IFD68/MixButtomView/MB_BreathView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_NORMALLY:
                    CurPage = new Uri("Keyboard/IFD68/MixButtomView/MB_NormallyView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_ROLL:
                    CurPage = new Uri("Keyboard/IFD68/MixButtomView/MB_RollView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_RIPPLE:
                    CurPage = new Uri("Keyboard/IFD68/MixButtomView/MB_RippleView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_GRADIENT:
                    CurPage = new Uri("Keyboard/IFD68/MixButtomView/MB_GradientView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STREAM:
                    CurPage = new Uri("Keyboard/IFD68/MixButtomView/MB_StreamView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_WIND:
                    CurPage = new Uri("Keyboard/IFD68/MixButtomView/MB_WindView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STAR:
                    CurPage = new Uri("Keyboard/IFD68/MixButtomView/MB_StarView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.SUB_CLOSE:
                    // Needs both an assigned page and disabled navigation. After navigation is
                    // restored, repeating SUB_CLOSE does nothing.
                    if (CurPage != null && !IsNaviEnabled)
                    {
                        // For a relative Uri, ToString gives back the original string, so each
                        // case compares against the literal used when the page was opened.
                        switch (CurPage.ToString())
                        {
                            case "Keyboard/IFD68/MixButtomView/MB_EqView.xaml":
                                MB_EqViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/IFD68/MixButtomView/MB_BreathView.xaml":
                                MB_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/IFD68/MixButtomView/MB_GradientView.xaml":
                                MB_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/IFD68/MixButtomView/MB_NormallyView.xaml":
                                MB_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/IFD68/MixButtomView/MB_StreamView.xaml":
                                MB_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/IFD68/MixButtomView/MB_WindView.xaml":
                                MB_WindViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/IFD68/MixButtomView/MB_StarView.xaml":
                                MB_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/IFD68/MixButtomView/MB_RollView.xaml":
                                MB_RollViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/IFD68/MixButtomView/MB_RippleView.xaml":
                                MB_RippleViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                        }
                        // Runs even when no case matched, so navigation is restored for an
                        // unrecognised page too.
                        IsNaviEnabled = true;
                    }
                    break;
                case MixButtomPageCmd.SUB_CLOSE_OVER:
                    // Clears only the page reference. Navigation state and nested view models are
                    // left as they are.
                    CurPage = null;
                    break;
            }
        }
    }
}
