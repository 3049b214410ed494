/*
 * Binds the ROTATION mode's speed, colour and custom-RGB flag to the shared
 * NavigationViewModel.Instance.mixButtom.rotation record, so this view model keeps no state of its
 * own. OPEN creates the page thread once and sets MB_Mode to ROTATION and IsEnabled to true. CLOSE
 * resets mre and clears IsEnabled, which makes the colour setter ignore writes. Each
 * PageThread_Proc tick queues one record of the current values in the next row of the connected
 * device's send buffer.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.M75F
{
    public class MB_RotationViewModel : ViewModelBase
    {
        private static MB_RotationViewModel instance;

        /// <summary>
        /// The getter creates the instance on first read and returns that same object afterwards.
        /// Assigning replaces the object that later reads return.
        /// </summary>
        public static MB_RotationViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_RotationViewModel();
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
        /// The value passes through a ushort cast when stored, so 65536 becomes 0 and -1 becomes
        /// 65535. newTaskID increments only when the passed value differs from the stored one.
        /// </summary>
        public int RotationSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.rotation.speed1;
            }

            set
            {
                if (NavigationViewModel.Instance.mixButtom.rotation.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.rotation.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Each read builds a new brush from the stored bytes. Writes count only while IsEnabled is
        /// true, and they drop alpha. newTaskID increments only if a channel changed, and no
        /// PropertyChanged is raised.
        /// </summary>
        public SolidColorBrush RotationColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.rotation.r,
                    NavigationViewModel.Instance.mixButtom.rotation.g,
                    NavigationViewModel.Instance.mixButtom.rotation.b));
            }

            set
            {
                if (IsEnabled == true)
                {
                    if (NavigationViewModel.Instance.mixButtom.rotation.r != value.Color.R
                    || NavigationViewModel.Instance.mixButtom.rotation.g != value.Color.G
                    || NavigationViewModel.Instance.mixButtom.rotation.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.rotation.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.rotation.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.rotation.b = value.Color.B;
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
                return NavigationViewModel.Instance.mixButtom.rotation.isCustomRGB;
            }

            set
            {
                NavigationViewModel.Instance.mixButtom.rotation.isCustomRGB = value;
                newTaskID++;
            }
        }

        #endregion

        #region 方法

        public override void LoadedCmd_Execute(Object parameter)
        {
            this.PageCmd.Execute(MB_RotationPageCmd.OPEN.ToString());
        }

        public override Boolean PageCmd_CanExecute(Object parameter) { return true; }

        public override void PageCmd_Execute(Object parameter)
        {
            // The parameter must be a string naming a member, matched ignoring case. A non-string
            // fails the cast, and an unknown name makes Enum.Parse throw.
            switch ((MB_RotationPageCmd)Enum.Parse(typeof(MB_RotationPageCmd), (String)parameter, true))
            {
                case MB_RotationPageCmd.OPEN:
                    // CLOSE does not reset tPage, so PageThreadInit runs only on the first OPEN.
                    // Later opens only call mre.Set.
                    if (tPage == null) { PageThreadInit(30); }
                    mre.Set();
                    // This sets the shared MB_Mode, but PageThread_Proc here writes a fixed byte
                    // into the mode column rather than reading MB_Mode.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROTATION;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_RotationPageCmd.CLOSE:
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
                // bytes, columns 4 and 5 the speed, columns 9 to 11 the colour, and column 8 the
                // custom-RGB flag. Column 3 is not assigned.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] =
                    0x11;

                // The speed goes low byte first. For example, 513 (0x0201) puts 0x01 in column 4
                // and 0x02 in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RotationSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RotationSpeed >> 8);
                //模式设置
                // 颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                            [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RotationColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                           [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RotationColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                           [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RotationColor.Color.B;
                // Column 8 is written after the colour. The order of columns does not matter, as
                // long as every column is set before writeAddr is incremented.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
           [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;

                // The increment comes last so that all of the record's fields land in one row. The
                // modulo then wraps the index over 512 rows, so 511 goes to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion

    }
}
