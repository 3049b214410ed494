/*
 * Singleton view model for a lighting-mode page whose speed, colour and custom-colour flag live in
 * NavigationViewModel.Instance.mixCircle.apm_reptile. The properties read and write that shared
 * record directly, so any other code holding the same record sees edits at once. Each change bumps
 * newTaskID. OPEN starts the page thread on first use, sets mre and selects
 * MC_MODE_CMD.APM_REPTILE as MC_Mode. While the thread runs, PageThread_Proc copies speed, flag
 * and RGB into the next row of the connection's send ring.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.GD64S
{
    public class MC_ApmReptileViewModel : Helpers.ViewModelBase
    {
        private static MC_ApmReptileViewModel mC_ApmReptileViewModel;
        /// <summary>
        /// The instance is created lazily on the first read, and the setter replaces whatever later
        /// reads return.
        /// </summary>
        public static MC_ApmReptileViewModel Instance
        {
            get
            {
                if (mC_ApmReptileViewModel == null)
                {
                    mC_ApmReptileViewModel = new MC_ApmReptileViewModel();
                }
                return mC_ApmReptileViewModel;
            }
            set
            {
                mC_ApmReptileViewModel = value;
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
                // The value is compared as an int before the UInt16 cast. An input of 70000
                // therefore differs from any stored value, is stored as 4464 (70000 − 65536), and
                // bumps newTaskID.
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
                // Each read builds a new SolidColorBrush from the stored bytes, so an edit made to
                // a returned brush is not written back; only assigning the property stores a
                // colour.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.apm_reptile.r, NavigationViewModel.Instance.mixCircle.apm_reptile.g, NavigationViewModel.Instance.mixCircle.apm_reptile.b));
            }
            set
            {
                // Only R, G and B are compared and stored, so the alpha of the assigned brush is
                // dropped. Assigning a brush that differs only in alpha changes nothing and leaves
                // newTaskID alone. A null brush throws when its Color is read.
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.r != value.Color.R || NavigationViewModel.Instance.mixCircle.apm_reptile.g != value.Color.G || NavigationViewModel.Instance.mixCircle.apm_reptile.b != value.Color.B)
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
                // flag value is written again.
                NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Page loading reuses the OPEN branch of PageCmd_Execute by passing the enum name as a
            // string.
            PageCmd.Execute((object)Enum.GetName(typeof(MC_ApmReptilePageCmd), MC_ApmReptilePageCmd.OPEN));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case. Non-string parameters throw InvalidCastException and unknown
            // names throw ArgumentException. Parsed values other than OPEN and CLOSE fall through
            // without effect.
            switch ((MC_ApmReptilePageCmd)System.Enum.Parse(typeof(MC_ApmReptilePageCmd), (string)parameter, true))
            {
                case MC_ApmReptilePageCmd.OPEN:
                    {
                        // The page thread is created only on the first OPEN; reopening just sets
                        // mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_REPTILE;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MC_ApmReptilePageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
            }
        }
        /// <summary>
        /// Writes one row of sendBuf.data at writeAddr and then advances writeAddr with a wrap at
        /// 512. When conn_index is -1 the call does nothing. Bytes 0, 1, 3, 4, 5 and 8 to 11 are
        /// written; bytes 2, 6 and 7 keep their earlier contents.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // Byte 3 is 9 on this page, while the other mode pages here write 1, 2 or 8 in the
                // same place.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 9;
                // The speed is little-endian across bytes 4 and 5. For example, 1000 (0x03E8)
                // becomes 232 and 3.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)ApmReptileSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(ApmReptileSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each ApmReptileColor read builds a new brush from the stored bytes, so bytes 9
                // to 11 come from three separate reads of the shared record.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = ApmReptileColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = ApmReptileColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = ApmReptileColor.Color.B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
