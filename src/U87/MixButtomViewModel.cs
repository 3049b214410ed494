/*
 * Hosts the list of bottom-area lighting effects and swaps a single effect page in and out of it.
 * An effect command sets CurPage to that page's relative URI and hides the navigation bar.
 * SUB_CLOSE maps CurPage back to the owning view model singleton, forwards SUB_CLOSE to it and
 * shows the navigation bar again, and SUB_CLOSE_OVER then clears CurPage. Unloading the view runs
 * the same close and clears CurPage itself. IsNaviEnabled is the state the effect commands and
 * SUB_CLOSE share: an effect command sets it false, and the matching SUB_CLOSE sets it back to
 * true.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.U87
{
    public class MixButtomViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily on first read; the public setter can replace it, and setting it to null
        /// makes the next read build a fresh instance.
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
                return MixButtomViewModel.instance;
            }
            set
            {
                MixButtomViewModel.instance = value;
            }
        }

        /// <summary>
        /// Does no setup; both flags below start true, so the navigation bar and the scroll tip
        /// show from the start.
        /// </summary>
        public MixButtomViewModel()
        {

        }

        #region MyRegion
        /// <summary>
        /// Starts true so the effect list shows before any effect is picked. The setter notifies on
        /// every assignment, even an unchanged one, and the literal name must match the property
        /// for bindings to update.
        /// </summary>
        private bool isNaviEnabled = true;    //初始化 导航栏显示
        public bool IsNaviEnabled
        {
            get
            {
                return isNaviEnabled;
            }
            set
            {
                isNaviEnabled = value;
                OnPropertyChanged("IsNaviEnabled");
            }
        }

        /// <summary>
        /// Only stored and announced here; nothing in this class assigns it after startup, and its
        /// notify string must also match the property name.
        /// </summary>
        private bool scrollTipVisible = true;    //初始化 滚动提示显示
        public bool ScrollTipVisible
        {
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
        #endregion

        /// <summary>
        /// Opening only enables this view; no effect page is shown until an effect command arrives.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(Define.OPEN);    //界面加载完毕后 开启页面    
        }

        /// <summary>
        /// Closes and drops the hosted page when this view unloads, so the next load starts with the
        /// list and no page.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Calls PageCmd_Execute directly rather than through PageCmd. SUB_CLOSE leaves CurPage
            // set, so the next line clears it. If the navigation bar is already showing, SUB_CLOSE
            // does nothing and only the clearing happens.
            if (CurPage != null)
            {
                PageCmd_Execute(MixButtomPageCmd.SUB_CLOSE.ToString());
                CurPage = null;
            }
        }


        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse; a name outside MixButtomPageCmd throws before any state
            // changes.
            MixButtomPageCmd cmd = (MixButtomPageCmd)Enum.Parse(typeof(MixButtomPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MixButtomPageCmd.OPEN:
                    // OPEN leaves CurPage and IsNaviEnabled alone, so a page that is still
                    // assigned stays shown.
                    IsEnabled = true;
                    break;
                case MixButtomPageCmd.MB_EQ:
                    // Every effect case follows one pattern: point CurPage at the page's Define
                    // path and hide the navigation bar. A new effect needs a case here and a
                    // matching case under SUB_CLOSE, because closing finds the view model by that
                    // same path string.
                    CurPage = new Uri(Define.MB_EqPage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_BREATH:
                    CurPage = new Uri(Define.MB_BreathPage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_NORMALLY:
                    CurPage = new Uri(Define.MB_NormallyPage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_ROLL:
                    CurPage = new Uri(Define.MB_RollPage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_RIPPLE:
                    CurPage = new Uri(Define.MB_RipplePage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_GRADIENT:
                    CurPage = new Uri(Define.MB_GradientPage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STREAM:
                    CurPage = new Uri(Define.MB_StreamPage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_WIND:
                    CurPage = new Uri(Define.MB_WindPage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_WAVE:
                    CurPage = new Uri(Define.MB_WavePage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_RAIN:
                    CurPage = new Uri(Define.MB_RainPage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_LADDER:
                    CurPage = new Uri(Define.MB_LadderPage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STAR:
                    CurPage = new Uri(Define.MB_StarPage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_ASSOCIATE:
                    CurPage = new Uri(Define.MB_AssociatePage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_CROSS:
                    CurPage = new Uri(Define.MB_CrossPage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_MOBA:
                    CurPage = new Uri(Define.MB_MobaPage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_FPS:
                    CurPage = new Uri(Define.MB_FpsPage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_ROTATION:
                    CurPage = new Uri(Define.MB_RotationPage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_BUMP:
                    CurPage = new Uri(Define.MB_BumpPage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_BLINK:
                    CurPage = new Uri(Define.MB_BlinkPage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_DONUT:
                    CurPage = new Uri(Define.MB_DonutPage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_LOVE:
                    CurPage = new Uri(Define.MB_LovePage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_HELIX:
                    CurPage = new Uri(Define.MB_HelixPage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_WV:
                    CurPage = new Uri(Define.MB_WvPage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.SUB_CLOSE:
                    // Both checks are needed. After a close, CurPage stays set until
                    // SUB_CLOSE_OVER, but IsNaviEnabled is already true, so a repeated SUB_CLOSE
                    // in that window is skipped instead of closing the page twice.
                    if (CurPage != null && IsNaviEnabled == false)
                    {
                        #region 如果不为null 则说明当前页面为选中模式 直接关闭当前页面 且为了加载中间模式下的其余界面后 此处不在执行 增加判断条件
                        // For a relative Uri, ToString returns the string it was built from, so it
                        // matches the Define constant used when opening. Text that matches no case
                        // closes nothing, but the navigation bar is still restored below.
                        string curPage = CurPage.ToString();
                        switch (curPage)
                        {
                            case Define.MB_EqPage:
                                // Each case sends SUB_CLOSE through the page singleton's own
                                // PageCmd; reading Instance creates that view model if none exists
                                // yet.
                                MB_EqViewModel.Instance.PageCmd.Execute(Define.SUB_CLOSE);
                                break;
                            case Define.MB_BreathPage:
                                MB_BreathViewModel.Instance.PageCmd.Execute(Define.SUB_CLOSE);
                                break;
                            case Define.MB_GradientPage:
                                MB_GradientViewModel.Instance.PageCmd.Execute(Define.SUB_CLOSE);
                                break;
                            case Define.MB_NormallyPage:
                                MB_NormallyViewModel.Instance.PageCmd.Execute(Define.SUB_CLOSE);
                                break;
                            case Define.MB_StreamPage:
                                MB_StreamViewModel.Instance.PageCmd.Execute(Define.SUB_CLOSE);
                                break;
                            case Define.MB_WindPage:
                                MB_WindViewModel.Instance.PageCmd.Execute(Define.SUB_CLOSE);
                                break;
                            case Define.MB_WavePage:
                                MB_WaveViewModel.Instance.PageCmd.Execute(Define.SUB_CLOSE);
                                break;
                            case Define.MB_RainPage:
                                MB_RainViewModel.Instance.PageCmd.Execute(Define.SUB_CLOSE);
                                break;
                            case Define.MB_LadderPage:
                                MB_LadderViewModel.Instance.PageCmd.Execute(Define.SUB_CLOSE);
                                break;
                            case Define.MB_StarPage:
                                MB_StarViewModel.Instance.PageCmd.Execute(Define.SUB_CLOSE);
                                break;
                            case Define.MB_RollPage:
                                MB_RollViewModel.Instance.PageCmd.Execute(Define.SUB_CLOSE);
                                break;
                            case Define.MB_RipplePage:
                                MB_RippleViewModel.Instance.PageCmd.Execute(Define.SUB_CLOSE);
                                break;
                            case Define.MB_AssociatePage:
                                MB_AssociateViewModel.Instance.PageCmd.Execute(Define.SUB_CLOSE);
                                break;
                            case Define.MB_WvPage:
                                MB_WvViewModel.Instance.PageCmd.Execute(Define.SUB_CLOSE);
                                break;
                            case Define.MB_RotationPage:
                                MB_RotationViewModel.Instance.PageCmd.Execute(Define.SUB_CLOSE);
                                break;
                            case Define.MB_CrossPage:
                                MB_CrossViewModel.Instance.PageCmd.Execute(Define.SUB_CLOSE);
                                break;
                            case Define.MB_MobaPage:
                                MB_MobaViewModel.Instance.PageCmd.Execute(Define.SUB_CLOSE);
                                break;
                            case Define.MB_FpsPage:
                                MB_FpsViewModel.Instance.PageCmd.Execute(Define.SUB_CLOSE);
                                break;
                            case Define.MB_HelixPage:
                                MB_HelixViewModel.Instance.PageCmd.Execute(Define.SUB_CLOSE);
                                break;
                            case Define.MB_LovePage:
                                MB_LoveViewModel.Instance.PageCmd.Execute(Define.SUB_CLOSE);
                                break;
                            case Define.MB_BumpPage:
                                MB_BumpViewModel.Instance.PageCmd.Execute(Define.SUB_CLOSE);
                                break;
                            case Define.MB_BlinkPage:
                                MB_BlinkViewModel.Instance.PageCmd.Execute(Define.SUB_CLOSE);
                                break;
                            case Define.MB_DonutPage:
                                MB_DonutViewModel.Instance.PageCmd.Execute(Define.SUB_CLOSE);
                                break;
                        }
                        #endregion
                        // The navigation bar is shown again only after the page's own close
                        // command returns; CurPage still holds the old page at this point.
                        IsNaviEnabled = true;
                    }
                    break;
                // Only this case and UnloadedCmd_Execute set CurPage back to null.
                case MixButtomPageCmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    break;
            }
        }
    }
}
