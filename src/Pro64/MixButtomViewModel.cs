/*
 * Acts as the parent page for a set of lighting sub-pages. It sets a light mode, opens one
 * sub-page by pointing CurPage at a relative URI, and later sends CLOSE to that sub-page's
 * view-model. PageCmd turns IsNaviEnabled off when it opens a sub-page, and SUB_CLOSE relies on
 * that flag together with CurPage to decide which view-model to close. Unloading runs SUB_CLOSE
 * before clearing CurPage, so an open sub-page is told to stop before its URI is dropped. Both
 * flag setters raise a change notice under a resource text name rather than their own.
 */
using System;
using RenraDex.Helpers;
using static RenraDex.Helpers.Functions;
using namResource = RenraDex.Properties.Resources;
using System.Windows;
using System.Windows.Controls;
using RenraDex.Effects;

namespace RenraDex.Keyboard.Pro64
{
    public class MixButtomViewModel : ViewModelBase
    {
        private static MixButtomViewModel instance;
        /// <summary>
        /// Both flags start true, so navigation is enabled and the scroll tip is shown until
        /// something sets them otherwise.
        /// </summary>
        private bool isNaviEnabled = true, scrollTipVisible = true;

        public MixButtomViewModel()
        {

        }

        public static MixButtomViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MixButtomViewModel();
                return instance;
            }

            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// PageCmd sets this false when a MB_ sub-page opens and true again on SUB_CLOSE or unload.
        /// SUB_CLOSE only acts while it is false.
        /// </summary>
        public bool IsNaviEnabled
        {
            get { return isNaviEnabled; }
            // nameof yields just "light_txt", so that is the name passed to OnPropertyChanged. No
            // notice under IsNaviEnabled is raised here.
            set
            {
                isNaviEnabled = value;
                // 因为写成PC2端那种在StartPoint那不知道为啥不管用(changeTab的时候也不会notify?)
                // 所以直接在改的时候手动更新
                OnPropertyChanged(nameof(StaticResourceNs.light_txt));
            }
        }
        public bool ScrollTipVisible
        {
            get { return scrollTipVisible; }
            // The notice goes out under "scroll_txt1", the name nameof returns, not under
            // ScrollTipVisible.
            set
            {
                scrollTipVisible = value;
                // 因为写成PC2端那种在StartPoint那不知道为啥不管用(changeTab的时候也不会notify?)
                // 所以直接在改的时候手动更新
                OnPropertyChanged(nameof(StaticResourceNs.scroll_txt1));
            }
        }

        #region UI Functions

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(Keys.INIT);
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // An open sub-page gets CLOSE first, so its sender stops.
            PageCmd.Execute("SUB_CLOSE");
            // CurPage is cleared only after SUB_CLOSE, because SUB_CLOSE reads CurPage to pick the
            // sub-page to stop; clearing it first would skip that CLOSE. IsNaviEnabled is then
            // forced true even when SUB_CLOSE found nothing to close.
            if (CurPage != null)
                CurPage = null;
            IsNaviEnabled = true;

            base.UnloadedCmd_Execute(parameter);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // A non-string parameter or an unknown name throws. The switch has no default, so a
            // parsed member without a case does nothing.
            MixButtomPageCmd s = (MixButtomPageCmd)Enum.Parse(typeof(MixButtomPageCmd), (string)parameter, true);
            switch (s)
            {
                case MixButtomPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                // DC, DC_PLUS and PWM set NavigationViewModel.Instance.LightMode to 1, 2 and 3 and
                // leave CurPage and IsNaviEnabled alone.
                case MixButtomPageCmd.DC:
                    NavigationViewModel.Instance.LightMode = 1;
                    break;
                case MixButtomPageCmd.DC_PLUS:
                    NavigationViewModel.Instance.LightMode = 2;
                    break;
                case MixButtomPageCmd.PWM:
                    NavigationViewModel.Instance.LightMode = 3;
                    break;
                // Each MB_ case points CurPage at its page key as a relative URI and turns
                // IsNaviEnabled off, which arms SUB_CLOSE for that page.
                case MixButtomPageCmd.MB_EQ:
                    CurPage = new Uri(Keys.MB_EqPage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_BREATH:
                    CurPage = new Uri(Keys.MB_BreathPage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_NORMALLY:
                    CurPage = new Uri(Keys.MB_NormallyPage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_ROLL:
                    CurPage = new Uri(Keys.MB_RollPage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_RIPPLE:
                    CurPage = new Uri(Keys.MB_RipplePage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_GRADIENT:
                    CurPage = new Uri(Keys.MB_GradientPage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STREAM:
                    CurPage = new Uri(Keys.MB_StreamPage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_WIND:
                    CurPage = new Uri(Keys.MB_WindPage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STAR:
                    CurPage = new Uri(Keys.MB_StarPage, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.SUB_CLOSE:
                    // With no page set, or with navigation already enabled, SUB_CLOSE does
                    // nothing, so a second SUB_CLOSE in a row sends no further CLOSE.
                    if (CurPage != null && !IsNaviEnabled)
                    {
                        // 这个页选择跳出时关闭对应页面下的线程
                        switch (CurPage.ToString())
                        {
                            case Keys.MB_EqPage:
                                MB_EqViewModel.Instance.PageCmd.Execute(Keys.CLOSE);
                                break;
                            case Keys.MB_BreathPage:
                                MB_BreathViewModel.Instance.PageCmd.Execute(Keys.CLOSE);
                                break;
                            case Keys.MB_GradientPage:
                                MB_GradientViewModel.Instance.PageCmd.Execute(Keys.CLOSE);
                                break;
                            case Keys.MB_NormallyPage:
                                MB_NormallyViewModel.Instance.PageCmd.Execute(Keys.CLOSE);
                                break;
                            case Keys.MB_StreamPage:
                                MB_StreamViewModel.Instance.PageCmd.Execute(Keys.CLOSE);
                                break;
                            case Keys.MB_WindPage:
                                MB_WindViewModel.Instance.PageCmd.Execute(Keys.CLOSE);
                                break;
                            case Keys.MB_StarPage:
                                MB_StarViewModel.Instance.PageCmd.Execute(Keys.CLOSE);
                                break;
                            case Keys.MB_RollPage:
                                MB_RollViewModel.Instance.PageCmd.Execute(Keys.CLOSE);
                                break;
                            case Keys.MB_RipplePage:
                                MB_RippleViewModel.Instance.PageCmd.Execute(Keys.CLOSE);
                                break;
                        }

                        IsNaviEnabled = true;
                    }
                    break;
                case MixButtomPageCmd.SUB_CLOSE_OVER:
                    // SUB_CLOSE_OVER clears CurPage without closing anything, while SUB_CLOSE
                    // alone leaves CurPage set.
                    CurPage = null;
                    break;
                // CLOSE has no effect on this page itself.
                case MixButtomPageCmd.CLOSE:
                    break;
            }
        }


        #endregion

    }
}
