/*
 * Drives a container page that chooses a light mode or opens one of several effect sub-pages, and
 * it locks navigation while a sub-page is open. DC, DC_PLUS and PWM only set NavigationViewModel's
 * LightMode. Each MB_ command points CurPage at a URI taken from the string table and turns
 * IsNaviEnabled off. SUB_CLOSE finds the sub-page's view model by comparing CurPage against those
 * same entries, sends it the command from entry 16882, and turns navigation back on. CurPage
 * itself is cleared only by SUB_CLOSE_OVER or by unloading the page.
 */
using System;
using System.Windows;

namespace RenraDex.Keyboard.IFDNL68
{
    public class MixButtomViewModel : Helpers.ViewModelBase
    {
        private static MixButtomViewModel _instance;
        /// <summary>
        /// The shared instance is created on the first read. Assigning Instance replaces it for
        /// every later reader.
        /// </summary>
        public static MixButtomViewModel Instance
        {
            get
            {
                return _instance ?? (_instance = new MixButtomViewModel());
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Starts true. It becomes false whenever a sub-page is opened and true again when
        /// SUB_CLOSE finds one open. PropertyChanged is raised on every assignment, even when the
        /// value is unchanged.
        /// </summary>
        private bool _IsNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get { return this._IsNaviEnabled; }
            set
            {
                this._IsNaviEnabled = value;
                RaisePropertyChanged("IsNaviEnabled");
            }
        }
        /// <summary>
        /// Starts visible. Like IsNaviEnabled, it raises PropertyChanged on every assignment.
        /// </summary>
        private bool _ScrollTipVisible = true;
        public bool ScrollTipVisible
        {
            get { return this._ScrollTipVisible; }
            set
            {
                this._ScrollTipVisible = value;
                RaisePropertyChanged("ScrollTipVisible");
            }
        }
        /// <summary>
        /// Runs the command named by string-table entry 16800, which must parse as a
        /// MixButtomPageCmd member.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(StringTable.Get(16800));
        }
        /// <summary>
        /// If a sub-page is still open, it is sent its exit command through SUB_CLOSE and CurPage
        /// is cleared before the base unload runs. A later load therefore starts with no sub-page.
        /// Nothing is sent when CurPage is already null.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (CurPage != null)
            {
                this.PageCmd_Execute(MixButtomPageCmd.SUB_CLOSE.ToString());
                CurPage = null;
            }
            base.UnloadedCmd_Execute(parameter);
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A non-string parameter fails the cast, and an unknown name
            // makes Enum.Parse throw.
            MixButtomPageCmd pageCmd = (MixButtomPageCmd)Enum.Parse(typeof(MixButtomPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case MixButtomPageCmd.OPEN:
                    {
                        IsEnabled = true;
                    }
                    break;
                // The three modes map to LightMode values 1, 2 and 3. No page or navigation state
                // changes here.
                case MixButtomPageCmd.DC:
                    {
                        NavigationViewModel.Instance.LightMode = 1;
                    }
                    break;
                case MixButtomPageCmd.DC_PLUS:
                    {
                        NavigationViewModel.Instance.LightMode = 2;
                    }
                    break;
                case MixButtomPageCmd.PWM:
                    {
                        NavigationViewModel.Instance.LightMode = 3;
                    }
                    break;

                // Each sub-page command builds a relative URI from its own table entry and
                // disables navigation. That disabled state is what SUB_CLOSE later checks before
                // it sends an exit command.
                case MixButtomPageCmd.MB_EQ:
                    {
                        CurPage = new Uri(StringTable.Get(20870), UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_BREATH:
                    {
                        CurPage = new Uri(StringTable.Get(20902), UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_NORMALLY:
                    {
                        CurPage = new Uri(StringTable.Get(20942), UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_ROLL:
                    {
                        CurPage = new Uri(StringTable.Get(20986), UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_RIPPLE:
                    {
                        CurPage = new Uri(StringTable.Get(21022), UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_GRADIENT:
                    {
                        CurPage = new Uri(StringTable.Get(21062), UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_STREAM:
                    {
                        CurPage = new Uri(StringTable.Get(21106), UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_WIND:
                    {
                        CurPage = new Uri(StringTable.Get(26558), UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_STAR:
                    {
                        CurPage = new Uri(StringTable.Get(21146), UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;

                case MixButtomPageCmd.SUB_CLOSE:
                    {
                        // With no sub-page, or with navigation already enabled, SUB_CLOSE does
                        // nothing. Sending it twice therefore reaches the sub-page's view model
                        // only once.
                        if (CurPage != null)
                        {
                            if (IsNaviEnabled == false)  //导航栏没启用才会退出子灯效,锁定页面时导航不启用
                            {
                                string curPage = CurPage.ToString();  //退出子灯光时,在退出页面之前先发送一次退出命令,防止灯效错乱
                                // The same table entries that built CurPage select the target view
                                // model. If CurPage matches none of them, no exit command is sent,
                                // but navigation is still re-enabled.
                                if (curPage == StringTable.Get(20870))
                                    MB_EqViewModel.Instance.PageCmd.Execute(StringTable.Get(16882));
                                else if (curPage == StringTable.Get(20902))
                                    MB_BreathViewModel.Instance.PageCmd.Execute(StringTable.Get(16882));
                                else if (curPage == StringTable.Get(21062))
                                    MB_GradientViewModel.Instance.PageCmd.Execute(StringTable.Get(16882));
                                else if (curPage == StringTable.Get(20942))
                                    MB_NormallyViewModel.Instance.PageCmd.Execute(StringTable.Get(16882));
                                else if (curPage == StringTable.Get(21106))
                                    MB_StreamViewModel.Instance.PageCmd.Execute(StringTable.Get(16882));
                                else if (curPage == StringTable.Get(26558))
                                    MB_WindViewModel.Instance.PageCmd.Execute(StringTable.Get(16882));
                                else if (curPage == StringTable.Get(21146))
                                    MB_StarViewModel.Instance.PageCmd.Execute(StringTable.Get(16882));
                                else if (curPage == StringTable.Get(20986))
                                    MB_RollViewModel.Instance.PageCmd.Execute(StringTable.Get(16882));
                                else if (curPage == StringTable.Get(21022))//波纹
                                    MB_RippleViewModel.Instance.PageCmd.Execute(StringTable.Get(16882));

                                // CurPage is left set here. Only SUB_CLOSE_OVER or the unload
                                // handler clears it.
                                IsNaviEnabled = true;
                            }
                        }
                    }
                    break;
                // Clears CurPage without sending any command and without touching IsNaviEnabled.
                case MixButtomPageCmd.SUB_CLOSE_OVER:
                    {
                        CurPage = null;
                    }
                    break;
                default:
                    break;
            }
        }

    }
}
