/*
 * Routes the mix-circle menu. Each mode command stores a relative page Uri in CurPage, clears
 * MC_Sync and turns navigation off while that sub page is shown. SUB_CLOSE maps CurPage back to
 * its view model singleton, sends that singleton CLOSE and turns navigation back on;
 * SUB_CLOSE_OVER then clears CurPage. The two must run in that order, because SUB_CLOSE needs
 * CurPage to find which sub page to close.
 */
using System;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.Mon65
{
    public class MixCircleViewModel : ViewModelBase
    {
        private static MixCircleViewModel instance = null;
        public static MixCircleViewModel Instance
        {
            get { if (instance == null) { instance = new MixCircleViewModel(); } return MixCircleViewModel.instance; }
            set { MixCircleViewModel.instance = value; }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading goes through the same OPEN path as an explicit command.
            this.PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case; an unknown string throws.
            MixCirclePageCmd command = (MixCirclePageCmd)Enum.Parse(typeof(MixCirclePageCmd), (string)parameter, true);
            switch (command)
            {
                case MixCirclePageCmd.SUB_CLOSE:
                    {
                        // SUB_CLOSE acts only while a sub page is open, meaning CurPage is set and
                        // navigation is off. A repeated SUB_CLOSE finds IsNaviEnabled true and
                        // does nothing.
                        if (CurPage != null && IsNaviEnabled == false)
                        {
                            // For a relative Uri, ToString gives back the string it was built
                            // from, so these literals must match the ones in the mode cases
                            // exactly. A page that matches none sends no CLOSE, but navigation is
                            // still turned back on.
                            switch (CurPage.ToString())
                            {
                                case "Page/Keyboard/Mon65/MC/MC_Eq.xaml":
                                    MC_EqViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "Page/Keyboard/Mon65/MC/MC_ApmStream.xaml":
                                    MC_ApmStreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "Page/Keyboard/Mon65/MC/MC_Stream.xaml":
                                    MC_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "Page/Keyboard/Mon65/MC/MC_Gradient.xaml":
                                    MC_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "Page/Keyboard/Mon65/MC/MC_Star.xaml":
                                    MC_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "Page/Keyboard/Mon65/MC/MC_Breath.xaml":
                                    MC_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "Page/Keyboard/Mon65/MC/MC_ApmGradient.xaml":
                                    MC_ApmGradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "Page/Keyboard/Mon65/MC/MC_Normally.xaml":
                                    MC_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                case "Page/Keyboard/Mon65/MC/MC_Blink.xaml":
                                    MC_BlinkViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                                // The MC_Reptile.xaml page belongs to MC_ApmReptileViewModel,
                                // matching the MC_APM_REPTILE case below.
                                case "Page/Keyboard/Mon65/MC/MC_Reptile.xaml":
                                    MC_ApmReptileViewModel.Instance.PageCmd.Execute("CLOSE");
                                    break;
                            }
                            // CurPage is kept at this point; only SUB_CLOSE_OVER clears it.
                            IsNaviEnabled = true;
                        }
                        break;
                    }
                case MixCirclePageCmd.SUB_CLOSE_OVER:
                    {
                        // If CurPage were cleared before SUB_CLOSE, the guard above would skip the
                        // close.
                        CurPage = null;
                        break;
                    }
                case MixCirclePageCmd.OPEN:
                    // OPEN only enables the menu; sub pages are opened through the mode cases
                    // below.
                    IsEnabled = true;
                    break;
                case MixCirclePageCmd.MC_EQ:
                    // Every mode case follows the same three steps. Choosing a mode while another
                    // sub page is shown replaces CurPage without sending CLOSE to the previous
                    // view model, so a new mode needs both a case here and a matching string in
                    // SUB_CLOSE.
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Page/Keyboard/Mon65/MC/MC_Eq.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_STREAM:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Page/Keyboard/Mon65/MC/MC_ApmStream.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STREAM:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Page/Keyboard/Mon65/MC/MC_Stream.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Page/Keyboard/Mon65/MC/MC_Gradient.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STAR:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Page/Keyboard/Mon65/MC/MC_Star.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_NORMALLY:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Page/Keyboard/Mon65/MC/MC_Normally.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BREATH:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Page/Keyboard/Mon65/MC/MC_Breath.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Page/Keyboard/Mon65/MC/MC_ApmGradient.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BLINK:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Page/Keyboard/Mon65/MC/MC_Blink.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_REPTILE:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri("Page/Keyboard/Mon65/MC/MC_Reptile.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Navigation starts enabled, so the menu is usable before any sub page opens. The setter
        /// raises the notification even when the value is unchanged.
        /// </summary>
        private bool isNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get { return isNaviEnabled; }
            set
            {
                isNaviEnabled = value;
                this.OnPropertyChanged("IsNaviEnabled");
            }
        }

    }


}
