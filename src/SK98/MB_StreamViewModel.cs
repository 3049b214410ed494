/*
 * Exposes the stream speed, stored in NavigationViewModel.Instance.mixButtom.stream.speed1, as a
 * bindable int, and the page thread sends it through the connected device's send buffer. The open
 * command starts the thread once, calls mre.Set, sets MB_Mode to MB_MODE_CMD.STREAM and bumps
 * newTaskID. The close command calls mre.Reset and clears IsEnabled. Instance is created lazily
 * and can be replaced through its setter.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.SK98
{
    public class MB_StreamViewModel : ViewModelBase
    {

        #region 单例

        static MB_StreamViewModel _instance;

        public static MB_StreamViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_StreamViewModel();
                }

                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        #endregion
        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.stream.speed1;
            }
            set
            {
                // Stores and counts only changed values. The cast keeps 16 bits, so 65537 is
                // stored as 1.
                if (NavigationViewModel.Instance.mixButtom.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.stream.speed1 = (ushort)@value;
                    ++newTaskID;

                }
            }

        }
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {

            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parses the command name case-insensitively. Names outside MB_StreamPageCmd make
            // Enum.Parse throw.
            switch ((MB_StreamPageCmd)Enum.Parse(typeof(MB_StreamPageCmd), (string)parameter, true))
            {
                case MB_StreamPageCmd.OPEN:
                    {

                        // Prevents a second thread when the page is opened again.
                        if (this.tPage == null)
                        {
                            PageThreadInit(30);
                        }

                        this.mre.Set();

                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STREAM;
                        ++newTaskID;
                        this.IsEnabled = true;

                        return;

                    }
                case MB_StreamPageCmd.CLOSE:
                    {
                        this.mre.Reset();

                        this.IsEnabled = false;
                        return;
                    }
            }
        }

        public override void PageThread_Proc()
        {
            var nav = NavigationViewModel.Instance;
            if (nav.conn_index != -1)
            {
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.data[nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.data[nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 is nav.mixButtom.mode. Bytes 3 and 4 split StreamSpeed low byte first:
                // 1000 (0x03E8) gives 0xE8 and then 0x03.
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.data[nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr, 2] = nav.mixButtom.mode;
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.data[nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StreamSpeed;
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.data[nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed >> 8);
                // Wraps the row index at 512, so 511 is followed by 0.
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr++;
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}
