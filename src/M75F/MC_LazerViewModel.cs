/*
 * Binds the lazer effect's speed, colour and custom-colour flag to the shared
 * NavigationViewModel.Instance.mixCircle.lazer record, and packs those values into the active
 * device's send buffer. The property setters write straight into that shared record and bump
 * newTaskID when something changes. OPEN calls PageThreadInit once, sets mre, switches
 * NavigationViewModel's MC_Mode to LAZER and enables the page; CLOSE only resets mre and disables
 * it. PageThread_Proc reads the same properties back and fills one row of a 512-row ring.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.M75F
{
    public class MC_LazerViewModel : ViewModelBase
    {
        private static MC_LazerViewModel _instance = null;
        /// <summary>
        /// Creates the view model lazily on the first read. The setter can swap or clear it, and
        /// after a null is set the next read builds a fresh instance.
        /// </summary>
        public static MC_LazerViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_LazerViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        public int LazerSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.lazer.speed1;
            }
            set
            {
                // newTaskID is bumped only when the stored speed really differs, so setting the
                // same value again changes nothing.
                if (NavigationViewModel.Instance.mixCircle.lazer.speed1 != value)
                {
                    // The ushort cast keeps only the low 16 bits. For example, 70000 is stored as
                    // 4464, while values from 0 to 65535 pass through unchanged.
                    NavigationViewModel.Instance.mixCircle.lazer.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush LazerColor
        {
            get
            {
                // Every read builds a new brush from the shared r, g and b bytes. Changing the
                // returned brush therefore never reaches mixCircle; only assigning through the
                // setter does.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.lazer.r, NavigationViewModel.Instance.mixCircle.lazer.g, NavigationViewModel.Instance.mixCircle.lazer.b));
            }
            set
            {
                // The check compares all three channels, so newTaskID moves once per real colour
                // change. A null value throws on value.Color before any byte is written.
                if (NavigationViewModel.Instance.mixCircle.lazer.r != value.Color.R || NavigationViewModel.Instance.mixCircle.lazer.g != value.Color.G || NavigationViewModel.Instance.mixCircle.lazer.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.lazer.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.lazer.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.lazer.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        // IsCustomRGB 用户自定义编辑
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.lazer.isCustomRGB;
            }
            set
            {
                // Unlike speed and colour, this setter bumps newTaskID even when the same flag is
                // written again.
                NavigationViewModel.Instance.mixCircle.lazer.isCustomRGB = value;
                newTaskID++;
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // The page load goes through PageCmd with a string from StringResources.Decoder. That
            // string must name a MC_LazerPageCmd member, or Enum.Parse throws.
            PageCmd.Execute(StringResources.Decoder.GetString(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case. A parameter that is not a string throws
            // InvalidCastException, and a name that is not in the enum throws ArgumentException.
            switch ((MC_LazerPageCmd)Enum.Parse(typeof(MC_LazerPageCmd), (string)parameter, true))
            {
                case MC_LazerPageCmd.OPEN:
                    // CLOSE does not clear tPage, so PageThreadInit runs only on the first OPEN.
                    // Later OPENs only set mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // Each OPEN, including a repeated one, sets MC_Mode to LAZER and bumps
                    // newTaskID.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.LAZER;
                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MC_LazerPageCmd.CLOSE:
                    // CLOSE leaves MC_Mode and tPage untouched and only resets mre and IsEnabled.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // When conn_index is -1, nothing is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Each call fills row writeAddr of the two-dimensional data array. Offsets 0, 1
                // and 3 get fixed bytes, and the byte at offset 3 is the one that differs between
                // these mixCircle view models (12 here).
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)12;
                // The speed is written low byte first across offsets 4 and 5. For example, 300
                // gives 44 at offset 4 and 1 at offset 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)LazerSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(LazerSpeed >> 8);
                // Offsets 8 to 11 carry the custom flag and then R, G and B. Each LazerColor read
                // builds a new brush from the current shared bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = LazerColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = LazerColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = LazerColor.Color.B;
                // Incrementing and then taking the value modulo 512 keeps writeAddr between 0 and
                // 511. From 511 it reaches 512 and wraps to 0, so the next call writes over row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
