/*
 * Exposes the gradient-mode background light speed as a bindable property backed by
 * NavigationViewModel.Instance.mixCircle.gradient.speed1, using the same open, close and
 * send-cycle pattern as the breath page. OPEN creates the page thread once, sets mre and selects
 * MC_Mode GRADIENT; CLOSE resets mre and disables the page. Each PageThread_Proc cycle writes the
 * header bytes, the current MC_Mode and the speed into the next send ring-buffer slot.
 */
using RenraDex.Helpers;
using System;
using System.Timers;

namespace RenraDex.Keyboard.Mon65
{
    //
    //背景灯光的渐变模式的ViewModel
    //

    public class MC_GradientViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first get and shared; the setter replaces it, and null makes the next get
        /// build a new one.
        /// </summary>
        public static MC_GradientViewModel Instance
        {
            get
            {
                if (_Instance == null) _Instance = new MC_GradientViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        private static MC_GradientViewModel _Instance;//背景渐变ViewModel实例

        //背景灯光渐变的速度
        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.gradient.speed1;
            }
            set
            {
                // Compares first so an unchanged value skips newTaskID; the int is narrowed to
                // ushort when stored.
                if (NavigationViewModel.Instance.mixCircle.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.gradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        //背景灯光渐变的LoadedCmd命令
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");//执行打开背景灯光渐变的PageCmd命令
        }
        

        //背景灯光渐变的PageCmd命令CanExecute检查
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        //背景灯光渐变的PageCmd命令
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an MC_GradientPageCmd member, matched
            // case-insensitively; other strings throw ArgumentException.
            switch ((MC_GradientPageCmd)Enum.Parse(typeof(MC_GradientPageCmd), (String)parameter, true))
            {
                //打开背景灯光渐变
                case MC_GradientPageCmd.OPEN:
                    // PageThreadInit runs only while tPage is null, so later OPENs reuse the
                    // thread and only set mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (byte)MC_MODE_CMD.GRADIENT;
                    newTaskID++;
                    //至少发送一次
                    IsEnabled = true;
                    break;

                //关闭背景灯光渐变
                case MC_GradientPageCmd.CLOSE:
                    // Unlike the spectrum page, CLOSE here resets mre itself.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        //背景灯光渐变的PageThread线程的一个Cycle函数
        public override void PageThread_Proc()
        {
            //向下位机发送数据
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                // Byte 2 is the current MC_Mode, which OPEN sets to GRADIENT. The breath page
                // sends a fixed byte here, and the spectrum page sends mixCircle.mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)NavigationViewModel.Instance.MC_Mode;
                // Speed goes out low byte first: 300 (0x012C) puts 0x2C in byte 3 and 0x01 in byte
                // 4. No other bytes of the slot are written in this mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(GradientSpeed & 0xff);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(GradientSpeed >> 8);
                // writeAddr advances after the slot is filled and wraps at 512, so slot 511 is
                // followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
