/*
 * Exposes the gradient effect's speed as a property over
 * NavigationViewModel.Instance.mixButtom.gradient.speed1, and each real change increments
 * newTaskID. OPEN starts the page thread once, sets mre, switches MB_Mode to GRADIENT and enables
 * the page. CLOSE resets mre and disables the page. PageThread_Proc writes the speed into the next
 * row of the connected device's send ring.
 */
using RenraDex.Helpers;

namespace RenraDex.Keyboard.Mix96
{
    using System;

    public class MB_GradientViewModel : ViewModelBase
    {
        static MB_GradientViewModel instance;
        /// <summary>
        /// Creates one shared instance on first read. The setter can replace it, and assigning null
        /// makes the next read build a fresh one.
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
            set { instance = value; }
        }


        /// <summary>
        /// This int property wraps an ushort field. In the default unchecked context, 65536 is
        /// stored as 0 and -1 as 65535.
        /// </summary>
        public int GradientSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.gradient.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.gradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Runs PageCmd with the string returned by Encode32.Decode(16800).
            PageCmd.Execute(RenraDex.Encode3.Encode32.Decode(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an MB_GradientPageCmd member, matched ignoring
            // case; a null parameter or an unknown name makes Enum.Parse throw.
            switch ((MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), (string)parameter, true))
            {
                case MB_GradientPageCmd.OPEN:
                    // PageThreadInit(30) is called only while tPage is null.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.GRADIENT;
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



        /// <summary>
        /// Writes a row only while conn_index is not -1. Columns 0-1 get 0x08 and 0x05, column 2
        /// gets mixButtom.mode, and columns 4-5 get the speed in little-endian order. For example,
        /// speed 1000 (0x03E8) writes 0xE8 then 0x03. All other columns keep their old bytes.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.GradientSpeed >> 8);

                // writeAddr stays in 0-511: 511 + 1 wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 512;
            }
        }

        public MB_GradientViewModel()
        {
        }
    }
}
