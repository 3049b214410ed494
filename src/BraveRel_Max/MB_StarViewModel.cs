/*
 * Holds the star effect's two settings and queues them into the connected device's HID send
 * buffer. StarSpeed and StarCnt read and write star.speed1 and star.speed2 in
 * NavigationViewModel.Instance.mix_buttom, and each increments newTaskID on a change. PageCmd OPEN
 * sets MB_Mode to STAR. PageThread_Proc writes both values, low byte first, into one row of the
 * 512-row send ring.
 */
using System;

namespace RenraDex.Keyboard.BraveRel_Max
{
    public class MB_StarViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance; the setter can replace it.
        /// </summary>
        static MB_StarViewModel mInstance;

        public MB_StarViewModel()
        {
        }

        public static MB_StarViewModel Instance
        {
            get { if (mInstance == null) { mInstance = new MB_StarViewModel(); } return mInstance; }
            set { mInstance = value; }
        }

        public int StarSpeed
        {
            get { return NavigationViewModel.Instance.mix_buttom.star.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.star.speed1 != value)
                {
                    // The int is narrowed to ushort, so values outside 0 to 65535 wrap: 70000 is
                    // stored as 4464. The check above compares the un-narrowed value, so setting
                    // 70000 again still counts as a change.
                    NavigationViewModel.Instance.mix_buttom.star.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public int StarCnt
        {
            get { return NavigationViewModel.Instance.mix_buttom.star.speed2; }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.star.speed2 != value)
                {
                    // The same ushort narrowing as StarSpeed applies here.
                    NavigationViewModel.Instance.mix_buttom.star.speed2 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case; a name that is not an MB_StarPageCmd member throws
            // ArgumentException.
            MB_StarPageCmd page = (MB_StarPageCmd)Enum.Parse(typeof(MB_StarPageCmd), (string)parameter, true);
            switch (page)
            {
                case MB_StarPageCmd.OPEN:
                    // Runs only while tPage is null, so a later OPEN reuses what the first one
                    // created.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STAR;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_StarPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is written until conn_index is something other than -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 6;
                // Each 16-bit value is written low byte first. StarSpeed 300 (0x012C) puts 0x2C in
                // byte 3 and 0x01 in byte 4; StarCnt fills bytes 5 and 6 the same way.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StarSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)StarCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(StarCnt >> 8);

                // Advanced only after the row is filled; the modulo wraps row 511 back to 0,
                // keeping writeAddr inside the 512-row ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
