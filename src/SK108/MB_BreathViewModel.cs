/*
 * Exposes the breath lighting settings stored in NavigationViewModel.Instance.mixButtom.breath to
 * the view and packs them into rows for the connected device. The properties read and write those
 * shared fields directly, and a real change increments newTaskID. LoadedCmd_Execute routes into
 * PageCmd_Execute with OPEN. OPEN calls PageThreadInit once while tPage is null, signals mre,
 * selects the BREATH mode and enables the page. CLOSE resets mre and disables the page.
 * PageThread_Proc writes one row per call into the current connection's send buffer and advances
 * its write position.
 */
using RenraDex.Helpers;
using RenraDex.Keyboard.SK108;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK108
{
    public class MB_BreathViewModel : ViewModelBase
    {
        #region Static
        /// <summary>
        /// Created lazily on the first read of Instance. The setter can replace it, and later reads
        /// then return the replacement.
        /// </summary>
        private static MB_BreathViewModel _instance;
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
        #endregion

        #region Property
        /// <summary>
        /// The int is cast to ushort when stored, so values outside 0..65535 wrap; for example,
        /// 65536 is stored as 0. newTaskID only increments when the incoming value differs from the
        /// stored one.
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
                    NavigationViewModel.Instance.mixButtom.breath.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// A new brush is built from the stored r, g and b on every read. Its alpha is therefore
        /// always opaque, and changing a returned brush does not change the stored color.
        /// </summary>
        public SolidColorBrush BreathColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.breath.r,
                                                        NavigationViewModel.Instance.mixButtom.breath.g,
                                                        NavigationViewModel.Instance.mixButtom.breath.b));
            }
            set
            {
                // Color changes are dropped while IsEnabled is false, such as after CLOSE. value
                // is only dereferenced inside this branch, so a null brush throws only while the
                // page is enabled.
                if (IsEnabled == true)
                {
                    // Only R, G and B are compared and stored; the alpha of the incoming brush is
                    // ignored.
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

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.breath.isCustomRGB;
            }
            set
            {
                // Unlike the other setters, this one increments newTaskID even when the value is
                // unchanged.
                NavigationViewModel.Instance.mixButtom.breath.isCustomRGB = value; ;
                newTaskID++;
            }
        }
        #endregion

        #region Command
        public override void LoadedCmd_Execute(object parameter)
        {
            // Enum.Parse accepts a numeric string, so OPEN's integer value written as text parses
            // back to OPEN.
            PageCmd.Execute(((int)MB_BreathPageCmd.OPEN).ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A non-string parameter fails the cast. A string that is
            // neither a member name nor a number makes Enum.Parse throw.
            MB_BreathPageCmd cmd = (MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_BreathPageCmd.OPEN:
                    // PageThreadInit runs only while tPage is null, so any later OPEN only signals
                    // mre again.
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
        #endregion


        #region Method

        /// <summary>
        /// Writes one row at sendBuf.writeAddr of the selected connection, then advances writeAddr.
        /// Nothing is written while conn_index is -1. Speed is written little-endian: 300 (0x012C)
        /// puts 0x2C in byte 3 and 0x01 in byte 4. Byte 7 carries IsCustomRGB and bytes 8 to 10
        /// carry the color.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BreathSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Modulo 512 makes the rows a ring: after row 511, writeAddr becomes 512 and then
                // 0, so the next call overwrites row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }

}
