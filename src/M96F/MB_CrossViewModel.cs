/*
 * Backs a page that edits the cross settings in NavigationViewModel.Instance.mixButtom.cross and
 * queues them for the connected device. The properties read and write those shared fields with no
 * local copy, and changes increment newTaskID. OPEN starts the page thread the first time, signals
 * mre, sets MB_Mode to MB_MODE_CMD.CROSS and enables the page. CLOSE resets mre and disables it,
 * and CrossColor then ignores assignments. PageThread_Proc serialises speed, the custom-RGB flag
 * and the colour into the next slot of the active connection's 512-slot send ring.
 */
using System;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.M96F
{
    public class MB_CrossViewModel : ViewModelBase
    {
        private static MB_CrossViewModel _instance;
        /// <summary>
        /// Lazily created singleton; the setter can replace it.
        /// </summary>
        public static MB_CrossViewModel Instance
        {
            get
            {
                if (_instance == null) _instance = new MB_CrossViewModel();
                return _instance;
            }
            set { _instance = value; }
        }


        /// <summary>
        /// Held as a UInt16 in the shared cross settings. Equal values are ignored, and only a real
        /// change bumps newTaskID.
        /// </summary>
        public int CrossSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.cross.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.cross.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.cross.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Returns a newly built brush on each read, taken from the stored channels.
        /// </summary>
        public System.Windows.Media.SolidColorBrush CrossColor
        {
            get
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(
                    NavigationViewModel.Instance.mixButtom.cross.r,
                    NavigationViewModel.Instance.mixButtom.cross.g,
                    NavigationViewModel.Instance.mixButtom.cross.b
                ));
            }
            set
            {
                // Only stored while enabled, that is after OPEN and before CLOSE.
                if (IsEnabled)
                {
                    // Bumps newTaskID once per actual colour change, not for repeats.
                    if ((NavigationViewModel.Instance.mixButtom.cross.r != value.Color.R)
                        || (NavigationViewModel.Instance.mixButtom.cross.g != value.Color.G)
                        || (NavigationViewModel.Instance.mixButtom.cross.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.cross.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.cross.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.cross.b = value.Color.B;
                        newTaskID++;
                    }

                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.cross.isCustomRGB;
            }
            // Every write bumps newTaskID, changed or not.
            set
            {
                NavigationViewModel.Instance.mixButtom.cross.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Loading goes through PageCmd with "OPEN" so both paths match.
        /// </summary>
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
            // Case-insensitive parse; a name outside MB_CrossPageCmd makes Enum.Parse throw.
            switch ((MB_CrossPageCmd)Enum.Parse(typeof(MB_CrossPageCmd), (string)parameter, true))
            {
                case MB_CrossPageCmd.OPEN:
                    {
                        // First OPEN builds the thread; later OPENs reuse it.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();

                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.CROSS;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                // Resets mre and turns IsEnabled off, so colour edits are dropped.
                case MB_CrossPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }


        public override void PageThread_Proc()
        {
            // Without an active connection (conn_index -1) no slot is written.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)5;
                // Byte 3 and bytes 6 and 7 are left as they are in this slot.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)14;
                // Speed is split low byte first: 256 (0x0100) gives 0 in byte 4 and 1 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)CrossSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(CrossSpeed >> 8);
                // Bytes 8 to 11: custom-RGB flag, then R, G and B.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = CrossColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = CrossColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = CrossColor.Color.B;
                // Next slot, wrapping from 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}
