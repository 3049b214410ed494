/*
 * Switches between the lighting mode pages and tracks which one is shown. Each mode command turns
 * MC_Sync off, sets CurPage to a relative URI read from resources and sets IsNaviEnabled to false.
 * SUB_CLOSE acts only after such a command. It matches the CurPage text to one mode view model,
 * sends that view model's PageCmd a command string from resources, and turns navigation back on.
 * SUB_CLOSE_OVER then clears CurPage, so the order is mode command, SUB_CLOSE, SUB_CLOSE_OVER.
 */
using Helpers;
using System;

namespace RenraDex.Keyboard.Mix96
{
    public class MixCircleViewModel : ViewModelBase
    {
        #region --- Field ---
        #endregion

        #region --- Instance ---
        /// <summary>
        /// Lazily created on first read. The public setter can replace or clear it.
        /// </summary>
        private static MixCircleViewModel _Instance = null;
        public static MixCircleViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MixCircleViewModel();
                return _Instance;
            }
            set { _Instance = value; }
        }
        #endregion

        #region --- Function ---
        #endregion

        #region --- Property ---
        // 导航栏是否可用
        private bool _IsNaviEnabled = true;
        /// <summary>
        /// Starts true. The setter raises change notification on every assignment, even an
        /// unchanged one, using a property name looked up from resources.
        /// </summary>
        public bool IsNaviEnabled
        {
            get { return _IsNaviEnabled; }
            set
            {
                _IsNaviEnabled = value;
                NotifyPropertyChanged(AppResource.GetString("Auto_Mark_.cs_readme.txt_20390"));
            }
        }
        #endregion

        #region --- Command Response ---
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading runs the page's own PageCmd with a command string from resources, so it is
            // handled by the switch below.
            PageCmd.Execute(AppResource.GetString("Auto_Mark_.cs_readme.txt_13329"));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Expects a string naming a MixCirclePageCmd member, ignoring case. A non-string or
            // unknown name throws.
            MixCirclePageCmd cmd = (MixCirclePageCmd)Enum.Parse(typeof(MixCirclePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MixCirclePageCmd.OPEN:
                    // OPEN only marks the page enabled. It does not touch MC_Sync, CurPage or
                    // navigation.
                    IsEnabled = true;
                    break;
                // Every mode case below repeats the same three steps with its own resource key. It
                // turns MC_Sync off, sets CurPage, and sets IsNaviEnabled to false, which
                // SUB_CLOSE later requires.
                case MixCirclePageCmd.MC_APM_STREAM:
                    #region --- Sync Close ---
                    NavigationViewModel.Instance.MC_Sync = false; // 关闭云端
                    #endregion
                    CurPage = new Uri(AppResource.GetString("Auto_Mark_.cs_readme.txt_26760"), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STREAM:
                    #region --- Sync Close ---
                    NavigationViewModel.Instance.MC_Sync = false; // 关闭云端
                    #endregion
                    CurPage = new Uri(AppResource.GetString("Auto_Mark_.cs_readme.txt_26806"), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_GRADIENT:
                    #region --- Sync Close ---
                    NavigationViewModel.Instance.MC_Sync = false; // 关闭云端
                    #endregion
                    CurPage = new Uri(AppResource.GetString("Auto_Mark_.cs_readme.txt_26832"), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STAR:
                    #region --- Sync Close ---
                    NavigationViewModel.Instance.MC_Sync = false; // 关闭云端
                    #endregion
                    CurPage = new Uri(AppResource.GetString("Auto_Mark_.cs_readme.txt_26858"), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_NORMALLY:
                    #region --- Sync Close ---
                    NavigationViewModel.Instance.MC_Sync = false; // 关闭云端
                    #endregion
                    CurPage = new Uri(AppResource.GetString("Auto_Mark_.cs_readme.txt_26906"), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BREATH:
                    #region --- Sync Close ---
                    NavigationViewModel.Instance.MC_Sync = false; // 关闭云端
                    #endregion
                    CurPage = new Uri(AppResource.GetString("Auto_Mark_.cs_readme.txt_26936"), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_GRADIENT:
                    #region --- Sync Close ---
                    NavigationViewModel.Instance.MC_Sync = false; // 关闭云端
                    #endregion
                    CurPage = new Uri(AppResource.GetString("Auto_Mark_.cs_readme.txt_26983"), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BLINK:
                    #region --- Sync Close ---
                    NavigationViewModel.Instance.MC_Sync = false; // 关闭云端
                    #endregion
                    CurPage = new Uri(AppResource.GetString("Auto_Mark_.cs_readme.txt_27043"), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_REPTILE:
                    #region --- Sync Close ---
                    NavigationViewModel.Instance.MC_Sync = false; // 关闭云端
                    #endregion
                    CurPage = new Uri(AppResource.GetString("Auto_Mark_.cs_readme.txt_27093"), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.SUB_CLOSE:
                    // A null CurPage would make ToString throw. With IsNaviEnabled already true, a
                    // second SUB_CLOSE in a row does nothing.
                    if (CurPage != null && !IsNaviEnabled)
                    {
                        // Matching uses the exact relative URI text. If the text from a mode case
                        // differs from every literal here, no view model is sent a command, but
                        // navigation is still turned back on.
                        switch (CurPage.ToString())
                        {
                            case "Keyboard/Mix96/MC_ApmStream/MC_ApmStreamView.xaml":
                                // Each branch sends the same resource command string to one
                                // singleton's PageCmd. For MC_StreamViewModel and
                                // MC_StarViewModel, this runs their PageCmd_Execute, where the
                                // parsed command decides whether mre is reset.
                                MC_ApmStreamViewModel.Instance.PageCmd.Execute(AppResource.GetString("Auto_Mark_.cs_readme.txt_16916"));
                                break;
                            case "Keyboard/Mix96/MC_Stream/MC_StreamView.xaml":
                                MC_StreamViewModel.Instance.PageCmd.Execute(AppResource.GetString("Auto_Mark_.cs_readme.txt_16916"));
                                break;
                            case "Keyboard/Mix96/MC_Gradient/MC_GradientView.xaml":
                                MC_GradientViewModel.Instance.PageCmd.Execute(AppResource.GetString("Auto_Mark_.cs_readme.txt_16916"));
                                break;
                            case "Keyboard/Mix96/MC_Star/MC_StarView.xaml":
                                MC_StarViewModel.Instance.PageCmd.Execute(AppResource.GetString("Auto_Mark_.cs_readme.txt_16916"));
                                break;
                            case "Keyboard/Mix96/MC_Breath/MC_BreathView.xaml":
                                MC_BreathViewModel.Instance.PageCmd.Execute(AppResource.GetString("Auto_Mark_.cs_readme.txt_16916"));
                                break;
                            case "Keyboard/Mix96/MC_ApmGradient/MC_ApmGradientView.xaml":
                                MC_ApmGradientViewModel.Instance.PageCmd.Execute(AppResource.GetString("Auto_Mark_.cs_readme.txt_16916"));
                                break;
                            case "Keyboard/Mix96/MC_Normally/MC_NormallyView.xaml":
                                MC_NormallyViewModel.Instance.PageCmd.Execute(AppResource.GetString("Auto_Mark_.cs_readme.txt_16916"));
                                break;
                            case "Keyboard/Mix96/MC_Blink/MC_BlinkView.xaml":
                                MC_BlinkViewModel.Instance.PageCmd.Execute(AppResource.GetString("Auto_Mark_.cs_readme.txt_16916"));
                                break;
                            case "Keyboard/Mix96/MC_ApmReptile/MC_ApmReptileView.xaml":
                                MC_ApmReptileViewModel.Instance.PageCmd.Execute(AppResource.GetString("Auto_Mark_.cs_readme.txt_16916"));
                                break;
                        }
                        // Runs whether or not a case matched, so SUB_CLOSE always ends with
                        // navigation enabled once its guard passes.
                        IsNaviEnabled = true;
                    }
                    break;
                case MixCirclePageCmd.SUB_CLOSE_OVER:
                    // After this, SUB_CLOSE is skipped until a mode command sets CurPage again.
                    CurPage = null;
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
