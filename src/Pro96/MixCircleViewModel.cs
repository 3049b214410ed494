/*
 * Drives the mixed-colour menu page and routes between its sub-pages. Each sub-page command clears
 * NavigationViewModel.Instance.MC_Sync, points CurPage at that sub-page's relative Uri and sets
 * IsNaviEnabled to false to mark a sub-page as open. SUB_CLOSE maps the current Uri back to the
 * matching sub-page view model singleton, runs its PageCmd and sets IsNaviEnabled back to true.
 * SUB_CLOSE_OVER then clears CurPage. SUB_CLOSE must come before SUB_CLOSE_OVER, because the close
 * step needs CurPage to find the open sub-page.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.Pro96
{
    /// <summary>
    /// 键盘-混彩 页面的 ViewModel
    /// </summary>
    public class MixCircleViewModel : ViewModelBase
    {
        #region 单例
        private static MixCircleViewModel instance;
        /// <summary>
        /// Created on first read. The setter replaces the shared instance, and null makes the next
        /// read create another.
        /// </summary>
        public static MixCircleViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MixCircleViewModel();
                }
                return instance;

            }

            set
            {
                instance = value;
            }
        }
        #endregion
        #region 属性

        /// <summary>
        /// The setter raises a change notification on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public bool IsNaviEnabled { get => _IsNaviEnabled; set { _IsNaviEnabled = value; OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(20416)); } }


        /// <summary>
        /// Starts true, meaning no sub-page is open. SUB_CLOSE acts only while it is false.
        /// </summary>
        private bool _IsNaviEnabled = true;         //是否允许页面跳转
        #endregion

        public override void LoadedCmd_Execute(object parameter)
        {
            //发送命令让这个页面进入工作状态
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Expects a string naming a MixCirclePageCmd member, in any letter case. A non-string
            // fails the cast, and null or an unknown name makes Enum.Parse throw.
            MixCirclePageCmd mp = (MixCirclePageCmd)Enum.Parse(typeof(MixCirclePageCmd), (string)parameter, true);

            // OPEN here only enables the menu controls. Unlike the sub-page view models, it starts
            // no page thread and leaves MC_Mode alone. Values not listed fall through with no
            // effect.
            switch (mp)
            {
                //进入页面
                case MixCirclePageCmd.OPEN:
                    #region OPEN
                    {
                        //启用菜单页面的导航控件
                        IsEnabled = true;
                        break;
                    }
                #endregion
                //进入  AMP流水 子页面
                case MixCirclePageCmd.MC_APM_STREAM:
                    {
                        // Every sub-page case repeats these three steps with its own Uri text.
                        // That same text must also appear in the SUB_CLOSE chain, or the
                        // sub-page's close command is never sent.
                        NavigationViewModel.Instance.MC_Sync = false;
                        // The Uri is relative and built from the exact string that SUB_CLOSE later
                        // compares against CurPage.ToString().
                        CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(26752), UriKind.Relative);
                        // Cleared here and set back only by SUB_CLOSE, so the flag stays false
                        // while a sub-page is shown.
                        IsNaviEnabled = false;
                        break;
                    }
                //进入  流水 子页面
                case MixCirclePageCmd.MC_STREAM:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(26798), UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                //进入  流光 子页面
                case MixCirclePageCmd.MC_GRADIENT:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(26838), UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                //进入  星空 子页面
                case MixCirclePageCmd.MC_STAR:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(26882), UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                //进入  常亮 子页面
                case MixCirclePageCmd.MC_NORMALLY:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(26918), UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                //进入  呼吸 子页面
                case MixCirclePageCmd.MC_BREATH:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(26962), UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                //进入  AMP流光 子页面
                case MixCirclePageCmd.MC_APM_GRADIENT:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(27002), UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                //进入  闪烁 子页面
                case MixCirclePageCmd.MC_BLINK:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(27052), UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                //进入  AMP爬行 子页面
                case MixCirclePageCmd.MC_APM_REPTILE:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(27090), UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }


                //当子页面离开时
                case MixCirclePageCmd.SUB_CLOSE:
                    {
                        //获取当前导航地址
                        if (CurPage != null && !IsNaviEnabled)
                        {
                            // The guard lets SUB_CLOSE act once per opened sub-page. Afterwards
                            // IsNaviEnabled is true, so a repeated SUB_CLOSE does nothing until
                            // another sub-page case clears it. The text is checked against each
                            // sub-page string in turn, and only the first match is closed.
                            string curPage = CurPage.ToString();

                            //如果是AMP流水页
                            if (curPage == ObfuscatorRuntime.HiddenStrings.Get(26752))
                            {
                                //执行当前页面关闭命令
                                MC_ApmStreamViewModel.Instance.PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16882));
                            }
                            //如果是流水页
                            else if (curPage == ObfuscatorRuntime.HiddenStrings.Get(26798))
                            {
                                //执行当前页面关闭命令
                                MC_StreamViewModel.Instance.PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16882));
                            }
                            //如果是流光页
                            else if (curPage == ObfuscatorRuntime.HiddenStrings.Get(26838))
                            {
                                //执行当前页面关闭命令
                                MC_GradientViewModel.Instance.PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16882));
                            }
                            //如果是星空页
                            else if (curPage == ObfuscatorRuntime.HiddenStrings.Get(26882))
                            {
                                //执行当前页面关闭命令
                                MC_StarViewModel.Instance.PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16882));
                            }
                            //如果是呼吸页
                            else if (curPage == ObfuscatorRuntime.HiddenStrings.Get(26962))
                            {
                                //执行当前页面关闭命令
                                MC_BreathViewModel.Instance.PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16882));
                            }
                            //如果是AMP流光页
                            else if (curPage == ObfuscatorRuntime.HiddenStrings.Get(27002))
                            {
                                //执行当前页面关闭命令
                                MC_ApmGradientViewModel.Instance.PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16882));
                            }
                            //如果是常亮页
                            else if (curPage == ObfuscatorRuntime.HiddenStrings.Get(26918))
                            {
                                //执行当前页面关闭命令
                                MC_NormallyViewModel.Instance.PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16882));
                            }
                            //如果是闪烁页
                            else if (curPage == ObfuscatorRuntime.HiddenStrings.Get(27052))
                            {
                                //执行当前页面关闭命令
                                MC_BlinkViewModel.Instance.PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16882));
                            }
                            //如果是AMP爬行页
                            else if (curPage == ObfuscatorRuntime.HiddenStrings.Get(27090))
                            {
                                //执行当前页面关闭命令
                                MC_ApmReptileViewModel.Instance.PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16882));
                            }

                            // Reached whether or not a string matched, so an unknown CurPage still
                            // re-enables navigation. CurPage itself keeps the old Uri until
                            // SUB_CLOSE_OVER.
                            IsNaviEnabled = true;
                        }
                        break;

                    }
                // Kept separate from SUB_CLOSE. Once CurPage is null, a later SUB_CLOSE skips its
                // guard and cannot tell which sub-page to close.
                case MixCirclePageCmd.SUB_CLOSE_OVER:
                    {
                        // Leaves IsNaviEnabled unchanged. If SUB_CLOSE was never sent, the flag
                        // stays false while CurPage is null, and the next sub-page command sets it
                        // to false again.
                        CurPage = null;
                        break;
                    }
            }
        }
    }
}
