/*
 * Maps the bump effect's speed, colour and custom-colour flag onto the shared
 * NavigationViewModel.Instance.mixButtom.bump data, and each effective edit raises newTaskID. Page
 * load routes through PageCmd OPEN. OPEN creates the page thread only on first use, sets mre, sets
 * MB_Mode to bump and enables colour editing, and CLOSE resets mre and disables editing. While
 * connected, PageThread_Proc fills one report slot of the active connection's send buffer from
 * these properties.
 */
using System;
using System.Windows.Media;
namespace RenraDex.Keyboard.U98
{
    public class MB_BumpViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Created on first access through Instance. Setting it replaces the shared object, and
        /// setting null makes the next get rebuild it.
        /// </summary>
        private static MB_BumpViewModel _Instance = null;
        public static MB_BumpViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_BumpViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }


        /// <summary>
        /// The value is compared as int and stored through a UInt16 cast, so 70000 becomes 4464 and
        /// a negative value wraps, for example -1 becomes 65535.
        /// </summary>
        public int BumpSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.bump.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.bump.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.bump.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Reading always yields a new opaque brush. Writing is ignored while IsEnabled is false,
        /// alpha is not compared, and only a real R, G or B difference updates the data and bumps
        /// newTaskID.
        /// </summary>
        public SolidColorBrush BumpColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.bump.r, NavigationViewModel.Instance.mixButtom.bump.g, NavigationViewModel.Instance.mixButtom.bump.b));
            }
            set
            {
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.bump.r != value.Color.R ||
                        NavigationViewModel.Instance.mixButtom.bump.g != value.Color.G ||
                        NavigationViewModel.Instance.mixButtom.bump.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.bump.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.bump.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.bump.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        /// <summary>
        /// Raises newTaskID on every assignment, changed or not, and is accepted even while
        /// IsEnabled is false.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.bump.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.bump.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MB_BumpPageCmd.OPEN.ToString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse of a member name. Unknown names or non-string parameters
            // throw instead of reaching default.
            MB_BumpPageCmd targetEnum = (MB_BumpPageCmd)Enum.Parse(typeof(MB_BumpPageCmd), (string)parameter, true);
            switch (targetEnum)
            {
                case MB_BumpPageCmd.OPEN:
                    {
                        // The page thread is built once, with argument 30, and later OPENs reuse
                        // it, calling only mre.Set.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BUMP;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_BumpPageCmd.CLOSE:
                    {
                        // Reverses the mre and IsEnabled parts of OPEN but keeps the thread and
                        // MB_Mode.
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Skipped without a connection (conn_index -1). Byte 2 is written as decimal 15, which is
        /// 0x0F, and byte 3 is not written. The speed is split low byte first into bytes 4 and 5,
        /// so 258 (0x0102) gives 0x02 and then 0x01. The flag goes to byte 8 and the colour to
        /// bytes 9 to 11.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x2] = (byte)15;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BumpSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BumpSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BumpColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BumpColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BumpColor.Color.B;
                // The modulo keeps writeAddr within 0 to 511, so the buffer is used as a ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}
