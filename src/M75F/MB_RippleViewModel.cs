/*
 * Binds the RIPPLE mode's speed, custom-RGB flag and colour to the shared
 * NavigationViewModel.Instance.mixButtom.ripple record, so every read and write goes straight to
 * that record. OPEN creates the page thread once and sets MB_Mode to RIPPLE and IsEnabled to true.
 * CLOSE resets mre and clears IsEnabled. Each PageThread_Proc tick copies the current values,
 * together with mixButtom.mode, into the next row of the connected device's send buffer.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.M75F
{
    public class MB_RippleViewModel : ViewModelBase
    {
        private static MB_RippleViewModel instance;

        /// <summary>
        /// The getter creates the instance on first read and returns that same object afterwards.
        /// Assigning replaces the object that later reads return.
        /// </summary>
        public static MB_RippleViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_RippleViewModel();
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
        /// The value is cast to ushort when stored, so -1 becomes 65535 and 65536 becomes 0.
        /// newTaskID increments only when the passed value differs from the stored one.
        /// </summary>
        public int RippleSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ripple.speed1;
            }

            set
            {
                if (NavigationViewModel.Instance.mixButtom.ripple.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.ripple.speed1 = (ushort)value;
                    newTaskID++;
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
                return NavigationViewModel.Instance.mixButtom.ripple.isCustomRGB;
            }

            set
            {
                NavigationViewModel.Instance.mixButtom.ripple.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Each read builds a new brush from the stored bytes. Writes take effect only while
        /// IsEnabled is true, and they drop alpha. newTaskID increments only when a channel
        /// actually changes, and no PropertyChanged is raised.
        /// </summary>
        public SolidColorBrush RippleColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.ripple.r,
                    NavigationViewModel.Instance.mixButtom.ripple.g,
                    NavigationViewModel.Instance.mixButtom.ripple.b));
            }

            set
            {
                if (IsEnabled == true)
                {
                    if (NavigationViewModel.Instance.mixButtom.ripple.r != value.Color.R
                    || NavigationViewModel.Instance.mixButtom.ripple.g != value.Color.G
                    || NavigationViewModel.Instance.mixButtom.ripple.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.ripple.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.ripple.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.ripple.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        #endregion

        #region 方法

        public override void LoadedCmd_Execute(Object parameter)
        {
            this.PageCmd.Execute(MB_RipplePageCmd.OPEN.ToString());
        }

        public override Boolean PageCmd_CanExecute(Object parameter) { return true; }

        public override void PageCmd_Execute(Object parameter)
        {
            // The parameter must be a string naming a member, matched ignoring case. A non-string
            // fails the cast, and an unknown name makes Enum.Parse throw.
            switch ((MB_RipplePageCmd)Enum.Parse(typeof(MB_RipplePageCmd), (String)parameter, true))
            {
                case MB_RipplePageCmd.OPEN:
                    // CLOSE does not clear tPage, so PageThreadInit runs once and later opens only
                    // call mre.Set again.
                    if (tPage == null) { PageThreadInit(30); }
                    mre.Set();
                    // This sets the shared MB_Mode. However, the mode column written in
                    // PageThread_Proc comes from mixButtom.mode, which this class does not assign.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RIPPLE;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_RipplePageCmd.CLOSE:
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
                // mixButtom.mode, and columns 4 and 5 get the speed low byte then high byte (513
                // gives 0x01 then 0x02). Columns 9 to 11 get the colour and column 8 the
                // custom-RGB flag.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] =
                    NavigationViewModel.Instance.mixButtom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RippleSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RippleSpeed >> 8);
                //模式设置
                // 颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                            [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RippleColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                           [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RippleColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                           [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RippleColor.Color.B;

                // Column 8 is filled after the colour. Order within the row does not matter, as
                // long as every column is set before writeAddr is incremented.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
           [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // The increment comes last so that all of the record's fields share one row. The
                // modulo then wraps the index over 512 rows, so 511 goes to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion

    }
}
