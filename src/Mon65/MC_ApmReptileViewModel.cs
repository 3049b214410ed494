/*
 * Keeps the speed, colour and custom-colour flag of one mix-circle effect in
 * NavigationViewModel.Instance.mixCircle.apm_reptile and packs them into a row of the connected
 * device's send buffer. OPEN starts the page thread once, selects APM_REPTILE as MC_Mode and bumps
 * newTaskID. CLOSE resets mre and disables the page. Every setter bumps newTaskID on a change.
 * PageThread_Proc reads the values back through the properties, so the packet always reflects the
 * shared state at the moment it is built.
 */
using System;
using System.Windows.Input;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.Mon65
{
    public class MC_ApmReptileViewModel : ViewModelBase
    {

        /// <summary>
        /// Built lazily on the first read. The setter can swap the instance or clear it so that a
        /// new one is built.
        /// </summary>
        private static MC_ApmReptileViewModel _Instance;
        public static MC_ApmReptileViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MC_ApmReptileViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Stored in apm_reptile.speed1 as UInt16, so values are truncated to 16 bits; for example,
        /// 65536 becomes 0. newTaskID moves only when the incoming value differs from the stored
        /// one.
        /// </summary>
        public int ApmReptileSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.apm_reptile.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Each read builds a new brush from the three stored bytes, with full alpha because
        /// FromRgb is used. The setter compares and copies only R, G and B, so a brush that differs
        /// only in alpha changes nothing and does not bump newTaskID.
        /// </summary>
        public System.Windows.Media.SolidColorBrush ApmReptileColor
        {
            get
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.apm_reptile.r, NavigationViewModel.Instance.mixCircle.apm_reptile.g, NavigationViewModel.Instance.mixCircle.apm_reptile.b));
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.r != value.Color.R || NavigationViewModel.Instance.mixCircle.apm_reptile.g != value.Color.G || NavigationViewModel.Instance.mixCircle.apm_reptile.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Unlike the speed and colour setters, this setter bumps newTaskID on every assignment,
        /// even when the same value is written again.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Loading the view runs OPEN, so the page starts sending as soon as it is shown.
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
            // Parsing ignores case. An unknown name, or a parameter that is not a string, throws
            // instead of being ignored.
            MC_ApmReptilePageCmd cmd = (MC_ApmReptilePageCmd)Enum.Parse(typeof(MC_ApmReptilePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_ApmReptilePageCmd.OPEN:
                    // The thread is created only once, while tPage is null. After that, OPEN and
                    // CLOSE only toggle mre with Set and Reset.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_REPTILE;
                    // OPEN bumps newTaskID even if no property changed, so selecting the mode
                    // counts as a change.
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_ApmReptilePageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // A conn_index of -1 skips the whole packet and leaves writeAddr unchanged.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Bytes 0 and 1 match the other mix-circle pages shown. Byte 2 is 10 here and is
                // the value that differs between them.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 10;
                // Little-endian speed: a speed of 513 (0x0201) puts 1 in byte 3 and 2 in byte 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)ApmReptileSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((ApmReptileSpeed) >> 8);
                // Bytes 5 and 6 are not written here and keep whatever that row already held. Byte
                // 7 is the flag, and bytes 8 to 10 are R, G and B.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB;
                // Each of these three reads builds a new brush from the stored bytes, so all three
                // components come from apm_reptile.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = ApmReptileColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = ApmReptileColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = ApmReptileColor.Color.B;


                // Advances to the next row, wrapping at 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
