/*
 * Star-mode page model whose only setting, the speed, lives in
 * NavigationViewModel.Instance.mixCircle.star. OPEN starts the page thread once, releases it
 * through mre and sets MC_Mode. PageThread_Proc writes the speed into the next row of the
 * connected device's send buffer, and CLOSE pauses that work by resetting mre.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.Pro17
{
    public class MC_StarViewModel : ViewModelBase
    {
        static private MC_StarViewModel _Instance;
        static public MC_StarViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MC_StarViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        //model
        public int StarSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.star.speed1;
            }
            set
            {
                // The int is cast to ushort on store, so -1 becomes 65535. newTaskID moves only
                // when the value differs.
                if (NavigationViewModel.Instance.mixCircle.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.star.speed1 = (ushort)value;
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
            // Case-insensitive parsing lets LoadedCmd_Execute pass "open". Unknown names throw,
            // and a non-string parameter fails the cast.
            MC_StarPageCmd _cmd = (MC_StarPageCmd)Enum.Parse(typeof(MC_StarPageCmd), (string)parameter, true);
            switch (_cmd)
            {
                case MC_StarPageCmd.OPEN:
                    //UI打开后需要重新开启后台线程
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    //后台线程恢复
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STAR;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                // tPage survives CLOSE, so reopening skips PageThreadInit and only sets mre.
                case MC_StarPageCmd.CLOSE:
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
                // This is skipped entirely when conn_index is -1. Otherwise offsets 0, 1 and 3 to
                // 5 of the row at writeAddr are set, and offset 2 keeps its old content.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 6;
                // Speed is stored low byte first: 258 gives 2 at offset 4 and 1 at offset 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StarSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StarSpeed >> 8);


                // writeAddr advances and wraps at 512, so row 511 is followed by row 0 and the
                // oldest rows are overwritten.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}
