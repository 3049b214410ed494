/*
 * Binds the steady ("normally") effect's colour and custom-colour flag to
 * NavigationViewModel.Instance.mixCircle.normally, and writes them into the active device's send
 * buffer. The setters change the shared record in place and bump newTaskID. OPEN initialises the
 * page thread once, sets mre, sets MC_Mode to NORMALLY and enables the page, while CLOSE only
 * resets mre and disables it. PageThread_Proc reads the properties back and appends one row to a
 * 512-row ring.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.M75F
{
    public class MC_NormallyViewModel : ViewModelBase
    {
        private static MC_NormallyViewModel _instance = null;
        /// <summary>
        /// Lazily creates the instance on the first read. Setting null makes the next read build a
        /// new one.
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
            set
            {
                _instance = value;
            }
        }


        public SolidColorBrush NormallyColor
        {
            get
            {
                // A new brush is made from the shared bytes on each read, so editing the returned
                // brush does not change mixCircle.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.normally.r, NavigationViewModel.Instance.mixCircle.normally.g, NavigationViewModel.Instance.mixCircle.normally.b));
            }
            set
            {
                // The write and the newTaskID bump happen only when at least one channel differs.
                // A null value throws on value.Color.
                if (NavigationViewModel.Instance.mixCircle.normally.r != value.Color.R || NavigationViewModel.Instance.mixCircle.normally.g != value.Color.G || NavigationViewModel.Instance.mixCircle.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.normally.b = value.Color.B;
                    newTaskID++;
                    // This setter also raises OnPropertyChanged, with a name from
                    // StringResources.Decoder, and only after a real change. The IsCustomRGB
                    // setter raises no such notification.
                    OnPropertyChanged(StringResources.Decoder.GetString(20778));
                }
            }
        }
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.normally.isCustomRGB;
            }
            set
            {
                // newTaskID is bumped on every assignment, even when the flag is unchanged.
                NavigationViewModel.Instance.mixCircle.normally.isCustomRGB = value;
                newTaskID++;
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // The load goes through PageCmd with a decoded resource string, which must parse as a
            // MC_NormallyPageCmd member.
            PageCmd.Execute(StringResources.Decoder.GetString(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case. A non-string parameter throws InvalidCastException, and an
            // unknown name throws ArgumentException.
            switch ((MC_NormallyPageCmd)Enum.Parse(typeof(MC_NormallyPageCmd), (string)parameter, true))
            {
                case MC_NormallyPageCmd.OPEN:
                    // tPage is kept across CLOSE, so the thread is set up only once; a later OPEN
                    // just sets mre.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.NORMALLY;
                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MC_NormallyPageCmd.CLOSE:
                    // CLOSE leaves MC_Mode as it is.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // If no connection is selected (conn_index is -1), the call writes nothing.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)11;
                // Offsets 0, 1 and 3 hold fixed bytes, with 7 at offset 3 for this mode. Offsets 4
                // and 5 are not written here because this mode has no speed.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)7;
                // The custom flag goes to offset 8, followed by R, G and B at 9 to 11, each read
                // from a freshly built brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;
                // writeAddr runs from 0 to 511. After slot 511 the modulo sends it back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
