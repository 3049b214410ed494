/*
 * Exposes the stream lighting settings (speed, direction, custom-RGB flag and colour) and
 * serialises them into the active connection's send buffer. Each property reads and writes
 * NavigationViewModel.Instance.mixButtom.stream in place, and changes bump the inherited
 * newTaskID. PageCmd_Execute opens the page by preparing the page thread once, setting mre,
 * choosing stream as the mode and enabling colour edits. It closes the page by resetting mre and
 * disabling them. PageThread_Proc fills one row of sendBuf per call and advances the ring index.
 */
using Helpers;

using System;

using System.Windows.Media;

namespace RenraDex.Keyboard.MOON65
{
    public class MB_StreamViewModel : ViewModelBase
    {
        #region Singleton Mode
        /// <summary>
        /// Backing field for the lazily built Instance.
        /// </summary>
        private static MB_StreamViewModel _instance;
        /// <summary>
        /// First access constructs the view model, with no lock. The setter may swap in another
        /// instance or clear it so the next read rebuilds it.
        /// </summary>
        public static MB_StreamViewModel Instance
        {
            get { if (_instance == null) { _instance = new MB_StreamViewModel(); } return _instance; }
            set { _instance = value; }
        }
        #endregion

        /// <summary>
        /// Stored in stream.speed1 as UInt16, so 65537 becomes 1. Setting the current value again
        /// is a no-op and leaves newTaskID alone.
        /// </summary>
        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.stream.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.stream.speed1 = (UInt16)value;
                    ++newTaskID;
                }
            }
        }

        /// <summary>
        /// The direction byte is written straight through with no equality check, so every set
        /// bumps newTaskID.
        /// </summary>
        public byte Dir
        {
            get { return NavigationViewModel.Instance.mixButtom.stream.dir; }
            set { NavigationViewModel.Instance.mixButtom.stream.dir = value; ++newTaskID; }
        }
        /// <summary>
        /// Like Dir, this property has no change check and no IsEnabled guard. Every assignment
        /// bumps newTaskID.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.stream.isCustomRGB; }
            set { NavigationViewModel.Instance.mixButtom.stream.isCustomRGB = value; ++newTaskID; }
        }
        /// <summary>
        /// The getter gives a new brush with full alpha from stream.r, g and b each time. The
        /// setter ignores input while IsEnabled is false and writes all three channels when any one
        /// of them differs.
        /// </summary>
        public SolidColorBrush StreamColor
        {
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.stream.r, NavigationViewModel.Instance.mixButtom.stream.g, NavigationViewModel.Instance.mixButtom.stream.b)); }
            set
            {
                if (IsEnabled)
                {
                    if ((NavigationViewModel.Instance.mixButtom.stream.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.stream.g != value.Color.G) ||
                    (NavigationViewModel.Instance.mixButtom.stream.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.stream.r = value.Color.R; NavigationViewModel.Instance.mixButtom.stream.g = value.Color.G; NavigationViewModel.Instance.mixButtom.stream.b = value.Color.B;
                        ++newTaskID;
                    }
                }
            }
        }

        /// <summary>
        /// Starts the page by sending the result of kbLight2Config.Ok__(kbLight1Config.p_hid__)
        /// through PageCmd.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(kbLight2Config.Ok__(kbLight1Config.p_hid__));
        }

        /// <summary>
        /// Returns true unconditionally, so the page command is always available.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The command name is matched without regard to case. A non-string parameter throws on
            // the cast, and an unmatched name throws in Enum.Parse.
            switch ((mb_stream_page_cmd)Enum.Parse(typeof(mb_stream_page_cmd), (string)parameter, true))
            {
                case mb_stream_page_cmd.OPEN:
                    // Only the first open creates the page thread. After that, tPage is non-null
                    // and opening just sets mre.
                    if (tPage == null) { PageThreadInit(30); }
                    mre.Set();
                    // Stream becomes the shared mode, and newTaskID is bumped even when no stream
                    // field changed.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STREAM;
                    ++newTaskID;
                    // Turned on last, so StreamColor starts accepting edits only after the mode
                    // switch.
                    IsEnabled = true;
                    break;

                case mb_stream_page_cmd.CLOSE:
                    // Close resets mre and IsEnabled without clearing tPage.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Writes bytes 0, 1, 2, 3, 4, 5, 8, 9, 10 and 11 of the row at writeAddr, then advances
        /// writeAddr. Nothing happens while conn_index is -1.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Byte 2 mirrors mixButtom.mode, and byte 3 carries Dir, which only this page and
                // the wind page send.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                // The colour and flag bytes are set before the speed bytes. The order does not
                // matter because the row is not advanced until all bytes are in.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = StreamColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = StreamColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = StreamColor.Color.B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Low byte first: a speed of 1000 gives byte 4 = 1000 & 0xFF = 232 and byte 5 = 3.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                // Advance then wrap: a writeAddr of 511 becomes 0, so the buffer is reused as a
                // 512-row ring.
                ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
