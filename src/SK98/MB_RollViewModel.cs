/*
 * Exposes the roll speed, stored in NavigationViewModel.Instance.mixButtom.roll.speed1, for
 * binding, and writes it into the connected device's send buffer from the page thread. Opening the
 * page creates the thread once, calls mre.Set, sets MB_Mode to MB_MODE_CMD.ROLL and bumps
 * newTaskID. Closing calls mre.Reset and clears IsEnabled. Instance is built on its first read.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.SK98
{
    public class MB_RollViewModel : ViewModelBase
    {


        #region 单例

        static MB_RollViewModel _instance;

        public static MB_RollViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_RollViewModel();
                }

                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        #endregion

        public int RollSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.roll.speed1;
            }
            set
            {
                // Only a differing value is stored. The cast to ushort keeps the low 16 bits, so
                // 70000 is stored as 4464.
                if (NavigationViewModel.Instance.mixButtom.roll.speed1 != value)
                {

                    NavigationViewModel.Instance.mixButtom.roll.speed1 = (ushort)@value;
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
            // Case-insensitive parse of the command name, so "open" and "OPEN" both reach the
            // first case. An unknown name throws.
            switch ((MB_RollPageCmd)Enum.Parse(typeof(MB_RollPageCmd), (string)parameter, true))
            {
                case MB_RollPageCmd.OPEN:
                    {

                        // Guards against creating a second page thread when the page is opened
                        // again.
                        if (this.tPage == null)
                        {
                            PageThreadInit(30);
                        }

                        this.mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROLL;
                        ++newTaskID;
                        this.IsEnabled = true;
                        return;

                    }
                case MB_RollPageCmd.CLOSE:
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
                // Byte 2 is nav.mixButtom.mode, and bytes 3 and 4 carry RollSpeed little-endian:
                // 513 (0x0201) gives 0x01 and 0x02.
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.data[nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr, 2] = nav.mixButtom.mode;
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.data[nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)RollSpeed;
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.data[nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(RollSpeed >> 8);
                // The increment and the modulo keep writeAddr within 0 to 511, so row 0 follows
                // row 511.
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr++;
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }


    }
}
