/*
 * Hosts the MixButtom sub-pages and controls navigation while one is shown. Each MB_* command
 * points CurPage at a relative XAML Uri and turns IsNaviEnabled off. SUB_CLOSE sends CLOSE to the
 * view model of the sub-page CurPage names, then turns navigation back on. SUB_CLOSE does not
 * clear CurPage; SUB_CLOSE_OVER does, and so does unloading, which runs SUB_CLOSE first.
 */
using System;
using System.Windows.Controls;

namespace RenraDex.Keyboard.Pro17
{
    public class MixButtomViewModel : Helpers.ViewModelBase
    {
        private static MixButtomViewModel instance = null;
        /// <summary>
        /// Created on first get. The setter can replace the shared instance.
        /// </summary>
        public static MixButtomViewModel Instance //单列
        {
            get
            {
                if (instance == null) { instance = new MixButtomViewModel(); }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// True while no sub-page is shown. The MB_* commands set it false, and SUB_CLOSE or
        /// unloading sets it back to true.
        /// </summary>
        private bool isNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get { return isNaviEnabled; }
            set
            {
                // PropertyChanged is raised on every set, even when the value is unchanged.
                isNaviEnabled = value;
                RaisePropertyChanged("IsNaviEnabled");
            }
        }

        private bool scrollTipVisible = true;
        public bool ScrollTipVisible
        {
            get { return scrollTipVisible; }
            set
            {
                // Stored and announced to bindings on every set, the same way as IsNaviEnabled.
                scrollTipVisible = value;
                RaisePropertyChanged("ScrollTipVisible");
            }
        }

        #region 构造函数
        public MixButtomViewModel()
        {

        }
        #endregion 构造函数

        //-----------------------------------------------------------------------------
        #region 事件响应
        #region Load卸载
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // SUB_CLOSE has to run while CurPage still names the sub-page, because it picks the
            // view model to close from that value. CurPage is cleared only afterwards.
            if (CurPage != null)
            {
                PageCmd.Execute("SUB_CLOSE");
                CurPage = null;
            }
            // Forced to true even when no sub-page was open, so navigation ends up enabled
            // whichever branch ran above.
            IsNaviEnabled = true;

            base.UnloadedCmd_Execute(parameter);
        }
        #endregion Load卸载

        #region 页命令
        public override bool PageCmd_CanExecute(object parameter) { return true; }
        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive. An unknown name throws ArgumentException, and a parameter that is
            // not a string throws InvalidCastException.
            MixButtomPageCmd pageCmd = (MixButtomPageCmd)Enum.Parse(typeof(MixButtomPageCmd), (string)parameter, true);

            switch (pageCmd)
            {
                case MixButtomPageCmd.OPEN:
                    IsEnabled = true;
                    break;

                case MixButtomPageCmd.MB_EQ:
                    // Each sub-page case only swaps CurPage and locks navigation. No OPEN is sent
                    // to the sub-page's view model from here.
                    CurPage = new Uri(@"Keyboard/Pro17/MixButtomPage/MB_EQ.xaml", System.UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.MB_BREATH:
                    CurPage = new Uri(@"Keyboard/Pro17/MixButtomPage/MB_Breath.xaml", System.UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.MB_NORMALLY:
                    CurPage = new Uri(@"Keyboard/Pro17/MixButtomPage/MB_Normally.xaml", System.UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.MB_ROLL:
                    CurPage = new Uri(@"Keyboard/Pro17/MixButtomPage/MB_Roll.xaml", System.UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.MB_RIPPLE:
                    CurPage = new Uri(@"Keyboard/Pro17/MixButtomPage/MB_Ripple.xaml", System.UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.MB_GRADIENT:
                    CurPage = new Uri(@"Keyboard/Pro17/MixButtomPage/MB_Gradient.xaml", System.UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.MB_STREAM:
                    CurPage = new Uri(@"Keyboard/Pro17/MixButtomPage/MB_Stream.xaml", System.UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.MB_WIND:
                    CurPage = new Uri(@"Keyboard/Pro17/MixButtomPage/MB_Wind.xaml", System.UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.MB_STAR:
                    CurPage = new Uri(@"Keyboard/Pro17/MixButtomPage/MB_Star.xaml", System.UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.SUB_CLOSE://复原所有页面
                    // Runs only while a sub-page is shown and navigation is locked. A second
                    // SUB_CLOSE in a row does nothing, because the first one set IsNaviEnabled
                    // back to true.
                    if (CurPage != null && (IsNaviEnabled == false))
                    {
                        // ToString on a relative Uri returns the string it was built from, so
                        // these cases must match the MB_* strings exactly. A Uri that matches none
                        // of them closes nothing, but navigation is still re-enabled.
                        switch (CurPage.ToString())
                        {
                            case @"Keyboard/Pro17/MixButtomPage/MB_EQ.xaml":
                                MB_EqViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case @"Keyboard/Pro17/MixButtomPage/MB_Breath.xaml":
                                MB_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case @"Keyboard/Pro17/MixButtomPage/MB_Gradient.xaml":
                                MB_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case @"Keyboard/Pro17/MixButtomPage/MB_Normally.xaml":
                                MB_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case @"Keyboard/Pro17/MixButtomPage/MB_Stream.xaml":
                                MB_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case @"Keyboard/Pro17/MixButtomPage/MB_Wind.xaml":
                                MB_WindViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case @"Keyboard/Pro17/MixButtomPage/MB_Star.xaml":
                                MB_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case @"Keyboard/Pro17/MixButtomPage/MB_Roll.xaml":
                                MB_RollViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case @"Keyboard/Pro17/MixButtomPage/MB_Ripple.xaml":
                                MB_RippleViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                        }
                        IsNaviEnabled = true;
                    }
                    break;

                case MixButtomPageCmd.SUB_CLOSE_OVER:
                    // Clears CurPage only. IsNaviEnabled and the sub-page view models are left as
                    // they are.
                    CurPage = null;
                    break;
            }
        }
        #endregion 页命令

        #endregion 事件响应

    }
}
