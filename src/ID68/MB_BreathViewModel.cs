/*
 * Binds the breathing-effect settings stored in NavigationViewModel.Instance.mixButtom.breath to
 * the page and packs them into send-buffer rows for the active connection. Getters read that
 * shared data directly, and setters write it back, incrementing newTaskID when they store a value.
 * OPEN, issued by LoadedCmd_Execute, initializes the page thread once, sets mre, sets MB_Mode to
 * BREATH and enables the page; CLOSE reverses the mre and IsEnabled steps. PageThread_Proc writes
 * a fixed three-byte header, the speed, the custom-colour flag and RGB into one row, then advances
 * the wrapping write position.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.ID68
{
    public class MB_BreathViewModel : Helpers.ViewModelBase
    {
        #region 单例模式构造对象
        private static MB_BreathViewModel _Instance;
        /// <summary>
        /// Created lazily on the first read. The setter can swap in another instance, and since the
        /// properties hold no data of their own, every instance reads the same breath settings.
        /// </summary>
        public static MB_BreathViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_BreathViewModel();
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
        public Int32 BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.breath.speed1;
            }
            set
            {
                // Stores only on change. Out-of-range input wraps on the ushort cast, so -1 is
                // stored as 65535.
                if (NavigationViewModel.Instance.mixButtom.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.breath.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush BreathColor
        {
            get
            {
                // A new brush is made on every read from the stored channel bytes.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.breath.r, NavigationViewModel.Instance.mixButtom.breath.g, NavigationViewModel.Instance.mixButtom.breath.b));
            }
            set
            {
                // While IsEnabled is false, colour assignments are discarded without changing
                // anything.
                if (IsEnabled)
                {
                    if ((NavigationViewModel.Instance.mixButtom.breath.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.breath.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.breath.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.breath.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.breath.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.breath.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        public Byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.breath.isCustomRGB;
            }
            set
            {
                // Stores and bumps newTaskID on every assignment, including one that repeats the
                // current value.
                NavigationViewModel.Instance.mixButtom.breath.isCustomRGB = value;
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
            // Matching ignores case; an unknown command string makes Enum.Parse throw before the
            // switch is reached.
            MB_BreathPageCmd cmd = (MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_BreathPageCmd.OPEN:
                    // Only the first OPEN with tPage still null sets up the page thread; later
                    // ones only set mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set(); NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BREATH;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_BreathPageCmd.CLOSE:
                    {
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
            // Writes nothing when no connection is selected (conn_index of -1).
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Columns 0-2 hold fixed values; column 3 and columns 6-7 are not written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
                // Low byte of speed goes first: a BreathSpeed of 1000 gives 232 in column 4 and 3
                // in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(BreathSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Columns 9-11 take the stored red, green and blue, read through a newly built
                // brush each time.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;
                // Wrapping modulo 512 keeps writeAddr in 0-511, so 511 moves on to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }


}
