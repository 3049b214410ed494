/*
 * Holds the speed, colour and custom-colour flag for the APM_REPTILE mixed-circle mode and, while
 * its page is open, writes them into a row of the connected device's send buffer. All three values
 * are stored in NavigationViewModel.Instance.mixCircle.apm_reptile. The properties only read and
 * write that shared structure and bump newTaskID. OPEN starts the page thread once, sets mre,
 * selects the mode and enables the page; CLOSE resets mre and disables it. PageThread_Proc copies
 * the current values into one row and moves the ring index on by one.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.Pro96
{
    public class MC_ApmReptileViewModel : ViewModelBase
    {
        static MC_ApmReptileViewModel vm;
        /// <summary>
        /// Lazily created on first read. Assigning through the setter swaps the shared instance;
        /// assigning null makes the next read build a new one.
        /// </summary>
        public static MC_ApmReptileViewModel Instance
        {
            get
            {
                if (vm == null)
                {
                    vm = new MC_ApmReptileViewModel();
                }
                return vm;
            }
            set => vm = value;
        }

        public int ApmReptileSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.apm_reptile.speed1;
            set
            {
                // newTaskID moves only on a real change. Values outside 0 to 65535 wrap in the
                // ushort cast; for example, 65536 is stored as 0.
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush ApmReptileColor
        {
            get
            {
                // A new brush is built from the stored channels on every read. It is always
                // opaque, because FromRgb sets alpha to 255, and editing the returned brush
                // changes nothing stored.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.apm_reptile.r, NavigationViewModel.Instance.mixCircle.apm_reptile.g, NavigationViewModel.Instance.mixCircle.apm_reptile.b));
            }
            set
            {
                // Only R, G and B are compared and stored, so the alpha of the incoming brush is
                // dropped. A null brush throws when value.Color is read.
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.r != value.Color.R || NavigationViewModel.Instance.mixCircle.apm_reptile.g != value.Color.G || NavigationViewModel.Instance.mixCircle.apm_reptile.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        public Byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB;
            set
            {
                // Unlike speed and colour, this setter bumps newTaskID on every assignment, even
                // when the flag keeps its value.
                NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB = value;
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
            // Case is ignored, so "open" and "OPEN" both match. Unknown text throws, and a
            // non-string parameter fails the cast.
            MC_ApmReptilePageCmd cmd = (MC_ApmReptilePageCmd)System.Enum.Parse(typeof(MC_ApmReptilePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_ApmReptilePageCmd.OPEN:
                    {
                        if (tPage == null)
                        {
                            // PageThreadInit is called only while tPage is null, so later OPEN
                            // commands reuse the existing thread.
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_REPTILE;
                        newTaskID++;

                        this.IsEnabled = true;
                    }
                    break;
                case MC_ApmReptilePageCmd.CLOSE:
                    {
                        // CLOSE leaves tPage as it is; only mre and IsEnabled change.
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
            // With conn_index at -1 there is no device to queue for, and the row is skipped.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x09;
                // The speed is split low byte first. For example, 1000 (0x03E8) gives 0xE8 in
                // column 4 and 0x03 in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.ApmReptileSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.ApmReptileSpeed >> 8);
                // Column 8 takes the flag byte and columns 9 to 11 take the colour. Each
                // ApmReptileColor read builds a fresh brush from the same stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = ApmReptileColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = ApmReptileColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = ApmReptileColor.Color.B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The index wraps at 512: row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
