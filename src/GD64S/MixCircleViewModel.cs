/*
 * Drives the MixCircle page, which shows one lighting-mode sub-page at a time. A navigation
 * command turns off MC_Sync on NavigationViewModel.Instance, points CurPage at that mode's view
 * and locks navigation through IsNaviEnabled. SUB_CLOSE maps CurPage back to the view model that
 * owns it, sends it PAGECMD_CLOSE and re-enables navigation; SUB_CLOSE_OVER then clears CurPage.
 * The order matters, because SUB_CLOSE needs CurPage still set to find which sub-page to close.
 */
using RenraDex.Helpers;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Web;

namespace RenraDex.Keyboard.GD64S
{
    public class MixCircleViewModel : ViewModelBase
    {
        #region 对象

        static MixCircleViewModel instance;
        /// <summary>
        /// Created on first read; the setter replaces the shared instance.
        /// </summary>
        public static MixCircleViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MixCircleViewModel();
                }
                return MixCircleViewModel.instance;
            }
            set
            {
                MixCircleViewModel.instance = value;
            }
        }
        #endregion

        #region 页面通用命令

        /// <summary>
        /// 页面切换时发送报文
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(GD64S.RedundanceEnum.SYNC_DELAY);
        }


        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }




        /// <summary>
        /// Starts true so navigation is available before any sub-page opens. It goes false when a
        /// sub-page is opened here and back to true on SUB_CLOSE.
        /// </summary>
        private bool isNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get
            {
                return isNaviEnabled;
            }
            // Raises the change notification on every assignment, even when the value is the same.
            set
            {
                isNaviEnabled = value;
                NotifyPropertyChanged("IsNaviEnabled");
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The string parameter is parsed into MixCirclePageCmd with case ignored; a name that
            // is not a member throws before the switch.
            MixCirclePageCmd cmd = (MixCirclePageCmd)Enum.Parse(typeof(MixCirclePageCmd), (string)parameter, true);
            switch (cmd)
            {
                // OPEN only enables the page and changes neither CurPage nor the navigation state.
                case MixCirclePageCmd.OPEN:
                    IsEnabled = true;
                    break;

                // Every navigation case follows the same three steps: MC_Sync off, CurPage set to
                // the relative view path, and navigation locked until SUB_CLOSE.
                case MixCirclePageCmd.MC_APM_STREAM:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(GD64S.RedundanceEnum.MC_APM_STREAM_VIEW, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixCirclePageCmd.MC_STREAM:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(GD64S.RedundanceEnum.MC_STREAM_VIEW, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixCirclePageCmd.MC_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(GD64S.RedundanceEnum.MC_GRADIENT_VIEW, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixCirclePageCmd.MC_STAR:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(GD64S.RedundanceEnum.MC_STAR_VIEW, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixCirclePageCmd.MC_NORMALLY:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(GD64S.RedundanceEnum.MC_NORMALLY_VIEW, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixCirclePageCmd.MC_BREATH:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(GD64S.RedundanceEnum.MC_BREATH_VIEW, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixCirclePageCmd.MC_APM_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(GD64S.RedundanceEnum.MC_APM_GRADIENT_VIEW, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixCirclePageCmd.MC_BLINK:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(GD64S.RedundanceEnum.MC_BLINK_VIEW, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixCirclePageCmd.MC_APM_REPTILE:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(GD64S.RedundanceEnum.MC_APM_REPTILE_VIEW, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixCirclePageCmd.SUB_CLOSE:                    
                    // Skipped when no sub-page is shown or navigation is already on, so a repeated
                    // SUB_CLOSE does not send a second close.
                    if (CurPage != null && IsNaviEnabled == false)
                    {
                        // For a relative Uri, ToString returns the original string, so it equals
                        // the RedundanceEnum constant used to build it. A path not listed here
                        // closes nothing but still re-enables navigation.
                        switch (CurPage.ToString())
                        {
                            case GD64S.RedundanceEnum.MC_APM_STREAM_VIEW:
                                // Reading Instance creates that view model if it does not exist
                                // yet, so the close command always has a receiver.
                                MC_ApmStreamViewModel.Instance.PageCmd.Execute(GD64S.RedundanceEnum.PAGECMD_CLOSE);
                                break;
                            case GD64S.RedundanceEnum.MC_STREAM_VIEW:
                                MC_StreamViewModel.Instance.PageCmd.Execute(GD64S.RedundanceEnum.PAGECMD_CLOSE);
                                break;
                            case GD64S.RedundanceEnum.MC_GRADIENT_VIEW:
                                MC_GradientViewModel.Instance.PageCmd.Execute(GD64S.RedundanceEnum.PAGECMD_CLOSE);
                                break;
                            case GD64S.RedundanceEnum.MC_STAR_VIEW:
                                MC_StarViewModel.Instance.PageCmd.Execute(GD64S.RedundanceEnum.PAGECMD_CLOSE);
                                break;
                            case GD64S.RedundanceEnum.MC_BREATH_VIEW:
                                MC_BreathViewModel.Instance.PageCmd.Execute(GD64S.RedundanceEnum.PAGECMD_CLOSE);
                                break;
                            case GD64S.RedundanceEnum.MC_APM_GRADIENT_VIEW:
                                MC_ApmGradientViewModel.Instance.PageCmd.Execute(GD64S.RedundanceEnum.PAGECMD_CLOSE);
                                break;
                            case GD64S.RedundanceEnum.MC_NORMALLY_VIEW:
                                MC_NormallyViewModel.Instance.PageCmd.Execute(GD64S.RedundanceEnum.PAGECMD_CLOSE);
                                break;
                            case GD64S.RedundanceEnum.MC_BLINK_VIEW:
                                MC_BlinkViewModel.Instance.PageCmd.Execute(GD64S.RedundanceEnum.PAGECMD_CLOSE);
                                break;
                            case GD64S.RedundanceEnum.MC_APM_REPTILE_VIEW:
                                MC_ApmReptileViewModel.Instance.PageCmd.Execute(GD64S.RedundanceEnum.PAGECMD_CLOSE);
                                break;
                        }

                        // CurPage is left set here; SUB_CLOSE_OVER clears it.
                        IsNaviEnabled = true;
                    }
                    break;
                case MixCirclePageCmd.SUB_CLOSE_OVER:
                    // If CurPage were cleared first, a later SUB_CLOSE would skip closing the
                    // sub-page, since it needs CurPage to be non-null.
                    CurPage = null;
                    break;               
            }

        }
        #endregion

    }
}
