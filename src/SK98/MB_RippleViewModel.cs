/*
 * Exposes the ripple speed, stored in NavigationViewModel.Instance.mixButtom.ripple.speed1, as a
 * bindable property, and the page thread copies it into the connected device's send buffer.
 * Opening the page starts the thread on first use, calls mre.Set, selects MB_MODE_CMD.RIPPLE and
 * bumps newTaskID. Closing calls mre.Reset and disables the page. Instance is created lazily on
 * first read.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.SK98
{
    public class MB_RippleViewModel : ViewModelBase
    {

        #region 单例

        static MB_RippleViewModel _instance;

        public static MB_RippleViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_RippleViewModel();
                }

                return _instance;
            }
            set
            {
                _instance = value;
            }
        }


        #endregion

        public int RippleSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ripple.speed1;
            }
            set
            {
                // The int value is compared before the ushort cast, so out-of-range input wraps
                // when stored: 65536 becomes 0 and -1 becomes 65535.
                if (NavigationViewModel.Instance.mixButtom.ripple.speed1 != value)
                {

                    NavigationViewModel.Instance.mixButtom.ripple.speed1 = (ushort)@value;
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
            // Matches the parameter to MB_RipplePageCmd ignoring case. An unknown name makes
            // Enum.Parse throw.
            switch ((MB_RipplePageCmd)Enum.Parse(typeof(MB_RipplePageCmd), (string)parameter, true))
            {
                case MB_RipplePageCmd.OPEN:
                    {

                        // PageThreadInit runs only while tPage is null, so reopening does not
                        // start another thread.
                        if (this.tPage == null)
                        {
                            PageThreadInit(30);
                        }

                        this.mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RIPPLE;
                        ++newTaskID;
                        this.IsEnabled = true;
                        return;

                    }
                case MB_RipplePageCmd.CLOSE:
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
                // Byte 2 is nav.mixButtom.mode. Bytes 3 and 4 hold the speed low byte first, so
                // 300 (0x012C) is written as 0x2C and then 0x01.
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.data[nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr, 2] = nav.mixButtom.mode;
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.data[nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)RippleSpeed;
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.data[nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(RippleSpeed >> 8);
                // Moves to the next of 512 rows, wrapping from 511 back to 0.
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr++;
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}
