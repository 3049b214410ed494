/*
 * Controls the mixing page, switching its frame between the EQ and picture sub-pages and turning
 * navigation off while one is shown. On each call, PageThread_Proc writes one record into the
 * selected connection's sendBuf ring. The record takes EQ display values from MM_EqViewModel or
 * picture values from MM_PicViewModel, depending on monitor.mode. OPEN creates the page thread
 * only once. SUB_CLOSE forwards CMD_PAGE_CLOSE to the current sub-page's view model and restores
 * navigation, while SUB_CLOSE_OVER clears the frame afterwards.
 */
using RenraDex.Keyboard.MOON65;
using System;
using System.Windows.Controls;
using RenraDex.Keyboard;

namespace RenraDex.Keyboard.MOON65
{
    /// <summary>
    /// 麦克风混合 页面视图模型
    /// </summary>
    public class MixMonitorViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// 麦克风混合 页面视图模型单例
        /// </summary>
        private static MixMonitorViewModel instance;
        public MixMonitorViewModel() { }
        /// <summary>
        /// 单例
        /// </summary>
        public static MixMonitorViewModel Instance
        {
            get
            {
                // Same lazy singleton as MM_EqViewModel. MM_EqViewModel increments newTaskID on
                // whatever instance this returns at that moment.
                if (instance == null)
                    instance = new MixMonitorViewModel();
                return instance;
            }
            set
            {
                instance = value;
            }

        }

        /// <summary>
        /// 导航按钮开关
        /// </summary>
        private bool isNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get
            {
                return isNaviEnabled;
            }
            set
            {
                // Always notifies, even when the value is unchanged. It is false while an EQ or
                // picture sub-page is shown, and becomes true again after SUB_CLOSE or unload.
                isNaviEnabled = value;
                setParaChangedState(RenraDex.Resources.Language.UI_108);
            }
        }

        private bool scrollTipVisible = true;
        public bool ScrollTipVisible
        {
            get
            {
                return scrollTipVisible;
            }
            set
            {
                // No change guard here either, so every assignment calls setParaChangedState.
                scrollTipVisible = value;
                setParaChangedState(RenraDex.Resources.Language.UI_146);
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // The same CMD_EQ_OPEN string that MM_EqViewModel parses as OPEN is parsed here
            // against mm_page_cmd, so it must also name a member of this enum.
            PageCmd.Execute(RenraDex.Resources.Language.CMD_EQ_OPEN);//打开页面
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Acts only while a sub-page is still shown: it clears the frame and turns navigation
            // back on.
            if (CurPage != null)
            {
                CurPage = null;
                IsNaviEnabled = true;
            }
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            // Always true, so CanExecute never disables the page command.
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            mm_page_cmd cmd;
            // Same case-insensitive parse as in MM_EqViewModel. Unknown strings throw, and other
            // parsed values fall to default.
            cmd = (mm_page_cmd)Enum.Parse(typeof(mm_page_cmd), parameter.ToString(), true);
            switch (cmd)
            {                
                case mm_page_cmd.OPEN:                                    
                    // PageThreadInit(30) runs only while tPage is still null, which makes it a
                    // one-time step. Every OPEN, including later ones, calls mre.Set().
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    IsEnabled = true;
                    break;
                case mm_page_cmd.MM_EQ:
                    // The path values are constant strings, since they serve as case labels below.
                    // The relative Uri keeps the string, so SUB_CLOSE can match CurPage.ToString()
                    // against it.
                    CurPage = new Uri(RenraDex.Resources.Language.MM_EqPage_Path, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case mm_page_cmd.MM_PIC:
                    CurPage = new Uri(RenraDex.Resources.Language.MM_CPicPage_Path, UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case mm_page_cmd.SUB_CLOSE:
                    // Runs only while a sub-page is shown and navigation is off, so a repeated
                    // SUB_CLOSE does nothing. CurPage stays set here and is cleared later by
                    // SUB_CLOSE_OVER.
                    if ((CurPage != null) && IsNaviEnabled == false)
                    {
                        switch (CurPage.ToString())
                        {
                            // A path matching neither case closes no view model, but navigation is
                            // still re-enabled below.
                            case RenraDex.Resources.Language.MM_EqPage_Path:MM_EqViewModel.Instance.PageCmd.Execute(RenraDex.Resources.Language.CMD_PAGE_CLOSE); break;
                            case RenraDex.Resources.Language.MM_CPicPage_Path: MM_PicViewModel.Instance.PageCmd.Execute(RenraDex.Resources.Language.CMD_PAGE_CLOSE); break;
                        }
                        IsNaviEnabled = true;
                    }
                    break;
                case mm_page_cmd.SUB_CLOSE_OVER:
                    //清除page页
                    CurPage = null;
                    break;
                default:
                    break;
            }
        }


        public override void PageThread_Proc()
        {
            // With conn_index at -1, nothing is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills row writeAddr of the two-dimensional data array with a header: byte 0 is
                // 32, byte 1 is 18 and byte 2 is the monitor mode. Byte 3 is not written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 32;//cmd
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 18;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.monitor.mode;
                // Mode 1 adds nine EQ bytes at positions 4 to 12, and mode 2 adds two picture
                // bytes at 4 and 5. Any other mode sends only the header. Bytes that are not
                // written keep whatever an earlier record left in that row, and the eq_gain gains
                // are not part of this record.
                switch (NavigationViewModel.Instance.monitor.mode)
                {
                    case 1:
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = MM_EqViewModel.Instance.SpecMode;//DATA 
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = MM_EqViewModel.Instance.SpecSpeed;//DATA
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = MM_EqViewModel.Instance.DropSpeed;//DATA
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = MM_EqViewModel.Instance.BackMode;//DATA
                        // The colour bytes come straight from eq_cfg rather than from the
                        // BackColor brush, which avoids creating a new brush on each call.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.monitor.eq_cfg.back_r;//DATA
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.monitor.eq_cfg.back_g;//DATA
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.monitor.eq_cfg.back_b;//DATA
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = MM_EqViewModel.Instance.BackGradientSpeed;//DATA
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = MM_EqViewModel.Instance.BackStreamSpeed;//DATA                        
                        break;
                    case 2:
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = MM_PicViewModel.Instance.IsFixed;//DATA
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = MM_PicViewModel.Instance.LoopDelay;//DATA
                        break;
                }                
                // Advances and wraps the ring index. For example, 511 becomes 512 and then 0 after
                // % 512, so the next call writes row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 512;
            }
        }
    }
}
