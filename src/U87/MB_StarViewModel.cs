/*
 * Builds and queues the device report for the star lighting effect. Speed, star count and colour
 * are kept in NavigationViewModel.Instance.mixButtom.star, whose speed1 and speed2 fields back
 * StarSpeed and StarCnt. The page command OPEN starts or resumes the page thread, selects the star
 * mode and enables colour edits; CLOSE holds the thread and disables edits. While a device is
 * selected, each PageThread_Proc call writes one row of mode, speed, count and colour into its
 * sendBuf and then advances the shared write index.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenraDex.Keyboard.U87
{
    public class MB_StarViewModel : ViewModelBase
    {
        #region 静态全局变量初始化

        /// <summary>
        /// Backing field for the shared instance. It is created on the first read of Instance.
        /// </summary>
        private static MB_StarViewModel _Instance = null;

        /// <summary>
        /// The getter creates the instance lazily. Assigning null through the setter makes the next
        /// read build a new one.
        /// </summary>
        public static MB_StarViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MB_StarViewModel();
                return _Instance;
            }
            set { _Instance = value; }
        }


        #endregion

        #region 属性


        public int StarSpeed
        {
            get
            {
                // Reads speed1 of the star settings, which is a 16-bit unsigned field, so the
                // result is 0 to 65535.
                return (int)NavigationViewModel.Instance.mixButtom.star.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed1 != value)
                {
                    // Narrowing wraps out-of-range input, for example 65536 is stored as 0. A
                    // change is detected before the cast, so newTaskID is bumped only when the
                    // number differs.
                    NavigationViewModel.Instance.mixButtom.star.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        public int StarCnt
        {
            get
            {
                // StarCnt is kept in the speed2 field of the star settings, not in a field of its
                // own.
                return (int)NavigationViewModel.Instance.mixButtom.star.speed2;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed2 != value)
                {
                    // The same 16-bit wrap applies here, for example -1 is stored as 65535.
                    NavigationViewModel.Instance.mixButtom.star.speed2 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush StarColor
        {
            get
            {
                // A new brush is built on every read from the stored R, G and B.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.star.r, NavigationViewModel.Instance.mixButtom.star.g, NavigationViewModel.Instance.mixButtom.star.b));
            }
            set
            {
                // Writes are ignored unless the page is open and enabled.
                if (IsEnabled == true)
                {
                    // The stored channels and newTaskID change only when R, G or B differ. Alpha
                    // is never stored.
                    if (NavigationViewModel.Instance.mixButtom.star.r != value.Color.R ||
                        NavigationViewModel.Instance.mixButtom.star.g != value.Color.G ||
                        NavigationViewModel.Instance.mixButtom.star.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.star.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.star.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.star.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }



        #endregion

        #region 命令方法

        #region LoadedCmd - 页面载入时初始化

        /// <summary>
        /// 页面载入时初始化
        /// </summary>
        /// <param name="parameter">参数(未使用)</param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Opens the page with its OPEN command, starting or resuming the page
            // thread.
            PageCmd.Execute(MB_StarPageCmd.OPEN.ToString());
        }

        #endregion

        #region PageCmd - 页面命令集合

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse is case-insensitive here. A null or unknown name throws instead of being
            // ignored.
            switch (Enum.Parse(typeof(MB_StarPageCmd), parameter as String, true))
            {
                case MB_StarPageCmd.OPEN:
                    {
                        // The thread is created once, on the first OPEN. Later OPENs only resume
                        // it.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }

                        mre.Set();  //恢复页面线程

                        // Mode 6 selects this effect; the report always carries 6 as its mode byte.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STAR;
                        newTaskID++;
                        // Enabling comes after the mode switch, so colour edits are accepted only
                        // once this effect is selected.
                        IsEnabled = true;
                        break;
                    }
                case MB_StarPageCmd.CLOSE:
                    {
                        // CLOSE keeps the stored star values, MB_Mode and the thread object.
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
               
            }
        }
        #endregion

        #endregion

        #region 线程相关资源及方法

        public override void PageThread_Proc()
        {
            // When no connection is selected (-1), no row is written and the index stays put.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                               NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                       NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 holds this effect's mode value, 6.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                       NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 6;


                // Bytes 4 and 5 hold the speed low byte first. For example, 513 becomes 1 and 2.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StarSpeed >> 8);
                // Bytes 6 and 7 hold the star count, also low byte first. For example, 20 gives 20
                // and 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(StarCnt);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(StarCnt>>8);
           
                // Bytes 9 to 11 hold the colour. Bytes 3 and 8 are not written by this method.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                       NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = StarColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                       NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = StarColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                       NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = StarColor.Color.B;

                // The index is advanced only after the whole row is filled, so the fields are not
                // split across rows.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The index wraps modulo 512, so from 511 it returns to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

        }

        #endregion
    }
}
