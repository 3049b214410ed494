/*
 * Exposes the steady-colour lighting settings (RGB colour and a custom-colour flag) for binding,
 * kept in NavigationViewModel.Instance.mixCircle.normally, and queues them for the connected
 * device. The colour setter increments newTaskID and raises a "ChangesNotSaved" notification, but
 * only when R, G or B actually changes; IsCustomRGB increments newTaskID on every assignment. OPEN
 * creates the page thread on first use, sets mre, selects NORMALLY as MC_Mode and enables the
 * page, and CLOSE resets mre and disables it. PageThread_Proc writes one send-buffer row per call
 * and carries no speed bytes.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;

namespace RenraDex.Keyboard.IFDNL68
{
    public class MC_NormallyViewModel : Helpers.ViewModelBase
    {
        private static MC_NormallyViewModel _instance;

        /// <summary>
        /// Built on first read. Assigning null makes the next read create a new instance.
        /// </summary>
        public static MC_NormallyViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_NormallyViewModel();
                }

                return _instance;
            }
            set => _instance = value;
        }

        #region 页面属性
        /// <summary>
        /// Each read builds a fresh opaque brush from the stored bytes. Writes compare only R, G
        /// and B, and alpha is dropped. A null value throws when value.Color is read.
        /// </summary>
        public SolidColorBrush NormallyColor
        {
            get => new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.normally.r,
                                                     NavigationViewModel.Instance.mixCircle.normally.g,
                                                     NavigationViewModel.Instance.mixCircle.normally.b));
            set
            {
                if (NavigationViewModel.Instance.mixCircle.normally.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.normally.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.normally.b = value.Color.B;
                    newTaskID++;
                    // Raised under the name "ChangesNotSaved", not NormallyColor; the IsCustomRGB
                    // setter raises no such notification.
                    OnPropertyChanged("ChangesNotSaved");
                }
            }
        }

        /// <summary>
        /// Increments newTaskID on every assignment, even of an unchanged value.
        /// </summary>
        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixCircle.normally.isCustomRGB;
            set
            {
                NavigationViewModel.Instance.mixCircle.normally.isCustomRGB = value;
                newTaskID++;
            }
        }
        #endregion

        #region 页面命令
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
            // The parse ignores case. An unknown name throws ArgumentException, and a non-string
            // parameter fails the cast.
            MC_NormallyPageCmd eStatus = (MC_NormallyPageCmd)Enum.Parse(typeof(MC_NormallyPageCmd), (String)parameter, true);

            switch (eStatus)
            {
                case MC_NormallyPageCmd.OPEN:
                    {
                        // Only the first OPEN creates the page thread; later OPENs only set mre
                        // again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }

                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.NORMALLY;
                        newTaskID++;

                        IsEnabled = true;
                    }
                    break;
                case MC_NormallyPageCmd.CLOSE:
                    {
                        // Leaves MC_Mode and the stored colour as they are.
                        mre.Reset();

                        IsEnabled = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Row layout: bytes 0 and 1 are 8 and 11, byte 3 is 7, byte 8 holds the custom flag and
        /// bytes 9 to 11 hold the colour. Bytes 2 and 4 to 7 are not written and keep the row's
        /// earlier contents. Nothing is queued while conn_index is -1.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 7;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // For a colour of (255, 128, 0), bytes 9 to 11 become 0xFF, 0x80 and 0x00.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;

                // The write position wraps modulo 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
