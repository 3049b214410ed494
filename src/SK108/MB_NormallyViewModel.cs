/*
 * Keeps one RGB colour and a custom-RGB flag in the shared NavigationViewModel.mixButtom.normally
 * record, and turns them into rows for the connected device's send ring. Callers read and write
 * NormallyColor and IsCustomRGB, whose setters change that record and bump newTaskID. An OPEN
 * command, which is also issued when the page loads, makes the NORMALLY value the current MB_Mode
 * and enables the page; CLOSE resets mre and disables it. PageThread_Proc reads the same record
 * back and writes one row per call at the ring's write index.
 */
using System;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK108
{
    public class MB_NormallyViewModel : Helpers.ViewModelBase
    {
        #region property

        /// <summary>
        /// Stays null until the first read of Instance.
        /// </summary>
        private static MB_NormallyViewModel _Instance;

        /// <summary>
        /// Created lazily on the first read. Assigning null makes the next read build a fresh
        /// instance, and assigning another object makes later reads return that object.
        /// </summary>
        public static MB_NormallyViewModel Instance
        {
            get { if (_Instance == null)
                {
                    _Instance = new MB_NormallyViewModel();
                }
                return MB_NormallyViewModel._Instance; }
            set { MB_NormallyViewModel._Instance = value; }
        }

        public SolidColorBrush NormallyColor
        {
            // A new brush is built from the stored r, g and b bytes on every read, so alpha is
            // always 255. Changing the returned brush does not change the stored colour.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.normally.r,
                                                            NavigationViewModel.Instance.mixButtom.normally.g,
                                                            NavigationViewModel.Instance.mixButtom.normally.b)); }
            set {
                // Only a change in R, G or B counts, and the incoming alpha is ignored. Assigning
                // 255,0,0 when 255,0,0 is already stored skips the write, the newTaskID bump and
                // the notification.
                if (NavigationViewModel.Instance.mixButtom.normally.r != value.Color.R 
                    || NavigationViewModel.Instance.mixButtom.normally.g != value.Color.G 
                    || NavigationViewModel.Instance.mixButtom.normally.b != value.Color.B 
                        )
                {
                    NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B;
                    newTaskID++;
                    // Notification is raised only after all three bytes are stored, so a binding
                    // that re-reads the getter sees the complete new colour.
                    NotifyPropertyChanged("NormallyColor");
                }
            }
        }

        public Byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.normally.isCustomRGB;
            }
            set
            {
                // There is no equality check and no notification here, so every assignment, even
                // of the current value, stores the byte and bumps newTaskID.
                NavigationViewModel.Instance.mixButtom.normally.isCustomRGB = value;
                newTaskID++;

            }

        }
        #endregion

        #region command


        /// <summary>
        /// When the page loads, it is opened.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            // No state is checked, so OPEN and CLOSE are accepted at any time, including OPEN
            // while the page is already open.
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string. Enum.Parse ignores case, so "open" matches OPEN; an
            // unknown name throws ArgumentException, and null throws ArgumentNullException. Any
            // other enum value falls through the switch and does nothing.
            MB_NormallyPageCmd cmdEnum = (MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), (String)parameter, true);
            switch (cmdEnum)
            {
                case MB_NormallyPageCmd.OPEN:
                    {
                        // PageThreadInit(30) is called only while tPage is null, but mre.Set(),
                        // the mode switch and the newTaskID bump follow on every OPEN.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        // PageThread_Proc in this class sends MB_Mode as byte 2 of each row.
                        NavigationViewModel.Instance.MB_Mode = (Byte)MB_MODE_CMD.NORMALLY;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_NormallyPageCmd.CLOSE:
                    {
                        // CLOSE leaves MB_Mode, the stored colour and flag, newTaskID and the send
                        // ring untouched.
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;


            }
        }

        public override void PageThread_Proc()
        {
            {
                // When conn_index is -1, nothing is queued. Otherwise it selects the fastConnList
                // entry whose send ring receives the row.
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    // Each call fills one row of sendBuf.data at writeAddr. Columns 0 and 1 take
                    // fixed bytes, column 2 the mode, column 7 the custom-RGB flag, and columns 8
                    // to 10 the colour read fresh through NormallyColor.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08; 
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (Byte)NavigationViewModel.Instance.MB_Mode;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NormallyColor.Color.R;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.G;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.B;
                    // This advances and wraps the ring index: at 511 the increment gives 512 and
                    // the modulo returns it to 0, so data needs at least 512 rows.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                }
            }
        }
        #endregion


    }

}
