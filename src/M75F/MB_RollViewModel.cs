/*
 * Binds the ROLL mode's speed, direction, custom-RGB flag and colour to the shared
 * NavigationViewModel.Instance.mixButtom.roll record, so this class stores nothing itself. OPEN
 * creates the page thread once and sets MB_Mode to ROLL and IsEnabled to true. CLOSE resets mre
 * and clears IsEnabled, which makes the colour setter ignore writes. Each PageThread_Proc tick
 * copies mixButtom.mode and these values into the next row of the connected device's send buffer.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.M75F
{
    public class MB_RollViewModel : ViewModelBase
    {
        private static MB_RollViewModel instance;

        /// <summary>
        /// The getter creates the instance on first read and returns that same object afterwards.
        /// Assigning replaces the object that later reads return.
        /// </summary>
        public static MB_RollViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_RollViewModel();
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
        /// The value is stored through a ushort cast, so 70000 becomes 4464 and -1 becomes 65535.
        /// newTaskID increments only when the passed value differs from the stored one.
        /// </summary>
        public int RollSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.roll.speed1;
            }

            set
            {
                if (NavigationViewModel.Instance.mixButtom.roll.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.roll.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// The value is stored without a range check and is sent in column 3. Every assignment
        /// increments newTaskID, even if the value is unchanged.
        /// </summary>
        public byte Dir
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.roll.dir;
            }

            set
            {
                NavigationViewModel.Instance.mixButtom.roll.dir = value;
                newTaskID++;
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
                return NavigationViewModel.Instance.mixButtom.roll.isCustomRGB;
            }

            set
            {
                NavigationViewModel.Instance.mixButtom.roll.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Each read builds a new brush from the stored bytes. Writes are ignored unless IsEnabled
        /// is true, and otherwise alpha is dropped. newTaskID increments only when some channel
        /// differs, and no PropertyChanged is raised.
        /// </summary>
        public SolidColorBrush RollColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.roll.r,
                    NavigationViewModel.Instance.mixButtom.roll.g,
                    NavigationViewModel.Instance.mixButtom.roll.b));
            }

            set
            {
                if (IsEnabled == true)
                {
                    if (NavigationViewModel.Instance.mixButtom.roll.r != value.Color.R
                    || NavigationViewModel.Instance.mixButtom.roll.g != value.Color.G
                    || NavigationViewModel.Instance.mixButtom.roll.b != value.Color.B)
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

        #region 方法

        public override void LoadedCmd_Execute(Object parameter)
        {
            this.PageCmd.Execute(MB_RollPageCmd.OPEN.ToString());
        }

        public override Boolean PageCmd_CanExecute(Object parameter) { return true; }

        public override void PageCmd_Execute(Object parameter)
        {
            // The parameter must be a string naming a member, matched ignoring case. A non-string
            // fails the cast, and an unknown name makes Enum.Parse throw.
            switch ((MB_RollPageCmd)Enum.Parse(typeof(MB_RollPageCmd), (String)parameter, true))
            {
                case MB_RollPageCmd.OPEN:
                    // tPage survives CLOSE, so PageThreadInit runs only on the first OPEN. Later
                    // opens reuse that thread and just call mre.Set.
                    if (tPage == null) { PageThreadInit(30); }
                    mre.Set();
                    // This sets the shared MB_Mode. However, the mode column written in
                    // PageThread_Proc is taken from mixButtom.mode, which this class does not
                    // assign.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROLL;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_RollPageCmd.CLOSE:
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
                // Fills row writeAddr as follows: columns 0 and 1 get fixed bytes, column 2 gets
                // mixButtom.mode, column 3 the direction, columns 4 and 5 the speed, columns 9 to
                // 11 the colour, and column 8 the custom-RGB flag.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] =
                    NavigationViewModel.Instance.mixButtom.mode;

                // Column 3 carries Dir as given, with no range check.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] =
                    Dir;
                // The speed goes low byte first. For example, 300 (0x012C) puts 0x2C in column 4
                // and 0x01 in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RollSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RollSpeed >> 8);
                //模式设置
                // 颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                            [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RollColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                           [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RollColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                           [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RollColor.Color.B;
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
