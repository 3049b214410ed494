/*
 * Exposes two star settings, StarSpeed in mixButtom.star.speed1 and StarCnt in
 * mixButtom.star.speed2, both kept on NavigationViewModel.Instance rather than here. Opening the
 * page starts the page thread once, calls mre.Set, sets MB_Mode to 0x06 and bumps newTaskID.
 * Closing calls mre.Reset and disables the page. While connected, PageThread_Proc packs the mode
 * and both values into one row of the device's send buffer and advances its write position.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.SK98
{
    public class MB_StarViewModel : ViewModelBase
    {

        #region 单例
        static MB_StarViewModel _instance;

        public static MB_StarViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_StarViewModel();
                }

                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        #endregion
        public int StarSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.star.speed1;
            }
            set
            {
                // Each setter stores only a changed value and bumps newTaskID. The ushort cast
                // wraps values outside 0 to 65535, for example -1 becomes 65535.
                if (NavigationViewModel.Instance.mixButtom.star.speed1 != value)
                {

                    NavigationViewModel.Instance.mixButtom.star.speed1 = (ushort)@value;
                    ++newTaskID;

                }
            }

        }
        public int StarCnt
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.star.speed2;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed2 != value)
                {

                    NavigationViewModel.Instance.mixButtom.star.speed2 = (ushort)@value;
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
            // Enum.Parse ignores case here. An unrecognised command name throws, and a parameter
            // that is not a string fails the cast.
            switch ((MB_StarPageCmd)Enum.Parse(typeof(MB_StarPageCmd), (string)parameter, true))
            {
                case MB_StarPageCmd.OPEN:
                    {

                        // The thread is set up only the first time the page opens, and later opens
                        // reuse it.
                        if (this.tPage == null)
                        {
                            PageThreadInit(30);
                        }

                        this.mre.Set();
                        // The mode is the literal 0x06, not an MB_MODE_CMD member.
                        NavigationViewModel.Instance.MB_Mode = 0x06;
                        ++newTaskID;
                        this.IsEnabled = true;

                        return;

                    }
                case MB_StarPageCmd.CLOSE:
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
                // Row layout: bytes 0 and 1 are 0x08 and 0x05, byte 2 is nav.mixButtom.mode, and
                // bytes 3 and 4 hold StarSpeed low byte first.
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.data[nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr, 2] = nav.mixButtom.mode;
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.data[nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StarSpeed;
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.data[nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StarSpeed >> 8);
                // Bytes 5 and 6 hold StarCnt in the same order, so a count of 20 gives 0x14 and
                // 0x00.
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.data[nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)StarCnt;
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.data[nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(StarCnt >> 8);
                // After row 511 the write position wraps to 0.
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr++;
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}
