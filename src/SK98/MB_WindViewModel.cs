/*
 * Exposes the wind speed, stored in NavigationViewModel.Instance.mixButtom.wind.speed1, as a
 * bindable property, and the page thread writes it to the connected device's send buffer. Opening
 * creates the page thread on first use, calls mre.Set, selects MB_MODE_CMD.WIND and bumps
 * newTaskID. Closing calls mre.Reset and disables the page. Instance is built lazily on first
 * access.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.SK98
{
    public class MB_WindViewModel : ViewModelBase
    {
        #region 单例
        static MB_WindViewModel _instance;

        public static MB_WindViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_WindViewModel();
                }

                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        #endregion

        #region 属性
        public int WindSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wind.speed1;
            }
            set
            {
                // The int is compared first and then stored as a ushort, so only changed values
                // bump newTaskID and out-of-range values wrap, e.g. 65536 becomes 0.
                if (NavigationViewModel.Instance.mixButtom.wind.speed1 != value)
                {

                    NavigationViewModel.Instance.mixButtom.wind.speed1 = (ushort)@value;
                    ++newTaskID;
                }
            }

        }

        #endregion


        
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
            // The string parameter is parsed ignoring case. An unknown name throws from
            // Enum.Parse.
            switch ((MB_WindPageCmd)Enum.Parse(typeof(MB_WindPageCmd), (string)parameter, true))
            {
                case MB_WindPageCmd.OPEN:
                    {

                        // Only the first open creates the thread, and later opens just call
                        // mre.Set.
                        if (this.tPage == null)
                        {
                            PageThreadInit(30);
                        }

                        this.mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WIND;
                        ++newTaskID;
                        this.IsEnabled = true;
                        return;
                    }
                case MB_WindPageCmd.CLOSE:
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
                // Byte 2 is nav.mixButtom.mode, and bytes 3 and 4 hold WindSpeed low byte first,
                // so 256 (0x0100) gives 0x00 and then 0x01.
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.data[nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr, 2] = nav.mixButtom.mode;
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.data[nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)WindSpeed;
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.data[nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(WindSpeed >> 8);
                // Moves to the next of 512 rows and wraps from 511 to 0.
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr++;
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
