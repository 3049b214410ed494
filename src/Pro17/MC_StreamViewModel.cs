/*
 * Stream-mode page model whose only setting, the speed, lives in
 * NavigationViewModel.Instance.mixCircle.stream. OPEN starts the page thread once, releases it
 * through mre and sets MC_Mode. PageThread_Proc writes the speed into the next row of the
 * connected device's send buffer, and CLOSE pauses by resetting mre while leaving the thread and
 * speed in place.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.Pro17
{
    public class MC_StreamViewModel : ViewModelBase
    {
        static private MC_StreamViewModel _Instance;
        static public MC_StreamViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MC_StreamViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        //model
        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.stream.speed1;
            }
            set
            {
                // The value is cast to ushort, so numbers outside 0 to 65535 wrap. newTaskID moves
                // only when the stored speed actually changes.
                if (NavigationViewModel.Instance.mixCircle.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.stream.speed1 = (ushort)value;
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
            // Parsing ignores case, so the lower-case "open" from LoadedCmd_Execute matches. An
            // unknown name throws ArgumentException.
            MC_StreamPageCmd _cmd = (MC_StreamPageCmd)Enum.Parse(typeof(MC_StreamPageCmd), (string)parameter, true);
            switch (_cmd)
            {
                case MC_StreamPageCmd.OPEN:
                    //UI打开后需要重新开启后台线程
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    //后台线程恢复
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STREAM;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                // tPage is left set, so the next OPEN skips PageThreadInit.
                case MC_StreamPageCmd.CLOSE:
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
                // When conn_index is -1, no row is written and writeAddr is unchanged. Otherwise
                // offsets 0, 1 and 3 to 5 are filled, and offset 2 keeps its previous value.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 5;
                // Speed goes out low byte first: 500 gives 244 at offset 4 and 1 at offset 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);


                // The write index wraps at 512, so the buffer is a ring in which row 511 is
                // followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}
