/*
 * Maps the bump-effect settings kept in NavigationViewModel.Instance.mixButtom.bump onto bindable
 * properties and writes them into the active connection's send buffer. Each setter updates that
 * shared data and increments newTaskID when it stores something. LoadedCmd_Execute sends OPEN,
 * which initializes the page thread only while tPage is null, sets mre, selects the BUMP mode in
 * MB_Mode and enables the page; CLOSE resets mre and clears IsEnabled. PageThread_Proc fills one
 * send-buffer row with a fixed header, speed, colour flag and RGB, then moves writeAddr forward.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.ID68
{
    public class MB_BumpViewModel : Helpers.ViewModelBase
    {
        #region 单例模式构造对象
        private static MB_BumpViewModel _Instance;
        /// <summary>
        /// The first read creates the instance; the public setter can replace it. Properties read
        /// NavigationViewModel's data, so replacing it keeps the same bump values.
        /// </summary>
        public static MB_BumpViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_BumpViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        #endregion
        #region 绑定属性 


        public Int32 BumpSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.bump.speed1;
            }
            set
            {
                // No store and no newTaskID bump when the value is unchanged. The ushort cast
                // wraps, so 65536 is stored as 0.
                if (NavigationViewModel.Instance.mixButtom.bump.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.bump.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush BumpColor
        {
            get
            {
                // Returns a newly built brush each time, so edits to a returned brush are not
                // written back.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.bump.r, NavigationViewModel.Instance.mixButtom.bump.g, NavigationViewModel.Instance.mixButtom.bump.b));
            }
            set
            {
                // Ignored while IsEnabled is false; once enabled, newTaskID changes only if some
                // channel differs.
                if (IsEnabled)
                {
                    if ((NavigationViewModel.Instance.mixButtom.bump.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.bump.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.bump.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.bump.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.bump.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.bump.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        public Byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.bump.isCustomRGB;
            }
            set
            {
                // This setter bumps newTaskID even if the value is the same as before.
                NavigationViewModel.Instance.mixButtom.bump.isCustomRGB = value;
                newTaskID++;
            }
        }
        #endregion
        #region 页面控制命令  
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse; a string naming no member throws, and a non-string parameter
            // fails the cast.
            MB_BumpPageCmd cmd = (MB_BumpPageCmd)Enum.Parse(typeof(MB_BumpPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_BumpPageCmd.OPEN:
                    // Thread setup runs only while tPage is null; reopening just sets mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set(); NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BUMP;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_BumpPageCmd.CLOSE:
                    {
                        // Reverses OPEN: mre is reset and the BumpColor setter stops accepting
                        // changes.
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
                default:
                    break;
            }
        }

        #endregion

        public override void PageThread_Proc()
        {
            // Skipped entirely while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Three fixed header columns; columns 3, 6 and 7 are not written by this method.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 15;

                // Speed is sent little-endian: a BumpSpeed of 256 gives 0 in column 4 and 1 in
                // column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)BumpSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(BumpSpeed >> 8);

                // Column 8 carries the custom-colour flag, and columns 9-11 carry the stored
                // colour channels.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BumpColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BumpColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BumpColor.Color.B;

                // The modulo keeps writeAddr within 0-511, so the row after 511 is row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }


}
