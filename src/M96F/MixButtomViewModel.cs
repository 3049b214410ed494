/*
 * Hosts the list of lighting sub-pages and tracks which one is shown. A page command named after
 * an effect sets CurPage to that page's XAML path and locks navigation through IsNaviEnabled.
 * SUB_CLOSE sends CLOSE to the view model that owns the shown page and unlocks navigation, and
 * SUB_CLOSE_OVER then clears CurPage. Loading runs OPEN, which only enables this view model;
 * unloading clears CurPage and unlocks navigation. A shown page's own view model opens itself, as
 * MB_WvViewModel does from its LoadedCmd.
 */
using System;
using System.Windows;

using Helpers;

namespace RenraDex.Keyboard.M96F
{
    public class MixButtomViewModel : ViewModelBase
    {
        #region 单例模式
        /// <summary>
        /// The constructor is public, so other instances can exist beside the one Instance returns.
        /// SUB_CLOSE always addresses the sub-pages through their Instance properties.
        /// </summary>
        public MixButtomViewModel()
        {
        }

        /// <summary>
        /// Created lazily on the first read of Instance. The setter can replace it with another
        /// object.
        /// </summary>
        private static MixButtomViewModel _instance;

        public static MixButtomViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MixButtomViewModel();
                }

                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        #endregion

        /// <summary>
        /// True whenever no sub-page is open. Every effect case below sets it false, and SUB_CLOSE
        /// or unloading set it true again. SUB_CLOSE acts only while it is false.
        /// </summary>
        private Boolean _IsNaviEnabled = true;

        public Boolean IsNaviEnabled
        {
            get
            {
                return this._IsNaviEnabled;
            }
            set
            {
                // PropertyChanged is raised on every assignment, even when the value is the same.
                this._IsNaviEnabled = value;
                OnPropertyChanged("IsNaviEnabled");
            }
        }

        /// <summary>
        /// Starts true. No method of this class changes it, so it changes only through its setter.
        /// </summary>
        private Boolean _ScrollTipVisible = true;

        public Boolean ScrollTipVisible
        {
            get
            {
                return _ScrollTipVisible;
            }
            set
            {
                // Like IsNaviEnabled, this setter notifies on every assignment, whether or not the
                // value changed.
                _ScrollTipVisible = value;
                this.OnPropertyChanged("ScrollTipVisible");
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Clearing CurPage here bypasses SUB_CLOSE, so the open sub-page's view model is not
            // sent CLOSE on this path.
            if (this.CurPage != null)
            {
                this.CurPage = null;
            }

            // Navigation is unlocked whether or not a sub-page was showing.
            IsNaviEnabled = true;
        }

        public override Boolean PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Names match case-insensitively, so "mb_wv" selects MB_WV. An unknown name makes
            // Enum.Parse throw, and a parameter that is not a string fails the cast.
            MixButtomPageCmd cmdindex = (MixButtomPageCmd)Enum.Parse(typeof(MixButtomPageCmd), (String)parameter, true);

            switch (cmdindex)
            {
                // OPEN only enables this view model. It neither picks a page nor changes
                // navigation.
                case MixButtomPageCmd.OPEN:

                    IsEnabled = true;

                    break;

                case MixButtomPageCmd.MB_EQ:

                    // This path text is what SUB_CLOSE compares against later, so each open case
                    // and its close case must use exactly the same string. A relative Uri's
                    // ToString returns that string unchanged.
                    this.CurPage = new Uri("CydaVex/Keyboard/V7.0/M96F/MB_EqPage.xaml", UriKind.Relative);

                    // Navigation stays locked while a sub-page is shown. Choosing another effect
                    // now only replaces CurPage, and the previous page's view model receives no
                    // CLOSE unless SUB_CLOSE runs first.
                    IsNaviEnabled = false;

                    break;

                case MixButtomPageCmd.MB_BREATH:

                    this.CurPage = new Uri("CydaVex/Keyboard/V7.0/M96F/MB_BreathPage.xaml", UriKind.Relative);

                    IsNaviEnabled = false;

                    break;

                case MixButtomPageCmd.MB_NORMALLY:

                    this.CurPage = new Uri("CydaVex/Keyboard/V7.0/M96F/MB_NormallyPage.xaml", UriKind.Relative);

                    IsNaviEnabled = false;

                    break;

                case MixButtomPageCmd.MB_ROLL:

                    this.CurPage = new Uri("CydaVex/Keyboard/V7.0/M96F/MB_RollPage.xaml", UriKind.Relative);

                    IsNaviEnabled = false;

                    break;

                case MixButtomPageCmd.MB_RIPPLE:

                    this.CurPage = new Uri("CydaVex/Keyboard/V7.0/M96F/MB_RipplePage.xaml", UriKind.Relative);

                    IsNaviEnabled = false;

                    break;

                case MixButtomPageCmd.MB_GRADIENT:

                    this.CurPage = new Uri("CydaVex/Keyboard/V7.0/M96F/MB_GradientPage.xaml", UriKind.Relative);

                    IsNaviEnabled = false;

                    break;

                case MixButtomPageCmd.MB_STREAM:

                    this.CurPage = new Uri("CydaVex/Keyboard/V7.0/M96F/MB_StreamPage.xaml", UriKind.Relative);

                    IsNaviEnabled = false;

                    break;

                case MixButtomPageCmd.MB_WIND:

                    this.CurPage = new Uri("CydaVex/Keyboard/V7.0/M96F/MB_WindPage.xaml", UriKind.Relative);

                    IsNaviEnabled = false;

                    break;

                case MixButtomPageCmd.MB_WAVE:

                    this.CurPage = new Uri("CydaVex/Keyboard/V7.0/M96F/MB_WavePage.xaml", UriKind.Relative);

                    IsNaviEnabled = false;

                    break;

                case MixButtomPageCmd.MB_RAIN:

                    this.CurPage = new Uri("CydaVex/Keyboard/V7.0/M96F/MB_RainPage.xaml", UriKind.Relative);

                    IsNaviEnabled = false;

                    break;

                case MixButtomPageCmd.MB_LADDER:

                    this.CurPage = new Uri("CydaVex/Keyboard/V7.0/M96F/MB_LadderPage.xaml", UriKind.Relative);

                    IsNaviEnabled = false;

                    break;

                case MixButtomPageCmd.MB_STAR:

                    this.CurPage = new Uri("CydaVex/Keyboard/V7.0/M96F/MB_StarPage.xaml", UriKind.Relative);

                    IsNaviEnabled = false;

                    break;

                case MixButtomPageCmd.MB_ASSOCIATE:

                    this.CurPage = new Uri("CydaVex/Keyboard/V7.0/M96F/MB_AssociatePage.xaml", UriKind.Relative);

                    IsNaviEnabled = false;

                    break;

                case MixButtomPageCmd.MB_CROSS:

                    this.CurPage = new Uri("CydaVex/Keyboard/V7.0/M96F/MB_CrossPage.xaml", UriKind.Relative);

                    IsNaviEnabled = false;

                    break;

                case MixButtomPageCmd.MB_MOBA:

                    this.CurPage = new Uri("CydaVex/Keyboard/V7.0/M96F/MB_MobaPage.xaml", UriKind.Relative);

                    IsNaviEnabled = false;

                    break;

                case MixButtomPageCmd.MB_FPS:

                    this.CurPage = new Uri("CydaVex/Keyboard/V7.0/M96F/MB_FpsPage.xaml", UriKind.Relative);

                    IsNaviEnabled = false;

                    break;

                case MixButtomPageCmd.MB_ROTATION:

                    this.CurPage = new Uri("CydaVex/Keyboard/V7.0/M96F/MB_RotationPage.xaml", UriKind.Relative);

                    IsNaviEnabled = false;

                    break;

                case MixButtomPageCmd.MB_BUMP:

                    this.CurPage = new Uri("CydaVex/Keyboard/V7.0/M96F/MB_BumpPage.xaml", UriKind.Relative);

                    IsNaviEnabled = false;

                    break;

                case MixButtomPageCmd.MB_BLINK:

                    this.CurPage = new Uri("CydaVex/Keyboard/V7.0/M96F/MB_BlinkPage.xaml", UriKind.Relative);

                    IsNaviEnabled = false;

                    break;

                case MixButtomPageCmd.MB_DONUT:

                    this.CurPage = new Uri("CydaVex/Keyboard/V7.0/M96F/MB_DonutPage.xaml", UriKind.Relative);

                    IsNaviEnabled = false;

                    break;

                case MixButtomPageCmd.MB_LOVE:

                    this.CurPage = new Uri("CydaVex/Keyboard/V7.0/M96F/MB_LovePage.xaml", UriKind.Relative);

                    IsNaviEnabled = false;

                    break;

                case MixButtomPageCmd.MB_HELIX:

                    this.CurPage = new Uri("CydaVex/Keyboard/V7.0/M96F/MB_HelixPage.xaml", UriKind.Relative);

                    IsNaviEnabled = false;

                    break;

                case MixButtomPageCmd.MB_WV:

                    // Once this page loads, MB_WvViewModel runs its own OPEN from LoadedCmd, which
                    // starts its page thread and selects the WV mode. Nothing in this case opens
                    // it directly.
                    this.CurPage = new Uri("CydaVex/Keyboard/V7.0/M96F/MB_WvPage.xaml", UriKind.Relative);

                    IsNaviEnabled = false;

                    break;

                // SUB_CLOSE does nothing unless a sub-page is set and navigation is locked. A
                // second SUB_CLOSE, after navigation is already unlocked, is therefore ignored.
                case MixButtomPageCmd.SUB_CLOSE:

                    if (this.CurPage != null && IsNaviEnabled == false)
                    {
                        // Dispatch is by exact path text. A path with no case here gets no CLOSE,
                        // but navigation is still unlocked below. Each of the 23 paths assigned
                        // above has a matching case.
                        switch (this.CurPage.ToString())
                        {
                            case "CydaVex/Keyboard/V7.0/M96F/MB_EqPage.xaml":
                                // Each case goes through the sub-page's Instance. If that
                                // singleton was never created, reading Instance creates it first
                                // and then sends CLOSE to the new object.
                                MB_EqViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "CydaVex/Keyboard/V7.0/M96F/MB_WavePage.xaml":
                                MB_WaveViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "CydaVex/Keyboard/V7.0/M96F/MB_RainPage.xaml":
                                MB_RainViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "CydaVex/Keyboard/V7.0/M96F/MB_LadderPage.xaml":
                                MB_LadderViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "CydaVex/Keyboard/V7.0/M96F/MB_GradientPage.xaml":
                                MB_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "CydaVex/Keyboard/V7.0/M96F/MB_AssociatePage.xaml":
                                MB_AssociateViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "CydaVex/Keyboard/V7.0/M96F/MB_WindPage.xaml":
                                MB_WindViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "CydaVex/Keyboard/V7.0/M96F/MB_NormallyPage.xaml":
                                MB_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "CydaVex/Keyboard/V7.0/M96F/MB_StreamPage.xaml":
                                MB_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "CydaVex/Keyboard/V7.0/M96F/MB_StarPage.xaml":
                                MB_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "CydaVex/Keyboard/V7.0/M96F/MB_RollPage.xaml":
                                MB_RollViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "CydaVex/Keyboard/V7.0/M96F/MB_RipplePage.xaml":
                                MB_RippleViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "CydaVex/Keyboard/V7.0/M96F/MB_BreathPage.xaml":
                                MB_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "CydaVex/Keyboard/V7.0/M96F/MB_CrossPage.xaml":
                                MB_CrossViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "CydaVex/Keyboard/V7.0/M96F/MB_MobaPage.xaml":
                                MB_MobaViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "CydaVex/Keyboard/V7.0/M96F/MB_FpsPage.xaml":
                                MB_FpsViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "CydaVex/Keyboard/V7.0/M96F/MB_RotationPage.xaml":
                                MB_RotationViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "CydaVex/Keyboard/V7.0/M96F/MB_BumpPage.xaml":
                                MB_BumpViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "CydaVex/Keyboard/V7.0/M96F/MB_BlinkPage.xaml":
                                MB_BlinkViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "CydaVex/Keyboard/V7.0/M96F/MB_DonutPage.xaml":
                                MB_DonutViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "CydaVex/Keyboard/V7.0/M96F/MB_LovePage.xaml":
                                MB_LoveViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "CydaVex/Keyboard/V7.0/M96F/MB_HelixPage.xaml":
                                MB_HelixViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;

                            case "CydaVex/Keyboard/V7.0/M96F/MB_WvPage.xaml":
                                // CLOSE resets MB_WvViewModel's mre and disables it, so later
                                // WvColor assignments to it are dropped. Its stored speed and
                                // color stay as they were.
                                MB_WvViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                        }

                        // CurPage is left set here, so the closed page stays assigned until
                        // SUB_CLOSE_OVER clears it.
                        IsNaviEnabled = true;
                    }

                    break;

                // Clears CurPage without sending CLOSE or changing IsNaviEnabled. After SUB_CLOSE
                // it completes the close. Run on its own while a sub-page is open, it drops the
                // page but leaves navigation locked, and a later SUB_CLOSE then finds CurPage null
                // and does nothing.
                case MixButtomPageCmd.SUB_CLOSE_OVER:

                    this.CurPage = null;

                    break;
            }
        }
    }
}
