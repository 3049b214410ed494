/*
 * Exposes the blink effect's speed, colour, custom-colour flag and direction as bindable
 * properties. The values are stored directly in the shared
 * NavigationViewModel.Instance.mixButtom.blink data rather than in fields of this class. Each
 * effective change bumps newTaskID. OPEN starts the page thread once, sets mre, switches MB_Mode
 * to blink and enables colour editing, and CLOSE undoes the mre and IsEnabled parts. While a
 * device is connected, PageThread_Proc packs the current values into one slot of that connection's
 * send buffer.
 */
using System;
using System.Windows.Media;
namespace RenraDex.Keyboard.U98
{
    public class MB_BlinkViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Built on the first read of Instance. Assigning null forces a new one on the next read.
        /// </summary>
        private static MB_BlinkViewModel _Instance = null;
        public static MB_BlinkViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_BlinkViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Stored as UInt16, and the setter truncates in the default unchecked context: 70000 is
        /// stored as 4464 and -1 as 65535. The comparison is done on int before the cast, so such
        /// out-of-range values always count as a change.
        /// </summary>
        public int BlinkSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.blink.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.blink.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.blink.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// The getter builds a new opaque brush from the stored channels on every read. The setter
        /// ignores input while IsEnabled is false and never looks at alpha. It writes R, G and B
        /// and bumps newTaskID only if at least one of them differs.
        /// </summary>
        public SolidColorBrush BlinkColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.blink.r, NavigationViewModel.Instance.mixButtom.blink.g, NavigationViewModel.Instance.mixButtom.blink.b));
            }
            set
            {
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.blink.r != value.Color.R ||
                        NavigationViewModel.Instance.mixButtom.blink.g != value.Color.G ||
                        NavigationViewModel.Instance.mixButtom.blink.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.blink.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.blink.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.blink.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike speed and colour, this property and Dir bump newTaskID on every set, even when
        /// the value is the same. They are not gated on IsEnabled either.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.blink.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.blink.isCustomRGB = value;
                newTaskID++;
            }
        }

        public byte Dir
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.blink.dir;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.blink.dir = value;
                newTaskID++;
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MB_BlinkPageCmd.OPEN.ToString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a member, in any letter case. Other strings
            // make Enum.Parse throw, and a non-string makes the cast throw.
            MB_BlinkPageCmd targetEnum = (MB_BlinkPageCmd)Enum.Parse(typeof(MB_BlinkPageCmd), (string)parameter, true);
            switch (targetEnum)
            {
                case MB_BlinkPageCmd.OPEN:
                    {
                        // The thread is created only once, with argument 30, and later OPENs just
                        // set mre again before switching the mode.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BLINK;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_BlinkPageCmd.CLOSE:
                    {
                        // CLOSE leaves the thread object and MB_Mode as they are.
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Skipped while conn_index is -1. It writes bytes 0 to 2 as the header, with 0x12 as the
        /// third byte. It then writes Dir at byte 3, the speed low byte first at bytes 4 and 5, the
        /// custom flag at byte 8, and R, G and B at bytes 9 to 11. For example, speed 300 (0x012C)
        /// gives 0x2C and then 0x01.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x12;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BlinkSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;
                // Taking writeAddr modulo 512 makes data a ring of 512 report slots. After slot
                // 511 is written, the next report goes to slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }

}
