/*
 * Drives a hosting page that selects a light mode and opens one of nine effect sub-pages in its
 * CurPage frame. Choosing an effect sets CurPage to that page's relative Uri and turns
 * IsNaviEnabled off, so navigation stays locked while a sub-page is shown. SUB_CLOSE maps the
 * current Uri back to the matching MB_ view model, sends it CLOSE and unlocks navigation.
 * SUB_CLOSE_OVER is the separate step that clears CurPage. Unloading the view runs SUB_CLOSE
 * itself and clears CurPage, so a sub-page that is still open is closed first.
 */
using System;
using System.Windows.Input;
using RenraDex.Helpers;


namespace RenraDex.Keyboard.Mon65
{
    public class MixButtomViewModel : ViewModelBase
    {

        /// <summary>
        /// Built lazily on the first read. The setter can replace the instance, and assigning null
        /// makes the next read build a new one.
        /// </summary>
        private static MixButtomViewModel _Instance;
        public static MixButtomViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MixButtomViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Starts true, which means no sub-page has been opened. It is false from the moment an MB_
        /// page is chosen until SUB_CLOSE runs.
        /// </summary>
        private bool _IsNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get { return _IsNaviEnabled; }
            // Raises the change notification on every assignment, including when the value is the
            // same.
            set
            {
                _IsNaviEnabled = value;
                OnPropertyChanged(nameof(IsNaviEnabled));
            }
        }

        /// <summary>
        /// Starts true. Nothing shown in this class changes it, apart from the notifying setter.
        /// </summary>
        private bool _ScrollTipVisible = true;
        public bool ScrollTipVisible
        {
            get { return _ScrollTipVisible; }
            set
            {
                _ScrollTipVisible = value;
                OnPropertyChanged(nameof(ScrollTipVisible));
            }
        }
        public MixButtomViewModel()
        {

        }



        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Runs SUB_CLOSE before clearing CurPage, because SUB_CLOSE needs CurPage to pick which
        /// view model gets CLOSE. Clearing it first would skip that CLOSE.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (CurPage != null)
            {
                PageCmd.Execute("SUB_CLOSE");
                this.CurPage = null;
            }
            base.UnloadedCmd_Execute(parameter);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "sub_close" also matches. A name outside MixButtomPageCmd,
            // or a parameter that is not a string, throws.
            MixButtomPageCmd cmd = (MixButtomPageCmd)Enum.Parse(typeof(MixButtomPageCmd), (string)parameter, true);
            switch (cmd)
            {
                // OPEN only enables the page. It starts no thread and does not touch CurPage.
                case MixButtomPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                // These three commands only set LightMode on NavigationViewModel, to 1, 2 or 3.
                // They leave CurPage and navigation alone.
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
                    // Every MB_ case follows the same pattern: point CurPage at the sub-page and
                    // lock navigation. The Uri text is what SUB_CLOSE later matches on.
                    this.CurPage = new Uri("Keyboard/Mon65/MB_EqPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_BREATH:
                    this.CurPage = new Uri("Keyboard/Mon65/MB_BreathPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_NORMALLY:
                    this.CurPage = new Uri("Keyboard/Mon65/MB_NormallyPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_ROLL:
                    this.CurPage = new Uri("Keyboard/Mon65/MB_RollPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_RIPPLE:
                    this.CurPage = new Uri("Keyboard/Mon65/MB_RipplePage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_GRADIENT:
                    this.CurPage = new Uri("Keyboard/Mon65/MB_GradientPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STREAM:
                    this.CurPage = new Uri("Keyboard/Mon65/MB_StreamPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_WIND:
                    this.CurPage = new Uri("Keyboard/Mon65/MB_WindPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixButtomPageCmd.MB_STAR:
                    this.CurPage = new Uri("Keyboard/Mon65/MB_StarPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                // Runs only when a sub-page is set and navigation is still locked. A second
                // SUB_CLOSE finds IsNaviEnabled already true and does nothing.
                case MixButtomPageCmd.SUB_CLOSE:
                    if (this.CurPage != null && !IsNaviEnabled)
                    {
                        // Matches on the relative Uri text, so these strings must stay identical
                        // to the ones set above or the sub-page's own CLOSE is skipped.
                        switch(CurPage.ToString())
                        {
                            case "Keyboard/Mon65/MB_EqPage.xaml":
                                MB_EqViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/Mon65/MB_BreathPage.xaml":
                                MB_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/Mon65/MB_GradientPage.xaml":
                                MB_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/Mon65/MB_NormallyPage.xaml":
                                MB_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/Mon65/MB_StreamPage.xaml":
                                MB_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/Mon65/MB_WindPage.xaml":
                                MB_WindViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/Mon65/MB_StarPage.xaml":
                                MB_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/Mon65/MB_RollPage.xaml":
                                MB_RollViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/Mon65/MB_RipplePage.xaml":
                                MB_RippleViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                         }
                         // Navigation is unlocked even if the Uri matched none of the cases.
                         // CurPage stays set until SUB_CLOSE_OVER or Unloaded clears it.
                         IsNaviEnabled = true;
                    }
                    break;
                // Clearing CurPage is kept apart from SUB_CLOSE. Until this command runs, the
                // sub-page stays in the frame after its own CLOSE.
                case MixButtomPageCmd.SUB_CLOSE_OVER:
                    this.CurPage = null;
                    break;

            }
        }

    }
}
