/*
 * Holds one shared view model for three settings: speed, colour and the IsCustomRGB byte. All
 * three are read from and written to apm_reptile inside NavigationViewModel.Instance.mixCircle,
 * not kept in fields here. Each real change bumps newTaskID. OPEN starts the page thread once,
 * sets mre, selects APM_REPTILE as MC_Mode and enables the page, and CLOSE resets mre.
 * PageThread_Proc packs the speed, the IsCustomRGB flag and the RGB channels into one record of
 * the connected device's 512-slot send ring, then advances the write position.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK75
{
    public class MC_ApmReptileViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance; assigning null through the setter makes the next
        /// read build a fresh one.
        /// </summary>
        private static MC_ApmReptileViewModel instance = null;
        public static MC_ApmReptileViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_ApmReptileViewModel();
                }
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
                // The int is compared with the stored ushort, so newTaskID is bumped only when the
                // value really differs.
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 != value)
                {
                    // The cast wraps out-of-range values, so 65536 is stored as 0 and -1 as 65535.
                    NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        
        public SolidColorBrush ApmReptileColor
        {
            get
            {
                // A new brush is built on every read from the three stored bytes. Its alpha is
                // always the opaque default from FromRgb, so any alpha set by a caller is lost.
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.apm_reptile.r, NavigationViewModel.Instance.mixCircle.apm_reptile.g, NavigationViewModel.Instance.mixCircle.apm_reptile.b));
            }
            set
            {
                // Only R, G and B are compared, so a brush that differs only in alpha changes
                // nothing and does not bump newTaskID. Passing null throws NullReferenceException
                // when value.Color is read.
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.r != value.Color.R
                    || NavigationViewModel.Instance.mixCircle.apm_reptile.g != value.Color.G
                    || NavigationViewModel.Instance.mixCircle.apm_reptile.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        public Byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB;
            }
            // Unlike the other setters, this one always bumps newTaskID, even when the same byte
            // is written again.
            set
            {
                NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB = value;
                newTaskID++;
            }
        }
        #region Page Cmd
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
            // Parsing ignores case, so "Close" matches CLOSE. An unknown name throws
            // ArgumentException, and a non-string parameter throws InvalidCastException.
            MC_ApmReptilePageCmd mfpc = (MC_ApmReptilePageCmd)Enum.Parse(typeof(MC_ApmReptilePageCmd), (string)parameter, true);
            switch (mfpc)
            {
                case MC_ApmReptilePageCmd.OPEN:
                    {
                        // The thread is created only on the first OPEN. CLOSE keeps tPage, so
                        // reopening reuses it.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_REPTILE;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MC_ApmReptilePageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no connection is selected, and nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills row writeAddr of the two-dimensional data array. Bytes 0, 1 and 3 are
                // fixed, 4 and 5 hold the speed's low and high byte, 8 holds IsCustomRGB, and 9 to
                // 11 hold R, G and B. A speed of 513 (0x0201) gives 0x01 at byte 4 and 0x02 at
                // byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)0x09;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)ApmReptileSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(ApmReptileSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each of these three reads of ApmReptileColor builds its own brush from the
                // stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = ApmReptileColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = ApmReptileColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = ApmReptileColor.Color.B;
                // Advancing and then wrapping at 512 makes slot 511 followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
