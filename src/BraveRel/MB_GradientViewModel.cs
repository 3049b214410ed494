/*
 * Keeps the gradient lighting speed for the selected device and queues it as one row of that
 * device's HID send buffer. The speed is stored only in the shared
 * NavigationViewModel.Instance.mix_buttom.gradient model, which the GradientSpeed property reads
 * and writes directly. An OPEN page command starts the page thread once, sets mre, sets MB_Mode
 * and bumps newTaskID. CLOSE resets mre. PageThread_Proc builds the row from the current mode and
 * speed, then moves the buffer's write position on.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.BraveRel
{
    public class MB_GradientViewModel : ViewModelBase
    {
        static MB_GradientViewModel instance;
        /// <summary>
        /// Creates the instance on its first read. Assigning replaces it, and assigning null makes
        /// the next read build a fresh one.
        /// </summary>
        public static MB_GradientViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_GradientViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.gradient.speed1;
            }
            // A value is stored, and newTaskID bumped, only when it differs from the stored speed.
            // The ushort cast keeps the low 16 bits, so -1 is stored as 65535.
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mix_buttom.gradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Passes PageCmd the string that StringEncrytor.Encrypting returns for a fixed
            // character, the same one every page view model here uses on load.
            PageCmd.Execute(StringEncrytor.Encrypting((char)16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parses the parameter as an enum name, ignoring case. Enum.Parse throws for a name
            // with no matching member, and for a non-string parameter, because `as` turns that
            // into null.
            MB_GradientPageCmd page_Cmd = (MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), parameter as string, true);
            switch (page_Cmd)
            {
                case MB_GradientPageCmd.OPEN:
                    // The page thread is created only on the first OPEN. Later OPENs reuse it and
                    // only set mre again.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = 0x04;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_GradientPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is written, and writeAddr stays put, while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mix_buttom.mode;
                // The speed goes out low byte first: 300 (0x012C) gives byte 3 = 0x2C and byte 4 =
                // 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(GradientSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(GradientSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Wraps the row index, so after row 511 writing continues at row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
