/*
 * Builds and queues the device report for the stream lighting effect, which, unlike the star and
 * wave pages, also carries a direction. Speed, direction, the custom-colour flag and colour are
 * read and written directly in NavigationViewModel.Instance.mixButtom.stream. Setters bump
 * newTaskID when they store a value. OPEN starts or resumes the page thread, switches MB_Mode to
 * stream and enables colour edits; CLOSE holds the thread and disables edits. Each PageThread_Proc
 * call fills one sendBuf row for the selected device and then advances the shared write index.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenraDex.Keyboard.U87
{
    public class MB_StreamViewModel : ViewModelBase
    {
        #region 静态全局变量初始化

        /// <summary>
        /// Holds the single shared instance, created on demand by Instance.
        /// </summary>
        private static MB_StreamViewModel _Instance = null;

        /// <summary>
        /// A read creates the instance if none exists. The setter may replace it, and null makes
        /// the next read create a fresh one.
        /// </summary>
        public static MB_StreamViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MB_StreamViewModel();
                return _Instance;
            }
            set { _Instance = value; }
        }


        #endregion

        #region 属性


        public int StreamSpeed
        {
            get
            {
                // speed1 is a 16-bit unsigned field, so the value returned is always between 0 and
                // 65535.
                return (int)NavigationViewModel.Instance.mixButtom.stream.speed1;
            }
            set
            {
                // Compared as int first, so newTaskID is bumped only when the incoming value
                // differs.
                if (NavigationViewModel.Instance.mixButtom.stream.speed1 != value)
                {
                    // The cast wraps out-of-range values, for example 70000 is stored as 4464.
                    NavigationViewModel.Instance.mixButtom.stream.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Direction is stored in mixButtom.stream's own dir field.
        /// </summary>
        public byte Dir
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.stream.dir;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.stream.dir = value;
                // Direction and the flag below are stored, and newTaskID bumped, even when the
                // value is unchanged.
                newTaskID++;
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.stream.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.stream.isCustomRGB = value;
                newTaskID++;
            }
        }

        public SolidColorBrush StreamColor
        {
            get
            {
                // Returns a new brush on each read, built from the stored channels.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.stream.r, NavigationViewModel.Instance.mixButtom.stream.g, NavigationViewModel.Instance.mixButtom.stream.b));
            }
            set
            {
                // Colour edits are dropped unless the page has been opened and not closed since.
                if (IsEnabled == true)
                {
                    // Alpha is ignored. A change in any of R, G or B stores all three and bumps
                    // newTaskID once.
                    if (NavigationViewModel.Instance.mixButtom.stream.r != value.Color.R ||
                        NavigationViewModel.Instance.mixButtom.stream.g != value.Color.G ||
                        NavigationViewModel.Instance.mixButtom.stream.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.stream.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.stream.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.stream.b = value.Color.B;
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
            PageCmd.Execute(MB_StreamPageCmd.OPEN.ToString());
        }

        #endregion

        #region PageCmd - 页面命令集合

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Matching is case-insensitive. A non-string parameter arrives as null and, like an
            // unknown name, makes Enum.Parse throw.
            switch (Enum.Parse(typeof(MB_StreamPageCmd), parameter as String, true))
            {
                case MB_StreamPageCmd.OPEN:
                    {
                        // The page thread is created only the first time the page opens.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }

                        mre.Set();  //恢复页面线程

                        // Mode 5 selects this effect; the report always carries 5 as its mode byte.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STREAM;
                        newTaskID++;
                        // Set after the mode switch, so colour writes start only once stream is
                        // the selected mode.
                        IsEnabled = true;
                        break;
                    }
                case MB_StreamPageCmd.CLOSE:
                    {
                        // Only holds the thread and disables edits. The stored values and MB_Mode
                        // stay as they are.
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
            // With conn_index -1, no device is selected and nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                               NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                       NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 is this effect's mode value, 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                       NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 5;

                // The fields here are written out of byte order. That is harmless because all of
                // them target the same row until writeAddr moves.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                   NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = StreamColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                       NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = StreamColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                       NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = StreamColor.Color.B;
                // Byte 8 is the custom-colour flag. Bytes 6 and 7 are not written by this method.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;

                // Byte 3 carries the stream's own direction.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                               NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;

                // Speed goes low byte first. For example, 1000 becomes byte 4 = 232 and byte 5 =
                // 3.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);


                // The index moves only once the row is complete.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The row index wraps at 512, so 511 is followed by 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

        }

        #endregion
    }
}
