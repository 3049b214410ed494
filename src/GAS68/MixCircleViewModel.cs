/*
 * Drives navigation between the mix-circle sub-pages. Each mode command clears
 * NavigationViewModel.Instance.MC_Sync, sets CurPage to a relative URI from
 * StringCalcUtil.DecryptString, and sets IsNaviEnabled to false. SUB_CLOSE matches the current URI
 * against the same strings, sends a decrypted command to the matching sub-page view model, and
 * sets IsNaviEnabled back to true. SUB_CLOSE_OVER then clears CurPage. IsNaviEnabled ties the
 * steps together: SUB_CLOSE does nothing unless a sub-page was opened and navigation is still
 * disabled.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace RenraDex.Keyboard.GAS68
{
    public class MixCircleViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazily created shared instance. Assigning null through Instance yields a new one on the
        /// next read.
        /// </summary>
        private static MixCircleViewModel instance;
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

        override public void LoadedCmd_Execute(Object parameter)
        {
            // Sends a command name from StringCalcUtil.DecryptString through PageCmd, so the
            // loaded event is handled by the switch below.
            PageCmd.Execute(StringCalcUtil.DecryptString("T032q625r20606n2i679wi112v23z36G4918875C95J8aa94b77d75B74b0669874Ac74f12i40N"));
        }

        override public bool PageCmd_CanExecute(Object parameter)
        {
            return true;
        }
        override public void PageCmd_Execute(Object parameter)
        {
            // The parse ignores case. A non-string parameter throws InvalidCastException, and a
            // name with no MixCirclePageCmd member throws from Enum.Parse.
            MixCirclePageCmd action = (MixCirclePageCmd)Enum.Parse(typeof(MixCirclePageCmd), (string)parameter, true);
            switch (action)
            {
                case MixCirclePageCmd.OPEN:
                    // OPEN only sets IsEnabled; this view model starts no page thread and defines
                    // no PageThread_Proc.
                    IsEnabled = true;
                    break;
                case MixCirclePageCmd.MC_APM_STREAM:
                    // Every navigation case follows the same three steps: clear MC_Sync, set
                    // CurPage, then disable navigation so SUB_CLOSE will act later.
                    NavigationViewModel.Instance.MC_Sync = false;
                    // The URI string passed here must stay identical to the one compared in
                    // SUB_CLOSE. Otherwise that sub-page is never sent its command when the page
                    // closes.
                    CurPage = new Uri(StringCalcUtil.DecryptString("v531Ck670w247427481.xaml5H55L"), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STREAM:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(StringCalcUtil.DecryptString("a552Vs3c6"), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(StringCalcUtil.DecryptString("d501Sm387c565e4c565.xaml5H55L"), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixCirclePageCmd.MC_STAR:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(StringCalcUtil.DecryptString("Q534x013b515P3B515.xaml5H55L"), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixCirclePageCmd.MC_NORMALLY:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(StringCalcUtil.DecryptString("A534g276G2416N2416.xaml5H55L"), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixCirclePageCmd.MC_BREATH:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(StringCalcUtil.DecryptString("k536F25836642I3642.xaml5H55L"), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(StringCalcUtil.DecryptString("a056X238Y2724F2724.xaml5H55L"), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BLINK:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(StringCalcUtil.DecryptString("O503Z3484u323e3323.xaml5H55L"), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_REPTILE:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(StringCalcUtil.DecryptString("H506W5880r415Q5415.xaml5H55L"), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.SUB_CLOSE:
                    // With CurPage null, or navigation already enabled, the whole case is skipped.
                    // A second SUB_CLOSE in a row therefore does nothing.
                    if ((CurPage != null) && (IsNaviEnabled == false))
                    {
                        // A relative Uri returns its original string from ToString, so the
                        // comparisons below see the same text that was passed when navigating.
                        string path = CurPage.ToString();
                        if (path == StringCalcUtil.DecryptString("H506W5880r415Q5415.xaml5H55L"))
                        {
                            // Each match sends the same decrypted command name to one sub-page
                            // view model's PageCmd, through that class's Instance.
                            MC_ApmReptileViewModel.Instance.PageCmd.Execute(StringCalcUtil.DecryptString("x121M3915"));
                        }
                        else if (path == StringCalcUtil.DecryptString("k536F25836642I3642.xaml5H55L"))
                        {
                            MC_BreathViewModel.Instance.PageCmd.Execute(StringCalcUtil.DecryptString("x121M3915"));
                        }
                        else if (path == StringCalcUtil.DecryptString("v531Ck670w247427481.xaml5H55L"))
                        {
                            MC_ApmStreamViewModel.Instance.PageCmd.Execute(StringCalcUtil.DecryptString("x121M3915"));
                        }
                        else if (path == StringCalcUtil.DecryptString("A534g276G2416N2416.xaml5H55L"))
                        {
                            MC_NormallyViewModel.Instance.PageCmd.Execute(StringCalcUtil.DecryptString("x121M3915"));
                        }
                        else if (path == StringCalcUtil.DecryptString("a056X238Y2724F2724.xaml5H55L"))
                        {
                            MC_ApmGradientViewModel.Instance.PageCmd.Execute(StringCalcUtil.DecryptString("x121M3915"));
                        }
                        else if (path == StringCalcUtil.DecryptString("Q534x013b515P3B515.xaml5H55L"))
                        {
                            MC_StarViewModel.Instance.PageCmd.Execute(StringCalcUtil.DecryptString("x121M3915"));
                        }
                        else if (path == StringCalcUtil.DecryptString("a552Vs3c6"))
                        {
                            MC_StreamViewModel.Instance.PageCmd.Execute(StringCalcUtil.DecryptString("x121M3915"));
                        }
                        else if (path == StringCalcUtil.DecryptString("d501Sm387c565e4c565.xaml5H55L"))
                        {
                            MC_GradientViewModel.Instance.PageCmd.Execute(StringCalcUtil.DecryptString("x121M3915"));
                        }
                        else if (path == StringCalcUtil.DecryptString("O503Z3484u323e3323.xaml5H55L"))
                        {
                            MC_BlinkViewModel.Instance.PageCmd.Execute(StringCalcUtil.DecryptString("x121M3915"));
                        }
                        // Navigation is re-enabled even when the path matches none of the
                        // branches.
                        IsNaviEnabled = true;
                    }
                    break;
                case MixCirclePageCmd.SUB_CLOSE_OVER:
                    // Clears the current page separately from SUB_CLOSE. Until this runs, CurPage
                    // still holds the closed sub-page's URI.
                    CurPage = null;
                    break;
            }
        }
        /// <summary>
        /// Starts true, so SUB_CLOSE does nothing until one of the navigation cases has disabled
        /// it.
        /// </summary>
        private bool isNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get
            {
                return isNaviEnabled;
            }
            set
            {
                // The setter raises the change notification on every assignment, even when the
                // value is unchanged. The property name comes from StringCalcUtil.DecryptString.
                isNaviEnabled = value;
                OnPropertyChanged(StringCalcUtil.DecryptString("M357C905H702L863"));
            }
        }
    }
}
