/*
 * Navigates among the SK108 mixed-circle sub-effect pages. It sets CurPage to one sub page and
 * keeps IsNaviEnabled false while that page is shown. Each MC_ command clears
 * NavigationViewModel.Instance.MC_Sync, points CurPage at a fixed relative XAML path and disables
 * navigation. SUB_CLOSE maps the current path back to that page's singleton view model, sends it
 * CLOSE and re-enables navigation; SUB_CLOSE_OVER then drops CurPage. The path strings are the
 * only link between opening and closing a page, so each literal must be the same in both places.
 */
using System;
using System.Runtime.CompilerServices;

namespace RenraDex.Keyboard.SK108
{
    public class MixCircleViewModel : Helpers.ViewModelBase
    {
        #region 单例

        private static MixCircleViewModel instance = (MixCircleViewModel)null;

        /// <summary>
        /// Created on first read. Assigning null makes the next read create a new instance.
        /// </summary>
        public static MixCircleViewModel Instance
        {
            get
            {
                if (MixCircleViewModel.instance == null)
                {
                    MixCircleViewModel.instance = new MixCircleViewModel();
                }
                return MixCircleViewModel.instance;
            }
            set { MixCircleViewModel.instance = value; }
        }
        #endregion

        #region 变量
        /// <summary>
        /// Raises a change on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsNaviEnabled
        {
            get { return this.isNaviEnabled; }
            set
            {
                this.isNaviEnabled = value;
                this.RaisePropertyChanged("IsNaviEnabled");
            }
        }

        /// <summary>
        /// Starts true, so navigation is available before any sub page is opened.
        /// </summary>
        private bool isNaviEnabled = true;
        #endregion

        #region 命令
        public override void LoadedCmd_Execute(object parameter)
        {
            // Forwards to PageCmd with "OPEN", which here only sets IsEnabled.
            this.PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse; an unknown name or a non-string parameter throws. A parsed
            // member with no case below falls through and does nothing.
            MixCirclePageCmd mixCirclePageCmd = (MixCirclePageCmd)System.Enum.Parse(typeof(MixCirclePageCmd), (string)parameter, true);
            switch (mixCirclePageCmd)
            {
                case MixCirclePageCmd.OPEN:
                    {
                        // OPEN touches neither CurPage nor IsNaviEnabled.
                        this.IsEnabled = true;
                        return;
                    }
                case MixCirclePageCmd.MC_APM_STREAM:
                    {
                        // Each of the nine MC_ cases runs the same three steps in this order; only
                        // the path differs.
                        NavigationViewModel.Instance.MC_Sync = false;
                        // This path string is compared word for word in SUB_CLOSE, so a change
                        // here needs the matching change there.
                        this.CurPage = new Uri("Mode_LightBand/RenraDex.Keyboard.SK108.Mode_MixCircle.ApmStream/MC_ApmStream.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                        return;
                    }
                case MixCirclePageCmd.MC_STREAM:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        this.CurPage = new Uri("Mode_LightBand/RenraDex.Keyboard.SK108.Stream/MC_Stream.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                        return;
                    }
                case MixCirclePageCmd.MC_GRADIENT:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        this.CurPage = new Uri("Mode_LightBand/RenraDex.Keyboard.SK108.Gradient/MC_Gradient.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                        return;
                    }
                case MixCirclePageCmd.MC_STAR:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        this.CurPage = new Uri("Mode_LightBand/RenraDex.Keyboard.SK108.Star/MC_Star.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                        return;
                    }
                case MixCirclePageCmd.MC_NORMALLY:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        this.CurPage = new Uri("Mode_LightBand/RenraDex.Keyboard.SK108.Normally/MC_Normally.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                        return;
                    }
                case MixCirclePageCmd.MC_BREATH:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        this.CurPage = new Uri("Mode_LightBand/RenraDex.Keyboard.SK108.Breath/MC_Breath.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                        return;
                    }
                case MixCirclePageCmd.MC_APM_GRADIENT:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        this.CurPage = new Uri("Mode_LightBand/RenraDex.Keyboard.SK108.Mode_MixCircle.ApmGradient/MC_ApmGradient.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                        return;
                    }
                case MixCirclePageCmd.MC_BLINK:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        this.CurPage = new Uri("Mode_LightBand/RenraDex.Keyboard.SK108.Blink/MC_Blink.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                        return;
                    }
                case MixCirclePageCmd.MC_APM_REPTILE:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        this.CurPage = new Uri("Mode_LightBand/RenraDex.Keyboard.SK108.Mode_MixCircle.ApmReptile/MC_ApmReptile.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                        return;
                    }
                case MixCirclePageCmd.SUB_CLOSE:
                    {
                        // Acts only when a page is set and navigation is still disabled. A second
                        // SUB_CLOSE therefore sends no second CLOSE, because navigation is already
                        // re-enabled.
                        if (this.CurPage != default(Uri))
                        {
                            if (!this.IsNaviEnabled)
                            {
                                // Uses the relative Uri's string form for the comparisons. The
                                // first matching path decides which singleton view model gets
                                // CLOSE.
                                string a = this.CurPage.ToString();
                                if (a == "Mode_LightBand/RenraDex.Keyboard.SK108.Mode_MixCircle.ApmStream/MC_ApmStream.xaml")
                                {
                                    MC_ApmStreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                }
                                else
                                {
                                    if (a == "Mode_LightBand/RenraDex.Keyboard.SK108.Stream/MC_Stream.xaml")
                                    {
                                        MC_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                    }
                                    else
                                    {
                                        if (a == "Mode_LightBand/RenraDex.Keyboard.SK108.Gradient/MC_Gradient.xaml")
                                        {
                                            MC_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                        }
                                        else
                                        {
                                            if (a == "Mode_LightBand/RenraDex.Keyboard.SK108.Star/MC_Star.xaml")
                                            {
                                                MC_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                            }
                                            else
                                            {
                                                if (a == "Mode_LightBand/RenraDex.Keyboard.SK108.Breath/MC_Breath.xaml")
                                                {
                                                    MC_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                                }
                                                else
                                                {
                                                    if (a == "Mode_LightBand/RenraDex.Keyboard.SK108.Normally/MC_Normally.xaml")
                                                    {
                                                        MC_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                                    }
                                                    else
                                                    {
                                                        if (a == "Mode_LightBand/RenraDex.Keyboard.SK108.Mode_MixCircle.ApmGradient/MC_ApmGradient.xaml")
                                                        {
                                                            MC_ApmGradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                                        }
                                                        else
                                                        {
                                                            if (a == "Mode_LightBand/RenraDex.Keyboard.SK108.Blink/MC_Blink.xaml")
                                                            {
                                                                MC_BlinkViewModel.Instance.PageCmd.Execute("CLOSE");
                                                            }
                                                            else
                                                            {
                                                                // If the path matches none of the nine literals, no
                                                                // CLOSE is sent.
                                                                if (a == "Mode_LightBand/RenraDex.Keyboard.SK108.Mode_MixCircle.ApmReptile/MC_ApmReptile.xaml")
                                                                {
                                                                    MC_ApmReptileViewModel.Instance.PageCmd.Execute("CLOSE");
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // Navigation is re-enabled whether or not a path matched.
                                this.IsNaviEnabled = true;
                            }
                        }
                        break;
                    }
                case MixCirclePageCmd.SUB_CLOSE_OVER:
                    {
                        // Must follow SUB_CLOSE. Clearing CurPage first would make SUB_CLOSE skip
                        // its work, leaving the sub page open and IsNaviEnabled false.
                        this.CurPage = null;
                        break;
                    }
            }
        }
        #endregion
    }
}
