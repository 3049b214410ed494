/*
 * Backs a page that edits the breath settings in NavigationViewModel.Instance.mixButtom.breath and
 * queues them to the connected device. The properties read and write those shared fields directly,
 * and changes bump newTaskID. OPEN builds the page thread on first use, signals mre, sets MB_Mode
 * to MB_MODE_CMD.BREATH and enables the page. CLOSE resets mre and disables it, after which
 * BreathColor ignores new values. PageThread_Proc writes speed, the custom-RGB flag and the colour
 * into one slot of the active connection's send ring and advances it.
 */
using System;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.M96F
{
    public class MB_BreathViewModel : ViewModelBase
    {
        private static MB_BreathViewModel _instance;
        /// <summary>
        /// Lazily created on the first read; the setter replaces the shared instance.
        /// </summary>
        public static MB_BreathViewModel Instance
        {
            get
            {
                if (_instance == null) _instance = new MB_BreathViewModel();
                return _instance;
            }
            set { _instance = value; }
        }


        /// <summary>
        /// Stored as a UInt16 in the shared breath settings. newTaskID is bumped only when the new
        /// value differs.
        /// </summary>
        public int BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.breath.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.breath.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Each read returns a new brush built from the stored channels.
        /// </summary>
        public System.Windows.Media.SolidColorBrush BreathColor
        {
            get
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(
                    NavigationViewModel.Instance.mixButtom.breath.r,
                    NavigationViewModel.Instance.mixButtom.breath.g,
                    NavigationViewModel.Instance.mixButtom.breath.b
                ));
            }
            set
            {
                // New colours are accepted only while the page is enabled, between OPEN and CLOSE.
                if (IsEnabled)
                {
                    // Only a change in at least one of R, G or B updates the fields and bumps
                    // newTaskID.
                    if ((NavigationViewModel.Instance.mixButtom.breath.r != value.Color.R)
                        || (NavigationViewModel.Instance.mixButtom.breath.g != value.Color.G)
                        || (NavigationViewModel.Instance.mixButtom.breath.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.breath.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.breath.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.breath.b = value.Color.B;
                        newTaskID++;
                    }

                }
            }
        }


        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.breath.isCustomRGB;
            }
            // Bumps newTaskID on every write, even for an unchanged value.
            set
            {
                NavigationViewModel.Instance.mixButtom.breath.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Uses the PageCmd command so loading follows the same path as "OPEN".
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
            // Case-insensitive parse; names not in MB_BreathPageCmd make Enum.Parse throw.
            switch ((MB_BreathPageCmd )Enum.Parse(typeof(MB_BreathPageCmd), (string)parameter, true))
            {
                case MB_BreathPageCmd.OPEN:
                    {
                        // Only the first OPEN creates the thread; later ones reuse it.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();

                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BREATH;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                // Resets mre and disables the page, so colour edits stop being stored.
                case MB_BreathPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }


        public override void PageThread_Proc()
        {
            // No report is queued without an active connection (conn_index -1).
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)5;
                // Byte 3 is not written here, and neither are bytes 6 and 7.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)3;
                // Low byte in byte 4 and high byte in byte 5, e.g. 520 (0x0208) gives 8 and 2.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BreathSpeed >> 8);
                // Bytes 8 to 11 hold the custom-RGB flag followed by R, G and B.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;
                // Advance and wrap at 512, so slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}
