/*
 * Backs the normally lighting page: NormallyColor and IsCustomRGB read and write
 * NavigationViewModel.Instance.mixCircle.normally, and changes increment newTaskID. OPEN calls
 * PageThreadInit once, sets mre, sets MC_Mode to NORMALLY and enables the page, while CLOSE resets
 * mre and disables it. PageThread_Proc queues a colour record, with no speed bytes, into the next
 * row of the active connection's 512-row send buffer.
 */
namespace RenraDex.Keyboard.SK98
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using Helpers;
    public class MC_NormallyViewModel : ViewModelBase
    {
        /// <summary>
        /// The shared instance is created on the first Instance read.
        /// </summary>
        static MC_NormallyViewModel instance;
        public static MC_NormallyViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_NormallyViewModel();
                }
                return instance;
            }
            set => instance = value;
        }

        public SolidColorBrush NormallyColor
        {
            set
            {
                // Only red, green and blue are compared, so a brush that differs just in alpha
                // changes nothing; the alpha is never stored.
                if ((NavigationViewModel.Instance.mixCircle.normally.r != value.Color.R) ||
                    (NavigationViewModel.Instance.mixCircle.normally.g != value.Color.G) ||
                    (NavigationViewModel.Instance.mixCircle.normally.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixCircle.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.normally.b = value.Color.B;
                    newTaskID++;
                    // Unlike the breath page's colour setter, this one raises PropertyChanged so
                    // bound views refresh after a change.
                    OnPropertyChanged("NormallyColor");

                }
            }
            get
            {
                // Every read builds a new opaque brush from the stored bytes.
                return new SolidColorBrush(Color.FromRgb(
                    NavigationViewModel.Instance.mixCircle.normally.r,
                    NavigationViewModel.Instance.mixCircle.normally.g,
                    NavigationViewModel.Instance.mixCircle.normally.b
                ));
            }
        }
        public byte IsCustomRGB
        {
            set
            {
                // Stores the value and increments newTaskID on every set, even when the value is
                // the same.
                NavigationViewModel.Instance.mixCircle.normally.isCustomRGB = value;
                newTaskID++;
            }
            get => NavigationViewModel.Instance.mixCircle.normally.isCustomRGB;
        }

        public override void LoadedCmd_Execute(
            object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(
            object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(
            object parameter)
        {
            // Parsing ignores case, so the "Close" sent by MixCircleViewModel selects CLOSE.
            // Unknown names throw ArgumentException, and non-string parameters throw
            // InvalidCastException.
            MC_NormallyPageCmd tParameter = (MC_NormallyPageCmd)Enum.Parse(typeof(MC_NormallyPageCmd), (string)parameter, true);
            switch (tParameter)
            {
            case MC_NormallyPageCmd.OPEN:
                // tPage stays non-null after the first OPEN, so PageThreadInit runs once and later
                // OPENs only set mre.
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
                mre.Reset();
                IsEnabled = false;
                break;
            }
        }
        public override void PageThread_Proc()
        {
            // No record is written while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08; // report_id
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B; // 命令代码
                // Byte 3 is 7 here, where the stream, star and breath pages write 5, 6 and 3.
                // Bytes 2 and 4 to 7 keep whatever the row already held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)7;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // The colour goes out as R, G and B in bytes 9 to 11, and each getter call builds
                // a fresh brush from the stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;
                // Advances the row index modulo 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
