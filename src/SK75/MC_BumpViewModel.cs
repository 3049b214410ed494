/*
 * Edits the bump mode's speed, color and custom-RGB flag, which are held in the shared
 * NavigationViewModel.Instance.mixCircle.bump. While the page is open, it queues them into the
 * active device's send ring. All setters write straight into that shared structure and increment
 * newTaskID. OPEN creates the page thread if none exists, sets mre and switches MC_Mode to BUMP;
 * CLOSE resets mre and clears IsEnabled. PageThread_Proc turns the current property values into
 * one row of sendBuf.data per call.
 */
using RenraDex.Helpers;
using RenraDex.Properties;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK75
{
    public class MC_BumpViewModel : ViewModelBase
    {
        /// <summary>
        /// Built on the first read of Instance; assigning null makes the next read create a new
        /// instance.
        /// </summary>
        private static MC_BumpViewModel instance;
        public static MC_BumpViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_BumpViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Stored as the ushort speed1: the cast keeps only the low 16 bits, so 70000 becomes 4464.
        /// newTaskID increments only when the stored value changes.
        /// </summary>
        public int BumpSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.bump.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.bump.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.bump.speed1 = (ushort)value;
                    newTaskID++;
                }

            }
        }
        /// <summary>
        /// Every read returns a new, fully opaque brush made from the stored r, g and b.
        /// </summary>
        public SolidColorBrush BumpColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.bump.r, NavigationViewModel.Instance.mixCircle.bump.g, NavigationViewModel.Instance.mixCircle.bump.b));
            }
            set
            {
                // The comparison covers only R, G and B, so a change to alpha alone is not
                // recorded. Passing null throws NullReferenceException.
                if ((NavigationViewModel.Instance.mixCircle.bump.r != value.Color.R) ||
                    (NavigationViewModel.Instance.mixCircle.bump.g != value.Color.G) ||
                    (NavigationViewModel.Instance.mixCircle.bump.b != value.Color.B)
                    )
                {
                    NavigationViewModel.Instance.mixCircle.bump.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.bump.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.bump.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// newTaskID increments on every write, including a write of the same byte.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.bump.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixCircle.bump.isCustomRGB = value;
                newTaskID++;
            }
        }
        /// <summary>
        /// Executes PageCmd with a string obtained by key; it must name an MC_BumpPageCmd member,
        /// or Enum.Parse throws.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(ObfuscatedStrings.Get(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A non-string parameter throws InvalidCastException, and an
            // unrecognized name throws ArgumentException.
            switch ((MC_BumpPageCmd)Enum.Parse(typeof(MC_BumpPageCmd), (string)parameter, true))
            {
                case MC_BumpPageCmd.OPEN:
                    // The page thread is created once, while tPage is still null; later OPENs
                    // reuse it and only set mre.
                    if (this.tPage == null)
                    {
                        this.PageThreadInit(30);
                    }
                    this.mre.Set();
                    // Sets the mode on the shared NavigationViewModel, so it replaces whatever
                    // another page selected.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BUMP;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_BumpPageCmd.CLOSE:
                    this.mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With conn_index at -1 no connection is active; the row is not written and writeAddr
            // does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                // Index 3 is 0x0B for this page; it is the only fixed header byte that varies
                // between these mode pages.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x0B;
                // Low byte first: speed 258 (0x0102) gives 0x02 at index 4 and 0x01 at index 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BumpSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BumpSpeed >> 8);
                // Bytes 8 to 11 carry the flag and the color. Each BumpColor read constructs a
                // separate brush from the same stored channels.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BumpColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BumpColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BumpColor.Color.B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // writeAddr wraps within 512 rows: 511 steps to 512, and the modulo turns that
                // into 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
