/*
 * Keeps the settings for the APM_REPTILE lighting mode and turns them into fixed-layout records
 * queued on the active HID connection. Speed, colour and the custom-RGB flag read and write
 * straight through to NavigationViewModel.Instance.mixCircle.apm_reptile, so this view model holds
 * no copy of its own, and each applied change increments newTaskID. Loading the page runs OPEN,
 * which creates the page thread on first use, calls mre.Set, sets MC_Mode to APM_REPTILE and
 * enables the page. CLOSE calls mre.Reset and disables it. PageThread_Proc writes the current
 * values into the next send-buffer row.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.MC65
{
    public class MC_ApmReptileViewModel : ViewModelBase
    {
        private static MC_ApmReptileViewModel _instance;
        /// <summary>
        /// Builds one instance on the first read and returns it until the setter replaces it;
        /// assigning null makes the next read build a fresh one.
        /// </summary>
        public static MC_ApmReptileViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_ApmReptileViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        /// <summary>
        /// Exposed as int but stored as UInt16, so only the low 16 bits survive: 65537 is stored as
        /// 1. Writing the value already stored leaves newTaskID alone.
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
        public SolidColorBrush ApmReptileColor
        {
            get
            {
                // Each read builds a new brush from the three stored bytes with full opacity, so
                // changing the returned brush never changes the stored colour.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.apm_reptile.r, NavigationViewModel.Instance.mixCircle.apm_reptile.g, NavigationViewModel.Instance.mixCircle.apm_reptile.b));
            }
            set
            {
                // Only R, G and B are compared and stored, and alpha is ignored, so a colour that
                // differs only in opacity counts as unchanged. A null brush throws here before any
                // field is touched.
                if ((NavigationViewModel.Instance.mixCircle.apm_reptile.r != value.Color.R) || (NavigationViewModel.Instance.mixCircle.apm_reptile.g != value.Color.G) || (NavigationViewModel.Instance.mixCircle.apm_reptile.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB;
            }
            set
            {
                // Unlike speed and colour, this setter increments newTaskID even when the same
                // value is written again.
                NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB = value;
                newTaskID++;
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Goes through PageCmd with the enum name as a string, so loading the page takes the
            // same path as an explicit OPEN.
            PageCmd.Execute(MC_ApmReptilePageCmd.OPEN.ToString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" also matches. A string that names no member throws,
            // and a non-string parameter fails the cast.
            switch ((MC_ApmReptilePageCmd)Enum.Parse(typeof(MC_ApmReptilePageCmd), (string)parameter, true))
            {
                case MC_ApmReptilePageCmd.OPEN:
                    // The page thread is created only once; later OPEN commands reuse it and only
                    // call mre.Set again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // The shared MC_Mode holds APM_REPTILE until another page's OPEN replaces it.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_REPTILE;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_ApmReptilePageCmd.CLOSE:
                    // CLOSE leaves tPage and MC_Mode as they are; only mre and IsEnabled change.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // When conn_index is -1, nothing is written and writeAddr stays where it is.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills row writeAddr of the send buffer: byte 0 the header, byte 1 a fixed 0x0B,
                // byte 3 the mode, bytes 4–5 the speed, byte 8 the custom-RGB flag and bytes 9–11
                // the colour. Bytes 2, 6 and 7 are not written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.APM_REPTILE;
                // Speed goes low byte first: 300 (0x012C) puts 0x2C in byte 4 and 0x01 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)ApmReptileSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(ApmReptileSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = ApmReptileColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = ApmReptileColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = ApmReptileColor.Color.B;
                // Incrementing and then taking the remainder keeps writeAddr within 0..511 once it
                // is in range, so after row 511 the next record goes to row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
