/*
 * Exposes the rotation lighting settings stored in NavigationViewModel.Instance.mixButtom.rotation
 * for binding, and packs them into the connected device's send buffer. Property setters write
 * straight into that shared struct and increment newTaskID when they accept a change. The Open
 * page command creates the page thread on first use, signals mre, selects ROTATION as MB_Mode and
 * sets IsEnabled. Close resets mre and clears IsEnabled. PageThread_Proc writes one report into
 * the current send-buffer slot and then advances the ring index.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;


namespace RenraDex.Keyboard.LT67
{
    public class MB_RotationViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance; it stays null until Instance is first read.
        /// </summary>
        private static MB_RotationViewModel _Instance = null;

        #region 单例
        /// <summary>
        /// The instance is created on the first get. The public setter lets a caller swap it, and
        /// assigning null makes the next get build a new one.
        /// </summary>
        public static MB_RotationViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_RotationViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }
        #endregion

        #region 公共参数
        /// <summary>
        /// Backed by the UInt16 speed1 field, so reads are always 0 to 65535. Assigning the value
        /// already stored leaves newTaskID untouched.
        /// </summary>
        public int RotationSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.rotation.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.rotation.speed1 != value)
                {
                    // The cast wraps out-of-range ints. For example, 70000 compares unequal and
                    // then stores 70000 - 65536 = 4464, and -1 stores 65535.
                    NavigationViewModel.Instance.mixButtom.rotation.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Each get builds a new brush from the stored r, g and b bytes, so the brush holds no
        /// state of its own; Color.FromRgb gives it alpha 255.
        /// </summary>
        public SolidColorBrush RotationColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.rotation.r, NavigationViewModel.Instance.mixButtom.rotation.g, NavigationViewModel.Instance.mixButtom.rotation.b));
            }
            set
            {
                // While IsEnabled is false, as after Close, an assigned colour is dropped and
                // nothing changes.
                if (IsEnabled)
                {
                    // A colour is stored, and newTaskID bumped, only when at least one of the
                    // three channels differs; alpha plays no part in the comparison.
                    if (NavigationViewModel.Instance.mixButtom.rotation.r != value.Color.R || NavigationViewModel.Instance.mixButtom.rotation.g != value.Color.G || NavigationViewModel.Instance.mixButtom.rotation.b != value.Color.B)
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
        /// Unlike the speed and colour setters, this one has no equality check, so assigning the
        /// current value still increments newTaskID.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.rotation.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixButtom.rotation.isCustomRGB = value;
                newTaskID++;
            }
        }

        #endregion

        #region 页面方法

        /// <summary>
        /// Routes page load through PageCmd with "Open", which the case-insensitive parse in
        /// PageCmd_Execute maps to OPEN.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("Open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // parameter must be a string naming an MB_RotationPageCmd member, in any letter case.
            // A non-string throws InvalidCastException, null throws ArgumentNullException, and an
            // unknown name throws ArgumentException. Members other than OPEN and CLOSE fall
            // through with no effect.
            MB_RotationPageCmd cmdName = (MB_RotationPageCmd)Enum.Parse(typeof(MB_RotationPageCmd), (string)parameter, true);
            switch (cmdName)
            {
                case MB_RotationPageCmd.OPEN:
                    // The page thread is built only once; later Opens reuse it and only signal mre
                    // again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();              //开启页面线程

                    // The mode is switched to ROTATION and newTaskID is incremented, as the
                    // setters do, before IsEnabled lets colour edits through.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROTATION;
                    newTaskID++;
                    IsEnabled = true;

                    break;
                case MB_RotationPageCmd.CLOSE:
                    mre.Reset();            //关闭页面线程
                    // With IsEnabled false, the colour setter ignores values until the next Open.
                    IsEnabled = false;
                    break;
            }


        }

        /// <summary>
        /// Fills the row at sendBuf.writeAddr of the fastConnList entry picked by conn_index, then
        /// advances writeAddr. When conn_index is -1, nothing is written and the index stays where
        /// it is.
        /// </summary>
        public override void PageThread_Proc()
        {
            //tPage运行
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Bytes 0 and 1 are the same fixed values every page in this group writes. On this
                // page byte 2 is the constant 17, whereas Star, Stream and Wind copy
                // mixButtom.mode there.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 17;

                // Speed goes little-endian into bytes 4 and 5. For example, 300 (0x012C) gives
                // 0x2C and then 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(RotationSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RotationSpeed >> 8);

                // Byte 8 carries the custom-colour flag and bytes 9 to 11 the colour channels.
                // Bytes 3, 6 and 7 are not written on this page.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each RotationColor read rebuilds a brush from the shared r, g and b fields and
                // takes one channel from it.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RotationColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RotationColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RotationColor.Color.B;

                // writeAddr moves on one row and wraps at 512, so 511 becomes 0 and the 512 rows
                // are reused as a ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }
        }
        #endregion
    }
}
