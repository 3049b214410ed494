/*
 * Hosts the lighting-effect sub-pages. Each effect command points CurPage at that effect's
 * relative XAML URI and turns navigation off. SUB_CLOSE looks up the shown URI, sends OPEN to the
 * matching effect view model's singleton, which starts that effect, and turns navigation back on.
 * SUB_CLOSE_OVER then clears CurPage. Unloading the page runs the same SUB_CLOSE step when a
 * sub-page is still set, then clears CurPage itself.
 */
using RenraDex.Helpers;
using System;
using System.Windows;

namespace RenraDex.Keyboard.MOON65
{
    //**************************************
    //抽象类ViewModelBase
    //-初始化操作：
    //-绑定数据变化
    //**************************************
    public class MixButtomViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily on first read; the public setter allows replacement.
        /// </summary>
        private static MixButtomViewModel _instance;
        /// <summary>
        /// 获取当前视图模型单例实例
        /// </summary>
        public static MixButtomViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MixButtomViewModel();//如果没有实例则创建一个实例
                }

                return _instance;//返回当前实例
            }

            set
            {
                _instance = value;
            }
        }

        //当前视图模型用到的并需要和UI交互的属性和字段
        private bool _IsNaviEnabled = true;//导航栏使能状态
        public bool IsNaviEnabled
        {
            get { return _IsNaviEnabled; }
            // Raises change notification on every assignment, even when the value is the same.
            set
            {
                _IsNaviEnabled = value;
                OnPropertyChanged(nameof(IsNaviEnabled));
            }
        }

        /// <summary>
        /// Starts true and, like IsNaviEnabled, notifies on every assignment.
        /// </summary>
        private bool _ScrollTipVisible = true;//滚动显示提示可见性
        public bool ScrollTipVisible
        {
            get { return _ScrollTipVisible; }
            set
            {
                _ScrollTipVisible = value;
                OnPropertyChanged(nameof(ScrollTipVisible));
            }
        }

        //业务逻辑函数
        public override void LoadedCmd_Execute(Object parameter)
        {
            // PAGE_CMD_INIT is parsed as mb_page_cmd below; if it names a member with no case,
            // nothing happens.
            PageCmd.Execute(GlobalValue.PAGE_CMD_INIT);
        }

        public override void UnloadedCmd_Execute(Object parameter)
        {
            // Runs the close step only when a sub-page is still set. Clearing CurPage here is
            // needed because no SUB_CLOSE_OVER follows on unload.
            if(CurPage != null)
            {
                // "sub_close" matches SUB_CLOSE because Enum.Parse ignores case here. That routes
                // through the URI lookup, so the effect still gets its OPEN.
                PageCmd.Execute("sub_close");
                CurPage = null;//销毁当前子界面
            }
        }

        public override bool PageCmd_CanExecute(Object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(Object parameter)
        {
            //判断参数
            mb_page_cmd cmd = (mb_page_cmd)System.Enum.Parse(typeof(mb_page_cmd), (String)parameter, true);

            switch (cmd)
            {
                case mb_page_cmd.OPEN://页面打开指令
                    // OPEN only enables the page; no thread is started for this view model.
                    IsEnabled = true;
                    break;

                // Each effect case sets the sub-page URI and disables navigation. The URI string
                // must match the corresponding SUB_CLOSE case character for character, or closing
                // that page sends no OPEN.
                case mb_page_cmd.MB_EQ:
                    //切换子级页面
                    CurPage = new Uri("Keyboard/MOON65/MB_Eq.xaml", UriKind.Relative);
                    // Disabling navigation arms the SUB_CLOSE guard; without it SUB_CLOSE would
                    // skip the OPEN forwarding.
                    IsNaviEnabled = false;
                    break;

                case mb_page_cmd.MB_BREATH:
                    //切换子级页面
                    CurPage = new Uri("Keyboard/MOON65/MB_Breath.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case mb_page_cmd.MB_NORMALLY:
                    //切换子级页面
                    CurPage = new Uri("Keyboard/MOON65/MB_Normally.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case mb_page_cmd.MB_ROLL:
                    //切换子级页面
                    CurPage = new Uri("Keyboard/MOON65/MB_Roll.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case mb_page_cmd.MB_RIPPLE:
                    //切换子级页面
                    CurPage = new Uri("Keyboard/MOON65/MB_Ripple.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case mb_page_cmd.MB_GRADIENT:
                    //切换子级页面
                    CurPage = new Uri("Keyboard/MOON65/MB_Gradient.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case mb_page_cmd.MB_STREAM:
                    //切换子级页面
                    CurPage = new Uri("Keyboard/MOON65/MB_Stream.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case mb_page_cmd.MB_WIND:
                    //切换子级页面
                    CurPage = new Uri("Keyboard/MOON65/MB_Wind.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case mb_page_cmd.MB_WAVE:
                    //切换子级页面
                    CurPage = new Uri("Keyboard/MOON65/MB_Wave.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                // Selecting this page leads, on SUB_CLOSE, to MB_WvViewModel's OPEN, which starts
                // its thread and sets MB_Mode.
                case mb_page_cmd.MB_WV:
                    //切换子级页面
                    CurPage = new Uri("Keyboard/MOON65/MB_Wv.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case mb_page_cmd.MB_RAIN:
                    //切换子级页面
                    CurPage = new Uri("Keyboard/MOON65/MB_Rain.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case mb_page_cmd.MB_LADDER:
                    //切换子级页面
                    CurPage = new Uri("Keyboard/MOON65/MB_Ladder.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case mb_page_cmd.MB_STAR:
                    //切换子级页面
                    CurPage = new Uri("Keyboard/MOON65/MB_Star.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case mb_page_cmd.MB_ASSOCIATE:
                    //切换子级页面
                    CurPage = new Uri("Keyboard/MOON65/MB_Associate.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case mb_page_cmd.MB_CROSS:
                    //切换子级页面
                    CurPage = new Uri("Keyboard/MOON65/MB_Cross.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case mb_page_cmd.MB_MOBA:
                    //切换子级页面
                    CurPage = new Uri("Keyboard/MOON65/MB_Moba.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case mb_page_cmd.MB_FPS:
                    //切换子级页面
                    CurPage = new Uri("Keyboard/MOON65/MB_Fps.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case mb_page_cmd.MB_ROTATION:
                    //切换子级页面
                    CurPage = new Uri("Keyboard/MOON65/MB_Rotation.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                // A repeated effect command just replaces CurPage; navigation is already off, so
                // nothing else changes.
                case mb_page_cmd.MB_BUMP:
                    //切换子级页面
                    CurPage = new Uri("Keyboard/MOON65/MB_Bump.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case mb_page_cmd.MB_BLINK:
                    //切换子级页面
                    CurPage = new Uri("Keyboard/MOON65/MB_Blink.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case mb_page_cmd.MB_DONUT:
                    //切换子级页面
                    CurPage = new Uri("Keyboard/MOON65/MB_Donut.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case mb_page_cmd.MB_LOVE:
                    //切换子级页面
                    CurPage = new Uri("Keyboard/MOON65/MB_Love.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case mb_page_cmd.MB_HELIX:
                    //切换子级页面
                    CurPage = new Uri("Keyboard/MOON65/MB_Helix.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case mb_page_cmd.SUB_CLOSE://子级页面发来关闭指令
                    // The guard makes a second SUB_CLOSE a no-op once navigation is back on, so an
                    // effect is not opened twice. With no page set, nothing happens.
                    if (CurPage != null && !IsNaviEnabled)
                    {
                        //接着发送开启指令并切换页面
                        switch (CurPage.ToString())
                        {
                            case "Keyboard/MOON65/MB_Eq.xaml":
                                // Forwards OPEN to the effect's singleton, creating it on first
                                // use if needed.
                                MB_EqViewModel.Instance.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);
                                break;

                            case "Keyboard/MOON65/MB_Breath.xaml":
                                MB_BreathViewModel.Instance.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);
                                break;

                            case "Keyboard/MOON65/MB_Gradient.xaml":
                                MB_GradientViewModel.Instance.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);
                                break;

                            case "Keyboard/MOON65/MB_Normally.xaml":
                                MB_NormallyViewModel.Instance.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);
                                break;

                            case "Keyboard/MOON65/MB_Stream.xaml":
                                MB_StreamViewModel.Instance.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);
                                break;

                            case "Keyboard/MOON65/MB_Wind.xaml":
                                MB_WindViewModel.Instance.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);
                                break;

                            case "Keyboard/MOON65/MB_Wave.xaml":
                                MB_WaveViewModel.Instance.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);
                                break;

                            case "Keyboard/MOON65/MB_Rain.xaml":
                                MB_RainViewModel.Instance.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);
                                break;

                            case "Keyboard/MOON65/MB_Ladder.xaml":
                                MB_LadderViewModel.Instance.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);
                                break;

                            case "Keyboard/MOON65/MB_Star.xaml":
                                MB_StarViewModel.Instance.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);
                                break;

                            case "Keyboard/MOON65/MB_Roll.xaml":
                                MB_RollViewModel.Instance.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);
                                break;

                            case "Keyboard/MOON65/MB_Ripple.xaml":
                                MB_RippleViewModel.Instance.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);
                                break;

                            case "Keyboard/MOON65/MB_Wv.xaml":
                                // Leads to MB_WvViewModel's OPEN, which starts its page thread,
                                // sets MB_Mode and increments newTaskID.
                                MB_WvViewModel.Instance.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);
                                break;

                            case "Keyboard/MOON65/MB_Rotation.xaml":
                                MB_RotationViewModel.Instance.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);
                                break;
                            case "Keyboard/MOON65/MB_Cross.xaml":
                                MB_CrossViewModel.Instance.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);
                                break;

                            case "Keyboard/MOON65/MB_Moba.xaml":
                                MB_MobaViewModel.Instance.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);
                                break;

                            case "Keyboard/MOON65/MB_Fps.xaml":
                                MB_FpsViewModel.Instance.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);
                                break;

                            case "Keyboard/MOON65/MB_Helix.xaml":
                                MB_HelixViewModel.Instance.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);
                                break;

                            case "Keyboard/MOON65/MB_Love.xaml":
                                MB_LoveViewModel.Instance.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);
                                break;

                            case "Keyboard/MOON65/MB_Bump.xaml":
                                MB_BumpViewModel.Instance.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);
                                break;

                            case "Keyboard/MOON65/MB_Blink.xaml":
                                MB_BlinkViewModel.Instance.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);
                                break;

                            case "Keyboard/MOON65/MB_Donut.xaml":
                                MB_DonutViewModel.Instance.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);
                                break;

                            case "Keyboard/MOON65/MB_Associate.xaml":
                                MB_AssociateViewModel.Instance.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);
                                break;

                            // An unrecognised URI sends no OPEN, yet navigation is still turned
                            // back on below.
                            default: break;
                        }

                        // Navigation is turned back on before CurPage is cleared, which waits for
                        // SUB_CLOSE_OVER.
                        IsNaviEnabled = true;
                    }

                    break;

                // Clears the page without touching IsNaviEnabled. If it arrives before SUB_CLOSE,
                // the guard above then sees no page, and that effect is never sent OPEN.
                case mb_page_cmd.SUB_CLOSE_OVER://子级页面发来关闭指令
                    CurPage = null;//销毁当前子界面
                    break;
            }
        }
    }
}
