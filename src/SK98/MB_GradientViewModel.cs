/*
 * Binds the mix button's gradient speed to NavigationViewModel.Instance.mixButtom.gradient and
 * sends it to the connected keyboard. GradientSpeed reads and writes the shared record and
 * increments newTaskID only when the stored value changes. OPEN creates the page thread if tPage
 * is null, then sets mre, switches to gradient mode and enables the page; CLOSE resets mre and
 * disables it. PageThread_Proc fills bytes 0 to 4 of the next send-buffer slot with the header,
 * mode and speed, then advances the ring index.
 */
using RenraDex.Helpers;
using RenraDex.Keyboard;
using System;

namespace RenraDex.Keyboard.SK98
{
    public class MB_GradientViewModel : ViewModelBase
    {
        //单列自引用
        private static MB_GradientViewModel _instance = null;
        /// <summary>
        /// The instance is created on the first read, and assigning null makes the next read build
        /// a fresh one.
        /// </summary>
        public static MB_GradientViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_GradientViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// The value is stored as a ushort, so only the low 16 bits survive: 65537 is stored as 1.
        /// The int comparison stops repeat assignments from bumping newTaskID.
        /// </summary>
        public int GradientSpeed
        {
            get => NavigationViewModel.Instance.mixButtom.gradient.speed1;
            set
            {
                if (NavigationViewModel.Instance.mixButtom.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.gradient.speed1 = (ushort)value;
                    newTaskID += 1;
                }
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MB_GradientPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MB_GradientPageCmd member, matched
            // case-insensitively. Other strings make Enum.Parse throw, and non-strings fail the
            // cast.
            switch ((MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), (string)parameter, true))
            {
                case MB_GradientPageCmd.OPEN:
                    {
                        // The page thread is built only on the first OPEN; later opens just set
                        // mre again.
                        if (tPage == null)
                            PageThreadInit(30);
                        mre.Set();

                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.GRADIENT;
                        newTaskID += 1;
                        IsEnabled = true;
                        break;
                    }
                case MB_GradientPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is written while conn_index is -1, which means no device entry is selected.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;//Report ID(恒为0x08)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;//report_data_length - 1(恒为0x05)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;//mix_button_mode
                // A speed of 300 (0x012C) is sent as 0x2C in byte 3 and 0x01 in byte 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)this.GradientSpeed;//merge_value_1_1(低位在前，故只发送低8位)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(this.GradientSpeed >> 8);//merge_value_1_1(高位在后)
                // The index advances only after the slot is complete and wraps at 512, so it stays
                // within 0–511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
