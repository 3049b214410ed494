/*
 * Lets the rain lighting page edit a speed, a colour and a custom-RGB flag kept in
 * NavigationViewModel.Instance.mixButtom.rain, and queues them for the connected device. The
 * properties go straight to that shared state, and each accepted change bumps newTaskID. OPEN
 * creates the page thread on first use, sets mre, makes rain the current MB_Mode and turns
 * IsEnabled on, which the colour setter requires. CLOSE resets mre and turns it off.
 * PageThread_Proc writes one record of the current values into the send-buffer row at writeAddr
 * and moves on to the next row.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenraDex.Keyboard.M96F
{
    public class MB_RainViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Built on the first read of Instance without locking; the setter can replace the
        /// instance, and null makes the next read create another.
        /// </summary>
        private static MB_RainViewModel instance;
        public static MB_RainViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_RainViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        public int RainSpeed
        {
            set
            {
                // Only a different value is stored and signalled. The cast to ushort wraps
                // out-of-range input, so 70000 is stored as 4464.
                if (NavigationViewModel.Instance.mixButtom.rain.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.rain.speed1 = (ushort)value;
                    newTaskID++;	//通知线程更新数据
                }
            }
            get
            {
                return NavigationViewModel.Instance.mixButtom.rain.speed1;
            }
        }
        public SolidColorBrush RainColor
        {
            set
            {
                // A closed page ignores colour writes entirely, so nothing is stored or signalled.
                if(IsEnabled == false)
                {
                    return;
                }

                // The comparison covers R, G and B only; alpha is never stored, and a null brush
                // throws here.
                if (NavigationViewModel.Instance.mixButtom.rain.r != value.Color.R ||
                    NavigationViewModel.Instance.mixButtom.rain.g != value.Color.G ||
                    NavigationViewModel.Instance.mixButtom.rain.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixButtom.rain.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.rain.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.rain.b = value.Color.B;
                    newTaskID++;    //通知线程更新数据
                }
            }
            get
            {
                // The brush is rebuilt, opaque, from the stored bytes on every read.
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(
                        NavigationViewModel.Instance.mixButtom.rain.r,
                        NavigationViewModel.Instance.mixButtom.rain.g,
                        NavigationViewModel.Instance.mixButtom.rain.b));
            }
        }
        public byte IsCustomRGB
        {
            set
            {
                // Every write is stored and bumps newTaskID, even if the value is the same.
                NavigationViewModel.Instance.mixButtom.rain.isCustomRGB = value;
                newTaskID++;    //通知线程更新数据
            }
            get
            {
                return NavigationViewModel.Instance.mixButtom.rain.isCustomRGB;
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load issues a stored command name through PageCmd and changes nothing itself.
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Names match without regard to case. A non-string parameter throws on the cast, and
            // an unknown or null name throws from Enum.Parse. Parsed values with no case reach
            // default and are ignored.
            switch ((MB_RainPageCmd)Enum.Parse(typeof(MB_RainPageCmd), ((string)parameter), true))
            {
                case MB_RainPageCmd.OPEN:
                    // Only the first OPEN creates the thread; it survives CLOSE because tPage is
                    // never cleared here.
                    if (tPage == null)
                    {
                        PageThreadInit(30);//30ms运行一次页面线程
                    }
                    mre.Set();

                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RAIN;
                    newTaskID++;    //通知线程更新数据
                    // Setting IsEnabled last means colour edits are accepted only once the thread
                    // and mode are in place.
                    IsEnabled = true;
                    break;
                case MB_RainPageCmd.CLOSE:
                    // CLOSE keeps MB_Mode and the stored rain settings as they are.
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // A value of -1 means no device is connected and nothing is queued; any other value
            // indexes fastConnList.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 is the fixed value 0x0C for this page. Bytes 0 and 1 are the same 0x08
                // and 0x05 used by the other pages, and bytes 3, 6 and 7 are not written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x0C;
                // The speed is split low byte first: 1000 is 0x03E8, giving 0xE8 in byte 4 and
                // 0x03 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RainSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RainSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;//IsCustomRGB
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RainColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RainColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RainColor.Color.B;
                // Wrapping at 512 reuses rows in a ring: after row 511 the next record goes to row
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
