/*
 * Builds and queues the device report for the wind lighting effect. Unlike the wave and rotation
 * pages, it carries a direction but no custom-colour flag. Speed, direction and colour are kept in
 * NavigationViewModel.Instance.mixButtom.wind and read or written there directly. Setters bump
 * newTaskID when they store a value. OPEN starts or resumes the page thread, selects the wind mode
 * and enables colour edits; CLOSE holds the thread and disables edits. Each PageThread_Proc call
 * writes one row into the selected device's sendBuf and advances the shared index.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenraDex.Keyboard.U87
{
    public class MB_WindViewModel : ViewModelBase
    {
        #region 静态全局变量初始化

        /// <summary>
        /// Holds the shared instance. It stays null until Instance is first read.
        /// </summary>
        private static MB_WindViewModel _Instance = null;

        /// <summary>
        /// Lazily creates the instance. Setting it to null causes the next read to build a new one.
        /// </summary>
        public static MB_WindViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MB_WindViewModel();
                return _Instance;
            }
            set { _Instance = value; }
        }


        #endregion

        #region 属性


        public int WindSpeed
        {
            get
            {
                // speed1 is 16-bit unsigned, so this returns a value from 0 to 65535.
                return (int)NavigationViewModel.Instance.mixButtom.wind.speed1;
            }
            set
            {
                // The check runs on the int value, so newTaskID is bumped only for a real change.
                if (NavigationViewModel.Instance.mixButtom.wind.speed1 != value)
                {
                    // Narrowing wraps, for example 65537 is stored as 1.
                    NavigationViewModel.Instance.mixButtom.wind.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Direction is stored in mixButtom.wind's own dir field.
        /// </summary>
        public byte Dir
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wind.dir;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.wind.dir = value;
                // Direction is stored, and newTaskID bumped, even when the value is the same.
                newTaskID++;
            }
        }

        public SolidColorBrush WindColor
        {
            get
            {
                // Every read returns a new brush built from the stored channels.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.wind.r, NavigationViewModel.Instance.mixButtom.wind.g, NavigationViewModel.Instance.mixButtom.wind.b));
            }
            set
            {
                // Colour writes have no effect while the page is disabled.
                if (IsEnabled == true)
                {
                    // Alpha is not compared or kept. Any difference in R, G or B stores all three
                    // channels.
                    if (NavigationViewModel.Instance.mixButtom.wind.r != value.Color.R ||
                        NavigationViewModel.Instance.mixButtom.wind.g != value.Color.G ||
                        NavigationViewModel.Instance.mixButtom.wind.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.wind.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.wind.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.wind.b = value.Color.B;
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
            PageCmd.Execute(MB_WindPageCmd.OPEN.ToString());
        }

        #endregion

        #region PageCmd - 页面命令集合

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The command name is matched without regard to case. A null or unknown name throws.
            switch (Enum.Parse(typeof(MB_WindPageCmd), parameter as String, true))
            {
                case MB_WindPageCmd.OPEN:
                    {
                        // The thread is created once, on the first OPEN.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }

                        mre.Set();  //恢复页面线程

                        // Mode 9 selects this effect; the report always carries 9 as its mode byte.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WIND;
                        newTaskID++;
                        // Enabled only after the mode switch, so colour edits follow wind becoming
                        // the selected mode.
                        IsEnabled = true;
                        break;
                    }
                case MB_WindPageCmd.CLOSE:
                    {
                        // Holds the thread and disables edits. The stored wind values and MB_Mode
                        // remain.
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
            // With no selected connection (-1), nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                               NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                       NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                       NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 9;

                // Byte 3 carries the wind direction.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                               NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;


                // Speed goes low byte first. For example, 600 becomes byte 4 = 88 and byte 5 = 2.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WindSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WindSpeed >> 8);

                // Bytes 9 to 11 hold the colour. Bytes 6 to 8 are not written by this method.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                       NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WindColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                       NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WindColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                       NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WindColor.Color.B;

                // The index is advanced only after every field of the row is written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The index wraps at 512, so 511 advances to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion
    }
}
