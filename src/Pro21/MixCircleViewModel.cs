/*
 * Hosts the mix-circle effect sub-pages. A PageCmd value points CurPage at one sub-page's XAML,
 * clears MC_Sync and disables navigation while it is open. SUB_CLOSE compares CurPage's text with
 * the same paths to find the matching view model, sends it CLOSE and re-enables navigation.
 * SUB_CLOSE_OVER then clears CurPage. IsNaviEnabled doubles as the flag that a sub-page is open,
 * so opening and closing must keep it in step with CurPage.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.Pro21
{
    public class MixCircleViewModel : ViewModelBase
    {
        private static MixCircleViewModel _instance;
        /// <summary>
        /// Lazily created shared instance. A set replaces it, and null forces a fresh one on the
        /// next read.
        /// </summary>
        public static MixCircleViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MixCircleViewModel();
                }
                return _instance;
            }

            set
            {
                _instance = value;
            }
        }
        
        public override void LoadedCmd_Execute(object parameter)
        {
            // OPEN is sent as its numeric string and parsed back in PageCmd_Execute.
            PageCmd.Execute(Convert.ToString((int)MixCirclePageCmd.OPEN));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // A numeric string with no named member matches no case and is ignored. A non-string
            // parameter throws on the cast.
            MixCirclePageCmd cmd = (MixCirclePageCmd)Enum.Parse(typeof(MixCirclePageCmd), (string)parameter, true);
            switch (cmd)
            {
                // Opening the host only enables it; unlike the sub-pages, no thread is started
                // here.
                case MixCirclePageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case MixCirclePageCmd.MC_APM_STREAM:
                    {
                        // Each sub-page case clears MC_Sync, sets CurPage to that page's relative
                        // XAML path and disables navigation. Opening a second sub-page without
                        // SUB_CLOSE overwrites CurPage, so only the newer page gets CLOSE later.
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("/RenraDex;component/Keyboard/Pro21/MC_Apm_Stream.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_STREAM:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("/RenraDex;component/Keyboard/Pro21/MC_Stream.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_GRADIENT:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("/RenraDex;component/Keyboard/Pro21/MC_Gradient.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_STAR:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("/RenraDex;component/Keyboard/Pro21/MC_Star.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_NORMALLY:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("/RenraDex;component/Keyboard/Pro21/MC_Normally.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_BREATH:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("/RenraDex;component/Keyboard/Pro21/MC_Breath.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_APM_GRADIENT:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("/RenraDex;component/Keyboard/Pro21/MC_Apm_Gradient.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_BLINK:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("/RenraDex;component/Keyboard/Pro21/MC_Blink.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_APM_REPTILE:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;
                        CurPage = new Uri("/RenraDex;component/Keyboard/Pro21/MC_Apm_Reptile.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.SUB_CLOSE:
                    {
                        // Acts only while a sub-page is open (CurPage set and navigation
                        // disabled). A repeated SUB_CLOSE finds IsNaviEnabled true and does
                        // nothing, so CLOSE is never sent twice.
                        if (CurPage != null && IsNaviEnabled == false)
                        {
                            // The strings here must match the ones used when setting CurPage;
                            // ToString on these relative URIs returns the path as given. A path
                            // that matches no case sends no CLOSE, but navigation is still
                            // re-enabled below.
                            switch (CurPage.ToString())
                            {
                                case "/RenraDex;component/Keyboard/Pro21/MC_Apm_Stream.xaml":
                                    MC_ApmStreamViewModel.Instance.PageCmd.Execute(Convert.ToString((int)(MC_ApmStreamPageCmd.CLOSE)));
                                    break;
                                case "/RenraDex;component/Keyboard/Pro21/MC_Stream.xaml":
                                    MC_StreamViewModel.Instance.PageCmd.Execute(Convert.ToString((int)(MC_StreamPageCmd.CLOSE)));
                                    break;
                                case "/RenraDex;component/Keyboard/Pro21/MC_Gradient.xaml":
                                    MC_GradientViewModel.Instance.PageCmd.Execute(Convert.ToString((int)(MC_GradientPageCmd.CLOSE)));
                                    break;
                                case "/RenraDex;component/Keyboard/Pro21/MC_Star.xaml":
                                    MC_StarViewModel.Instance.PageCmd.Execute(Convert.ToString((int)(MC_StarPageCmd.CLOSE)));
                                    break;
                                case "/RenraDex;component/Keyboard/Pro21/MC_Breath.xaml":
                                    MC_BreathViewModel.Instance.PageCmd.Execute(Convert.ToString((int)(MC_BreathPageCmd.CLOSE)));
                                    break;
                                case "/RenraDex;component/Keyboard/Pro21/MC_Apm_Gradient.xaml":
                                    MC_ApmGradientViewModel.Instance.PageCmd.Execute(Convert.ToString((int)(MC_ApmGradientPageCmd.CLOSE)));
                                    break;
                                case "/RenraDex;component/Keyboard/Pro21/MC_Normally.xaml":
                                    MC_NormallyViewModel.Instance.PageCmd.Execute(Convert.ToString((int)(MC_NormallyPageCmd.CLOSE)));
                                    break;
                                case "/RenraDex;component/Keyboard/Pro21/MC_Blink.xaml":
                                    MC_BlinkViewModel.Instance.PageCmd.Execute(Convert.ToString((int)(MC_BlinkPageCmd.CLOSE)));
                                    break;
                                case "/RenraDex;component/Keyboard/Pro21/MC_Apm_Reptile.xaml":
                                    MC_ApmReptileViewModel.Instance.PageCmd.Execute(Convert.ToString((int)(MC_ApmReptilePageCmd.CLOSE)));
                                    break;
                            }
                            // Re-enabled after CLOSE has been sent, which stops this branch from
                            // running again for the same page. CurPage is left set until
                            // SUB_CLOSE_OVER.
                            IsNaviEnabled = true;
                        }
                        break;
                    }
                case MixCirclePageCmd.SUB_CLOSE_OVER:
                    // Clearing CurPage is a separate step from SUB_CLOSE, so a caller can close
                    // the sub-page's view model first and drop the page afterwards.
                    CurPage = null;
                    break;
            }
        }

        /// <summary>
        /// Starts true, meaning no sub-page is open.
        /// </summary>
        private bool _IsNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get { return _IsNaviEnabled; }
            // Raises PropertyChanged on every set, even when the value is unchanged.
            set { _IsNaviEnabled = value;RaisePropertyChanged("IsNaviEnabled"); }
        }
    }
}
