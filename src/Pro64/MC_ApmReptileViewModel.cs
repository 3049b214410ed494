/*
 * Keeps the speed, colour and custom-colour flag of one lighting mode in
 * NavigationViewModel.Instance.mixCircle.apm_reptile. While its page is open, it turns them into
 * rows in the connected device's outgoing buffer. Each property reads and writes that shared
 * record directly and bumps newTaskID when it writes. OPEN creates the page thread once, sets mre,
 * switches MC_Mode to APM_REPTILE and enables the page, and CLOSE resets mre and disables it.
 * PageThread_Proc fills one row with mode code 9, the speed, the flag and the colour, then
 * advances the write index.
 */
using RenraDex.Helpers;
using System;
using static RenraDex.Helpers.Functions;
using namResource = RenraDex.Properties.Resources;
using System.Windows.Media;

namespace RenraDex.Keyboard.Pro64
{
    public class MC_ApmReptileViewModel : ViewModelBase
    {
        private static MC_ApmReptileViewModel instance;

        #region UI对象

        #endregion

        /// <summary>
        /// The instance is created lazily on the first get, with no locking. Assigning null makes
        /// the next get build a new instance.
        /// </summary>
        public static MC_ApmReptileViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MC_ApmReptileViewModel();
                return instance;
            }

            set
            {
                instance = value;
            }
        }

        public int ApmReptileSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.apm_reptile.speed1;
            }

            set
            {
                // The comparison is made on the int before the ushort cast, so 70000 is stored as
                // 4464 and -1 as 65535. A later set of 70000 again differs from the stored 4464
                // and bumps newTaskID again.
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
                // Each read builds a new brush from the stored r, g and b. FromRgb gives alpha
                // 255, so a colour set with partial alpha reads back fully opaque.
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.apm_reptile.r,
                                                                                  NavigationViewModel.Instance.mixCircle.apm_reptile.g,
                                                                                  NavigationViewModel.Instance.mixCircle.apm_reptile.b));
            }
            set
            {

                // Only the three colour channels are compared. A brush that differs just in alpha
                // changes nothing and does not bump newTaskID, and a null brush throws when
                // value.Color is read.
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.r != value.Color.R || 
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g != value.Color.G || 
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b != value.Color.B)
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
                // Unlike the speed and colour setters, this one bumps newTaskID even when the same
                // value is written again.
                NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB = value;
                newTaskID++;
            }
        }



        #region UI Functions

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(Functions.Keys.INIT);
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // A non-string parameter or a name that is not a MC_ApmReptilePageCmd member throws. A
            // parsed name other than OPEN or CLOSE does nothing.
            MC_ApmReptilePageCmd s = (MC_ApmReptilePageCmd)Enum.Parse(typeof(MC_ApmReptilePageCmd), (string)parameter, true);
            switch (s)
            {
                case MC_ApmReptilePageCmd.OPEN:
                    // The thread is created with argument 30 only on the first OPEN. Reopening
                    // reuses it and only sets mre again.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_REPTILE;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_ApmReptilePageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region 流程线程

        public override void PageThread_Proc()
        {
            // Rows are written only while a connection is selected. With conn_index -1 the call
            // returns without touching any buffer.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 9;
                // The speed is split little-endian: 1000 (0x03E8) gives byte 4 = 0xE8 and byte 5 =
                // 0x03. Bytes 2, 6 and 7 are left as the row had them.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)ApmReptileSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(ApmReptileSpeed >> 8);
                // Byte 8 carries IsCustomRGB as stored, and bytes 9 to 11 carry R, G and B. Each
                // ApmReptileColor read builds its own brush from the same stored channels.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = ApmReptileColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = ApmReptileColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = ApmReptileColor.Color.B;

                // Advancing and wrapping at 512 turns the rows into a ring: after row 511 the next
                // write lands on row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion

    }
}
