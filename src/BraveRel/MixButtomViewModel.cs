/*
 * Hosts the MB_ sub-pages. Each MB_ command points CurPage at a relative XAML Uri and turns
 * IsNaviEnabled off. SUB_CLOSE sends SUB_EXIT_BACK to the matching sub view model and turns
 * navigation back on, and SUB_CLOSE_OVER finally clears CurPage. Closing is thus two steps, and
 * CurPage stays set between them, while unloading the view runs SUB_CLOSE itself and then drops
 * CurPage.
 */
using System;
using System.Windows.Input;

namespace RenraDex.Keyboard.BraveRel
{
    public class MixButtomViewModel : Helpers.ViewModelBase
    {
        #region 循环绑定
        private static MixButtomViewModel _instance;
        public static MixButtomViewModel Instance
        {
            get { return _instance ?? (_instance = new MixButtomViewModel()); }
            set { _instance = value; }
        }
        #endregion



        #region Page命令相关
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(PageCommand.CPage_Default);
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Runs SUB_CLOSE before clearing CurPage, because SUB_CLOSE picks the sub view model
            // from CurPage and would do nothing once it is null.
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
            // The parameter must be a string naming a MixButtomPageCmd member, matched ignoring
            // case; otherwise the cast or Enum.Parse throws.
            MixButtomPageCmd cmd = (MixButtomPageCmd)Enum.Parse(typeof(MixButtomPageCmd), (string)parameter, true);
            switch (cmd)
            {
                // Members without a case below are parsed and then ignored.
                default:
                    break;
                case MixButtomPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case MixButtomPageCmd.MB_EQ:
                    // Opening a sub-page locks navigation until SUB_CLOSE; choosing another MB_
                    // page while one is open just replaces CurPage without sending SUB_EXIT_BACK
                    // to the first.
                    CurPage = new Uri("Views/BRAVEREL/MB_EQ.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_BREATH:
                    CurPage = new Uri("Views/BRAVEREL/MB_BREATH.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_NORMALLY:
                    CurPage = new Uri("Views/BRAVEREL/MB_NORMALLY.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_ROLL:
                    CurPage = new Uri("Views/BRAVEREL/MB_ROLL.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_RIPPLE:
                    CurPage = new Uri("Views/BRAVEREL/MB_RIPPLE.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_GRADIENT:
                    CurPage = new Uri("Views/BRAVEREL/MB_GRADIENT.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STREAM:
                    CurPage = new Uri("Views/BRAVEREL/MB_STREAM.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STAR:
                    CurPage = new Uri("Views/BRAVEREL/MB_STAR.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.SUB_CLOSE:
                    // Acts only while a sub-page is open and navigation is locked, so a repeated
                    // SUB_CLOSE does nothing once IsNaviEnabled is back to true.
                    if (CurPage != null && !IsNaviEnabled)
                    {
                        // A relative Uri's ToString returns the string it was built from, so these
                        // cases must match the paths set above exactly, including letter case; an
                        // unmatched path sends nothing but still unlocks navigation.
                        switch (CurPage.ToString())
                        {
                            case "Views/BRAVEREL/MB_EQ.xaml":
                                MB_EqViewModel.Instance.PageCmd.Execute(PageCommand.SUB_EXIT_BACK);
                                break;
                            case "Views/BRAVEREL/MB_BREATH.xaml":
                                MB_BreathViewModel.Instance.PageCmd.Execute(PageCommand.SUB_EXIT_BACK);
                                break;
                            case "Views/BRAVEREL/MB_GRADIENT.xaml":
                                MB_GradientViewModel.Instance.PageCmd.Execute(PageCommand.SUB_EXIT_BACK);
                                break;
                            case "Views/BRAVEREL/MB_NORMALLY.xaml":
                                MB_NormallyViewModel.Instance.PageCmd.Execute(PageCommand.SUB_EXIT_BACK);
                                break;
                            case "Views/BRAVEREL/MB_STREAM.xaml":
                                MB_StreamViewModel.Instance.PageCmd.Execute(PageCommand.SUB_EXIT_BACK);
                                break;
                            case "Views/BRAVEREL/MB_STAR.xaml":
                                MB_StarViewModel.Instance.PageCmd.Execute(PageCommand.SUB_EXIT_BACK);
                                break;
                            case "Views/BRAVEREL/MB_ROLL.xaml":
                                MB_RollViewModel.Instance.PageCmd.Execute(PageCommand.SUB_EXIT_BACK);
                                break;
                            case "Views/BRAVEREL/MB_RIPPLE.xaml":
                                MB_RippleViewModel.Instance.PageCmd.Execute(PageCommand.SUB_EXIT_BACK);
                                break;
                        }
                        IsNaviEnabled = true;
                    }
                    break;
                // CurPage is cleared only here or on unload, so the sub-page stays set after
                // SUB_CLOSE until this command arrives.
                case MixButtomPageCmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    break;
            }
        }
        #endregion

        #region 绑定属性
        /// <summary>
        /// Starts true so navigation is allowed before any sub-page opens; the setter raises a
        /// change notification even when the value is unchanged.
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
        /// Starts true, and the setter notifies on every assignment.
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
        #endregion
    }
}
