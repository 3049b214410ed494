/*
 * Holds the mix-wheel light mode numbered 7 (speed, RGB colour, custom-colour flag) directly in
 * NavigationViewModel.Instance.mixWheel.apm_reptile, so the page keeps no copy of its own. Each
 * changed setting increments newTaskID. OPEN starts the page thread once through
 * PageThreadInit(30), calls mre.Set, selects mode 7 and enables the page, and CLOSE calls
 * mre.Reset and disables it. PageThread_Proc packs the stored values into one row of the connected
 * device's send buffer at writeAddr and then advances that index around 512 slots.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    public class MW_ApmReptileViewModel : ViewModelBase
    {
        static private MW_ApmReptileViewModel _Instance;
        /// <summary>
        /// Created on the first read. The setter can swap in another instance, and the properties
        /// below read the shared store whichever instance is used.
        /// </summary>
        static public MW_ApmReptileViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MW_ApmReptileViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Reads speed1 as an int. The setter casts to byte, so 300 would be stored as 44, and
        /// newTaskID moves only when the incoming value differs from the stored one.
        /// </summary>
        public int ApmReptileSpeed
        {
            get 
            {
                return NavigationViewModel.Instance.mixWheel.apm_reptile.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixWheel.apm_reptile.speed1 != value)
                {
                    NavigationViewModel.Instance.mixWheel.apm_reptile.speed1 = (byte)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Each read builds a new opaque brush from the stored r, g and b. The setter compares only
        /// R, G and B, so a change of alpha alone is ignored and does not bump newTaskID.
        /// </summary>
        public System.Windows.Media.SolidColorBrush ApmReptileColor
        {
            get 
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixWheel.apm_reptile.r,
                    NavigationViewModel.Instance.mixWheel.apm_reptile.g,
                    NavigationViewModel.Instance.mixWheel.apm_reptile.b));
            }
            set 
            {
                if (NavigationViewModel.Instance.mixWheel.apm_reptile.r != value.Color.R ||
                    NavigationViewModel.Instance.mixWheel.apm_reptile.g != value.Color.G ||
                    NavigationViewModel.Instance.mixWheel.apm_reptile.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixWheel.apm_reptile.r = value.Color.R;
                    NavigationViewModel.Instance.mixWheel.apm_reptile.g = value.Color.G;
                    NavigationViewModel.Instance.mixWheel.apm_reptile.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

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
            MW_ApmReptilePageCmd cmd = (MW_ApmReptilePageCmd)Enum.Parse(typeof(MW_ApmReptilePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MW_ApmReptilePageCmd.OPEN:
                    // The page thread is created only on the first OPEN. Later OPENs reuse it and
                    // just call mre.Set again.
                    if (tPage == null) { PageThreadInit(30); }
                    mre.Set();
                    // Mode 7 is the same number PageThread_Proc writes to column 3. newTaskID is
                    // bumped here just as it is for a setting change.
                    NavigationViewModel.Instance.MW_Light_Mode = 7;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MW_ApmReptilePageCmd.CLOSE:

                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// This flag is copied to column 8. Unlike the speed and colour setters, it bumps newTaskID
        /// even when the value is unchanged.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixWheel.apm_reptile.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixWheel.apm_reptile.isCustomRGB = value;
                newTaskID++;
            }
        }


        public override void PageThread_Proc()
        {
            // Nothing is written while conn_index is -1. Otherwise that entry of fastConnList
            // supplies the buffer and the index.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x10;

                // Column 3 carries mode 7 and columns 4 and 5 hold the speed, low byte first, so a
                // speed of 200 gives 200 and 0. Columns 2, 6 and 7 are not written here and keep
                // whatever the row already held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 7;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)ApmReptileSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(ApmReptileSpeed >> 8);

                // Column 8 holds the flag and columns 9 to 11 hold R, G and B. Each colour read
                // creates a fresh brush from the store.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = ApmReptileColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = ApmReptileColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = ApmReptileColor.Color.B;

                // Wraps the write index into 0 to 511, so 511 becomes 512 and then 0 and the next
                // call overwrites the first row.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
