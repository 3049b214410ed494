/*
 * Hosts the sub-pages of the mixed lighting section. Each effect command points CurPage at its
 * page and turns navigation off. SUB_CLOSE maps CurPage back to that page's singleton view model,
 * sends it CLOSE and turns navigation back on. CurPage stays set after SUB_CLOSE until
 * SUB_CLOSE_OVER clears it, and unloading the host runs SUB_CLOSE and then clears CurPage
 * directly. IsNaviEnabled therefore also acts as the flag that a sub-page is open.
 */
using RenraDex.Helpers;
using RenraDex.Keyboard.ID68;
using System;
using System.Windows;

namespace RenraDex.Keyboard.ID68
{
    //混合灯光页面
    public class MixButtomViewModel : ViewModelBase
    {
        public MixButtomViewModel() { }

        #region 单例

        /// <summary>
        /// Created on the first read of Instance; the setter can swap in another object, which
        /// later reads then return.
        /// </summary>
        private static MixButtomViewModel instance = null;

        public static MixButtomViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MixButtomViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }
        #endregion

        #region 导航导航事件与方法

        //导航栏启用
        private bool isNaviEnabled = true;

        /// <summary>
        /// False while a sub-page is open, and SUB_CLOSE acts only in that state. Each set raises
        /// PropertyChanged under the name in ApplicationString.IsNaviEnabled, even when the value
        /// does not change.
        /// </summary>
        public bool IsNaviEnabled
        {
            get
            {
                return isNaviEnabled;
            }
            set
            {
                // The notification name comes from ApplicationString, so that constant has to
                // carry this property's name for bindings to update.
                isNaviEnabled = value;
                RaisePropertyChanged(ApplicationString.IsNaviEnabled);
            }
        }

        //右划提示
        private bool scrollTipVisible = true;

        /// <summary>
        /// Starts true. Each set raises PropertyChanged under ApplicationString.ScrollTipVisible,
        /// even for an unchanged value.
        /// </summary>
        public bool ScrollTipVisible
        {
            get
            {
                return scrollTipVisible;
            }
            set
            {
                scrollTipVisible = value;
                RaisePropertyChanged(ApplicationString.ScrollTipVisible);
            }
        }

        /// <summary>
        /// 载入页面时执行一次
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Sends CLOSE through PageCmd on load. PageCmd_Execute has no case for a value named
            // CLOSE, so such a value leaves this class's state as it was; a string naming no
            // MixButtomPageCmd member makes Enum.Parse throw.
            PageCmd.Execute(ApplicationString.CLOSE);
        }


        /// <summary>
        /// 关闭页面时执行一次
        /// </summary>
        /// <param name="parameter"></param>
        public override void UnloadedCmd_Execute(object parameter)
        {
            //关闭导航子页面
            if (CurPage != null)
            {
                // Clearing CurPage on unload leaves no sub-page shown. The sub-page's own view
                // model is closed first through SUB_CLOSE.
                PageCmd_Execute(MixButtomPageCmd.SUB_CLOSE.ToString());
                CurPage = null;
            }
        }

        /// <summary>
        /// 检测页面命令参数的完整性合法性
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool PageCmd_CanExecute(object parameter)
        {
            // Every parameter is accepted here, so a bad value shows up only as an exception from
            // the cast or Enum.Parse in PageCmd_Execute.
            return true;
        }

        /// <summary>
        /// 按钮事件
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // The string is matched to a MixButtomPageCmd name, ignoring case. Values with no case
            // below fall through and change nothing.
            MixButtomPageCmd a = (MixButtomPageCmd)Enum.Parse(typeof(MixButtomPageCmd), (string)parameter, true);
            switch (a)
            {
                case MixButtomPageCmd.OPEN:
                    // OPEN only marks the host enabled; it opens no sub-page and leaves CurPage as
                    // it is.
                    IsEnabled = true;
                    break;
                case MixButtomPageCmd.MB_EQ:
                    // Each effect case sets CurPage to a relative page path and turns navigation
                    // off. It does not close a sub-page that is already open; only SUB_CLOSE does
                    // that. The path must match the one in the SUB_CLOSE switch character for
                    // character, because that switch compares CurPage.ToString() exactly.
                    CurPage = new Uri("Keyboard/ID68/MixButtom/Page/MB_Eq.xaml", UriKind.Relative);
                    // Every effect case turns navigation off, and that false value is what lets a
                    // later SUB_CLOSE pass its guard.
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_BREATH:
                    CurPage = new Uri("Keyboard/ID68/MixButtom/Page/MB_Breath.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_NORMALLY:
                    CurPage = new Uri("Keyboard/ID68/MixButtom/Page/MB_Normally.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_ROLL:
                    CurPage = new Uri("Keyboard/ID68/MixButtom/Page/MB_Roll.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_RIPPLE:
                    CurPage = new Uri("Keyboard/ID68/MixButtom/Page/MB_Ripple.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_GRADIENT:
                    CurPage = new Uri("Keyboard/ID68/MixButtom/Page/MB_Gradient.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STREAM:
                    CurPage = new Uri("Keyboard/ID68/MixButtom/Page/MB_Stream.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_WIND:
                    CurPage = new Uri("Keyboard/ID68/MixButtom/Page/MB_Wind.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_WAVE:
                    CurPage = new Uri("Keyboard/ID68/MixButtom/Page/MB_Wave.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_WV:
                    // The file name is lower-case here and in the matching SUB_CLOSE case; the
                    // string switch is case-sensitive, so the two must stay identical.
                    CurPage = new Uri("Keyboard/ID68/MixButtom/Page/MB_wv.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_RAIN:
                    CurPage = new Uri("Keyboard/ID68/MixButtom/Page/MB_Rain.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_LADDER:
                    CurPage = new Uri("Keyboard/ID68/MixButtom/Page/MB_Ladder.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STAR:
                    CurPage = new Uri("Keyboard/ID68/MixButtom/Page/MB_Star.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_ASSOCIATE:
                    CurPage = new Uri("Keyboard/ID68/MixButtom/Page/MB_Associate.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_CROSS:
                    CurPage = new Uri("Keyboard/ID68/MixButtom/Page/MB_Cross.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_MOBA:
                    CurPage = new Uri("Keyboard/ID68/MixButtom/Page/MB_Moba.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_FPS:
                    CurPage = new Uri("Keyboard/ID68/MixButtom/Page/MB_Fps.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_ROTATION:
                    CurPage = new Uri("Keyboard/ID68/MixButtom/Page/MB_Rotation.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_BUMP:
                    CurPage = new Uri("Keyboard/ID68/MixButtom/Page/MB_Bump.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_BLINK:
                    CurPage = new Uri("Keyboard/ID68/MixButtom/Page/MB_Blink.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_DONUT:
                    CurPage = new Uri("Keyboard/ID68/MixButtom/Page/MB_Donut.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_LOVE:
                    CurPage = new Uri("Keyboard/ID68/MixButtom/Page/MB_Love.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_HELIX:
                    CurPage = new Uri("Keyboard/ID68/MixButtom/Page/MB_Helix.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.SUB_CLOSE://关闭子页面
                    // Runs only while a sub-page is open, meaning CurPage is set and navigation is
                    // off. A second SUB_CLOSE in a row does nothing, because the first turned
                    // navigation back on.
                    if (CurPage != null && IsNaviEnabled == false)
                    {
                        // For a relative Uri, ToString returns the original string, so
                        // "Keyboard/ID68/MixButtom/Page/MB_Eq.xaml" selects MB_EqViewModel below.
                        string strings = CurPage.ToString();
                        switch (strings)
                        {
                            case "Keyboard/ID68/MixButtom/Page/MB_Eq.xaml":
                                // Each case sends CLOSE to the sub-page's singleton; in the
                                // sub-pages shown, such as MB_WvViewModel, that resets mre and
                                // sets IsEnabled false.
                                MB_EqViewModel.Instance.PageCmd.Execute(ApplicationString.CLOSE);
                                break;
                            case "Keyboard/ID68/MixButtom/Page/MB_Breath.xaml":
                                MB_BreathViewModel.Instance.PageCmd.Execute(ApplicationString.CLOSE);
                                break;
                            case "Keyboard/ID68/MixButtom/Page/MB_Normally.xaml":
                                MB_NormallyViewModel.Instance.PageCmd.Execute(ApplicationString.CLOSE);
                                break;
                            case "Keyboard/ID68/MixButtom/Page/MB_Roll.xaml":
                                MB_RollViewModel.Instance.PageCmd.Execute(ApplicationString.CLOSE);
                                break;
                            case "Keyboard/ID68/MixButtom/Page/MB_Ripple.xaml":
                                MB_RippleViewModel.Instance.PageCmd.Execute(ApplicationString.CLOSE);
                                break;
                            case "Keyboard/ID68/MixButtom/Page/MB_Gradient.xaml":
                                MB_GradientViewModel.Instance.PageCmd.Execute(ApplicationString.CLOSE);
                                break;
                            case "Keyboard/ID68/MixButtom/Page/MB_Stream.xaml":
                                MB_StreamViewModel.Instance.PageCmd.Execute(ApplicationString.CLOSE);
                                break;
                            case "Keyboard/ID68/MixButtom/Page/MB_Wind.xaml":
                                MB_WindViewModel.Instance.PageCmd.Execute(ApplicationString.CLOSE);
                                break;
                            case "Keyboard/ID68/MixButtom/Page/MB_Wave.xaml":
                                MB_WaveViewModel.Instance.PageCmd.Execute(ApplicationString.CLOSE);
                                break;
                            case "Keyboard/ID68/MixButtom/Page/MB_wv.xaml":
                                MB_WvViewModel.Instance.PageCmd.Execute(ApplicationString.CLOSE);
                                break;
                            case "Keyboard/ID68/MixButtom/Page/MB_Rain.xaml":
                                MB_RainViewModel.Instance.PageCmd.Execute(ApplicationString.CLOSE);
                                break;
                            case "Keyboard/ID68/MixButtom/Page/MB_Ladder.xaml":
                                MB_LadderViewModel.Instance.PageCmd.Execute(ApplicationString.CLOSE);
                                break;
                            case "Keyboard/ID68/MixButtom/Page/MB_Star.xaml":
                                MB_StarViewModel.Instance.PageCmd.Execute(ApplicationString.CLOSE);
                                break;
                            case "Keyboard/ID68/MixButtom/Page/MB_Associate.xaml":
                                MB_AssociateViewModel.Instance.PageCmd.Execute(ApplicationString.CLOSE);
                                break;
                            case "Keyboard/ID68/MixButtom/Page/MB_Cross.xaml":
                                MB_CrossViewModel.Instance.PageCmd.Execute(ApplicationString.CLOSE);
                                break;
                            case "Keyboard/ID68/MixButtom/Page/MB_Moba.xaml":
                                MB_MobaViewModel.Instance.PageCmd.Execute(ApplicationString.CLOSE);
                                break;
                            case "Keyboard/ID68/MixButtom/Page/MB_Fps.xaml":
                                MB_FpsViewModel.Instance.PageCmd.Execute(ApplicationString.CLOSE);
                                break;
                            case "Keyboard/ID68/MixButtom/Page/MB_Helix.xaml":
                                MB_HelixViewModel.Instance.PageCmd.Execute(ApplicationString.CLOSE);
                                break;
                            case "Keyboard/ID68/MixButtom/Page/MB_Love.xaml":
                                MB_LoveViewModel.Instance.PageCmd.Execute(ApplicationString.CLOSE);
                                break;
                            case "Keyboard/ID68/MixButtom/Page/MB_Rotation.xaml":
                                MB_RotationViewModel.Instance.PageCmd.Execute(ApplicationString.CLOSE);
                                break;
                            case "Keyboard/ID68/MixButtom/Page/MB_Bump.xaml":
                                MB_BumpViewModel.Instance.PageCmd.Execute(ApplicationString.CLOSE);
                                break;
                            case "Keyboard/ID68/MixButtom/Page/MB_Blink.xaml":
                                MB_BlinkViewModel.Instance.PageCmd.Execute(ApplicationString.CLOSE);
                                break;
                            case "Keyboard/ID68/MixButtom/Page/MB_Donut.xaml":
                                MB_DonutViewModel.Instance.PageCmd.Execute(ApplicationString.CLOSE);
                                break;
                            // A CurPage path not listed here closes no view model, but navigation
                            // is still turned back on below.
                            default:
                                break;
                        }

                        // Navigation comes back on while CurPage is kept; only SUB_CLOSE_OVER or
                        // unloading the host clears CurPage.
                        IsNaviEnabled = true;
                    }
                    break;
                case MixButtomPageCmd.SUB_CLOSE_OVER:
                    // Clears the page reference only: no view model is closed and navigation is
                    // not turned on. Sent without a prior SUB_CLOSE, it leaves IsNaviEnabled false
                    // with no page set, and a later SUB_CLOSE then does nothing because CurPage is
                    // null.
                    CurPage = null;
                    break;
            }
        }
        #endregion
    }
}
