/*
 * Mirrors the stored stream settings into bindable properties and queues them into the connected
 * device's send buffer. Assigning direction or flag always increments the inherited newTaskID,
 * while speed and colour do so only on a real change, and colour only while the page is open. OPEN
 * creates the page thread once, sets mre, selects STREAM as MB_Mode and sets IsEnabled, while
 * CLOSE resets mre and clears IsEnabled. Each PageThread_Proc call fills one row at
 * sendBuf.writeAddr, including direction at index 3, and then advances the ring index modulo 512.
 */
using System;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Timers;
using Microsoft.Win32;
using RenraDex.Helpers;



namespace RenraDex.Keyboard.M96F
{
    /// <summary>
    /// View model for the stream effect page. Its speed, colour, flag and direction live in
    /// mixButtom.stream.
    /// </summary>
    public class MB_StreamViewModel : ViewModelBase
    {
        private static MB_StreamViewModel instance;
        /// <summary>
        /// Created on demand; a caller may replace it through the setter.
        /// </summary>
        public static MB_StreamViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_StreamViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        /// <summary>
        /// Returns speed1 widened to int. The setter narrows it back with a ushort cast, so 65537
        /// is stored as 1.
        /// </summary>
        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.stream.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.stream.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Any assignment, even of the current byte, increments newTaskID. The value is written
        /// without a range check to index 3 of each record.
        /// </summary>
        public byte Dir
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.stream.dir;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.stream.dir = value;
                newTaskID++;
            }
        }
        /// <summary>
        /// As with Dir, no comparison is made before storing, so rebinding the same flag still
        /// increments newTaskID.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.stream.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.stream.isCustomRGB = value;
                newTaskID++;
            }
        }
        /// <summary>
        /// The brush is rebuilt from the stored bytes on every read, so changing a returned brush
        /// does not change the stored colour.
        /// </summary>
        public SolidColorBrush StreamColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(
                    NavigationViewModel.Instance.mixButtom.stream.r,
                    NavigationViewModel.Instance.mixButtom.stream.g,
                    NavigationViewModel.Instance.mixButtom.stream.b
                    ));
            }
            set
            {
                // Rejected while disabled, so assignments made before OPEN or after CLOSE do not
                // alter the stored colour.
                if (IsEnabled == false) return;
                if (
                    NavigationViewModel.Instance.mixButtom.stream.r != value.Color.R ||
                    NavigationViewModel.Instance.mixButtom.stream.g != value.Color.G ||
                    NavigationViewModel.Instance.mixButtom.stream.b != value.Color.B
                    )
                {
                    NavigationViewModel.Instance.mixButtom.stream.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.stream.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.stream.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // OPEN's numeric value is sent as text, and Enum.Parse turns it back into the enum
            // member.
            PageCmd.Execute(((int)MB_StreamPageCmd.OPEN).ToString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case. A non-string parameter throws InvalidCastException, and an
            // unknown name throws ArgumentException.
            MB_StreamPageCmd cmd = (MB_StreamPageCmd)Enum.Parse(typeof(MB_StreamPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_StreamPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                case MB_StreamPageCmd.OPEN:
                    // Reopening after CLOSE skips creation because tPage is still set from the
                    // first OPEN.
                    if (tPage == null)
                    {
                        this.PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STREAM;
                    newTaskID++;
                    IsEnabled = true;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // A conn_index of -1 skips the write entirely, leaving writeAddr and the buffer
            // unchanged.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Fields are written in a different order from the other pages, but only the
                // indexes matter. Indexes 0 to 5 and 8 to 11 are set, while 6 and 7 keep their
                // previous content.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = StreamColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = StreamColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = StreamColor.Color.B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                // Low byte first: a speed of 1000 (0x03E8) gives 232 at index 4 and 3 at index 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                // After 512 records writeAddr returns to the same row: 511 + 1 = 512, and 512 %
                // 512 = 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
