/*
 * Gradient-mode page model whose only setting, the speed, lives in
 * NavigationViewModel.Instance.mixCircle.gradient. OPEN starts the page thread once, releases it
 * through mre and sets MC_Mode to the gradient value. PageThread_Proc then writes a row into the
 * connected device's send buffer, taking its mode byte from MC_Mode rather than from a constant.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.Pro17
{
    //流光灯模块
    public class MC_GradientViewModel : ViewModelBase
    {
        static private MC_GradientViewModel _Instance;
        static public MC_GradientViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MC_GradientViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        //数据模型
        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.gradient.speed1;
            }
            set
            {
                // Values are cast to ushort, so anything outside 0 to 65535 wraps. newTaskID moves
                // only on a real change.
                if (NavigationViewModel.Instance.mixCircle.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.gradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }



        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse ignores case, so the "open" from LoadedCmd_Execute matches OPEN. An
            // unknown name throws, and a non-string parameter fails the cast.
            MC_GradientPageCmd _cmd = (MC_GradientPageCmd)Enum.Parse(typeof(MC_GradientPageCmd), (string)parameter, true);
            switch (_cmd)
            {
                case MC_GradientPageCmd.OPEN:
                    //UI打开后需要重新开启后台线程
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    //后台线程恢复
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.GRADIENT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_GradientPageCmd.CLOSE:
                    // CLOSE leaves tPage in place, so the next OPEN skips PageThreadInit and only
                    // sets mre again.
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }

        }

        public override void PageThread_Proc()
        {
            //更新数据，转发至驱动
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // When conn_index is -1, nothing is written and writeAddr stays put. Otherwise
                // offsets 0, 1 and 3 to 5 of the current row are filled, and offset 2 keeps its
                // old content.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;

                // MC_Mode is read on each pass and cast to a byte, so this offset follows whatever
                // the shared mode is at that moment. Values above 255 keep only their low 8 bits.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (Byte)NavigationViewModel.Instance.MC_Mode;
                // Speed is split low byte first: 1000 gives 232 at offset 4 and 3 at offset 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)(GradientSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(GradientSpeed >> 8);
                // Advancing and wrapping at 512 makes the buffer a ring of rows, where row 511 is
                // followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }


    }
}
