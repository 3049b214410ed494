/*
 * Holds the cross settings in NavigationViewModel.Instance.mixButtom.cross behind bindable
 * properties and serialises them for the device. Setters change the shared struct directly and
 * increment newTaskID for every change they accept. OPEN makes the page thread the first time,
 * sets MB_Mode to cross and enables the page; CLOSE resets mre and disables it. PageThread_Proc
 * copies the header, speed, custom-RGB flag and colour into the current row of the active
 * connection's send ring and then steps the write position on, wrapping after 512 rows.
 */
namespace RenraDex.Keyboard.MOON65
{
    using RenraDex.Helpers;
    using System;
    using System.Windows;
    using System.Windows.Media;

    public class MB_CrossViewModel : ViewModelBase
    {
        /// <summary>
        /// Null until Instance is first read.
        /// </summary>
        private static MB_CrossViewModel _instance;

        /// <summary>
        /// The first read creates the instance; setting null makes the next read build another.
        /// </summary>
        public static MB_CrossViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MB_CrossViewModel();
                return _instance;
            }
            set => _instance = value;
        }

        /// <summary>
        /// The value is cast to ushort, so 65536 is stored as 0. Re-setting the stored value
        /// returns without incrementing newTaskID.
        /// </summary>
        public int CrossSpeed
        {
            get => NavigationViewModel.Instance.mixButtom.cross.speed1;
            set
            {
                if (NavigationViewModel.Instance.mixButtom.cross.speed1 == value)
                    return;
                NavigationViewModel.Instance.mixButtom.cross.speed1 = (ushort)value;
                ++newTaskID;
            }
        }

        public SolidColorBrush CrossColor
        {
            // A new brush is made from the stored r, g and b bytes on each read.
            get => new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.cross.r, 
NavigationViewModel.Instance.mixButtom.cross.g, NavigationViewModel.Instance.mixButtom.cross.b));
            set
            {
                // No effect while IsEnabled is false, or when R, G and B all equal the stored
                // bytes.
                if (!IsEnabled || NavigationViewModel.Instance.mixButtom.cross.r == value.Color.R 
&& NavigationViewModel.Instance.mixButtom.cross.g == value.Color.G && 
NavigationViewModel.Instance.mixButtom.cross.b == value.Color.B)
                    return;
                NavigationViewModel.Instance.mixButtom.cross.r = value.Color.R;
                NavigationViewModel.Instance.mixButtom.cross.g = value.Color.G;
                NavigationViewModel.Instance.mixButtom.cross.b = value.Color.B;
                ++newTaskID;
            }
        }

        /// <summary>
        /// Every set writes the byte and increments newTaskID, changed or not.
        /// </summary>
        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixButtom.cross.isCustomRGB;
            set
            {
                NavigationViewModel.Instance.mixButtom.cross.isCustomRGB = value;
                ++newTaskID;
            }
        }

        /// <summary>
        /// Loading runs OPEN through PageCmd, so GlobalValue.PAGE_CMD_OPEN must parse as
        /// mb_cross_page_cmd.OPEN.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter) => this.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);

        public override bool PageCmd_CanExecute(object parameter) => true;

        public override void PageCmd_Execute(object parameter)
        {
            // The name is matched ignoring case, and Enum.Parse throws if it is not a member; only
            // OPEN and CLOSE have effects.
            switch ((mb_cross_page_cmd)Enum.Parse(typeof(mb_cross_page_cmd), (string)parameter, true))
            {
                case mb_cross_page_cmd.OPEN:
                    // A later OPEN finds tPage set and reuses the thread.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    // Overwrites the shared mode that another page may have set.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.CROSS;
                    ++newTaskID;
                    IsEnabled = true;
                    break;
                case mb_cross_page_cmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index == -1)
                return;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
hidDev.sendBuf.writeAddr, 1] = 5;
            // Byte 2 is 14 for this page; byte 3 is skipped.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 14;
            // The low byte of the speed goes in byte 4 and the high byte in byte 5: 256 gives 0
            // and 1.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.
Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)CrossSpeed;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.
Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(CrossSpeed >> 8);
            // This method does not write bytes 6 and 7; the flag sits in byte 8.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
            // Reads CrossColor for each channel, building a new brush from the same stored bytes
            // each time.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = CrossColor.Color.R;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = CrossColor.Color.G;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = CrossColor.Color.B;
            // Steps to the next row; 511 wraps to 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
sendBuf.writeAddr = (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr + 1) % 512;
        }
    }
}
