/*
 * Drives the mix-button page from string commands. DC, DC_PLUS and PWM set
 * NavigationViewModel.Instance.LightMode to 1, 2 and 3, and the MB_ commands open one of nine
 * sub-pages. Opening a sub-page stores its relative URI in CurPage and turns IsNaviEnabled off.
 * SUB_CLOSE later maps that URI text back to the sub-page's view model, sends it CLOSE and turns
 * navigation on again. CurPage itself is cleared only by SUB_CLOSE_OVER or by unloading this page,
 * so closing a sub-page and removing it are separate steps.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using RenraDex.Helpers;
using System.Windows.Input;
using System.IO.Ports;
using System.Windows;

using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace RenraDex.Keyboard.GAS68
{
    public class MixButtomViewModel : ViewModelBase
    {
        private static MixButtomViewModel instance;
        /// <summary>
        /// Created on first get; the setter replaces the object every later caller sees.
        /// </summary>
        public static MixButtomViewModel Instance
        {
            get { if (instance == null) instance = new MixButtomViewModel(); return instance; }
            set { instance = value; }
        }
        /// <summary>
        /// Starts true, so navigation is allowed until a sub-page opens.
        /// </summary>
        private bool navi_enabled = true;
        private bool scrollTipVisible = true;

        public MixButtomViewModel()
        {



        }
        public bool IsNaviEnabled
        {
            get { return navi_enabled; }
            // Raises OnPropertyChanged on every set, even when the value is the same.
            set { navi_enabled = value; OnPropertyChanged("IsNaviEnabled"); }
        }
        public bool ScrollTipVisible
        {
            get { return scrollTipVisible; }
            set { scrollTipVisible = value; OnPropertyChanged("ScrollTipVisible"); }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// SUB_CLOSE sends CLOSE to the open sub-page's view model but leaves CurPage set. The
        /// second check therefore still sees it and clears it before the base handler runs.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (CurPage != null) PageCmd.Execute("SUB_CLOSE");
            if (CurPage != null) CurPage = null;

            base.UnloadedCmd_Execute(parameter);
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. An unknown name throws ArgumentException, and a non-string
            // parameter fails the cast.
            MixButtomPageCmd cmd = (MixButtomPageCmd)Enum.Parse(typeof(MixButtomPageCmd), (string)parameter, true);
            switch (cmd)
            {
                // Only enables the page; unlike the MC pages, this one starts no page thread.
                case MixButtomPageCmd.OPEN:

                    IsEnabled = true;
                    break;
                case MixButtomPageCmd.DC:
                    NavigationViewModel.Instance.LightMode = 1;

                    break;

                case MixButtomPageCmd.DC_PLUS:
                    NavigationViewModel.Instance.LightMode = 2;

                    break;

                case MixButtomPageCmd.PWM:
                    NavigationViewModel.Instance.LightMode = 3;

                    break;

                case MixButtomPageCmd.MB_EQ:
                    // The URI text set in each MB_ case is the key SUB_CLOSE matches on, so a new
                    // sub-page needs the same string in both places.
                    CurPage = new Uri("/GAS68Views/MB_Pages/EQPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.MB_BREATH:
                    CurPage = new Uri("/GAS68Views/MB_Pages/BreathPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_NORMALLY:
                    CurPage = new Uri("/GAS68Views/MB_Pages/NormallyPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_ROLL:
                    CurPage = new Uri("/GAS68Views/MB_Pages/RollPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_RIPPLE:
                    CurPage = new Uri("/GAS68Views/MB_Pages/RipplePage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_GRADIENT:
                    CurPage = new Uri("/GAS68Views/MB_Pages/GradientPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STREAM:
                    CurPage = new Uri("/GAS68Views/MB_Pages/StreamPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_WIND:
                    CurPage = new Uri("/GAS68Views/MB_Pages/WindPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STAR:
                    CurPage = new Uri("/GAS68Views/MB_Pages/StarPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.SUB_CLOSE:
                    // When no sub-page is open or navigation is already back on, SUB_CLOSE does
                    // nothing, so a second SUB_CLOSE sends no extra CLOSE.
                    if (CurPage != null && IsNaviEnabled == false)
                    {

                        // A relative Uri built from these literals gives the same text back from
                        // ToString, which is why exact string cases work here.
                        switch (CurPage.ToString())
                        {
                            case "/GAS68Views/MB_Pages/EQPage.xaml":
                                MB_EqViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "/GAS68Views/MB_Pages/BreathPage.xaml":
                                MB_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "/GAS68Views/MB_Pages/GradientPage.xaml":
                                MB_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "/GAS68Views/MB_Pages/NormallyPage.xaml":
                                MB_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "/GAS68Views/MB_Pages/StreamPage.xaml":
                                MB_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "/GAS68Views/MB_Pages/WindPage.xaml":
                                MB_WindViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "/GAS68Views/MB_Pages/StarPage.xaml":
                                MB_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "/GAS68Views/MB_Pages/RollPage.xaml":
                                MB_RollViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "/GAS68Views/MB_Pages/RipplePage.xaml":
                                MB_RippleViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;






                        }
                        // Runs even if no case matched, so navigation comes back for any stored
                        // URI.
                        IsNaviEnabled = true;

                    }
                    break;
                case MixButtomPageCmd.SUB_CLOSE_OVER:
                    // Clears the page source without sending CLOSE; that step belongs to
                    // SUB_CLOSE.
                    CurPage = null;
                    break;
                // Accepted by the parser but changes nothing.
                case MixButtomPageCmd.CLOSE:

                    break;


            }
        }

    }
  
}
