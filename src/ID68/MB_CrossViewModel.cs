/*
 * Presents the cross-effect settings from NavigationViewModel.Instance.mixButtom.cross as bindable
 * properties and serializes them into a send-buffer row for the active connection. Setters update
 * the shared data and increment newTaskID when they store a value. OPEN, triggered by
 * LoadedCmd_Execute, initializes the page thread only while tPage is null, sets mre, switches
 * MB_Mode to CROSS and enables the page, while CLOSE resets mre and disables it. PageThread_Proc
 * writes a fixed header, speed, custom-colour flag and RGB into the row at writeAddr and then
 * advances writeAddr with wraparound.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.ID68
{
    public class MB_CrossViewModel : Helpers.ViewModelBase
    {
        #region 单例模式构造对象
        private static MB_CrossViewModel _Instance;
        /// <summary>
        /// Lazily created on the first get; a value assigned through the setter becomes what later
        /// reads return.
        /// </summary>
        public static MB_CrossViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_CrossViewModel();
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
        public Int32 CrossSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.cross.speed1;
            }
            set
            {
                // An unchanged value is neither stored nor counted. The ushort cast wraps, so
                // 65537 is stored as 1.
                if (NavigationViewModel.Instance.mixButtom.cross.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.cross.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush CrossColor
        {
            get
            {
                // Assembles a fresh brush from the stored bytes on each access.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.cross.r, NavigationViewModel.Instance.mixButtom.cross.g, NavigationViewModel.Instance.mixButtom.cross.b));
            }
            set
            {
                // While IsEnabled is false, as after CLOSE, incoming colours are dropped.
                if (IsEnabled)
                {
                    if ((NavigationViewModel.Instance.mixButtom.cross.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.cross.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.cross.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.cross.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.cross.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.cross.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        public Byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.cross.isCustomRGB;
            }
            set
            {
                // Assigning the same flag again still increments newTaskID.
                NavigationViewModel.Instance.mixButtom.cross.isCustomRGB = value;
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
            // Ignores case when matching the command name; any other string throws from
            // Enum.Parse.
            MB_CrossPageCmd cmd = (MB_CrossPageCmd)Enum.Parse(typeof(MB_CrossPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_CrossPageCmd.OPEN:
                    // A page thread is initialized only while tPage is null, so repeated OPENs do
                    // not create another one.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set(); NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.CROSS;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_CrossPageCmd.CLOSE:
                    {
                        // Undoes OPEN's mre.Set and makes the colour setter ignore further input.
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
            // No record is queued without a selected connection.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Columns 0-2 are a fixed header; columns 3, 6 and 7 are left untouched.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 14;

                // Speed goes out low byte then high byte: a CrossSpeed of 513 gives 1 in column 4
                // and 2 in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)CrossSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(CrossSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // The flag and the three colour channels fill columns 8-11, with the colour read
                // through a newly built brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = CrossColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = CrossColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = CrossColor.Color.B;
                // writeAddr advances and wraps modulo 512, so a row at 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }


}
