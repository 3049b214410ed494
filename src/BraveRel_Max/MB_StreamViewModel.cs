/*
 * Holds the stream effect's speed in NavigationViewModel.Instance.mix_buttom.stream.speed1 and
 * queues it into the connected device's HID send buffer. Setting StreamSpeed to a new value
 * increments newTaskID. PageCmd OPEN sets MB_Mode to STREAM. PageThread_Proc writes the speed, low
 * byte first, into one row of the 512-row send ring.
 */
using System;

namespace RenraDex.Keyboard.BraveRel_Max
{
    public class MB_StreamViewModel : Helpers.ViewModelBase
    {
        static MB_StreamViewModel mInstance;

        public static MB_StreamViewModel Instance
        {
            get { if (mInstance == null) { mInstance = new MB_StreamViewModel(); } return mInstance; }
            set { mInstance = value; }
        }

        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mix_buttom.stream.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.stream.speed1 != value)
                {
                    // Narrowed to ushort, so 65536 is stored as 0. The check above then still sees
                    // the next set of 65536 as a change.
                    NavigationViewModel.Instance.mix_buttom.stream.speed1 = (ushort)value;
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
            // The parse ignores case; a name that is not an MB_StreamPageCmd member throws
            // ArgumentException.
            MB_StreamPageCmd page = (MB_StreamPageCmd)Enum.Parse(typeof(MB_StreamPageCmd), (string)parameter, true);
            switch (page)
            {
                case MB_StreamPageCmd.OPEN:
                    // PageThreadInit(30) runs only while tPage is null. CLOSE resets mre but does
                    // not touch tPage, so reopening reuses it.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STREAM;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_StreamPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // While conn_index is -1, nothing is written and writeAddr stays where it is.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 5;
                // Low byte, then high byte: a speed of 500 (0x01F4) writes 0xF4 to byte 3 and 0x01
                // to byte 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed >> 8);

                // Advanced only after the row is filled; the modulo wraps 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
