/*
 * Builds and queues the device report for the rotation lighting effect. Speed, colour and the
 * custom-colour flag live in NavigationViewModel.Instance.mixButtom.rotation, and each property
 * reads or writes those fields directly. Setters bump newTaskID when they change something. OPEN
 * creates the page thread on first use, releases it, selects the rotation mode and enables colour
 * edits; CLOSE holds the thread and disables edits. Each PageThread_Proc call writes one report
 * row into the connected device's sendBuf and advances its write index.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenraDex.Keyboard.U87
{
    public class MB_RotationViewModel : ViewModelBase
    {
        #region 静态全局变量初始化

        /// <summary>
        /// Backing field for the lazily created shared instance. It stays null until Instance is
        /// first read.
        /// </summary>
        private static MB_RotationViewModel _Instance = null;

        /// <summary>
        /// The first read creates the instance. The setter can replace it, and assigning null makes
        /// the next read create a new one.
        /// </summary>
        public static MB_RotationViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MB_RotationViewModel();
                return _Instance;
            }
            set { _Instance = value; }
        }


        #endregion

        #region 属性



        public int RotationSpeed
        {
            get
            {
                // The stored value is a 16-bit unsigned field, so the getter always returns a
                // value from 0 to 65535.
                return (int)NavigationViewModel.Instance.mixButtom.rotation.speed1;
            }
            set
            {
                // The comparison is done as int before the value is narrowed, so newTaskID is only
                // bumped when the incoming number differs from what is stored.
                if (NavigationViewModel.Instance.mixButtom.rotation.speed1 != value)
                {
                    // The cast wraps values outside 0 to 65535. For example, 70000 is stored as
                    // 4464 and -1 as 65535.
                    NavigationViewModel.Instance.mixButtom.rotation.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush RotationColor
        {
            get
            {
                // Each read builds a new brush from the three stored channels, so two reads never
                // return the same object.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.rotation.r, NavigationViewModel.Instance.mixButtom.rotation.g, NavigationViewModel.Instance.mixButtom.rotation.b));
            }
            set
            {
                // Colour writes are dropped while the page is not enabled, that is, before OPEN or
                // after CLOSE.
                if (IsEnabled == true)
                {
                    // Only the R, G and B channels are compared and stored. The incoming alpha is
                    // ignored.
                    if (NavigationViewModel.Instance.mixButtom.rotation.r != value.Color.R ||
                        NavigationViewModel.Instance.mixButtom.rotation.g != value.Color.G ||
                        NavigationViewModel.Instance.mixButtom.rotation.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.rotation.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.rotation.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.rotation.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.rotation.isCustomRGB;
            }
            set
            {
                // Unlike the speed and colour setters, this stores and bumps newTaskID even when
                // the value is unchanged.
                NavigationViewModel.Instance.mixButtom.rotation.isCustomRGB = value;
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
            // Opens the page with its OPEN command, which starts or resumes the
            // page thread.
            PageCmd.Execute(MB_RotationPageCmd.OPEN.ToString());
        }

        #endregion

        #region PageCmd - 页面命令集合

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "open" matches OPEN. A parameter that is not a string
            // becomes null and makes Enum.Parse throw, as does an unknown name.
            switch (Enum.Parse(typeof(MB_RotationPageCmd), parameter as String, true))
            {
                case MB_RotationPageCmd.OPEN:
                    {
                        // The page thread is created only on the first OPEN. Later OPENs reuse it.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }

                        // Paired with the Reset in CLOSE, so reopening the page resumes the same
                        // thread.
                        mre.Set();

                        // MB_Mode is shared through NavigationViewModel, so whichever effect page
                        // was opened last holds it.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROTATION;
                        newTaskID++;
                        // IsEnabled is set last, so the colour setter starts accepting changes
                        // only after the mode has been switched.
                        IsEnabled = true;
                        break;
                    }
                case MB_RotationPageCmd.CLOSE:
                    {
                        // CLOSE leaves MB_Mode, the stored rotation values and the thread object
                        // as they are.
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
            // A conn_index of -1 means no device is selected. Nothing is queued and writeAddr is
            // left unchanged.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Bytes 0 and 1 are the same fixed pair in every effect's report.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                               NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                       NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 carries 17 for this effect.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                       NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)17;


                // Speed is written low byte first. For example, 300 becomes byte 4 = 44 and byte 5
                // = 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RotationSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RotationSpeed >> 8);

                // Byte 8 holds the custom-colour flag and bytes 9 to 11 the colour. Bytes 3, 6 and
                // 7 are not written by this method.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                       NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                       NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RotationColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                       NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RotationColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                       NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RotationColor.Color.B;

                // The index is advanced only after every byte is written, so all fields land in
                // the same row.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The index wraps after 512 rows, so 511 advances to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

        }

        #endregion
    }
}
