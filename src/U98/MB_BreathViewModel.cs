/*
 * Binds the breath effect's speed, colour and custom-colour flag straight onto
 * NavigationViewModel.Instance.mixButtom.breath, which is shared state. Any effective edit
 * increments newTaskID. OPEN creates the page thread on first use, sets mre, selects the breath
 * mode in MB_Mode and enables colour input, and CLOSE resets mre and disables input. When a
 * connection is active, PageThread_Proc encodes the current settings into the next send-buffer
 * slot of that connection.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace RenraDex.Keyboard.U98
{
    public class MB_BreathViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Lazily created on the first Instance read. The setter may swap it out or null it to
        /// force re-creation.
        /// </summary>
        private static MB_BreathViewModel _Instance = null;
        public static MB_BreathViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_BreathViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }


        /// <summary>
        /// The int value is cast to UInt16 after an int comparison, so an out-of-range value such
        /// as 65536 always counts as a change and is stored as 0.
        /// </summary>
        public int BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.breath.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.breath.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Every read returns a fresh opaque brush. Writes are dropped while IsEnabled is false,
        /// alpha is ignored, and newTaskID rises only when R, G or B actually changes.
        /// </summary>
        public SolidColorBrush BreathColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.breath.r, NavigationViewModel.Instance.mixButtom.breath.g, NavigationViewModel.Instance.mixButtom.breath.b));
            }
            set
            {
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.breath.r != value.Color.R ||
                        NavigationViewModel.Instance.mixButtom.breath.g != value.Color.G ||
                        NavigationViewModel.Instance.mixButtom.breath.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.breath.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.breath.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.breath.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        /// <summary>
        /// Every set bumps newTaskID, even with an unchanged value, and this setter does not check
        /// IsEnabled.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.breath.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.breath.isCustomRGB = value;
                newTaskID++;
            }
        }
        
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MB_BreathPageCmd.OPEN.ToString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Accepts a member name in any letter case. An unknown name throws from Enum.Parse,
            // and a non-string argument throws on the cast.
            MB_BreathPageCmd targetEnum = (MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd), (string)parameter, true);
            switch (targetEnum)
            {
                case MB_BreathPageCmd.OPEN:
                    {
                        // PageThreadInit(30) runs only while tPage is still null. Repeated OPENs
                        // keep the existing thread and only set mre.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BREATH;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_BreathPageCmd.CLOSE:
                    {
                        // Only mre and IsEnabled are reverted. MB_Mode keeps the breath value.
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Does nothing when conn_index is -1. It writes the header at bytes 0 to 2, with 0x03 as
        /// the third byte, and leaves byte 3 untouched. The speed goes to bytes 4 and 5 with the
        /// low byte first, so 513 (0x0201) gives 0x01 and then 0x02. The custom flag goes to byte
        /// 8, and R, G and B to bytes 9 to 11.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BreathSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BreathSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;
                // writeAddr wraps through 512 slots, so 511 + 1 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }

}
