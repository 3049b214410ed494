/*
 * Hosts the circle-lighting effect pages and switches between them from string commands. Each
 * effect command clears NavigationViewModel.Instance.MC_Sync, points CurPage at that effect's
 * relative XAML page and turns IsNaviEnabled off. SUB_CLOSE then sends "CLOSE" to the singleton
 * view model of the page held in CurPage and turns navigation back on, while SUB_CLOSE_OVER clears
 * CurPage. That order matters, because SUB_CLOSE does nothing once CurPage is null. IsNaviEnabled
 * raises a property change on every set, so bound views follow it.
 */
using System;

namespace RenraDex.Keyboard.LT67
{
    public class MixCircleViewModel : Helpers.ViewModelBase
    {
        /**********************************************************************/
        private static MixCircleViewModel _instance;
        /// <summary>
        /// Lazily created shared instance; the sub-page view models used in SUB_CLOSE are reached
        /// the same way, through their own Instance properties.
        /// </summary>
        public static MixCircleViewModel Instance { get { if (_instance == null) _instance = new MixCircleViewModel(); return _instance; } set { _instance = value; } }
        /**********************************************************************/
        /// <summary>
        /// 加载进页面的初始化
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Routes through PageCmd rather than setting IsEnabled directly, so loading takes the
            // same OPEN path as an OPEN command sent from elsewhere.
            this.PageCmd.Execute(MixCirclePageCmd.OPEN.ToString());
        }
        /// <summary>
        /// Always true, so every command is accepted here and an invalid one fails inside
        /// PageCmd_Execute instead of being blocked.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Matching ignores case, so "mc_star" selects MC_STAR; a null or non-string parameter,
            // or a name not in MixCirclePageCmd, throws.
            MixCirclePageCmd state = (MixCirclePageCmd)Enum.Parse(typeof(MixCirclePageCmd),(string)parameter, true); //获取参数转成需要的枚举
            switch(state) 
            {
                case MixCirclePageCmd.OPEN:
                    // OPEN only enables the host; it leaves CurPage and navigation as they are.
                    this.IsEnabled = true;
                    break;
                // Every effect case runs the same three steps, with only the page path changing:
                // MC_Sync off, CurPage set, navigation locked until SUB_CLOSE. Opening another
                // effect while one is shown replaces CurPage without sending CLOSE to the earlier
                // page's view model.
                case MixCirclePageCmd.MC_APM_STREAM:
                    NavigationViewModel.Instance.MC_Sync = false;
                    this.CurPage = new Uri("OlderPages/MC_APM_Stream.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STREAM:
                    NavigationViewModel.Instance.MC_Sync = false;
                    this.CurPage = new Uri("OlderPages/MC_Stream.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    this.CurPage = new Uri("OlderPages/MC_Gradient.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STAR:
                    NavigationViewModel.Instance.MC_Sync = false;
                    this.CurPage = new Uri("OlderPages/MC_Star.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_NORMALLY:
                    NavigationViewModel.Instance.MC_Sync = false;
                    this.CurPage = new Uri("OlderPages/MC_Normally.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BREATH:
                    NavigationViewModel.Instance.MC_Sync = false;
                    this.CurPage = new Uri("OlderPages/MC_Breath.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    this.CurPage = new Uri("OlderPages/MC_APM_Gradient.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BLINK:
                    NavigationViewModel.Instance.MC_Sync = false;
                    this.CurPage = new Uri("OlderPages/MC_Blink.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_REPTILE:
                    NavigationViewModel.Instance.MC_Sync = false;
                    this.CurPage = new Uri("OlderPages/MC_APM_Reptile.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_TIMER:
                    NavigationViewModel.Instance.MC_Sync = false;
                    this.CurPage = new Uri("OlderPages/MC_Timer.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BUMP:
                    NavigationViewModel.Instance.MC_Sync = false;
                    this.CurPage = new Uri("OlderPages/MC_Bump.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_LAZER:
                    NavigationViewModel.Instance.MC_Sync = false;
                    this.CurPage = new Uri("OlderPages/MC_Lazer.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_HORSE:
                    NavigationViewModel.Instance.MC_Sync = false;
                    this.CurPage = new Uri("OlderPages/MC_Horse.xaml", UriKind.Relative);
                    this.IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.SUB_CLOSE://点击全局缩放事件返回
                    // Runs only while an effect page is shown and navigation is locked. Example:
                    // after MC_STAR, CurPage is "OlderPages/MC_Star.xaml" and IsNaviEnabled is
                    // false, so MC_StarViewModel gets "CLOSE" and navigation is unlocked; a second
                    // SUB_CLOSE then does nothing because IsNaviEnabled is now true.
                    if ( this.CurPage != null && IsNaviEnabled == false )
                    {
                        // Matching uses the exact relative strings given to the Uri constructor
                        // above. If one of those paths is renamed, its case here must be renamed
                        // too, or that page is not closed.
                        switch (this.CurPage.ToString())
                        {
                            case "OlderPages/MC_APM_Stream.xaml":
                                // Each sub-page view model is closed through its own PageCmd with
                                // the literal string "CLOSE".
                                MC_ApmStreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "OlderPages/MC_Stream.xaml":
                                MC_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "OlderPages/MC_Gradient.xaml":
                                MC_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "OlderPages/MC_Star.xaml":
                                MC_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "OlderPages/MC_Breath.xaml":
                                MC_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "OlderPages/MC_APM_Gradient.xaml":
                                MC_ApmGradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "OlderPages/MC_Normally.xaml":
                                MC_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "OlderPages/MC_Blink.xaml":
                                MC_BlinkViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "OlderPages/MC_APM_Reptile.xaml":
                                MC_ApmReptileViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "OlderPages/MC_Timer.xaml":
                                MC_TimerViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "OlderPages/MC_Bump.xaml":
                                MC_BumpViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "OlderPages/MC_Lazer.xaml":
                                MC_LazerViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "OlderPages/MC_Horse.xaml":
                                MC_HorseViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                        }
                        // Runs even when no case matched, so an unrecognised CurPage unlocks
                        // navigation without any sub-page being closed; CurPage itself stays set
                        // until SUB_CLOSE_OVER clears it.
                        this.IsNaviEnabled = true;
                    }
                    break;
                // Clears CurPage only and leaves IsNaviEnabled and MC_Sync as they are; if sent
                // before SUB_CLOSE, it stops SUB_CLOSE from closing the sub-page.
                case MixCirclePageCmd.SUB_CLOSE_OVER:
                    this.CurPage = null;
                    break;
            }
        }
        /// <summary>
        /// Starts true, so navigation is available until an effect page is opened.
        /// </summary>
        private bool _IsNaviEnabled = true;
        /// <summary>
        /// The setter notifies even when the value is unchanged, so SUB_CLOSE and each effect case
        /// always refresh bindings.
        /// </summary>
        public bool IsNaviEnabled { get { return this._IsNaviEnabled; } set { this._IsNaviEnabled = value; NotifyPropertyChanged("IsNaviEnabled"); } }
        /**********************************************************************/
    }
}
