/*
 * Hosts the circle-effect pages. Each effect command does three things: it clears MC_Sync on the
 * navigation view model, points CurPage at that effect's relative XAML view, and turns
 * IsNaviEnabled off. SUB_CLOSE maps the current page URI back to that effect's shared view model,
 * sends it the CLOSE string, and turns navigation back on. SUB_CLOSE_OVER drops CurPage. Because
 * SUB_CLOSE acts only while a page is set and navigation is off, it must come before
 * SUB_CLOSE_OVER, or the effect never receives CLOSE. Loading sends OPEN through the same command
 * path, which enables the view.
 */
using RenraDex.Common;
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.M64F
{
    public class MixCircleViewModel : ViewModelBase
    {
        public override void LoadedCmd_Execute(object parameter)
        {
            // The enum name is sent as a string because PageCmd_Execute parses its parameter from
            // a string.
            PageCmd.Execute(MixCirclePageCmd.OPEN.ToString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            // Every page command is allowed at any time. The guard against closing twice lives
            // inside SUB_CLOSE, not here.
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case. An unknown name throws, and a non-string parameter fails in
            // the cast.
            MixCirclePageCmd cmd = (MixCirclePageCmd)Enum.Parse(typeof(MixCirclePageCmd), (String)parameter, true);

            switch (cmd)
            {
                case MixCirclePageCmd.OPEN:
                    {
                        IsEnabled = true;
                    }
                    break;


                #region MC                
                // All effect cases below repeat the same three steps. Adding an effect needs a
                // case here, a view at the given relative path, and a case under SUB_CLOSE with
                // the exact same URI text.
                case MixCirclePageCmd.MC_APM_STREAM:              
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("View/M64F/MixCircle/MC_ApmStreamView.xaml", UriKind.Relative);
                    // With navigation off, an effect page counts as open. This is the state
                    // SUB_CLOSE checks before closing it.
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STREAM:             
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("View/M64F/MixCircle/MC_StreamView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("View/M64F/MixCircle/MC_GradientView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STAR:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("View/M64F/MixCircle/MC_StarView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_NORMALLY:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("View/M64F/MixCircle/MC_NormallyView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BREATH:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("View/M64F/MixCircle/MC_BreathView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("View/M64F/MixCircle/MC_ApmGradientView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BLINK:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("View/M64F/MixCircle/MC_BlinkView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixCirclePageCmd.MC_APM_REPTILE:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("View/M64F/MixCircle/MC_ApmReptileView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_TIMER:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("View/M64F/MixCircle/MC_TimerView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BUMP:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("View/M64F/MixCircle/MC_BumpView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_LAZER:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("View/M64F/MixCircle/MC_LazerView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_HORSE:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("View/M64F/MixCircle/MC_HorseView.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                #endregion

                case MixCirclePageCmd.SUB_CLOSE:
                    {
                        // With no page, or with navigation already back on, there is nothing to
                        // close. A repeated SUB_CLOSE therefore sends no second CLOSE.
                        if (CurPage != null && IsNaviEnabled == false)
                        {
                            // The page is matched by the text of its URI, so each label must equal
                            // the string used when opening, character for character. A URI with no
                            // matching label sends no CLOSE, but navigation is still turned back
                            // on.
                            switch (CurPage.ToString())
                            {
                                case "View/M64F/MixCircle/MC_ApmStreamView.xaml":
                                    // Each effect has its own shared instance. It receives CLOSE
                                    // through its own page command, just as it would from its
                                    // view.
                                    MC_ApmStreamViewModel.Instance.PageCmd.Execute(PageCmd_Str.CLOSE);

                                    break;
                                case "View/M64F/MixCircle/MC_StreamView.xaml":
                                    MC_StreamViewModel.Instance.PageCmd.Execute(PageCmd_Str.CLOSE);
                                    break;
                                case "View/M64F/MixCircle/MC_GradientView.xaml":
                                    MC_GradientViewModel.Instance.PageCmd.Execute(PageCmd_Str.CLOSE);
                                    break;
                                case "View/M64F/MixCircle/MC_StarView.xaml":
                                    MC_StarViewModel.Instance.PageCmd.Execute(PageCmd_Str.CLOSE);
                                    break;
                                case "View/M64F/MixCircle/MC_NormallyView.xaml":
                                    MC_NormallyViewModel.Instance.PageCmd.Execute(PageCmd_Str.CLOSE);
                                    break;
                                case "View/M64F/MixCircle/MC_BreathView.xaml":
                                    MC_BreathViewModel.Instance.PageCmd.Execute(PageCmd_Str.CLOSE);
                                    break;
                                case "View/M64F/MixCircle/MC_ApmGradientView.xaml":
                                    MC_ApmGradientViewModel.Instance.PageCmd.Execute(PageCmd_Str.CLOSE);
                                    break;
                                case "View/M64F/MixCircle/MC_BlinkView.xaml":
                                    MC_BlinkViewModel.Instance.PageCmd.Execute(PageCmd_Str.CLOSE);
                                    break;

                                case "View/M64F/MixCircle/MC_ApmReptileView.xaml":
                                    MC_ApmReptileViewModel.Instance.PageCmd.Execute(PageCmd_Str.CLOSE);
                                    break;
                                case "View/M64F/MixCircle/MC_TimerView.xaml":
                                    MC_TimerViewModel.Instance.PageCmd.Execute(PageCmd_Str.CLOSE);
                                    break;
                                case "View/M64F/MixCircle/MC_BumpView.xaml":
                                    MC_BumpViewModel.Instance.PageCmd.Execute(PageCmd_Str.CLOSE);
                                    break;
                                case "View/M64F/MixCircle/MC_LazerView.xaml":
                                    MC_LazerViewModel.Instance.PageCmd.Execute(PageCmd_Str.CLOSE);
                                    break;
                                case "View/M64F/MixCircle/MC_HorseView.xaml":
                                    MC_HorseViewModel.Instance.PageCmd.Execute(PageCmd_Str.CLOSE);
                                    break;
                            }

                            // Navigation is turned on while CurPage stays set, so the page remains
                            // shown until SUB_CLOSE_OVER clears it.
                            IsNaviEnabled = true;
                        }
                    }

                    break;
                case MixCirclePageCmd.SUB_CLOSE_OVER:
                    {                       
                        // After this, SUB_CLOSE does nothing until an effect command sets CurPage
                        // again.
                        CurPage =null;                    
                    }
                    break;
            }
        }

        /// <summary>
        /// This is true while no effect page is open, and it starts true. The setter notifies on
        /// every assignment, even when the value does not change.
        /// </summary>
        public bool IsNaviEnabled
        {
            get { return _IsNaviEnabled; }
            set { _IsNaviEnabled = value; Notify("IsNaviEnabled"); }
        }
        private Boolean _IsNaviEnabled = true;




        #region single
        /// <summary>
        /// The instance is created on first get and shared by every caller of Instance. Setting
        /// null makes the next get create a new one with navigation enabled and no page.
        /// </summary>
        private static MixCircleViewModel _Instance;
        public static MixCircleViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MixCircleViewModel();
                }
                return MixCircleViewModel._Instance;
            }
            set { MixCircleViewModel._Instance = value; }
        }
        #endregion

    }

    /// <summary>The page command the circle page sends to the effect page it leaves.</summary>
    public static class PageCmd_Str
    {
        public const string CLOSE = "CLOSE";
    }
}
