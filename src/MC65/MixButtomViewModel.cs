/*
 * Drives the button-light page: it swaps the hosted sub-page by setting CurPage to a XAML URI and
 * closes that sub-page again on request. Each effect command from MB_EQ to MB_HELIX picks one page
 * URI, some under the MC65 folder and some under MC74, and turns off the navigation buttons
 * through IsNaviEnabled. SUB_CLOSE maps the current URI back to the matching effect view model,
 * sends it CLOSE and turns navigation back on, while SUB_CLOSE_OVER only clears CurPage. Unloading
 * runs SUB_CLOSE and clears CurPage itself, so the open effect page is closed when this page goes
 * away.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.MC65
{

    /// <summary>
    /// 按钮灯光 ViewModel //用于控制按钮灯光页面的显示切换
    /// </summary>
    public class MixButtomViewModel : ViewModelBase
    {
        /// <summary>
        /// Public wrapper around OnPropertyChanged, so code outside the class can raise change
        /// notifications for this view model's bindings; the two setters below use it as well.
        /// </summary>
        public void UpdatePropertyValue(string name) => OnPropertyChanged(name);
        /// <summary>
        /// Created on the first read of Instance; assigning through the setter replaces it, and
        /// assigning null makes the next read build a new one.
        /// </summary>
        private static MixButtomViewModel instance = null;
        public static MixButtomViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MixButtomViewModel();
                return instance;
            }
            set { MixButtomViewModel.instance = value; }
        }

        // 页面导航按钮是否启用
        private bool _IsNaviEnabled = true;    //页面导航按钮是否启用
        /// <summary>
        /// False while an effect sub-page is open: every effect command sets it false, and
        /// SUB_CLOSE sets it back to true.
        /// </summary>
        public bool IsNaviEnabled
        {
            get { return _IsNaviEnabled; }           //页面导航按钮是否启用
            // Raises the notification on every assignment, even when the value is unchanged.
            set
            {
                _IsNaviEnabled = value;
                this.UpdatePropertyValue("IsNaviEnabled");
            }
        }

        //滚轮灯光提示是否显示
        private bool _ScrollTipVisible = true;
        /// <summary>
        /// A bound flag that is true by default; its setter raises ScrollTipVisible on each
        /// assignment.
        /// </summary>
        public bool ScrollTipVisible
        {
            get { return _ScrollTipVisible; }
            set
            {
                _ScrollTipVisible = value;
                this.UpdatePropertyValue("ScrollTipVisible");
            }
        }


        /// <summary>
        /// OPEN only sets IsEnabled; no sub-page is chosen until an effect command arrives.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// This method does not send SUB_CLOSE_OVER, so after the sub-page has been closed it
        /// clears CurPage itself.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (this.CurPage != null)                       //如果处于设置页面，则先退出设置
            {
                // SUB_CLOSE runs the per-effect CLOSE and resets navigation, but it does nothing
                // when navigation is already enabled; CurPage is cleared on the next line either
                // way.
                this.PageCmd.Execute("SUB_CLOSE");
                this.CurPage = null;                        //清空界面
            }
        }

        /// <summary>
        /// Always true, so every command string reaches PageCmd_Execute.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case; a non-string parameter fails the cast, and a name that is
            // not a MixButtomPageCmd member makes Enum.Parse throw.
            MixButtomPageCmd pageCmd = (MixButtomPageCmd)Enum.Parse(typeof(MixButtomPageCmd), (String)parameter, true);
            switch (pageCmd)
            {
                case MixButtomPageCmd.OPEN:
                    this.IsEnabled = true;
                    break;
                // Setting CurPage and disabling navigation together is what later lets SUB_CLOSE
                // act, because SUB_CLOSE runs only when CurPage is set and IsNaviEnabled is false.
                case MixButtomPageCmd.MB_EQ:
                    // Each URI string here must match a case label in the SUB_CLOSE switch
                    // exactly, because closing compares CurPage.ToString() against those literals;
                    // all 23 effect pages have such a matching pair.
                    this.CurPage = new System.Uri("/ViewModel/Keyboard/MC65/Page/MB_EqPage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_BREATH:
                    this.CurPage = new System.Uri("/ViewModel/Keyboard/MC65/Page/MB_BreathPage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_NORMALLY:
                    this.CurPage = new System.Uri("/ViewModel/Keyboard/MC65/Page/MB_NormallyPage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_ROLL:
                    this.CurPage = new System.Uri("/ViewModel/Keyboard/MC65/Page/MB_RollPage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_RIPPLE:
                    this.CurPage = new System.Uri("/ViewModel/Keyboard/MC65/Page/MB_RipplePage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_GRADIENT:
                    this.CurPage = new System.Uri("/ViewModel/Keyboard/MC65/Page/MB_GradientPage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STREAM:
                    this.CurPage = new System.Uri("/ViewModel/Keyboard/MC65/Page/MB_StreamPage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_WIND:
                    this.CurPage = new System.Uri("/ViewModel/Keyboard/MC65/Page/MB_WindPage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_WAVE:
                    this.CurPage = new System.Uri("/ViewModel/Keyboard/MC65/Page/MB_WavePage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_WV:
                    this.CurPage = new System.Uri("/ViewModel/Keyboard/MC65/Page/MB_WvPage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_RAIN:
                    this.CurPage = new System.Uri("/ViewModel/Keyboard/MC65/Page/MB_RainPage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_LADDER:
                    this.CurPage = new System.Uri("/ViewModel/Keyboard/MC65/Page/MB_LadderPage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STAR:
                    this.CurPage = new System.Uri("/ViewModel/Keyboard/MC65/Page/MB_StarPage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_ASSOCIATE:
                    this.CurPage = new System.Uri("/ViewModel/Keyboard/MC65/Page/MB_AssociatePage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_CROSS:
                    // The pages from MB_CROSS to MB_HELIX live under the MC74 folder, so their
                    // close cases below use MC74 paths too.
                    this.CurPage = new System.Uri("/ViewModel/Keyboard/MC74/Page/MB_CrossPage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_MOBA:
                    this.CurPage = new System.Uri("/ViewModel/Keyboard/MC74/Page/MB_MobaPage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_FPS:
                    this.CurPage = new System.Uri("/ViewModel/Keyboard/MC74/Page/MB_FpsPage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_ROTATION:
                    this.CurPage = new System.Uri("/ViewModel/Keyboard/MC74/Page/MB_RotationPage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_BUMP:
                    this.CurPage = new System.Uri("/ViewModel/Keyboard/MC74/Page/MB_BumpPage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_BLINK:
                    this.CurPage = new System.Uri("/ViewModel/Keyboard/MC74/Page/MB_BlinkPage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_DONUT:
                    this.CurPage = new System.Uri("/ViewModel/Keyboard/MC74/Page/MB_DonutPage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_LOVE:
                    this.CurPage = new System.Uri("/ViewModel/Keyboard/MC74/Page/MB_LovePage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_HELIX:
                    this.CurPage = new System.Uri("/ViewModel/Keyboard/MC74/Page/MB_HelixPage.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                // This does not clear CurPage; the page stays set until SUB_CLOSE_OVER or the
                // unload handler clears it.
                case MixButtomPageCmd.SUB_CLOSE:
                    if (this.CurPage != null)                                     //如果子页面没有关闭，就会触发子页面的关闭
                    {
                        if (this.IsNaviEnabled == false)                          //子页面在退出时会恢复 IsNaviEnabled 标志
                        {
                            // Example: with CurPage set to
                            // /ViewModel/Keyboard/MC65/Page/MB_WvPage.xaml, the match sends CLOSE
                            // to MB_WvViewModel, which resets its mre and sets its IsEnabled to
                            // false. A URI with no matching case closes nothing, but navigation is
                            // still re-enabled below.
                            switch (this.CurPage.ToString())
                            {
                                case "/ViewModel/Keyboard/MC65/Page/MB_EqPage.xaml":
                                    MB_EqViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "/ViewModel/Keyboard/MC65/Page/MB_BreathPage.xaml":
                                    MB_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "/ViewModel/Keyboard/MC65/Page/MB_GradientPage.xaml":
                                    MB_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "/ViewModel/Keyboard/MC65/Page/MB_NormallyPage.xaml":
                                    MB_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "/ViewModel/Keyboard/MC65/Page/MB_StreamPage.xaml":
                                    MB_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "/ViewModel/Keyboard/MC65/Page/MB_WindPage.xaml":
                                    MB_WindViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "/ViewModel/Keyboard/MC65/Page/MB_WavePage.xaml":
                                    MB_WaveViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "/ViewModel/Keyboard/MC65/Page/MB_RainPage.xaml":
                                    MB_RainViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "/ViewModel/Keyboard/MC65/Page/MB_LadderPage.xaml":
                                    MB_LadderViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "/ViewModel/Keyboard/MC65/Page/MB_StarPage.xaml":
                                    MB_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "/ViewModel/Keyboard/MC65/Page/MB_RollPage.xaml":
                                    MB_RollViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "/ViewModel/Keyboard/MC65/Page/MB_RipplePage.xaml":
                                    MB_RippleViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "/ViewModel/Keyboard/MC65/Page/MB_WvPage.xaml":
                                    MB_WvViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "/ViewModel/Keyboard/MC74/Page/MB_RotationPage.xaml":
                                    MB_RotationViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "/ViewModel/Keyboard/MC74/Page/MB_CrossPage.xaml":
                                    MB_CrossViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "/ViewModel/Keyboard/MC74/Page/MB_MobaPage.xaml":
                                    MB_MobaViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "/ViewModel/Keyboard/MC74/Page/MB_FpsPage.xaml":
                                    MB_FpsViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "/ViewModel/Keyboard/MC74/Page/MB_HelixPage.xaml":
                                    MB_HelixViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "/ViewModel/Keyboard/MC74/Page/MB_LovePage.xaml":
                                    MB_LoveViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "/ViewModel/Keyboard/MC74/Page/MB_BumpPage.xaml":
                                    MB_BumpViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "/ViewModel/Keyboard/MC74/Page/MB_BlinkPage.xaml":
                                    MB_BlinkViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "/ViewModel/Keyboard/MC74/Page/MB_DonutPage.xaml":
                                    MB_DonutViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                // The Associate page sits under MC65 even though its case comes
                                // after the MC74 ones; order does not matter in a string switch.
                                case "/ViewModel/Keyboard/MC65/Page/MB_AssociatePage.xaml":
                                    MB_AssociateViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;                                 
                            }

                            // This is reached only when navigation was disabled, and it runs
                            // whichever case matched; when navigation is already enabled,
                            // SUB_CLOSE leaves everything unchanged.
                            this.IsNaviEnabled = true;                           //子页面在关闭时会恢复 IsNaviEnabled 标志
                        }
                    }
                    break;
                // This is the second step of closing: it only clears CurPage, without closing any
                // effect view model or touching IsNaviEnabled.
                case MixButtomPageCmd.SUB_CLOSE_OVER:
                    CurPage = null;           //清空界面
                    break;
                default: break;
            }
        }
    }
}
