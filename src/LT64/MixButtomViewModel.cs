/*
 * Hosts the mixed-key sub-pages. Each MB_* command points CurPage at a sub-page view and turns
 * navigation off while that sub-page is shown. SUB_CLOSE maps the current CurPage text back to
 * that sub-page's view model singleton, sends it CLOSE and turns navigation back on, and
 * SUB_CLOSE_OVER then clears CurPage. UnloadedCmd_Execute runs both steps itself when the host
 * view unloads. IsNaviEnabled also serves as the sign that a sub-page is open, because SUB_CLOSE
 * acts only while it is false.
 */
using System;
using RenraDex.Helpers;
using System.Windows.Input;

namespace RenraDex.Keyboard.LT64
{
    /// <summary>
    /// 混合按键视图模型
    /// </summary>
    public class MixButtomViewModel : ViewModelBase
    {
        /// <summary>
        /// Null until Instance is first read. A value assigned through Instance replaces it.
        /// </summary>
        static MixButtomViewModel instance;

        /// <summary>
        /// 单例化
        /// </summary>
        public static MixButtomViewModel Instance
        {
            // Builds the single instance lazily. Assigning null makes the next read build a new
            // one.
            get
            {
                if (instance == null)
                {
                    instance = new MixButtomViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// 是否导航可用
        /// </summary>
        bool isNaviEnabled = true;

        /// <summary>
        /// 是否导航可用
        /// </summary>
        public bool IsNaviEnabled
        {
            // Starts true. Each MB_* command sets it false and SUB_CLOSE sets it back, so it stays
            // false from the opening command until the matching SUB_CLOSE.
            get
            {
                return isNaviEnabled;
            }
            set
            {
                // Raises the change notification on every set, even when the value is unchanged,
                // so bindings refresh each time.
                isNaviEnabled = value;

                RaisePropertyChanged("IsNaviEnabled");
            }
        }

        /// <summary>
        /// 滚动提示是否可见
        /// </summary>
        bool scrollTipVisible = true;

        /// <summary>
        /// 滚动提示是否可见
        /// </summary>
        public bool ScrollTipVisible
        {
            get
            {
                return scrollTipVisible;
            }
            set
            {
                // Like IsNaviEnabled, it notifies on every set. Nothing in this class sets it, so
                // it keeps its starting value of true until code outside the class changes it.
                scrollTipVisible = value;

                RaisePropertyChanged("ScrollTipVisible");
            }
        }

        /// <summary>
        /// 加载成功时执行
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Opening the host only sets IsEnabled. See the OPEN case in PageCmd_Execute.
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// 页面关闭时执行
        /// </summary>
        /// <param name="parameter"></param>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Clears the hosted sub-page when the host view unloads, after closing it through
            // SUB_CLOSE so that navigation is turned back on.
            if (CurPage != null)
            {
                // SUB_CLOSE still needs CurPage to know which view model gets CLOSE, so CurPage is
                // cleared only afterwards.
                PageCmd.Execute("SUB_CLOSE");
                // Clearing CurPage here as well means a later SUB_CLOSE finds nothing to close.
                CurPage = null;
            }
        }

        /// <summary>
        /// 命令（打开页面）能否执行
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool PageCmd_CanExecute(object parameter)
        {
            // Returns true for any parameter, including ones PageCmd_Execute cannot parse.
            return true;
        }

        /// <summary>
        /// 命令（打开页面）
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A name outside MixButtomPageCmd throws ArgumentException, and
            // a parameter that is not a string throws InvalidCastException.
            MixButtomPageCmd cmd = (MixButtomPageCmd)Enum.Parse(typeof(MixButtomPageCmd), (string)parameter, true);
            switch (cmd)
            {
                // Unlike the sub-page view models, the host starts no page thread and sets no mode
                // on OPEN.
                case MixButtomPageCmd.OPEN:
                    {
                        IsEnabled = true;
                        break;
                    }
                // Each MB_* case follows one pattern: set CurPage to the sub-page's relative view
                // path and turn navigation off. Adding a sub-page therefore takes a new enum
                // value, a case here, and a case with the same path string under SUB_CLOSE.
                case MixButtomPageCmd.MB_EQ:
                    {
                        CurPage = new Uri("Pages/Keyboard/Lt64/MB/MB_Eq/MB_EqView.xaml", UriKind.Relative);
                        // Choosing another MB_* while one is shown just replaces CurPage. The
                        // earlier sub-page's view model gets no CLOSE from this code.
                        IsNaviEnabled = false;

                        break;
                    }
                case MixButtomPageCmd.MB_BREATH:
                    {
                        CurPage = new Uri("Pages/Keyboard/Lt64/MB/MB_Breath/MB_BreathView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;

                        break;
                    }
                case MixButtomPageCmd.MB_NORMALLY:
                    {
                        CurPage = new Uri("Pages/Keyboard/Lt64/MB/MB_Normally/MB_NormallyView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;

                        break;
                    }
                case MixButtomPageCmd.MB_ROLL:
                    {
                        CurPage = new Uri("Pages/Keyboard/Lt64/MB/MB_Roll/MB_RollView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;

                        break;
                    }
                case MixButtomPageCmd.MB_RIPPLE:
                    {
                        CurPage = new Uri("Pages/Keyboard/Lt64/MB/MB_Ripple/MB_RippleView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;

                        break;
                    }
                case MixButtomPageCmd.MB_GRADIENT:
                    {
                        CurPage = new Uri("Pages/Keyboard/Lt64/MB/MB_Gradient/MB_GradientView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;

                        break;
                    }
                case MixButtomPageCmd.MB_STREAM:
                    {
                        CurPage = new Uri("Pages/Keyboard/Lt64/MB/MB_Stream/MB_StreamView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;

                        break;
                    }
                case MixButtomPageCmd.MB_WIND:
                    {
                        CurPage = new Uri("Pages/Keyboard/Lt64/MB/MB_Wind/MB_WindView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;

                        break;
                    }
                case MixButtomPageCmd.MB_WAVE:
                    {
                        CurPage = new Uri("Pages/Keyboard/Lt64/MB/MB_Wave/MB_WaveView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;

                        break;
                    }
                // MB_WvViewModel's LoadedCmd_Execute sends OPEN to itself. Its CLOSE, sent from
                // SUB_CLOSE, resets mre and sets its IsEnabled false, after which its WvColor
                // setter ignores writes.
                case MixButtomPageCmd.MB_WV:
                    {
                        CurPage = new Uri("Pages/Keyboard/Lt64/MB/MB_Wv/MB_WvView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;

                        break;
                    }
                case MixButtomPageCmd.MB_RAIN:
                    {
                        CurPage = new Uri("Pages/Keyboard/Lt64/MB/MB_Rain/MB_RainView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;

                        break;
                    }
                case MixButtomPageCmd.MB_LADDER:
                    {
                        CurPage = new Uri("Pages/Keyboard/Lt64/MB/MB_Ladder/MB_LadderView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;

                        break;
                    }
                case MixButtomPageCmd.MB_STAR:
                    {
                        CurPage = new Uri("Pages/Keyboard/Lt64/MB/MB_Star/MB_StarView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;

                        break;
                    }
                case MixButtomPageCmd.MB_ASSOCIATE:
                    {
                        CurPage = new Uri("Pages/Keyboard/Lt64/MB/MB_Associate/MB_AssociateView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;

                        break;
                    }
                case MixButtomPageCmd.MB_CROSS:
                    {
                        CurPage = new Uri("Pages/Keyboard/Lt64/MB/MB_Cross/MB_CrossView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;

                        break;
                    }
                case MixButtomPageCmd.MB_MOBA:
                    {
                        CurPage = new Uri("Pages/Keyboard/Lt64/MB/MB_Moba/MB_MobaView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;

                        break;
                    }
                case MixButtomPageCmd.MB_FPS:
                    {
                        CurPage = new Uri("Pages/Keyboard/Lt64/MB/MB_Fps/MB_FpsView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;

                        break;
                    }
                case MixButtomPageCmd.MB_ROTATION:
                    {
                        CurPage = new Uri("Pages/Keyboard/Lt64/MB/MB_Rotation/MB_RotationView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;

                        break;
                    }
                case MixButtomPageCmd.MB_BUMP:
                    {
                        CurPage = new Uri("Pages/Keyboard/Lt64/MB/MB_Bump/MB_BumpView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;

                        break;
                    }
                case MixButtomPageCmd.MB_BLINK:
                    {
                        CurPage = new Uri("Pages/Keyboard/Lt64/MB/MB_Blink/MB_BlinkView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;

                        break;
                    }
                case MixButtomPageCmd.MB_DONUT:
                    {
                        CurPage = new Uri("Pages/Keyboard/Lt64/MB/MB_Donut/MB_DonutView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;

                        break;
                    }
                case MixButtomPageCmd.MB_LOVE:
                    {
                        CurPage = new Uri("Pages/Keyboard/Lt64/MB/MB_Love/MB_LoveView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;

                        break;
                    }
                case MixButtomPageCmd.MB_HELIX:
                    {
                        CurPage = new Uri("Pages/Keyboard/Lt64/MB/MB_Helix/MB_HelixView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;

                        break;
                    }
                // CurPage is left set here, and SUB_CLOSE_OVER is what clears it. A full close is
                // SUB_CLOSE followed by SUB_CLOSE_OVER, which UnloadedCmd_Execute does inline.
                case MixButtomPageCmd.SUB_CLOSE:
                    {
                        // Requiring navigation to be off makes a repeated SUB_CLOSE a no-op. The
                        // first one sets IsNaviEnabled to true, so the second skips the whole
                        // block.
                        if (CurPage != null && IsNaviEnabled == false)
                        {
                            // The path text must match the Uri text used in the open cases above;
                            // a path with no matching case gets no CLOSE, but navigation is
                            // still turned back on.
                            switch (CurPage.ToString())
                            {
                                // A relative Uri returns its original string from ToString, so
                                // each label is compared with the exact text passed to new Uri in
                                // the open cases.
                                case "Pages/Keyboard/Lt64/MB/MB_Eq/MB_EqView.xaml":
                                    {
                                        MB_EqViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "Pages/Keyboard/Lt64/MB/MB_Breath/MB_BreathView.xaml":
                                    {
                                        MB_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                // The labels are in a different order from the open cases, but the
                                // lookup is by string, so the order has no effect.
                                case "Pages/Keyboard/Lt64/MB/MB_Gradient/MB_GradientView.xaml":
                                    {
                                        MB_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "Pages/Keyboard/Lt64/MB/MB_Normally/MB_NormallyView.xaml":
                                    {
                                        MB_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "Pages/Keyboard/Lt64/MB/MB_Stream/MB_StreamView.xaml":
                                    {
                                        MB_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "Pages/Keyboard/Lt64/MB/MB_Wind/MB_WindView.xaml":
                                    {
                                        MB_WindViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "Pages/Keyboard/Lt64/MB/MB_Wave/MB_WaveView.xaml":
                                    {
                                        MB_WaveViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                // Reading Instance creates the MB_WvViewModel singleton if nothing
                                // has read it before, so CLOSE can reach a view model that was
                                // never opened.
                                case "Pages/Keyboard/Lt64/MB/MB_Wv/MB_WvView.xaml":
                                    {
                                        MB_WvViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "Pages/Keyboard/Lt64/MB/MB_Rain/MB_RainView.xaml":
                                    {
                                        MB_RainViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "Pages/Keyboard/Lt64/MB/MB_Ladder/MB_LadderView.xaml":
                                    {
                                        MB_LadderViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "Pages/Keyboard/Lt64/MB/MB_Star/MB_StarView.xaml":
                                    {
                                        MB_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "Pages/Keyboard/Lt64/MB/MB_Roll/MB_RollView.xaml":
                                    {
                                        MB_RollViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "Pages/Keyboard/Lt64/MB/MB_Ripple/MB_RippleView.xaml":
                                    {
                                        MB_RippleViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "Pages/Keyboard/Lt64/MB/MB_Associate/MB_AssociateView.xaml":
                                    {
                                        MB_AssociateViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "Pages/Keyboard/Lt64/MB/MB_Cross/MB_CrossView.xaml":
                                    {
                                        MB_CrossViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "Pages/Keyboard/Lt64/MB/MB_Moba/MB_MobaView.xaml":
                                    {
                                        MB_MobaViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "Pages/Keyboard/Lt64/MB/MB_Fps/MB_FpsView.xaml":
                                    {
                                        MB_FpsViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "Pages/Keyboard/Lt64/MB/MB_Rotation/MB_RotationView.xaml":
                                    {
                                        MB_RotationViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "Pages/Keyboard/Lt64/MB/MB_Bump/MB_BumpView.xaml":
                                    {
                                        MB_BumpViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "Pages/Keyboard/Lt64/MB/MB_Blink/MB_BlinkView.xaml":
                                    {
                                        MB_BlinkViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "Pages/Keyboard/Lt64/MB/MB_Donut/MB_DonutView.xaml":
                                    {
                                        MB_DonutViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "Pages/Keyboard/Lt64/MB/MB_Love/MB_LoveView.xaml":
                                    {
                                        MB_LoveViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "Pages/Keyboard/Lt64/MB/MB_Helix/MB_HelixView.xaml":
                                    {
                                        MB_HelixViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                            }

                            // Runs after the CLOSE call, whether or not a label matched.
                            IsNaviEnabled = true;
                        }

                        break;
                    }
                // Clears CurPage only. Navigation and the sub-page view model are left as
                // SUB_CLOSE set them.
                case MixButtomPageCmd.SUB_CLOSE_OVER:
                    {
                        // With CurPage null, a later SUB_CLOSE does nothing until an MB_* command
                        // sets a page again.
                        CurPage = null;
                        break;
                    }
            }
        }
    }
}
