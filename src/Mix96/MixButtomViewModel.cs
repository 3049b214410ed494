/*
 * Switches a child frame between the MB_ effect pages. Each MB_ command points CurPage at one page
 * and turns the navigation bar off. SUB_CLOSE finds the open page by comparing CurPage with the
 * same lookup strings, sends that page's view model a close command and turns navigation back on.
 * In this class CurPage is cleared by SUB_CLOSE_OVER and on unload, not by SUB_CLOSE.
 * IsNaviEnabled and ScrollTipVisible are plain flags that notify bindings whenever they are set.
 */
using System;

namespace RenraDex.Keyboard.Mix96
{
    public class MixButtomViewModel : Helpers.ViewModelBase
    {
        private static MixButtomViewModel _Instance;
        /// <summary>
        /// Created lazily on first read; assigning null makes the next read build a new instance.
        /// </summary>
        public static MixButtomViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MixButtomViewModel();
                }
                return _Instance;
            }

            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Starts true, so navigation is usable until an MB_ command opens a child page.
        /// </summary>
        private bool _IsNaviEnabled = true;
        /// <summary>
        /// 导航栏使能
        /// </summary>
        public bool IsNaviEnabled
        {
            get { return _IsNaviEnabled; }
            // Raises the change notification on every set, even when the value is unchanged.
            set
            {
                _IsNaviEnabled = value;
                OnPropertyChanged(Lan.Instance["20416"]);
            }
        }

        /// <summary>
        /// Starts true; nothing in this class changes it, so any change comes through the setter.
        /// </summary>
        private bool _ScrollTipVisible = true;
        /// <summary>
        /// 滚轮提示可见性
        /// </summary>
        public bool ScrollTipVisible
        {
            get { return _ScrollTipVisible; }
            set
            {
                _ScrollTipVisible = value;
                OnPropertyChanged(Lan.Instance["20834"]);
            }
        }


        #region 页面控制指令

        /// <summary>
        /// Runs PageCmd with a looked-up string, which has to parse as a MixButtomPageCmd member or
        /// PageCmd_Execute throws.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(Lan.Instance["16800"]);
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Clearing CurPage on unload drops the child frame's page, so the next load starts
            // with no child page shown. SUB_CLOSE first closes that page and turns navigation
            // back on.
            if (CurPage != null)
            {
                PageCmd.Execute(MixButtomPageCmd.SUB_CLOSE.ToString());
                CurPage = null;
            }
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MixButtomPageCmd member, matched without
            // regard to case; a non-string throws InvalidCastException.
            MixButtomPageCmd param = (MixButtomPageCmd)Enum.Parse(typeof(MixButtomPageCmd), (string)parameter, true);
            switch (param)
            {
                case MixButtomPageCmd.OPEN:
                    // OPEN only enables the page: it sets no CurPage, starts no thread and leaves
                    // IsNaviEnabled alone.
                    IsEnabled = true;
                    break;
                case MixButtomPageCmd.MB_EQ:
                    // Each MB_ case points CurPage at a relative Uri built from a lookup string
                    // and disables navigation; the child's own view model is not told to open
                    // here.
                    CurPage = new Uri(Lan.Instance["20870"], UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_BREATH:
                    CurPage = new Uri(Lan.Instance["20902"], UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_NORMALLY:
                    CurPage = new Uri(Lan.Instance["20942"], UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_ROLL:
                    CurPage = new Uri(Lan.Instance["20986"], UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_RIPPLE:
                    CurPage = new Uri(Lan.Instance["21022"], UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_GRADIENT:
                    CurPage = new Uri(Lan.Instance["21062"], UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STREAM:
                    CurPage = new Uri(Lan.Instance["21106"], UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_WIND:
                    CurPage = new Uri(Lan.Instance["26558"], UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_WAVE:
                    CurPage = new Uri(Lan.Instance["26594"], UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_RAIN:
                    CurPage = new Uri(Lan.Instance["26630"], UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_LADDER:
                    CurPage = new Uri(Lan.Instance["26666"], UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STAR:
                    CurPage = new Uri(Lan.Instance["21146"], UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_ASSOCIATE:
                    CurPage = new Uri(Lan.Instance["26706"], UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.SUB_CLOSE:
                    // Runs only while a child page is set and navigation is off, so a second
                    // SUB_CLOSE after navigation is back on does nothing, even though CurPage is
                    // still set.
                    if (CurPage != null && IsNaviEnabled == false)
                    {
                        // Relies on CurPage.ToString() giving back the string the MB_ case built
                        // the Uri from; the checks below use the same lookup keys as those cases.
                        string curpage = CurPage.ToString();
                        if (curpage == Lan.Instance["20870"])
                        {
                            // Each match sends that page's singleton a PageCmd with one shared
                            // lookup string. For MB_StreamViewModel, MB_WaveViewModel and
                            // MB_WindViewModel, that string must parse as a member of their
                            // command enums, or their PageCmd_Execute throws.
                            MB_EqViewModel.Instance.PageCmd.Execute(Lan.Instance["16882"]);
                        }
                        else if (curpage == Lan.Instance["20902"])
                        {
                            MB_BreathViewModel.Instance.PageCmd.Execute(Lan.Instance["16882"]);
                        }
                        else if (curpage == Lan.Instance["21062"])
                        {
                            MB_GradientViewModel.Instance.PageCmd.Execute(Lan.Instance["16882"]);
                        }
                        else if (curpage == Lan.Instance["20942"])
                        {
                            MB_NormallyViewModel.Instance.PageCmd.Execute(Lan.Instance["16882"]);
                        }
                        else if (curpage == Lan.Instance["21106"])
                        {
                            MB_StreamViewModel.Instance.PageCmd.Execute(Lan.Instance["16882"]);
                        }
                        else if (curpage == Lan.Instance["26558"])
                        {
                            MB_WindViewModel.Instance.PageCmd.Execute(Lan.Instance["16882"]);
                        }
                        else if (curpage == Lan.Instance["26594"])
                        {
                            MB_WaveViewModel.Instance.PageCmd.Execute(Lan.Instance["16882"]);
                        }
                        else if (curpage == Lan.Instance["26630"])
                        {
                            MB_RainViewModel.Instance.PageCmd.Execute(Lan.Instance["16882"]);
                        }
                        else if (curpage == Lan.Instance["26666"])
                        {
                            MB_LadderViewModel.Instance.PageCmd.Execute(Lan.Instance["16882"]);
                        }
                        else if (curpage == Lan.Instance["20986"])
                        {
                            MB_RollViewModel.Instance.PageCmd.Execute(Lan.Instance["16882"]);
                        }
                        else if (curpage == Lan.Instance["21022"])
                        {
                            MB_RippleViewModel.Instance.PageCmd.Execute(Lan.Instance["16882"]);
                        }
                        else if (curpage == Lan.Instance["21146"])
                        {
                            MB_StarViewModel.Instance.PageCmd.Execute(Lan.Instance["16882"]);
                        }
                        else if (curpage == Lan.Instance["26706"])
                        {
                            MB_AssociateViewModel.Instance.PageCmd.Execute(Lan.Instance["16882"]);
                        }
                        // Navigation is turned back on after the child has been closed, and also
                        // when CurPage matches none of the listed pages.
                        IsNaviEnabled = true;
                    }
                    break;
                case MixButtomPageCmd.SUB_CLOSE_OVER:
                    // SUB_CLOSE leaves CurPage set, and this case is what clears it after a close.
                    CurPage = null;
                    break;
                default:
                    // Any other parsed member falls through here and changes nothing.
                    break;
            }
        }
        #endregion
    }
}
