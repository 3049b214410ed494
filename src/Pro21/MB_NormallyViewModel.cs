/*
 * Binds a colour and a custom-RGB flag to the shared
 * NavigationViewModel.Instance.mixButtom.normally record, so this page keeps no settings of its
 * own. One lazily built object is reached through Instance. The OPEN page command starts the page
 * thread once, sets mre, selects the NORMALLY value for MB_Mode and enables the page; CLOSE resets
 * mre and disables it. PageThread_Proc copies MB_Mode, the flag and the colour into the current
 * row of the selected connection's sendBuf and moves writeAddr on around a 512-row ring.
 */
using System;
using System.Windows.Media;
using Helpers;

namespace RenraDex.Keyboard.Pro21
{
    public class MB_NormallyViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Backing field for Instance; it stays null until Instance is first read.
        /// </summary>
        private static MB_NormallyViewModel instance;

        public static MB_NormallyViewModel Instance
        {
            get
            {
                // The first read creates the object and later reads return that same object.
                // Setting Instance to null makes the next read build a fresh one.
                if (instance == null)
                {
                    instance = new MB_NormallyViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        
        #endregion
            
        #region Properties

        public SolidColorBrush NormallyColor
        {
            get
            {
                // A new brush is built on every read from the three stored bytes. Color.FromRgb
                // gives alpha 255, so the alpha of any brush assigned earlier is not kept.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.normally.r, NavigationViewModel.Instance.mixButtom.normally.g, NavigationViewModel.Instance.mixButtom.normally.b));
            }
            set
            {
                // Only a real change of R, G or B is stored. Setting an equal colour leaves
                // newTaskID and the change notice untouched.
                if (NavigationViewModel.Instance.mixButtom.normally.r != value.Color.R || NavigationViewModel.Instance.mixButtom.normally.g != value.Color.G || NavigationViewModel.Instance.mixButtom.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B;
                    newTaskID++;
                    RaisePropertyChanged("NormallyColor");
                }
            }
        }
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.normally.isCustomRGB;
            }
            set
            {
                // Unlike NormallyColor, this setter stores the value and bumps newTaskID even when
                // the value is unchanged. It raises no change notice.
                NavigationViewModel.Instance.mixButtom.normally.isCustomRGB = value;
                newTaskID++;
            }
        }

        #endregion
 
        #region Ctors

        public MB_NormallyViewModel()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs the page command with OPEN.
        /// </summary>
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
            // Enum.Parse ignores case, so "open" and "OPEN" both match. A name not in
            // MB_NormallyPageCmd throws ArgumentException, a null throws ArgumentNullException,
            // and a non-string parameter fails the cast with InvalidCastException.
            MB_NormallyPageCmd pageCmd = (MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case MB_NormallyPageCmd.OPEN:
                    {
                        // The page thread is created only while tPage is null, so an OPEN after a
                        // CLOSE reuses it and just sets mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        // PageThread_Proc reads this value back as byte 2 of each report.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.NORMALLY;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MB_NormallyPageCmd.CLOSE:
                    {
                        // CLOSE leaves MB_Mode and the thread object as they are, so a later OPEN
                        // skips PageThreadInit.
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
            }
        }

        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no connection is chosen. In that case nothing is written
            // and writeAddr stays put.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Each pass fills one row of sendBuf.data at writeAddr. Bytes 0 and 1 are fixed,
                // byte 2 is MB_Mode, byte 7 is the custom-RGB flag and bytes 8 to 10 are the
                // colour.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,2] = (byte)NavigationViewModel.Instance.MB_Mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,7] = IsCustomRGB;
                // Each of these three reads builds its own brush from the shared r, g, b bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,8] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,9] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,10] = NormallyColor.Color.B;
                // writeAddr is advanced only after the row is filled. The modulo keeps it in
                // 0..511, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
           }
        }
        #endregion
    }
}
