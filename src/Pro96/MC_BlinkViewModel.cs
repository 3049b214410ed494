/*
 * Holds the speed, colour and custom-colour flag of the BLINK mixed-circle mode and, while the
 * page is open, writes them into a row of the connected device's send buffer. The values are
 * stored in NavigationViewModel.Instance.mixCircle.blink, so they are shared rather than kept
 * here. Each property change bumps newTaskID. OPEN starts the page thread once, sets mre, selects
 * BLINK as MC_Mode and enables the page; CLOSE resets mre and disables it. PageThread_Proc copies
 * speed, flag and colour into one row and moves the ring index on.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.Pro96
{
    public class MC_BlinkViewModel : ViewModelBase
    {
        static MC_BlinkViewModel vm;
        /// <summary>
        /// Created the first time Instance is read; a later assignment replaces it, and null forces
        /// a rebuild on the next read.
        /// </summary>
        public static MC_BlinkViewModel Instance
        {
            get
            {
                if (vm == null)
                {
                    vm = new MC_BlinkViewModel();
                }
                return vm;
            }
            set => vm = value;
        }

        public int BlinkSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.blink.speed1;
            set
            {
                // Equal values leave newTaskID untouched. The ushort cast wraps out-of-range
                // input: 70000 becomes 4464.
                if (NavigationViewModel.Instance.mixCircle.blink.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.blink.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush BlinkColor
        {
            get
            {
                // Every read returns a new opaque brush built from the three stored bytes, so
                // changing that brush does not change the stored colour.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.blink.r, NavigationViewModel.Instance.mixCircle.blink.g, NavigationViewModel.Instance.mixCircle.blink.b));
            }
            set
            {
                // Alpha is neither compared nor stored. Passing a null brush throws when
                // value.Color is read.
                if (NavigationViewModel.Instance.mixCircle.blink.r != value.Color.R || NavigationViewModel.Instance.mixCircle.blink.g != value.Color.G || NavigationViewModel.Instance.mixCircle.blink.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.blink.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.blink.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.blink.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        public Byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixCircle.blink.isCustomRGB;
            set
            {
                // No equality check here: every assignment bumps newTaskID, even with the same
                // byte.
                NavigationViewModel.Instance.mixCircle.blink.isCustomRGB = value;
                newTaskID++;
            }
        }
        #region Cmd
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("open");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Matching ignores case, so the lower-case "open" from LoadedCmd_Execute selects OPEN.
            // An unknown name throws.
            MC_BlinkPageCmd cmd = (MC_BlinkPageCmd)System.Enum.Parse(typeof(MC_BlinkPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_BlinkPageCmd.OPEN:
                    {
                        if (tPage == null)
                        {
                            // Runs only while tPage is null, so only the first OPEN creates the
                            // page thread.
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BLINK;
                        newTaskID++;

                        this.IsEnabled = true;
                    }
                    break;
                case MC_BlinkPageCmd.CLOSE:
                    {
                        // CLOSE changes only mre and IsEnabled; tPage is left in place.
                        mre.Reset();
                        this.IsEnabled = false;
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion
        public override void PageThread_Proc()
        {
            // Skipped entirely while conn_index is -1, when no device is selected.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x08;
                // Little-endian split. For example, 256 (0x0100) gives 0x00 in column 4 and 0x01
                // in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.BlinkSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.BlinkSpeed >> 8);
                // Column 8 holds the flag and columns 9 to 11 hold R, G and B. Each BlinkColor
                // read builds a new brush from the stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The index stays within 0 to 511 and wraps to 0 after 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}
