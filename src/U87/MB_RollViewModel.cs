/*
 * Exposes NavigationViewModel.Instance.mixButtom.roll as speed, colour, custom-colour flag and
 * direction properties, with each stored change incrementing newTaskID. LoadedCmd_Execute issues
 * OPEN through PageCmd. OPEN creates the page thread when tPage is null, sets mre, writes
 * MB_MODE_CMD.ROLL into the shared MB_Mode and then sets IsEnabled; CLOSE resets mre and clears
 * IsEnabled. RollColor's setter works only while IsEnabled is true. PageThread_Proc queues the
 * current values, direction included, as one row of the connected device's send buffer, whose
 * write position cycles through 512 places.
 */
using System;
using System.Windows.Media;
using System.Windows.Input;
using RenraDex.Helpers;
using System.Windows;
using System.Windows.Media.Effects;

namespace RenraDex.Keyboard.U87
{
    /// <summary>
    /// View model for the roll lighting page. Its speed, colour, custom flag and direction come
    /// from mixButtom.roll.
    /// </summary>
    public class MB_RollViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazily created by the getter; the setter can swap it, and a null assigned there is
        /// replaced on the next read.
        /// </summary>
        private static MB_RollViewModel _instance;
        public static MB_RollViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_RollViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        #region 属性

        /// <summary>
        /// 自定义颜色
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.roll.isCustomRGB;
            }
            set
            {
                // No comparison: the flag is stored and newTaskID is incremented on every
                // assignment.
                NavigationViewModel.Instance.mixButtom.roll.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// 速度
        /// </summary>
        public int RollSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.roll.speed1;
            }
            set
            {
                // Compared as an int before narrowing, so 65536 (stored as 0) counts as a change
                // even when 0 was already stored.
                if (NavigationViewModel.Instance.mixButtom.roll.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.roll.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// 方向
        /// </summary>
        public byte Dir
        {
            get
            {
                // Direction is stored in mixButtom.roll's own dir field.
                return NavigationViewModel.Instance.mixButtom.roll.dir;
            }
            set
            {
                // Any byte is accepted and stored as is, and newTaskID increments even if the
                // direction did not change.
                NavigationViewModel.Instance.mixButtom.roll.dir = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// 颜色
        /// </summary>
        public SolidColorBrush RollColor
        {
            get
            {
                // A new brush is built from the stored bytes on every read, with alpha 255.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.roll.r, NavigationViewModel.Instance.mixButtom.roll.g, NavigationViewModel.Instance.mixButtom.roll.b));
            }
            set
            {
                // Changes are ignored unless the page is open, which OPEN marks as its last step.
                if (IsEnabled)
                {
                    // Stores red, green and blue and counts a change only when one of them
                    // differs; alpha is not compared.
                    if ((NavigationViewModel.Instance.mixButtom.roll.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.roll.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.roll.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.roll.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.roll.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.roll.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        #endregion

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The string parameter names the command, with case ignored; anything else throws from
            // the cast or from Enum.Parse.
            switch ((MB_RollPageCmd)Enum.Parse(typeof(MB_RollPageCmd), (string)parameter, true))
            {
                case MB_RollPageCmd.OPEN:
                    {
                        if (tPage == null)
                        {
                            // Later OPENs find tPage set and skip this, so the thread is created
                            // once, with argument 30.
                            PageThreadInit(30);
                        }
                        mre.Set();

                        // This sets MB_Mode; the report always carries 7 in byte 2.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROLL;    //模式

                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_RollPageCmd.CLOSE:
                    {
                        // CLOSE leaves tPage as it is and only resets mre, so the next OPEN reuses
                        // the same thread.
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // When conn_index is -1 nothing is queued; otherwise the row at writeAddr is filled,
            // starting with 8 and 5 in bytes 0 and 1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // This is the only page in these files that fills byte 3, the direction. Byte 2
                // is this page's constant 7.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 7;    //模式
                // The direction byte is copied as stored, with no range check.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;    //方向
                // Speed 513 (0x0201) goes into byte 4 as 1 and byte 5 as 2, low byte first. Bytes
                // 6 and 7 are left untouched.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RollSpeed;    //速度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RollSpeed >> 8);
                // Colour goes in bytes 9 to 11, each channel read through its own new RollColor
                // brush; the flag follows in byte 8, and the order within the row does not matter.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RollColor.Color.R;    //颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RollColor.Color.G;    //颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RollColor.Color.B;    //颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;    //是否自定义颜色
                // Increment and modulo keep writeAddr in 0 to 511; after row 511, the next row
                // written is 0 again.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
