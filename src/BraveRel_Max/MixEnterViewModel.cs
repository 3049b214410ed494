/*
 * Hosts the mix-enter navigation, swapping a breath or stream sub-page in and out. It also runs a
 * separate loop that turns hooked keyboard and mouse events into small records for every connected
 * device. Opening a sub-page sets CurPage by relative URI and locks navigation. SUB_CLOSE sends
 * CLOSE to the matching child view model and unlocks navigation, and SUB_CLOSE_OVER then clears
 * CurPage. The constructor starts the hook thread, which polls the hook FIFO, encodes an event
 * into a keyboard byte and a mouse byte, and writes them into each device's 8-row miniHookBuf
 * through HookData_Send.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.BraveRel_Max
{
    public class MixEnterViewModel : ViewModelBase
    {
        #region "单例模式"
        private static MixEnterViewModel instance = null;
        public static MixEnterViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MixEnterViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }
        #endregion

        /// <summary>
        /// Each construction starts another hook thread. The thread's loop has no exit, so it runs
        /// for the rest of the process.
        /// </summary>
        public MixEnterViewModel() { MiniHook_ThreadInit(); }

        #region "接口"
        /// <summary>
        /// Starts true and is set false while a sub-page is shown. SUB_CLOSE checks it before
        /// closing anything.
        /// </summary>
        private bool isNaviEnabled=true;
        public bool IsNaviEnabled
        {
            get { return isNaviEnabled; }
            set
            {
                isNaviEnabled = value;
                NotifyPropertyChanged("IsNaviEnabled");
            }
        }
        private bool scrollTipVisible = true;
        public bool ScrollTipVisible
        {
            get { return scrollTipVisible; }
            set
            {
                scrollTipVisible = value;
                NotifyPropertyChanged("ScrollTipVisible");
            }
        }
        #endregion

        #region "页面接管"
        //切换标签时，关闭原标签
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Only CurPage is cleared. The child view model is not sent CLOSE, and IsNaviEnabled keeps
        /// its value.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (CurPage != null)
            {
                CurPage = null;
            }
        }
        #endregion

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            MixEnterPageCmd curCmd = (MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd), (string)parameter, true);
            switch (curCmd)
            {
                case MixEnterPageCmd.OPEN:
                    // OPEN only enables this page and shows no sub-page.
                    IsEnabled = true;
                    break;
                case MixEnterPageCmd.ME_BREATH:
                    CurPage = new Uri("Keyboard/BraveRel_MaxPages/ME_BreathPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixEnterPageCmd.ME_STREAM:
                    CurPage = new Uri("Keyboard/BraveRel_MaxPages/ME_StreamPage.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixEnterPageCmd.SUB_CLOSE:
                    // Closing takes two steps. This case closes the child and unlocks navigation
                    // but leaves CurPage set, and SUB_CLOSE_OVER clears it afterwards. The child
                    // is chosen by comparing CurPage.ToString() with the strings used to open it,
                    // and a page matching neither still unlocks navigation.
                    if ((CurPage != null) && (IsNaviEnabled == false))
                    {
                        switch (CurPage.ToString())
                        {
                            case "Keyboard/BraveRel_MaxPages/ME_BreathPage.xaml":
                                ME_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Keyboard/BraveRel_MaxPages/ME_StreamPage.xaml":
                                ME_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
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
        public void MiniHook_ThreadInit()
        {
            Thread hookThread = new Thread(MiniHook_Proc);
            hookThread.Priority = ThreadPriority.BelowNormal;
            hookThread.Start();
        }

        #region "使用小钩子"
        /// <summary>
        /// Writes a record only when the device is connected, with the keyboard byte in column 2
        /// and the mouse byte in column 17. miniHookBuf holds 8 rows, so writeAddr 7 advances to 8
        /// and wraps to 0.
        /// </summary>
        public void HookData_Send(FastConn fc, byte kb_data, byte mouse_data)
        {
            if (fc.hidDev.IsConnected)
            {
                fc.hidDev.miniHookBuf.data[fc.hidDev.miniHookBuf.writeAddr, 0] = 8;
                fc.hidDev.miniHookBuf.data[fc.hidDev.miniHookBuf.writeAddr, 1] = 14;
                fc.hidDev.miniHookBuf.data[fc.hidDev.miniHookBuf.writeAddr, 2] = kb_data;
                fc.hidDev.miniHookBuf.data[fc.hidDev.miniHookBuf.writeAddr, 17] = mouse_data;
                fc.hidDev.miniHookBuf.writeAddr++;
                fc.hidDev.miniHookBuf.writeAddr %= 8;
            }
        }
        private Hook miniHook=null;
        /// <summary>
        /// Handles one FIFO entry per pass. Only the entry at readAddr is decoded, then readAddr
        /// jumps to writeAddr, so any entries queued behind it are skipped.
        /// </summary>
        private void MiniHook_Proc()
        {
            miniHook = new Hook(HookMode.KB);
            byte kb_data = 0;
            byte rate_cnt = 0;
            byte mouse_data = 0;

            while (true)
            {
                if (miniHook != null)
                {
                    if (miniHook.hookFIFO.readAddr != miniHook.hookFIFO.writeAddr)
                    {
                        // Both bytes are reset for each event, so a type other than 0 or 1 still
                        // sends a record with two zero bytes to every device.
                        kb_data = 0;
                        mouse_data = 0;
                        switch (miniHook.hookFIFO.data[miniHook.hookFIFO.readAddr].type)
                        {
                            //键盘
                            case 0:
                                // rate_cnt cycles through 0 to 7 and kb_data is one higher, so a
                                // key event always sends 1 to 8, never 0. From rate_cnt 7, the
                                // next key gives 0 and sends 1.
                                rate_cnt++;
                                rate_cnt %= 8;
                                kb_data = (byte)(rate_cnt + 1);
                                break;
                            //鼠标
                            case 1:
                                // 0x0201 sets bit 0x01 and 0x0204 sets bit 0x04. Any other wParam
                                // leaves mouse_data at 0.
                                mouse_data = 0;
                                switch (miniHook.hookFIFO.data[miniHook.hookFIFO.readAddr].wParam)
                                {
                                    //左键
                                    case 0x0201:
                                        mouse_data |= 1;
                                        break;
                                    //右键
                                    case 0x0204:
                                        mouse_data |= 4;
                                        break;
                                    //滚轮
                                    case 0x020A:
                                        // The stored hwnd field is compared with two fixed values:
                                        // one sets 0x10 and the other sets 0x20. Any other value
                                        // adds no bit.
                                        if (miniHook.hookFIFO.data[miniHook.hookFIFO.readAddr].hwnd == 0x00780000)
                                        {
                                            mouse_data |= 0x10;
                                        }
                                        else if (miniHook.hookFIFO.data[miniHook.hookFIFO.readAddr].hwnd == -7864320)
                                        {
                                            mouse_data |= 0x20;
                                        }
                                        break;
                                }
                                break;
                        }

                        // Every fastConnList entry with a hidDev gets the record, not only the one
                        // at conn_index. HookData_Send then skips any device that is not
                        // connected.
                        for (int i = 0; i < NavigationViewModel.Instance.fastConnList.Count; i++)
                        {
                            if (NavigationViewModel.Instance.fastConnList[i].hidDev != null)
                            {
                                HookData_Send(NavigationViewModel.Instance.fastConnList[i], kb_data, mouse_data);
                            }
                        }
                        miniHook.hookFIFO.readAddr = miniHook.hookFIFO.writeAddr;

                        // The pause follows each handled event: 200 ms when mix_enter.mode is 1,
                        // otherwise 500 ms. On the next pass only the first event queued during
                        // the pause is decoded before readAddr jumps again.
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
