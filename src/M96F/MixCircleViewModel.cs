/*
 * Hosts the sub-page area of the mix-circle editor. Each of thirteen effect commands points
 * CurPage at that effect's XAML page, clears MC_Sync on NavigationViewModel and turns navigation
 * off. SUB_CLOSE maps CurPage back to the view model of the page on show, sends it "Close" and
 * turns navigation back on. SUB_CLOSE_OVER clears CurPage. An effect page must be open before
 * SUB_CLOSE does anything, and SUB_CLOSE only works while CurPage is still set, so it has to come
 * before SUB_CLOSE_OVER.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Timers;

namespace RenraDex.Keyboard.M96F
{
    public class MixCircleViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Makes OnPropertyChanged public so other code can raise change notices for this view
        /// model by property name.
        /// </summary>
        public void OnChangedEvent(string name) => OnPropertyChanged(name);
        #region Singleton
        /// <summary>
        /// Created on the first read of Instance; assigning Instance replaces it, and assigning
        /// null makes the next read build a new one.
        /// </summary>
        static MixCircleViewModel _Instance;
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
            set { _Instance = value; }
        }
        #endregion
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading takes the same command path as the view, and "Open" parses without regard to
            // case into OPEN.
            PageCmd.Execute("Open");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            // Every command is accepted at any time; SUB_CLOSE checks its own state instead.
            return true;
        }
        /// <summary>
        /// True while no effect page is shown and false while one is; SUB_CLOSE reads it as that
        /// flag, and it starts true.
        /// </summary>
        bool _IsNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get { return _IsNaviEnabled; }
            set
            {
                // The change notice is raised on every set, even when the value stays the same.
                _IsNaviEnabled = value;
                OnChangedEvent("IsNaviEnabled");
            }
        }
        public override void PageCmd_Execute(object parameter)
        {
            // A parameter that is not a string fails the cast, and an unmatched name makes
            // Enum.Parse throw ArgumentException.
            MixCirclePageCmd theCmd = (MixCirclePageCmd)Enum.Parse(typeof(MixCirclePageCmd), (string)parameter, true);
            switch (theCmd)
            {
                case MixCirclePageCmd.OPEN:
                    {
                        IsEnabled = true;
                        break;
                    }
                // Every effect case takes the same three steps in the same order. Opening another
                // effect while one is shown only replaces CurPage, so only the page held in
                // CurPage at SUB_CLOSE time gets "Close".
                case MixCirclePageCmd.MC_APM_STREAM:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        // SUB_CLOSE matches CurPage.ToString() against string literals, and for
                        // these plain relative paths that returns the text given here; each path
                        // must stay equal to its case label below.
                        CurPage = new Uri("Keyboard/K96F/Views/MixEnter/MC_ApmStreamView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_STREAM:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("Keyboard/K96F/Views/MixEnter/MC_StreamView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_GRADIENT:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("Keyboard/K96F/Views/MixEnter/MC_GradientView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_STAR:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("Keyboard/K96F/Views/MixEnter/MC_StarView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_NORMALLY:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("Keyboard/K96F/Views/MixEnter/MC_NormallyView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_BREATH:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("Keyboard/K96F/Views/MixEnter/MC_BreathView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_APM_GRADIENT:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("Keyboard/K96F/Views/MixEnter/MC_ApmGradientView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_BLINK:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("Keyboard/K96F/Views/MixEnter/MC_BlinkView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_APM_REPTILE:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("Keyboard/K96F/Views/MixEnter/MC_ApmReptileView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_TIMER:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("Keyboard/K96F/Views/MixEnter/MC_TimerView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_BUMP:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("Keyboard/K96F/Views/MixEnter/MC_BumpView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_LAZER:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("Keyboard/K96F/Views/MixEnter/MC_LazerView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_HORSE:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("Keyboard/K96F/Views/MixEnter/MC_HorseView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }

                // Tells the page on show to close itself, then hands navigation back.
                case MixCirclePageCmd.SUB_CLOSE:
                    {
                        // With no page set, or with navigation already on, nothing is closed and
                        // IsNaviEnabled stays as it is, so a repeated SUB_CLOSE does nothing.
                        if (CurPage != null && !IsNaviEnabled)
                        {
                            // For example, while CurPage holds the stream path, only
                            // MC_StreamViewModel gets "Close".
                            switch (CurPage.ToString())
                            {
                                case "Keyboard/K96F/Views/MixEnter/MC_ApmStreamView.xaml":
                                    {
                                        MC_ApmStreamViewModel.Instance.PageCmd.Execute("Close");
                                    }
                                    break;
                                case "Keyboard/K96F/Views/MixEnter/MC_StreamView.xaml":
                                    {
                                        MC_StreamViewModel.Instance.PageCmd.Execute("Close");
                                    }
                                    break;
                                case "Keyboard/K96F/Views/MixEnter/MC_GradientView.xaml":
                                    {
                                        MC_GradientViewModel.Instance.PageCmd.Execute("Close");
                                    }
                                    break;
                                case "Keyboard/K96F/Views/MixEnter/MC_StarView.xaml":
                                    {
                                        MC_StarViewModel.Instance.PageCmd.Execute("Close");
                                    }
                                    break;
                                case "Keyboard/K96F/Views/MixEnter/MC_BreathView.xaml":
                                    {
                                        MC_BreathViewModel.Instance.PageCmd.Execute("Close");
                                    }
                                    break;
                                case "Keyboard/K96F/Views/MixEnter/MC_ApmGradientView.xaml":
                                    {
                                        MC_ApmGradientViewModel.Instance.PageCmd.Execute("Close");
                                    }
                                    break;
                                case "Keyboard/K96F/Views/MixEnter/MC_NormallyView.xaml":
                                    {
                                        MC_NormallyViewModel.Instance.PageCmd.Execute("Close");
                                    }
                                    break;
                                case "Keyboard/K96F/Views/MixEnter/MC_BlinkView.xaml":
                                    {
                                        MC_BlinkViewModel.Instance.PageCmd.Execute("Close");
                                    }
                                    break;
                                case "Keyboard/K96F/Views/MixEnter/MC_ApmReptileView.xaml":
                                    {
                                        MC_ApmReptileViewModel.Instance.PageCmd.Execute("Close");
                                    }
                                    break;
                                case "Keyboard/K96F/Views/MixEnter/MC_TimerView.xaml":
                                    {
                                        MC_TimerViewModel.Instance.PageCmd.Execute("Close");
                                    }
                                    break;
                                case "Keyboard/K96F/Views/MixEnter/MC_BumpView.xaml":
                                    {
                                        MC_BumpViewModel.Instance.PageCmd.Execute("Close");
                                    }
                                    break;
                                case "Keyboard/K96F/Views/MixEnter/MC_LazerView.xaml":
                                    {
                                        MC_LazerViewModel.Instance.PageCmd.Execute("Close");
                                    }
                                    break;
                                case "Keyboard/K96F/Views/MixEnter/MC_HorseView.xaml":
                                    {
                                        MC_HorseViewModel.Instance.PageCmd.Execute("Close");
                                    }
                                    break;

                            }
                            // Navigation comes back on even when CurPage matched no case and no
                            // page was told to close.
                            IsNaviEnabled = true;
                        }
                        break;
                    }
                // Clears the page only: no view model is closed and IsNaviEnabled is left alone.
                // After this, SUB_CLOSE does nothing until an effect is opened again.
                case MixCirclePageCmd.SUB_CLOSE_OVER:
                    {
                        CurPage = null;
                        break;
                    }
            }
        }
    }
}
