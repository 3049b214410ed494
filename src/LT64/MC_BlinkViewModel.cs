/*
 * Backs the blink mode page, whose speed, colour and custom-colour flag live in mixCircle.blink on
 * NavigationViewModel.Instance, so every reader of those settings shares the same values. Changes
 * increment newTaskID. OPEN starts the page thread if none exists, calls mre.Set, selects BLINK as
 * MC_Mode and enables the page; CLOSE calls mre.Reset and disables it. Each PageThread_Proc call
 * appends one report to the connection's send ring, but only while a connection is selected.
 */
using Helpers;
using System.Windows.Media;
using System.Windows.Threading;

namespace RenraDex.Keyboard.LT64
{
    public class MC_BlinkViewModel : ViewModelBase
    {
        private static MC_BlinkViewModel _instance;

        /// <summary>
        /// Created on first access; the setter can swap or clear it.
        /// </summary>
        public static MC_BlinkViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_BlinkViewModel();
                }
                return _instance;
            }

            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Stored in speed1; a set of -1 is stored as 65535 because of the ushort cast, and equal
        /// values leave newTaskID alone.
        /// </summary>
        public int BlinkSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.blink.speed1;
            }

            set
            {
                if (NavigationViewModel.Instance.mixCircle.blink.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.blink.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// The getter returns a new brush every time, with alpha 255 from Color.FromRgb; the setter
        /// compares only R, G and B.
        /// </summary>
        public SolidColorBrush BlinkColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.blink.r, NavigationViewModel.Instance.mixCircle.blink.g, NavigationViewModel.Instance.mixCircle.blink.b));
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.blink.r != value.Color.R
                      || NavigationViewModel.Instance.mixCircle.blink.g != value.Color.G
                      || NavigationViewModel.Instance.mixCircle.blink.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.blink.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.blink.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.blink.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.blink.isCustomRGB;
            }

            // There is no equality check here, so assigning the same byte still increments
            // newTaskID.
            set
            {
                NavigationViewModel.Instance.mixCircle.blink.isCustomRGB = value;
                newTaskID++;
            }
        }



        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MC_BlinkPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The third argument, true, makes the name match case-insensitively; a name not in
            // MC_BlinkPageCmd throws.
            MC_BlinkPageCmd cmd = (MC_BlinkPageCmd)System.Enum.Parse(typeof(MC_BlinkPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_BlinkPageCmd.OPEN:
                    // tPage stays set after CLOSE, so PageThreadInit runs only for the first OPEN.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BLINK;
                    // Increments even when nothing changed, marking the current settings as new
                    // for the reopened page.
                    newTaskID++;
                    IsEnabled = true;

                    break;

                case MC_BlinkPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;

                    break;
            }
        }

        /// <summary>
        /// 页面线程执行函数
        /// </summary>
        public override void PageThread_Proc()
        {
            // Nothing is queued while conn_index is -1. Byte 3 holds this mode's code 0x08; bytes
            // 2, 6 and 7 are not written and keep the row's earlier contents.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x08;
                // Speed is split little-endian: 513 (0x0201) puts 0x01 in byte 4 and 0x02 in byte
                // 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BlinkSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);

                // Byte 8 is the flag, then bytes 9 to 11 hold red, green and blue, each read
                // through a freshly built brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The modulo keeps writeAddr in 0..511: 511 plus one becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }


    }
}
