/*
 * Builds and queues the device report for the wave lighting effect. Speed, colour and the
 * custom-colour flag are stored in NavigationViewModel.Instance.mixButtom.wave and accessed
 * directly by the properties. Setters bump newTaskID when they store something. OPEN creates the
 * page thread if needed, resumes it, selects the wave mode and enables colour edits; CLOSE holds
 * the thread and disables edits. Each PageThread_Proc call writes one report row for the selected
 * device and then advances the shared ring index.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenraDex.Keyboard.U87
{
    public class MB_WaveViewModel : ViewModelBase
    {
        #region 静态全局变量初始化

        /// <summary>
        /// Backing field for the lazily created shared instance.
        /// </summary>
        private static MB_WaveViewModel _Instance = null;

        /// <summary>
        /// Created on first read. The setter allows replacement, and null forces the next read to
        /// create a new instance.
        /// </summary>
        public static MB_WaveViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MB_WaveViewModel();
                return _Instance;
            }
            set { _Instance = value; }
        }


        #endregion

        #region 属性


        public int WaveSpeed
        {
            get
            {
                // The 16-bit unsigned field limits the returned speed to 0 through 65535.
                return (int)NavigationViewModel.Instance.mixButtom.wave.speed1;
            }
            set
            {
                // The int comparison runs before narrowing, so repeated writes of the stored value
                // do not bump newTaskID.
                if (NavigationViewModel.Instance.mixButtom.wave.speed1 != value)
                {
                    // Out-of-range values wrap, for example -2 is stored as 65534.
                    NavigationViewModel.Instance.mixButtom.wave.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush WaveColor
        {
            get
            {
                // A fresh brush is returned each time from the stored R, G and B.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.wave.r, NavigationViewModel.Instance.mixButtom.wave.g, NavigationViewModel.Instance.mixButtom.wave.b));
            }
            set
            {
                // Ignored while the page is disabled, that is, before OPEN or after CLOSE.
                if (IsEnabled == true)
                {
                    // Only the colour channels are compared. A brush differing only in alpha
                    // changes nothing.
                    if (NavigationViewModel.Instance.mixButtom.wave.r != value.Color.R ||
                        NavigationViewModel.Instance.mixButtom.wave.g != value.Color.G ||
                        NavigationViewModel.Instance.mixButtom.wave.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.wave.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.wave.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.wave.b = value.Color.B;
                        newTaskID++;
                    }

                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wave.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.wave.isCustomRGB = value;
                // Stores and bumps newTaskID without checking whether the flag actually changed.
                newTaskID++;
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
            PageCmd.Execute(MB_WavePageCmd.OPEN.ToString());
        }

        #endregion

        #region PageCmd - 页面命令集合

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case is ignored when matching the command name. Null or an unknown name makes
            // Enum.Parse throw.
            switch (Enum.Parse(typeof(MB_WavePageCmd), parameter as String, true))
            {
                case MB_WavePageCmd.OPEN:
                    {
                        // The thread is made only on the first OPEN. Later OPENs resume it.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }

                        mre.Set();  //恢复页面线程

                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WAVE;
                        newTaskID++;
                        // Enabled last, so colour edits apply only after wave has become the
                        // selected mode.
                        IsEnabled = true;
                        break;
                    }
                case MB_WavePageCmd.CLOSE:
                    {
                        // The stored wave values, MB_Mode and the thread object are left
                        // untouched.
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
            // A conn_index of -1 means no device, so no row is written and writeAddr is unchanged.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                               NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                       NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 carries this effect's mode value, 10.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                       NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)10;


                // Speed is split low byte first. For example, 258 becomes 2 and 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WaveSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WaveSpeed >> 8);

                // Bytes 8 to 11 hold the flag and the colour. Bytes 3, 6 and 7 are not written by
                // this method.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                       NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                       NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WaveColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                       NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WaveColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                       NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WaveColor.Color.B;

                // The index advances only after the full row is written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The index wraps after 512 rows, from 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion
    }
}
