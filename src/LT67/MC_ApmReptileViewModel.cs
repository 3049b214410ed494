/*
 * Binds a settings page's speed, colour and custom-colour flag directly to the apm_reptile record
 * in NavigationViewModel.Instance.mixCircle, keeping no copy of those values. Edits that are
 * accepted bump the inherited newTaskID counter. OPEN starts the page thread once, sets mre, sets
 * MC_Mode to APM_REPTILE and enables the page; CLOSE resets mre and disables it. PageThread_Proc
 * packs the current settings into one row of the connected device's send buffer and steps that
 * buffer's 512-slot write index.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenraDex.Keyboard.LT67
{
    public class MC_ApmReptileViewModel : ViewModelBase
    {
        private static MC_ApmReptileViewModel _instance;
        /// <summary>
        /// The first get creates the instance; assigning null through the setter makes the next get
        /// build a new one.
        /// </summary>
        public static MC_ApmReptileViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MC_ApmReptileViewModel();

                return _instance;
            }
            set { _instance = value; }
        }
        /// <summary>
        /// The setter casts to UInt16, so values outside 0 to 65535 wrap (65536 stores 0), and it
        /// bumps newTaskID only when the stored value differs.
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
                    ++newTaskID;
                }
            }
        }

        /// <summary>
        /// Each get builds a new brush via Color.FromRgb, so alpha is always 255. The setter keeps
        /// only R, G and B, bumps newTaskID only if one of them differs, and throws on a null
        /// brush.
        /// </summary>
        public SolidColorBrush ApmReptileColor
        {
            get
            {
                SolidColorBrush s = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.apm_reptile.r,
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g,
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b));
                return s;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b = value.Color.B;
                    ++newTaskID;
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
                NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB = value;
                // Bumps newTaskID on every assignment, even when the byte is unchanged.
                ++newTaskID;
            }
        }

        #region Func
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(((int)NaviEnum.MC_ApmReptile).ToString());
        }

        //子界面指令
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse ignores case and also accepts digit strings, such as the NaviEnum number
            // LoadedCmd_Execute sends. A parsed value matching neither case does nothing, and an
            // unknown name throws ArgumentException.
            switch ((MC_ApmReptilePageCmd)Enum.Parse(typeof(MC_ApmReptilePageCmd), (string)parameter, true))
            {
                case MC_ApmReptilePageCmd.OPEN:
                    {
                        // Creates the page thread only once; CLOSE never clears tPage, so later
                        // OPENs reuse it.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();

                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_REPTILE;
                        ++newTaskID;

                        IsEnabled = true;
                    }
                    break;
                case MC_ApmReptilePageCmd.CLOSE:
                    {
                        // The thread and the stored settings survive CLOSE for the next OPEN.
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
            // With conn_index at -1 nothing is queued. Otherwise the row at writeAddr in the send
            // buffer of fastConnList[conn_index] is filled, and bytes 2, 6 and 7 are not written
            // here.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)9;

                // Speed goes low byte first: 300 (0x012C) writes 0x2C to byte 4 and 0x01 to byte
                // 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(ApmReptileSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(ApmReptileSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each channel calls the ApmReptileColor getter again, which builds a fresh brush
                // for every byte.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = ApmReptileColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = ApmReptileColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = ApmReptileColor.Color.B;

                // Incrementing and then taking the remainder keeps writeAddr in 0 to 511: 511
                // becomes 512, then 0, wrapping back to the first row.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion Others
    }
}
