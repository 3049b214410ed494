/*
 * Hosts a set of sub pages and a light-mode switch, and tracks which sub page is shown. The MB_*
 * commands set CurPage to a XAML page and turn IsNaviEnabled off, while DC, DC_PLUS and PWM write
 * 1, 2 or 3 to NavigationViewModel.Instance.LightMode. SUB_CLOSE uses CurPage and IsNaviEnabled to
 * find the open sub page, sends CLOSE to that page's view model and turns navigation back on.
 * CurPage itself is cleared only by SUB_CLOSE_OVER or by unloading, and unloading must close the
 * sub page before it clears CurPage.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.Pro21
{
    public class MixButtomViewModel : ViewModelBase
    {
        /// <summary>
        /// Gives the property setters below a one-line way to raise the inherited change
        /// notification.
        /// </summary>
        public void PropertyNotify(string name) => OnPropertyChanged(name);
        /// <summary>
        /// Created on the first read of Instance; the public constructor and setter also allow
        /// other instances.
        /// </summary>
        private static MixButtomViewModel _instance;
        public MixButtomViewModel()
        { }
        public static MixButtomViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MixButtomViewModel();
                return _instance;
            }
            set { _instance = value; }
        }
        //灯光功能区使能
        private bool _IsNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get { return _IsNaviEnabled; }
            set
            {
                // The change notification is raised on every assignment, even when the value is
                // unchanged.
                _IsNaviEnabled = value;
                PropertyNotify("IsNaviEnabled");
            }
        }

        //底下滚动提示可视化
        private bool _ScrollTipVisible = true;
        public bool ScrollTipVisible
        {
            get { return _ScrollTipVisible; }
            set
            {
                // Like IsNaviEnabled, this notifies on every assignment; nothing in this class
                // assigns it after its initial true.
                _ScrollTipVisible = value;
                PropertyNotify("ScrollTipVisible");
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {//加载页面
            // Page load is routed through PageCmd with "OPEN", which only sets IsEnabled here.
            PageCmd.Execute("OPEN");
        }
        public override void UnloadedCmd_Execute(object parameter)
        {//卸载页面
            // SUB_CLOSE must run before CurPage is cleared, because it reads CurPage to pick the
            // view model to close; clearing first would leave that sub page open.
            PageCmd.Execute("SUB_CLOSE");
            if (CurPage != null) CurPage = null;
            // Navigation is turned back on even when no sub page was open, so the next load starts
            // with it enabled.
            IsNaviEnabled = true;
            base.UnloadedCmd_Execute(parameter);
        }
        public override bool PageCmd_CanExecute(object parameter)
        { return true; }
        /// <summary>
        /// The parameter must be a string naming a MixButtomPageCmd member, matched without regard
        /// to case; a non-string throws InvalidCastException and an unknown name throws
        /// ArgumentException.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            //解析参数
            var arg = (MixButtomPageCmd)Enum.Parse(typeof(MixButtomPageCmd), (string)parameter, true);
            //执行对应命令
            switch (arg)
            {
                case MixButtomPageCmd.OPEN:
                    IsEnabled = true; break;
                case MixButtomPageCmd.DC:
                    // The three light modes map to 1, 2 and 3 in the order DC, DC_PLUS, PWM.
                    NavigationViewModel.Instance.LightMode = 1; break;
                case MixButtomPageCmd.DC_PLUS:
                    NavigationViewModel.Instance.LightMode = 2; break;
                case MixButtomPageCmd.PWM:
                    NavigationViewModel.Instance.LightMode = 3; break;
                case MixButtomPageCmd.MB_EQ:
                    // Opening a sub page turns IsNaviEnabled off, which is the flag SUB_CLOSE
                    // later checks to know a sub page is open.
                    CurPage = new Uri("Keyboard/Pro1/MB_EqView.xaml", UriKind.Relative); IsNaviEnabled = false; break;
                case MixButtomPageCmd.MB_BREATH:
                    CurPage = new Uri("Keyboard/Pro1/MB_BreathView.xaml", UriKind.Relative); IsNaviEnabled = false; break;
                case MixButtomPageCmd.MB_NORMALLY:
                    CurPage = new Uri("Keyboard/Pro1/MB_NormallyView.xaml", UriKind.Relative); IsNaviEnabled = false; break;
                case MixButtomPageCmd.MB_ROLL:
                    CurPage = new Uri("Keyboard/Pro1/MB_RollView.xaml", UriKind.Relative); IsNaviEnabled = false; break;
                case MixButtomPageCmd.MB_RIPPLE:
                    CurPage = new Uri("Keyboard/Pro1/MB_RippleView.xaml", UriKind.Relative); IsNaviEnabled = false; break;
                case MixButtomPageCmd.MB_GRADIENT:
                    CurPage = new Uri("Keyboard/Pro1/MB_GradientView.xaml", UriKind.Relative); IsNaviEnabled = false; break;
                case MixButtomPageCmd.MB_STREAM:
                    CurPage = new Uri("Keyboard/Pro1/MB_StreamView.xaml", UriKind.Relative); IsNaviEnabled = false; break;
                case MixButtomPageCmd.MB_WIND:
                    // This one page lives under Pro2; the matching string in SUB_CLOSE uses the
                    // same Pro2 path.
                    CurPage = new Uri("Keyboard/Pro2/MB_WindView.xaml", UriKind.Relative); IsNaviEnabled = false; break;
                case MixButtomPageCmd.MB_STAR:
                    CurPage = new Uri("Keyboard/Pro1/MB_StarView.xaml", UriKind.Relative); IsNaviEnabled = false; break;
                case MixButtomPageCmd.SUB_CLOSE:
                    // With no page set or navigation already on, SUB_CLOSE does nothing, so
                    // calling it twice closes a sub page only once.
                    if (CurPage != null && IsNaviEnabled == false)
                    {
                        // ToString on a relative Uri returns the string it was built from, so each
                        // literal here must match the path used when CurPage was set, character
                        // for character.
                        switch (CurPage.ToString())
                        {
                            case "Keyboard/Pro1/MB_EqView.xaml": MB_EqViewModel.Instance.PageCmd.Execute("CLOSE"); break;
                            case "Keyboard/Pro1/MB_BreathView.xaml": MB_BreathViewModel.Instance.PageCmd.Execute("CLOSE"); break;
                            case "Keyboard/Pro1/MB_GradientView.xaml": MB_GradientViewModel.Instance.PageCmd.Execute("CLOSE"); break;
                            case "Keyboard/Pro1/MB_NormallyView.xaml": MB_NormallyViewModel.Instance.PageCmd.Execute("CLOSE"); break;
                            case "Keyboard/Pro1/MB_StreamView.xaml": MB_StreamViewModel.Instance.PageCmd.Execute("CLOSE"); break;
                            case "Keyboard/Pro2/MB_WindView.xaml": MB_WindViewModel.Instance.PageCmd.Execute("CLOSE"); break;
                            case "Keyboard/Pro1/MB_StarView.xaml": MB_StarViewModel.Instance.PageCmd.Execute("CLOSE"); break;
                            case "Keyboard/Pro1/MB_RollView.xaml": MB_RollViewModel.Instance.PageCmd.Execute("CLOSE"); break;
                            case "Keyboard/Pro1/MB_RippleView.xaml": MB_RippleViewModel.Instance.PageCmd.Execute("CLOSE"); break;
                        }
                        // CurPage is kept after closing; only SUB_CLOSE_OVER or unloading clears
                        // it.
                        IsNaviEnabled = true;
                    }
                    break;
                case MixButtomPageCmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    break;
            }
        }
    }
}
