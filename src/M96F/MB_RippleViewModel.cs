/*
 * Lets the ripple lighting page edit a speed, a colour and a custom-RGB flag stored in
 * NavigationViewModel.Instance.mixButtom.ripple, and queues them for the connected device. All
 * properties read and write that shared state, and each accepted change bumps newTaskID. OPEN
 * starts the page thread the first time, sets mre, selects RIPPLE as MB_Mode and enables colour
 * edits; CLOSE resets mre and disables them. PageThread_Proc fills the send-buffer row at
 * writeAddr, taking its mode byte from mixButtom.mode rather than a constant, and then advances
 * writeAddr.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenraDex.Keyboard.M96F
{
    public class MB_RippleViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Lazily created on the first read with no locking; assigning null makes the next read
        /// create a new instance.
        /// </summary>
        private static MB_RippleViewModel instance;
        public static MB_RippleViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_RippleViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        public int RippleSpeed
        {
            set
            {
                // The speed is stored and signalled only when it differs. It is cast to ushort, so
                // a value such as 65537 is stored as 1.
                if (NavigationViewModel.Instance.mixButtom.ripple.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.ripple.speed1 = (ushort)value;
                    newTaskID++;	//通知线程更新数据
                }
            }
            get
            {
                return NavigationViewModel.Instance.mixButtom.ripple.speed1;
            }
        }
        public SolidColorBrush RippleColor
        {
            set
            {
                // While IsEnabled is false, colour writes return early, leaving the stored colour
                // and newTaskID unchanged.
                if(IsEnabled == false)
                {
                    return;
                }

                // Alpha plays no part: only R, G and B are compared and stored. A null brush
                // throws here.
                if (NavigationViewModel.Instance.mixButtom.ripple.r != value.Color.R ||
                    NavigationViewModel.Instance.mixButtom.ripple.g != value.Color.G ||
                    NavigationViewModel.Instance.mixButtom.ripple.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixButtom.ripple.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.ripple.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.ripple.b = value.Color.B;
                    newTaskID++;    //通知线程更新数据
                }
            }
            get
            {
                // Each read constructs a new opaque brush; PageThread_Proc reads this three times
                // for each record.
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(
                        NavigationViewModel.Instance.mixButtom.ripple.r,
                        NavigationViewModel.Instance.mixButtom.ripple.g,
                        NavigationViewModel.Instance.mixButtom.ripple.b));
            }
        }
        public byte IsCustomRGB
        {
            set
            {
                // The flag is written and signalled unconditionally, so repeating the same value
                // still bumps newTaskID.
                NavigationViewModel.Instance.mixButtom.ripple.isCustomRGB = value;
                newTaskID++;    //通知线程更新数据
            }
            get
            {
                return NavigationViewModel.Instance.mixButtom.ripple.isCustomRGB;
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page runs a stored command name through PageCmd rather than changing
            // state directly.
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A non-string parameter throws on the cast, and null or unknown
            // names throw from Enum.Parse. Any other parsed value falls to default with no effect.
            switch ((MB_RipplePageCmd)Enum.Parse(typeof(MB_RipplePageCmd), ((string)parameter), true))
            {
                case MB_RipplePageCmd.OPEN:
                    // The thread is created once; CLOSE does not clear tPage, so a reopen skips
                    // creation.
                    if (tPage == null)
                    {
                        PageThreadInit(30);//30ms运行一次页面线程
                    }
                    mre.Set();

                    // MB_Mode is set to RIPPLE, but PageThread_Proc takes its mode byte from
                    // mixButtom.mode instead.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RIPPLE;
                    newTaskID++;    //通知线程更新数据
                    IsEnabled = true;
                    break;
                case MB_RipplePageCmd.CLOSE:
                    // CLOSE leaves MB_Mode and the ripple settings in place.
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // -1 means no device is connected, and no record is written; any other value indexes
            // fastConnList.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 copies mixButtom.mode as it stands when the thread runs.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Low byte first: a speed of 500, which is 0x01F4, puts 0xF4 in byte 4 and 0x01 in
                // byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RippleSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RippleSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RippleColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RippleColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RippleColor.Color.B;
                // The flag goes to byte 8 after the colour bytes; bytes 3, 6 and 7 are not written
                // in this record.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // The write position cycles through 512 rows: 511 steps to 512, and the modulo
                // returns it to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
