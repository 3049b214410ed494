/*
 * Edits two star-effect settings, StarSpeed and StarCnt, held as speed1 and speed2 in the shared
 * NavigationViewModel.Instance.mix_buttom.star model, and queues them to the selected device. Both
 * setters write through to that model and bump newTaskID, but only for a value that differs. OPEN
 * creates the page thread once, sets mre, sets MB_Mode to 0x6 and enables the page. CLOSE resets
 * mre. PageThread_Proc writes a row holding the mode and both 16-bit values low byte first, then
 * advances the wrapping write index.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.BraveRel
{
    public class MB_StarViewModel : ViewModelBase
    {
        static MB_StarViewModel instance;
        /// <summary>
        /// Lazily built on first read. Assigning null forces a rebuild on the next read.
        /// </summary>
        public static MB_StarViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_StarViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        public int StarSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.star.speed1;
            }
            set
            {
                // The comparison is int against ushort, and the store keeps the low 16 bits.
                // Passing -1 therefore stores 65535.
                if (NavigationViewModel.Instance.mix_buttom.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mix_buttom.star.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public int StarCnt
        {
            get
            {
                // Stored in speed2, although the property is a count.
                return NavigationViewModel.Instance.mix_buttom.star.speed2;
            }
            set
            {
                // Same rule as StarSpeed: an unchanged value is ignored, and a new one is
                // truncated to 16 bits before newTaskID is bumped.
                if (NavigationViewModel.Instance.mix_buttom.star.speed2 != value)
                {
                    NavigationViewModel.Instance.mix_buttom.star.speed2 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Passes PageCmd the encoded load string used by every page view model here.
            PageCmd.Execute(StringEncrytor.Encrypting((char)16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive name parse. An unknown name, or a null from a non-string parameter,
            // makes Enum.Parse throw.
            MB_StarPageCmd page_Cmd = (MB_StarPageCmd)Enum.Parse(typeof(MB_StarPageCmd), parameter as string, true);
            switch (page_Cmd)
            {
                case MB_StarPageCmd.OPEN:
                    // Creates the page thread only the first time. Later OPENs just set mre.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = 0x6;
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
            // No row is written, and writeAddr is unchanged, while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mix_buttom.mode;
                // Bytes 3 to 4 hold StarSpeed, and bytes 5 to 6 hold StarCnt, each low byte first.
                // A count of 20 gives 0x14 and 0x00, and a speed of 1000 (0x03E8) gives 0xE8 and
                // 0x03.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StarSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)StarCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(StarCnt >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Wraps the row index so that 511 is followed by 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
