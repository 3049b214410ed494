/*
 * Lets a view edit one colour and a custom-colour flag stored in
 * NavigationViewModel.Instance.mixButtom.normally, and queues them for the connected device.
 * PageCmd_Execute handles "OPEN" by starting or resuming the page worker, setting the shared
 * MB_Mode and enabling the page, and handles "CLOSE" by resetting the signal and disabling the
 * page. PageThread_Proc writes one record into the send buffer of the current connection. Bytes 0
 * and 1 are fixed, byte 2 is MB_Mode, byte 8 is the flag, and bytes 9 to 11 are the colour. The
 * values live in the shared mixButtom rather than in this object, so they survive leaving and
 * reopening the page.
 */
using System;


using System.Windows.Media;//solidcolorbrush namespace
using static System.Windows.Forms.DataFormats;

namespace RenraDex.Keyboard.SK75
{
    public class MB_NormallyViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for the lazily created shared instance; it stays null until Instance is
        /// first read.
        /// </summary>
        private static MB_NormallyViewModel _Instance = null;

        public static MB_NormallyViewModel Instance
        {
            get { if (_Instance == null) _Instance = new MB_NormallyViewModel(); return _Instance; }
            set
            {
                // Replacing the instance does not touch mixButtom, so a new instance reads the
                // same stored colour and flag.
                _Instance = value;
            }
        }

        //为颜色构建属性
        public SolidColorBrush NormallyColor
        {
            get
            {
                // A new brush is built from the three stored bytes on every read, so callers never
                // share a brush with the stored state. FromRgb sets alpha to 255, which means
                // alpha is never stored or sent.
                return new SolidColorBrush
                    (System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.normally.r, NavigationViewModel.Instance.mixButtom.normally.g, NavigationViewModel.Instance.mixButtom.normally.b));
            }
            set
            {
                // Only R, G and B are compared, so a brush that differs only in alpha changes
                // nothing and does not bump newTaskID. This setter has no IsEnabled check, so the
                // colour can change while the page is closed.
                if (NavigationViewModel.Instance.mixButtom.normally.r != value.Color.R
                    || NavigationViewModel.Instance.mixButtom.normally.g != value.Color.G
                    || NavigationViewModel.Instance.mixButtom.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B;
                    // newTaskID is bumped only when at least one channel actually changed.
                    newTaskID++;
                    OnPropertyChanged("UNREADABLE");
                }
            }
        }

        public Byte IsCustomRGB  //颜色自定义标志位
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.normally.isCustomRGB;
            }
            set
            {
                // There is no equality check here, so writing the same flag value again still
                // bumps newTaskID.
                NavigationViewModel.Instance.mixButtom.normally.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page goes through the same "OPEN" path as an explicit command, so the
            // worker and mode are set up on first display.
            PageCmd.Execute("OPEN");

        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "open" matches OPEN. A string that names no member throws
            // ArgumentException, and a parameter that is not a string throws InvalidCastException.
            MB_NormallyPageCmd act = (MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), (string)parameter, true);
            switch (act)
            {
                case MB_NormallyPageCmd.OPEN:
                    {
                        // Only the first OPEN creates the worker, because tPage is then non-null;
                        // later opens only signal it again.
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }
                        this.mre.Set();
                        // MB_Mode is shared by all the effect pages, so the page opened last
                        // decides what byte 2 carries in this record.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.NORMALLY;
                        this.newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MB_NormallyPageCmd.CLOSE:
                    {
                        this.mre.Reset();
                        this.IsEnabled = false;
                        break;
                    }

            }
        }

        public override void PageThread_Proc()
        {
            // While conn_index is -1, nothing is queued and writeAddr stays where it was.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Every write indexes the row at the current writeAddr. Bytes 3 to 7 are never
                // written here, so they keep whatever that row last held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (Byte)8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (Byte)NavigationViewModel.Instance.MB_Mode;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.NormallyColor.Color.B;

                // The index is advanced only after all bytes of the record are written, then
                // wrapped into 0..511. For example, 511 becomes 512 and then 0, so the next record
                // reuses row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }


    }
}
