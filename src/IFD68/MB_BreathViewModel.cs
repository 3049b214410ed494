/*
 * Drives the breath lighting page by reading and writing the breath settings kept in
 * NavigationViewModel.Instance.mixButtom.breath, so every page shares one store. Setters that
 * change a value increment newTaskID. Loading the page or sending OPEN creates the page thread
 * once, calls mre.Set, selects BREATH as MB_Mode and enables editing; CLOSE calls mre.Reset and
 * disables editing. PageThread_Proc packs the speed, the custom-RGB flag and the colour into one
 * row of the connected device's send buffer, then advances that buffer's ring write index.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Media;

namespace RenraDex.Keyboard.IFD68
{
    public class MB_BreathViewModel : ViewModelBase
    {
        static MB_BreathViewModel _instance;
        /// <summary>
        /// Built on the first read. Assigning null makes the next read build a fresh instance, and
        /// assigning another object makes every later read return that object.
        /// </summary>
        public static MB_BreathViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_BreathViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }

        }
        /// <summary>
        /// Exposed as int but stored in the 16-bit speed1 field. The setter keeps only the low 16
        /// bits, so 70000 is stored as 4464. newTaskID is incremented only when the stored value
        /// differs from the incoming int.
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
        /// Every read builds a new opaque brush from the stored r, g and b bytes, so the alpha of
        /// an assigned brush is never kept.
        /// </summary>
        public SolidColorBrush BreathColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.breath.r, NavigationViewModel.Instance.mixButtom.breath.g, NavigationViewModel.Instance.mixButtom.breath.b));
            }
            set
            {
                // While IsEnabled is false, assignments are dropped, so the stored colour and
                // newTaskID stay as they are.
                if (IsEnabled)
                {
                    // All three channels are written together if any one of them differs, and
                    // newTaskID is incremented once for the change.
                    if (NavigationViewModel.Instance.mixButtom.breath.r != value.Color.R || NavigationViewModel.Instance.mixButtom.breath.g != value.Color.G || NavigationViewModel.Instance.mixButtom.breath.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.breath.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.breath.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.breath.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.breath.isCustomRGB;
            }
            set
            {
                // Unlike the other setters, this one increments newTaskID on every assignment,
                // even when the flag already holds the same byte.
                NavigationViewModel.Instance.mixButtom.breath.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {

            // Loading goes through PageCmd so it follows the same OPEN path as an explicit
            // command.
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The string parameter is parsed without regard to case, so "open" and "OPEN" both
            // match. A name that is not in MB_BreathPageCmd makes Enum.Parse throw, and a
            // non-string parameter fails the cast.
            switch ((MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd), (string)parameter, true))
            {
                case MB_BreathPageCmd.OPEN:
                    // The page thread is created only while tPage is null, so reopening the page
                    // reuses it and only calls mre.Set again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BREATH;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_BreathPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // When conn_index is -1, no row is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills the row at the current writeAddr. Bytes 0 to 2 are fixed values, bytes 3
                // and 4 hold BreathSpeed low byte first (1500 gives 220, then 5), byte 7 holds the
                // custom-RGB flag and bytes 8 to 10 hold the colour channels. This method does not
                // write bytes 5 and 6.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(BreathSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BreathSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.B;
                // Advances the index as a 512-row ring: after a row is written at 511 the index
                // becomes 512, and the modulo turns it back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
