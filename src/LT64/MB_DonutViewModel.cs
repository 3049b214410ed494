/*
 * Drives the donut lighting mode of a connected keyboard. The page's speed, colour and
 * colour-choice values live in NavigationViewModel.Instance.mixButtom.donut, and a change to any
 * of them increments newTaskID. Loading the page sends "Open" through PageCmd, which creates the
 * page thread once, calls Set on mre, switches MB_Mode to the donut mode and enables the page.
 * PageThread_Proc then packs the current values into the next row of the selected connection's
 * send buffer, which it treats as a ring of 512 rows.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.LT64
{
    /// <summary>
    /// Kml-显示页面: MB_Mode = 19
    /// </summary>
    public class MB_DonutViewModel : ViewModelBase
    {
        #region ---Static---

        private static MB_DonutViewModel _Instance = null;
        /// <summary>
        /// Lazily creates the single instance on first read, and the setter can replace it. The new
        /// modifier hides the Instance member of ViewModelBase, so code that sees this object as
        /// ViewModelBase reaches the base member instead.
        /// </summary>
        public static new MB_DonutViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_DonutViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        #endregion

        #region ---Page Thread---
        /// <summary>
        /// 发送数据
        /// 
        ///     Data[0]字节：命令字节 = 0x08
        ///     Data[1]字节：长度 = 5
        ///     Data[2]字节：引擎类型 = 19
        ///     Data[3]字节：保留
        ///     Data[4]字节：(speed)低字节
        ///     Data[5]字节：(speed)高字节
        ///     Data[6]字节：保留
        ///     Data[7]字节：保留
        ///     Data[8]字节：isCustomRGB (0:设置无效  1:FIX颜色   2:自定义颜色)
        ///     Data[9]字节：(r) 设置颜色的Red值
        ///     Data[10]字节：(g) 设置颜色的Green值
        ///     Data[11]字节：(b) 设置颜色的Blue值
        /// </summary>
        /// 
        public int DonutSpeed
        {
            get
            {
                // speed1 is a UInt16, so the getter only widens it to int.
                return NavigationViewModel.Instance.mixButtom.donut.speed1;
            }
            set
            {
                // newTaskID moves only on a real change. The cast keeps only the low 16 bits, so
                // setting 70000 stores 4464 (70000 - 65536).
                if (NavigationViewModel.Instance.mixButtom.donut.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.donut.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush DonutColor
        {
            get
            {
                // Builds a new brush from the stored r, g and b on every read, so each
                // PageThread_Proc pass creates three brushes. Assigning a brush compares its
                // colour components, not the brush reference.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.donut.r, NavigationViewModel.Instance.mixButtom.donut.g, NavigationViewModel.Instance.mixButtom.donut.b));
            }
            set
            {
                // Colour input is ignored while IsEnabled is false, so nothing bound here can
                // change the stored colour before OPEN has run or after CLOSE.
                if (IsEnabled)
                {
                    if ((NavigationViewModel.Instance.mixButtom.donut.r != value.Color.R) ||
                        (NavigationViewModel.Instance.mixButtom.donut.g != value.Color.G) ||
                        (NavigationViewModel.Instance.mixButtom.donut.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.donut.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.donut.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.donut.b = value.Color.B;

                        newTaskID++;
                    }
                }
            }
        }
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.donut.isCustomRGB;
            }
            set
            {
                // Unlike the other setters, this one increments newTaskID even when the stored
                // value does not change.
                NavigationViewModel.Instance.mixButtom.donut.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Loading the page takes the same OPEN branch as an explicit command. "Open" matches OPEN
        /// because the parse below ignores case.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            //---Open Mode First---
            PageCmd.Execute("Open");
        }
        public override bool PageCmd_CanExecute(
            object parameter
            )
        {
            return true;
        }
        public override void PageCmd_Execute(
            object parameter
            )
        {
            // Enum.Parse with ignoreCase true accepts any casing of a member name. A null
            // parameter throws ArgumentNullException and an unknown name throws ArgumentException;
            // neither is caught here.
            MB_DonutPageCmd pageCmd = (MB_DonutPageCmd)Enum.Parse(typeof(MB_DonutPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case MB_DonutPageCmd.OPEN:
                    {
                        // The page thread is created with argument 30 only the first time, while
                        // tPage is null. Later OPENs reuse it and only call Set on mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.DONUT;
                        // This runs after MB_Mode is switched, so reopening the page increments
                        // newTaskID even when no donut value changed.
                        newTaskID++;
                        IsEnabled = true;
                    } break;
                case MB_DonutPageCmd.CLOSE:
                    {
                        // Mirrors OPEN: mre is Reset and IsEnabled cleared, and the cleared flag
                        // also makes the DonutColor setter ignore input.
                        mre.Reset();
                        IsEnabled = false;
                    } break;
            }

        }
        public override void PageThread_Proc()
        {
            // With no selected connection (conn_index -1) nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // The frame goes into row writeAddr of the two-dimensional data array. Bytes 3, 6
                // and 7 are never written, so they keep whatever that row held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)19;

                // The speed goes out low byte first: 0x0123 gives data[4] = 0x23 and data[5] =
                // 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(DonutSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((DonutSpeed) >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = DonutColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = DonutColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = DonutColor.Color.B;

                // Advancing and then wrapping keeps writeAddr within 0 to 511; from 511 it becomes
                // 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
