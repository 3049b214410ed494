/*
 * Exposes the blink lighting settings held in NavigationViewModel.Instance.mixButtom.blink as
 * bindable properties and turns them into one send-buffer record for the active connection.
 * Getters read that shared data directly, and setters write back to it, incrementing newTaskID
 * when they store a value. OPEN, sent by LoadedCmd_Execute, initializes the page thread once, sets
 * mre, switches MB_Mode to BLINK and enables the page; CLOSE resets mre and disables the page.
 * PageThread_Proc packs direction, speed, the custom-colour flag and RGB into fixed columns of the
 * row at writeAddr and then advances writeAddr.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.ID68
{
    public class MB_BlinkViewModel : Helpers.ViewModelBase
    {
        #region 单例模式构造对象
        private static MB_BlinkViewModel _Instance;
        /// <summary>
        /// Created on the first read. Every property goes through NavigationViewModel's data, so
        /// any instance shows the same blink values.
        /// </summary>
        public static MB_BlinkViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_BlinkViewModel();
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
        public Int32 BlinkSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.blink.speed1;
            }
            set
            {
                // Comparing first keeps an unchanged value from bumping newTaskID. The cast to
                // ushort wraps values outside 0-65535, so 70000 is stored as 4464 and the getter
                // then returns 4464.
                if (NavigationViewModel.Instance.mixButtom.blink.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.blink.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush BlinkColor
        {
            get
            {
                // Builds a new brush from the stored r, g and b on each read, so changing a brush
                // obtained earlier leaves the settings as they are.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.blink.r, NavigationViewModel.Instance.mixButtom.blink.g, NavigationViewModel.Instance.mixButtom.blink.b));
            }
            set
            {
                // Colour changes are ignored while IsEnabled is false, as it is after CLOSE.
                if (IsEnabled)
                {
                    // newTaskID is bumped only when at least one channel differs from the stored
                    // colour.
                    if ((NavigationViewModel.Instance.mixButtom.blink.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.blink.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.blink.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.blink.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.blink.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.blink.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        public Byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.blink.isCustomRGB;
            }
            set
            {
                // Unlike speed and colour, this setter and the Dir setter increment newTaskID even
                // when the value is unchanged.
                NavigationViewModel.Instance.mixButtom.blink.isCustomRGB = value;
                newTaskID++;
            }
        }
        public Byte Dir
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.blink.dir;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.blink.dir = value;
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
            MB_BlinkPageCmd cmd = (MB_BlinkPageCmd)Enum.Parse(typeof(MB_BlinkPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_BlinkPageCmd.OPEN:
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set(); NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BLINK;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_BlinkPageCmd.CLOSE:
                    {
                        // Resetting mre undoes the Set from OPEN, and IsEnabled = false makes the
                        // BlinkColor setter drop further changes.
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
            // Nothing is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 18;

                // Column 3 carries Dir; columns 6 and 7 are not written by this method.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;

                // Speed is split low byte first: a BlinkSpeed of 300 gives 44 in column 4 and 1 in
                // column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)BlinkSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(BlinkSpeed >> 8); ;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;

                // Each BlinkColor read builds a fresh brush from the stored bytes, so these three
                // columns receive the stored r, g and b.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;

                // writeAddr wraps modulo 512, so a writeAddr of 511 becomes 0 after this record.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }


}
