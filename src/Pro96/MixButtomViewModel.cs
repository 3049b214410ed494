/*
 * Hosts the equipment-mode sub-pages of the Pro96 view. A PageCmd name selects a sub-page, its
 * relative XAML URI is put into CurPage, and navigation is disabled while that page is shown.
 * Closing takes two steps: SUB_CLOSE sends "close" to the matching sub-page view model and
 * re-enables navigation, then SUB_CLOSE_OVER clears CurPage. IsNaviEnabled is both a bindable flag
 * and the marker SUB_CLOSE checks to tell whether a sub-page is still open. ScrollTipVisible is a
 * plain bindable flag.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Input;

namespace RenraDex.Keyboard.Pro96
{
    public class MixButtomViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing store for the lazily created shared instance exposed by Instance.
        /// </summary>
        static MixButtomViewModel vm;
        /// <summary>
        /// Both flags start true, so navigation is enabled and the scroll tip shown before any
        /// command runs.
        /// </summary>
        bool isNaviEnabled = true;
        bool scrollTipVisible = true;

        #region init
        public MixButtomViewModel()
        {

        }

        /// <summary>
        /// Built on first read; the setter can replace it, and null makes the next read create a
        /// new one.
        /// </summary>
        public static MixButtomViewModel Instance
        {
            get
            {
                if (vm == null)
                {
                    vm = new MixButtomViewModel();
                }
                return vm;
            }
            set => vm = value;
        }
        public bool IsNaviEnabled
        {
            get => isNaviEnabled;
            // Raises a property change on every assignment, even when the value is unchanged.
            set
            {
                isNaviEnabled = value;
                OnPropertyChanged(nameof(IsNaviEnabled));
            }
        }
        public bool ScrollTipVisible
        {
            get => scrollTipVisible;
            // Raises a property change on every assignment, like IsNaviEnabled.
            set
            {
                scrollTipVisible = value;
                OnPropertyChanged(nameof(ScrollTipVisible));
            }
        }
        #endregion

        public override void LoadedCmd_Execute(object parameter)
        {
            // "open" reaches OPEN because parsing ignores case. OPEN here only sets IsEnabled and
            // starts no thread.
            PageCmd.Execute("open");
        }

        /// <summary>
        /// The hosted page is cleared before the base unload runs, so no sub-page URI remains when
        /// this view is loaded again. The page is closed through SUB_CLOSE first, so navigation is
        /// enabled again.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Uri is a reference type, so default here is null and the check skips the close when
            // no sub-page is held.
            if (CurPage != default)
            {
                PageCmd.Execute("SUB_CLOSE");
                CurPage = default;
            }
            base.UnloadedCmd_Execute(parameter);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Matching ignores case. An unknown name throws, and a non-string parameter fails the
            // cast.
            MixButtomPageCmd cmd = (MixButtomPageCmd)System.Enum.Parse(typeof(MixButtomPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MixButtomPageCmd.OPEN:
                    {
                        this.IsEnabled = true;
                    }
                    break;
                case MixButtomPageCmd.MB_EQ:
                    {
                        // Each MB_ case only sets the URI and locks navigation; the sub-page's
                        // view model gets no command from this method on open.
                        CurPage = new System.Uri("/Keyboard/Pro96/EquipmentMode/MB_Eq.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_BREATH:
                    {
                        CurPage = new System.Uri("/Keyboard/Pro96/EquipmentMode/MB_Breath.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_NORMALLY:
                    {
                        CurPage = new System.Uri("/Keyboard/Pro96/EquipmentMode/MB_Normally.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_ROLL:
                    {
                        CurPage = new System.Uri("/Keyboard/Pro96/EquipmentMode/MB_Roll.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_RIPPLE:
                    {
                        CurPage = new System.Uri("/Keyboard/Pro96/EquipmentMode/MB_Ripple.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_GRADIENT:
                    {
                        CurPage = new System.Uri("/Keyboard/Pro96/EquipmentMode/MB_Gradient.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_STREAM:
                    {
                        CurPage = new System.Uri("/Keyboard/Pro96/EquipmentMode/MB_Stream.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_WIND:
                    {
                        CurPage = new System.Uri("/Keyboard/Pro96/EquipmentMode/MB_Wind.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.MB_STAR:
                    {
                        CurPage = new System.Uri("/Keyboard/Pro96/EquipmentMode/MB_Star.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                    }
                    break;
                case MixButtomPageCmd.SUB_CLOSE:       //设备模式子页面关闭
                    // Both conditions must hold, so a second SUB_CLOSE after navigation was
                    // re-enabled does nothing. The sub-page's "close" is therefore sent once per
                    // open.
                    if (CurPage != default && !IsNaviEnabled)
                    {
                        // A relative Uri gives back the text it was built from, so these strings
                        // must match the URIs set above exactly. A path changed in one place must
                        // be changed in both.
                        var page = CurPage.ToString();
                        switch (page)
                        {
                            case "/Keyboard/Pro96/EquipmentMode/MB_Eq.xaml":
                                MB_EqViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case "/Keyboard/Pro96/EquipmentMode/MB_Breath.xaml":
                                MB_BreathViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case "/Keyboard/Pro96/EquipmentMode/MB_Gradient.xaml":
                                MB_GradientViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case "/Keyboard/Pro96/EquipmentMode/MB_Normally.xaml":
                                MB_NormallyViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case "/Keyboard/Pro96/EquipmentMode/MB_Stream.xaml":
                                MB_StreamViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case "/Keyboard/Pro96/EquipmentMode/MB_Wind.xaml":
                                MB_WindViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case "/Keyboard/Pro96/EquipmentMode/MB_Star.xaml":
                                MB_StarViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case "/Keyboard/Pro96/EquipmentMode/MB_Roll.xaml":
                                MB_RollViewModel.Instance.PageCmd.Execute("close");
                                break;
                            case "/Keyboard/Pro96/EquipmentMode/MB_Ripple.xaml":
                                MB_RippleViewModel.Instance.PageCmd.Execute("close");
                                break;
                            // An unmatched URI sends no close but still re-enables navigation
                            // below.
                            default:
                                break;
                        }
                        IsNaviEnabled = true;
                    }
                    break;
                case MixButtomPageCmd.SUB_CLOSE_OVER:  //设备模式子页面关闭完成
                    // After SUB_CLOSE, CurPage stays set until this command runs, so the hosted
                    // page is cleared only as the second step of closing.
                    CurPage = default;
                    break;
                default:
                    break;
            }
        }
    }
}
