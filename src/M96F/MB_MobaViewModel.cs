/*
 * Lets the moba lighting page edit a speed, a colour and a custom-RGB flag, and queues them for
 * the connected device. The values live in NavigationViewModel.Instance.mixButtom.moba, which
 * every property reads and writes directly, and each accepted change bumps newTaskID. An OPEN
 * command starts the page thread once, sets mre, makes moba the current MB_Mode and enables colour
 * edits; CLOSE resets mre and disables them. PageThread_Proc packs the current values into the
 * send-buffer row at writeAddr and then advances that position.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenraDex.Keyboard.M96F
{
    public class MB_MobaViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Created lazily on the first read of Instance, with no locking; assigning null through
        /// the setter makes the next read build a fresh view model.
        /// </summary>
        private static MB_MobaViewModel instance;
        public static MB_MobaViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_MobaViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        public int MobaSpeed
        {
            set
            {
                // The value is stored as a ushort, so anything outside 0 to 65535 wraps: setting
                // 65536 stores 0, and the getter then returns 0.
                if (NavigationViewModel.Instance.mixButtom.moba.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.moba.speed1 = (ushort)value;
                    newTaskID++;	//通知线程更新数据
                }
            }
            get
            {
                return NavigationViewModel.Instance.mixButtom.moba.speed1;
            }
        }
        public SolidColorBrush MobaColor
        {
            set
            {
                // While the page is closed, colour writes are dropped without bumping newTaskID,
                // so the stored colour keeps its last value.
                if(IsEnabled == false)
                {
                    return;
                }

                // Only R, G and B are compared and stored, so a brush that differs only in alpha
                // changes nothing; a null brush throws here.
                if (NavigationViewModel.Instance.mixButtom.moba.r != value.Color.R ||
                    NavigationViewModel.Instance.mixButtom.moba.g != value.Color.G ||
                    NavigationViewModel.Instance.mixButtom.moba.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixButtom.moba.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.moba.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.moba.b = value.Color.B;
                    newTaskID++;    //通知线程更新数据
                }
            }
            get
            {
                // Each read builds a new opaque brush from the stored bytes, so PageThread_Proc
                // creates three brushes for every record it writes.
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(
                        NavigationViewModel.Instance.mixButtom.moba.r,
                        NavigationViewModel.Instance.mixButtom.moba.g,
                        NavigationViewModel.Instance.mixButtom.moba.b));
            }
        }
        public byte IsCustomRGB
        {
            set
            {
                NavigationViewModel.Instance.mixButtom.moba.isCustomRGB = value;
                newTaskID++;    //通知线程更新数据
            }
            get
            {
                return NavigationViewModel.Instance.mixButtom.moba.isCustomRGB;
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page sends a stored command name through PageCmd and changes no state
            // here.
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" matches OPEN. A non-string parameter fails the cast,
            // and a null or unknown name makes Enum.Parse throw. Any parsed value without a case
            // falls to default and does nothing.
            switch ((MB_MobaPageCmd)Enum.Parse(typeof(MB_MobaPageCmd), ((string)parameter), true))
            {
                case MB_MobaPageCmd.OPEN:
                    // The thread is created only on the first OPEN; CLOSE leaves tPage set, so
                    // later opens reuse it.
                    if (tPage == null)
                    {
                        PageThreadInit(30);//30ms运行一次页面线程
                    }
                    mre.Set();

                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.MOBA;
                    newTaskID++;    //通知线程更新数据
                    // IsEnabled becomes true only after the thread and mode are set, so the colour
                    // setter starts accepting changes last.
                    IsEnabled = true;
                    break;
                case MB_MobaPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // -1 marks no connected device, and in that case nothing is queued; any other value is
            // used as an index into fastConnList.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row writeAddr gets one record. Bytes 0 and 1 are 0x08 and 0x05, byte 2 is the
                // constant 0x15, bytes 4 and 5 hold the speed, byte 8 holds the flag and bytes 9
                // to 11 hold the colour. Bytes 3, 6 and 7 are not written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x15;
                // The speed goes low byte first: 300 is 0x012C, so byte 4 gets 0x2C and byte 5
                // gets 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)MobaSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(MobaSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;//IsCustomRGB
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = MobaColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = MobaColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = MobaColor.Color.B;
                // Advancing and then wrapping at 512 makes the buffer a ring of 512 rows:
                // writeAddr 511 becomes 512 and then 0, so row 0 is written next.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
