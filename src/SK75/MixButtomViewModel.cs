/*
 * Holds one shared view model that chooses which sub-page is shown, by storing a relative XAML Uri
 * in CurPage. While a sub-page is shown, navigation is locked through IsNaviEnabled. Each MB_
 * command string sets CurPage to its page and sets IsNaviEnabled to false. SUB_CLOSE finds the
 * view model that belongs to the current page, sends it "Close" and sets IsNaviEnabled back to
 * true. SUB_CLOSE_OVER clears CurPage. The expected order is therefore an MB_ command, then
 * SUB_CLOSE, then SUB_CLOSE_OVER. Unloading the view runs SUB_CLOSE itself and then clears CurPage
 * directly.
 */
using System;
using System.IO.Ports;
using System.Management;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;

namespace RenraDex.Keyboard.SK75
{
    public class MixButtomViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance; assigning null through the setter makes the next
        /// read build a fresh one.
        /// </summary>
        private static MixButtomViewModel instance = null;

        public static MixButtomViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MixButtomViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        public MixButtomViewModel()
        {

        }
        /// <summary>
        /// Starts as true, so SUB_CLOSE does nothing until an MB_ command has shown a sub-page and
        /// set this to false.
        /// </summary>
        private bool _isNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get
            {
                return _isNaviEnabled;
            }
            set
            {
                // Both setters raise PropertyChanged on every assignment, even when the value is
                // unchanged, so bound views always refresh.
                _isNaviEnabled = value;
                OnPropertyChanged("IsNaviEnabled");
            }
        }
        /// <summary>
        /// Only stored and announced here; nothing in this class reads it.
        /// </summary>
        private bool _scrollTipVisible = true;
        public bool ScrollTipVisible
        {
            get
            {
                return _scrollTipVisible;
            }
            set
            {
                _scrollTipVisible = value;
                OnPropertyChanged("ScrollTipVisible");
            }
        }
        #region Page Cmd
        /// <summary>
        /// Runs through PageCmd rather than calling PageCmd_Execute directly, so the command's
        /// CanExecute path is used. This class always returns true from it.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Closes the displayed settings page through SUB_CLOSE, then drops it.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // If no sub-page is shown, or navigation is already enabled, SUB_CLOSE does nothing,
            // and only CurPage is cleared below.
            PageCmd_Execute(MixButtomPageCmd.SUB_CLOSE.ToString());
            if (CurPage != null)
            {
                CurPage = null;
            }
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// There is no page thread here; this method only switches CurPage and the navigation lock.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "mb_eq" matches MB_EQ. An unknown name throws
            // ArgumentException, and a non-string parameter throws InvalidCastException.
            MixButtomPageCmd mbpc = (MixButtomPageCmd)Enum.Parse(typeof(MixButtomPageCmd), (string)parameter, true);
            switch (mbpc)
            {
                // OPEN only enables the view and leaves CurPage and IsNaviEnabled as they were.
                case MixButtomPageCmd.OPEN:
                    {
                        IsEnabled = true;
                    }
                    break;
                // Every MB_ case follows the same pattern: a relative Uri under Pages-MB, then
                // navigation locked. Choosing a second page without SUB_CLOSE replaces CurPage.
                // The first page's view model is then never sent "Close", because SUB_CLOSE only
                // looks at the current Uri.
                case MixButtomPageCmd.MB_EQ:
                    {
                        // The string must match the case label in SUB_CLOSE exactly. For a
                        // relative Uri, ToString returns this original text, and the lookup
                        // depends on that.
                        CurPage = new Uri("Pages-MB/MB_EqView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_BREATH:
                    {
                        CurPage = new Uri("Pages-MB/MB_BreathView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_NORMALLY:
                    {
                        CurPage = new Uri("Pages-MB/MB_NormallyView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_ROLL:
                    {
                        CurPage = new Uri("Pages-MB/MB_RollView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_RIPPLE:
                    {
                        CurPage = new Uri("Pages-MB/MB_RippleView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_GRADIENT:
                    {
                        CurPage = new Uri("Pages-MB/MB_GradientView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_STREAM:
                    {
                        CurPage = new Uri("Pages-MB/MB_StreamView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_WIND:
                    {
                        CurPage = new Uri("Pages-MB/MB_WindView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_WAVE:
                    {
                        CurPage = new Uri("Pages-MB/MB_WaveView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_WV:
                    {
                        CurPage = new Uri("Pages-MB/MB_WvView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_RAIN:
                    {
                        CurPage = new Uri("Pages-MB/MB_RainView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_LADDER:
                    {
                        CurPage = new Uri("Pages-MB/MB_LadderView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_STAR:
                    {
                        CurPage = new Uri("Pages-MB/MB_StarView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_ASSOCIATE:
                    {
                        CurPage = new Uri("Pages-MB/MB_AssociateView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_CROSS:
                    {
                        CurPage = new Uri("Pages-MB/MB_CrossView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_MOBA:
                    {
                        CurPage = new Uri("Pages-MB/MB_MobaView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_FPS:
                    {
                        CurPage = new Uri("Pages-MB/MB_FpsView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_ROTATION:
                    {
                        CurPage = new Uri("Pages-MB/MB_RotationView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_BUMP:
                    {
                        CurPage = new Uri("Pages-MB/MB_BumpView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_BLINK:
                    {
                        CurPage = new Uri("Pages-MB/MB_BlinkView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_DONUT:
                    {
                        CurPage = new Uri("Pages-MB/MB_DonutView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_LOVE:
                    {
                        CurPage = new Uri("Pages-MB/MB_LoveView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_HELIX:
                    {
                        CurPage = new Uri("Pages-MB/MB_HelixView.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.SUB_CLOSE:
                    {
                        // Both conditions are needed. With CurPage null there is no page to close.
                        // With IsNaviEnabled true the page was already closed, so a second
                        // SUB_CLOSE does not send "Close" twice.
                        if (CurPage != null && !IsNaviEnabled)
                        {
                            // Each of the 23 paths set by the MB_ cases above has a matching case
                            // here. A CurPage set to any other text matches none, but still
                            // reaches the unlock below.
                            switch (CurPage.ToString())
                            {
                                case "Pages-MB/MB_EqView.xaml":
                                    // Each branch passes "Close" to the instance of that page's
                                    // view model. This is the path by which a sub-page is told to
                                    // stop before navigation is unlocked.
                                    MB_EqViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case "Pages-MB/MB_BreathView.xaml":
                                    MB_BreathViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case "Pages-MB/MB_GradientView.xaml":
                                    MB_GradientViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case "Pages-MB/MB_NormallyView.xaml":
                                    MB_NormallyViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case "Pages-MB/MB_StreamView.xaml":
                                    MB_StreamViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case "Pages-MB/MB_WindView.xaml":
                                    MB_WindViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case "Pages-MB/MB_WaveView.xaml":
                                    MB_WaveViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case "Pages-MB/MB_RainView.xaml":
                                    MB_RainViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case "Pages-MB/MB_LadderView.xaml":
                                    MB_LadderViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case "Pages-MB/MB_StarView.xaml":
                                    MB_StarViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case "Pages-MB/MB_RollView.xaml":
                                    MB_RollViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case "Pages-MB/MB_RippleView.xaml":
                                    MB_RippleViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case "Pages-MB/MB_WvView.xaml":
                                    MB_WvViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case "Pages-MB/MB_RotationView.xaml":
                                    MB_RotationViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case "Pages-MB/MB_CrossView.xaml":
                                    MB_CrossViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case "Pages-MB/MB_MobaView.xaml":
                                    MB_MobaViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case "Pages-MB/MB_FpsView.xaml":
                                    MB_FpsViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case "Pages-MB/MB_HelixView.xaml":
                                    MB_HelixViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case "Pages-MB/MB_LoveView.xaml":
                                    MB_LoveViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case "Pages-MB/MB_BumpView.xaml":
                                    MB_BumpViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case "Pages-MB/MB_BlinkView.xaml":
                                    MB_BlinkViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case "Pages-MB/MB_DonutView.xaml":
                                    MB_DonutViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                                case "Pages-MB/MB_AssociateView.xaml":
                                    MB_AssociateViewModel.Instance.PageCmd.Execute("Close");
                                    break;
                            }
                            // CurPage is left set here. Clearing it is left to SUB_CLOSE_OVER or
                            // to UnloadedCmd_Execute, so the page can still be shown while it
                            // closes.
                            IsNaviEnabled = true;
                        }
                    }
                    break;
                case MixButtomPageCmd.SUB_CLOSE_OVER:
                    {
                        // Clears CurPage without sending "Close" and without changing
                        // IsNaviEnabled. If a sub-page is still shown, sending SUB_CLOSE first
                        // keeps its view model and the navigation lock consistent.
                        CurPage = null;
                    }
                    break;
            }
        }
        #endregion
    }
}
