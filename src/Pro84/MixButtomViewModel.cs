/*
 * Hosts the MB_* effect sub-pages of the Pro84 keyboard, unlike the MC_* view models, which have
 * no page thread and write nothing to the send buffer. Selecting an effect sets CurPage to that
 * sub-page's relative XAML Uri and turns navigation off. SUB_CLOSE maps the current Uri back to
 * the matching MB_* view model, sends it CLOSE and turns navigation back on. SUB_CLOSE_OVER then
 * clears CurPage. ScrollTipVisible and IsNaviEnabled are plain flags that raise change
 * notification on every assignment.
 */
using System;
using System.Windows;
using RenraDex.Keyboard;
using Microsoft.Win32;

namespace RenraDex.Keyboard.Pro84
{
    public class MixButtomViewModel : Helpers.ViewModelBase
    {
        #region ====字段与构造方法====
        /// <summary>
        /// The static backing field is shared by all callers of Instance; the public constructor
        /// still allows separate instances that do not go through it.
        /// </summary>
        private static MixButtomViewModel _Instance = null;
        public MixButtomViewModel()
        { }
        #endregion

        #region ==== 单例模式 ====
        /// <summary>
        /// Instance is built on first read; assigning it replaces or clears the shared view model.
        /// </summary>
        public static MixButtomViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MixButtomViewModel();
                }
                return _Instance;
            }
            set => _Instance = value;
        }
        #endregion

        #region ==== 属性字段 ====
        /// <summary>
        /// Navigation starts enabled; the MB_* commands turn it off, and a matching SUB_CLOSE turns
        /// it back on.
        /// </summary>
        bool _IsNaviEnabled = true;
        public bool IsNaviEnabled
		{
            get => _IsNaviEnabled;
            set 
			{
                _IsNaviEnabled = value;
                // The notification is raised even when the value does not change.
                RaisePropertyChanged("IsNaviEnabled");
			}
		}
        /// <summary>
        /// The tip starts visible and, like IsNaviEnabled, notifies on every assignment.
        /// </summary>
        bool _ScrollTipVisible = true;
        public bool ScrollTipVisible
		{
            get => _ScrollTipVisible;
            set
			{
                _ScrollTipVisible = value;
                RaisePropertyChanged("ScrollTipVisible");
			}
		}
        #endregion

        #region ==== 重载方法 ====
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Drops the current sub-page reference before the base unload runs, so a reload starts
        /// with no page shown. The sub-page is closed through SUB_CLOSE first, so navigation is
        /// enabled again.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
		{
            // With no sub-page shown, unloading goes straight to the base handler.
            if (CurPage != null)
            {
                // SUB_CLOSE acts only while IsNaviEnabled is false, so if navigation is already
                // on, this call leaves the sub-page's view model alone.
                PageCmd.Execute("SUB_CLOSE");
                CurPage = null;
            }
            // The base unload runs in every case, after CurPage has been cleared.
            base.UnloadedCmd_Execute(parameter);
		}
        #endregion

        #region ==== 页面命令 ====
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case is ignored, so "mb_eq" selects MB_EQ; an unknown name makes Enum.Parse throw,
            // and a non-string parameter fails the cast.
            MixButtomPageCmd pageCmd = (MixButtomPageCmd)Enum.Parse(typeof(MixButtomPageCmd), (String)parameter, true);
            switch (pageCmd)
            {
                case MixButtomPageCmd.OPEN:
                    {
                        // OPEN only enables the view and leaves CurPage and navigation as they
                        // are.
                        IsEnabled = true;
                        break;
                    }
                case MixButtomPageCmd.MB_EQ:
                    {
                        // Selecting an effect replaces CurPage directly; a previously shown
                        // sub-page's view model is sent CLOSE only through SUB_CLOSE.
                        CurPage = new Uri("/Page/Pro84/MB_Eq.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_BREATH:
                    {
                        CurPage = new Uri("/Page/Pro84/MB_Breath.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }

                case MixButtomPageCmd.MB_NORMALLY:
                    {
                        CurPage = new Uri("/Page/Pro84/MB_Normally.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_ROLL:
                    {
                        CurPage = new Uri("/Page/Pro84/MB_Roll.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_RIPPLE:
                    {
                        CurPage = new Uri("/Page/Pro84/MB_Ripple.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_GRADIENT:
                    {
                        CurPage = new Uri("/Page/Pro84/MB_Gradient.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_STREAM:
                    {
                        CurPage = new Uri("/Page/Pro84/MB_Stream.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_WIND:
                    {
                        CurPage = new Uri("/Page/Pro84/MB_Wind.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_STAR:
                    {
                        CurPage = new Uri("/Page/Pro84/MB_Star.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.SUB_CLOSE:
                    {
                        // The navigation check makes a second SUB_CLOSE do nothing, because the
                        // first one turns navigation back on.
                        if (CurPage != null && !IsNaviEnabled)
                        {
                            // The cases match the exact strings used when opening; a relative
                            // Uri's ToString gives back that string, so a new sub-page needs its
                            // path added in both places.
                            switch (CurPage.ToString())
                            {
                                case "/Page/Pro84/MB_Eq.xaml":
                                    {
                                        MB_EqViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "/Page/Pro84/MB_Breath.xaml":
                                    {
                                        MB_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "/Page/Pro84/MB_Gradient.xaml":
                                    {
                                        MB_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "/Page/Pro84/MB_Normally.xaml":
                                    {
                                        MB_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "/Page/Pro84/MB_Stream.xaml":
                                    {
                                        MB_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "/Page/Pro84/MB_Wind.xaml":
                                    {
                                        MB_WindViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "/Page/Pro84/MB_Star.xaml":
                                    {
                                        MB_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "/Page/Pro84/MB_Roll.xaml":
                                    {
                                        MB_RollViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "/Page/Pro84/MB_Ripple.xaml":
                                    {
                                        MB_RippleViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                // An unmatched path closes no view model, but navigation is still
                                // turned back on below.
                                default:
                                    break;
                            }
                            IsNaviEnabled = true;
                        }
                        break;
                    }
                case MixButtomPageCmd.SUB_CLOSE_OVER:
                    {
                        // CurPage is cleared in a separate step, so after SUB_CLOSE the sub-page
                        // stays set until SUB_CLOSE_OVER arrives.
                        CurPage = null;
                        break;
                    }
                default:
                    break;
            }
        }
        #endregion
    }
}
