/*
 * Edits the horse lighting mode's speed, colour and custom-colour flag. These values live in the
 * shared NavigationViewModel.Instance.mixCircle.horse record, not in fields of this class, and
 * each setter that stores a change bumps the inherited newTaskID counter. Opening the page starts
 * the inherited page thread once, resumes it and selects HORSE as MC_Mode, while closing only
 * pauses it. PageThread_Proc packs mode, speed and colour into the next row of the active
 * connection's send ring and advances its write index.
 */
using Helpers;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Media;

namespace RenraDex.Keyboard.MOON65
{
    public class MC_HorseViewModel : ViewModelBase
    {
        #region --- NotifyProperty definitions ---

        /// <summary>
        /// Stays null until Instance is first read or assigned.
        /// </summary>
        private static MC_HorseViewModel instance = null;

        /// <summary>
        /// Builds the instance on first read; assigning null makes the next read create a fresh
        /// one.
        /// </summary>
        public static MC_HorseViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_HorseViewModel();
                }
                return instance;
            }

            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// newTaskID moves only when the value differs. The ushort cast keeps the low 16 bits, so
        /// 70000 is stored as 4464.
        /// </summary>
        public int HorseSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.horse.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.horse.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.horse.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// The getter builds a new opaque brush from the stored bytes on every read. The setter
        /// compares only R, G and B, so a brush that differs only in alpha changes nothing. A null
        /// brush throws NullReferenceException at value.Color.
        /// </summary>
        public SolidColorBrush HorseColor
        {
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.horse.r, NavigationViewModel.Instance.mixCircle.horse.g, NavigationViewModel.Instance.mixCircle.horse.b)); }
            set
            {
                if (
                        NavigationViewModel.Instance.mixCircle.horse.r != value.Color.R ||
                        NavigationViewModel.Instance.mixCircle.horse.g != value.Color.G ||
                        NavigationViewModel.Instance.mixCircle.horse.b != value.Color.B
                    )
                {
                    NavigationViewModel.Instance.mixCircle.horse.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.horse.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.horse.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Bumps newTaskID even when the same byte is written again.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.horse.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixCircle.horse.isCustomRGB = value;
                newTaskID++;
            }
        }
        #endregion

        #region --- Page Init ---
        /// <summary>
        /// Sends the OPEN name through PageCmd, so loading the page runs the same steps as an
        /// explicit open.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter) { PageCmd.Execute(mc_horse_page_cmd.OPEN.ToString()); }

        public override bool PageCmd_CanExecute(object parameter) { return true; }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a mc_horse_page_cmd member, matched ignoring
            // case. An unknown name makes Enum.Parse throw ArgumentException.
            switch ((mc_horse_page_cmd)Enum.Parse(typeof(mc_horse_page_cmd), (string)parameter, true))
            {
                case mc_horse_page_cmd.OPEN:
                    // tPage is null only before the first open, so later opens reuse the same
                    // thread.
                    if (tPage == null) PageThreadInit(30);      //如果子线程尚未初始化，首先初始化子线程
                    mre.Set();                                  //子线程假死恢复
                    // MC_Mode follows whichever page was opened last; CLOSE leaves it unchanged.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.HORSE; newTaskID++;
                    IsEnabled = true;
                    break;
                case mc_horse_page_cmd.CLOSE:
                    mre.Reset();                                //子线程假死开始
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Skips all writes while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills row writeAddr of the 2D send buffer. Bytes 2, 6 and 7 are not written and
                // keep whatever that row last held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.HORSE;

                // Speed is stored low byte first, so 300 goes out as 44 then 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)HorseSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(HorseSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = HorseColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = HorseColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = HorseColor.Color.B;

                // After row 511 the index wraps to 0, and the next record overwrites that row.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
