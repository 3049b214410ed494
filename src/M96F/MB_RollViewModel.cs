/*
 * Lets the roll lighting page edit a custom-RGB flag, a speed, a direction and a colour, and
 * queues them for the connected device. Every property goes straight to the shared
 * NavigationViewModel.Instance.mixButtom.roll state, and each accepted change bumps newTaskID. An
 * OPEN command starts the page thread once, sets mre, makes ROLL the current MB_Mode and enables
 * colour edits; CLOSE resets mre and disables them. PageThread_Proc writes one record into the
 * send-buffer row at writeAddr and then advances the position. Byte 2 comes from mixButtom.mode
 * and byte 3 from the direction.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenraDex.Keyboard.M96F
{
    /// <summary>
    /// View model for the roll lighting page; speed, colour, flag and direction use
    /// mixButtom.roll.
    /// </summary>
    public class MB_RollViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance with no locking; the setter can swap it, and null
        /// makes the next read build a new one.
        /// </summary>
        private static MB_RollViewModel instance;
        public static MB_RollViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_RollViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        public byte IsCustomRGB
        {
            set
            {
                // No equality check is made, so each write bumps newTaskID even when the flag is
                // unchanged.
                NavigationViewModel.Instance.mixButtom.roll.isCustomRGB = value;
                newTaskID++;    //通知线程更新数据
            }
            get
            {
                return NavigationViewModel.Instance.mixButtom.roll.isCustomRGB;
            }
        }
        public int RollSpeed
        {
            set
            {
                // Unchanged speeds are not signalled. The ushort cast wraps out-of-range values,
                // so -1 is stored as 65535.
                if (NavigationViewModel.Instance.mixButtom.roll.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.roll.speed1 = (ushort)value;
                    newTaskID++;	//通知线程更新数据
                }
            }
            get
            {
                return NavigationViewModel.Instance.mixButtom.roll.speed1;
            }
        }
        /// <summary>
        /// Direction is read and written in the roll's own settings.
        /// </summary>
        public byte Dir
        {
            set
            {
                // Written without comparison, so every assignment bumps newTaskID; the byte is
                // sent unchanged in byte 3.
                NavigationViewModel.Instance.mixButtom.roll.dir = value;
                newTaskID++;    //通知线程更新数据
            }
            get
            {
                return NavigationViewModel.Instance.mixButtom.roll.dir;
            }
        }
        public SolidColorBrush RollColor
        {
            set
            {
                // Colour writes made while the page is closed are discarded without storing or
                // signalling.
                if(IsEnabled == false)
                {
                    return;
                }

                // Only R, G and B are compared and kept, so alpha changes are ignored. A null
                // brush throws here.
                if (NavigationViewModel.Instance.mixButtom.roll.r != value.Color.R ||
                    NavigationViewModel.Instance.mixButtom.roll.g != value.Color.G ||
                    NavigationViewModel.Instance.mixButtom.roll.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixButtom.roll.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.roll.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.roll.b = value.Color.B;
                    newTaskID++;    //通知线程更新数据
                }
            }
            get
            {
                // Each read returns a fresh opaque brush, so the three colour reads in
                // PageThread_Proc create three brushes.
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(
                        NavigationViewModel.Instance.mixButtom.roll.r,
                        NavigationViewModel.Instance.mixButtom.roll.g,
                        NavigationViewModel.Instance.mixButtom.roll.b));
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load pushes a stored command name through PageCmd instead of changing state
            // here.
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The name is matched ignoring case. A non-string parameter fails the cast, and null
            // or unknown names make Enum.Parse throw. Parsed values other than OPEN and CLOSE are
            // ignored.
            switch ((MB_RollPageCmd)Enum.Parse(typeof(MB_RollPageCmd), ((string)parameter), true))
            {
                case MB_RollPageCmd.OPEN:
                    // Only the first OPEN builds the thread; CLOSE leaves tPage set, so later
                    // opens reuse it.
                    if (tPage == null)
                    {
                        PageThreadInit(30);//30ms运行一次页面线程
                    }
                    mre.Set();

                    // MB_Mode becomes ROLL here, though the record's mode byte is read from
                    // mixButtom.mode.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROLL;
                    newTaskID++;    //通知线程更新数据
                    IsEnabled = true;
                    break;
                case MB_RollPageCmd.CLOSE:
                    // CLOSE keeps MB_Mode and every roll setting as it was.
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // -1 signals no connected device and skips the record; other values are used as an
            // index into fastConnList.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Bytes 0 and 1 are the fixed pair 0x08 and 0x05, and byte 2 is mixButtom.mode as
                // it stands now.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                // The speed is written low byte first: 258 is 0x0102, so byte 4 gets 0x02 and byte
                // 5 gets 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RollSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RollSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RollColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RollColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RollColor.Color.B;
                // Byte 8 carries the flag after the colour bytes 9 to 11; bytes 6 and 7 are not
                // written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // After the increment the modulo keeps writeAddr within 0 to 511, so the row after
                // 511 is row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
