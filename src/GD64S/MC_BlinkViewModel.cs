/*
 * Singleton view model for a lighting-mode page whose speed, RGB colour and custom-colour flag are
 * kept in NavigationViewModel.Instance.mixCircle.blink. Opening the page starts the page thread
 * once, sets mre, makes BLINK the current MC_Mode and bumps newTaskID. Property edits bump
 * newTaskID as well. PageThread_Proc packs speed, flag and colour into the next row of the
 * connection's send ring, which wraps after 512 rows.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.GD64S
{
    public class MC_BlinkViewModel : Helpers.ViewModelBase
    {
        private static MC_BlinkViewModel mC_BlinkViewModel;
        /// <summary>
        /// The instance is created on the first read and can be replaced through the setter.
        /// </summary>
        public static MC_BlinkViewModel Instance
        {
            get
            {
                if (mC_BlinkViewModel == null)
                {
                    mC_BlinkViewModel = new MC_BlinkViewModel();
                }
                return mC_BlinkViewModel;
            }
            set
            {
                mC_BlinkViewModel = value;
            }
        }
        public int BlinkSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.blink.speed1;
            }
            set
            {
                // The int input is compared before the cast to UInt16. An out-of-range value such
                // as 65540 is stored as 4 and still counts as a change.
                if (NavigationViewModel.Instance.mixCircle.blink.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.blink.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush BlinkColor
        {
            get
            {
                // Every read returns a new brush built from the stored bytes, so mutating a
                // returned brush does not update the blink colour.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.blink.r, NavigationViewModel.Instance.mixCircle.blink.g, NavigationViewModel.Instance.mixCircle.blink.b));
            }
            set
            {
                // Only the three colour channels are compared and stored, so alpha is ignored. A
                // brush differing only in alpha leaves everything unchanged. A null value throws
                // on value.Color.
                if (NavigationViewModel.Instance.mixCircle.blink.r != value.Color.R || NavigationViewModel.Instance.mixCircle.blink.g != value.Color.G || NavigationViewModel.Instance.mixCircle.blink.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.blink.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.blink.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.blink.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.blink.isCustomRGB;
            }
            set
            {
                // This setter bumps newTaskID on every write, even when the flag is unchanged.
                NavigationViewModel.Instance.mixCircle.blink.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading is turned into PageCmd "OPEN" so both paths share one branch.
            PageCmd.Execute((object)Enum.GetName(typeof(MC_BlinkPageCmd), MC_BlinkPageCmd.OPEN));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case. Non-string parameters throw InvalidCastException and unknown
            // names throw ArgumentException. Other parsed values are ignored.
            switch ((MC_BlinkPageCmd)System.Enum.Parse(typeof(MC_BlinkPageCmd), (string)parameter, true))
            {
                case MC_BlinkPageCmd.OPEN:
                    {
                        // Only the first OPEN creates the page thread; later ones only set mre
                        // again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BLINK;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MC_BlinkPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
            }
        }
        /// <summary>
        /// Does nothing while conn_index is -1. Otherwise it fills bytes 0, 1, 3, 4, 5 and 8 to 11
        /// of the row at writeAddr, leaving bytes 2, 6 and 7 as they were. It then moves writeAddr
        /// on modulo 512.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // Byte 3 is 8 on this page; the other mode pages here use 1, 2 or 9.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 8;
                // The speed is stored low byte first. For example, 513 (0x0201) gives byte 4 = 1
                // and byte 5 = 2.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BlinkSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // BlinkColor is read once per channel, and each read builds a fresh brush from the
                // stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
