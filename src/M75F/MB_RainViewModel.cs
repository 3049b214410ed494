/*
 * Binds the RAIN mode's speed, colour and custom-RGB flag to the shared
 * NavigationViewModel.Instance.mixButtom.rain record instead of keeping copies. OPEN starts the
 * page thread once and sets MB_Mode to RAIN and IsEnabled to true. CLOSE resets mre and clears
 * IsEnabled, which also makes the colour setter ignore writes. Each PageThread_Proc tick writes
 * one record of the current values into the next row of the connected device's send buffer.
 */
using System;
using System.Windows.Media;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.M75F
{
    public class MB_RainViewModel : ViewModelBase
    {
        private static MB_RainViewModel instance;

        /// <summary>
        /// The getter creates the instance on first read and returns that same object afterwards.
        /// Assigning replaces the object that later reads return.
        /// </summary>
        public static MB_RainViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_RainViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        #region 绑定属性

        /// <summary>
        /// The value is stored as ushort, so the cast wraps out-of-range input: 70000 is stored as
        /// 4464 (70000 − 65536). newTaskID increments only when the passed value differs from the
        /// stored one.
        /// </summary>
        public int RainSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.rain.speed1;
            }

            set
            {
                if (NavigationViewModel.Instance.mixButtom.rain.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.rain.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Each read builds a new brush from the stored bytes. Writes are ignored unless IsEnabled
        /// is true, so a colour set while the page is closed is dropped. Otherwise alpha is
        /// discarded, and newTaskID increments only if a channel changed. No PropertyChanged is
        /// raised.
        /// </summary>
        public SolidColorBrush RainColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.rain.r,
                    NavigationViewModel.Instance.mixButtom.rain.g,
                    NavigationViewModel.Instance.mixButtom.rain.b));
            }

            set
            {
                if (IsEnabled == true)
                {
                    if (NavigationViewModel.Instance.mixButtom.rain.r != value.Color.R
                    || NavigationViewModel.Instance.mixButtom.rain.g != value.Color.G
                    || NavigationViewModel.Instance.mixButtom.rain.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.rain.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.rain.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.rain.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        /// <summary>
        /// Every assignment stores the flag and increments newTaskID, even when the value is
        /// unchanged.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.rain.isCustomRGB;
            }

            set
            {
                NavigationViewModel.Instance.mixButtom.rain.isCustomRGB = value;
                newTaskID++;
            }
        }

        #endregion

        #region 方法

        public override void LoadedCmd_Execute(Object parameter)
        {
            this.PageCmd.Execute(MB_RainPageCmd.OPEN.ToString());
        }

        public override Boolean PageCmd_CanExecute(Object parameter) { return true; }

        public override void PageCmd_Execute(Object parameter)
        {
            // The parameter must be a string naming a member, matched ignoring case. A non-string
            // fails the cast, and an unknown name makes Enum.Parse throw.
            switch ((MB_RainPageCmd)Enum.Parse(typeof(MB_RainPageCmd), (String)parameter, true))
            {
                case MB_RainPageCmd.OPEN:
                    // CLOSE leaves tPage set, so only the first OPEN calls PageThreadInit. Later
                    // opens reuse that thread through mre.Set.
                    if (tPage == null) { PageThreadInit(30); }
                    mre.Set();
                    // This sets the shared MB_Mode, but PageThread_Proc here writes a fixed byte
                    // into the mode column rather than reading MB_Mode.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RAIN;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_RainPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }


        #endregion

        #region 数据同步线程

        /// <summary>
        /// 周期执行的任务流程(非UI线程)
        /// </summary>
        public override void PageThread_Proc()
        {
            // When conn_index is -1, the tick queues nothing.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills row writeAddr as follows: columns 0, 1 and the mode column 2 get fixed
                // bytes, columns 4 and 5 the speed, column 8 the custom-RGB flag, and columns 9 to
                // 11 red, green and blue.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] =
                    0x0C;
                // The speed goes low byte first. For example, 300 (0x012C) puts 0x2C in column 4
                // and 0x01 in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RainSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RainSpeed >> 8);
                //模式设置
                // 颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                            [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RainColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                           [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RainColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                           [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RainColor.Color.B;
                // writeAddr advances only after the whole record is written, which keeps the
                // record in one row. It then wraps over 512 rows, so 511 goes to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
