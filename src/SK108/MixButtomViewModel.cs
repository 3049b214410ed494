/*
 * Hosts the key-switch lighting pages by swapping the URI in CurPage and tracking whether top
 * navigation is allowed. An MB_* command shows one sub-page and turns IsNaviEnabled off. SUB_CLOSE
 * finds that sub-page's view model from the CurPage text, sends it CLOSE and turns navigation back
 * on. SUB_CLOSE_OVER finally drops CurPage. DC, DC_PLUS and PWM set NavigationViewModel.LightMode
 * to 1, 2 and 3 without touching the sub-page.
 */
using RenraDex.Helpers;
using System;
using System.Linq.Expressions;
//轴体灯板
namespace RenraDex.Keyboard.SK108
{
    //模式
    /// <summary>
    /// Page host for the key-switch lighting modes. It swaps the embedded sub-page and forwards
    /// close requests to the view model of whichever sub-page is shown.
    /// </summary>
    public class MixButtomViewModel : ViewModelBase
    {
        static MixButtomViewModel _Instance;
        /// <summary>
        /// Lazily created shared instance. Its setter can replace it, and null forces a new one on
        /// the next read.
        /// </summary>
        public static MixButtomViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MixButtomViewModel();
                }
                return _Instance;
            }

            set { _Instance = value; }
        }
        private bool isNaviEnabled = true;
        /// <summary>
        /// Starts true. Sub-page commands set it false, and SUB_CLOSE sets it back only after the
        /// sub-page's CLOSE has run.
        /// </summary>
        public bool IsNaviEnabled
        {
            get { return isNaviEnabled; }
            set
            {
                isNaviEnabled = value;
                // Raised on every assignment, even when the value does not change.
                this.OnPropertyChanged("IsNaviEnabled");
            }
        }

        private bool scrollTipVisible = true;
        /// <summary>
        /// Starts true; nothing in this class changes it.
        /// </summary>
        public bool ScrollTipVisible
        {
            get { return scrollTipVisible; }
            set
            {
                scrollTipVisible = value;
                this.OnPropertyChanged("ScrollTipVisible");
            }
        }

        public MixButtomViewModel()
        {
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // The CurPage reset runs before the base unload logic. SUB_CLOSE first closes the
            // sub-page and enables navigation again.
            if (CurPage != null)
            {
                PageCmd.Execute("SUB_CLOSE");
                CurPage = null;
            }
            base.UnloadedCmd_Execute(parameter);
        }
        //命令行为
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            string type = parameter as string;

            // The command text is parsed case-insensitively into MixButtomPageCmd. A null or
            // unknown name throws.
            MixButtomPageCmd che = (MixButtomPageCmd)Enum.Parse(typeof(MixButtomPageCmd), type, true);

            switch (che)
            {
                // CLOSE does nothing here and leaves CurPage and navigation as they are.
                case MixButtomPageCmd.CLOSE:
                    {
                    }
                    break;
                case MixButtomPageCmd.OPEN:
                    {
                        IsEnabled = true;
                    }
                    break;

                // These three cases only pick a light mode number in NavigationViewModel: DC is 1,
                // DC_PLUS is 2 and PWM is 3.
                case MixButtomPageCmd.DC:
                    NavigationViewModel.Instance.LightMode = 1;
                    break;
                case MixButtomPageCmd.DC_PLUS:
                    NavigationViewModel.Instance.LightMode = 2;
                    break;
                case MixButtomPageCmd.PWM:
                    NavigationViewModel.Instance.LightMode = 3;
                    break;

                case MixButtomPageCmd.MB_EQ:
                    {
                        // Each sub-page case sets the relative URI that SUB_CLOSE later matches by
                        // text and disables navigation. The view for MB_BREATH is
                        // MB_BreatheView.xaml.
                        CurPage = new Uri("YLMF84/MB_EqView.xaml", UriKind.Relative); IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_BREATH:
                    {
                        CurPage = new Uri("YLMF84/MB_BreatheView.xaml", UriKind.Relative); IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_NORMALLY:
                    {
                        CurPage = new Uri("YLMF84/MB_NormallyView.xaml", UriKind.Relative); IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_ROLL:
                    {
                        CurPage = new Uri("YLMF84/MB_RollView.xaml", UriKind.Relative); IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_RIPPLE:
                    {
                        CurPage = new Uri("YLMF84/MB_RippleView.xaml", UriKind.Relative); IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_GRADIENT:
                    {
                        CurPage = new Uri("YLMF84/MB_GradientView.xaml", UriKind.Relative); IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_STREAM:
                    {
                        CurPage = new Uri("YLMF84/MB_StreamView.xaml", UriKind.Relative); IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_WIND:
                    {
                        CurPage = new Uri("YLMF84/MB_WindView.xaml", UriKind.Relative); IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_STAR:
                    {
                        CurPage = new Uri("YLMF84/MB_StarView.xaml", UriKind.Relative); IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.SUB_CLOSE:
                    {
                        // SUB_CLOSE acts only while a sub-page is set and navigation is off. A
                        // second SUB_CLOSE after navigation is back on does nothing.
                        if (CurPage != null && isNaviEnabled == false)
                        {
                            // For a relative Uri, ToString returns the string it was built from,
                            // so the case labels must match the URIs set above character for
                            // character. For example, "YLMF84/MB_BreatheView.xaml" closes
                            // MB_BreathViewModel.
                            switch (CurPage.ToString())
                            {
                                case "YLMF84/MB_EqView.xaml":
                                    {
                                        MB_EqViewModel.Instance.PageCmd.Execute("CLOSE");
                                    }
                                    break;
                                case "YLMF84/MB_BreatheView.xaml":
                                    {
                                        MB_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                    }
                                    break;
                                case "YLMF84/MB_GradientView.xaml":
                                    {
                                        MB_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                    }
                                    break;
                                case "YLMF84/MB_NormallyView.xaml":
                                    {
                                        MB_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                    }
                                    break;
                                case "YLMF84/MB_StreamView.xaml":
                                    {
                                        MB_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                    }
                                    break;
                                case "YLMF84/MB_StarView.xaml":
                                    {
                                        MB_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                    }
                                    break;
                                case "YLMF84/MB_RollView.xaml":
                                    {
                                        MB_RollViewModel.Instance.PageCmd.Execute("CLOSE");
                                    }
                                    break;
                                case "YLMF84/MB_RippleView.xaml":
                                    {
                                        MB_RippleViewModel.Instance.PageCmd.Execute("CLOSE");
                                    }
                                    break;
                                case "YLMF84/MB_WindView.xaml":
                                    {
                                        MB_WindViewModel.Instance.PageCmd.Execute("CLOSE");
                                    }
                                    break;
                            }
                            // Navigation is turned back on even when the URI matches no case, and
                            // then no sub-page receives CLOSE.
                            IsNaviEnabled = true;
                        }
                    }
                    break;
                case MixButtomPageCmd.SUB_CLOSE_OVER:
                    {
                        // Clearing CurPage is kept apart from SUB_CLOSE, which leaves CurPage set
                        // after closing the sub-page's view model.
                        CurPage = null;
                    }
                    break;
            }

        }
    }
}
