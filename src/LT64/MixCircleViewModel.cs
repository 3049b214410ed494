/*
 * Drives the circle-lighting page. The OPEN command enables the control. Each MC_ command points
 * CurPage at one effect view, clears NavigationViewModel's MC_Sync flag and locks navigation.
 * SUB_CLOSE sends an OPEN command to the view model behind the current page and then unlocks
 * navigation. CurPage and IsNaviEnabled are the state these commands share, and closing takes two
 * calls in order: SUB_CLOSE, which acts only while a page is set and navigation is locked, then
 * SUB_CLOSE_OVER, which clears CurPage.
 */
using System;
using System.Windows.Controls;
using RenraDex.Keyboard.LT64;
using RenraDex.Helpers;
using System.Windows;
using System.Security.Cryptography;
using System.Web;

namespace RenraDex.Keyboard.LT64
{
    public class MixCircleViewModel : Helpers.ViewModelBase
    {

        #region Singleton
        /// <summary>
        /// Built lazily on first read, without locking. The public setter can replace it, and after
        /// it is set to null the next read builds a fresh instance.
        /// </summary>
        private static MixCircleViewModel instance = null;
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
        #endregion Singleton

        #region Constructor

        #endregion Constructor

        #region Method

        /// <summary>
        /// Goes through PageCmd rather than setting IsEnabled directly, so loading takes the same
        /// path as any OPEN command sent from the view.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MixCirclePageCmd.OPEN.ToString());
        }

        /// <summary>
        /// Every command is always allowed. Invalid names are not filtered here and only fail
        /// later, when parsed.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            MixCirclePageCmd subCmd;
            // Parsing ignores case, so "mc_star" selects MC_STAR. A name that is not in
            // MixCirclePageCmd makes Enum.Parse throw, and a non-string parameter fails the cast
            // before parsing.
            subCmd = (MixCirclePageCmd)Enum.Parse(typeof(MixCirclePageCmd), (string)parameter, true);

            switch (subCmd)
            {
                case MixCirclePageCmd.OPEN:
                    {
                        // enable the circles control
                        IsEnabled = true;
                    }
                    break;

                // Every MC_ case follows the same three steps: clear NavigationViewModel's MC_Sync
                // flag, point CurPage at the effect's view, and lock navigation. The URI string
                // set here must match the matching case under SUB_CLOSE character for character,
                // or closing will not reach that effect's view model.
                case MixCirclePageCmd.MC_APM_STREAM:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        // Relative URI, so CurPage.ToString() later returns this exact text for
                        // the SUB_CLOSE lookup.
                        CurPage = new Uri("Keyboard/LT64/MC_APMStreamView.xaml", UriKind.Relative);
                        // With IsNaviEnabled false, the next SUB_CLOSE will act on this page.
                        this.IsNaviEnabled = false;
                    }
                    break;

                case MixCirclePageCmd.MC_STREAM:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("Keyboard/LT64/MC_StreamView.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                    }
                    break;

                case MixCirclePageCmd.MC_GRADIENT:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("Keyboard/LT64/MC_GradientView.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                    }
                    break;

                case MixCirclePageCmd.MC_STAR:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("Keyboard/LT64/MC_StarView.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                    }
                    break;

                case MixCirclePageCmd.MC_NORMALLY:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("Keyboard/LT64/MC_NormallyView.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                    }
                    break;

                case MixCirclePageCmd.MC_BREATH:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("Keyboard/LT64/MC_BreathView.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                    }
                    break;

                case MixCirclePageCmd.MC_APM_GRADIENT:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("Keyboard/LT64/MC_APMGradientView.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                    }
                    break;

                case MixCirclePageCmd.MC_BLINK:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("Keyboard/LT64/MC_BlinkView.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                    }
                    break;

                case MixCirclePageCmd.MC_APM_REPTILE:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("Keyboard/LT64/MC_APMReptileView.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                    }
                    break;
                // Same pattern as the cases above. A new effect also needs a matching string case
                // under SUB_CLOSE.
                case MixCirclePageCmd.MC_TIMER:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("Keyboard/LT64/MC_TimerView.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                    }
                    break;

                case MixCirclePageCmd.MC_BUMP:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("Keyboard/LT64/MC_BumpView.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                    }
                    break;

                case MixCirclePageCmd.MC_LAZER:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("Keyboard/LT64/MC_LazerView.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                    }
                    break;
                case MixCirclePageCmd.MC_HORSE:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("Keyboard/LT64/MC_HorseView.xaml", UriKind.Relative);
                        this.IsNaviEnabled = false;
                    }
                    break;


                // Acts only when an effect page was opened through one of the MC_ cases above,
                // meaning CurPage is set and navigation is locked. A second SUB_CLOSE in a row
                // does nothing, because the first one sets IsNaviEnabled back to true.
                case MixCirclePageCmd.SUB_CLOSE:
                    {
                        // Close the page view which is opening
                        if (CurPage != null && IsNaviEnabled == false)
                        {
                            // The page is found by comparing its URI text. For example, after
                            // MC_STAR, CurPage.ToString() is "Keyboard/LT64/MC_StarView.xaml", so
                            // MC_StarViewModel receives the command.
                            switch (CurPage.ToString())
                            {
                                case "Keyboard/LT64/MC_APMStreamView.xaml":
                                    {
                                        // Every sub view model is sent the name of
                                        // MC_NormallyPageCmd.OPEN as a string, whatever its own
                                        // command enum is.
                                        MC_ApmStreamViewModel.Instance.PageCmd.Execute(MC_NormallyPageCmd.OPEN.ToString());
                                    }
                                    break;

                                case "Keyboard/LT64/MC_StreamView.xaml":
                                    {
                                        MC_StreamViewModel.Instance.PageCmd.Execute(MC_NormallyPageCmd.OPEN.ToString());
                                    }
                                    break;

                                case "Keyboard/LT64/MC_GradientView.xaml":
                                    {
                                        MC_GradientViewModel.Instance.PageCmd.Execute(MC_NormallyPageCmd.OPEN.ToString());
                                    }
                                    break;

                                case "Keyboard/LT64/MC_StarView.xaml":
                                    {
                                        MC_StarViewModel.Instance.PageCmd.Execute(MC_NormallyPageCmd.OPEN.ToString());
                                    }
                                    break;

                                case "Keyboard/LT64/MC_BreathView.xaml":
                                    {
                                        MC_BreathViewModel.Instance.PageCmd.Execute(MC_NormallyPageCmd.OPEN.ToString());
                                    }
                                    break;

                                case "Keyboard/LT64/MC_APMGradientView.xaml":
                                    {
                                        MC_ApmGradientViewModel.Instance.PageCmd.Execute(MC_NormallyPageCmd.OPEN.ToString());
                                    }
                                    break;

                                case "Keyboard/LT64/MC_NormallyView.xaml":
                                    {
                                        MC_NormallyViewModel.Instance.PageCmd.Execute(MC_NormallyPageCmd.OPEN.ToString());
                                    }
                                    break;

                                case "Keyboard/LT64/MC_BlinkView.xaml":
                                    {
                                        MC_BlinkViewModel.Instance.PageCmd.Execute(MC_NormallyPageCmd.OPEN.ToString());
                                    }
                                    break;

                                case "Keyboard/LT64/MC_APMReptileView.xaml":
                                    {
                                        MC_ApmReptileViewModel.Instance.PageCmd.Execute(MC_NormallyPageCmd.OPEN.ToString());
                                    }
                                    break;

                                case "Keyboard/LT64/MC_TimerView.xaml":
                                    {
                                        MC_TimerViewModel.Instance.PageCmd.Execute(MC_NormallyPageCmd.OPEN.ToString());
                                    }
                                    break;

                                case "Keyboard/LT64/MC_BumpView.xaml":
                                    {
                                        MC_BumpViewModel.Instance.PageCmd.Execute(MC_NormallyPageCmd.OPEN.ToString());
                                    }
                                    break;

                                case "Keyboard/LT64/MC_LazerView.xaml":
                                    {
                                        MC_LazerViewModel.Instance.PageCmd.Execute(MC_NormallyPageCmd.OPEN.ToString());
                                    }
                                    break;
                                // If CurPage matches none of these strings, no view model is told
                                // anything, but navigation is still unlocked below.
                                case "Keyboard/LT64/MC_HorseView.xaml":
                                    {
                                        MC_HorseViewModel.Instance.PageCmd.Execute(MC_NormallyPageCmd.OPEN.ToString());
                                    }
                                    break;
                            }

                            // Unlocks navigation but leaves CurPage set. The page only goes away
                            // after SUB_CLOSE_OVER.
                            this.IsNaviEnabled = true;
                        }
                    }
                    break;

                // Second step of closing. It clears CurPage without checking IsNaviEnabled, so it
                // also works when called without a SUB_CLOSE first.
                case MixCirclePageCmd.SUB_CLOSE_OVER:
                    {
                        CurPage = null;
                    }
                    break;
            }
        }

        /// <summary>
        /// Starts true, so SUB_CLOSE does nothing until some MC_ command has locked navigation.
        /// </summary>
        private bool isNaviEnabled = true;

        public bool IsNaviEnabled
        {
            get { return isNaviEnabled; }
            // Raises the change notification on every assignment, even when the value is
            // unchanged.
            set { isNaviEnabled = value; RaisePropertyChanged(nameof(IsNaviEnabled)); }
        }

        #endregion Method
        /// <summary>
        /// Public as well as the singleton, so an instance made here is separate from Instance and
        /// starts with navigation unlocked and no page set.
        /// </summary>
        public MixCircleViewModel()
        {
            
        }
    }
}
