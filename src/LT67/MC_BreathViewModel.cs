/*
 * Drives a settings page whose properties are thin wrappers over the breath record of
 * NavigationViewModel.Instance.mixCircle. Nothing is cached, so each read returns the shared
 * value. Edits that change the record increment newTaskID from ViewModelBase. Opening the page
 * launches the page thread if it is missing, sets mre, sets MC_Mode to BREATH and enables the
 * page; closing resets mre and disables it. PageThread_Proc copies the speed, flag and colour into
 * one send-buffer row for the active connection.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenraDex.Keyboard.LT67
{
    public class MC_BreathViewModel : ViewModelBase
    {
        private static MC_BreathViewModel _instance;
        /// <summary>
        /// Built on first access. The setter can replace it, or reset it to null so the next get
        /// rebuilds it.
        /// </summary>
        public static MC_BreathViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MC_BreathViewModel();

                return _instance;
            }
            set { _instance = value; }
        }
        /// <summary>
        /// The UInt16 cast wraps out-of-range input; for example, -2 becomes 65534. Equal values
        /// skip the newTaskID bump.
        /// </summary>
        public int BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.breath.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.breath.speed1 = (UInt16)value;
                    ++newTaskID;
                }
            }
        }

        /// <summary>
        /// Each get creates a fresh SolidColorBrush, with alpha fixed at 255 by Color.FromRgb.
        /// Setting copies R, G and B only and adds one newTaskID step for any channel change; null
        /// throws.
        /// </summary>
        public SolidColorBrush BreathColor
        {
            get
            {
                SolidColorBrush s = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.breath.r,
                    NavigationViewModel.Instance.mixCircle.breath.g,
                    NavigationViewModel.Instance.mixCircle.breath.b));
                return s;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.breath.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.breath.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.breath.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.breath.b = value.Color.B;
                    ++newTaskID;
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.breath.isCustomRGB;
            }
            // Stored as given, and counted in newTaskID even when unchanged.
            set
            {
                NavigationViewModel.Instance.mixCircle.breath.isCustomRGB = value;
                ++newTaskID;
            }
        }

        #region Func
        public override void LoadedCmd_Execute(object parameter)
        {
            // The command parameter here is the numeric NaviEnum value rendered as text.
            PageCmd.Execute(((int)NaviEnum.MC_Breath).ToString());
        }

        //子界面指令
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse with ignoreCase set to true accepts any casing of OPEN or CLOSE, and
            // numeric text as well. An unmatched value skips both cases, and a name not in the
            // enum throws ArgumentException.
            switch ((MC_BreathPageCmd)Enum.Parse(typeof(MC_BreathPageCmd), (string)parameter, true))
            {
                case MC_BreathPageCmd.OPEN:
                    {
                        // The thread is created once. tPage persists through CLOSE, so reopening
                        // reuses it.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();

                        // Records BREATH as the active mode on the shared model.
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BREATH;
                        ++newTaskID;

                        IsEnabled = true;
                    }
                    break;
                case MC_BreathPageCmd.CLOSE:
                    {
                        // Nothing is torn down, so a later OPEN resumes with the same thread and
                        // settings.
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
            // A conn_index of -1 skips the write entirely. Otherwise this fills the row at
            // writeAddr in the send buffer of fastConnList[conn_index], leaving bytes 2, 6 and 7
            // unset here.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)3;

                // Low byte, then high byte: a speed of 258 (0x0102) gives 0x02 and then 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BreathSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BreathSpeed >> 8);

                // The colour getter runs once per channel, building a new brush each time.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                // Wraps the row index: 511 + 1 = 512, and 512 % 512 = 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion Others
    }
}
