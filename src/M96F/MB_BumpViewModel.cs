/*
 * Backs a page that edits the bump settings in NavigationViewModel.Instance.mixButtom.bump and
 * pushes them to the device through the connection's send ring. Each property is a direct view
 * onto those shared fields, and changes increment newTaskID. The "OPEN" command creates the page
 * thread once, signals mre, sets MB_Mode to MB_MODE_CMD.BUMP and enables the page. "CLOSE" resets
 * mre and disables it, so later colour edits are dropped. PageThread_Proc fills one ring slot with
 * speed, the custom-RGB flag and the colour, then steps writeAddr.
 */
using System;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.M96F
{
    public class MB_BumpViewModel : ViewModelBase
    {
        private static MB_BumpViewModel _instance;
        /// <summary>
        /// Built on the first read and reused afterwards; assignable through the setter.
        /// </summary>
        public static MB_BumpViewModel Instance
        {
            get
            {
                if (_instance == null) _instance = new MB_BumpViewModel();
                return _instance;
            }
            set { _instance = value; }
        }


        /// <summary>
        /// Backed by a UInt16 in the shared bump settings; newTaskID changes only when the stored
        /// value changes.
        /// </summary>
        public int BumpSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.bump.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.bump.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.bump.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Getter allocates a new brush from r, g and b on every read.
        /// </summary>
        public System.Windows.Media.SolidColorBrush BumpColor
        {
            get
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(
                    NavigationViewModel.Instance.mixButtom.bump.r,
                    NavigationViewModel.Instance.mixButtom.bump.g,
                    NavigationViewModel.Instance.mixButtom.bump.b
                ));
            }
            set
            {
                // Outside OPEN to CLOSE, IsEnabled is false and the incoming colour is ignored.
                if (IsEnabled)
                {
                    // An identical colour leaves the fields and newTaskID untouched.
                    if ((NavigationViewModel.Instance.mixButtom.bump.r != value.Color.R)
                        || (NavigationViewModel.Instance.mixButtom.bump.g != value.Color.G)
                        || (NavigationViewModel.Instance.mixButtom.bump.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.bump.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.bump.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.bump.b = value.Color.B;
                        newTaskID++;
                    }

                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.bump.isCustomRGB;
            }
            // No equality check here: each assignment bumps newTaskID.
            set
            {
                NavigationViewModel.Instance.mixButtom.bump.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Loading issues "OPEN" through PageCmd, the same route as an explicit open.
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
            // Case-insensitive parse; unknown command names make Enum.Parse throw.
            switch ((MB_BumpPageCmd)Enum.Parse(typeof(MB_BumpPageCmd), (string)parameter, true))
            {
                case MB_BumpPageCmd.OPEN:
                    {
                        // The thread is created once; repeat OPENs only signal mre.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();

                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BUMP;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                // Pairs with the Set in OPEN and disables colour edits.
                case MB_BumpPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }


        public override void PageThread_Proc()
        {
            // Skipped entirely while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)5;
                // Byte 3 and bytes 6 and 7 are not written by this method.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)15;
                // Little-endian speed: 1000 (0x03E8) yields 232 in byte 4 and 3 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BumpSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BumpSpeed >> 8);
                // Bytes 8 to 11 carry the custom-RGB flag, then R, G and B.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BumpColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BumpColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BumpColor.Color.B;
                // Slot index wraps at 512, from 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}
