/*
 * Hosts the ME_ sub-pages: ME_ commands set CurPage and lock navigation, SUB_CLOSE sends
 * SUB_EXIT_BACK to the open one, and SUB_CLOSE_OVER clears CurPage. Constructing the view model,
 * as the lazy Instance getter does, also starts a thread that creates a Hook and polls its
 * hookFIFO. Each event becomes a keyboard counter byte or a mouse bit mask, which HookData_Send
 * writes into every connected device's 8-row miniHookBuf ring. After each forwarded event the loop
 * waits 200 or 500 ms depending on mix_enter.mode.
 */
using System;
using System.Threading;
using System.Windows.Input;

namespace RenraDex.Keyboard.BraveRel
{
    public class MixEnterViewModel : Helpers.ViewModelBase
    {
        #region 循环绑定
        private static MixEnterViewModel _instance;
        public static MixEnterViewModel Instance
        {
            get { return _instance ?? (_instance = new MixEnterViewModel()); }
            set { _instance = value; }
        }
        #endregion

        #region Page命令相关
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(PageCommand.CPage_Default);
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Only drops CurPage; unlike SUB_CLOSE, no SUB_EXIT_BACK reaches the open sub-page and
            // IsNaviEnabled keeps its value.
            if (CurPage != null)
                CurPage = null;
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case and throws for a non-string or an unknown name.
            MixEnterPageCmd cmd = (MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MixEnterPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case MixEnterPageCmd.ME_BREATH:
                    CurPage = new Uri("Views/BRAVEREL/ME_Breath.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixEnterPageCmd.ME_STREAM:
                    CurPage = new Uri("Views/BRAVEREL/ME_Stream.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixEnterPageCmd.SUB_CLOSE:
                    // A second SUB_CLOSE does nothing because IsNaviEnabled is already true;
                    // CurPage is kept until SUB_CLOSE_OVER.
                    if (CurPage != null && !IsNaviEnabled)
                    {
                        // Cases must equal the Uri strings set above character for character,
                        // since a relative Uri's ToString returns its original string.
                        switch (CurPage.ToString())
                        {
                            case "Views/BRAVEREL/ME_Breath.xaml":
                                ME_BreathViewModel.Instance.PageCmd.Execute(PageCommand.SUB_EXIT_BACK);
                                break;
                            case "Views/BRAVEREL/ME_Stream.xaml":
                                ME_StreamViewModel.Instance.PageCmd.Execute(PageCommand.SUB_EXIT_BACK);
                                break;
                        }
                        IsNaviEnabled = true;
                    }
                    break;
                case MixEnterPageCmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    break;
            }
        }
        #endregion

        #region 绑定属性
        private bool _isNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get { return _isNaviEnabled; }
            set
            {
                _isNaviEnabled = value;
                OnPropertyChanged("IsNaviEnabled");
            }
        }

        private bool _scrollTipVisible = true;
        public bool ScrollTipVisible
        {
            get { return _scrollTipVisible; }
            set
            {
                _scrollTipVisible = value;
                OnPropertyChanged("ScrollTipVisible");
            }
        }
        #endregion

        #region MiniHook线程初始化
        /// <summary>
        /// Assigned on the hook thread inside MiniHook_FIFOProc, not in the constructor.
        /// </summary>
        Hook hook;



        /// <summary>The one instance starts the hook thread, once.</summary>
        public MixEnterViewModel()
        {
            MiniHook_ThreadInit();
        }

        /// <summary>
        /// Each call starts another thread running MiniHook_FIFOProc; IsBackground keeps its
        /// default of false, so that thread by itself keeps the process running.
        /// </summary>
        public void MiniHook_ThreadInit()
        {
            Thread t = new Thread(MiniHook_FIFOProc)
            {
                Priority = ThreadPriority.BelowNormal
            };

            t.Start();
        }

        public void HookData_Send(FastConn fc, byte kb_data, byte mouse_data)
        {
            // Rows go only to connected devices: byte 2 holds the keyboard value and byte 17 the
            // mouse mask, and indexes other than 0, 1, 2 and 17 keep their old contents.
            if (fc.hidDev.IsConnected)
            {
                fc.hidDev.miniHookBuf.data[fc.hidDev.miniHookBuf.writeAddr, 0] = 8;
                fc.hidDev.miniHookBuf.data[fc.hidDev.miniHookBuf.writeAddr, 1] = 0x0e;

                fc.hidDev.miniHookBuf.data[fc.hidDev.miniHookBuf.writeAddr, 2] = kb_data;
                fc.hidDev.miniHookBuf.data[fc.hidDev.miniHookBuf.writeAddr, 17] = mouse_data;

                // The ring holds 8 rows, so writeAddr 7 advances to 0.
                fc.hidDev.miniHookBuf.writeAddr++;
                fc.hidDev.miniHookBuf.writeAddr %= 8;
            }
        }

        private void MiniHook_FIFOProc()
        {
            hook = new Hook(HookMode.KB);
            // count survives across events, so successive type 0 events give kb_data 2, 3, up to
            // 8, then 1, 2 again.
            byte kb_data = 0, count = 0, mouse_data = 0;
            for (; ; )
            {
                if (hook != null)
                {
                    while (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Both bytes are cleared for each event, so a row carries either a
                        // keyboard value or a mouse mask, and other types send zeros in both.
                        kb_data = 0;
                        mouse_data = 0;
                        switch (hook.hookFIFO.data[hook.hookFIFO.readAddr].type)
                        {
                            case 0:
                                count++;
                                count %= 8;
                                kb_data = (byte)(count + 1);
                                break;
                            case 1:
                                mouse_data = 0;
                                // wParam 513 sets bit 0x01 and 516 sets 0x04; 522 sets 0x10 or
                                // 0x20 only when the hwnd field equals 120 << 16 or -120 << 16,
                                // that is 7864320 or -7864320, and other values leave the mask at
                                // 0.
                                switch (hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam)
                                {
                                    case 513:
                                        mouse_data |= 0x01;
                                        break;
                                    case 516:
                                        mouse_data |= 0x04;
                                        break;
                                    case 522:
                                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd == 120 << 16)
                                        {
                                            mouse_data |= 0x10;
                                        }
                                        else if (hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd == -120 << 16)
                                        {
                                            mouse_data |= 0x20;
                                        }
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            default:
                                break;
                        }

                        for (int i = 0; i < NavigationViewModel.Instance.fastConnList.Count; i++)
                        {
                            // Every list entry with a hidDev is offered the event, and
                            // HookData_Send then skips those not connected.
                            if (NavigationViewModel.Instance.fastConnList[i].hidDev != null)
                            {
                                HookData_Send(NavigationViewModel.Instance.fastConnList[i], kb_data, mouse_data);
                            }
                        }
                        // Jumping readAddr to writeAddr discards any entries queued behind the one
                        // just handled, so at most one event is forwarded per wait.
                        hook.hookFIFO.readAddr = hook.hookFIFO.writeAddr;
                        // Mode 1 waits 200 ms after each forwarded event, and any other mode waits
                        // 500 ms.
                        if (NavigationViewModel.Instance.mix_enter.mode == 1)
                        {
                            Thread.Sleep(200);
                        }
                        else
                        {
                            Thread.Sleep(500);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
