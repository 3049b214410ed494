/*
 * Connects a settings page to the bump record in NavigationViewModel.Instance.mixCircle, reading
 * and writing the speed, colour and custom-colour byte there directly without keeping a copy.
 * Accepted edits increment newTaskID. OPEN makes sure a page thread exists, sets mre, selects BUMP
 * as MC_Mode and enables the page; CLOSE resets mre and disables it. PageThread_Proc serialises
 * the settings into the next send-buffer row of the current connection and advances the wrapping
 * row index.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenraDex.Keyboard.LT67
{
    public class MC_BumpViewModel : ViewModelBase
    {
        private static MC_BumpViewModel _instance;
        /// <summary>
        /// Created lazily on first get; assigning null lets the next get make a new one.
        /// </summary>
        public static MC_BumpViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MC_BumpViewModel();

                return _instance;
            }
            set { _instance = value; }
        }
        /// <summary>
        /// Int input is cast to UInt16, so 131072 stores 0. Unchanged values do not touch
        /// newTaskID.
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
                    NavigationViewModel.Instance.mixCircle.bump.speed1 = (UInt16)value;
                    ++newTaskID;
                }
            }
        }

        /// <summary>
        /// Each get allocates a new opaque brush from the stored bytes. The setter discards the
        /// incoming alpha, writes all three channels when any of them differs, and then bumps
        /// newTaskID once; a null brush throws.
        /// </summary>
        public SolidColorBrush BumpColor
        {
            get
            {
                SolidColorBrush s = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.bump.r,
                    NavigationViewModel.Instance.mixCircle.bump.g,
                    NavigationViewModel.Instance.mixCircle.bump.b));
                return s;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.bump.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.bump.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.bump.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.bump.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.bump.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.bump.b = value.Color.B;
                    ++newTaskID;
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.bump.isCustomRGB;
            }
            // Always bumps newTaskID, with no check for an unchanged byte.
            set
            {
                NavigationViewModel.Instance.mixCircle.bump.isCustomRGB = value;
                ++newTaskID;
            }
        }

        #region Func
        public override void LoadedCmd_Execute(object parameter)
        {
            // Routes the page's NaviEnum number, as a digit string, through PageCmd.
            PageCmd.Execute(((int)NaviEnum.MC_Bump).ToString());
        }

        //子界面指令
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Case is ignored and digit strings are accepted. A parsed value that is neither OPEN
            // nor CLOSE does nothing, while an unknown name throws ArgumentException.
            switch ((MC_BumpPageCmd)Enum.Parse(typeof(MC_BumpPageCmd), (string)parameter, true))
            {
                case MC_BumpPageCmd.OPEN:
                    {
                        // Only the first OPEN creates the thread, since tPage is never reset.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();

                        // Marks BUMP as the active mode and bumps newTaskID for that change.
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BUMP;
                        ++newTaskID;

                        IsEnabled = true;
                    }
                    break;
                case MC_BumpPageCmd.CLOSE:
                    {
                        // The thread and the settings are kept; only mre and IsEnabled change.
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
            }
        }
        #endregion Func

        #region Others
        public override void PageThread_Proc()
        {
            // Nothing is queued while conn_index is -1. The filled row sets bytes 0, 1, 3, 4, 5
            // and 8 to 11, but not 2, 6 or 7.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)11;

                // Speed is stored low byte first, so 4660 (0x1234) writes 0x34 and then 0x12.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BumpSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BumpSpeed >> 8);

                // Byte 8 is the raw flag. Bytes 9 to 11 each rebuild BumpColor to read one
                // channel.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BumpColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BumpColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BumpColor.Color.B;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                // The modulo caps writeAddr at 511; incrementing from 511 returns it to row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion Others
    }
}
