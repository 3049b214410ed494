/*
 * Routes the mix-circle page among its nine lighting sub-pages. Each MC_* command clears MC_Sync,
 * points CurPage at that sub-page's relative XAML path and disables navigation. SUB_CLOSE maps the
 * current path back to the matching sub-page view model, sends it CLOSE and re-enables navigation,
 * and SUB_CLOSE_OVER then clears CurPage. Because SUB_CLOSE acts only while CurPage is set and
 * IsNaviEnabled is false, the order these commands need is an MC_* command, then SUB_CLOSE, then
 * SUB_CLOSE_OVER.
 */
using Microsoft.Win32;
using System;
using System.Windows.Input;

namespace RenraDex.Keyboard.IFDNL68
{
    public class MixCircleViewModel : Helpers.ViewModelBase
    {
        private static MixCircleViewModel _instance;

        /// <summary>
        /// Built on first read. Assigning null makes the next read create a new instance.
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
            set => _instance = value;
        }


        #region 页面命令
        /// <summary>
        /// Loading the page goes through the same OPEN path as an explicit command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "mc_star" matches MC_STAR. An unknown name throws
            // ArgumentException, and a non-string parameter fails the cast.
            MixCirclePageCmd eStatus = (MixCirclePageCmd)Enum.Parse(typeof(MixCirclePageCmd), (String)parameter, true);

            switch (eStatus)
            {
                case MixCirclePageCmd.OPEN:
                    {
                        // OPEN only enables this page; it sets no CurPage and opens no sub-page.
                        IsEnabled = true;
                    }
                    break;
                case MixCirclePageCmd.MC_APM_STREAM:
                    {
                        // Each sub-page case clears MC_Sync before swapping CurPage. The
                        // sub-page's view model is not sent OPEN here; only its path is set.
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri(@"/MixCircle/IFDNL68/SubPage/MC_ApmStream.xaml", UriKind.Relative);
                        // Navigation stays disabled until SUB_CLOSE, and this false value is what
                        // allows SUB_CLOSE to act.
                        IsNaviEnabled = false;
                    }
                    break;
                case MixCirclePageCmd.MC_STREAM:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri(@"/MixCircle/IFDNL68/SubPage/MC_Stream.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixCirclePageCmd.MC_GRADIENT:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri(@"/MixCircle/IFDNL68/SubPage/MC_Gradient.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixCirclePageCmd.MC_STAR:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri(@"/MixCircle/IFDNL68/SubPage/MC_Star.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixCirclePageCmd.MC_NORMALLY:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri(@"/MixCircle/IFDNL68/SubPage/MC_Normally.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixCirclePageCmd.MC_BREATH:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri(@"/MixCircle/IFDNL68/SubPage/MC_Breath.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixCirclePageCmd.MC_APM_GRADIENT:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri(@"/MixCircle/IFDNL68/SubPage/MC_ApmGradient.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixCirclePageCmd.MC_BLINK:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri(@"/MixCircle/IFDNL68/SubPage/MC_Blink.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixCirclePageCmd.MC_APM_REPTILE:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri(@"/MixCircle/IFDNL68/SubPage/MC_ApmReptile.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixCirclePageCmd.SUB_CLOSE:
                    {
                        // Both checks must hold. With no sub-page, or with navigation already
                        // re-enabled, SUB_CLOSE does nothing, so a repeated SUB_CLOSE sends no
                        // second CLOSE.
                        if (CurPage != null)
                        {
                            if (IsNaviEnabled == false)
                            {
                                // The ToString of a relative Uri gives back the path as it was
                                // written, so it matches the literals used when CurPage was set. A
                                // path without a case here sends no CLOSE but still re-enables
                                // navigation.
                                switch (CurPage.ToString())
                                {
                                    case "/MixCircle/IFDNL68/SubPage/MC_ApmStream.xaml":
                                        MC_ApmStreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    case "/MixCircle/IFDNL68/SubPage/MC_Stream.xaml":
                                        MC_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    case "/MixCircle/IFDNL68/SubPage/MC_Gradient.xaml":
                                        MC_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    case "/MixCircle/IFDNL68/SubPage/MC_Star.xaml":
                                        MC_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    case "/MixCircle/IFDNL68/SubPage/MC_Breath.xaml":
                                        MC_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    case "/MixCircle/IFDNL68/SubPage/MC_ApmGradient.xaml":
                                        MC_ApmGradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    case "/MixCircle/IFDNL68/SubPage/MC_Normally.xaml":
                                        MC_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    case "/MixCircle/IFDNL68/SubPage/MC_Blink.xaml":
                                        MC_BlinkViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    case "/MixCircle/IFDNL68/SubPage/MC_ApmReptile.xaml":
                                        MC_ApmReptileViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                }

                                // Re-enabled only after CLOSE has been sent. CurPage still names
                                // the closed sub-page until SUB_CLOSE_OVER.
                                IsNaviEnabled = true;
                            }
                        }
                    }
                    break;
                case MixCirclePageCmd.SUB_CLOSE_OVER:
                    {
                        // After this, SUB_CLOSE does nothing until a new sub-page command sets
                        // CurPage again.
                        CurPage = null;
                    }
                    break;
            }
        }
        #endregion

        /// <summary>
        /// The setter raises the notification on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public bool IsNaviEnabled
        {
            get => _IsNaviEnabled;
            set
            {
                _IsNaviEnabled = value;
                // Raises the notification for IsNaviEnabled, so bindings to it are told of the
                // change.
                OnPropertyChanged(nameof(IsNaviEnabled));
            }
        }
        /// <summary>
        /// Starts true, so navigation is enabled before any sub-page is chosen.
        /// </summary>
        private bool _IsNaviEnabled = true;
    }
}
