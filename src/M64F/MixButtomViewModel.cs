/*
 * Hosts the mixButtom sub-pages. Each effect command sets CurPage to a relative Uri and turns
 * IsNaviEnabled off. SUB_CLOSE finds which sub-page CurPage holds, sends that page's singleton
 * view model the close command and turns navigation back on. CurPage itself stays set until
 * SUB_CLOSE_OVER clears it or the view unloads, so IsNaviEnabled being false is what marks a
 * sub-page as open and not yet closed.
 */
using System;
using System.Windows.Input;
namespace RenraDex.Keyboard.M64F
{
    public class MixButtomViewModel : RenraDex.Helpers.ViewModelBase
    {
        /// <summary>
        /// Lazily created on the first Instance read; the setter can swap it, and null makes the
        /// next read create a new one.
        /// </summary>
        private static MixButtomViewModel instance = null;
        /// <summary>
        /// Starts true, with no sub-page open. Effect commands set it false and SUB_CLOSE sets it
        /// back, and SUB_CLOSE does nothing while it is true.
        /// </summary>
        private bool isNaviEnabled = true;
        /// <summary>
        /// Read and written only through ScrollTipVisible; no code here sets it after construction.
        /// </summary>
        private bool scrollTipVisible = true;
        public MixButtomViewModel()
        {
        }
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
        /// <summary>
        /// Raises OnPropertyChanged on every assignment, even when the value did not change.
        /// </summary>
        public bool IsNaviEnabled
        {
            get
            {
                return this.isNaviEnabled;
            }
            set
            {
                this.isNaviEnabled = value;
                this.OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(20416));
            }
        }
        /// <summary>
        /// Notifies on every assignment, whether or not the value changed.
        /// </summary>
        public bool ScrollTipVisible
        {
            get
            {
                return this.scrollTipVisible;
            }
            set
            {
                this.scrollTipVisible = value;
                this.OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(20834));
            }
        }
        /// <summary>
        /// Sends a fixed command name through PageCmd when the view loads; PageCmd_Execute parses
        /// it as a MixButtomPageCmd.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Clearing CurPage on unload drops the hosted sub-page. SUB_CLOSE first sends CLOSE to
            // that sub-page's view model and enables navigation again.
            if (this.CurPage != null)
            {
                this.PageCmd.Execute("SUB_CLOSE");
                this.CurPage = null;
            }
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A non-string parameter or an unknown name throws, and members
            // without a case leave all state as it was.
            MixButtomPageCmd mixButtomPageCmd = (MixButtomPageCmd)System.Enum.Parse(typeof(MixButtomPageCmd), (string)parameter, true);
            switch (mixButtomPageCmd)
            {
            // OPEN only sets IsEnabled; it opens no sub-page and does not touch CurPage.
            case MixButtomPageCmd.OPEN:
                this.IsEnabled = true;
                break;
            // Each effect case below sets CurPage to the page's relative Uri, built from a lookup
            // key, then clears IsNaviEnabled. SUB_CLOSE uses the same key to pick the view model
            // to close, so a new effect needs both a case here and a matching branch there.
            case MixButtomPageCmd.MB_EQ:
                this.CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(20870), System.UriKind.Relative);
                this.IsNaviEnabled = false;
                break;
            case MixButtomPageCmd.MB_BREATH:
                this.CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(20902), System.UriKind.Relative);
                this.IsNaviEnabled = false;
                break;
            case MixButtomPageCmd.MB_NORMALLY:
                this.CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(20942), System.UriKind.Relative);
                this.IsNaviEnabled = false;
                break;
            case MixButtomPageCmd.MB_ROLL:
                this.CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(20986), System.UriKind.Relative);
                this.IsNaviEnabled = false;
                break;
            case MixButtomPageCmd.MB_RIPPLE:
                this.CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(21022), System.UriKind.Relative);
                this.IsNaviEnabled = false;
                break;
            case MixButtomPageCmd.MB_GRADIENT:
                this.CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(21062), System.UriKind.Relative);
                this.IsNaviEnabled = false;
                break;
            case MixButtomPageCmd.MB_STREAM:
                this.CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(21106), System.UriKind.Relative);
                this.IsNaviEnabled = false;
                break;
            case MixButtomPageCmd.MB_WIND:
                this.CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(26558), System.UriKind.Relative);
                this.IsNaviEnabled = false;
                break;
            case MixButtomPageCmd.MB_WAVE:
                this.CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(26594), System.UriKind.Relative);
                this.IsNaviEnabled = false;
                break;
            case MixButtomPageCmd.MB_WV:
                // The MB_WV key pairs in SUB_CLOSE with MB_WvViewModel, whose PageCmd then
                // receives the close command.
                this.CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(110206), System.UriKind.Relative);
                this.IsNaviEnabled = false;
                break;
            case MixButtomPageCmd.MB_RAIN:
                this.CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(26630), System.UriKind.Relative);
                this.IsNaviEnabled = false;
                break;
            case MixButtomPageCmd.MB_LADDER:
                this.CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(26666), System.UriKind.Relative);
                this.IsNaviEnabled = false;
                break;
            case MixButtomPageCmd.MB_STAR:
                this.CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(21146), System.UriKind.Relative);
                this.IsNaviEnabled = false;
                break;
            case MixButtomPageCmd.MB_ASSOCIATE:
                this.CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(26706), System.UriKind.Relative);
                this.IsNaviEnabled = false;
                break;
            case MixButtomPageCmd.MB_CROSS:
                // The cases from MB_CROSS down to MB_HELIX follow the same pattern, each with its
                // own key.
                this.CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(109868), System.UriKind.Relative);
                this.IsNaviEnabled = false;
                break;
            case MixButtomPageCmd.MB_MOBA:
                this.CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(109906), System.UriKind.Relative);
                this.IsNaviEnabled = false;
                break;
            case MixButtomPageCmd.MB_FPS:
                this.CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(109942), System.UriKind.Relative);
                this.IsNaviEnabled = false;
                break;
            case MixButtomPageCmd.MB_ROTATION:
                this.CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(109976), System.UriKind.Relative);
                this.IsNaviEnabled = false;
                break;
            case MixButtomPageCmd.MB_BUMP:
                this.CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(110020), System.UriKind.Relative);
                this.IsNaviEnabled = false;
                break;
            case MixButtomPageCmd.MB_BLINK:
                this.CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(110056), System.UriKind.Relative);
                this.IsNaviEnabled = false;
                break;
            case MixButtomPageCmd.MB_DONUT:
                this.CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(110094), System.UriKind.Relative);
                this.IsNaviEnabled = false;
                break;
            case MixButtomPageCmd.MB_LOVE:
                this.CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(110132), System.UriKind.Relative);
                this.IsNaviEnabled = false;
                break;
            case MixButtomPageCmd.MB_HELIX:
                this.CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(110168), System.UriKind.Relative);
                this.IsNaviEnabled = false;
                break;
            // Closing happens in two steps: SUB_CLOSE shuts down the sub-page's view model and
            // re-enables navigation, while CurPage is dropped only by SUB_CLOSE_OVER or on unload.
            case MixButtomPageCmd.SUB_CLOSE:
            {
                // Does nothing when no page is hosted or navigation is already on, so a repeated
                // SUB_CLOSE never sends a second close command to the same view model.
                if (!(this.CurPage != null) || this.IsNaviEnabled)
                {
                    break;
                }
                // The string form of CurPage is matched against the same lookup results used to
                // build it. When none matches, no view model is told to close, but navigation is
                // still re-enabled below.
                string page = this.CurPage.ToString();
                // The command string is looked up once and sent to whichever sub-page view model
                // matches.
                string closeCmd = ObfuscatorRuntime.HiddenStrings.Get(16882);
                // Branches are checked in a fixed order, and the first match wins.
                if (page == ObfuscatorRuntime.HiddenStrings.Get(20870))
                {
                    MB_EqViewModel.Instance.PageCmd.Execute(closeCmd);
                }
                else if (page == ObfuscatorRuntime.HiddenStrings.Get(20902))
                {
                    MB_BreathViewModel.Instance.PageCmd.Execute(closeCmd);
                }
                else if (page == ObfuscatorRuntime.HiddenStrings.Get(20942))
                {
                    MB_NormallyViewModel.Instance.PageCmd.Execute(closeCmd);
                }
                else if (page == ObfuscatorRuntime.HiddenStrings.Get(20986))
                {
                    MB_RollViewModel.Instance.PageCmd.Execute(closeCmd);
                }
                else if (page == ObfuscatorRuntime.HiddenStrings.Get(21022))
                {
                    MB_RippleViewModel.Instance.PageCmd.Execute(closeCmd);
                }
                else if (page == ObfuscatorRuntime.HiddenStrings.Get(21062))
                {
                    MB_GradientViewModel.Instance.PageCmd.Execute(closeCmd);
                }
                else if (page == ObfuscatorRuntime.HiddenStrings.Get(21106))
                {
                    MB_StreamViewModel.Instance.PageCmd.Execute(closeCmd);
                }
                else if (page == ObfuscatorRuntime.HiddenStrings.Get(26558))
                {
                    MB_WindViewModel.Instance.PageCmd.Execute(closeCmd);
                }
                else if (page == ObfuscatorRuntime.HiddenStrings.Get(26594))
                {
                    MB_WaveViewModel.Instance.PageCmd.Execute(closeCmd);
                }
                else if (page == ObfuscatorRuntime.HiddenStrings.Get(110206))
                {
                    // Uses the same key as the MB_WV case. MB_WvViewModel.Instance creates the
                    // view model if none exists, so the close can run against a fresh instance.
                    MB_WvViewModel.Instance.PageCmd.Execute(closeCmd);
                }
                else if (page == ObfuscatorRuntime.HiddenStrings.Get(26630))
                {
                    MB_RainViewModel.Instance.PageCmd.Execute(closeCmd);
                }
                else if (page == ObfuscatorRuntime.HiddenStrings.Get(26666))
                {
                    MB_LadderViewModel.Instance.PageCmd.Execute(closeCmd);
                }
                else if (page == ObfuscatorRuntime.HiddenStrings.Get(21146))
                {
                    MB_StarViewModel.Instance.PageCmd.Execute(closeCmd);
                }
                else if (page == ObfuscatorRuntime.HiddenStrings.Get(26706))
                {
                    MB_AssociateViewModel.Instance.PageCmd.Execute(closeCmd);
                }
                else if (page == ObfuscatorRuntime.HiddenStrings.Get(109868))
                {
                    MB_CrossViewModel.Instance.PageCmd.Execute(closeCmd);
                }
                else if (page == ObfuscatorRuntime.HiddenStrings.Get(109906))
                {
                    MB_MobaViewModel.Instance.PageCmd.Execute(closeCmd);
                }
                else if (page == ObfuscatorRuntime.HiddenStrings.Get(109942))
                {
                    MB_FpsViewModel.Instance.PageCmd.Execute(closeCmd);
                }
                else if (page == ObfuscatorRuntime.HiddenStrings.Get(109976))
                {
                    MB_RotationViewModel.Instance.PageCmd.Execute(closeCmd);
                }
                else if (page == ObfuscatorRuntime.HiddenStrings.Get(110020))
                {
                    MB_BumpViewModel.Instance.PageCmd.Execute(closeCmd);
                }
                else if (page == ObfuscatorRuntime.HiddenStrings.Get(110056))
                {
                    MB_BlinkViewModel.Instance.PageCmd.Execute(closeCmd);
                }
                else if (page == ObfuscatorRuntime.HiddenStrings.Get(110094))
                {
                    MB_DonutViewModel.Instance.PageCmd.Execute(closeCmd);
                }
                else if (page == ObfuscatorRuntime.HiddenStrings.Get(110132))
                {
                    MB_LoveViewModel.Instance.PageCmd.Execute(closeCmd);
                }
                else if (page == ObfuscatorRuntime.HiddenStrings.Get(110168))
                {
                    // This is the last branch; if CurPage holds any other string, it falls through
                    // and no close command is sent.
                    MB_HelixViewModel.Instance.PageCmd.Execute(closeCmd);
                }
                // Re-enabling navigation marks the sub-page as closed, so a later SUB_CLOSE passes
                // the guard above only after another effect case clears the flag again.
                this.IsNaviEnabled = true;
                break;
            }
            // Clears CurPage without the IsNaviEnabled check and without any close command.
            // Sending it while a sub-page is still open therefore drops the page but leaves its
            // view model unclosed and IsNaviEnabled false.
            case MixButtomPageCmd.SUB_CLOSE_OVER:
                this.CurPage = null;
                break;
            }
        }
    }
}
