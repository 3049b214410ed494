/*
 * Hosts the mixed-button page: OPEN enables it, three commands store a light mode of 1, 2 or 3 in
 * NavigationViewModel.Instance.LightMode, and nine commands load an effect sub-page by setting
 * CurPage to a relative XAML Uri while locking the left navigation. SUB_CLOSE finds the active
 * sub-page by comparing CurPage's text with the same nine paths, runs that sub-page view model's
 * CLOSE and unlocks navigation; SUB_CLOSE_OVER then clears CurPage. Unloading runs SUB_CLOSE and
 * clears CurPage itself before handing on to the base class.
 */
using System;
using System.Windows.Input;
using RenraDex.Helpers;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Schema;
using System.Windows.Input.StylusPlugIns;

namespace RenraDex.Keyboard.SK87
{
    public class MixButtomViewModel : ViewModelBase
    {
        #region

        private static MixButtomViewModel _Instance; // 静态实例变量

        private bool _IsNaviEnabled = true;  //左侧导航栏是否可用
        private bool _ScrollTipVisible = true;  //左侧导航滑动提示

        #endregion


        #region 构造
        /// <summary>
        /// The constructor is public, so instances besides the shared Instance can be created.
        /// </summary>
        public MixButtomViewModel() { }

        /// <summary>
        /// Created on the first get and reused afterwards; the setter lets another instance take
        /// its place.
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
            set { _Instance = value; }
        }
        #endregion

        #region 属性

        /// <summary>
        /// IsNaviEnabled 属性
        /// </summary>
        public bool IsNaviEnabled
        {
            get { return this._IsNaviEnabled; }
            // The setter raises PropertyChanged on every write, even when the value does not
            // change.
            set
            {
                this._IsNaviEnabled = value;

                //属性值改变,通知 UI
                this.OnPropertyChanged("IsNaviEnabled");
            }
        }

        /// <summary>
        /// Starts true and nothing in this class changes it; its setter raises PropertyChanged on
        /// each write the same way.
        /// </summary>
        public bool ScrollTipVisible
        {
            get { return this._ScrollTipVisible; }
            set
            {
                this._ScrollTipVisible = value;

                //属性值改变,通知 UI
                this.OnPropertyChanged("ScrollTipVisible");
            }
        }

        #endregion


        /// <summary>
        /// Loading the page runs the OPEN case, which only sets IsEnabled.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Clearing CurPage on unload means the next load starts with no sub-page shown.
            // SUB_CLOSE first closes that sub-page and enables navigation again.
            if (this.CurPage != null)
            {
                this.PageCmd.Execute("SUB_CLOSE");
                this.CurPage = null;
            }

            // The base class's unload handling runs only after any sub-page has been closed.
            base.UnloadedCmd_Execute(parameter);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case; a parameter that is not a string, or that names no member,
            // throws before the switch.
            MixButtomPageCmd cmd = (MixButtomPageCmd)Enum.Parse(typeof(MixButtomPageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MixButtomPageCmd.OPEN:
                    IsEnabled = true;
                    break;

                // DC, DC_PLUS and PWM map to LightMode 1, 2 and 3 and leave CurPage and navigation
                // as they are.
                case MixButtomPageCmd.DC:
                    NavigationViewModel.Instance.LightMode = 1;
                    break;
                case MixButtomPageCmd.DC_PLUS:
                    NavigationViewModel.Instance.LightMode = 2;
                    break;

                case MixButtomPageCmd.PWM:
                    NavigationViewModel.Instance.LightMode = 3;
                    break;

                // Each sub-page command sets CurPage to its page path and locks navigation; the
                // path text must match its SUB_CLOSE case exactly, since that lookup compares
                // strings.
                case MixButtomPageCmd.MB_EQ:
                    this.CurPage = new Uri("Keyboard/SK87/Mix_Button/MB_EqPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.MB_BREATH:
                    this.CurPage = new Uri("Keyboard/SK87/Mix_Button/MB_BreathPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.MB_NORMALLY:
                    this.CurPage = new Uri("Keyboard/SK87/Mix_Button/MB_NormallyPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.MB_ROLL:
                    this.CurPage = new Uri("Keyboard/SK87/Mix_Button/MB_RollPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.MB_RIPPLE:
                    this.CurPage = new Uri("Keyboard/SK87/Mix_Button/MB_RipplePage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.MB_GRADIENT:
                    this.CurPage = new Uri("Keyboard/SK87/Mix_Button/MB_GradientPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.MB_STREAM:
                    this.CurPage = new Uri("Keyboard/SK87/Mix_Button/MB_StreamPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.MB_WIND:
                    this.CurPage = new Uri("Keyboard/SK87/Mix_Button/MB_WindPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.MB_STAR:
                    this.CurPage = new Uri("Keyboard/SK87/Mix_Button/MB_StarPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;

                case MixButtomPageCmd.SUB_CLOSE:
                    // Both conditions must hold: a sub-page is set and navigation is locked. A
                    // second SUB_CLOSE therefore does nothing, because the first one unlocked
                    // navigation.
                    if (this.CurPage != null && !IsNaviEnabled)
                    {
                        // A relative Uri's ToString returns the text it was built from, so these
                        // literals find the right view model; a path with no matching case closes
                        // no sub-page, yet navigation is still unlocked.
                        switch (this.CurPage.ToString())
                        {
                            case "Keyboard/SK87/Mix_Button/MB_EqPage.xaml":
                                MB_EqViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/SK87/Mix_Button/MB_BreathPage.xaml":
                                MB_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/SK87/Mix_Button/MB_GradientPage.xaml":
                                MB_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/SK87/Mix_Button/MB_NormallyPage.xaml":
                                MB_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/SK87/Mix_Button/MB_StreamPage.xaml":
                                MB_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/SK87/Mix_Button/MB_StarPage.xaml":
                                MB_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/SK87/Mix_Button/MB_RollPage.xaml":
                                MB_RollViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/SK87/Mix_Button/MB_RipplePage.xaml":
                                MB_RippleViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/SK87/Mix_Button/MB_WindPage.xaml":
                                MB_WindViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                        }

                        // Navigation is unlocked after the sub-page's own CLOSE has run.
                        // CurPage stays set until SUB_CLOSE_OVER clears it.
                        IsNaviEnabled = true;
                    }

                    break;

                // SUB_CLOSE leaves CurPage set, so outside of unloading this is the step that
                // returns it to null.
                case MixButtomPageCmd.SUB_CLOSE_OVER:
                    this.CurPage = null;
                    break;

                // CLOSE changes nothing: IsEnabled, CurPage and navigation keep their values.
                case MixButtomPageCmd.CLOSE:
                    break;
            }
        }


    }

}
