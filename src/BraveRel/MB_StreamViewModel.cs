/*
 * Edits the stream-effect speed, stored as speed1 in the shared
 * NavigationViewModel.Instance.mix_buttom.stream model, and queues it to the selected device. The
 * StreamSpeed setter writes through and bumps newTaskID only on a real change. OPEN starts the
 * page thread once, sets mre, sets MB_Mode to 0x05 and enables the page. CLOSE resets mre.
 * PageThread_Proc writes the fixed header, the mode and the speed into the current send-buffer row
 * and moves to the next one.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.BraveRel
{
    public class MB_StreamViewModel : ViewModelBase
    {
        static MB_StreamViewModel instance;
        /// <summary>
        /// Created on first read. A null assignment causes re-creation on the next read.
        /// </summary>
        public static MB_StreamViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_StreamViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.stream.speed1;
            }
            set
            {
                // Only a changed value is stored. The ushort cast keeps the low 16 bits, so -1
                // becomes 65535.
                if (NavigationViewModel.Instance.mix_buttom.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mix_buttom.stream.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Sends PageCmd the encoded load string shared by these page view models.
            PageCmd.Execute(StringEncrytor.Encrypting((char)16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse ignores case but throws on a name with no member, or on the null a
            // non-string parameter produces.
            MB_StreamPageCmd page_Cmd = (MB_StreamPageCmd)Enum.Parse(typeof(MB_StreamPageCmd), parameter as string, true);
            switch (page_Cmd)
            {
                case MB_StreamPageCmd.OPEN:
                    // The page thread is started only by the first OPEN.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = 0x05;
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
            // When conn_index is -1, nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mix_buttom.mode;
                // Speed is split low byte first: 258 (0x0102) gives byte 3 = 0x02 and byte 4 =
                // 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Wraps at 512, so after row 511 the next row written is 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
