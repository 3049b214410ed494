/*
 * Routes the mix-bottom page to its effect sub-pages. Each MB_ command sets CurPage to a relative
 * XAML address and turns navigation off. SUB_CLOSE maps that address back to the owning view
 * model's singleton, sends it CLOSE and turns navigation on again; SUB_CLOSE_OVER then clears
 * CurPage. Unloading the page runs the same close path.
 */
using System;
using Helpers;

namespace RenraDex.Keyboard.FENVAVO_PRO
{
    public class MixButtomViewModel : ViewModelBase
    {
        private static MixButtomViewModel _instance;
        /// <summary>
        /// Both flags start true; nothing in this class sets ScrollTipVisible.
        /// </summary>
        private bool _isNaviEnabled = true;
        private bool _scrollTipVisible = true;

        #region 单例模式

        public static MixButtomViewModel Instance
        {
            get { return _instance ?? (_instance = new MixButtomViewModel()); }
            set { _instance = value; }
        }

        #endregion

        /// <summary>
        /// Raises the notification on every set, even when the value is unchanged.
        /// </summary>
        public bool IsNaviEnabled
        {
            get { return _isNaviEnabled; }
            set
            {
                _isNaviEnabled = value;
                RaisePropertyChanged("IsNaviEnabled");
            }
        }

        public bool ScrollTipVisible
        {
            get { return _scrollTipVisible; }
            set
            {
                _scrollTipVisible = value;
                RaisePropertyChanged("ScrollTipVisible");
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Dropping CurPage on unload means the next load starts with no sub-page. The sub-page is
        /// closed through SUB_CLOSE first, so navigation is enabled again.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // With no sub-page set, unloading changes nothing.
            if (CurPage != null)
            {
                PageCmd.Execute("SUB_CLOSE");
                CurPage = null;
            }
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Ignores case; an unknown name throws ArgumentException, and a non-string parameter
            // fails the cast.
            var cmd = (MixButtomPageCmd)Enum.Parse(typeof(MixButtomPageCmd), (string)parameter, true);
            switch (cmd)
            {
                // OPEN touches neither CurPage nor IsNaviEnabled, so a sub-page set earlier stays
                // in place.
                case MixButtomPageCmd.OPEN: //打开MixBottom时调用
                    IsEnabled = true;
                    break;

                case MixButtomPageCmd.MB_EQ:
                    CurPage = new Uri("Keyboard/FENVAVO_PRO_Page/MixButtom_EQ.xaml", UriKind.Relative);
                    // Navigation stays off until SUB_CLOSE, the only command here that turns it
                    // back on.
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.MB_BREATH:
                    CurPage = new Uri("Keyboard/FENVAVO_PRO_Page/MixButtom_Breath.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.MB_NORMALLY:
                    CurPage = new Uri("Keyboard/FENVAVO_PRO_Page/MixButtom_Normally.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.MB_ROLL:
                    CurPage = new Uri("Keyboard/FENVAVO_PRO_Page/MixButtom_Roll.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.MB_RIPPLE:
                    CurPage = new Uri("Keyboard/FENVAVO_PRO_Page/MixButtom_Ripple.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.MB_GRADIENT:
                    CurPage = new Uri("Keyboard/FENVAVO_PRO_Page/MixButtom_Gradient.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.MB_STREAM:
                    CurPage = new Uri("Keyboard/FENVAVO_PRO_Page/MixButtom_Stream.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.MB_STAR:
                    CurPage = new Uri("Keyboard/FENVAVO_PRO_Page/MixButtom_Star.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.SUB_CLOSE: //关闭当前子页面
                    // Since the first SUB_CLOSE sets IsNaviEnabled true, a second one in a row
                    // does nothing.
                    if ((CurPage != null) && !IsNaviEnabled)
                    {
                        // Matching uses the text of CurPage, which for these relative URIs is the
                        // string they were built from; a page address added above needs its own
                        // case here, or its view model never gets CLOSE.
                        switch (CurPage.ToString())
                        {
                            case "Keyboard/FENVAVO_PRO_Page/MixButtom_EQ.xaml":
                                MB_EqViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/FENVAVO_PRO_Page/MixButtom_Breath.xaml":
                                MB_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/FENVAVO_PRO_Page/MixButtom_Gradient.xaml":
                                MB_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/FENVAVO_PRO_Page/MixButtom_Normally.xaml":
                                MB_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/FENVAVO_PRO_Page/MixButtom_Stream.xaml":
                                MB_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/FENVAVO_PRO_Page/MixButtom_Star.xaml":
                                MB_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/FENVAVO_PRO_Page/MixButtom_Roll.xaml":
                                MB_RollViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/FENVAVO_PRO_Page/MixButtom_Ripple.xaml":
                                MB_RippleViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                        }
                        // Runs even when no case matched, so navigation comes back for any
                        // address.
                        IsNaviEnabled = true;
                    }
                    break;

                case MixButtomPageCmd.SUB_CLOSE_OVER: //子页面关闭过程结束，主页可安全跳转页面
                    // Kept apart from SUB_CLOSE, so the sub-page stays in CurPage until this
                    // command arrives.
                    CurPage = null;
                    break;
            }
        }
    }
}
